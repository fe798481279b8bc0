/*
 * Tracks one expanding explosion over time. Init stores its position, sector, radii, speed,
 * duration, type and creator, and each Run call counts one tick while growing the radius by a
 * fixed step up to the final radius. Acabada reports the end once the tick count reaches the
 * duration. BichosAvisados is a public set saved along with the rest.
 */
using UnityEngine;

public class CExplosionLogica : ISavRWSerialise
{
    private bool m_bOk;
    private float m_fRadioFinal;
    private float m_fVelExpansion;
    private uint m_uDuracion;
    private uint m_uTimer;
    public CDynamicSet<CBicho> BichosAvisados = new CDynamicSet<CBicho>();
    private TDatosExplosion m_DatosExplosion = new TDatosExplosion();

    public CExplosionLogica()
    {
        m_bOk = false;
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public int Init(TVector3 Posicion, TSector pSector, float fRadioInicial, float fRadioFinal, float fAltura, float fVelExpansion, uint uDuracion, TTipoExplosion TipoExpl,  CBicho pBichoCreador = null)
    {
        End();
        BorraVars();
        m_DatosExplosion.fAltura = fAltura;
        m_DatosExplosion.Posicion = Posicion;
        m_DatosExplosion.fRadio = fRadioInicial;
        m_DatosExplosion.pSector = pSector;
        m_DatosExplosion.pBicho = pBichoCreador;
        m_DatosExplosion.TipoExplosion = TipoExpl;
        m_fRadioFinal = fRadioFinal;
        m_fVelExpansion = fVelExpansion;
        m_uDuracion = uDuracion;
        m_uTimer = 0;
        m_bOk = true;

        if (!IsOk())
        {
            return 1;
        }

        return 0;
    }
    public void End()
    {
        if (IsOk())
        {
            m_bOk = false;
        }
    }
    public void Run()
    {
        // Once the timer reaches the duration Run does nothing, so the radius stays where it was.
        if (m_uTimer < m_uDuracion)
        {
            m_uTimer++;
            // With radius 1, speed 0.4 and final radius 2 the radius goes 1.4, 1.8, then 2.2 is
            // not below 2, so it is set to exactly 2.
            if (m_DatosExplosion.fRadio + m_fVelExpansion < m_fRadioFinal)	// aumenta el radio
            {
                m_DatosExplosion.fRadio += m_fVelExpansion;
                return;
            }
            m_DatosExplosion.fRadio = m_fRadioFinal;	// nos pasamos un pelin
        }
    }
    public bool Acabada()
    {
        // A duration of 0 reports finished before any Run call.
        return m_uDuracion == m_uTimer;
    }
    public float GetVelExpansion()
    {
        return m_fVelExpansion;
    }
    public TDatosExplosion GetDatosExplosion()
    {
        return m_DatosExplosion;
    }
    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // The flag goes first, and the remaining fields are read or written only when it is true,
        // in this fixed order.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_DatosExplosion.Serialise(_pRW);
            m_fRadioFinal = _pRW.savType(m_fRadioFinal);
            m_fVelExpansion = _pRW.savType(m_fVelExpansion);
            m_uDuracion = _pRW.savType(m_uDuracion);
            m_uTimer = _pRW.savType(m_uTimer);
            BichosAvisados = _pRW.savSerialisePtrSet(BichosAvisados);
        }

        return 0;
    }
    private void BorraVars()
    {

    }
    private void LiberaVars()
    {

    }
}
