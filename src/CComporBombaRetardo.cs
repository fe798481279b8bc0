/*
 * A placeable delayed bomb that is armed by use and detonated by a world event. MSG_ACTUASOBRE
 * arms it once and can fire a configured event. MSG_TRIGGER detonates it if an explode event was
 * configured and it has not yet exploded. Explosiona spawns the damage and graphic explosions and
 * the sounds, removes the object from its lists and hides it, then marks it exploded so the next
 * Run condemns it. TInfoBombaRet carries both flags, is registered as type info, and is saved.
 */
using System;
using UnityEngine;

public class TInfoBombaRet
{
    /// <summary>
    /// Cleared again by DesArmaBombaRetardo after the explosion.
    /// </summary>
    public bool bBombaActivada = false; // para que solo explote la primera vez que activas
    public bool bBombaExplotada = false; // Para que no siga lanzando trozos al morir

    public int Serialise(ISavRW _pRW) {
        bBombaActivada = _pRW.savType(bBombaActivada);
        bBombaExplotada = _pRW.savType(bBombaExplotada);
        return Base.RET_OK;
    }
}

public class CComporBombaRetardo : CCompor
{
    private const float VOL_SONIDOS = 0.75f;

    private uint m_uNumBrazos;
    private uint m_uNumTrozos;
    private string m_szTrozos;
    private uint m_uFliEventoQueLanza;
    private uint m_uFliEventoQueMeHaceExplotar;

    private TInfoBombaRet m_Info = new TInfoBombaRet();

    public CComporBombaRetardo() { }
    /// <summary>
    /// The three piece settings fall back to defaults of 5, 3 and "CscTierra". An empty event name
    /// leaves its id at 0, which the message code treats as no event.
    /// </summary>
    public override int Init(CMsb pMsb) {
        End();

        int iResultado = Base.RET_OK;

        BorraVars();

        iResultado = base.Init(pMsb);
        if (iResultado == Base.RET_OK) {
            m_uNumBrazos = (uint)pMsb.FindKeyedInt("NUM_BRAZOS", 5);
            m_uNumTrozos = (uint)pMsb.FindKeyedInt("NUM_TROZOS", 3);
            m_szTrozos = pMsb.FindKeyedStr("TROZOS", "CscTierra");

            String szNombreEventoQueLanza = pMsb.FindKeyedStr("EVENTO_QUE_LANZA", "");
            if (szNombreEventoQueLanza.Length > 0) {
                m_uFliEventoQueLanza = Base.Str2Fli(szNombreEventoQueLanza);
            } else {
                m_uFliEventoQueLanza = 0;
            }

            String szNombreEventoQueMeHaceExplotar = pMsb.FindKeyedStr("EVENTO_QUE_ME_HACE_EXPLOTAR", "");
            if (szNombreEventoQueMeHaceExplotar.Length > 0) {
                m_uFliEventoQueMeHaceExplotar = Base.Str2Fli(szNombreEventoQueMeHaceExplotar);
            } else {
                m_uFliEventoQueMeHaceExplotar = 0;
            }
        }
        return iResultado;
    }
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Condemnation waits for the Run after Explosiona, so the object stays alive while the
    /// explosion is processed.
    /// </summary>
    public override void Run() {
        if (null != m_pBicho) {
            if (m_Info.bBombaExplotada) {
                Globals.g_pMundo.SentenciaBicho(m_pBicho);
            }
        }
    }
    public override void RecibeMensaje(int iMensaje, System.Object objParam) {
        TMensaje iMsg = (TMensaje)iMensaje;
        switch (iMsg) {
            // El mensaje me llega a mi, la Bomba de retardo, para que ACTIVE los brazos
            case TMensaje.MSG_ACTUASOBRE: {
                    // A second activation does nothing, so the launch event fires at most once per
                    // arming.
                    if (!m_Info.bBombaActivada) {
                        m_Info.bBombaActivada = true;
                        m_Info.bBombaExplotada = false;
                        if (0 != m_uFliEventoQueLanza) {
                            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uFliEventoQueLanza);
                        }
                    }
                    break;
                }
            case TMensaje.MSG_TRIGGER:
                // El mensaje me llega a mi, la Bomba de retardo, para que EXPLOTE
                if (0 != m_uFliEventoQueMeHaceExplotar && !m_Info.bBombaExplotada) {
                    Explosiona();
                }
                break;
        }
    }
    #region "Funciones de attach, borraVars, ..."

    public override int Attach(CBicho pBicho) {
        int iResultado = base.Attach(pBicho);
        if (iResultado == Base.RET_OK) {
            // FU_BOMBA_RETARDO makes the object usable as a delayed bomb. DesArmaBombaRetardo
            // clears it again after the explosion.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_RETARDO, m_Info);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_BOMBA_RETARDO);
        }
        return iResultado;
    }
    public override void Detach() {
        m_pBicho = null;
    }
    public override void PostInit() {
        // Registers the object with the event manager under the explode-event id, so that the
        // event can reach it through MSG_TRIGGER.
        Globals.g_pMundo.GetIntendencia().Registra(this.m_uFliEventoQueMeHaceExplotar, m_pBicho);
    }
    public void BorraVars() {
        m_Info.bBombaActivada = false;
        m_Info.bBombaExplotada = false;
        m_uNumBrazos = 0;
        m_uNumTrozos = 0;
        m_szTrozos = "";
        m_uFliEventoQueLanza = 0;
        m_uFliEventoQueMeHaceExplotar = 0;
    }
    public void LiberaVars() { }
    #endregion

    /// <summary>
    /// The order matters: the explosions and sounds use the current position and sector before the
    /// object is pulled from its lists and hidden.
    /// </summary>
    private void Explosiona() {
        Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_BOMBA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_BOMBA);
        PonSonidoExplosion();
        // saco de todas las listas
        Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), true);

        // Para que no moleste sin explotar (la espada y ellos van a Snapshot y para dejar de pintarlo y detectarlo)
        m_pBicho.SetPintable(false);
        // me dejo vivo por si ya he lanzado eventos y ponemos un Detach
        DesArmaBombaRetardo();
    }
    private void PonSonidoExplosion() {
        // Sonido fisico
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDOS);
        // Y logico, Aqui solo en el escenario donde estoy, no en los demás
        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
    }
    /// <summary>
    /// Setting the exploded flag makes Run condemn the object and blocks any further MSG_TRIGGER.
    /// </summary>
    private void DesArmaBombaRetardo() {
        if (null != m_pBicho) {
            m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_BOMBA_RETARDO);
            m_Info.bBombaActivada = false;
            m_Info.bBombaExplotada = true;
        }
    }

    #region "Serialización" 
    /// <summary>
    /// Clears the fields before reading. Info flags, piece settings and event ids are saved and
    /// loaded in one fixed order, and the type info is registered again after a load.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            // Inicializo los valores del objeto antes de cargar nada.
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk()) {
            m_Info.Serialise(_pRW);
            m_uNumBrazos = _pRW.savType(m_uNumBrazos);
            m_uNumTrozos = _pRW.savType(m_uNumTrozos);
            m_szTrozos = _pRW.savStandardSerialise(m_szTrozos);
            m_uFliEventoQueLanza = _pRW.savType(m_uFliEventoQueLanza);
            m_uFliEventoQueMeHaceExplotar = _pRW.savType(m_uFliEventoQueMeHaceExplotar);

            if (_pRW.IsReading()) {
                this.m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_RETARDO, m_Info);
            }
        }
        return Base.RET_OK;
    }
    #endregion
}
