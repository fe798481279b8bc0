using System;

/// <summary>
/// Throws a cigarette at a spot as a lure, from the floor or from a window. The cigarette leaves
/// the inventory at a time mark in the animation, or at the end of it if there is no mark.
/// </summary>
public class CAULanzarTabaco : CAcUsuario
{

    /// <summary>
    /// Facing within 5 degrees of the target counts as already facing it.
    /// </summary>
    private const float ANG_MARGEN = 5.0f;

    private enum EEstado
    {
        E_INACTIVO,
        E_GIRANDO,
        E_LANZANDO,
        E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR
    }

    private int m_uEstado;  //!< Estado

    private TDescriptorPosicion m_DescPosTarget = new TDescriptorPosicion();    //!< Posición a la que quiero lanzar el Tabaco
    /// <summary>
    /// Keeps the throw from happening twice, both in the animation and by hand on interruption.
    /// </summary>
    private bool m_bLanzadoTabaco;    //!< true si ya ha lanzado el tabaco

    //------------------------------------------------------------------------

    public CAULanzarTabaco()
    {
    }

    //------------------------------------------------------------------------

    public override int Init(CMsb pMsb)
    {
        BorraVars();

        return (base.Init(pMsb));
    }

    //------------------------------------------------------------------------

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }

    //------------------------------------------------------------------------

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return (base.Attach(pBicho, pComporUsuario));
    }

    //------------------------------------------------------------------------

    public override void Run()
    {
        base.Run();

        // E_GIRANDO is never entered here: turning runs at the same time as the E_LANZANDO
        // animation.
        switch ((EEstado)m_uEstado)
        {
            case EEstado.E_LANZANDO:
                runLanzando();
                break;
            case EEstado.E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR:
                runVuelveAMirarDespuesDeLanzar();
                break;
            default: break;

        }

    }

    //------------------------------------------------------------------------

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bResult = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_LANZARTABACO: { ordenLanzarTabaco(pOrdenUsuario); break; }
            default: { bResult = false; break; }
        }

        return (bResult);
    }

    //------------------------------------------------------------------------

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // Esta algún bicho con algo
        CBicho pTabaco = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_TABACO);
        if (pTabaco != null)
        {
            TInfoTabaco pInfoTabaco = (TInfoTabaco)pTabaco.GetInfoEspecial();
            // Shows the pack's unit count so the panel can display how many cigarettes are left.
            pInfoAliado.uNumPaquetesTabaco = pInfoTabaco.uNumUnidades;
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_TABACO); //Flags para que pinte el icono correspondiente a este bicho,LLeva tabaco,muñeco, etc
        }
    }

    //------------------------------------------------------------------------

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //------------------------------------------------------------------------

    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The sequence is always removed here, so the motivo check below only removes it again.
        m_pComporUsuario.QuitaSecuencia();
        // Interrupted after the animation started but before the release mark, the cigarette is
        // still thrown. This way it ends up in the world and someone can pick it up later instead
        // of vanishing.
        if (m_bLanzadoTabaco == false &&
            m_DescPosTarget.pSector != null &&
            m_uEstado == (int)EEstado.E_LANZANDO && PuedoLanzarTabaco() == true)
        {
            // Como tenemos que lanzar el tabaco y no ha llegado a soltarlo (por el motivo que sea), lo hacemos a mano,
            // para que si no lo han pillado, lo pueda pillar luego.
            m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());

            LanzaTabaco();

        }

        if (!m_pBicho.EstaAgachado())
            m_pComporUsuario.ActivaIniciativaPropia(false);

        if (motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();

        BorraVars();
    }

    // --------------------------------------------------------------------

    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != (int)EEstado.E_INACTIVO);
    }

    // --------------------------------------------------------------------

    public override bool CompruebaPuedesSerDesactivada()
    {
        return (m_uEstado != (int)EEstado.E_LANZANDO);
    }

    //------------------------------------------------------------------------

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LANZARTABACO;
    }

    //------------------------------------------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Write and read order must match: state, target, thrown flag.
            m_uEstado = _pRW.savType(m_uEstado);
            m_DescPosTarget.Serialise(_pRW);
            m_bLanzadoTabaco = _pRW.savType(m_bLanzadoTabaco);

        }

        return (0);
    }


    /////////
    // PRIVATE

    //------------------------------------------------------------------------

    private void BorraVars()
    {
        m_uEstado = (int)EEstado.E_INACTIVO;
        // A null sector marks "no target"; the forced throw on deactivation checks for it.
        m_DescPosTarget.Posicion = TVector3.Zero;
        m_DescPosTarget.pSector = null;
        m_bLanzadoTabaco = false;
    }

    //------------------------------------------------------------------------

    private void LiberaVars()
    {
    }

    //------------------------------------------------------------------------

    private uint GetSecuencia()
    {
        // The sequence depends on the current crouch state, so every caller re-reads it. Crouching
        // or standing up mid-throw would switch the sequence being checked.
        if (m_pBicho.EstaAgachado())
            return ((uint)Sequence.SEC_LANZAR_OBJETO_EN_TIERRA);
        else
            return ((uint)Sequence.SEC_LANZAR_OBJETO);
    }

    //------------------------------------------------------------------------

    private void ordenLanzarTabaco(TOrdenUsuario pOrdenUsuario)
    {
        if (m_uEstado != (int)EEstado.E_LANZANDO)
        {
            if (PuedoLanzarTabaco() == true)
            {
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                // Ponemos el Tabaco como no transferible, para que no se pueda pasar a otro ni por arrastre
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_TABACO, true);

                // Inicializamos el destino
                m_DescPosTarget.CopyFrom(pOrdenUsuario.u.Pos);

                // Inicia anim de lanzar  tabaco
                m_pComporUsuario.PonSecuencia(this.GetSecuencia());

                // Si está en la ventana, la animación también la hace el dummy
                if (m_pBicho.GetBichoVentanaAsomado() != null)
                {
                    // At a window the dummy plays the same sequence with no end limit (-1) so both
                    // stay in step.
                    m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuencia(), -1);
                }

                // Comprobamos si esta encarado hacia la posición y en caso de no estarlo se encara
                if ((m_pBicho.m_nEscenario == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario()) &&
                    (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.Pos, TAngulo.MakeAnguloGrados(ANG_MARGEN)) != true))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
                }



                m_uEstado = (int)EEstado.E_LANZANDO;

            }
            else // Reproducimos una negación, por que no puede, no tiene nada que lanzar
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
        }

    }

    //------------------------------------------------------------------------

    private void runLanzando()
    {
        // DeboLanzar stays true after the release frame when there is no time mark, so the
        // thrown flag is checked to let the animation-end branch below be reached.
        if (!m_bLanzadoTabaco && DeboLanzar()) // si toca lanzar se lanza, sino se sigue
        {
            if (PuedoLanzarTabaco())
            {
                LanzaTabaco();
            }
            else
            { // Si el tabaco lo saca por alguna circunstancia que no haya sacado el bicho, o no haya especificado es que ya ha acabado
                IniciaDesactivacion();
            }
        }
        else if (m_pBicho.Anim_TieneSecuencia(GetSecuencia()) == false ||
            m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
        {
            // Se termina la ejecución de esta acción
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);

            // Si estamos en la ventana y no se ha hecho la animación completa ha de volver a mirar hacia delante
            if (m_pBicho.GetBichoVentanaAsomado() != null)
            {
				// The dummy goes back to its looking-out pose, and the action waits for that
				// animation before ending.
				m_pBicho.GetDummy().Anim_SetSecLibre((uint)Sequence.SEC_MIRAR_POR_VENTANA, -1);
                m_uEstado = (int)EEstado.E_VUELVE_A_MIRAR_DESPUES_DE_LANZAR;
            }
            else
            {
                IniciaDesactivacion();
            }
        }

    }
    //------------------------------------------------------------------------

    private void runVuelveAMirarDespuesDeLanzar()
    {
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    //----------------------------------------------------------------------------------
    // PREDICADOS

    //------------------------------------------------------------------------

    private bool PuedoLanzarTabaco()
    {
        return (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TABACO));
    }

    //------------------------------------------------------------------------

    private bool DeboLanzar()
    {
        bool bResult = false;
        // With a time mark, the release happens exactly on that frame. Without one, it happens
        // when the animation ends or has been removed.
        if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()))
        {
            bResult = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia());
        }
        else
        { // acabamos al final si no nos han puesto marca de tiempo
            bResult = (m_pBicho.Anim_TieneSecuencia(GetSecuencia()) == false ||
                    m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO);
        }

        return (bResult);
    }

    //------------------------------------------------------------------------

    private void LanzaTabaco()
    {
        CBicho pTabaco = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TABACO);
		// Takes the initiative here as well, because the forced throw from IniciaDesactivacion can
		// run without ordenLanzarTabaco having set it.
		m_pComporUsuario.ActivaIniciativaPropia(true);

        if (pTabaco != null )
        {
            TInfoTabaco pInfoTabaco = (TInfoTabaco)pTabaco.GetInfoEspecial();
            // From a pack with more than one unit, only a single cigarette is split off and
            // thrown; the pack stays with the character. With exactly one unit, the pack itself is
            // thrown.
            if (pInfoTabaco.uNumUnidades > 1)
            {
				CBicho pCigarro = Misc.CogeTabacoDelTabaco(pTabaco);
				if (pCigarro == null)
				{
					// If splitting fails, falls back to whatever tobacco item is found in the
					// inventory.
					pCigarro = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TABACO);
				}
				else {
					// The split-off cigarette is put into the inventory first, because
					// SacaDeInventarioEnPos below takes it out from there.
					m_pBicho.InsertaEnInventario(pCigarro, true, -1);
				}
				pTabaco = pCigarro;
            }
        }
        if (pTabaco != null)
        {
            // Ponemos el Tabaco como transferible, para que se pueda pasar a otro
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_TABACO, false);
            // Le tenemos que decir que está en el contenedor que nos toque y no en el nuestro
            m_pBicho.SacaDeInventarioEnPos(pTabaco, m_DescPosTarget.Posicion, m_DescPosTarget.pSector, m_DescPosTarget.pSector.GetIndiceEscenario());
            // Hidden until the throw message has run, presumably so it is not drawn at the drop
            // spot before it lands.
            pTabaco.SetPintable(false);
            TMsgTeLanzo TeLanzo = new TMsgTeLanzo();
            TeLanzo.pBichoLanzador = m_pBicho;
            TeLanzo.DescPosLanzamiento.CopyFrom(m_DescPosTarget);
            TeLanzo.pTransfer = null;
            pTabaco.RecibeMensaje((int)TMensaje.MSG_TE_LANZO, TeLanzo);
            m_bLanzadoTabaco = true;
        }
    }

}
