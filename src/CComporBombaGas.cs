/*
 * Turns a thrown gas grenade into a delayed gas cloud. MSG_TE_LANZO stores the thrower and the
 * target, sets a countdown from the throw distance and pulls the grenade out of most world lists.
 * Run counts that down and, at zero, spawns the cloud and condemns the grenade. CreaExplosionGas
 * builds the cloud by writing a text description, loading it, and creating and initialising a new
 * object from it. The grenade can also sit in a trap, and MSG_EXPLOTA_BOMBA_EXPLOTA sets it off
 * where it stands.
 */
using System;
using UnityEngine;
using System.Globalization;
using UnityEngine.Profiling;
using Unity.Mathematics;
using Object = System.Object;

public class CComporBombaGas : CCompor
{
    private const float VEL_GRANADA = 30f;      // Velocidad de la granada (unidades de distancia al segundo)
    /// <summary>
    /// Inserted as text into the cloud description, as the radius of both the collision cylinder
    /// and the selection cylinder; ALTURA_EXPLOSION supplies their height the same way.
    /// </summary>
    private const string RADIO_EXPLOSION = "50";
    private const string ALTURA_EXPLOSION = "50";
    private CBicho m_pBichoLanzador;        // Bicho que me ha lanzado
    private TDescriptorPosicion m_DescPosLanzamiento = new TDescriptorPosicion();
    /// <summary>
    /// Counted in Run calls, not seconds: each Run decrements it, and the cloud appears on the call
    /// that finds it at zero.
    /// </summary>
    private uint m_uTimer;                  // Momentos hasta que exploto (el tiempo de lanzamiento)

    /// <summary>
    /// The same instance is handed to the object by SetTipoBicho, both in Attach and after loading
    /// a save.
    /// </summary>
    private TInfoBombaGas m_Info = new TInfoBombaGas();
    
    public CComporBombaGas() { }

    /// <summary>
    /// End and BorraVars run before the count is read, so re-initialising starts from a blank
    /// state. A negative NUMUNIDADES becomes a huge unsigned value here, which PostInit then clamps
    /// to the maximum.
    /// </summary>
    public override int Init(CMsb pMsb) {
        End();
        BorraVars();
        m_Info.uNumeroGranadas = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
        return base.Init(pMsb);
    }
    /// <summary>
    /// Keeps the count between 1 and the fusion maximum for this type. With a maximum of 5, a count
    /// of 8 becomes 5 and a count of 0 becomes 1.
    /// </summary>
    public override void PostInit() {
        if (m_Info.uNumeroGranadas > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_GAS)) {
            m_Info.uNumeroGranadas = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_GAS);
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
    /// <summary>
    /// The countdown only fires once a thrower has been recorded. A timer of 2 explodes on the
    /// third Run after the throw.
    /// </summary>
    public override void Run() {
        if (m_pBichoLanzador != null &&
            m_uTimer == 0) {
            // Solo genero la explosion en el escenario donde este el destino
            if (m_pBichoLanzador.m_nEscenario == m_DescPosLanzamiento.pSector.GetIndiceEscenario()) {
                // Uses the thrower's scenario. It equals the target sector's scenario in this
                // branch.
                Aliado_DisparaBombaGasPos(m_pBichoLanzador, m_DescPosLanzamiento.Posicion);
            } else {
                // Uses the scenario that owns the target sector, so the cloud is created where the
                // grenade landed.
                Aliado_DisparaBombaGasPosDeOtroEscenarioADistancia(m_pBichoLanzador, m_DescPosLanzamiento.Posicion, m_DescPosLanzamiento.pSector.GetIndiceEscenario());
            }
            Globals.g_pMundo.SentenciaBicho(m_pBicho);
        }
        m_uTimer--;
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
                    if (pMsgTeLanzo.pTransfer != null) {
                        v3Dest = pMsgTeLanzo.pTransfer.GetPos();
                    } else {
                        v3Dest = m_DescPosLanzamiento.Posicion;
                    }
                    // Distance divided by VEL_GRANADA and truncated: 75 units gives 2 ticks, and
                    // 20 units gives 0, which the next check raises to 1.
                    m_uTimer = (uint)(GlobalMembers.DistVector(m_pBichoLanzador.GetPos(), v3Dest) / VEL_GRANADA);
                    if (m_uTimer <= 0) {
                        m_uTimer = 1;
                    }

                    // Saco de todas mis listas y solo me dejo, pintar, mover, y con dialogeer, y en la celda
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
                    break;
                }

            // El mensaje me llega a mi, la Bomba de retardo, para que SALTE y ...
            case TMensaje.MSG_TE_PONGO_EN_TRAMPA: {
                    // Solo me puedo meter en la trampa de alguien
                    if (m_Info.pTrampaCable != null) {
                        // The grenade can be held by only one trap, so the previous holder is told
                        // it has lost its item before the new trap is recorded.
                        m_Info.pTrampaCable.RecibeMensaje((int)TMensaje.MSG_TE_HAN_QUITADO_ITEM_CON_TUS_TRAMPAS, this.m_pBicho);
                    }
                    m_Info.pTrampaCable = ((CBicho)objParam);
                    break;
                }
            case TMensaje.MSG_TE_QUITO_DE_TRAMPA: {
                    m_Info.pTrampaCable = null;
                    break;
                }

            // Explodes at the grenade's own position on behalf of itself, then removes and hides
            // the object. It does not condemn the object here.
            case TMensaje.MSG_EXPLOTA_BOMBA_EXPLOTA: {
                    TVector3 v3 = m_pBicho.GetPos();
                    Aliado_DisparaBombaGasPos(m_pBicho, v3);
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
                    m_pBicho.SetPintable(false);
                    break;
                }
        }
    }
    #endregion

    #region "Funciones de attach, borraVars, ..."
    public override int Attach(CBicho pBicho) {
        int iResultado = base.Attach(pBicho);
        if (iResultado == Base.RET_OK) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_GAS, m_Info);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_BOMBA); // Me puedo meter en una tramp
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
        m_Info.pTrampaCable = null;
        m_Info.uNumeroGranadas = 1;
    }
    public void LiberaVars() { }
    #endregion

    public bool GetDobleNumeritoEnCuadricula(ref int piNum1, ref int piNum2, ref bool pbEnRojo) {
        piNum1 = (int)m_Info.uNumeroGranadas;
        piNum2 = (int)TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_GAS);
        pbEnRojo = false;
        return true;
    }
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz) {
        // Shows the count against the fusion maximum, for example "3/5".
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_Info.uNumeroGranadas, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_GAS));
        
        return true;
    }

    #region "Serialización" 
    /// <summary>
    /// When reading, the fields are cleared first. Writing and reading then go through the same
    /// field order, which must stay aligned.
    /// </summary>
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
            m_Info.Serialise(_pRW);
            this.MiSav(_pRW);
        }
        return 0;
    }
    /// <summary>
    /// Re-registers m_Info as the object's type info after a load, because SetTipoBicho is
    /// otherwise only called in Attach.
    /// </summary>
    private int MiSav(ISavRW pRW) {
        if (pRW.IsReading()) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_GAS, m_Info);
        }
        return 0;
    }
    #endregion

    private void Aliado_DisparaBombaGasPos(CBicho pSrcBicho, TVector3 pDestPoint) {
        CreaExplosionGas(pDestPoint, pSrcBicho.m_nEscenario);
    }
    private void Aliado_DisparaBombaGasPosDeOtroEscenarioADistancia(CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario) {
        CreaExplosionGas(pDestPoint, iEscenario);
    }

    /// <summary>
    /// Builds a description string with a new token, the position (formatted with the invariant
    /// culture), the scenario name, the cylinder sizes and the ComporExplosionGas behaviour, and
    /// loads it as a CMsb.
    /// </summary>
    private void CreaExplosionGas(TVector3 pDestPoint, int iEscenario) {
        CToken token = new CToken();
        CMsb pMsbCargada = null;
        Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(token, "13SAGNOISOLPXE13");

        String s = string.Format(CultureInfo.InvariantCulture, "   [    .TOKEN {0}    .POS [ .XYZ ( {1:f} {2:f} {3:f} ) .ESC {4} ]    .VOLCOLISION ( " +
            "Cilindro [ .RADIO {5} .ALTURA {6} ] )    .TIPOCOLISION ATRAVESABLE    .ZONASELECCION " +
            "( Cilindro [ .RADIO {7} .ALTURA {8} ] )    .COMPORTAMIENTO ( ComporExplosionGas [ ] )  ] ",
            token.GetString(), pDestPoint.x, pDestPoint.y, pDestPoint.z,
            Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(iEscenario).GetNombre(), RADIO_EXPLOSION, ALTURA_EXPLOSION,
            RADIO_EXPLOSION, ALTURA_EXPLOSION);
        ByteBuffer pBuffer = new ByteBuffer(s);

        CInfoCMsb pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(pBuffer, null);
        pMsbCargada = pInfoMsb.GetMsb();

        // Ya esta cargado, saco la nueva granada
        CBicho pBichoGranada = new CBicho();
        // The new object is initialised from the loaded description. That description is released
        // only at the end, after Init and PostInit have read it.
        pBichoGranada.Init(pMsbCargada, null);
        pBichoGranada.PostInit();
        //Insertar en mundo y en estructuras
        Globals.g_pMundo.MeteBichoEnMundo(pBichoGranada);
        // The cloud is put into both the execution list and the visibility list, so it both runs
        // and can be seen.
        Globals.g_pMundo.MeteBichoEnListas(pBichoGranada, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
        Globals.g_pMundo.MeteBichoEnListas(pBichoGranada, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
        Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
    }
}
