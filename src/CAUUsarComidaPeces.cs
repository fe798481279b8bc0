using UnityEngine;

public class CAUUsarComidaPeces : CAcUsuario
{
	// Estados posibles:
	private enum Estados { INACTIVO = 0, USANDO = 1, }

	private int m_uEstado;
	private CBicho m_pBancoPeces;


	public CAUUsarComidaPeces() // constructor
	{
		;
	}

	public override void End() // destructor
	{
		if (IsOk())
		{
			// destruir objetos miembro del bicho, en su caso
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// valores por defecto en miembros:
		BorraVars();

		// para pasar al estado de inicializado, lo que permite utilizar funciones de la clase:
		int iRes = base.Init(pMsb);

		// valor de retorno -1 (fallo de Init), 0 (Init correcto):
		return (iRes);
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return (base.Attach(pBicho, pComporUsuario));
	}

	public override void Run()
	{
		// avanza un instante, para el estado INACTIVO, o lo que ocurra en su caso en las acciones de usuario propias:
		base.Run();

		switch ((Estados)m_uEstado)
		{
			case Estados.USANDO:
				runUsando();
				break;
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bRes = true;

		if (pOrdenUsuario != null)
		{
			switch (pOrdenUsuario.m_Verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_USARCOMIDAPECES:
					ordenUsar(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					ordenDejarDeIr(pOrdenUsuario);
					break;

				// False tells the caller that this action does not handle the verb.
				default:
					bRes = false;
					break;
			}
		}

		return (bRes);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// simplemente reciba la orden, como si fuera enviada en tiempo de ejecución:
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// With PROXY_NOMBRARA the sequence is left in place; every other reason removes it.
		if (motivo != TMotivoDesactivacion.PROXY_NOMBRARA)
		{
			// el comportamiento se va a desactivar sin finalizar correctamente (por orden o por accidente),
			// no debe estar seleccionado como accion de usuario temporal:
			m_pComporUsuario.QuitaSecuencia();
		}

		// salimos de la invocacion por parte de un usuario (para que se pueda utilizar esta accion de usuario de nuevo por parte de un usuario):
		m_pComporUsuario.ActivaIniciativaPropia(false);

		// paramos el comportamiento:
		m_pComporUsuario.Para();

		// iniciar a borrar instancias y datos miembro (en el destructor):
		BorraVars();
	}

	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != (int)Estados.INACTIVO);
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		// It cannot be deactivated while USANDO, so the single use is not cut off halfway.
		return (m_uEstado != (int)Estados.USANDO);
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// The flag is set only when some fish food is in the inventory, even food with no uses
		// left.
		if (m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_COMIDA_PECES) != null)
		{
			pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_COMIDAPECES);
		}
	}

	public override IdAU.Val GetId()
	{
		return ((IdAU.Val.ID_AU_USARCOMIDAPECES));
	}

	public override int Serialise(ISavRW _pRW)
	{
		//Esto deberia ser lo primero.
		if(_pRW.IsReading()) BorraVars();

		base.Serialise(_pRW);  

		if(IsOk())
		{
			// The read and write order of state and fish school must match across save and load.
			m_uEstado = _pRW.savType(m_uEstado);     
			m_pBancoPeces = _pRW.savPtr(m_pBancoPeces);		
		}
		
		return 0; 
	}


	// Funciones privadas:

	private void runUsando()
	{
		Usa();
		// Feeding happens in one tick: after one use the action always deactivates, so the USANDO
		// state never lasts past this Run.
		IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
	}

	private void ordenUsar(TOrdenUsuario pOrdenUsuario)
	{
		// The school is stored even when the check fails, because puedoUsar reads it from the
		// member.
		m_pBancoPeces = pOrdenUsuario.u.pBicho;

		if (puedoUsar())
		{
			m_uEstado = (int)Estados.USANDO;
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
	{
		IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
	}

	private bool puedoUsar()
	{
		bool bRes = false;

		if (m_pBancoPeces != null)
		{
			CBicho pComidaDePeces = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_COMIDA_PECES);
			if (pComidaDePeces != null)
			{
				// A use count of zero counts as empty; any other value, negative included, lets
				// the food be used.
				TInfoComidaPeces info = (TInfoComidaPeces)pComidaDePeces.GetInfoEspecial();
				if (info.iNumUsos != 0)
				{
					bRes = true;
				}
			}
		}

		return bRes;
	}

	private void Usa()
	{
		// Checked again at run time because the food or the school may have changed since the
		// order was accepted.
		if (puedoUsar())
		{
			CBicho pComidaDePeces = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_COMIDA_PECES);
			if (pComidaDePeces != null)
			{
				pComidaDePeces.RecibeMensaje(TMensaje.MSG_USO_COMIDA_PECES, null);

				m_pComporUsuario.ActivaIniciativaPropia(true);

				TInfoComidaPeces info = (TInfoComidaPeces)pComidaDePeces.GetInfoEspecial();
				if (info.iNumUsos == 0)
				{
					m_pBicho.SacaDeInventarioSinPintar(pComidaDePeces);
					Globals.g_pMundo.SentenciaBicho(pComidaDePeces);
				}

				m_pBancoPeces.RecibeMensaje(TMensaje.MSG_PECES_VENID_A_COMER, m_pBicho);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	
	// Funciones auxiliares:
	
	private void BorraVars()
	{
		// iniciar las variables a valores por defecto (para que no fallen los Serialise iniciales de la clase):
		m_uEstado = (int)Estados.INACTIVO;
		m_pBancoPeces = null;
	}

	private void LiberaVars()
	{
		// destruir objetos miembro del comportamiento, en su caso:
		;
	}
}
