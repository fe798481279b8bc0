/*
 * Drives an interactive figure that alternates between a resting and a restless animation, playing
 * a sound at each switch. Init reads the appear and launch event ids. Attach starts the resting
 * loop and hides the object when an appear id exists, and the first Run registers for that event
 * so a matching trigger shows it. Interacting fires the launch event, clears the interactable
 * cursor, forwards the message to the WHISKY object and freezes the final animation.
 */
using System.Runtime.CompilerServices;

/////////////////////////////////////////////////////

public class CComporMoribundo : CCompor
{
    /// <summary>
    /// Each animation is played this many times before switching to the other.
    /// </summary>
    const int NUM_REPETICIONES_SECUENCIA_PARA_CAMBIO = 2;
    /// <summary>
    /// This is the index of the last entry in s_uFrasesSufrimiento, the sound used when returning
    /// to rest.
    /// </summary>
    const int NUM_SONIDOS_ESA = 3;
    /// <summary>
    /// Wrap limit for the counter, so restless switches cycle through entries 0 to 2.
    /// </summary>
    const int ESA_TOSES = 3;

    public CComporMoribundo()
    {
    }

    public void BorraVars()
    {
        m_uEventoAparecer = 0;
        m_uEventoALanzar = 0;

        m_iNumRepeticionesSecActual = 0;
        m_iTicksSecuencia = 0;
        m_Secuencia = TSecuencia.SECUENCIA_PARADO;

        m_TokenWhisky.SetString("");
        m_bMuerto = false;

        m_iContadorFrase = 0;
        m_bRegistrado = false;
    }

    public void LiberaVars()
    { 
    } 

    enum TSecuencia
    { 
	    SECUENCIA_INQUIETO,
	    SECUENCIA_PARADO,
    }

    public override int  Init ( CMsb pMsb  )
    { 
	    End();

	    int iResult = base.Init( pMsb );
        if ( iResult == Base.RET_OK ) 
	    { 
		    //Esto resulta confuso pero los simboles aparecen relamente con el nombre inverso
		    string psz;
            // Empty strings leave the event ids at zero.
            psz = pMsb.FindKeyedStr( "EVENTOAPARECER", "" );
		    if ( psz.Length!=0 ) 
		    { 
			    m_uEventoAparecer = Base.Str2Fli(psz);
		    }

		    psz = pMsb.FindKeyedStr( "EVENTO", "" );
		    if ( psz.Length!=0 ) 
		    { 
			    m_uEventoALanzar = Base.Str2Fli(psz);
		    }

            // Preloads the same four codes that s_uFrasesSufrimiento plays.
            PrimSonidos.PreloadSonido(Base.STR2FLI('M', 'O', 'D', '1'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('M', 'O', 'D', '2'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('M', 'O', 'Q', 'U'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('M', 'O', 'T', 'O'));
        }


        return iResult;
    }

    public override void PostInit()
    {
        // This must resolve before an interaction arrives, because RecibeMensaje calls it
        // directly.
        m_pWhisky = Globals.g_pMundo.GetBichoPorToken("WHISKY", true);
    }

    public override void  End        ()      
    { 
	    if ( IsOk() ) 
	    { 
		    LiberaVars();

		    base.End();
	    }
	    BorraVars();
    }

    public override void Run()       
    { 
        // Registers once, on the first Run, even when the appear id is zero.
        if (!m_bRegistrado)
	    { 
		    Globals.g_pMundo.GetIntendencia().Registra( m_uEventoAparecer, m_pBicho );
		    m_bRegistrado = true;
	    }

        // Cycling stops for good after an interaction and pauses while the object is hidden.
        if (!m_bMuerto && m_pBicho.GetPintable())
	    { 
		    //si se acabo la secuencia
		    if ( FinSecuanciaEnCurso() ) 
		    { 
			    GestionaSecuanciaNueva();
		    }
	    }
    }

    public override void RecibeMensaje(int _msg, object? objParam)
    {
        MsgTypeContainer? msgTC = objParam as MsgTypeContainer;
        switch (_msg)
        {
            case (int)TMensaje.MSG_TRIGGER:
                // Only a trigger carrying the appear id makes the object visible.
                if (msgTC.m_uint == m_uEventoAparecer)
                {
                    //me pinto cuando me den permiso
                    m_pBicho.SetPintable(true);
                }
                break;

            case (int)TMensaje.MSG_INTERACTUO_CONTIGO:
                //lanzo el evento
                Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoALanzar);

                //quito el flag interactuable
                if (m_pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE))
                {
                    m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
                }

                //si interactuan conmigo, le comunico al whisky
                m_pWhisky.RecibeMensaje(259, objParam);

                //me quedo en mi ultima secuencia
                m_pBicho.Anim_SetSecLibre(754, -1.0f, 1.0f);
                // m_bMuerto then stops Run from replacing this final sequence.
                m_pBicho.Anim_SetVisualComoPreferente();
                m_bMuerto = true;
                break;
        }
    }

    public override int  Attach ( CBicho pBicho  )
    { 
	    int iResult = base.Attach( pBicho );

	    // Starts in the resting loop with a full repetition count. The hide below only applies if
	    // Init has already read a non-zero appear id.
	    m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);

	    m_pBicho.Anim_SetSecLibre( 752, -1.0f, 1.0f );
	    m_iTicksSecuencia= m_pBicho.Anim_GetLongitudSecuencia( 752 );
	    m_iNumRepeticionesSecActual = NUM_REPETICIONES_SECUENCIA_PARA_CAMBIO;

	    //Si espera a que alquien le jale me esperoo a pintarme
	    if ( m_uEventoAparecer!=0 )
	    { 
		    m_pBicho.SetPintable( false );
	    }

	    return iResult;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEventoALanzar = _pRW.savType(m_uEventoALanzar);
            m_uEventoAparecer = _pRW.savType(m_uEventoAparecer);
            m_bRegistrado = _pRW.savType(m_bRegistrado);

            m_iNumRepeticionesSecActual = _pRW.savType(m_iNumRepeticionesSecActual);
            m_iTicksSecuencia = _pRW.savType(m_iTicksSecuencia);
            // The sequence is stored as a byte. Reading and writing must follow this same order.
            m_Secuencia = (TSecuencia)_pRW.savType((byte)m_Secuencia);
            m_TokenWhisky.Serialise(_pRW);

            m_pWhisky = _pRW.savPtr(m_pWhisky);
            m_bMuerto = _pRW.savType(m_bMuerto);
            m_iContadorFrase = _pRW.savType(m_iContadorFrase);
        }

        return 0;
    }


    /// <summary>
    /// Counts one tick off the current sequence and returns true when it runs out.
    /// </summary>
    private bool FinSecuanciaEnCurso()
    {
        --m_iTicksSecuencia;
        return m_iTicksSecuencia <= 0;
    }

    /// <summary>
    /// Starting from Attach, resting ends and the count goes 2 to 1, so resting replays silently.
    /// When it ends again the count goes 1 to 0: it switches to restless, resets to 2 and plays the
    /// entry at m_iContadorFrase. Restless then repeats once silently and switches back to resting
    /// with the last entry.
    /// </summary>
    private void GestionaSecuanciaNueva()
    { 
        uint uFrase = 0;

        bool bReproduce = false;

	    //cada cuantas repeticiones toca poner una secuencia o la otra
	    --m_iNumRepeticionesSecActual ;
        if (m_iNumRepeticionesSecActual <= 0)
	    { 
		    m_Secuencia = (m_Secuencia == TSecuencia.SECUENCIA_INQUIETO ) ? TSecuencia.SECUENCIA_PARADO : TSecuencia.SECUENCIA_INQUIETO;
		    m_iNumRepeticionesSecActual = NUM_REPETICIONES_SECUENCIA_PARA_CAMBIO;

		    bReproduce = true;
	    }


	    switch ( m_Secuencia ) 
	    {
	        case TSecuencia.SECUENCIA_INQUIETO:
            {
                uFrase = s_uFrasesSufrimiento[m_iContadorFrase];

                m_iTicksSecuencia = m_pBicho.Anim_GetLongitudSecuencia(753);
                m_pBicho.Anim_SetSecLibre(753, -1.0f, 1.0f);
                m_Secuencia = TSecuencia.SECUENCIA_INQUIETO; // puse esto para facilitar la lectura del codigo
            }
	        break;

            case TSecuencia.SECUENCIA_PARADO:
            {
                //ultima frase
                uFrase = s_uFrasesSufrimiento[NUM_SONIDOS_ESA];

                //respiro normal n veces
                m_iTicksSecuencia = m_pBicho.Anim_GetLongitudSecuencia(752);
                m_pBicho.Anim_SetSecLibre(752, -1.0f, 1.0f);
                m_Secuencia = TSecuencia.SECUENCIA_PARADO; // puse esto para facilitar la lectura del codigo
            }
            break;
        }

	    if ( bReproduce ) 
	    { 
            PrimSonidos.PlaySonidoFisicoPos(uFrase, m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f);

		    // Only restless sounds advance the counter. It wraps at ESA_TOSES, so it never reaches
		    // the resting sound's index.
		    if ( uFrase!=s_uFrasesSufrimiento[NUM_SONIDOS_ESA] ) 
		    { 
                ++m_iContadorFrase;
                if (m_iContadorFrase>= ESA_TOSES ) 
			    { 
				    m_iContadorFrase = 0;
			    }
		    }
	    }
    }


    private uint m_uEventoALanzar;
    private uint m_uEventoAparecer;
    private bool m_bRegistrado;

    private int m_iNumRepeticionesSecActual;
    private int m_iTicksSecuencia;
    private TSecuencia m_Secuencia;
    private CBicho? m_pWhisky;
    private CToken m_TokenWhisky = new CToken();

    private bool m_bMuerto;
    private int m_iContadorFrase;

    /// <summary>
    /// Indices 0 to 2 are played on restless switches, index 3 when returning to rest.
    /// </summary>
    private static uint[] s_uFrasesSufrimiento = new uint[]
    {
        Base.STR2FLI('M','O','D','1'),
        Base.STR2FLI('M','O','Q','U'),
        Base.STR2FLI('M','O','D','2'),
        Base.STR2FLI('M','O','T','O')
    };
}
