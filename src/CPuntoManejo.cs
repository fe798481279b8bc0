/// <summary>
/// Describes a handling point: a type chosen from a keyed text tag, plus the extra data that type
/// needs, such as a list of positions with optional seat numbers, a facing angle, a height offset,
/// an approach distance, or a lower and upper position. Init(CMsb) reads TIPO and passes it to
/// Init(string) to set the type, then calls the matching Init_ helper to read that type's extra
/// keys; types with no helper succeed with no extra data. Both public Init paths call End and
/// BorraVars first, and m_bOk records whether the last init succeeded. Serialise writes or reads
/// the same fields, and TPuntoManejoStruct stores each list entry's position and seat.
/// </summary>
public class TPuntoManejoStruct : ISavRWSerialise
{
    public TVector3 vec3Pos;
    public uint uAsientoAsociado;

    public int Serialise(ISavRW _pRW)
    {
        // Reading and writing go through the same calls, so this order is the stored format:
        // position first, then seat.
        vec3Pos = _pRW.savType(vec3Pos);
        uAsientoAsociado = _pRW.savType(uAsientoAsociado);
        return (0);
    }

    public void CopyFrom(TPuntoManejoStruct aSrc)
    {
        vec3Pos = aSrc.vec3Pos;
        uAsientoAsociado = aSrc.uAsientoAsociado;
    }
}

public class CPuntoManejo : ISavRWSerialise
{
    public enum TType
    {
        TYPE_VOID = 0,
        TYPE_SOLIDO_SIMPLE,
        TYPE_SOLIDO_SIMPLE_CON_ALTURA,
        TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA,
        TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO,
        TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA,
        TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO,
        TYPE_SOLIDO_COMPLEJO_APROXIMACION,
        TYPE_SOLIDO_COMPLEJO_ZODIAC,
        TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO,
        TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO,
        TYPE_SOLIDO_COMPLEJO_ASCENSOR,
        TYPE_SOLIDO_COMPLEJO_ESCONDITE,
        TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE,
        TYPE_SOLIDO_COMPLEJO_GANCHO,
        TYPE_SOLIDO_COMPLEJO_VENTANA,
        TYPE_SOLIDO_COMPLEJO_ESCALA_AUTOMATICA,
    }

	/// <summary>
	/// True only after the last init succeeded, or after reading a saved state whose flag was set;
	/// End clears it.
	/// </summary>
	bool m_bOk;
	/// <summary>
	/// TYPE_VOID after BorraVars; set by Init(string) or Init_SolidoSimpleAseguraLlegada.
	/// </summary>
	TType m_enmType;
	
	
		// Vector de positiciones.
	uint m_nNumeroDePuntosManejo;
    /// <summary>
    /// Null until one of the PUNTOS readers (preconfigured, cabin, Zodiac) fills it; its length
    /// then equals m_nNumeroDePuntosManejo.
    /// </summary>
    TPuntoManejoStruct[] m_paListaDePuntosManejo;
    
        
    // Encaramiento.
    TAngulo m_AnguloEncaramiento;

    /// <summary>
    /// Filled only for SOLIDO_SIMPLE_CON_ALTURA, from ALTURA_Z; zero otherwise.
    /// </summary>
    float m_fOffsetZ;

    /// <summary>
    /// Read from DISTANCIA_RECALCULO for the ESCONDITE type; the next field holds its square.
    /// </summary>
    float m_fDistanciaAcercamientoAdaptativo;
    float m_fDistancia2AcercamientoAdaptativo;

    /// <summary>
    /// Read only for the ASCENSOR type; BorraVars does not reset these two positions.
    /// </summary>
    TVector3 m_vec3PosAbajo;
    TVector3 m_vec3PosArriba;

	/////////////////
	//	PROTOTIPOS
	/////////////////
	
	/// Constructor
	
	public CPuntoManejo()
	{
		m_bOk = false;
	}
	
		
	/// Inicialización
	
	public int Init(CMsb pMsb)
	{
		// Starts as failure, so a null pMsb returns 1 and leaves m_bOk false.
		int iError = 1;
		
		if (pMsb != null)
		{
			// A missing TIPO key yields "DESCONOCIDO", which matches no accepted tag, so
			// Init(string) returns 1.
			string pszTipo = pMsb.FindKeyedStr("TIPO", "DESCONOCIDO");
			
            iError = Init( pszTipo );
            // Extra keys are read only once the type is known, on top of the state BorraVars left
            // inside Init(string).
            if ( iError == 0 )
			{
                switch ( m_enmType )
                {
                case TType.TYPE_SOLIDO_COMPLEJO_ESCONDITE:
                    iError = Init_SolidoComplejoEscondite( pMsb );
                    break;
                case TType.TYPE_SOLIDO_SIMPLE_CON_ALTURA:
                    iError = Init_SolidoSimpleColAltura( pMsb );
                    break;
                case TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
                    iError = Init_SolidoSimpleAseguraLlegadaConAngulo(pMsb);
                    break;
                case TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
                    iError = Init_SolidoComplejoZodiac(pMsb);
                    break;
                case TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
                    iError = Init_SolidoComplejoPreconfigurado(pMsb);
                    break;
                case TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
                    iError = Init_SolidoComplejoPreconfiguradoHabitaculo(pMsb);
                    break;
                case TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
                    iError = Init_SolidoComplejoAscensor(pMsb);
                    break;
                // Types with no specific parameters, such as SOLIDO_SIMPLE, GANCHO or VENTANA,
                // need nothing more and succeed.
                default:
                    iError = 0;
                    break;
                }
            }
		}
		
		// Overrides the flag Init(string) set, so a known type whose extra keys are missing still
		// ends with m_bOk false.
		m_bOk = (iError == 0);
		return iError;
	}

	public int Init(string pszTipo)
	{
		// End and then BorraVars clear the earlier configuration before the new type is set.
		End();
		BorraVars();
		
		int iError = 1;
        // A null or empty tag fails with 1, and m_enmType stays TYPE_VOID.
        if (!string.IsNullOrEmpty( pszTipo ))
		{
            iError = 0;
			
			// Each accepted tag maps to one enum value; tags such as ZODIAC, ASCENSOR and
			// ESCONDITE drop the SOLIDO_COMPLEJO prefix of their enum names.
			if (Base.EqualString(pszTipo, "SOLIDO_SIMPLE"))
			{
				m_enmType = TType.TYPE_SOLIDO_SIMPLE;
			}
			else if (Base.EqualString(pszTipo, "SOLIDO_SIMPLE_CON_ALTURA"))
			{
				m_enmType = TType.TYPE_SOLIDO_SIMPLE_CON_ALTURA;
			}
			else if (Base.EqualString(pszTipo, "SOLIDO_SIMPLE_FLOTANTE_AGUA"))
			{
				m_enmType = TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA;
			}
			else if (Base.EqualString(pszTipo, "SOLIDO_SIMPLE_ASEGURA_LLEGADA"))
			{
                m_enmType = TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA;
			}
			else if (Base.EqualString(pszTipo, "SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO"))
			{
                m_enmType = TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO;
			}
			else if (Base.EqualString(pszTipo, "ZODIAC"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_ZODIAC;
			}
			else if (Base.EqualString(pszTipo, "PRECONFIGURADO"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO;
			}
            else if (Base.EqualString(pszTipo, "PRECONFIGURADO_HABITACULO"))
            {
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO;
            }
			else if (Base.EqualString(pszTipo, "ASCENSOR"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR;
			}
			else if (Base.EqualString(pszTipo, "ESCONDITE"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_ESCONDITE;
			}
			else if (Base.EqualString(pszTipo, "APROXIMACION"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION;
			}
			else if (Base.EqualString(pszTipo, "APROXIMACION_A_PELO"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO;
			}
			else if (Base.EqualString(pszTipo, "ESCALA_DESENROLLABLE"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE;
			}
            else if (Base.EqualString(pszTipo, "GANCHO"))
            {
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_GANCHO;
            }
            else if (Base.EqualString(pszTipo, "VENTANA"))
            {
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_VENTANA;
            }
			else if (Base.EqualString(pszTipo, "ESCALA_AUTOMATICA"))
			{
                m_enmType = TType.TYPE_SOLIDO_COMPLEJO_ESCALA_AUTOMATICA;
            }
            else
			{
				// Any unlisted tag fails, and m_enmType stays at TYPE_VOID from BorraVars.
				iError = 1;
			}
		}

		m_bOk = (iError == 0);
		return iError;
	}
	
	/// <summary>
	/// Inicializa el punto como solido simple que asegura la llegada al punto.
	/// </summary>
	public int Init_SolidoSimpleAseguraLlegada( )
	{
		// Sets the type directly without the string lookup; this type takes no extra data, so the
		// call returns 0.
		End();
		BorraVars();
		
		m_enmType = TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA;

		m_bOk = true;
		
		if(!m_bOk)
			return (1);
		
		return (0);
	}
	
	public void End()
	{
		// Only releases when the last init succeeded; after a failed init the list stays until the
		// next BorraVars.
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	
	/// Inquired Gets
	
	public bool IsOk()
	{
		return m_bOk;
	}

    public TType GetPuntoType() 
	{
		return m_enmType;
	}

   
	public TAngulo GetAnguloEncaramiento()
	{ 
		return m_AnguloEncaramiento; 
	}

    public float GetOffsetZ()
	{
		return m_fOffsetZ;
	}
	
	public float GetDistAcercamientoAdaptativo()
	{
		return m_fDistanciaAcercamientoAdaptativo;
	}
	
	public float GetDist2AcercamientoAdaptativo()
	{
		return m_fDistancia2AcercamientoAdaptativo;
	}


    
	
	/// Gets for Lists

	public uint GetNumPuntosManejo() 
	{ 
		return m_nNumeroDePuntosManejo; 
	}

	/// <summary>
	/// There is no range check: i must be below GetNumPuntosManejo, and the list is null for types
	/// that do not read PUNTOS.
	/// </summary>
	public TPuntoManejoStruct GetPuntoManejo(uint i)
	{ 
		return (m_paListaDePuntosManejo[i]); 
	}

	/// <summary>
	/// Returns the same count as GetNumPuntosManejo.
	/// </summary>
	public uint GetNumPuntos() 
	{ 
		return (m_nNumeroDePuntosManejo); 
	} 
	
	/// <summary>
	/// The same index rule as GetPuntoManejo applies; only the entry's position is returned.
	/// </summary>
	public TVector3 GetPunto(uint i) 
	{ 
		return (m_paListaDePuntosManejo[i].vec3Pos); 
	} 
	
	/// <summary>
	/// Holds data only for ASCENSOR, whose init reads POS_ARRIBA and POS_ABAJO.
	/// </summary>
	public TVector3 GetPuntoAlto() 
	{ 
		return (m_vec3PosArriba); 
	} 
	
	public TVector3 GetPuntoBajo() 
	{ 
		return (m_vec3PosAbajo); 
	} 
	

	/// Gets and sets

	public int Serialise(ISavRW _pRW)
	{
		int iresult = 0;
		
		// Clearing before reading means fields that were not stored, because the flag was false,
		// come back at their defaults.
		if (_pRW.IsReading())
			BorraVars();
		
		// The flag is stored first and gates the rest, so a not-ok point stores only this one
		// value.
		m_bOk = _pRW.savType(m_bOk);
		
		if(m_bOk)
		{
			// The enum is stored as a byte; its 17 values, 0 to 16, fit.
			m_enmType = (TType)_pRW.savType((byte)m_enmType);
			// The count is stored apart from the array, so reading restores both; writing and
			// reading must keep this exact field order.
			m_nNumeroDePuntosManejo = _pRW.savType(m_nNumeroDePuntosManejo);
            m_paListaDePuntosManejo =
                _pRW.savSerialiseArray<TPuntoManejoStruct>(m_paListaDePuntosManejo);
            m_AnguloEncaramiento = _pRW.savType(m_AnguloEncaramiento);
			m_fOffsetZ = _pRW.savType(m_fOffsetZ);
			m_fDistanciaAcercamientoAdaptativo = _pRW.savType(m_fDistanciaAcercamientoAdaptativo);
			m_fDistancia2AcercamientoAdaptativo = _pRW.savType(m_fDistancia2AcercamientoAdaptativo);
            m_vec3PosAbajo = _pRW.savType(m_vec3PosAbajo);
            m_vec3PosArriba = _pRW.savType(m_vec3PosArriba);
		}

		// Always 0; no error from the stream calls is passed back here.
		return iresult;
	}
	

	/////////////////////////////////


    void BorraVars()
	{
		// Resets everything except m_bOk and the two lift positions.
		m_enmType = TType.TYPE_VOID;
		m_nNumeroDePuntosManejo = 0;
        m_paListaDePuntosManejo = null;
        m_AnguloEncaramiento = TAngulo.c_ZeroAng;
        m_fOffsetZ = 0.0f;
		m_fDistanciaAcercamientoAdaptativo = 0.0f;
		m_fDistancia2AcercamientoAdaptativo = 0.0f;
	}

    void LiberaVars()
	{
        // Only drops the list reference; BorraVars resets the count.
        m_paListaDePuntosManejo = null;
	}

	//Parámetros para SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO
	int Init_SolidoSimpleAseguraLlegadaConAngulo(CMsb pMsb)
    {
        int iError = 1;
        // Fails with 1 unless an ANGULO key exists; the angle then stays at c_ZeroAng from
        // BorraVars.
        var pMsbAngulo = pMsb != null ? pMsb.FindKey( "ANGULO" ) : null;
        if ( pMsbAngulo != null )
        {
            pMsbAngulo.GetAngulo( ref m_AnguloEncaramiento );
            iError = 0;
        }
        return iError;
	}
	
	
	// Parámetros del SOLIDO_SIMPLE_CON_ALTURA
	int Init_SolidoSimpleColAltura( CMsb pMsb )
	{
        int iError = 1;
        // ALTURA_Z is required; its float becomes the value GetOffsetZ returns.
        var pMsbAlturaZ = pMsb != null ? pMsb.FindKey( "ALTURA_Z" ) : null;
        if ( pMsbAlturaZ != null )
        {
            m_fOffsetZ = pMsbAlturaZ.GetFloat();
            iError = 0;
        }
        return iError;
	}
	
	
	// Parámetros del SOLIDO_COMPLEJO_PRECONFIGURADO
	int Init_SolidoComplejoPreconfigurado( CMsb pMsb ) 
	{
        CMsb pMsbPuntos = null;
        CMsb pMsbPunto = null;
        uint uNumPuntos;

        int iError = 1;
		if (pMsb != null)
		{
			pMsbPuntos = pMsb.FindKey("PUNTOS");
			// The number of indexed children under PUNTOS sets the list size, and zero points is
			// an error.
			uNumPuntos = (uint)pMsbPuntos.GetNumIndexed();
			if (uNumPuntos > 0)
			{
                m_paListaDePuntosManejo = Arrays.NewArray<TPuntoManejoStruct>(uNumPuntos);
                if (m_paListaDePuntosManejo != null)
				{
					m_nNumeroDePuntosManejo = uNumPuntos;
                    for (uint i = 0; i < uNumPuntos; i++)
					{
						pMsbPunto = pMsbPuntos.GetByIndex((int)i);
						// A missing entry is skipped and keeps its default position.
						if (pMsbPunto != null)
						{
							// POS falls back to TVector3.Zero when the entry has no such key.
							pMsbPunto.FindKeyedVector3("POS", ref m_paListaDePuntosManejo[(int)i].vec3Pos, TVector3.Zero);
						}
					}

                    iError = 0;
				}
			}
		}
        return iError;
	}

    /// <summary>
    /// Este es como un solido complejo preconfigurado, pero que lleva asociado un asiento a cada punto.
    /// De esta manera podrá usarse para habitaculos donde las animaciones estén pensadas en función 
    /// del asiento asociado a cada punto de manejo.
    /// </summary>
    int Init_SolidoComplejoPreconfiguradoHabitaculo(CMsb pMsb)
    {
        CMsb pMsbPuntos = null;
        CMsb pMsbPunto = null;
        uint uNumPuntos;

        int iError = 1;
        if (pMsb != null)
        {
            pMsbPuntos = pMsb.FindKey("PUNTOS");
            uNumPuntos = (uint)pMsbPuntos.GetNumIndexed();
            if (uNumPuntos > 0)
            {
                m_paListaDePuntosManejo = Arrays.NewArray<TPuntoManejoStruct>(uNumPuntos);
                if (m_paListaDePuntosManejo != null)
                {
                    m_nNumeroDePuntosManejo = uNumPuntos;
                    for (uint i = 0; i < uNumPuntos; i++)
                    {
                        pMsbPunto = pMsbPuntos.GetByIndex((int)i);
                        pMsbPunto.FindKeyedVector3("POS", ref m_paListaDePuntosManejo[(int)i].vec3Pos, TVector3.Zero);
                        // ASIENTO defaults to 0 when absent; the int is cast to uint, so -1
                        // becomes 4294967295.
                        m_paListaDePuntosManejo[(int)i].uAsientoAsociado = (uint)pMsbPunto.FindKeyedInt("ASIENTO", 0);
                    }

                    iError = 0;
                }
            }
        }
        return iError;
    }

    int Init_SolidoComplejoZodiac(CMsb pMsb)
    {
        CMsb pMsbPuntos = null;
        CMsb pMsbPunto = null;
        uint uNumPuntos;

        int iError = 1;
        if (pMsb != null)
        {
            pMsbPuntos = pMsb.FindKey("PUNTOS");
            uNumPuntos = (uint)pMsbPuntos.GetNumIndexed();
            if (uNumPuntos > 0)
            {
                m_paListaDePuntosManejo = Arrays.NewArray<TPuntoManejoStruct>(uNumPuntos);
                if (m_paListaDePuntosManejo != null)
                {
                    m_nNumeroDePuntosManejo = uNumPuntos;
                    for (uint i = 0; i < uNumPuntos; i++)
                    {
                        pMsbPunto = pMsbPuntos.GetByIndex((int)i);

                        // Reads the same POS and ASIENTO keys as the cabin type, so both types
                        // share one point layout.
                        pMsbPunto.FindKeyedVector3("POS", ref m_paListaDePuntosManejo[(int)i].vec3Pos, TVector3.Zero);
                        m_paListaDePuntosManejo[(int)i].uAsientoAsociado = (uint)pMsbPunto.FindKeyedInt("ASIENTO", 0);
                    }

                    iError = 0;
                }
            }
        }
        return iError;
    }

    // Parámetros del ascensor
    int Init_SolidoComplejoAscensor(CMsb pMsb)
    {
        int iError = 1;
        // Both keys are checked before either is read, so a config with only one of them leaves
        // both positions unchanged and returns 1.
        if ( pMsb != null 
            && pMsb.FindKey( "POS_ABAJO" ) != null 
            && pMsb.FindKey( "POS_ARRIBA" ) != null )
        {
            pMsb.FindKeyedVector3( "POS_ABAJO", ref m_vec3PosAbajo, TVector3.Zero );
            pMsb.FindKeyedVector3( "POS_ARRIBA", ref m_vec3PosArriba, TVector3.Zero );
            iError = 0;
        }
        return iError;
    }

    // Parámetros del escondite
    int Init_SolidoComplejoEscondite(CMsb pMsb)
    {
        int iError = 1;

        if ( pMsb != null )
        {
            // A missing DISTANCIA_RECALCULO gives 0, which still succeeds.
            m_fDistanciaAcercamientoAdaptativo = pMsb.FindKeyedFloat( "DISTANCIA_RECALCULO", 0.0f );
            // The square is stored as well, for example 2.5 gives 6.25, so a squared distance can
            // be compared without a square root.
            m_fDistancia2AcercamientoAdaptativo = m_fDistanciaAcercamientoAdaptativo * m_fDistanciaAcercamientoAdaptativo;
            iError = 0;
        }

        return iError;
    }
}
