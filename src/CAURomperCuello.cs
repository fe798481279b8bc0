/*
 * Drives a stealth neck-break on another character as a small state machine held in m_uEstado. A
 * V_ROMPE_CUELLO order picks a point DISTANCIA_MARGEN units behind the target along its facing and
 * starts movement there. From then on, Run polls the movement or animation status of
 * m_pComporUsuario each tick and moves through E_VE_A_ESPALDA, E_GIRA, E_LEVANTA or E_AGACHA,
 * E_VE_A_CUELLO and E_MATA. Before each new order the code checks puedoRomperCuello, and any
 * failure goes through IniciaDesactivacion. That method undoes stalking and hooking according to
 * m_bAcechando and m_bEnganchado, then releases the controller and resets every field.
 */
#pragma warning disable 219, 162

public class CAURomperCuello : CAcUsuario
{
    /// <summary>
    /// States of the action; the value is kept as an int in m_uEstado and cast back in Run, so it
    /// is saved and loaded as an int.
    /// </summary>
    private enum eEstado
    {
        E_INACTIVO = 0,
        E_VE_A_ESPALDA,
        E_GIRA,
        E_LEVANTA,
        E_AGACHA,
        E_VE_A_CUELLO,
        E_MATA,
        E_FRENA
    }
    
    //-------------------------------------------
    //constantes
    private const float DISTANCIA_MARGEN = 30f;
    
    //-------------------------------------------
    //propiedades de la clase
    private int m_uEstado;
    
    //puntero al bicho a quien vamos a rompercuellear
    private CBicho m_pEnemigo;
    //flag de si estamos acechando o no a nuestro enemigo
    private bool m_bAcechando;
    //flag de si estamos enganchados al bicho o no
    private bool m_bEnganchado;
    
    /// <summary>
    /// Nothing is reset here; fields get their starting values in Init through BorraVars.
    /// </summary>
    public CAURomperCuello()
    {
        
    }
    
    /// <summary>
    /// Only releases and calls the base End when IsOk reports the action was set up correctly.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            //libera las vars
            LiberaVars();
            //llama a la base
            base.End();
        }
    }
    
    /// <summary>
    /// Fields are reset before the base Init so the action always starts in E_INACTIVO with no
    /// target.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        //inicializa las vars
        BorraVars();
        
        //llama a la clase base
        return (base.Init(pMsb));
    }
    
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    
    /// <summary>
    /// The base runs first, then one step of the current state; E_INACTIVO falls to the default and
    /// does nothing.
    /// </summary>
    public override void Run()
    {
        //llama a la base
        base.Run();
        
        switch ((eEstado)m_uEstado)
        {
            case eEstado.E_VE_A_ESPALDA:
            {
                runVeAEspalda();
                break;
            }
            
            case eEstado.E_GIRA:
            {
                runGira();
                break;
            }
            
            case eEstado.E_LEVANTA:
            {
                runLevanta();
                break;
            }
            
            case eEstado.E_AGACHA:
            {
                runAgacha();
                break;
            }
            
            case eEstado.E_VE_A_CUELLO:
            {
                runVeACuello();
                break;
            }
            
            case eEstado.E_MATA:
            {
                runMata();
                break;
            }
            
            case eEstado.E_FRENA:
            {
                runFrena();
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Returns true for the two handled verbs and also for a null order, since bOk starts true and
    /// only unknown verbs set it to false.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bOk = true;
        
        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_ROMPE_CUELLO:
                {
                    ordenRomperCuello(pOrdenUsuario);
                    break;
                }
                
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                {
                    ordenDejarDeIr(pOrdenUsuario);
                    break;
                }
                
                default:
                {
                    bOk = false;
                    break;
                }
            }
        }
        
        return bOk;
    }
    
    /// <summary>
    /// Activation adds no setup of its own; the order handler does all the work, including the
    /// switch out of E_INACTIVO.
    /// </summary>
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// The order of the steps matters: stalking is undone while m_pEnemigo is still set, and
    /// BorraVars runs last. Checking m_pEnemigo here also keeps acechaBicho off its null branch,
    /// which would call back into this method.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        //deja de acechar a nuestro enemigo
        if ((m_bAcechando == true) && (m_pEnemigo != null))
        {
            acechaBicho(false, m_pEnemigo);
        }

        //suelta la araña si la tiene
        if (m_bEnganchado == true)
        {
            m_pComporUsuario.DesenganchaBicho();
            m_bEnganchado = false;
        }
        
        //deinicializa el comportamiento de usuario
        m_pComporUsuario.ActivaIniciativaPropia(false);
        
        // With FIN_SECUENCIA the sequence has already ended, so it is left alone; every other
        // reason removes it before the character is stopped.
        if (Motivo != TMotivoDesactivacion.FIN_SECUENCIA)
        {
            m_pComporUsuario.QuitaSecuencia();
        }
        
        m_pComporUsuario.Para();
        
        //limpiar vars
        BorraVars();
    }
    
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != (int) eEstado.E_INACTIVO;
    }
    
    /// <summary>
    /// Always false: this action never reports that it may be deactivated from outside.
    /// </summary>
    public override bool CompruebaPuedesSerDesactivada()
    {
        return false;
    }
    
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        //no rellena nada
    }
    
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_ROMPER_CUELLO;
    }
    
    /// <summary>
    /// On load the fields are cleared first, so a failed base load leaves defaults. The save and
    /// load order (state, target pointer, stalking flag, hooked flag) must stay identical on both
    /// sides.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        
        //base
        base.Serialise(_pRW);
        
        //si todo ha ido OK
        if (IsOk())
        {
            //estado
            m_uEstado = _pRW.savType(m_uEstado);
            
            //puntero al bicho a quien vamos a rompercuellear
            m_pEnemigo = _pRW.savPtr(m_pEnemigo);
            
            m_bAcechando = _pRW.savType(m_bAcechando);
            m_bEnganchado = _pRW.savType(m_bEnganchado);
        }
        
        // Returns 0 whatever the base or the reader reported.
        return 0;
    }
    
    /// <summary>
    /// Polls the walk started by VeteAPunto. When it is done the character turns; while it is
    /// running the target is rechecked each tick; if it fails the action ends.
    /// </summary>
    private void runVeAEspalda()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                //ordenamos a nuestro bicho que gire
                ordenGirar();
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            {
                //si ya no podemos rompercuellear le decimos que se vaya
                if (puedoRomperCuello() == false)
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Once the turn is done, postures are matched to the target's: the target standing with us
    /// crouched means stand up, and the target crouched with us standing means crouch. Matching
    /// postures go straight to the neck.
    /// </summary>
    private void runGira()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                //comprobamos que la araña esté en el mismo estado que nosotros
                if ((m_pEnemigo.EstaAgachado() == false) && (m_pBicho.EstaAgachado() == true))
                {
                    //levantamos
                    ordenLevantar();
                }
                else if ((m_pEnemigo.EstaAgachado() == true) && (m_pBicho.EstaAgachado() == false))
                {
                    ordenAgachar();
                }
                else
                {
                    //vamos al cuello
                    ordenIrACuello();
                }
                
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Waits on the movement status after the stand-up change from ordenLevantar, then heads to the
    /// neck; a failure ends the action.
    /// </summary>
    private void runLevanta()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                //buscamos llegar a la araña
                ordenIrACuello();
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Same as runLevanta but after the crouch change from ordenAgachar.
    /// </summary>
    private void runAgacha()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                //buscamos llegar a la araña
                ordenIrACuello();
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Polls the VeteABicho approach. While running, the target is rechecked; arrival starts the
    /// kill.
    /// </summary>
    private void runVeACuello()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            {
                //si ya no podemos rompercuellear le decimos que se vaya
                if (puedoRomperCuello() == false)
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                //ordenamos matar
                ordenMatar();
                break;
            }
            
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Polls animation, not movement, because ordenMatar started a sequence. Any status other than
    /// STE_EJECUTANDO, whether finished or failed, ends the action with FIN_ACCION, so the sequence
    /// is also removed.
    /// </summary>
    private void runMata()
    {
        CGestorAnimPeaton.TEstadoEjecucion eEstIA;
        
        //comprobamos el motivo de la pérdida de la IA del personaje
        eEstIA = m_pComporUsuario.GetEstadoAnim();
        
        switch (eEstIA)
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
            {
                if (puedoRomperCuello() == false)
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
                break;
            }
            
            default:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            }
        }
    }
    
    /// <summary>
    /// Ends the action as soon as the braking movement is no longer executing, whatever the
    /// outcome.
    /// </summary>
    private void runFrena()
    {
        //si hemos fallado damos la acción por concluida
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// m_pEnemigo is assigned before the check because puedoRomperCuello reads the field; if the
    /// check fails, IniciaDesactivacion clears it again.
    /// </summary>
    private void ordenRomperCuello(TOrdenUsuario pOrdenUsuario)
    {
        //extraemos al enemigo
        m_pEnemigo = pOrdenUsuario.u.pBicho;
        
        if (puedoRomperCuello() == true)
        {
            //extraemos el angulo del enemigo
            TAngulo Ang = m_pEnemigo.GetAngulo();
            
            //buscamos el punto donde queremos que vaya el personaje
            float fSin; float fCos;
            Ang.SinCos(out fSin, out fCos);
            // Unit vector of the target's facing on the horizontal plane; the zero Z keeps the
            // target's height in the result.
            TVector3 Ex = new TVector3(fCos, fSin, 0f);
            GlobalMembers.ScaleVector(ref Ex, Ex, DISTANCIA_MARGEN);
            // The destination is the target's position minus the scaled facing, i.e. behind it.
            // Example: target at (100, 50, 0) facing angle 0 gives sin 0, cos 1, so Ex becomes
            // (30, 0, 0) and the destination (70, 50, 0).
            GlobalMembers.SubVector(ref Ex, m_pEnemigo.GetPos(), Ex);
            
            //--------------------------------------------------
            //vamos a casa del malo
            bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
            CGestorEstadosLogicos.TEstadoLogico eEstLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            
            // A return of 0 means the walk started; only then do stalking, own initiative and
            // E_VE_A_ESPALDA begin, so a failed start leaves nothing to undo.
            if (m_pComporUsuario.VeteAPunto(Ex, m_pEnemigo.GetSector(), bCorriendo,
                                           eEstLogicoMasAdecuado) == 0)
            {
                acechaBicho(true, m_pEnemigo);
                m_pComporUsuario.ActivaIniciativaPropia(true);
                m_uEstado = (int) eEstado.E_VE_A_ESPALDA;
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Braking is only used while walking to the back in EL_NORMAL posture, then E_FRENA waits for
    /// it to finish. In any other state or posture the action ends at once.
    /// </summary>
    private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        //en función del estado en el que nos encontremos, hacemos una cosa u otra.
        if (m_uEstado == (int) eEstado.E_VE_A_ESPALDA)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                //frena
                m_pComporUsuario.Frena();
                m_uEstado = (int) eEstado.E_FRENA;
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Turns to the target's own angle, so that after reaching the point behind it the character
    /// faces the same way as the target.
    /// </summary>
    private void ordenGirar()
    {
        if (puedoRomperCuello() == true)
        {
            //ordena que gire
            m_pComporUsuario.GiraSobreMundo(m_pEnemigo.GetAngulo());
            //e inicializa las vars
            m_uEstado = (int) eEstado.E_GIRA;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Asks for EL_NORMAL posture; runLevanta then waits for it through the movement status.
    /// </summary>
    private void ordenLevantar()
    {
        if (puedoRomperCuello() == true)
        {
            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
            m_uEstado = (int) eEstado.E_LEVANTA;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Asks for EL_AGACHADO posture; runAgacha then waits for it through the movement status.
    /// </summary>
    private void ordenAgachar()
    {
        if (puedoRomperCuello() == true)
        {
            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
            m_uEstado = (int) eEstado.E_AGACHA;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Walks (not runs) up to the target using USO_DEGOLLAR, in the posture the controller reports
    /// as best for moving. A non-zero result ends the action.
    /// </summary>
    private void ordenIrACuello()
    {
        if (puedoRomperCuello() == true)
        {
            CGestorEstadosLogicos.TEstadoLogico eEstLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            
            if (m_pBicho.EstaAgachado() == true)
            {
                if (m_pComporUsuario.VeteABicho(m_pEnemigo, false, eEstLogicoMasAdecuado,
                                               TTipoUso.USO_DEGOLLAR) == 0)
                {
                    m_uEstado = (int) eEstado.E_VE_A_CUELLO;
                }
                else
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
                if (m_pComporUsuario.VeteABicho(m_pEnemigo, false, eEstLogicoMasAdecuado,
                                               TTipoUso.USO_DEGOLLAR) == 0)
                {
                    m_uEstado = (int) eEstado.E_VE_A_CUELLO;
                }
                else
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Hooks the target to our animation first and records it, so any later deactivation unhooks
    /// it.
    /// </summary>
    private void ordenMatar()
    {
        if (puedoRomperCuello() == true)
        {
            m_pComporUsuario.EnganchaBichoParaAnimacion(m_pEnemigo);
            m_bEnganchado = true;
            
            //orientamos al bicho hacia su enemigo
            TAngulo pAngulo = m_pComporUsuario.GetAnguloRelativoASecuencia(617u);
            TAngulo Ang;
            Ang = new TAngulo();
            // Final facing is the sequence's relative angle added to the target's angle.
            Ang.SetSuma(pAngulo, m_pEnemigo.GetAngulo());
            m_pComporUsuario.GiraSobreMundo(Ang);
            
            //comprobamos la posición y hacemos la secuencia adecuada
            if (m_pBicho.EstaAgachado() == true)
            {
                // The sequence depends on our current posture: 618 when crouched, 617 when
                // standing.
                m_pComporUsuario.PonSecuencia(618u);
            }
            else
            {
                m_pComporUsuario.PonSecuencia(617u);
            }
            
            //informamos al otro bicho de que le van a atacar en el cuello
            CImpacto pImpac = new CImpacto();
            pImpac.Set(CImpacto.TTipoImpacto.CUCHILLO_CUELLO);
            
            TMsgImpacto Msg = new TMsgImpacto();
            Msg.pImpacto = pImpac;
            Msg.pBicho = m_pBicho;
            Msg.DescPosOrigen.Posicion = m_pBicho.GetPos();
            Msg.DescPosOrigen.pSector = m_pBicho.GetSector();
            
            m_pEnemigo.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, Msg);
            
            m_uEstado = (int) eEstado.E_MATA;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    /// <summary>
    /// Starting sends MSG_TE_ACECHO_SIGILOSO once and marks both characters as not apartable; a
    /// second start while stalking does nothing. Stopping sends the stop message and restores
    /// apartable without checking the flag. The apartable calls use m_pEnemigo rather than pBicho,
    /// and a null pBicho deactivates the action.
    /// </summary>
    private void acechaBicho(bool bAcecha, CBicho pBicho)
    {
        //comprobamos que el bicho al que queremos acechar sea válido
        if (pBicho != null)
        {
            if (bAcecha == true)
            {
                if (m_bAcechando == false)
                {
                    //le decimos a bicho que le vamos a acechar
                    pBicho.RecibeMensaje(TMensaje.MSG_TE_ACECHO_SIGILOSO, m_pBicho);
                    
                    //ponemos apartables a falso a ambos bichos
                    m_pEnemigo.SetApartable(false);
                    m_pBicho.SetApartable(false);
                    
                    m_bAcechando = true;
                }
            }
            else
            {
                //avisamos a bicho de que dejamos de acecharle
                pBicho.RecibeMensaje(TMensaje.MSG_DEJO_DE_ACECHARTE_SIGILOSO, m_pBicho);
                
                //ponemos apartables a ciertos a ambos bichos
                m_pEnemigo.SetApartable(true);
                m_pBicho.SetApartable(true);
                
                m_bAcechando = false;
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    //devuelve true si el enemigo está vivo y nuestro bicho no está sedado
    private bool puedoRomperCuello(bool bAngulo = false)
    {
    // Starts false, so a missing target, a dead target or an incapacitated character all give
    // false.
    bool bOk = false;

    	if (m_pEnemigo != null)
    	{
			if (m_pEnemigo.EstaMuerto() == false)
			{
				//comprobamos que el flag de sedado lo tenga a zero
				if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_INCAPACITADO) == false)
				{
					bOk = true;
				}
			}
	    }

        return bOk;
    }
    
    /// <summary>
    /// Returns every field to the inactive, no-target state; used by Init, by load and at the end
    /// of each deactivation.
    /// </summary>
    private void BorraVars()
    {
        m_pEnemigo = null;
        
        m_uEstado = (int) eEstado.E_INACTIVO;
        
        m_bAcechando = false;
        m_bEnganchado = false;
    }
    
    /// <summary>
    /// Holds nothing to release; End calls it before the base End.
    /// </summary>
    private void LiberaVars()
    {
    }
}
