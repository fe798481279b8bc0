using UnityEngine;

/// <summary>
/// Decoy doll ability: face a walkable drop spot, play the drop sequence, take the doll out of the
/// inventory there and send it the destination chosen by the user.
/// </summary>
public class CAUUsarMuneco : CAcUsuario
{
    private enum TEstado
    {
        ST_INACTIVO = 0,
        ST_GIRANDO_PARA_SOLTAR_MUNECO,
        ST_SOLTANDO_MUNECO,
    }


    //==================================================================================================
    // Metodos Públicos
    //==================================================================================================
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }
    // End.



    /////////////////////////////////////////
    /// Actualización inicial
    public override int Init(CMsb pMsb)
    {
        // End runs before the reset so any earlier resources are released before reuse.
        this.End();

        BorraVars();

        return (base.Init(pMsb));
    }
    // Init ()

    /// Enganchamos el motor de lógica de la IA al bicho que le pasemos...
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    /// Run de la habilidad
    public override void Run()
    {
        base.Run();

        switch (m_Estado)
        {
            case TEstado.ST_GIRANDO_PARA_SOLTAR_MUNECO: Run_GirandoParaSoltarMuneco(); break;
            case TEstado.ST_SOLTANDO_MUNECO: Run_SoltandoMuneco(); break;
        }
    }

    /// Recibe una orden del usuario para que la procese
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRetorno = true;

        // pOrdenUsuario is not null-checked here, unlike the syringe ability.
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_USA_MUNECO:
                {
                    // The destination is where the doll will head after being dropped; it is kept
                    // apart from the drop spot beside the character.
                    m_DescPosDestino.Posicion = pOrdenUsuario.u.Pos.Posicion;
                    m_DescPosDestino.pSector = pOrdenUsuario.u.Pos.pSector;
                    GestionaOrdenSueltaMuneco( );
                }
                break;

            default:
                {
                    bRetorno = false;
                }
                break;
        }

        return (bRetorno);
    }
    // RecibeOrdenUsuario ( )

    /// Se activa la AU por petición del usuario (en reposo, puede estar desactivada).
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pComporUsuario.QuitaSecuencia();
        }

        // If the ability stops mid-drop before the doll left the inventory, it is dropped now at
        // the representative frames, so the doll never stays half released.
        if(!m_bSoltado &&  m_Estado == TEstado.ST_SOLTANDO_MUNECO && m_pMuneco != null)
        {
            m_pComporUsuario.ActivaFramesRepresentativos(GetNumSec());
            Suelta();
        }


        // The character is made pushable again on every exit, undoing the lock set when the drop
        // sequence starts.
        m_pBicho.SetApartable(true);
        m_pComporUsuario.Para();
        m_pComporUsuario.ActivaIniciativaPropia(false);
        BorraVars();
    }

    public override bool CompruebaEstasActiva()
    {
        return (m_Estado != TEstado.ST_INACTIVO);
    }

    /// Comprueba situaciones en las que no debemos desactivarte; por ejemplo, no te puedes desactivar si
    /// estás en medio de un proceso de marcaje, porque sino se queda estado inconsistente.
    public override bool CompruebaPuedesSerDesactivada()
    {
        // Always false, so once started this ability cannot be deactivated from outside.
        return false;
    }

    /// A una IA de su contenedor, le pregunta cuál es su estado, y sus ganas de hacer alguna cosa
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // GetContenedor is assumed non-null here.
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_MUNECO))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_MUNECO);
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_MUNECO;
    }
    // GetId ()


    /// Guarda toda la información de la habilidad.
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // stuff de Habilidad.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_bSoltado = _pRW.savType(m_bSoltado);
            m_pMuneco = _pRW.savPtr(m_pMuneco);
            m_DescPosSoltar.Serialise(_pRW);
            m_DescPosDestino.Serialise(_pRW);
        }

        return 0;
    }
    // Serialiser


    //==================================================================================================
    // Metodos Privados
    //					 para correr
    //================================================================================================== 
    private void Run_GirandoParaSoltarMuneco()
    {
        // The doll may be gone while turning, for example after a load. The ability then stops
        // before using it.
        if (m_pMuneco == null)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            return;
        }

        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    // The character cannot be pushed aside while dropping, so the drop position
                    // stays valid.
                    m_pBicho.SetApartable(false);
                    m_pComporUsuario.PonSecuencia(GetNumSec());
                    m_Estado = TEstado.ST_SOLTANDO_MUNECO;
                }
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
        }
    }

    private void Run_SoltandoMuneco()
    {
        if (PuedoSoltar())
        {
            CGestorAnimPeaton.TEstadoEjecucion Estado = m_pComporUsuario.GetEstadoAnim();

            switch (Estado)
            {
                case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                    {
                        if (!m_bSoltado && m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetNumSec()))
                        {
                            if (Suelta())
                            {
                                m_bSoltado = true;
                            }
                        }
                    }
                    break;

                case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
                case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
                    {
                        // A sequence with no time mark never fires the drop while running, so the
                        // doll is dropped at the end instead. If the sequence has a mark that was
                        // missed, nothing is dropped and the ability ends.
                        if(!m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetNumSec()))
                        {
                            Suelta();
                            m_bSoltado = true;
                        }

                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                    break;
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }


    private bool PuedoSoltar()
    {
        bool retorno = false;

        // Dropping is refused while inside a vehicle or any other enclosing object, and when no
        // doll is carried.
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null && m_pMuneco != null)
        {
            retorno = true;
        }

        return (retorno);
    }

    private bool GiraYSueltaMuneco()
    {
        bool retorno = false;

        // Finds a walkable spot near the character. Turning only starts when one exists; otherwise
        // the order is refused.
        if (PuedoSoltar() && SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBicho, m_pMuneco, ref m_DescPosSoltar.Posicion, ref m_DescPosSoltar.pSector, TiposSuelta.SUELTA_EN_CAMINABLE))
        {
            m_pComporUsuario.EncaraHaciaPosicion(m_DescPosSoltar);

            m_Estado = TEstado.ST_GIRANDO_PARA_SOLTAR_MUNECO;
            retorno = true;
        }

        return (retorno);
    }

    private bool Suelta()
    {
        bool bRetorno = false;

        // The drop spot is checked again at release time, using the current facing. If it is no
        // longer valid, Suelta returns false and the doll stays in the inventory, though the
        // drop at the sequence's end still sets m_bSoltado.
        if (SoltadorObjetos.PosicionSoltarBichoValida(m_pBicho, m_pMuneco, m_DescPosSoltar.Posicion, m_DescPosSoltar.pSector, m_pBicho.GetAngulo(), TiposSuelta.SUELTA_EN_CAMINABLE, null, true))
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_pBicho.SacaDeInventarioEnPos(m_pMuneco, m_DescPosSoltar.Posicion, m_DescPosSoltar.pSector, m_pBicho.m_nEscenario);
            m_pMuneco.RecibeMensaje((int)TMensaje.MSG_INSTR_MUNECO_SUELTA, m_DescPosDestino);

            bRetorno = true;
        }

        return (bRetorno);
    }

    private void GestionaOrdenSueltaMuneco()
    {
        // Null when no doll is carried, which PuedoSoltar then refuses.
        m_pMuneco = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_MUNECO);

        if(!PuedoSoltar())
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
        {
            if(!GiraYSueltaMuneco())
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            else
            {
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
        }
    }
    
    private uint GetNumSec()
    {
        // Only standing (587) and crouching (588) have a drop sequence. Any other logical state
        // leaves uint.MaxValue.
        uint uSec = uint.MaxValue;
        CGestorEstadosLogicos.TEstadoLogico eEstado = m_pBicho.GetGEL().GetEstadoLogico();

        // OJO: al no utilizar el tema de los mecanismos de transición; sólo soltamos el muñeco si estamos de pié o agachado;
        //      hay varios casos descartados, como por ejemplo si estoy boca abajo o boca arriba, que tendrían sus correspondientes
        //      secuencias de soltar el muñeco, pero por el momento no los admitimos.
        //
        switch(eEstado)
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:    uSec = 587; break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:  uSec = 588; break;
        }

        return(uSec);
    }

    //=======================================================================
    // Métodos Privados.
    private void BorraVars()
    {
        m_Estado = TEstado.ST_INACTIVO;
        m_pMuneco = null;
        m_bSoltado = false;
        m_DescPosSoltar.DP_NULL();
        m_DescPosDestino.DP_NULL();
    }

    private void LiberaVars()
    {
    }



    //==================================================================================================
    // Miembros
    //================================================================================================== 
    private TEstado m_Estado;

    private CBicho m_pMuneco;
    private bool m_bSoltado;
    private TDescriptorPosicion m_DescPosSoltar = new TDescriptorPosicion();
    private TDescriptorPosicion m_DescPosDestino = new TDescriptorPosicion();
}
