using UnityEngine;

//-------------------------------------------------------------
// Gestor de Impactos
//
// Gestiona las peculiaridades de cada tipo de Bicho en lo que 
// a recibir impactos se refiere. Hay dos tipos básicos:
//
// - <<GESTOR_IMPACTOS_ENERGIA>>: resta vida del bicho.
// - <<GESTOR_IMPACTOS_EXACTO>>: los impactos tienen efecto de
//			'todo o nada'.
//-------------------------------------------------------------

//=============================================================
// Clase	: CGestorImpactosBase (abstracta)
//=============================================================
public abstract class CGestorImpactosBase : ISavRWSerialise
{
	//=== Variables del Componente
	public enum TTipoGestor
	{
		TG_VOID,
		TG_ENERGIA,
		TG_EXACTO,
	}

	//=== Variables del Componente
	private bool		m_bOk;
	private CBicho		m_pBicho;
	private CGestorImpactosBase.TTipoGestor	m_TipoGestor;

	//*********************************************************************************
    // Public Methods
	//*********************************************************************************

	//=== Pure virtual Obligatorias =================================================

	public abstract void	RecibeImpacto(TMsgImpacto pImpactoStruct);

    //=== Pure virtual  Opcionales ===================================================
	public abstract bool	HayExplosion();

	//=== Metodos================================================================
	///<summary>Constructora</summary>
	public CGestorImpactosBase()
	{
		m_bOk = false;
	}
	///<summary>Inicializa el Componente</summary>
	public virtual int Init(CMsb pMsb)
	{
		End();
		BorraVars();

		m_bOk = true;

		return 0;
	}
    public virtual void End()
    {
        if (IsOk())
        {
            LiberaVars();

            m_bOk = false;
        }
    }
	public bool		IsOk()
	{
		return m_bOk;
	}

    public virtual int Attach(CBicho pBicho)
    {
        m_pBicho = pBicho;

        return 0;
    }
    public virtual void Detach()
    {
        m_pBicho = null;
    }

    public CGestorImpactosBase.TTipoGestor	GetTipoGestor()
    {
        return m_TipoGestor;
    }

    public virtual int	Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_TipoGestor = (TTipoGestor)_pRW.savType((byte)m_TipoGestor);
        }

        return 0;
    }

    //*********************************************************************************
    // Protected Methods
    //*********************************************************************************
    protected CBicho GetBicho()
    {
        return m_pBicho;
    }
    ///<summary>Para heredar</summary>
    protected void	SetTipoGestor(CGestorImpactosBase.TTipoGestor tipo)
    {
        m_TipoGestor = tipo;
    }

    //*********************************************************************************
    // Private Methods
    //*********************************************************************************
    ///<summary>Pone correctamente las variables</summary>
    private void		BorraVars()
    {
        m_TipoGestor = TTipoGestor.TG_VOID;

        m_pBicho = null;
    }
    ///<summary>Libera los recursos tomados</summary>
    private void		LiberaVars()
    {
        return;	// (por ahora)
    }
}



/////////////////////////////////////////////////////////////
///////////////// CGestorImpactosEnergia ////////////////////
/////////////////////////////////////////////////////////////
//=============================================================
// Clase	: CGestorImpactosEnergia
//=============================================================
public class CGestorImpactosEnergia : CGestorImpactosBase
{
	/// <summary>
	/// Message identifiers passed to CBicho.RecibeMensaje; their values must match what the
	/// receiver handles.
	/// </summary>
	private const int BICHO_RECIBE_IMPACTO = 5;
	private const int BICHO_RECIBE_MUERTE_VEHICULO = 37;

	//=== Variables del Componente
	private bool	m_bReparteImpacto;
	private int		m_iBlindaje;
	private CLinkedListPtrIterator<CBicho> m_CBicho = new CLinkedListPtrIterator<CBicho>();

	//*********************************************************************************
  // Public Methods
	//*********************************************************************************

	//=== Metodos================================================================
	///<summary>Constructora</summary>
	public CGestorImpactosEnergia()
	{
	  // Por si acaso NO HAY QUE BORRAR LAS VARS ANTES DE INICIALIZAR !
  }
	///<summary>Inicializa el Componente</summary>
	public override int Init(CMsb pMsb)
	{
		End();

		BorraVars();

		int	iRes = 1;
		if(base.Init(pMsb) == 0)
		{
			SetTipoGestor(CGestorImpactosBase.TTipoGestor.TG_ENERGIA);
			
			CMsb pFlags = pMsb.FindKey("FLAGS");
			uint uiNumFlags = (uint)pFlags.GetNumIndexed();
			// Any flag entry equal to REPARTE_IMPACTO turns sharing on; other flags are ignored
			// and empty strings are skipped.
			for( uint i = 0; i < uiNumFlags; ++i )
			{
				string pFlag = pFlags.GetByIndex((int)i).GetStr();
				if(pFlag.Length > 0 && Base.strcmp(pFlag,"REPARTE_IMPACTO") == 0 )
				{
					m_bReparteImpacto = true;
				}
			}
			
			m_iBlindaje = pMsb.FindKeyedInt("BLINDAJE",0);
			
			iRes = 0;
		}

		// If the base Init fails, the base is shut down and 1 is returned.
		if(iRes != 0)
		{
			base.End();
		}

		return iRes;
	}
  public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}
  public  override int Attach(CBicho pBicho)
  {
    int	iRes = 1;

    if (base.Attach(pBicho) == 0)
    {
      iRes = 0;
    }

    return iRes;
  }
  public override void Detach()
  {
    base.Detach();
  }

	///<summary>Para Recibir el Impacto</summary>
	public override void			RecibeImpacto(TMsgImpacto pImpactoStruct)
    {
        // GetInfo is read before the null check below, so a null message or impact fails here;
        // callers must pass both.
        CImpacto.TInfoImpacto Impacto = pImpactoStruct.pImpacto.GetInfo();

    if ( pImpactoStruct != null &&  pImpactoStruct.pImpacto != null)
		{
			CHabitaculo pHabitaculo = GetBicho().GetHabitaculo();

			//=== Propaga el daño a los pasajeros del Habitaculo
			if (pHabitaculo != null && m_bReparteImpacto )
			{
				PropagaDanio(pHabitaculo,pImpactoStruct);
			}

			//=== Descontar vida
			if (
                pImpactoStruct.pImpacto.GetInfo().TipoDano == CImpacto.TTipoDano.TD_ENERGIA  &&
				pImpactoStruct.pImpacto.GetInfo().iDano > m_iBlindaje	&& 
				GetBicho().GetVidaActual() > 0
			)
			{
                // Saco la vida del bicho descontando el blindaje
                int iVida = GetBicho().GetVidaActual() - (Impacto.iDano - m_iBlindaje);
                GetBicho().SetVidaActual( iVida );

				//=== Informar a los pasajeros si estoy muerto
				if (pHabitaculo != null && iVida <= 0)
				{
					InformaPasajerosDeMuerte(pHabitaculo);
					MataPasajeros(pHabitaculo,pImpactoStruct);
				}
			}
		}
	}

	public override bool     HayExplosion()
	{
		// A unit counts as exploded once life is 0 or less, or when it reports itself dead or
		// dying, whichever comes first.
		return (GetBicho().GetVidaActual() <= 0 || GetBicho().EstaMuertoOMuriendo());
	}

	///<summary>Serializa</summary>
  public override int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
    {
      BorraVars();
    }

    base.Serialise(_pRW);

    if (IsOk())
    {
      m_bReparteImpacto = _pRW.savType(m_bReparteImpacto);
      m_iBlindaje = _pRW.savType(m_iBlindaje);
    }

    return 0;
  }

  //*********************************************************************************
  // Private Methods
  //*********************************************************************************
  ///<summary>Pone correctamente las variables</summary>
  private void BorraVars()
  {
    m_bReparteImpacto = false;
    m_iBlindaje = 0;
  }
  ///<summary>Libera los recursos tomados</summary>
  private void LiberaVars()
	{
		return;	// (por ahora)
	}

	//===============================================
	// Private Methods
	//===============================================
	///<summary>LOs pasajeros no conductores reciben el mismo impacto dividio por numero de pasajeros salvo el
	///ultimo caso en que solo queda uno con vida</summary>
	private void        PropagaDanio(CHabitaculo pHabitaculo,TMsgImpacto pImpactoStruct)
	{
		switch(pImpactoStruct.pImpacto.GetInfo().TipoDano)
		{
			case CImpacto.TTipoDano.TD_ENERGIA:
				PropagaDanio_Energia(pHabitaculo,pImpactoStruct);
				break;

			case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL:
				PropagaDanio_MitadVida(pHabitaculo,pImpactoStruct);
				break;

			case CImpacto.TTipoDano.TD_UN_IMPACTO:
			case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
				PropagaDanio_Muerte(pHabitaculo,pImpactoStruct);
				break;

			default:
				break;
		}
	}

	///<summary>Propagacion energetica</summary>
    private void			PropagaDanio_Energia(CHabitaculo pHabitaculo,TMsgImpacto pImpactoStruct)
	{
		uint				uiNumPasajeros;
		uint				uiNumPasajerosAux;
		CImpacto.TInfoImpacto Impacto = new CImpacto.TInfoImpacto();
		TPasajero	        pConductor;
		TPasajero	        pPasajeroAux;
		CImpacto	        pNewImpacto = new CImpacto();
		bool				bEhPasajerosVivos;
		TMsgImpacto			NewImpactoStruct = new TMsgImpacto();
		CLinkedListPtr<CBicho> ListaPasajeros = new CLinkedListPtr<CBicho>();

		Impacto.CopyFrom(pImpactoStruct.pImpacto.GetInfo());
		uiNumPasajeros = pHabitaculo.GetNumPasajeros();
		uiNumPasajerosAux = uiNumPasajeros;
		if(Impacto.iDano > m_iBlindaje && uiNumPasajeros > 0)
		{
			//============================================================
			// Calculo lo que le corresponde a cada uno y lo inserto en 
			// la lista.
			float				fDanioSobrante = Impacto.iDano - m_iBlindaje;
			float				fDanioPorPasajero;

			//=== Controlo la división por cero ===
			fDanioPorPasajero =
				(fDanioSobrante > 0.0f) ?
				fDanioSobrante / uiNumPasajeros :
				0.0f;

			// Construyo la estructura del mensaje
			pNewImpacto.Set(Impacto.TipoImpacto);
			pNewImpacto.SetDano((int)(fDanioPorPasajero + 0.5f));
			NewImpactoStruct.pBicho = pImpactoStruct.pBicho;
			NewImpactoStruct.pImpacto = pNewImpacto;

			//==================================================================
			// Recorro toda la lista de pasajeros y los meto a todos en la lista
			// menos al conductor. Asi controlo el caso lamentable de < 
			// fDanioSobrante <, en el cual DEBE quedar con vida 1 pasajero
			// tan siquiera y llevarme la putada de traumatizar al
			// conductor
			pConductor = pHabitaculo.GetpConductor();
			pHabitaculo.Begin_RecorridoListaPasajeros();
			while(!pHabitaculo.FinalListaPasajeros())
			{
				pPasajeroAux = pHabitaculo.GetPasajeroActual();
				// The driver is left out of the list and takes damage later; dead passengers only
				// lower the count of those alive.
				if(pPasajeroAux != pConductor && !pPasajeroAux.pBicho.EstaMuertoOMuriendo())
				{
					ListaPasajeros.Inserta(pPasajeroAux.pBicho);
				}
				else if(pPasajeroAux.pBicho.EstaMuertoOMuriendo())
				{
					uiNumPasajerosAux--;
				}
				pHabitaculo.NextPasajero();
			}
			pHabitaculo.End_RecorridoListaPasajeros();
			
			//========================================================
			// Recorro la lista y se lo envio a todos los pasajeros
			// menos al conductor
			m_CBicho.Init(ListaPasajeros,true);
			
			bEhPasajerosVivos = (ListaPasajeros.Cuenta() != 0);
			while(!m_CBicho.IsAtEnd)
			{
				CBicho pBicho = (CBicho)m_CBicho;
				pBicho.RecibeMensaje(
					BICHO_RECIBE_IMPACTO,
					NewImpactoStruct);

				// uiNumPasajerosAux tracks how many remain alive so the driver check and the
				// all-dead notice below see deaths caused by this hit.
				if(pBicho.EstaMuertoOMuriendo())
				{
					uiNumPasajerosAux--;
				}
				m_CBicho++;
			}
			m_CBicho.End();
			
			//========================================================
			// El conductor recibe el impacto si es el unico que
			// queda vivo o si lo puede aguantar.
			if(pConductor != null && !pConductor.pBicho.EstaMuertoOMuriendo())
			{
				// A driver whose life equals his share or less is spared unless no one else is
				// alive.
				if(uiNumPasajerosAux == 1 || pConductor.pBicho.GetVidaActual() > fDanioPorPasajero)
				{
					CBicho	pBicho = pConductor.pBicho;
					pBicho.RecibeMensaje(
						BICHO_RECIBE_IMPACTO,
						NewImpactoStruct);

					if(pBicho.EstaMuertoOMuriendo())
					{
						uiNumPasajerosAux--;
					}
				}
			}
			
			//========================================================
			// Ya he propagado el danyo, ahora debo de ver
			// si le he propagado el danyo hasta que
			// queda el último cabrón (el ultimo que sufre)
			if(bEhPasajerosVivos && uiNumPasajerosAux == 0 && pHabitaculo  != null)
			{
				pHabitaculo.AvisaTodosLosPasajerosMuertos();
			}
		}
	}

	///<summary>Uno solo toca, al resto muerte instatanea</summary>
    private void		PropagaDanio_Muerte(CHabitaculo pHabitaculo,TMsgImpacto pImpactoStruct)
	{
		// The random victim starts as the driver but is replaced whenever there is more than one
		// passenger.
		uint				uiNumPasajeros = pHabitaculo.GetNumPasajeros();
		TPasajero	        pConductor = pHabitaculo.GetpConductor();
		TPasajero	        pPasajeroAleatorio = pHabitaculo.GetpConductor();
		CImpacto	        pNewImpacto = new CImpacto();
		TMsgImpacto			NewImpactoStruct = new TMsgImpacto();

        if (uiNumPasajeros > 0)
        {
            //============================================================
            // Construyo la estructura del mensaje
            pNewImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
            NewImpactoStruct.pBicho = pImpactoStruct.pBicho;
            NewImpactoStruct.pImpacto = pNewImpacto;

            //============================================================
            // Ya lo tengo todo para matar a alguien, indagaré primero si
            // va la muerte para el conductor
            if (uiNumPasajeros == 1 && pConductor != null)
            {
                pConductor.pBicho.RecibeMensaje(
                    BICHO_RECIBE_IMPACTO, NewImpactoStruct);
            }
            else
            {
                //========================================================
                // Saco el pasajero aleatorio de entre todos los pasajeros
                // y uno el impacto de muerte bruta
                pPasajeroAleatorio = pHabitaculo.GetpRandPasajeroNoConductor();
                if (pPasajeroAleatorio != null)
                {
                    pPasajeroAleatorio.pBicho.RecibeMensaje(
                        BICHO_RECIBE_IMPACTO, NewImpactoStruct);
                }
            }
        }
	}

	private void		PropagaDanio_MitadVida(CHabitaculo pHabitaculo,TMsgImpacto pImpactoStruct)
	{
	}

	///<summary>Para indicarles que me han explotado</summary>
	private void		InformaPasajerosDeMuerte(CHabitaculo pHabitaculo)
	{
		pHabitaculo.Begin_RecorridoListaPasajeros();
		while(!pHabitaculo.FinalListaPasajeros())
		{
			CBicho pBichoPasajero = pHabitaculo.GetPasajeroActual().pBicho;
			
			pBichoPasajero.RecibeMensaje(
				BICHO_RECIBE_MUERTE_VEHICULO,
				null );

			pHabitaculo.NextPasajero();
		}
		pHabitaculo.End_RecorridoListaPasajeros();
	}

	//==================================================
	// Para que muera todo pasajero que haya alrededor 
	// de mi explosion
	private void		MataPasajeros(CHabitaculo pHabitaculo,TMsgImpacto pImpactoStruct)
	{
		TPasajero		 pPasajeroAux;
		CImpacto		 pNewImpacto = new CImpacto();

		// Enviar el mensaje a los pasajeros
		if (pHabitaculo != null)
		{
			pHabitaculo.Begin_RecorridoListaPasajeros();
			while (!pHabitaculo.FinalListaPasajeros())
			{
				pPasajeroAux = pHabitaculo.GetPasajeroActual();

				//debe comprobar que el pasajero no este ya muerto,
				// pues sino se esta llamando muchas vezs al gestor de impactos.
				if ( ! pPasajeroAux.pBicho.EstaMuertoOMuriendo())
				{
					TMsgImpacto		NewImpactoStruct = new TMsgImpacto();

					//============================================================
					// Construyo la estructura del mensaje
					pNewImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
					NewImpactoStruct.pBicho = pImpactoStruct.pBicho;
					NewImpactoStruct.pImpacto = pNewImpacto;

					pPasajeroAux.pBicho.RecibeMensaje(
						BICHO_RECIBE_IMPACTO,
						NewImpactoStruct);
				}

				pHabitaculo.NextPasajero();
			}
			pHabitaculo.End_RecorridoListaPasajeros();
		}
	}

}
