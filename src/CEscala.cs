/*
 * Builds one action for a character from a CMsb message, saves and loads it through ISavRW, and
 * resolves it at run time. Init reads the type string at index 0 and the parameter block at index
 * 1. One of the CreaAccion helpers then builds a TAccion subclass whose Verbo matches its concrete
 * type. miSav depends on that match: it exchanges the verb byte first and then casts m_pAccion to
 * the subclass that verb selects. GetEscala resolves the transfer objects of an IR_A_TRANSFER
 * action by token on first use, and End releases the action only when m_bOk is set.
 */
using UnityEngine;

/*
 * heredoc CLASSDOC Esto se usa en el mundo 2D
 * <summary>
 * Clase para describir las escalas.
 * </summary>
 * CLASSDOC
 */
public class CEscala : ISavRWSerialise
{
    /// <summary>
    /// Direction values for GetEscala. Only equality with DI_HACIA_ADELANTE is tested, so any other
    /// value, DI_HACIA_ATRAS included, takes the VUELTA branch.
    /// </summary>
    public const int DI_HACIA_ADELANTE = 1;
    public const int DI_HACIA_ATRAS = -1;

    /// <summary>
    /// The current action. Its runtime type must correspond to its Verbo, because miSav and
    /// LiberaVars cast it according to that verb. After Init it is never null.
    /// </summary>
    public TAccion m_pAccion;
    /// <summary>
    /// Set when Init returns 0 or when a load reads true. It gates both End and the action body in
    /// Serialise.
    /// </summary>
    bool m_bOk;

    /// <summary>
    /// Stored as a single byte by TAccion.Serialise and miSav, so member order is part of the saved
    /// format. Inserting or reordering values changes what existing saves load as.
    /// </summary>
    public enum TVerbo
    {
        V_NULO,
        V_IR_A_PUNTO,
        V_TIRARSE_AL_SUELO,
        V_LEVANTARSE,
        V_ENCORVARSE,
        V_ARRODILLARSE,
        V_ESPERAR,
        V_ENCARARSE,
        V_IR_A_TRANSFER,
        V_SUMERGIR,
        V_EMERGER,
        V_LANZAR_TRIGGER,
        V_ENLAZAR_CON_RUTA,
        V_POSE_COSTUMBRISTA,
        V_POSE_REPETIDA
    }

    /// <summary>
    /// Also saved as a byte. GetModo maps MODO strings onto these values, and AGACHADO produces
    /// MIAP_ARRASTRANDO.
    /// </summary>
    public enum TModoIrAPunto
    {
        MIAP_ANDANDO,
        MIAP_CORRIENDO,
        MIAP_ARRASTRANDO,
        MIAP_ENCORVADO
    }

    public enum TModoVigilar
    {
        MVIG_ESCANEANDO,
        MVIG_MIRANDO_AL_FRENTE
    }

    /// <summary>
    /// Base action carrying only the verb. It is used directly for verbs without parameters and as
    /// the V_NULO fallback. Each subclass calls base.Serialise first, so the verb byte always
    /// precedes its own fields.
    /// </summary>
    public class TAccion : ISavRWSerialise
    {
        public TVerbo Verbo;
        public virtual int Serialise(ISavRW _pRW)
        {
            // savType returns the value and its result is assigned back, so the same line serves
            // both saving and loading.
            Verbo = (TVerbo)_pRW.savType((byte)this.Verbo);
            return 0;
        }
    }

    public class TAcc_IrAPunto : TAccion
    {
        public TModoIrAPunto Modo;
        /// <summary>
        /// Created inline so it is never null when CreaAccionIrAPunto or DescPos.Serialise write
        /// into it.
        /// </summary>
        public TDescriptorPosicion DescPos = new TDescriptorPosicion();
        /// <summary>
        /// Id from GetIdEscenarioMundoVisualByName. Cast to uint, it also selects the map used for
        /// the sector lookup.
        /// </summary>
        public int iEscenario;
        /// <summary>
        /// Taken from VEL. It is replaced by the fVelDefecto given to Init when the message yields
        /// 0.
        /// </summary>
        public float fVel;
        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            Modo = (TModoIrAPunto)_pRW.savType((byte)Modo);
            // The order of these calls defines the saved layout: verb, mode byte, position
            // descriptor, scenario, speed.
            DescPos.Serialise(_pRW);
            iEscenario = _pRW.savType(iEscenario);
            fVel = _pRW.savType(fVel);
            return 0;
        }
    }

    public class TAcc_Esperar : TAccion
    {
        public int iTiempo;
        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            iTiempo = _pRW.savType(iTiempo);
            return 0;
        }
    }

    public class TAcc_LanzarTrigger : TAccion
    {
        /// <summary>
        /// The value Base.Str2Fli produces from the TRIGGER string.
        /// </summary>
        public uint uTrigger;
        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            uTrigger = _pRW.savType(uTrigger);
            return 0;
        }
    }

    public class TAcc_EnlazarConRuta : TAccion
    {
        public string sRuta;
        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            sRuta = _pRW.savStandardSerialise(sRuta);
            return 0;
        }
    }


    public class TAcc_Encararse : TAccion
    {
        public TAngulo Angulo;

        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            Angulo = _pRW.savType(Angulo);
            return 0;
        }
    }

    public class TAcc_IrATransfer : TAccion
    {
        public TModoIrAPunto Modo;
        public float fVel;

        //Estos valores no se guardan jamás, se cargan al vuelo de las propiedades del transfer al llamar a GetEscala()
        public CBicho pTransfer = null;
        /// <summary>
        /// pTransferIda and pTransferVuelta cache token lookups. pTransfer holds whichever of the
        /// two the latest GetEscala call selected.
        /// </summary>
        public CBicho pTransferIda = null;
        public CBicho pTransferVuelta = null;

        public string sTransferIda; //Estos me sirven para buscar los valores del transfer de ida o de vuelta.
        public string sTransferVuelta;

        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            Modo = (TModoIrAPunto)_pRW.savType((byte)Modo);
            fVel = _pRW.savType(fVel);
            // Only the tokens are written. The CBicho references are not, so GetEscala rebuilds
            // them from these strings.
            sTransferIda = _pRW.savStandardSerialise(sTransferIda);
            sTransferVuelta = _pRW.savStandardSerialise(sTransferVuelta);
            return 0;
        }
    }

    public class TAcc_PoseCostumbrista : TAccion
    {
        public TDescriptorPosicion DescPos = new TDescriptorPosicion();
        /// <summary>
        /// Filled by CreaAccionPoseCostumbrista, saved with savSerialiseSet, and emptied by
        /// LiberaPoseCostumbrista.
        /// </summary>
        public CDynamicSet<TPoseCostumbrista> PosesCostumbristas = new CDynamicSet<TPoseCostumbrista>();

        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            DescPos.Serialise(_pRW);
            PosesCostumbristas = _pRW.savSerialiseSet<TPoseCostumbrista>(PosesCostumbristas);
            return 0;
        }
    }

    public class TAcc_PoseRepetida : TAccion
    {
        public uint uSecuencia;
        public uint uNumeroDeVeces;
        public override int Serialise(ISavRW _pRW)
        {
            base.Serialise(_pRW);
            uSecuencia = _pRW.savType(uSecuencia);
            uNumeroDeVeces = _pRW.savType(uNumeroDeVeces);
            return 0;
        }
    }

    /// <summary>
    /// A new instance stays not ok until Init or Serialise sets m_bOk, so End does nothing on it.
    /// </summary>
    public CEscala()
    {
        m_bOk = false;
    }

    /*
     * heredoc PUBLICAPI Esto se usa en el mundo 2D
     * VERSION VERSION_2_0
     * <summary>
     * Inicializa esta escala.
     * </summary>
     * <param name="pMsb">Mensaje de datos de inicialización.</param>
     * <param name="fVelDefecto">Velocidad por defecto.</param>
     * PUBLICAPI
     */
    public int Init(CMsb pMsb, float fVelDefecto, bool bReverse = false)
    {
        CMsb pMsgP;
        int ret = 0;

        // Clears the action reference so the fallback further down can tell whether a helper built
        // one.
        BorraVars();

        // Index 0 holds the type string and index 1 holds the parameter block.
        if (pMsb != null)
            pMsgP = pMsb.GetByIndex(0);
        else
            pMsgP = null;

        if (pMsgP != null)
        {
            string sTpo = pMsgP.GetStr();
            // May be null. The parameterised helpers then build nothing and the V_NULO fallback
            // applies, while ret stays 0.
            CMsb pMsgParams = pMsb.GetByIndex(1);

            // Each type string is compared with Base.stricmp, where 0 means a match. AGACHARSE
            // maps to V_TIRARSE_AL_SUELO and BUCEAR to V_SUMERGIR. An unrecognised type leaves
            // m_pAccion null.
            if (Base.stricmp(sTpo, "IR_A_PUNTO") == 0)
            {
                CreaAccionIrAPunto(pMsgParams, fVelDefecto);
            }
            else if (Base.stricmp(sTpo, "AGACHARSE") == 0)
            {
                CreaAccion(TVerbo.V_TIRARSE_AL_SUELO);
            }
            else if (Base.stricmp(sTpo, "LEVANTARSE") == 0)
            {
                CreaAccion(TVerbo.V_LEVANTARSE);
            }
            else if (Base.stricmp(sTpo, "ENCORVARSE") == 0)
            {
                CreaAccion(TVerbo.V_ENCORVARSE);
            }
            else if (Base.stricmp(sTpo, "ARRODILLARSE") == 0)
            {
                CreaAccion(TVerbo.V_ARRODILLARSE);
            }
            else if (Base.stricmp(sTpo, "ESPERAR") == 0)
            {
                CreaAccionEsperar(pMsgParams);
            }
            else if (Base.stricmp(sTpo, "ENCARARSE") == 0)
            {
                CreaAccionEncararse(pMsgParams);
            }
            else if (Base.stricmp(sTpo, "IR_A_TRANSFER") == 0)
            {
                // bReverse is passed on so that the IDA and VUELTA keys can be swapped.
                CreaAccionIrATransfer(pMsgParams, fVelDefecto, bReverse);
            }
            else if (Base.stricmp(sTpo, "BUCEAR") == 0)
            {
                CreaAccion(TVerbo.V_SUMERGIR);
            }
            else if (Base.stricmp(sTpo, "EMERGER") == 0)
            {
                CreaAccion(TVerbo.V_EMERGER);
            }
            else if (Base.stricmp(sTpo, "LANZAR_TRIGGER") == 0)
            {
                CreaAccionLanzarTrigger(pMsgParams);
            }
            else if (Base.stricmp(sTpo, "ENLAZAR_CON_RUTA") == 0)
            {
                CreaAccionEnlazarConRuta(pMsgParams);
            }
            else if (Base.stricmp(sTpo, "POSE_COSTUMBRISTA") == 0)
            {
                CreaAccionPoseCostumbrista(pMsgParams);
            }
            else if (Base.stricmp(sTpo, "POSE_REPETIDA") == 0)
            {
                CreaAccionPoseRepetida(pMsgParams);
            }
        }

        // Guarantees a non-null action, so later reads of m_pAccion.Verbo have one to read.
        if (m_pAccion == null)
        {
            m_pAccion = new TAccion();
            m_pAccion.Verbo = TVerbo.V_NULO;
        }

        // Only a missing type entry counts as failure. An unknown type or a missing parameter
        // block still returns 0 with a V_NULO action. For example, a null pMsb gives ret 1 and
        // m_bOk false.
        if (pMsgP == null)
            ret = 1;

        m_bOk = (ret == 0);
        return ret;
    }

    /*
     * heredoc PUBLICAPI Esto se usa en el mundo 2D
     * <summary>
     * Elimina los datos de la escala.
     * </summary>
     * PUBLICAPI
     */
    public void End()
    {
        // Clearing the flag after release makes a second End call do nothing.
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Drops the reference without releasing anything. It runs before a new action is built or
    /// loaded.
    /// </summary>
    public void BorraVars()
    {
        m_pAccion = null;
    }

    /// <summary>
    /// A V_POSE_COSTUMBRISTA action has its pose set released before the reference is dropped.
    /// Other verbs only lose the reference.
    /// </summary>
    public void LiberaVars()
    {
        if (m_pAccion.Verbo == TVerbo.V_POSE_COSTUMBRISTA)
        {
            LiberaPoseCostumbrista(m_pAccion);
        }

        m_pAccion = null;
    }

    /*
     * heredoc PUBLICAPI Esto se usa en el mundo 2D
     * VERSION VERSION_2_0
     * <summary>
     * Serializa.
     * </summary>
     * <param name="_pRW">Interfaz de lectura/escritura.</param>
     * PUBLICAPI
     */
    public int miSav(ISavRW _pRW)
    {
        int Ret;

        Ret = 0;
        // The verb byte goes first. On save it comes from the current action, or is V_NULO when
        // there is none. On load, the value read decides which subclass the following fields are
        // read into.
        TVerbo Verbo = (TVerbo)_pRW.savType(m_pAccion != null ? (byte)m_pAccion.Verbo : (byte)TVerbo.V_NULO);
        switch (Verbo)
        {
            // Parameterless verbs, V_NULO included, go through the base TAccion with a ref call.
            case TVerbo.V_NULO:
            case TVerbo.V_TIRARSE_AL_SUELO:
            case TVerbo.V_LEVANTARSE:
            case TVerbo.V_ENCORVARSE:
            case TVerbo.V_ARRODILLARSE:
            case TVerbo.V_SUMERGIR:
            case TVerbo.V_EMERGER:
                _pRW.savSerialiseInstance(ref m_pAccion);
                break;
            // For the remaining verbs, m_pAccion is cast to the subclass named by the verb and the
            // returned instance replaces it. The cast holds when the action is null or was built
            // by the matching CreaAccion helper.
            case TVerbo.V_LANZAR_TRIGGER:
                var acLanzTrigger = _pRW.savSerialiseInstanceNoRef<TAcc_LanzarTrigger>((TAcc_LanzarTrigger)m_pAccion);
                m_pAccion = acLanzTrigger;
                break;
            case TVerbo.V_ENLAZAR_CON_RUTA:
                var acEnlazarConRuta = _pRW.savSerialiseInstanceNoRef<TAcc_EnlazarConRuta>((TAcc_EnlazarConRuta)m_pAccion);
                m_pAccion = acEnlazarConRuta;
                break;
            case TVerbo.V_IR_A_PUNTO:
                var acIr = _pRW.savSerialiseInstanceNoRef<TAcc_IrAPunto>((TAcc_IrAPunto)m_pAccion);
                m_pAccion = acIr;
                break;
            case TVerbo.V_ESPERAR:
                var acEsp = _pRW.savSerialiseInstanceNoRef<TAcc_Esperar>((TAcc_Esperar)m_pAccion);
                m_pAccion = acEsp;
                break;
            case TVerbo.V_ENCARARSE:
                var acEnc = _pRW.savSerialiseInstanceNoRef<TAcc_Encararse>((TAcc_Encararse)m_pAccion);
                m_pAccion = acEnc;
                break;
            case TVerbo.V_IR_A_TRANSFER:
                var acTran = _pRW.savSerialiseInstanceNoRef<TAcc_IrATransfer>((TAcc_IrATransfer)m_pAccion);
                m_pAccion = acTran;
                break;
            case TVerbo.V_POSE_COSTUMBRISTA:
                var acPC = _pRW.savSerialiseInstanceNoRef<TAcc_PoseCostumbrista>((TAcc_PoseCostumbrista)m_pAccion);
                m_pAccion = acPC;
                break;
            case TVerbo.V_POSE_REPETIDA:
                var acPR = _pRW.savSerialiseInstanceNoRef<TAcc_PoseRepetida>((TAcc_PoseRepetida)m_pAccion);
                m_pAccion = acPR;
                break;
        }

        return Ret;
    }

    /// <summary>
    /// Returns this. For V_IR_A_TRANSFER it first sets pTransfer for the requested direction. Other
    /// verbs come back unchanged, and bEsTiempoDeInicio is not read.
    /// </summary>
    public CEscala GetEscala(int iDireccion, bool bEsTiempoDeInicio = false)
    {
        if(m_pAccion.Verbo == TVerbo.V_IR_A_TRANSFER)
        {
            var pAcc = (TAcc_IrATransfer)m_pAccion;

            if(iDireccion == DI_HACIA_ADELANTE)
            {
                // Forward resolution tries the cached pTransferIda first, then looks up
                // sTransferIda by token. Failing both, it takes the VUELTA transfer, cached or
                // looked up, and asks its info for GetHermano. The result is cached so later calls
                // skip the lookups. If every step fails, pTransfer ends null.
                if (pAcc.pTransferIda == null)
                {
                    if (pAcc.sTransferIda.Length != 0)
                        pAcc.pTransferIda = Globals.g_pMundo.GetBichoPorToken(pAcc.sTransferIda);

                    if (pAcc.pTransferIda == null)
                    {
                        CBicho pTransferAux = pAcc.pTransferVuelta;
                        if (pTransferAux == null && pAcc.sTransferVuelta.Length != 0)
                            pTransferAux = Globals.g_pMundo.GetBichoPorToken(pAcc.sTransferVuelta);

                        if (pTransferAux != null)
                        {
                            // The result of GetInfoEspecial is cast to TInfoPuerta, whose
                            // GetHermano supplies the partner transfer.
                            var pInfo = (TInfoPuerta)pTransferAux.GetInfoEspecial();
                            if (pInfo != null)
                            {
                                pAcc.pTransferIda = pInfo.GetHermano();
                            }
                        }
                    }
                }

                pAcc.pTransfer = pAcc.pTransferIda;
            }
            else
            {
                // Mirrors the forward branch: VUELTA is tried by token first, then derived from
                // the hermano of the IDA transfer.
                if (pAcc.pTransferVuelta == null)
                {
                    if (pAcc.sTransferVuelta.Length != 0)
                        pAcc.pTransferVuelta = Globals.g_pMundo.GetBichoPorToken(pAcc.sTransferVuelta);

                    if (pAcc.pTransferVuelta == null)
                    {
                        CBicho pTransferAux = pAcc.pTransferIda;
                        if (pTransferAux == null && pAcc.sTransferIda.Length != 0)
                            pTransferAux = Globals.g_pMundo.GetBichoPorToken(pAcc.sTransferIda);

                        if (pTransferAux != null)
                        {
                            var pInfo = (TInfoPuerta)pTransferAux.GetInfoEspecial();
                            if (pInfo != null)
                            {
                                pAcc.pTransferVuelta = pInfo.GetHermano();
                            }
                        }
                    }
                }

                pAcc.pTransfer = pAcc.pTransferVuelta;
            }
        }
        return this;
    }

    /// <summary>
    /// On load the old action is forgotten first, then m_bOk is exchanged. The action body is in
    /// the stream only when m_bOk is true, so a not-ok instance saves just the flag.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            miSav(_pRW);
        }

        return 0;
    }

    /// <summary>
    /// Maps the MODO key to a TModoIrAPunto. Any value not listed keeps MIAP_ANDANDO.
    /// </summary>
    TModoIrAPunto GetModo(CMsb pMsb)
    {
        TModoIrAPunto ret = TModoIrAPunto.MIAP_ANDANDO;
        string sMod = pMsb.FindKeyedStr("MODO");
        if (Base.stricmp(sMod, "ANDANDO") == 0)
        {
            ret = TModoIrAPunto.MIAP_ANDANDO;
        }
        else if (Base.stricmp(sMod, "CORRIENDO") == 0)
        {
            ret = TModoIrAPunto.MIAP_CORRIENDO;
        }
        else if (Base.stricmp(sMod, "AGACHADO") == 0)
        {
            ret = TModoIrAPunto.MIAP_ARRASTRANDO;
        }
        else if (Base.stricmp(sMod, "ENCORVADO") == 0)
        {
            ret = TModoIrAPunto.MIAP_ENCORVADO;
        }

        return ret;
    }


    /// <summary>
    /// Used for verbs without parameters, so the parameter block is not read.
    /// </summary>
    void CreaAccion(TVerbo Verbo)
    {
        m_pAccion = new TAccion();

        if (m_pAccion != null)
        {
            m_pAccion.Verbo = Verbo;
        }
    }

    void CreaAccionEsperar(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_Esperar();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_ESPERAR;

                var pAcc = (TAcc_Esperar)m_pAccion;
                pAcc.iTiempo = pMsb.FindKeyedInt("TIEMPO");
            }
        }
    }
    void CreaAccionIrAPunto(CMsb pMsb, float fVelDefecto)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_IrAPunto();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_IR_A_PUNTO;

                var pAcc = (TAcc_IrAPunto)m_pAccion;
                pMsb.FindKeyedVector3("XYZ", ref pAcc.DescPos.Posicion);
                string sEsc = pMsb.FindKeyedStr("ESC");
                // The ESC name is turned into a scenario id, and that id selects the map whose
                // FindSector3D locates the sector holding XYZ. XYZ must therefore be read before
                // the sector lookup.
                pAcc.iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(sEsc);
                pAcc.DescPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pAcc.iEscenario).FindSector3D(pAcc.DescPos.Posicion);
                // A speed of exactly 0 is replaced by the default. For example, VEL 0 with
                // fVelDefecto 2.5 stores 2.5, while VEL 1.2 stays 1.2.
                pAcc.fVel = pMsb.FindKeyedFloat("VEL");
                if (pAcc.fVel == 0.0f)
                {
                    pAcc.fVel = fVelDefecto;
                }

                pAcc.Modo = GetModo(pMsb);
            }
        }
    }

    void CreaAccionIrATransfer(CMsb pMsb, float fVelDefecto, bool bReverse)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_IrATransfer();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_IR_A_TRANSFER;

                var pAcc = (TAcc_IrATransfer)m_pAccion;

                pAcc.fVel = pMsb.FindKeyedFloat("VEL");
                // The caches are cleared so that GetEscala looks the transfers up afresh.
                pAcc.pTransferIda = null;
                pAcc.pTransferVuelta = null;
                pAcc.pTransfer = null;

                if (pAcc.fVel == 0.0f)
                {
                    pAcc.fVel = fVelDefecto;
                }

                pAcc.Modo = GetModo(pMsb);

                // With bReverse the keys are swapped, so the forward direction in GetEscala uses
                // the message's VUELTA token and the backward direction uses IDA.
                pAcc.sTransferIda = pMsb.FindKeyedStr(bReverse ? "VUELTA" : "IDA");
                pAcc.sTransferVuelta = pMsb.FindKeyedStr(bReverse ? "IDA" : "VUELTA");
            }
        }
    }

    void CreaAccionEncararse(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_Encararse();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_ENCARARSE;

                var pAcc = (TAcc_Encararse)m_pAccion;
                // ANGULO is read as degrees through MakeAnguloGrados.
                pAcc.Angulo = TAngulo.MakeAnguloGrados(pMsb.FindKeyedFloat("ANGULO"));
            }
        }
    }

    void CreaAccionLanzarTrigger(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_LanzarTrigger();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_LANZAR_TRIGGER;

                var pAcc = (TAcc_LanzarTrigger)m_pAccion;
                string sTrigger = pMsb.FindKeyedStr("TRIGGER");
                // Base.Str2Fli converts the TRIGGER string into the stored uTrigger value.
                pAcc.uTrigger = Base.Str2Fli(sTrigger);
            }
        }
    }

    void CreaAccionEnlazarConRuta(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_EnlazarConRuta();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_ENLAZAR_CON_RUTA;

                var pAcc = (TAcc_EnlazarConRuta)m_pAccion;
                string sRuta = pMsb.FindKeyedStr("RUTA");
                pAcc.sRuta = sRuta;
            }
        }
    }

    void CreaAccionPoseCostumbrista(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_PoseCostumbrista();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_POSE_COSTUMBRISTA;

                var pAcc = (TAcc_PoseCostumbrista)m_pAccion;
                // The action's position and sector are resolved as in CreaAccionIrAPunto, but the
                // scenario id is not kept on the action.
                pMsb.FindKeyedVector3("XYZ", ref pAcc.DescPos.Posicion);
                string sEsc = pMsb.FindKeyedStr("ESC");
                int iEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(sEsc);
                pAcc.DescPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEsc).FindSector3D(pAcc.DescPos.Posicion);

                // POSES COSTUMBRISTAS: MUNDO
                int i = 0;

                // Each indexed child of POSES becomes one TPoseCostumbrista, and null children are
                // skipped. POSES is looked up again on every pass, both for the count and for the
                // child.
                for (i = 0; i < pMsb.FindKey("POSES").GetNumIndexed(); i++)
                {
                    var pMsbPose = pMsb.FindKey("POSES").GetByIndex(i);
                    if (pMsbPose != null)
                    {
                        var pPose = new TPoseCostumbrista();
                        // Borravars resets the new pose before its fields are filled.
                        pPose.Borravars();
                        pMsbPose.GetStr();
                        pMsbPose.FindKeyedVector3("XYZ", ref pPose.DescPos.Posicion);
                        sEsc = pMsbPose.FindKeyedStr("ESC");
                        iEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(sEsc);
                        // Each pose reads its own ESC, so its sector comes from the map of that
                        // scenario rather than the action's.
                        pPose.DescPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEsc).FindSector3D(pPose.DescPos.Posicion);
                        pPose.Angulo = TAngulo.MakeAnguloGrados(pMsbPose.FindKeyedFloat("ANGULO"));
                        // Both animations are looked up by name through ENUMSEC_FindByName.
                        // PORCENTAJEANIM2 is stored as read.
                        string sAnim = pMsbPose.FindKeyedStr("ANIMACION1");
                        pPose.Anim1 = CInfoAnim.ENUMSEC_FindByName(sAnim);
                        sAnim = pMsbPose.FindKeyedStr("ANIMACION2");
                        pPose.Anim2 = CInfoAnim.ENUMSEC_FindByName(sAnim);
                        pPose.fPorcentajeAnim2 = pMsbPose.FindKeyedFloat("PORCENTAJEANIM2");

                        pAcc.PosesCostumbristas.Inserta(pPose);
                    }
                }

            }


        }
    }
    void CreaAccionPoseRepetida(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_pAccion = new TAcc_PoseRepetida();
            if (m_pAccion != null)
            {
                m_pAccion.Verbo = TVerbo.V_POSE_REPETIDA;

                var pAcc = (TAcc_PoseRepetida)m_pAccion;

                string sAnim = pMsb.FindKeyedStr("ANIMACION");
                pAcc.uSecuencia = CInfoAnim.ENUMSEC_FindByName(sAnim);
                // The int is cast to uint, so a negative REPETICIONES wraps to a very large count.
                pAcc.uNumeroDeVeces = (uint)pMsb.FindKeyedInt("REPETICIONES");
            }
        }
    }

    /// <summary>
    /// Empties the set and then calls End on it. The cast requires a TAcc_PoseCostumbrista, which
    /// LiberaVars ensures by checking the verb before calling.
    /// </summary>
    void LiberaPoseCostumbrista(TAccion pAccion)
    {
        if(pAccion != null)
        {
            var pPoseC = (TAcc_PoseCostumbrista)pAccion;

            pPoseC.PosesCostumbristas.Vacia();
            pPoseC.PosesCostumbristas.End();

        }
    }
}
