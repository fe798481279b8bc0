/*
 * Generates pseudo-random numbers from a 32-bit linear congruential seed, with range helpers built
 * on GetRand. Init sets the seed, and the same string, or null, reproduces the same sequence.
 */
using System;

public class CRandom : ISavRWSerialise
{
    bool m_bOk;

    UInt32 m_uSeed; // Semilla del generador de numeros aleatorios.

    TAngulo m_Angulo = new TAngulo();
    public CRandom()
    {
        m_bOk = false;
    }

    // Inicializa el generador de numeros aleatorios de forma aleatoria.
    public int Init(string pString)
    {
        End();
        BorraVars();

        // Valor fijo por defecto.
        m_uSeed = 0x12345678;

        if (pString != null)
        {
            // Si pasan una cadena de control.
            for (int i = 0; i < pString.Length; i++)
                m_uSeed = (((m_uSeed << 7) * pString[i])) ^ 0xBACABEFA;
        }

        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return (m_bOk);
    }

    public int GetRandBits(UInt32 uBits)
    {
        return (int)GetRand() & ((1 << (int)uBits) - 1);
    }

    public UInt32 GetRandUnsigned(UInt32 uMax, UInt32 uMin = 0)
    {
        // Example: uMin 2, uMax 5 gives GetRand() % 4 in 0..3, shifted to 2..5.
        return uMin + (GetRand() % (uMax - uMin + 1));
    }

    public int GetRandSigned(int uMax, int uMin)
    {
        // Example: uMin -3, uMax 3 gives GetRand() % 7 in 0..6, shifted to -3..3.
        return uMin + (int)(GetRand() % (uint)(uMax - uMin + 1));
    }

    public float GetRandFloat(float fMax, float fMin)
    {
        // Dividing by GetRandMax makes both ends reachable: 0 yields fMin and 32767 yields fMax.
        return (fMin + (fMax - fMin) * (GetRand()) / (GetRandMax()));
    }

    public TAngulo GetRandAngulo(TAngulo aMax, TAngulo aMin)
    {
        // Returns the same shared m_Angulo on every call, so a later call overwrites an earlier
        // result.
        m_Angulo.SetGrados(GetRandFloat(aMax.GetGrados(), aMin.GetGrados()));
        return m_Angulo;
    }

    public int Serialise(ISavRW _pRW)
    {

        return 0;
    }

    
    void BorraVars()
    {

    }



    void LiberaVars()
    {

    }

    UInt32 GetRand()
    {
        // The arithmetic wraps modulo 2^32 in the default unchecked context; bits 16 to 30 are
        // returned, giving 0 to 32767.
        m_uSeed = m_uSeed * 214013 + 2531011;
        return ((m_uSeed >> 16) & 0x7FFF);
    }

    UInt32 GetRandMax()
    {
        return 0x7FFF;
    }
}
