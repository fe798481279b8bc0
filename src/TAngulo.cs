using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;

/// <summary>
/// Angle as an unsigned 32-bit fraction of a full turn: 2^32 is 360 degrees, so adding past a full
/// turn wraps naturally.
/// </summary>
[Serializable]
public struct TAngulo
{
    public const uint sc_ANG_0 = 0;
    public const uint sc_ANG_180 = 2147483648;
    public const uint sc_ANG_90 = 1073741824;
    public const uint sc_ANG_45 = 536870912;
    public const uint sc_ANG_135 = 1610612736;
    public const uint sc_ANG_225 = 2684354560;
    public const uint sc_ANG_270 = 3221225472;
    public const uint sc_ANG_315 = 3758096384;

    //Asi queda muy bien, pero perdemos la precision, dicen que podemos multiplicar por
    // 4294967296.0 y hacer modulo... Sacandome de encima el division por 2 PI, mejoro incluso la precision !!!
    const float RAD_TO_BINARY_RADIANS = 683565248.0f;
    /// <summary>
    /// About 2^32/360. Example: 90 degrees gives about 1073741850, close to sc_ANG_90.
    /// </summary>
    const float DEG_TO_BINARY_RADIANS = 11930465.0f;
    const float BINARY_RADIANS_TO_RAD = 1.4629181E-09f;
    const float BINARY_RADIANS_TO_DEG = 8.381903E-08f;

    public static readonly TAngulo c_ZeroAng = TAngulo.MakeAnguloRaw(sc_ANG_0);
    /// <summary>
    /// Converts through float, so the raw value may differ slightly from an exact integer division.
    /// </summary>
    public static readonly TAngulo c_10_Ang = TAngulo.MakeAnguloRaw((uint)(sc_ANG_180 / 18f));
    public static readonly TAngulo c_20_Ang = TAngulo.MakeAnguloRaw((uint)(sc_ANG_180 / 9f));
    public static readonly TAngulo c_30_Ang = TAngulo.MakeAnguloRaw((uint)(sc_ANG_180 / 6f));
    public static readonly TAngulo c_45_Ang = TAngulo.MakeAnguloRaw(sc_ANG_180 / 4);
    public static readonly TAngulo c_60_Ang = TAngulo.MakeAnguloRaw((uint)(sc_ANG_180 / 3f));
    public static readonly TAngulo c_90_Ang = TAngulo.MakeAnguloRaw(sc_ANG_180 / 2);
    public static readonly TAngulo c_120_Ang = TAngulo.MakeAnguloRaw((uint)(sc_ANG_180 / 1.5f));
    public static readonly TAngulo c_135_Ang = TAngulo.MakeAnguloRaw(((sc_ANG_180 / 4) * 3));
    public static readonly TAngulo c_180_Ang = TAngulo.MakeAnguloRaw(sc_ANG_180);
    public static readonly TAngulo c_225_Ang = TAngulo.MakeAnguloRaw((uint)((sc_ANG_180 / 4f) * 5f));
    public static readonly TAngulo c_270_Ang = TAngulo.MakeAnguloRaw((uint)((sc_ANG_180 / 2f) * 3f));
    public static readonly TAngulo c_315_Ang = TAngulo.MakeAnguloRaw((uint)((sc_ANG_180 / 4f) * 7f));

    public uint m_uiValor;


    // ASIGNACIONES
    //

    public void Set(TAngulo a) => m_uiValor = a.m_uiValor;

    // Ponemos a 0.
    public void SetZero() => m_uiValor = sc_ANG_0;

    // Poner el ángulo por la vía dura (asignándole un valor directamente).
    // OJO: los valores en binario van de 0 a 2147483647, o sea, 0 grados a 180..., o sea 2147483647
    public void SetRadianes(float rad)
    {
        float valor = rad * RAD_TO_BINARY_RADIANS;
        // Negative inputs wrap around. Example: -90 degrees becomes 2^32 minus a quarter turn,
        // which is about 270 degrees.
        m_uiValor = valor >= 0 ? (uint)valor : 0u - (uint)(-valor);
    }

    public void SetGrados(float deg)
    {
        float valor = deg * DEG_TO_BINARY_RADIANS;
        m_uiValor = valor >= 0 ? (uint)valor : 0u - (uint)(-valor);
    }

    public void SetAtan(float x) => SetRadianes(math.atan(x));

    public void SetAtan2(float y, float x) => SetRadianes(math.atan2(y, x));

    public void SetFromVector(float x, float y) => SetRadianes(math.atan2(y, x));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetSuma(TAngulo a, TAngulo b) => m_uiValor = (a.m_uiValor + b.m_uiValor);

    // NOTA:Solo para valores pequeños, para los visuales especialmente.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetResta(TAngulo a, TAngulo b) => m_uiValor = (a.m_uiValor - b.m_uiValor);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetDiv(uint ulDiv) => m_uiValor /= ulDiv;

    // Divide respetando el signo.
    public void SetDivConSigno(uint ulDiv)
    {
        // Values above half a turn are treated as negative: the code negates, divides and negates
        // back, so the direction is kept.
        if (m_uiValor <= sc_ANG_180)
            m_uiValor /= ulDiv;
        else
            m_uiValor = (uint)(-(int)(-(int)m_uiValor / ulDiv));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetNegate() => m_uiValor = (uint)(-(int)m_uiValor);

    // Lo multiplicamos por un número. No respeta el signo.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetMul(uint ulMul) => m_uiValor *= ulMul;

    // Desplazamos el angulo a la derecha por la vía rápida!!!(Es la vía de luxe de dividir).
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetShiftR(int uShift) => m_uiValor >>= uShift;

    // Desplazamos el angulo a la izquierda por la vía rápida!!!. (Es la vía de luxe de multiplicar).
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetShiftL(int uShift) => m_uiValor <<= uShift;

    // Lo ponemos en positivo...
    public void SetAbs()
    {
        // Half a turn maps to itself, because 0 - 2^31 wraps back to 2^31.
        if (m_uiValor >= sc_ANG_180)
            m_uiValor = (0 - m_uiValor);
    }

    /// <summary>
    /// Throws DivideByZeroException if ang is zero.
    /// </summary>
    public uint GetDivision(TAngulo ang) => m_uiValor / ang.m_uiValor;

    // Nos devuelven el valor en Radianes o grados
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetRadianes() => (int)m_uiValor * BINARY_RADIANS_TO_RAD;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetGrados() => (int)m_uiValor * BINARY_RADIANS_TO_DEG;

    public uint GetDivision(uint nDivisiones)
    {
        // ojo esta asignación de este unsigned es superimportante.
        uint usVal = m_uiValor >> 12;     // uiVal/4096
        // Uses the top 20 bits only. Throws when the angle is below 4096 or nDivisiones is 0, and
        // the product can overflow.
        return 1048576 / (nDivisiones * usVal);
    }

    // COMPARACIONES
    // Comparaciones importantes... signo, cero.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsPositivo() => m_uiValor < sc_ANG_180;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsNegativo() => m_uiValor >= sc_ANG_180;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsIgual(TAngulo ang) => m_uiValor == ang.m_uiValor;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsMayorQue(TAngulo Ang) => m_uiValor > Ang.m_uiValor;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsMenorQue(TAngulo Ang) => m_uiValor < Ang.m_uiValor;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EsZero() => m_uiValor == sc_ANG_0;

    /// <summary>
    /// When Lim1 &gt; Lim2 the range passes through zero. Both limits count as inside.
    /// </summary>
    public bool EstaEntreDosAngulos(TAngulo Lim1, TAngulo Lim2)
    {
        bool bHr = false;
        if (Lim1.EsMayorQue(Lim2))
        {
            bHr = (Lim1.EsMenorQue(this) || Lim1.EsIgual(this) || Lim2.EsMayorQue(this) || Lim2.EsIgual(this));
        }
        else
        {
            bHr = (Lim1.EsIgual(this) || Lim2.EsIgual(this) || ((Lim1.EsMenorQue(this)) && (Lim2.EsMayorQue(this))));
        }

        return bHr;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint GetValorBruto() => m_uiValor;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetValorBruto(uint uVal) => m_uiValor = uVal;

    /// <summary>
    /// Result is in [0, half a turn). Exactly half a turn is clamped to 0x7FFFFFFF so the result
    /// still reads as positive.
    /// </summary>
    public TAngulo GetDistancia(TAngulo OtroAng)
    {
        // Siempre, la distancia más corta.
        TAngulo AngDistancia = new TAngulo();
        AngDistancia.SetResta(OtroAng, this);

        if (AngDistancia.m_uiValor >= sc_ANG_180)
        {
            if (AngDistancia.m_uiValor == sc_ANG_180)
                AngDistancia.m_uiValor = 0x7FFFFFFF;
            else
                AngDistancia.m_uiValor = (0 - AngDistancia.m_uiValor);
        }

        return AngDistancia;
    }

    public bool SentidoPositivoMasCercano(TAngulo OtroAng)
    {
        bool bHr = false;

        // Siempre, la distancia más corta.
        TAngulo AngDistancia = new TAngulo();
        AngDistancia.SetResta(OtroAng, this);
        // True when the shortest way to OtroAng is by increasing the angle. Exactly half a turn
        // gives false.
        bHr = !(AngDistancia.m_uiValor >= sc_ANG_180);

        return bHr;
    }

    public void SinCos(out float fSin, out float fCos) => math.sincos(GetRadianes(), out fSin, out fCos);
    public float Sin() => math.sin(GetRadianes());
    public float Cos() => math.cos(GetRadianes());
    public float Tan() => math.tan(GetRadianes());

    // Ponemos el Angulo en Rad, asegurandonos que %2*Pi para que quepa en el binario.
    public static TAngulo MakeAnguloRadianes(float rad)
    {
        TAngulo AnguloTemporal = new TAngulo();
        AnguloTemporal.SetRadianes(rad);
        return AnguloTemporal;
    }

    public static TAngulo MakeAnguloRaw(uint unsig) { TAngulo AnguloTemporal = new TAngulo(); AnguloTemporal.m_uiValor = unsig; return AnguloTemporal; }
    public static TAngulo MakeAnguloGrados(float deg)
    {
        TAngulo AnguloTemporal = new TAngulo(); AnguloTemporal.SetGrados(deg);
        return AnguloTemporal;
    }

    public void CopyFrom(TAngulo anAng) => m_uiValor = anAng.m_uiValor;
}
