/*
 * Defines CVista, the base class for a character's field of view, and the records it works with.
 * TOrigenVista holds a viewpoint, and TBichoViendose and TDummyViendose are entries in the sets of
 * characters and dummies currently seen. Init binds the view to a character, points those sets at
 * owned storage and activates the view. Most geometry queries are virtual and return zero or false
 * here. CVista also keeps the active flag, a default laser-trace colour with per-target overrides,
 * and a periscope height. Serialise saves all of this, and sav_registro adds a registered type
 * name so the right subclass is recreated on load.
 */
using UnityEngine;

/// <summary>
/// Filled by CalcSourceVista. It holds the viewing angle, the viewer (null when looking through a
/// window) and the head position with its sector.
/// </summary>
public class TOrigenVista
{
    public TAngulo AngVidente;
    public CBicho pVidente;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public void reUse() { }
}

//**************************************************************************************************
public class TBichoViendose
{
    public CBicho pBicho;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public bool bRangoCorto;
    public byte uContadorTicksViendose;
    /// <summary>
    /// DescPos is copied field by field into this entry's own descriptor rather than shared with
    /// the source.
    /// </summary>
    public void CopyFrom(TBichoViendose aSrc)
    {
        pBicho = aSrc.pBicho;
        DescPos.CopyFrom(aSrc.DescPos);
        bRangoCorto = aSrc.bRangoCorto;
        uContadorTicksViendose = aSrc.uContadorTicksViendose;
    }
}

//**************************************************************************************************
public class TDummyViendose
{
    public CDummy pDummy;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public bool bRangoCorto;
    public byte uContadorTicksViendose;
    public void CopyFrom(TDummyViendose aSrc)
    {
        pDummy = aSrc.pDummy;
        DescPos.CopyFrom(aSrc.DescPos);
        bRangoCorto = aSrc.bRangoCorto;
        uContadorTicksViendose = aSrc.uContadorTicksViendose;
    }
}

//**************************************************************************************************
public class TTrazaLaserEspecificaBicho : ISavRWSerialise
{
    public CBicho pBicho;
    public uint uTCL;

    /* ISavRWSerialise */  public int Serialise(ISavRW _pRW)
            {
                // The pointer is saved before the colour type, and reading expects the same order.
                pBicho = _pRW.savPtr(pBicho);
                uTCL = _pRW.savType(uTCL);
                return 0;
            }
}

//**************************************************************************************************
public class CVista
{
    public static class TIPO_VS
    {
        public const uint TV_LOCAL = 1u;
    }
    /// <summary>
    /// Maps an instance to its registered type name. RegistroCreate does the reverse, and
    /// sav_registro uses both.
    /// </summary>
    public static string RegistroName(CVista pObj)
    {
        return RegistroVistas.GetTipoVista(pObj);
    }

    public static CVista RegistroCreate(string pszNombre)
    {
        return RegistroVistas.CreaVista(pszNombre);
    }

    public enum TiposVista
    {
        TIPOVISTA_GENERICA = 0,
        TIPOVISTA_TRIANGULAR = 1,
    }

    /// <summary>
    /// Bit 0 marks the view as active and bit 1 as seeing disguised characters. Both live in
    /// m_Flags.
    /// </summary>
    public const uint FlagsVista_FL_VISTA_ACTIVA = 1 << 0;
    public const uint FlagsVista_FL_VISTA_VEO_DISFRAZADOS = 1 << 1;

    protected bool m_bOk = false;
    protected bool bPermiteAlargarVista;

    protected uint m_uTipoVista;
    protected CFlags m_Flags = new CFlags();

    protected byte m_TLR;
    protected byte m_TLG;
    protected byte m_TLB;

    protected bool m_bDesactivandoVista;
    protected float m_fAlturaPeriscopio;

    protected bool m_bFuerzaRecalculaQuesito;

    protected CBicho m_pBicho;
    protected CBitArray m_FlagsAQuienVeo = new CBitArray();
    /// <summary>
    /// After Init or a load, these point at m_ConjuntoBichos1 and m_ConjuntoDummys1. BorraVars sets
    /// them to null.
    /// </summary>
    protected CDynamicSet<TBichoViendose> m_pConjuntoBichosQueVeo;
    protected CDynamicSet<TDummyViendose> m_pConjuntoDummysQueVeo;
    protected CLinkedListPtr<TTrazaLaserEspecificaBicho> m_ListaTrazasLaserEspecificas = new CLinkedListPtr<TTrazaLaserEspecificaBicho>();

    protected CDynamicSet<TBichoViendose> m_ConjuntoBichos1 = new CDynamicSet<TBichoViendose>();
    protected CDynamicSet<TDummyViendose> m_ConjuntoDummys1 = new CDynamicSet<TDummyViendose>();

    /// <summary>
    /// A single iterator is shared by GetRGBTrazaLaser, DesactivaTrazaLaserEspecifica and
    /// LiberaVars. Each one does its own Set and End, so these calls must not be nested.
    /// </summary>
    CLinkedListPtrIterator<TTrazaLaserEspecificaBicho> m_TTrazaLaserEspecificaBicho_Iter = new CLinkedListPtrIterator<TTrazaLaserEspecificaBicho>();

    /// <summary>
    /// BorraVars copies this default laser colour (129, 0, 0) into m_TLR, m_TLG and m_TLB.
    /// </summary>
    public const int DEF_TL_RED = 129;
    public const int DEF_TL_GREEN = 0;
    public const int DEF_TL_BLUE = 0;

    public CVista()
    {
        m_bOk = false;
    }
    public virtual void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    /// <summary>
    /// A null character returns 1 and leaves the view invalid. Otherwise the view is bound with
    /// type 0, its seen sets are attached, and ActivaVista also forces a recalculation.
    /// </summary>
    public virtual int Init(CMsb pMsb, CBicho pBicho)
    {
        End();
        BorraVars();

        int iError = 0;

        if (pBicho != null)
        {
            m_pBicho = pBicho;
            iError = 0;
            m_uTipoVista = 0;
            m_bOk = true;

            m_pConjuntoBichosQueVeo = m_ConjuntoBichos1;
            m_pConjuntoDummysQueVeo = m_ConjuntoDummys1;

            ActivaVista();
        }
        else
        {
            iError = 1;
        }
        return iError;
    }
    // Subclasses may wish to postpone their second-phase init from Init's morass to a definitive named entry point...
    public virtual void PostInit()
    {
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public virtual void Run()
    {
    }
    /// <summary>
    /// Passing true sets the active flag and cancels any pending deactivation. Passing false only
    /// sets m_bDesactivandoVista and leaves the active flag as it is.
    /// </summary>
    public void PermiteVista(bool bPerm)
    {
        if (bPerm)
        {
            m_Flags.Set(FlagsVista_FL_VISTA_ACTIVA);
            m_bDesactivandoVista = false;
        }
        else
        {
            m_bDesactivandoVista = true;
        }
    }
    public void PermiteAlargarVista(bool bPerm)
    {
        bPermiteAlargarVista = bPerm;
    }

    public virtual void SetAngCabeza(TAngulo Ang)
    {
    }
    public virtual void FijaEnPunto(TVector3 Punto)
    {
    }
    public virtual void FijaEnAngulos(TAngulo Heading, TAngulo Pitch)
    {
    }
    public virtual void SetAmplitud(TAngulo Ampl)
    {
    }
    public virtual void SetRangoMaximo(float fRang)
    {
    }
    public void ActivaVista()
    {
        SetFuerzaCalculoDeQuesitos();
        m_Flags.Set(FlagsVista_FL_VISTA_ACTIVA);
    }
    /// <summary>
    /// Both seen sets are emptied, so this needs a prior successful Init or load; after BorraVars
    /// the sets are null.
    /// </summary>
    public void DesactivaVista()
    {
        m_Flags.Clear(FlagsVista_FL_VISTA_ACTIVA);
        m_pConjuntoBichosQueVeo.Vacia();
        m_pConjuntoDummysQueVeo.Vacia();
    }
    public void ActivaVeoDisfrazados()
    {
    }
    public void DesactivaVeoDisfrazados()
    {
    }
    /// <summary>
    /// The height is passed to the head-position calculation in CalcSourceVista. A value of 0 means
    /// no periscope.
    /// </summary>
    public void ActivaPeriscopio(float fAlt)
    {
        m_fAlturaPeriscopio = fAlt;
    }
    public void DesactivaPeriscopio()
    {
        m_fAlturaPeriscopio = 0;
    }
    public virtual void SetVeAgachadosEnTodoRango(bool bVe)
    {
    }
    public virtual void SetSubtipoTriangular(uint uSubtipo)
    {
    }
    public virtual void SetAmplitudPicoObelisco(TAngulo Ampl)
    {
    }
    public virtual void SetRangoPicoObelisco(float fRang)
    {
    }
    //
    public virtual TAngulo GetAngCabeza()
    {
        return TAngulo.c_ZeroAng;
    }
    public virtual TAngulo GetPitchCabeza()
    {
        return TAngulo.c_ZeroAng;
    }
        public virtual TAngulo GetAmplitud()
    {
        return TAngulo.c_ZeroAng;
    }
    public virtual TAngulo GetAmplitudPicoObelisco()
    {
        return TAngulo.c_ZeroAng;
    }
    public virtual float CalcRangoMaximo()
    {
        return 0;
    }
    /// <summary>
    /// Delegates to the virtual CalcRangoMaximo, so subclasses override that method instead.
    /// </summary>
    public float GetRangoMaximo()
    {
        return CalcRangoMaximo();
    }
    public virtual float CalcRangoHorizontal()
    {
        return 0;
    }
    public float GetRangoHorizontal()
    {
        return CalcRangoHorizontal();
    }
    public virtual float CalcRangoObelisco()
    {
        return 0;
    }
    public float GetAlturaPeriscopio()
    {
        return m_fAlturaPeriscopio;
    }
    public virtual uint GetSubtipoTriangular()
    {
        return 0;
    }
    public virtual bool VisionNocturna()
    {
        return false;
    }
    /// <summary>
    /// Through a window, the viewer is null and DescPos is replaced by the descriptor the character
    /// returns. Otherwise the head position and sector are computed into the existing DescPos,
    /// raised by the periscope height.
    /// </summary>
    public void CalcSourceVista(TOrigenVista pOrigenVista)
    {
        if (m_pBicho.CompruebaEstaMirandoPorVentana())
        {
            pOrigenVista.pVidente = null;
            pOrigenVista.DescPos = m_pBicho.GetPosALaQueMiroPorVentana();
            pOrigenVista.AngVidente = m_pBicho.GetAnguloMirandoPorVentana();
        }
        else
        {
            pOrigenVista.pVidente = m_pBicho;

            // Tenemos que calcular el pSector de la cabeza
            TestVisibilidad.CalcPosCabeza(ref pOrigenVista.DescPos.Posicion, ref pOrigenVista.DescPos.pSector, m_pBicho, GetAlturaPeriscopio());

            pOrigenVista.AngVidente = m_pBicho.GetAngulo();
        }
    }

    /// <summary>
    /// Returns the scenario seen through the window if the character is looking through one,
    /// otherwise the character's own scenario.
    /// </summary>
    public int CalcEscenarioSourceVista()
    {
        int iEscSource = -1;
        if (m_pBicho.CompruebaEstaMirandoPorVentana())
        {
            iEscSource = m_pBicho.GetEscenarioAlQueMiroPorVentana();
        }
        else
        {
            iEscSource = m_pBicho.m_nEscenario;
        }
        return iEscSource;
    }
    public virtual TVector2 GetEsquinaIzquierdaObelisco()
    {
        return TVector2.Zero;
    }
    public virtual TVector2 GetEsquinaDerechaObelisco()
    {
        return TVector2.Zero;
    }
    public virtual bool VeAgachadosEnTodoRango()
    {
        return false;
    }
    public CBitArray GetFlagsAQuienVeo()
    {
        return m_FlagsAQuienVeo;
    }
    public CDynamicSet<TBichoViendose> GetConjuntoBichosViendose()
    {
        return m_pConjuntoBichosQueVeo;
    }
    public CDynamicSet<TDummyViendose> GetConjuntoDummysViendose()
    {
        return m_pConjuntoDummysQueVeo;
    }
    public bool EstaActiva()
    {
        return m_Flags.IsAnySet(FlagsVista_FL_VISTA_ACTIVA);
    }
    public bool VeoDisfrazados()
    {
        return m_Flags.IsAnySet(FlagsVista_FL_VISTA_VEO_DISFRAZADOS);
    }

    public virtual bool VeoRealmenteABicho(CBicho pB)
    {
        return false;
    }
    public virtual bool VeoRealmenteADummy(CDummy pD)
    {
        return false;
    }
    public virtual bool SiHubieseUnBichoAhiLoVeria(TDescriptorPosicion DPos)
    {
        return false;
    }
    public virtual bool SiHubieseUnBichoAhiYMeGiraseLoVeria(TDescriptorPosicion DPos)
    {
        return false;
    }
    public uint GetTipoVista()
    {
        return m_uTipoVista;
    }
    public CBicho GetBicho()
    {
        return m_pBicho;
    }
    public void SetRGBTrazaLaser(byte R, byte G, byte B)
    {
        m_TLR = R;
        m_TLG = G;
        m_TLB = B;
    }
    public void GetRGBTrazaLaser(ref byte _r, ref byte _g, ref byte _b)
    {
        _r = m_TLR;
        _g = m_TLG;
        _b = m_TLB;
    }
    /// <summary>
    /// Walks the override list and stops at the first entry for pBicho, converting its colour type
    /// to RGB. With no override, the view's default applies, for example 129, 0, 0 after BorraVars.
    /// </summary>
    public void GetRGBTrazaLaser(CBicho pBicho, ref byte _r, ref byte _g, ref byte _b)
    {
        bool bColorEspecificoEncontrado = false;
        m_TTrazaLaserEspecificaBicho_Iter.Set(m_ListaTrazasLaserEspecificas, true);
        while ((!m_TTrazaLaserEspecificaBicho_Iter.IsAtEnd) && (!bColorEspecificoEncontrado))
        {
            TTrazaLaserEspecificaBicho pTLEB = (TTrazaLaserEspecificaBicho)m_TTrazaLaserEspecificaBicho_Iter;
            if (pTLEB.pBicho == pBicho)
            {
                TiposColorTrazasLaser.GetRGBTipoColorTrazaLaser(pTLEB.uTCL, ref _r, ref _g, ref _b);
                bColorEspecificoEncontrado = true;
            }
            m_TTrazaLaserEspecificaBicho_Iter++;
        }
        m_TTrazaLaserEspecificaBicho_Iter.End();
        if (!bColorEspecificoEncontrado)
        {
            GetRGBTrazaLaser(ref _r, ref _g, ref _b);
        }
    }
    /// <summary>
    /// No existing entry is checked, so duplicates can pile up. Lookup uses the first entry in list
    /// order, and DesactivaTrazaLaserEspecifica removes every entry for the character.
    /// </summary>
    public void ActivaTrazaLaserEspecifica(CBicho pBicho, uint uTipoColorLaser)
    {
        TTrazaLaserEspecificaBicho pTLEB = new TTrazaLaserEspecificaBicho();
        pTLEB.pBicho = pBicho;
        pTLEB.uTCL = uTipoColorLaser;
        m_ListaTrazasLaserEspecificas.Inserta(pTLEB);
    }
    public void DesactivaTrazaLaserEspecifica(CBicho pBicho)
    {
        m_TTrazaLaserEspecificaBicho_Iter.Set(m_ListaTrazasLaserEspecificas, true);
        while (!m_TTrazaLaserEspecificaBicho_Iter.IsAtEnd)
        {
            TTrazaLaserEspecificaBicho pTLEB = (TTrazaLaserEspecificaBicho)m_TTrazaLaserEspecificaBicho_Iter;
            if (pTLEB.pBicho == pBicho)
            {
                // The iterator advances only when nothing is removed, so the loop relies on
                // BorraAct moving on to the next entry.
                m_TTrazaLaserEspecificaBicho_Iter.BorraAct();
            }
            else
            {
                m_TTrazaLaserEspecificaBicho_Iter++;
            }
        }
        m_TTrazaLaserEspecificaBicho_Iter.End();
    }
    /// <summary>
    /// ActivaVista sets this flag to force a recalculation, and QuitaFuerzaCalculoDeQuesitos clears
    /// it again.
    /// </summary>
    public bool GetFuerzaCalculoDeQuesitos()
    {
        return m_bFuerzaRecalculaQuesito;
    }
    public void SetFuerzaCalculoDeQuesitos()
    {
        m_bFuerzaRecalculaQuesito = true;
    }
    public void QuitaFuerzaCalculoDeQuesitos()
    {
        m_bFuerzaRecalculaQuesito = false;
    }
    public virtual int Serialise(ISavRW _pRW) // SERIALIZACION
    {
        // Reading resets the fields first. An invalid view saves only m_bOk, and the field order
        // below, ending with MiSav, is the save format.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_Flags.Serialise(_pRW);
            bPermiteAlargarVista = _pRW.savType(bPermiteAlargarVista);
            m_uTipoVista = _pRW.savType(m_uTipoVista);
            m_TLR = _pRW.savType(m_TLR);
            m_TLG = _pRW.savType(m_TLG);
            m_TLB = _pRW.savType(m_TLB);
            m_bDesactivandoVista = _pRW.savType(m_bDesactivandoVista);
            m_fAlturaPeriscopio = _pRW.savType(m_fAlturaPeriscopio);
            m_bFuerzaRecalculaQuesito = _pRW.savType(m_bFuerzaRecalculaQuesito);
            m_FlagsAQuienVeo.Serialise(_pRW);
            m_pBicho = _pRW.savPtr(m_pBicho);
            _pRW.SavSerialiseList(m_ListaTrazasLaserEspecificas);
            MiSav(_pRW);
        }
        return 0;
    }
    /// <summary>
    /// Writing saves the character count, then for each entry its pointer, short-range flag, tick
    /// counter and descriptor, then the same for dummies. For example, two seen characters give 2
    /// followed by two records. Reading follows the same order.
    /// </summary>
    private int MiSav(ISavRW _pRW)// SERIALIZACION
    {
        if (_pRW.IsWriting())
        {
            int iNum;

            TBichoViendose pBV = new TBichoViendose();
            iNum = m_pConjuntoBichosQueVeo.Cuenta();
            _pRW.savType(iNum);
            for (CDynamicSetIterator<TBichoViendose> i = new CDynamicSetIterator<TBichoViendose>(m_pConjuntoBichosQueVeo); !i.IsAtEnd; i++)
            {
                pBV = (TBichoViendose)i;
                _pRW.savPtr(pBV.pBicho);
                _pRW.savType(pBV.bRangoCorto);
                _pRW.savType(pBV.uContadorTicksViendose);
                pBV.DescPos.Serialise(_pRW);
            }

            TDummyViendose pDV = new TDummyViendose();
            iNum = m_pConjuntoDummysQueVeo.Cuenta();
            _pRW.savType(iNum);
            for (CDynamicSetIterator<TDummyViendose> i = new CDynamicSetIterator<TDummyViendose>(m_pConjuntoDummysQueVeo); !i.IsAtEnd; i++)
            {
                pDV = (TDummyViendose)i;
                _pRW.savPtr(pDV.pDummy);
                _pRW.savType(pDV.bRangoCorto);
                _pRW.savType(pDV.uContadorTicksViendose);
                pDV.DescPos.Serialise(_pRW);
            }
        }
        else
        {
            // On load the set pointers are nulled by BorraVars, so they are reattached to the
            // owned sets before new entries are inserted.
            m_pConjuntoBichosQueVeo = m_ConjuntoBichos1;

            int iCount = 0;
            iCount = _pRW.savType(iCount);
            for (int i = 0; i < iCount; i++)
            {
                TBichoViendose pBV = new TBichoViendose();
                pBV.pBicho = _pRW.savPtr((CBicho)null);
                pBV.bRangoCorto = _pRW.savType(false);
                pBV.uContadorTicksViendose = _pRW.savType((byte)0);
                pBV.DescPos.Serialise(_pRW);
                m_ConjuntoBichos1.Inserta(pBV);
            }

            m_pConjuntoDummysQueVeo = m_ConjuntoDummys1;

            iCount = 0;
            iCount = _pRW.savType(iCount);
            for (int i = 0; i < iCount; i++)
            {
                TDummyViendose pDV = new TDummyViendose();
                pDV.pDummy = _pRW.savPtr((CDummy)null);
                pDV.bRangoCorto = _pRW.savType(false);
                pDV.uContadorTicksViendose = _pRW.savType((byte)0);
                pDV.DescPos.Serialise(_pRW);
                m_ConjuntoDummys1.Inserta(pDV);
            }
        }
        return 0;
    }
    private void BorraVars()
    {
        m_Flags.ClearAll();
        m_FlagsAQuienVeo.ClearAll();
        m_uTipoVista = 0;
        m_bDesactivandoVista = false;
        m_fAlturaPeriscopio = 0f;
        // Unlike the other flags, lengthening the view is allowed by default.
        bPermiteAlargarVista = true;
        m_pBicho = null;
        m_pConjuntoBichosQueVeo = null;
        m_pConjuntoDummysQueVeo = null;
        m_TLR = DEF_TL_RED;
        m_TLG = DEF_TL_GREEN;
        m_TLB = DEF_TL_BLUE;
        m_bFuerzaRecalculaQuesito = false;
    }
    /// <summary>
    /// Removes every per-target laser colour override.
    /// </summary>
    private void LiberaVars()
    {
        m_TTrazaLaserEspecificaBicho_Iter.Set(m_ListaTrazasLaserEspecificas, true);
        while (!m_TTrazaLaserEspecificaBicho_Iter.IsAtEnd)
        {
            TTrazaLaserEspecificaBicho pTLEB = (TTrazaLaserEspecificaBicho)m_TTrazaLaserEspecificaBicho_Iter;
            m_TTrazaLaserEspecificaBicho_Iter.BorraAct();
        }
        m_TTrazaLaserEspecificaBicho_Iter.End();
    }

    /// <summary>
    /// The type name is written first, as an empty string for null. On read, a non-empty name
    /// creates a new instance of that registered type and an empty one gives null. The instance
    /// then serialises its own state and is returned, which on read is the newly created one.
    /// </summary>
    public static CVista sav_registro(ISavRW _pRW, CVista aThis)
    {
        string pszNombre = _pRW.savStandardSerialise(aThis != null ? RegistroName(aThis) : "");

        if (_pRW.IsReading())
        {
            aThis = (pszNombre.Length > 0) ? RegistroCreate(pszNombre) : null;
        }
        if (aThis != null)
        {
            aThis.Serialise(_pRW);
        }
        return aThis;
    }
}
