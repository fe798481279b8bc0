/*
 * Sets up a fence bicho from CMsb data and tracks whether it has been knocked down. Init resolves
 * the scenario named by ESC to a map and finds the start sector at POSINI. Only when that sector
 * exists does it read the height, margins and flags and mark the component ok. Attach hands
 * TInfoValla to the bicho, registers the bicho with its scenario descriptor and sets usable flag
 * 256. Messages later set bTirada, and Serialise saves TInfoValla plus the animation name.
 */
using System;
using UnityEngine;

public class TInfoValla
{
    public TVector3 PosIni;
    public TVector3 PosFin;
    public int iEscenario;
    public float fAltura;
    public float fHolguraDerecha;
    public bool bHaciaDerecha;
    public float fHolguraIzquierda;
    public bool bTirada;
    public bool bHaciaIzquierda;
    public bool bEsVallaEspecial;
    public TSector pSectorIni;
    public CFachada pFachadaDestino;

    public int Serialise(ISavRW _pRW)
    {
        // Save and load must follow this order. The sector and facade go through savPtr instead of
        // savType.
        PosIni = _pRW.savType(PosIni);
        PosFin = _pRW.savType(PosFin);
        iEscenario = _pRW.savType(iEscenario);
        fAltura = _pRW.savType(fAltura);
        fHolguraDerecha = _pRW.savType(fHolguraDerecha);
        bHaciaDerecha = _pRW.savType(bHaciaDerecha);
        fHolguraIzquierda = _pRW.savType(fHolguraIzquierda);
        bTirada = _pRW.savType(bTirada);
        bHaciaIzquierda = _pRW.savType(bHaciaIzquierda);
        bEsVallaEspecial = _pRW.savType(bEsVallaEspecial);
        pSectorIni = _pRW.savPtr(pSectorIni);
        pFachadaDestino = _pRW.savPtr(pFachadaDestino);
        return 0;
    }
}

public class CComporValla : CCompor
{
    private const int EST_HACENADA = 0;
    private const int EST_ANIMANDO = 1;

    string m_szAbi;

    TInfoValla m_Info = new TInfoValla();

    // Public methods
    public CComporValla()
    {
        m_bOk = (false);
    }
    public override int Init(CMsb _pData)
    {
        End();
        BorraVars();

        // Init returns 1 unless base.Init succeeds and a start sector is found.
        int _toReturn = 1;
        // Any base result other than 1 counts as success.
        bool bInitBase = base.Init(_pData) != 1;
        if (bInitBase)
        {
            // leemos los parametros
            _pData.FindKeyedVector3("POSINI", ref m_Info.PosIni);
            _pData.FindKeyedVector3("POSFIN", ref m_Info.PosFin);

            string szTextoEscenario = _pData.FindKeyedStr("ESC", "Desconocido");
            int iIdEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szTextoEscenario);
            CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIdEscenario);

            // Almacenamos el escenario del Bicho
            m_Info.iEscenario = iIdEscenario;

            // El sector donde se inicializa el Bicho....
            m_Info.pSectorIni = pMapa.FindSector3D(m_Info.PosIni);
            // If FindSector3D finds nothing at POSINI, the 2D FindSector is tried before giving
            // up.
            if (m_Info.pSectorIni == null)
                m_Info.pSectorIni = pMapa.FindSector(m_Info.PosIni);

            if (m_Info.pSectorIni != null)
            {
                m_Info.fAltura = _pData.FindKeyedFloat("ALTURA", 0.0f);
                m_Info.fHolguraDerecha = _pData.FindKeyedFloat("HOLGURADERECHA", 0.0f);
                m_Info.fHolguraIzquierda = _pData.FindKeyedFloat("HOLGURAIZQUIERDA", 0.0f);
                // Both direction flags default to 1, which is true, and ESPECIAL defaults to
                // false. Any nonzero int counts as true.
                m_Info.bHaciaDerecha = (_pData.FindKeyedInt("HACIADERECHA", 1) != 0);
                m_Info.bHaciaIzquierda = (_pData.FindKeyedInt("HACIAIZQUIERDA", 1) != 0);
                m_Info.bEsVallaEspecial = (_pData.FindKeyedInt("ESPECIAL", 0) != 0);

                // Derrubiada al inicio
                m_Info.bTirada = false;

                m_bOk = (true);
                _toReturn = 0;
            }

            // Animaciones
            CMsb pAnimacionesSupervivir = _pData.FindKey("ABI");
            // ABI is read even when no sector was found, though Init still returns 1 in that case.
            if (pAnimacionesSupervivir != null)
            {
                m_szAbi = pAnimacionesSupervivir.GetStr();
            }
        }
        return _toReturn;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
            m_bOk = false;
        }
    }

    public override int Attach(CBicho _pb)
    {
        base.Attach(_pb);
        m_pBicho.SetTipoBicho(TipoBicho.TPB_VALLA, m_Info);

        CGestorEscenarios pGestorEscenario = Globals.g_pMundo.GetGestorEscenarios();
        if (pGestorEscenario != null)
        {
            // The descriptor is looked up by the bicho's own m_nEscenario, not by
            // m_Info.iEscenario.
            CDescEscenario pDescEscenario = pGestorEscenario.GetDescEscenario(m_pBicho.m_nEscenario);
            if (pDescEscenario != null)
                pDescEscenario.InsertaBichoValla(m_pBicho);
        }

        // Flag 256 stays set until Detach clears it.
        m_pBicho.GetFlagsUsable().Set(256);

        return 0;
    }

    public override void Detach()
    {
        m_pBicho.GetFlagsUsable().Clear(256);
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);

        base.Detach();
    }

    public override void RecibeMensaje(int _msg, System.Object objParam)
    {
        TMensaje eMensaje = (TMensaje)_msg;
        switch (eMensaje)
        {
            // Only these two messages are handled; any other value is ignored.
            case TMensaje.MSG_IMPACTO_ANGULAR:
                OnImpactoAngular((TMsgImpactoAngular)objParam);
                break;
            case TMensaje.MSG_TE_HAN_TIRADO:
                // A direct knock-down message sets bTirada without checking any impact type.
                m_Info.bTirada = true;
                break;
        }
    }
    void OnImpactoAngular(TMsgImpactoAngular pImpacto)
    {
        if (pImpacto != null)
        {
            // Once down, the fence stays down. Within this class only Init or a load can set
            // bTirada back to false.
            if (!m_Info.bTirada)
            {
                // Si el impacto es de una explosión o de un atropello
                if (pImpacto.Impacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.ATROPELLO ||
                    pImpacto.Impacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
                {
                    // Only run-over and explosion impacts knock the fence down; other impact types
                    // leave it standing.
                    m_Info.bTirada = true;
                }
            }
        }
    }
    // Private methods
    void BorraVars()
    {
        // BorraVars resets only the animation name and the two references. The positions and flags
        // in TInfoValla keep their values.
        m_szAbi = "";
        m_Info.pSectorIni = null;
        m_Info.pFachadaDestino = null;
    }

    void LiberaVars()
    { }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            //Si estamos leyendo...
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            // TInfoValla goes first, then the animation name, and a load reads them in the same
            // order.
            m_Info.Serialise(_pRW);
            m_szAbi = _pRW.savStandardSerialise(m_szAbi);

            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_VALLA, m_Info);
            }
        }
        return 0;
    }
}
