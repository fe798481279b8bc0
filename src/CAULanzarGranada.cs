using UnityEngine;

public class CAULanzarGranada : CAcUsuario
{
    private const float ANG_MARGEN = 5f;
    private const float DEPLAZAMIENTO_INICIAL_BOMBA_HUMO = 0f;
    private const float DISTANCIA_SUFICIENTEMENTE_GRANDE = 1000f;

    #region Enums

    private enum EEstado
    {
        E_INACTIVO = 0,
        E_ESPERANDO_ACTIVACION,
        E_ESPERANDO_ANIMACIONES,
        E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR,    // Se da la vuelta lentamente para recuperar la posición inicial y cuando termine la secuencia
                                               // llameo a Desactiva
        /// <summary>
        /// Verso para lanzar un bote de humo por transfer
        /// </summary>
        E_YENDO_A_TIRAR_BOTE_HUMO_POR_VENTANA,
        /// <summary>
        /// Se levanta y vuelve a tirar la granda de humo
        /// </summary>
        E_LEVANTANDOSE_PARA_TIRAR_BOMBA_HUMO_POR_VENTANA,
        /// <summary>
        /// Lanzando la bomba de humo que soltó por una ventana
        /// </summary>
        E_LANZANDO_BOTE_HUMO_POR_VENTANA,
        /// <summary>
        /// Se está deteniendo.
        /// </summary>
        E_FRENANDO
    }

    /// <summary>
    /// Lista de granadas que soporta la accion.
    /// </summary>
    private enum ETipoGranada
    {
        /// <summary>
        /// Vale para granada o granada molotov
        /// </summary>
        G_EXPLOSIVA,

        /// <summary>
        /// Vale para bomba de gas o bomba de gas molotov
        /// </summary>
        G_GAS,
    }

    #endregion

    #region Member Fields

    private EEstado m_uEstado;
    private TipoBicho m_uTipoGranada;
    private TDescriptorPosicion m_DescPosTarget = new TDescriptorPosicion();
    private bool m_bTransferible;

    /// <summary>
    /// Me indica que ya he lanzado la granada ya por si acabo la acción sin llegar a tirar la granada tirarla de todas maneras.
    /// </summary>
    private bool m_bGranadaLanzada;

    private bool m_bPonerDramatica;
    private CBicho m_pBichoTransfer;

    #endregion

    #region Constructors

    public CAULanzarGranada()
    {

    }

    #endregion

    #region Private Methods

    public override int Init(CMsb pMsb)
    {
        BorraVars();

        return base.Init(pMsb);
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Enlazo la unidad a un bicho para poder funcionar.
    /// </summary>
    /// <param name="pBicho"></param>
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        base.Run();

        switch (m_uEstado)
        {
            case EEstado.E_ESPERANDO_ACTIVACION:
                runEsperandoActivacion();
                break;
            case EEstado.E_ESPERANDO_ANIMACIONES:
                runEsperandoAnimaciones();
                break;
            case EEstado.E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR:
                runVuelveAMirarDespuesDeLanzar();
                break;
            case EEstado.E_YENDO_A_TIRAR_BOTE_HUMO_POR_VENTANA:
                Run_YendoATirarBoteHumoPorVentana();
                break;
            case EEstado.E_LEVANTANDOSE_PARA_TIRAR_BOMBA_HUMO_POR_VENTANA:
                Run_LevantandoseParaTirarBombaHumoPorVentana();
                break;
            case EEstado.E_LANZANDO_BOTE_HUMO_POR_VENTANA:
                Run_LanzandoBoteHumoPorVentana();
                break;
            case EEstado.E_FRENANDO:
                Run_Frenando();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Recibe las órdenes de usuario. Devuelve true si la acción es capaz de procesar
    /// la orden que hay en el mensaje y por tanto la ha consumido (true) o false si no.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bResult = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            // The grenade type is set before dispatching because the order methods read
            // m_uTipoGranada to check stock, pick the sequence and mark the inventory item.
            case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA:
                {
                    m_uTipoGranada = TipoBicho.TPB_GRANADA;
                    ordenLanzarGranada(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER:
                {
                    m_uTipoGranada = TipoBicho.TPB_GRANADA;
                    ordenLanzarGranadaPorTransfer(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS:
                {
                    m_uTipoGranada = TipoBicho.TPB_BOMBA_GAS;
                    ordenLanzarGranada(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER:
                {
                    m_uTipoGranada = TipoBicho.TPB_BOMBA_GAS;
                    ordenLanzarGranadaPorTransfer(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV:
                {
                    m_uTipoGranada = TipoBicho.TPB_MOLOTOV;
                    ordenLanzarGranada(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER:
                {
                    m_uTipoGranada = TipoBicho.TPB_MOLOTOV;
                    ordenLanzarGranadaPorTransfer(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO:
                {
                    m_uTipoGranada = TipoBicho.TPB_BOMBA_HUMO;
                    ordenLanzarGranada(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA:
                {
                    m_uTipoGranada = TipoBicho.TPB_BOMBA_HUMO;
                    ordenLanzarBombaHumoPorTransfer(pOrdenUsuario);
                }
                break;
            // A stop order is consumed here too, so it never reaches other actions while this one
            // is listed.
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                {
                    ordenDejaDeIr();
                }
                break;
            // Unknown verbs return false so the order can be handled elsewhere.
            default:
                bResult = false;
                break;
        }

        return bResult;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        CBicho pGranada;
        // Tiene granadas
        pGranada = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_GRANADA, null);
        if (pGranada != null)
        {
            pInfoAliado.uNumGranadas = ((TInfoGranada)pGranada.GetInfoEspecial()).uNumeroGranadas;
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_GRANADA);
        }
        // Tiene bombas de gas
        pGranada = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_BOMBA_GAS, null);
        if (pGranada != null)
        {
            pInfoAliado.uNumBombasGas = ((TInfoBombaGas)pGranada.GetInfoEspecial()).uNumeroGranadas;
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BOMBA_GAS);
        }
        // Tiene bombas de humo
        pGranada = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_BOMBA_HUMO, null);
        if (pGranada != null)
        {
            pInfoAliado.uNumBotesHumo = ((TInfoBombaHumo)pGranada.GetInfoEspecial()).uNumeroGranadas;
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BOMBA_HUMO);

        }
        // Tiene molotovs
        pGranada = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_MOLOTOV, null);
        if (pGranada != null)
        {
            pInfoAliado.uNumMolotovs = ((TInfoMolotov)pGranada.GetInfoEspecial()).uNumeroGranadas;
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_MOLOTOV);

        }
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// Desactiva la unidad.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.Para();

        // Quito la secuencia si no acaba la acción normalmente y no estoy asomado a una ventana
        if (motivo != TMotivoDesactivacion.FIN_ACCION && m_pBicho.GetBichoVentanaAsomado() == null)
        {
            m_pComporUsuario.QuitaSecuencia();
        }

        // A throw that was ordered but not yet released is still carried out when the action is
        // cut short. This only happens while waiting for the release frame, with a target set and
        // an item of the type still in inventory. The representative frames are activated first so
        // the body pose matches the throw.
        if (!m_bGranadaLanzada && m_DescPosTarget.pSector != null && m_uEstado == EEstado.E_ESPERANDO_ACTIVACION && PuedoLanzarGranada(m_uTipoGranada)) // Acabo la secuencia y todavía no he lanzado el objeto, se lo lanzo de todas maneras
        {
            m_pComporUsuario.ActivaFramesRepresentativos(GetNumSecuencia());
            LanzaGranada();
        }

        // Desactivo iniciativa propia.
        if (!m_pBicho.EstaAgachado())
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
        }

        m_uEstado = EEstado.E_INACTIVO;

        // The target, the transfer and the thrown flag are cleared here. The next order then starts with no
        // sector, so the forced throw above cannot fire again for a stale target.
        m_DescPosTarget.DP_NULL();
        m_bGranadaLanzada = false;
        m_pBichoTransfer = null;
    }

    /// <summary>
    /// Indica si la unidad está activa. Devuelve TRUE si lo está.
    /// </summary>
    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != EEstado.E_INACTIVO);
    }

    /// <summary>
    /// Indica si la acción puede ser desactivada sin que la IA pipí. Devuelve TRUE si puede
    /// y devuelve la ia en el buffer.
    /// </summary>
    public override bool CompruebaPuedesSerDesactivada()
    {
        // This action can always be deactivated.
        return true;
    }

    public override IdAU.Val GetId() { return IdAU.Val.ID_AU_LANZAR_GRANADA; }

    #endregion

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // On load, fields are reset first so nothing from the previous state survives a
            // partial read.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state and the item type are stored as one byte each, so their values must stay
            // below 256. Read and write follow the same field order; changing the order breaks
            // existing saves.
            m_uEstado = (EEstado)_pRW.savType((byte)m_uEstado);
            m_uTipoGranada = (TipoBicho)_pRW.savType((byte)m_uTipoGranada);
            m_DescPosTarget.Serialise(_pRW);
            m_bGranadaLanzada = _pRW.savType(m_bGranadaLanzada);

            m_bTransferible = _pRW.savType(m_bTransferible);
            m_bPonerDramatica = _pRW.savType(m_bPonerDramatica);
            m_pBichoTransfer = _pRW.savPtr(m_pBichoTransfer);
        }

        return 0;
    }

    #region Membar Methods

    private void ordenLanzarGranada(TOrdenUsuario pOrdenUsuario)
    {
        // Orders that arrive while the action is already running are ignored.
        if (m_uEstado == EEstado.E_INACTIVO)
        {
            if (PuedoLanzarGranada(m_uTipoGranada))
            {
                m_pComporUsuario.ActivaIniciativaPropia(true);
                // The item is marked as not transferable while it is being used, so it cannot be
                // handed over mid-throw.
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);

                m_DescPosTarget.CopyFrom(pOrdenUsuario.u.Pos);

                EncararObjetivo(pOrdenUsuario);
                m_pComporUsuario.PonSecuencia(GetNumSecuencia());

                // When leaning out of a window, the sequence is also set free on the dummy (-1),
                // which matches the window pose handling in IniciaDesactivacion.
                if (m_pBicho.GetBichoVentanaAsomado() != null)
                {
                    m_pBicho.GetDummy().Anim_SetSecLibre(GetNumSecuencia(), -1);
                }

                m_uEstado = EEstado.E_ESPERANDO_ACTIVACION;

                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
    }

    private void EncararObjetivo(TOrdenUsuario pOrdenUsuario)
    {
        // Turning is skipped when the target is in another scenario, or when the character already
        // faces it within ANG_MARGEN (5 degrees).
        TAngulo angMargen = new TAngulo();
        angMargen.SetGrados(ANG_MARGEN);

        switch (pOrdenUsuario.m_Verbo)
        {
            // For transfers the target is the transfer object itself, and the character faces away
            // from the transfer's own facing.
            case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER:
            case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER:
            case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER:
                if (m_pBicho.m_nEscenario == pOrdenUsuario.u.pBicho.GetSector().GetIndiceEscenario() &&
                    !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.pBicho.GetDescPos_INSTANCE(), angMargen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(CalculaPosAEncarar(pOrdenUsuario.u.pBicho));
                }
                break;

            case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA:
            case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV:
            case TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO:
            case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS:
                if (m_pBicho.m_nEscenario == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() &&
                    !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.Pos, angMargen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
                }
                break;
        }
    }

    /// <summary>
    /// Saca una granada del inventario del bicho, si tiene varias pone al granada que saca a cero, y devuelve la granada que sacó. Crea la nueva, y le pone en el inventario
    /// </summary>
    private CBicho LanzaBichoGranada(CBicho pGranada)
    {
        // The count lives on the inventory stack object. With 3 grenades the count drops to 2, a
        // fresh grenade object is created and thrown, and the stack stays in inventory. With 1 the
        // count drops to 0, and the stack object itself leaves the inventory and becomes the
        // thrown grenade.
        TInfoGranada infoGranada = (TInfoGranada)pGranada.GetInfoEspecial();
        infoGranada.uNumeroGranadas--;

        CBicho pGranadaResult = pGranada;

        if (infoGranada.uNumeroGranadas > 0)
        {
            pGranadaResult = Misc.CreaGranada(false);
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);
        }
        else
        {
            m_pBicho.SacaDeInventarioSinPintar(pGranada);
        }

        return pGranadaResult;
    }

    private CBicho LanzaBichoBombaGas(CBicho pGranada)
    {
        // Same stack rule as grenades: a new gas bomb object is thrown while the count stays above
        // 0, and the last one is thrown itself.
        TInfoBombaGas infoGranada = (TInfoBombaGas)pGranada.GetInfoEspecial();
        infoGranada.uNumeroGranadas--;

        CBicho pGranadaResult = pGranada;

        if (infoGranada.uNumeroGranadas > 0)
        {
            pGranadaResult = Misc.CreaBombaGas(false);
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);
        }
        else
        {
            m_pBicho.SacaDeInventarioSinPintar(pGranada);
        }

        return pGranadaResult;
    }

    /// <summary>
    /// Gasta un bote de humo del inventario y crea el bote de humo lanzado
    /// </summary>
    private void LanzaBichoBombaHumo(CBicho pGranada, bool bOrigenVentana)
    {
        // Nothing is returned here. The landing canister is a separate object spawned at the end,
        // so the inventory item is only counted down, or removed when it reaches 0.
        TInfoBombaHumo infoGranada = (TInfoBombaHumo)pGranada.GetInfoEspecial();
        infoGranada.uNumeroGranadas--;

        if (infoGranada.uNumeroGranadas > 0)
        {
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);
        }
        else
        {
            m_pBicho.SacaDeInventarioSinPintar(pGranada);

            // La destruyo para que se actualice el contador en el inventario, de lo contrario no se pintaba la bomba de humo de más que tenía hero
            Globals.g_pMundo.SentenciaBicho(pGranada);
        }

        TAngulo ang = new TAngulo();

        // Deplazo el punto de lanzamiento para que caiga a nuestros pies.
        TDescriptorPosicion posLanzamientoBombaHumo = CalculaPosLanzamientoBombaHumo(bOrigenVentana);
        // A normal smoke throw points from the launch point towards the target. A window throw
        // instead takes the angle of the window's sibling and retargets onto it, so the camera
        // frames the far side.
        if (!bOrigenVentana)
        {
            ang.SetFromVector(
                m_DescPosTarget.Posicion.x - posLanzamientoBombaHumo.Posicion.x,
                m_DescPosTarget.Posicion.y - posLanzamientoBombaHumo.Posicion.y);
        }
        else
        {
            // This path reads m_pBichoTransfer, so it requires a window order to have set it.
            TInfoVentana infoVentana = (TInfoVentana)m_pBichoTransfer.GetInfoEspecial();

            CBicho pHermanoVentana = infoVentana != null ? infoVentana.GetHermano() : null;
            if (pHermanoVentana != null)
            {
                ang.Set(pHermanoVentana.GetAngulo());
                m_DescPosTarget.Posicion = pHermanoVentana.GetPos();
                m_DescPosTarget.pSector = pHermanoVentana.GetSector();
            }
        }

        Globals.g_pMundo.CreaBichoBoteHumo(posLanzamientoBombaHumo.Posicion, posLanzamientoBombaHumo.pSector, ang);
    }

    private CBicho LanzaBichoMolotov(CBicho pGranada)
    {
        // Same stack rule as grenades: a new molotov is thrown while the count stays above 0, and
        // the last one is thrown itself.
        TInfoMolotov infoGranada = (TInfoMolotov)pGranada.GetInfoEspecial();

        infoGranada.uNumeroGranadas--;

        CBicho pGranadaResult = pGranada;

        if (infoGranada.uNumeroGranadas > 0)
        {
            pGranadaResult = Misc.CreaMolotov(false);
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);
        }
        else
        {
            m_pBicho.SacaDeInventarioSinPintar(pGranada);
        }

        return pGranadaResult;
    }

    /// <summary>
    /// Devuelve el punto exacto desde donde debemos tirar la bomba de humo hacia el punto de destino del motor (en donde está el target).
    /// El angulo lo recibe del objeto de destino, si es un usuario será el graph de animación para que todo se haga dirigiéndose hacia el objetivo,
    /// pero si es una ventana o ya no está encarado el personaje puede tirar la bomba hacia dónde esté el objetivo y por tanto no tendremos
    /// situada correctamente la posición, esta función la moverá para que caiga a nuestro lado.
    /// Si el hero está asomado por la ventana lo reviso para que se lance desde el hero y no desde donde estoy yo, pq las zonas no son iguales
    /// y puede ser que desde donde estoy yo no se vea ningún sector y no se revise nada.
    /// </summary>
    private TDescriptorPosicion CalculaPosLanzamientoBombaHumo(bool bOrigenVentana)
    {
        TInfoAliado pInf = m_pBicho.GetInfoAliado();
        TDescriptorPosicion pos = new TDescriptorPosicion();
        // The launch origin has a fixed precedence. First comes the sibling of the window being
        // leaned out of, unless the character is picking something up. Then comes the sibling of
        // the transfer window, when throwing through a window. Otherwise the character's own
        // position is used.
        if (pInf.FlagsGenerales.IsSet(TInfoAliado.FL_ASOMADO_A_VENTANA) && !pInf.FlagsGenerales2.IsSet(TInfoAliado.FL_COGIENDO_BICHO))
        {
            CBicho pHermano = m_pBicho.GetBichoVentanaAsomado();
            if (pHermano != null)
            {
                pHermano = ((TInfoVentana)pHermano.GetInfoEspecial()).GetHermano();
                pos.Posicion = pHermano.GetPos();
                pos.pSector = pHermano.GetSector();
            }
        }
        else if (bOrigenVentana)
        {
            CBicho pVentana = m_pBichoTransfer;

            if (pVentana != null)
            {
                pVentana = ((TInfoVentana)pVentana.GetInfoEspecial()).GetHermano();
                pos.Posicion = pVentana.GetPos();
                pos.pSector = pVentana.GetSector();
            }

        }
        else
        {
            pos.Posicion = m_pBicho.GetPos();
            pos.pSector = m_pBicho.GetSector();
        }

        // The origin is pushed along the direction to the target by
        // DEPLAZAMIENTO_INICIAL_BOMBA_HUMO. The scale factor is that constant divided by the
        // distance. With the constant at 0 the factor is 0, and the point stays at the origin.
        TVector2 vecDifPos = new TVector2(m_DescPosTarget.Posicion.x - pos.Posicion.x, m_DescPosTarget.Posicion.y - pos.Posicion.y);
        TVector2 vecSumaPos = new TVector2(pos.Posicion.x, pos.Posicion.y);

        // Normalizo el vector
        GlobalMembers.ScaleVector(
            ref vecDifPos,
            vecDifPos,
            DEPLAZAMIENTO_INICIAL_BOMBA_HUMO / GlobalMembers.ModVector(vecDifPos));
        GlobalMembers.AddVector(ref vecSumaPos, vecSumaPos, vecDifPos);

        pos.Posicion.x = vecSumaPos.x;
        pos.Posicion.y = vecSumaPos.y;
        // Height is recomputed from the sector floor at the shifted x,y, so the canister starts on
        // the ground.
        pos.Posicion.z = pos.pSector.GetAltura(new TVector2(pos.Posicion.x, pos.Posicion.y));

        return pos;
    }

    /// <summary>
    /// La secuencia depende de si está agachado o de pie.
    /// </summary>
    private uint GetNumSecuenciaLanzarGeneral()
    {
        // uint.MaxValue is returned when the logical state is neither normal nor crouched.
        uint uSec = uint.MaxValue;
        switch (m_pBicho.GetGEL().GetEstadoLogico())
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                // Models without the plain throw animation fall back to the long-coat variant.
                if (m_pBicho.Anim_TieneSecuencia((uint)ESecuenciasHuman2.T_LANZAR_GRANADA))
                {
                    uSec = (uint)ESecuenciasHuman2.T_LANZAR_GRANADA;
                }
                else
                {
                    uSec = (uint)ESecuenciasHuman2.T_LANZAR_GRANADA_CON_GABARDINA;
                }
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                if (m_pBicho.Anim_TieneSecuencia((uint)ESecuenciasHuman2.T_LANZAR_GRANADA_AGA))
                {
                    uSec = (uint)ESecuenciasHuman2.T_LANZAR_GRANADA_AGA;
                }
                else
                {
                    uSec = (uint)ESecuenciasHuman2.T_LANZAR_GRANADA_AGA_CON_GABARDINA;
                }
                break;
        }

        return uSec;
    }

    /// <summary>
    /// La secuencia depende de si está agachado o de pie.
    /// </summary>
    private uint GetNumSecuenciaLanzarBoteHumo()
    {
        // uint.MaxValue is returned for any logical state other than normal or crouched.
        uint uSec = uint.MaxValue;
        switch (m_pBicho.GetGEL().GetEstadoLogico())
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                uSec = (uint)ESecuenciasHuman2.T_LANZAR_BOMBA_HUMO;
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                uSec = (uint)ESecuenciasHuman2.T_LANZAR_BOMBA_HUMO_AGA;
                break;
        }

        return uSec;
    }

    /// <summary>
    /// Calcula el angulo contrario al objetivo y la extiende DISTANCIA_SUFICIENTEMENTE_GRANDE metros para que se quede mirando justo a la contraria de apuntar hacia mí.
    /// </summary>
    private TDescriptorPosicion CalculaPosAEncarar(CBicho pBicho)
    {
        // Le pongo el angulo opuesto para que se ponga a girar alejandose de mí
        TAngulo ang = new TAngulo();

        // The facing angle is the object's angle plus 180 degrees, so the character ends up
        // looking where the transfer opens rather than at its back.
        ang.SetSuma(TAngulo.c_180_Ang, pBicho.GetAngulo());

        TVector2 vAmpDir = GlobalMembers.MakeVector2FromTAngulo(ang);

        float fDistMin = GlobalMembers.DistVectorXY(pBicho.GetPos(), m_pBicho.GetPos());

        // The distance is clamped to at least 1 so the division below cannot blow up.
        if (fDistMin < 1f)
        {
            fDistMin = 1f;
        }

        TVector2 vSumPos = new TVector2(pBicho.GetPos().x, pBicho.GetPos().y);

        // The point is pushed DISTANCIA_SUFICIENTEMENTE_GRANDE / distance times the direction
        // vector from the object. At distance 4 that is 250 times the vector; at distance 0.5 the
        // clamp gives 1000 times. Either way the point is far enough that facing it equals facing
        // the direction.
        GlobalMembers.AddScaledVector(
            ref vSumPos,
            vSumPos,
            vAmpDir,
            (DISTANCIA_SUFICIENTEMENTE_GRANDE / fDistMin));

        TDescriptorPosicion dp = new TDescriptorPosicion
        {
            pSector = pBicho.GetSector(),
        };
        dp.Posicion.x = vSumPos.x;
        dp.Posicion.y = vSumPos.y;
        dp.Posicion.z = pBicho.GetPos().z;

        return dp;
    }

    private void PonerVentanaDramatica()
    {
        // The camera setup starts from the current viewer's zoom, tilt and turn. Only the angles
        // are replaced below when needed.
        TInfoPosDramatica infoPosDramatica = new TInfoPosDramatica();

        infoPosDramatica.BorraVars();
        infoPosDramatica.Pos.CopyFrom(m_DescPosTarget);
        // Height is taken from the target sector floor so the camera frames the landing spot on
        // the ground.
        infoPosDramatica.Pos.Posicion.z = infoPosDramatica.Pos.pSector.GetAltura(new TVector2(infoPosDramatica.Pos.Posicion.x, infoPosDramatica.Pos.Posicion.y));
        infoPosDramatica.uEscenario = (uint)m_DescPosTarget.pSector.GetIndiceEscenario();

        CVentanaVisorMundo visorActual = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();

        infoPosDramatica.fNivelZoom = visorActual.GetZoom();
        infoPosDramatica.AngIncl.CopyFrom(visorActual.GetInclinacion());
        infoPosDramatica.AngGiro.CopyFrom(visorActual.GetGiro());

        // In subjective-camera scenarios the turn comes from the transfer geometry. That path
        // reads m_pBichoTransfer, so it needs a transfer order.
        if (DestinoEsDeMirarEnSubjetiva(m_DescPosTarget))
        {
            infoPosDramatica.AngIncl.CopyFrom(visorActual.GetInclinacion());
            infoPosDramatica.AngGiro.CopyFrom(CalcularGiroDramatica());
        }
        else
        {
            CDescEscenario desc = Misc.GetDescEscenario(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(m_DescPosTarget.pSector));
            CEscenarioMundoVisual emv = desc != null ? desc.GetEmv() : null;

            if (emv != null)
            {
                if (desc.Is2D())
                {
                    // In 2D scenarios the current angles are kept when the target is already
                    // visible. Otherwise an angle from which the spot is visible is chosen.
                    if (!Misc.PosicionVisibleDesdeObservador(m_DescPosTarget, visorActual.GetGiro(), visorActual.GetInclinacion()))
                    {
                        Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(
                            m_DescPosTarget,
                            ref infoPosDramatica.AngGiro,
                            ref infoPosDramatica.AngIncl
                            );
                    }
                    else
                    {
                        infoPosDramatica.AngIncl.CopyFrom(visorActual.GetInclinacion());
                        infoPosDramatica.AngGiro.CopyFrom(visorActual.GetGiro());
                    }
                }
                else
                {
                    // In 3D scenarios the current angles are passed in as a starting point and
                    // replaced by ones that see the position.
                    Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario3D(
                        m_DescPosTarget,
                        infoPosDramatica.AngGiro,
                        infoPosDramatica.AngIncl,
                        ref infoPosDramatica.AngGiro,
                        ref infoPosDramatica.AngIncl);
                }
            }
        }

        m_pComporUsuario.InitVentanaDramatica(
            infoPosDramatica,
            CComporUsuario.TTipoVentanaDramatica.TVD_GRANADA,
            false
            );
    }


    /// <summary>
    /// Calcula el angulo a aplicar sobre el descriptor dramático si lo que quiere mirar es el bicho.
    /// </summary>
    private TAngulo CalcularGiroDramatica()
    {
        // El bote de humo saldrá en dirección opuesta a la que mira el bicho. Así que aplico ese giro a la camara.
        TAngulo angGiro = Misc.GetGiroVisorActual();
        // Mi angulo como personaje.
        TAngulo angBicho = m_pBichoTransfer.GetAngulo();
        // Me quedo con el angulo de la ventana, que puede ser MuroIzqA, MuroIzqB, etc ..
        TAngulo angTransferHermano;

        switch (m_pBichoTransfer.GetTipoBicho())
        {
            case TipoBicho.TPB_VENTANA:
                angTransferHermano = Misc.GetAnguloDeTransferHermanoDeVentana(m_pBichoTransfer);
                break;
            case TipoBicho.TPB_PUERTA:
                angTransferHermano = Misc.GetAnguloDeTransferHermanoDePuerta(m_pBichoTransfer);
                break;
            default:
                // Transfers other than windows and doors use the character's own angle, so the
                // offset reduces to minus 180 degrees.
                angTransferHermano = angBicho;
                break;
        }

        // Este angulo determina cuanto se ha girado la ventana (por como está metido en el escenario) en vertical de mi eje de giro actual.
        TAngulo angDeltaVentana = new TAngulo();

        // Si por ejemplo mi personaje gira al EsteNorte y la ventana está en MuroDer el offset será EsteNorte - MuroDer = SudOeste
        angDeltaVentana.SetResta(angTransferHermano, angBicho);

        angDeltaVentana.SetResta(angDeltaVentana, TAngulo.c_180_Ang);

        // Ahora a mi angulo actual le sumo el offset y tengo el angulo donde debe mirar el bicho y que la bomba de humo caiga en la ventana
        angGiro.SetSuma(angGiro, angDeltaVentana);

        return angGiro;
    }

    private bool DestinoEsDeMirarEnSubjetiva(TDescriptorPosicion pDest)
    {
        return Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(pDest.pSector.GetIndiceEscenario()).MirarConCamaraSubjetiva();
    }

    private bool PuedoLanzarGranada(TipoBicho uTipoGranada)
    {
        return m_pBicho.CompruebaHayAlgunBichoDeTipo(uTipoGranada);
    }

    private uint GetNumSecuencia()
    {
        uint uNum = uint.MaxValue;

        switch (m_uTipoGranada)
        {
            case TipoBicho.TPB_GRANADA:
            case TipoBicho.TPB_MOLOTOV:
            case TipoBicho.TPB_BOMBA_GAS:
                uNum = GetNumSecuenciaLanzarGeneral();
                break;

            case TipoBicho.TPB_BOMBA_HUMO:
                uNum = GetNumSecuenciaLanzarBoteHumo();
                break;
        }

        return uNum;
    }

    private bool LlegoMomentoLanzar()
    {
        bool bLlego = false;
        if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetNumSecuencia()))
        {
            if (m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetNumSecuencia(), null))
            {
                bLlego = true;
            }
        }

        return bLlego;
    }

    private bool FinSecuencia()
    {
        return (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO);
    }

    private void LanzaGranada()
    {
        // Le damos un mensaje al personaje diciendole que ha lanzado una granada hacia una posición.
        TMsgTeLanzo infoMsgTeLanzo = new TMsgTeLanzo();
        // The message is filled before the inventory changes, so it carries the current target and
        // transfer.
        infoMsgTeLanzo.pBichoLanzador = m_pBicho;
        infoMsgTeLanzo.DescPosLanzamiento.CopyFrom(m_DescPosTarget);
        infoMsgTeLanzo.pTransfer = m_pBichoTransfer;

        CBicho pGranada = m_pBicho.BuscaBichoEnInventarioDeTipo(m_uTipoGranada);

        if (pGranada != null)
        {
            switch (m_uTipoGranada)
            {
                case TipoBicho.TPB_GRANADA:
                    pGranada = LanzaBichoGranada(pGranada);
                    pGranada.RecibeMensaje(TMensaje.MSG_TE_LANZO, infoMsgTeLanzo);
                    break;

                case TipoBicho.TPB_BOMBA_GAS:
                    pGranada = LanzaBichoBombaGas(pGranada);
                    pGranada.RecibeMensaje(TMensaje.MSG_TE_LANZO, infoMsgTeLanzo);
                    break;

                // Smoke receives no TE_LANZO message; LanzaBichoBombaHumo spawns the canister
                // itself.
                case TipoBicho.TPB_BOMBA_HUMO:
                    LanzaBichoBombaHumo(pGranada, false);
                    break;

                case TipoBicho.TPB_MOLOTOV:
                    pGranada = LanzaBichoMolotov(pGranada);
                    pGranada.RecibeMensaje(TMensaje.MSG_TE_LANZO, infoMsgTeLanzo);
                    break;

                default:
                    break;
            }

            // The flag is cleared before use, so the dramatic camera runs at most once per order.
            if (m_bPonerDramatica)
            {
                m_bPonerDramatica = false;
                PonerVentanaDramatica();
            }

            // The flag is set only if an item was found, so the forced throw on deactivation can
            // still happen when nothing was thrown.
            m_bGranadaLanzada = true;
        }
    }

    private void BorraVars()
    {
        m_uEstado = EEstado.E_INACTIVO;
        m_uTipoGranada = TipoBicho.TPB_GRANADA;
        m_DescPosTarget.Posicion = TVector3.Zero;
        m_DescPosTarget.pSector = null;
        m_bGranadaLanzada = false;

        m_bPonerDramatica = false;
        m_pBichoTransfer = null;
    }

    private void LiberaVars()
    {
    }

    private void runEsperandoActivacion()
    {
        // The throw happens on the sequence's time mark. If the sequence has no mark or ends
        // before reaching it, the throw happens at the end instead, so an order never finishes
        // without throwing.
        if (LlegoMomentoLanzar() || FinSecuencia()) // Llegó el frame mágico de lanzar o la secuencia acabó sin llegar al frame mágico
        {
            LanzaGranada();
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            m_uEstado = EEstado.E_ESPERANDO_ANIMACIONES;
        }
    }

    private void runEsperandoAnimaciones()
    {
        if (FinSecuencia())
        {
            // Termina la acción
            if (m_pBicho.GetBichoVentanaAsomado() != null)
            {
                // Si mientras arrojaba la granada me hago un punching por la ventana retomo la secuencia segura.
                m_pComporUsuario.PonSecuencia((uint)ESecuenciasHuman2.T_PUNCHING_MIRAR);
                m_pBicho.GetDummy().Anim_SetSecLibre((uint)ESecuenciasHuman2.T_PUNCHING_MIRAR, -1);
                m_uEstado = EEstado.E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void runVuelveAMirarDespuesDeLanzar()
    {
        // Deactivation waits until the return animation stops running.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Run para desplazarse hacia la ventana desde donde debemos tirar la bomba de humo
    /// </summary>
    private void Run_YendoATirarBoteHumoPorVentana()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: // Ha llegado a la ventana.
                // The character must be standing to throw through the window, so a crouched one
                // stands up first and then throws.
                if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    // Destransforma
                    m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                    m_uEstado = EEstado.E_LEVANTANDOSE_PARA_TIRAR_BOMBA_HUMO_POR_VENTANA;
                }
                else
                {
                    // Saca la bomba de humo.
                    m_pComporUsuario.PonSecuencia(GetNumSecuenciaLanzarBoteHumo());
                    m_uEstado = EEstado.E_LANZANDO_BOTE_HUMO_POR_VENTANA;
                }
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: // No ha logrado llegar a la ventana, aborta.
                IniciaDesactivacion();
                break;
        }
    }

    /// <summary>
    /// Run para levantarse hacia la ventana desde donde debemos tirar la bomba de humo
    /// </summary>
    private void Run_LevantandoseParaTirarBombaHumoPorVentana()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: // Termina de levantarse y saca la bomba de humo
                // Saca la bomba de humo.
                m_pComporUsuario.PonSecuencia(GetNumSecuenciaLanzarBoteHumo());
                m_uEstado = EEstado.E_LANZANDO_BOTE_HUMO_POR_VENTANA;
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: // No ha logrado levantarse, aborta.
                IniciaDesactivacion();
                break;
        }
    }

    private void Run_LanzandoBoteHumoPorVentana()
    {
        // Same release rule as the normal throw: at the time mark, or at the end of the sequence
        // if the mark is never reached.
        if (LlegoMomentoLanzar() || FinSecuencia()) // Llegó el frame mágico de lanzar o la secuencia acabó sin llegar al frame mágico
        {
            CBicho pBoteHumo = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOMBA_HUMO);
            if (pBoteHumo != null)
            {
                LanzaBichoBombaHumo(pBoteHumo, true);
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                PonerVentanaDramatica();
                m_uEstado = EEstado.E_ESPERANDO_ANIMACIONES;
            }
        }
    }

    private void Run_Frenando()
    {
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO) // Ya se ha detenido.
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Busco a la ventana para ir hacia ella y lanzar el bote de humo por ella.
    /// </summary>
    private void ordenLanzarBombaHumoPorTransfer(TOrdenUsuario pOrdenUsuario)
    {
        if (PuedoLanzarGranada(m_uTipoGranada))
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_uTipoGranada, true);

            m_pBichoTransfer = pOrdenUsuario.u.pBicho;

            // Running or walking follows the order's mode. After moving, the character uses the
            // logical state the behaviour picks as best for moving.
            bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

            CGestorEstadosLogicos.TEstadoLogico eEstadoLogicoPostEstado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            // Guardo el giro de desde donde se ve la ventana. Si la ventana no está detrás el giro no debe invertirse.
            TAngulo angTragaluzEncarado = new TAngulo();
            // The character is sent to the window's position facing opposite the window's angle,
            // so it looks out through it.
            angTragaluzEncarado.SetSuma(m_pBichoTransfer.GetAngulo(), TAngulo.c_180_Ang);

            if (m_pBichoTransfer != null)
            {
                if (m_pComporUsuario.VeteAPuntoYEncara(
                    m_pBichoTransfer.GetPos(),
                    m_pBichoTransfer.GetSector(),
                    angTragaluzEncarado,
                    bCorre,
                    eEstadoLogicoPostEstado
                    ) == 0)
                {
                    m_uEstado = EEstado.E_YENDO_A_TIRAR_BOTE_HUMO_POR_VENTANA;
                }
                else
                {
                    IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void ordenDejaDeIr()
    {
        // A stop order only matters while walking to the window. Standing, the character brakes
        // and ends when stopped; in any other logical state it ends at once.
        if(m_uEstado == EEstado.E_YENDO_A_TIRAR_BOTE_HUMO_POR_VENTANA)
        {
            if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado = EEstado.E_FRENANDO;
                m_pComporUsuario.Frena();
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    /// <summary>
    /// Comparte la misma que L_Tirar, ya sé que no es una buena manera de hacerlo, pero no sé si necesitare almacenar las dos variables akí y no deberían compartir secuencia aunque tengan la misma función del uso de la secuencia.
    /// </summary>
    private void ordenLanzarGranadaPorTransfer(TOrdenUsuario pOrdenUsuario)
    {
        bool bTransferOk = false;

        if (m_uEstado == EEstado.E_INACTIVO)
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);

            bTransferOk = true;
            m_pBichoTransfer = pOrdenUsuario.u.pBicho;

            TipoBicho uTipo = pOrdenUsuario.u.pBicho.GetTipoBicho();
            switch (uTipo)
            {
                // The target is the landing position on the far side of the transfer, and these
                // targets enable the dramatic camera.
                case TipoBicho.TPB_VENTANA:
                    TInfoVentana pInfoVentana = (TInfoVentana)pOrdenUsuario.u.pBicho.GetInfoEspecial();
                    m_DescPosTarget.Posicion = pInfoVentana.GetPosDestino();
                    m_DescPosTarget.pSector = pInfoVentana.GetSectorDestino();
                    m_bPonerDramatica = true;
                    break;
                case TipoBicho.TPB_PUERTA:
                    TInfoPuerta pInfoPuerta = (TInfoPuerta)pOrdenUsuario.u.pBicho.GetInfoEspecial();
                    m_DescPosTarget.Posicion = pInfoPuerta.GetPosDestino();
                    m_DescPosTarget.pSector = pInfoPuerta.GetSectorDestino();
                    m_bPonerDramatica = true;
                    break;
                case TipoBicho.TPB_ESCALA:
                    TInfoEscala pInfoEscala = (TInfoEscala)pOrdenUsuario.u.pBicho.GetInfoEspecial();
                    // For a ladder the target is its climb point in the other scenario.
                    m_DescPosTarget.Posicion = pInfoEscala.GetPuntoSubida();
                    m_DescPosTarget.pSector = pInfoEscala.GetSectorSubidaOtroEscenario();
                    m_bPonerDramatica = true;
                    break;
                case TipoBicho.TPB_ACCESOESCALA:
                    TInfoAccesoEscala pInfoAccesoEscala = (TInfoAccesoEscala)pOrdenUsuario.u.pBicho.GetInfoEspecial();
                    // For a ladder access the target is the bottom point of the ladder it belongs
                    // to.
                    m_DescPosTarget.Posicion = ((TInfoEscala)pInfoAccesoEscala.GetEscala().GetInfoEspecial()).GetPuntoBajo();
                    m_DescPosTarget.pSector = ((TInfoEscala)pInfoAccesoEscala.GetEscala().GetInfoEspecial()).GetSectorBajo(true);
                    m_bPonerDramatica = true;
                    break;
                // Unsupported transfer types leave the state inactive, so no sequence is set.
                default:
                    bTransferOk = false;
                    break;
            }

            if (bTransferOk)
            {
                EncararObjetivo(pOrdenUsuario);
                m_pComporUsuario.PonSecuencia(GetNumSecuencia());
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                m_uEstado = EEstado.E_ESPERANDO_ACTIVACION;
            }
        }
    }

    #endregion
}
