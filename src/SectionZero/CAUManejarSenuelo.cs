/*
 * Lets a character switch a decoy on or off through an activator in its inventory, and reports the
 * decoy's status into its ally info. It keeps no state: RecibeOrdenUsuario handles each order at
 * once by messaging the activator, then calls IniciaDesactivacion, which only turns off own
 * initiative. CompruebaEstasActiva returns false, and Run does nothing beyond the base.
 * CAUManejarExplosivos.ActivadorSenueloActivo reads the flags that RellenaInfoAliado sets here to
 * shift bomb numbers.
 */
namespace SectionZero
{
  public class CAUManejarSenuelo : CAcUsuario
  {

    public CAUManejarSenuelo()
    {
    }

    public override void End()
	{
	  if (IsOk())
	  {
		LiberaVars();
		base.End();
      }
    }

    public override int Init(CMsb pMsb)
	{
      BorraVars();
	  return base.Init(pMsb);
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
      return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
	{
      base.Run();
    }
      
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
      bool ret = true;
	  // The activator is looked up on every order, and decoy info is read only when the activator
	  // is linked to a decoy.
	  CBicho pSenaloid = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
	  TDecoyInfo pDecoyinfo = null;
      TInfoActivador pInfoActivador = null;
	  if (pSenaloid != null)
      {
        pInfoActivador = ((TInfoActivador)pSenaloid.GetInfoEspecial());
       	if (pInfoActivador.pSenuelo != null)
        {
			pDecoyinfo = ((TDecoyInfo)(pInfoActivador.pSenuelo.GetInfoEspecial()));
        }
	  }
      switch (pOrdenUsuario.m_Verbo)
      {
      case TOrdenUsuario.Verbo.Val.V_ACTIVA_SENUELO:
      {
        if (pSenaloid != null)
        {
            // The order is accepted only for an intact decoy that is not inside any container. The
            // message goes to the activator, not to the decoy.
            if (	pDecoyinfo != null &&
					!(pDecoyinfo).bRoto &&
					pInfoActivador.pSenuelo.GetBichoContenedorEnElQueEsta() == null)
            {
				m_pComporUsuario.ActivaIniciativaPropia(true);
				pSenaloid.RecibeMensaje(TMensaje.MSG_ENCIENDE_SENUELO, null);
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
            else
            {
		      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
		    // The order ends at once whether accepted or refused. Without an activator nothing
		    // happens and the verb still returns true.
		    IniciaDesactivacion();
        }
      }
      break;

      case TOrdenUsuario.Verbo.Val.V_DESACTIVA_SENUELO:
      {
        if (pSenaloid != null)
        {
           if (	pDecoyinfo != null &&
					!(pDecoyinfo).bRoto &&
					pInfoActivador.pSenuelo.GetBichoContenedorEnElQueEsta() == null)
           {
				m_pComporUsuario.ActivaIniciativaPropia(true);
				pSenaloid.RecibeMensaje(TMensaje.MSG_APAGA_SENUELO, null);
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
           }
            else
            {
		      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
		    IniciaDesactivacion();
        }
      }
      break;

      default:
      {
        // Only the two decoy verbs are handled; anything else returns false.
        ret = false;
      }
      break;
      }
      return ret;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
      RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
      m_pComporUsuario.ActivaIniciativaPropia(false);
    }


    public override bool CompruebaEstasActiva()
	{
      // Reports inactive because each order completes inside RecibeOrdenUsuario.
      return false;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
      return true;
    }

    public override bool CompruebaPermitesTeletransporte()
    {
      return true;
    }

    public override IdAU.Val GetId()
	{
      return IdAU.Val.ID_AU_MANEJAR_SENUELO;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);

	  CBicho pSenaloid = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
	  if (pSenaloid != null)
      {
		pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_ACTIVADOR_SENUELO);
        TInfoActivador pInfoActivador = (TInfoActivador) pSenaloid.GetInfoEspecial();
        // Decoy status is reported only when a decoy exists and is not inside a container. Both
        // out-of-range flags are cleared first, so at most one of them is set below.
        if (pInfoActivador.pSenuelo != null && pInfoActivador.pSenuelo.GetBichoContenedorEnElQueEsta() == null)
		{
		  	pInfoAliado.FlagsGenerales2.Clear(TInfoAliado.FL_SENUELO_ON_FUERA_RANGO | TInfoAliado.FL_SENUELO_OFF_FUERA_RANGO);
		
		  	TDecoyInfo pInfoDecoy = (TDecoyInfo) pInfoActivador.pSenuelo.GetInfoEspecial();
		  	// Near feedback needs the same scenario and a Dist2Vector result below 360000;
		  	// otherwise the status goes to the out-of-range flags in FlagsGenerales2.
		  	if (m_pBicho.m_nEscenario == pInfoActivador.pSenuelo.m_nEscenario && GlobalMembers.Dist2Vector(m_pBicho.GetPos(), pInfoActivador.pSenuelo.GetPos()) < 360000f)
		  	{
				// Está lo bastante cerca como para que de un feedback en pantalla principal.
				if (pInfoDecoy.bEncendido)
				{
					pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_SENUELO_ON);
				}
				else
				{
					pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_SENUELO_OFF);
				}
		  	}
		  	else
		  	{
				// Se usará cuando el jugador no esté lo bastante cerca del señuelo como para
				// recibir un feedback directo.
				if (pInfoDecoy.bEncendido)
				{
					pInfoAliado.FlagsGenerales2.Set(TInfoAliado.FL_SENUELO_ON_FUERA_RANGO);
				}
				else
				{
					pInfoAliado.FlagsGenerales2.Set(TInfoAliado.FL_SENUELO_OFF_FUERA_RANGO);
		  		}
			}
		}
	  }
    }

    public override int Serialise(ISavRW _pRW)
	{
	  // Nothing of its own is saved, so serialising only defers to the base.
	  if (_pRW.IsReading())
      {
        BorraVars();
      }

      // Serializa lo de su clase base
      return base.Serialise(_pRW);
	}

    void BorraVars()
	{
	}

    void LiberaVars()
	{
	}

  }
}
