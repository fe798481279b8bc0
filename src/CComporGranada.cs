using System;
using System.Globalization;

/// <summary>
/// Behaviour of a hand grenade: while held it is a stackable inventory item that can also be put
/// in a cable trap. Once thrown it counts down frames proportional to the throw distance and then
/// explodes at the target as a grenade shot of the thrower. Set off in place (from a trap) it
/// explodes as an anonymous grenade at its own position.
/// </summary>
public class CComporGranada : CCompor
{
    private const float VEL_GRANADA = 30f;      // Velocidad de la granada (unidades de distancia por momento)

    private CBicho m_pBichoLanzador;        // Bicho que me ha lanzado
    private TDescriptorPosicion m_DescPosLanzamiento = new TDescriptorPosicion();
    private uint m_uTimer;                  // Momentos hasta que exploto (el tiempo de lanzamiento)
    private CBicho m_pTrampaCable;          // Trampa de cable en la que me han puesto

    private TInfoGranada m_Info = new TInfoGranada();

    public CComporGranada() { }

    public override int Init(CMsb pMsb) {
        End();
        BorraVars();
        m_Info.uNumeroGranadas = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
        return base.Init(pMsb);
    }
    public override void PostInit() {
        // Same clamping as the other grenades: at most the fusion maximum, at least 1.
        if (m_Info.uNumeroGranadas > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_GRANADA)) {
            m_Info.uNumeroGranadas = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_GRANADA);
        }
        if (m_Info.uNumeroGranadas <= 0) {
            m_Info.uNumeroGranadas = 1;
        }
    }
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    #region "Run, Render, mensajes"
    public override void Run() {
        // Only a thrown grenade has a launcher, so a grenade lying in inventory or on the floor
        // never explodes here.
        if (m_pBichoLanzador != null &&
            m_uTimer == 0) {
            // Solo genero la explosion en el escenario donde este el destino
            if (m_pBichoLanzador.m_nEscenario == m_DescPosLanzamiento.pSector.GetIndiceEscenario()) {
                SHOOT.Aliado_DisparaGranadaPos(m_pBichoLanzador, m_DescPosLanzamiento.Posicion,
                    AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBichoLanzador)));
            } else {
                SHOOT.Aliado_DisparaGranadaPosDeOtroEscenarioADistancia(m_pBichoLanzador, m_DescPosLanzamiento.Posicion,
                    m_DescPosLanzamiento.pSector.GetIndiceEscenario(),
                    AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBichoLanzador)));
            }
            // The grenade is used up once it has exploded.
            m_pBichoLanzador = null;
            Globals.g_pMundo.SentenciaBicho(m_pBicho);
        }
        if (m_uTimer > 0) {
            m_uTimer--;
        }
    }
    public override void RecibeMensaje(int iMensaje, System.Object objParam) {
        TMensaje iMsg = (TMensaje)iMensaje;
        switch (iMsg) {
            // el mensaje me llega a mi, el que me lanza
            case TMensaje.MSG_TE_LANZO: {
                    TMsgTeLanzo pMsgTeLanzo = (TMsgTeLanzo)objParam;
                    m_pBichoLanzador = pMsgTeLanzo.pBichoLanzador;
                    m_DescPosLanzamiento.CopyFrom(pMsgTeLanzo.DescPosLanzamiento);
                    TVector3 v3Dest;
                    // A transfer target sets the flight time only; the explosion still goes to
                    // the stored launch position.
                    if (pMsgTeLanzo.pTransfer != null) {
                        v3Dest = pMsgTeLanzo.pTransfer.GetPos();
                    } else {
                        v3Dest = m_DescPosLanzamiento.Posicion;
                    }
                    // Frames of flight = distance / VEL_GRANADA, truncated.
                    m_uTimer = (uint)(GlobalMembers.DistVector(m_pBichoLanzador.GetPos(), v3Dest) / VEL_GRANADA);

                    // Si estaba en una trampa, ya no lo estoy
                    if (m_pTrampaCable != null) {
                        m_pTrampaCable.RecibeMensaje((int)TMensaje.MSG_TE_HAN_QUITADO_ITEM_CON_TUS_TRAMPAS, m_pBicho);
                        m_pTrampaCable = null;
                    }

                    // While the grenade is flying, it must not be picked up by hand.
                    m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_IMPEDIR_COGER_LANZANDOSE);

                    // Saco de todas mis listas y solo me dejo, pintar, mover, y con dialogeer, y en la celda
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
                    break;
                }

            case TMensaje.MSG_TE_PONGO_EN_TRAMPA: {
                    // Only one trap may hold this grenade at a time; the previous trap is told it
                    // lost the item before the new one is stored.
                    if (m_pTrampaCable != null) {
                        m_pTrampaCable.RecibeMensaje((int)TMensaje.MSG_TE_HAN_QUITADO_ITEM_CON_TUS_TRAMPAS, m_pBicho);
                    }
                    m_pTrampaCable = ((CBicho)objParam);
                    break;
                }
            case TMensaje.MSG_TE_QUITO_DE_TRAMPA: {
                    m_pTrampaCable = null;
                    break;
                }

            // Detonated in place, for example from a trap: nobody threw it, so it explodes as an
            // anonymous grenade at its own position and is used up.
            case TMensaje.MSG_EXPLOTA_BOMBA_EXPLOTA: {
                    if (m_pBicho.GetSector() != null) {
                        SHOOT.Anonimo_DisparaGranadaPos(m_pBicho.GetPos(), m_pBicho.GetSector());
                    }
                    m_pTrampaCable = null;
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
                    m_pBicho.SetPintable(false);
                    Globals.g_pMundo.SentenciaBicho(m_pBicho);
                    break;
                }
        }
    }
    #endregion

    #region "Funciones de attach, borraVars, ..."
    public override int Attach(CBicho pBicho) {
        int iResultado = base.Attach(pBicho);
        if (iResultado == 0) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_GRANADA, m_Info);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_BOMBA); // Me puedo meter en una trampa
        }
        return iResultado;
    }
    public override void Detach() {
        base.Detach();
    }
    public void BorraVars() {
        m_uTimer = 0;
        m_pBichoLanzador = null;
        m_DescPosLanzamiento.DP_NULL();
        m_pTrampaCable = null;
        m_Info.uNumeroGranadas = 1;
    }
    public void LiberaVars() { }
    #endregion

    /// <summary>
    /// Values for the inventory grid: current count over the maximum stack, never shown in red.
    /// </summary>
    public bool GetDobleNumeritoEnCuadricula(ref int piNum1, ref int piNum2, ref bool pbEnRojo) {
        piNum1 = (int)m_Info.uNumeroGranadas;
        piNum2 = (int)TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_GRANADA);
        pbEnRojo = false;
        return true;
    }
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz) {
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_Info.uNumeroGranadas, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_GRANADA));
        return true;
    }

    #region "Serialización"
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            // Inicializo los valores del objeto antes de cargar nada.
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk()) {
            m_pBichoLanzador = _pRW.savPtr(m_pBichoLanzador);
            m_DescPosLanzamiento.Serialise(_pRW);
            m_uTimer = _pRW.savType(m_uTimer);
            m_pTrampaCable = _pRW.savPtr(m_pTrampaCable);
            m_Info.Serialise(_pRW);
            if (_pRW.IsReading()) {
                // The type info object must be registered again after loading.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_GRANADA, m_Info);
            }
        }
        return 0;
    }
    #endregion
}
