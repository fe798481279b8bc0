/*
 * Tracks which object is carrying this one. A pick-up message stores the carrier and stops the
 * animation, a drop message clears the carrier and starts a free sequence, and Serialise saves the
 * link.
 */
using System.Runtime.CompilerServices;

/////////////////////////////////////////////////////

public class CComporMonoOro : CCompor
{ 
	public CComporMonoOro()
	{
	} 

	public override int  Init ( CMsb pMsb  )
	{ 
        End();
        BorraVars();

		return base.Init( pMsb );
	}

	public override void End()       
	{ 
        if (IsOk()) 
		{ 
            LiberaVars();

			base.End();
		}
        // This runs even when the component was not set up, so the carrier link is always cleared.
        BorraVars();
    }

	public override void Run()       
	{ 
	} 

	public override void RecibeMensaje(int _msg, object? objParam)
	{
		switch (_msg) 
		{ 
            case (int)TMensaje.MSG_TE_COJO_PARA_LLEVARTE: 
				// Only the first carrier is accepted; a pick-up while already carried is ignored.
				if ( m_pBichoQueMeLleva==null ) 
				{ 
					m_pBichoQueMeLleva = (CBicho) objParam;

					//me quedo quieto
					m_pBicho.Anim_Quieto( false );
					m_pBicho.SetBichoRemolqueEnElQueEsta( m_pBichoQueMeLleva );
				}
				break;

			case (int)TMensaje.MSG_DEJO_DE_LLEVARTE: 
				// A drop with no carrier does nothing.
				if ( m_pBichoQueMeLleva!=null ) 
				{ 
					m_pBichoQueMeLleva = null;
					m_pBicho.SetBichoRemolqueEnElQueEsta( null );
					m_pBicho.Anim_SetSecLibre( 4 , -1.0f, 1.0f );
					m_pBicho.Anim_Quieto( true );
				}
				break;
			}
		} 

	public override int  Attach ( CBicho pBicho )
	{ 
	    int iResult = base.Attach( pBicho );

		if ( iResult == 0) 
		{ 
			m_pBicho.SetTipoBicho( TipoBicho.TPB_MONO_ORO, null  );

            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
        }

		return iResult;
	}

	public override void Detach()       
	{
	    base.Detach();
	}

	public override int  Serialise( ISavRW _pRW )
	{ 
		if ( _pRW.IsReading() ) 
		{ 
			BorraVars();
		}

		base.Serialise( _pRW );

        if ( IsOk() )
        {
            // The carrier is saved as a pointer, read back after BorraVars cleared it.
            m_pBichoQueMeLleva		= _pRW.savPtr( m_pBichoQueMeLleva );	// CBicho
	    }

		return 0;
	}


    ////////////////////////////////////////////////

	public void BorraVars()
	{ 
		m_pBichoQueMeLleva	= null;
	}

	public void LiberaVars()
	{ 
	}

    CBicho? m_pBichoQueMeLleva;
};


/////////////////////////////////////////////////////
