using Unity.Mathematics;
using UnityEngine;


/// <summary>
/// Walks a 2D line from sector to sector across the map. Lambda is the fraction of the
/// origin-to-destination vector: 0 is the origin and 1 is the destination. The trace stops at a
/// wall with no sector on the other side, or when the destination is reached.
/// </summary>
public class CTraceline
{
	private bool		m_bOk;				//El objeto se ha creado bien

	private float		m_fLambdaPared;		//Indica hasta que distancia podemos avanzar desde el origen
    private float		m_fLambdaAnterior;	//Indica la anterior lambda pared, _para cuando terminamos en los bajados, apurar y calcular mejor la ultima lambda pared
    private TSector		m_pSectorActual;	//Indica el sector al que pertenece la intersección con la pared

	private TSector		m_pSectorAnterior;	//Indica el sector por el que estaba antes de chocar con la pared
    private TPared		m_pPared;			//Indica la pared con la q ha chocado

	private TVector2	m_VecDireccion;		//Vector direccion normalizado (en 2D)
	private float		m_DirecZ;			//Guarda la dirección en Z
	private TVector3	m_PosOrigen;		//Posición desde la q nacio el trace (x,y,z)...  no actualizado con los movimientos de la linea, asi q solo es para q utilicemos la z, jaja

    private TVector3	m_UltimaPosBajada;	//Indica la ultima posicion en z del sector bajado, _para poder reparar errores en el cambio de sector que bajamos
    private TSector		m_pUltSecBajada;	//Puntero al ultimo sector bajado
    private bool		m_bChoca;			//Indica q el traceline ha chocado contra una pared o por algún error no ha podido terminar, de modo que resultó sin efecto el Init
    private CMapa		m_pMapa;			//Guarda el puntero del mapa


	public CTraceline()
	{
		Debug.Assert( math.abs( TPared.c_fPrecision - 0.0000002f ) < 0.000001f );

		m_bOk=false;
	}

	/// <summary>
	/// Returns 0 on success and 1 if pSecOrigen is null. The direction is not normalised; it is the
	/// full destination-minus-origin vector, so lambda 1 lands exactly on the destination.
	/// </summary>
	public int Init( TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen )
	{
		End();

        m_pUltSecBajada=null;
        m_UltimaPosBajada=TVector3.Zero;
        m_fLambdaAnterior = 0.0f;

		if( pSecOrigen!=null)
		{
			m_bChoca=false;

			m_VecDireccion.x = PosDestino.x - PosOrigen.x;
			m_VecDireccion.y = PosDestino.y - PosOrigen.y;
			m_DirecZ = PosDestino.z - PosOrigen.z;

			m_pSectorActual=pSecOrigen;

			m_pSectorAnterior=null;
			m_pPared=null;

			m_PosOrigen=PosOrigen;

			// With zero XY movement, lambda starts at 1. The stepping loops then end at once, and
			// the map is not refreshed.
			if( m_VecDireccion.x != 0 || m_VecDireccion.y != 0)
			{
				m_pMapa = pSecOrigen.GetMapa();

				m_pSectorAnterior=m_pSectorActual;

                m_fLambdaPared = 0.0f;
			}
			else
				m_fLambdaPared = 1.0f;

			m_bOk=true;
		}

		if( !m_bOk )
			return 1;

		return 0;
	}

	/// <summary>
	/// The 2D overload also requires the origin to lie inside pSecOrigen; otherwise it fails with
	/// 1. It leaves the Z direction and the origin's z unset.
	/// </summary>
	public int Init( TVector2 PosOrigen, TVector2 PosDestino, TSector pSecOrigen )
	{          
		End();
        m_fLambdaAnterior = 0.0f;

        m_pUltSecBajada = null;
        m_UltimaPosBajada = TVector3.Zero;

		if( pSecOrigen!=null && pSecOrigen.PuntoEnSector( PosOrigen ))//Me aseguro q las posiciones están en el sector
		{
			m_bChoca=false;

			m_VecDireccion.x = PosDestino.x - PosOrigen.x;
			m_VecDireccion.y = PosDestino.y - PosOrigen.y;

			m_pSectorActual=pSecOrigen;

			m_PosOrigen.x=PosOrigen.x;
			m_PosOrigen.y=PosOrigen.y;

			if( m_VecDireccion.x != 0 || m_VecDireccion.y != 0)
			{
				m_pMapa = pSecOrigen.GetMapa();

				m_pSectorAnterior=m_pSectorActual;

                m_fLambdaPared = 0.0f;
			}
			else
				m_fLambdaPared = 1.0f;
			m_bOk=true;
		}

		if( !m_bOk )
			return 1;

		return 0;
	}

	public void End()
	{
		if( IsOk() )
		{
            m_bOk=false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// One step of the trace: moves into the next sector through the exit wall. Returns false once
	/// the destination lies inside the current sector, or when it hits a wall with no neighbour,
	/// which also marks a collision.
	/// </summary>
	public bool NoChoqueYDestinoNoAlcanzado()
	{
		bool Devolver = m_fLambdaPared<1 && !m_bChoca;		//Condición de: el destino no se alcanza antes de la lambda pared

        if( Devolver )
        {
            m_fLambdaAnterior = m_fLambdaPared;
            // The exit lambda is always measured from the fixed origin, not from the previous
            // crossing, so the lambdas grow along the line.
            m_fLambdaPared =m_pMapa.GetLambdaSalidaSector( m_pSectorActual, m_PosOrigen, new TVector2( m_VecDireccion.x, m_VecDireccion.y ), ref m_pPared );
            // A lambda above 1 means the destination is inside the current sector. In that case
            // the current sector is kept and no collision is recorded.
            if( m_fLambdaPared<=1.0f )
            {
                m_pSectorAnterior=m_pSectorActual;

                if( m_pPared==null || m_pPared.GetOtroSector()==null)//Si no hay pared o esta no tiene un sector adyacente paramos de trazar y chocamos
                {
                    Devolver=false;
                    m_bChoca = true;
                }
                else
                {
                    m_pSectorActual=m_pPared.GetOtroSector();
                }
            }
            else
                Devolver = false;
        }
		return Devolver;
	}

	/// <summary>
	/// Same step as above, but a blocked wall inside an overlapping sector lets the line drop to
	/// the sector below instead of colliding.
	/// </summary>
	public bool NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()
	{
        bool Devolver = false;
        Devolver = ( m_fLambdaPared<1 && !m_bChoca );		//Condición de: el destino no se alcanza antes de la lambda pared
        if( Devolver )
        {
            m_fLambdaAnterior = m_fLambdaPared;
            m_fLambdaPared =m_pMapa.GetLambdaSalidaSector( m_pSectorActual, m_PosOrigen, new TVector2( m_VecDireccion.x, m_VecDireccion.y ), ref m_pPared );
            if( m_fLambdaPared<=1.0f )
            {
                if( m_pPared != null &&	m_pPared.GetOtroSector() != null )
                {                        
                    m_pSectorAnterior = m_pSectorActual;
                    m_pSectorActual = m_pPared.GetOtroSector();
                }
                else if( m_pSectorActual.EsSuperpuesto() )
                {
                    TVector3	DestinoTmp=new TVector3();
                    DestinoTmp.x = m_PosOrigen.x + m_fLambdaPared * m_VecDireccion.x;
                    DestinoTmp.y = m_PosOrigen.y + m_fLambdaPared * m_VecDireccion.y;

                    // The probe sits one unit under the floor height at the crossing, so that
                    // FindSector3D picks the lower sector rather than the current one.
                    DestinoTmp.z = m_pSectorActual.GetAltura( DestinoTmp )-1.0f;// Le restamos un para q se meta en el inferior

                    TSector pSectorNuevo = m_pMapa.FindSector3D( DestinoTmp );
                    if( pSectorNuevo != null )
                    {
                        m_pSectorAnterior = m_pSectorActual;
                        m_pSectorActual = pSectorNuevo;
                        // Guardamos en qué sector estamos bajando, y en qué posición estaba el personaje
                        // _para poder reparar la z del personaje en caso de chocar contra una pared en el cambio de sector
                        m_pUltSecBajada = pSectorNuevo;
                        m_UltimaPosBajada.x = DestinoTmp.x;
                        m_UltimaPosBajada.y = DestinoTmp.y;
                        // The drop point is stored at floor height of the new sector. This lets
                        // callers repair the unit's z if a later wall stops the trace.
                        m_UltimaPosBajada.z = m_pSectorActual.GetAltura( DestinoTmp );
                    }
                    else
                    {
                        Devolver = false;
                        m_bChoca = true;
                    }
                }
                else
                {
                    Devolver = false;
                    m_bChoca = true;
                }
            }
            else
                Devolver = false;
        }
        return Devolver;
	}

	public void ChocaSi( bool bChoca )
	{
		m_bChoca = bChoca;
	}

	public bool GetResult()
	{
	    return !m_bChoca;
	}

	public TSector GetSectorActual()
	{
	    return m_pSectorActual;
	}            

	public TSector GetSectorAnterior()
	{
	    return m_pSectorAnterior;
    }

    public TPared GetPared()
    {
        return m_pPared;
    }

	public float GetLambdaPared()
	{
	    return m_fLambdaPared;
	}

	public TVector3 GetOrigen( )
	{
	    return m_PosOrigen;
	}

	public TVector2 GetDireccion()
	{
	    return m_VecDireccion;
	}

	public TSector GetUltimoSectorBajada()
	{
	    return m_pUltSecBajada;
	}

	public TVector3 GetUltimaPosBajada()
	{
		return m_UltimaPosBajada;
	}

    public void CalcDireccion3D( ref TVector3 pDirec )
	{
		pDirec.x = m_VecDireccion.x;
		pDirec.y = m_VecDireccion.y;
		pDirec.z = m_DirecZ;
	}

	public void CalcInterseccion2D( ref TVector2 pInters )
	{
		pInters.x = m_PosOrigen.x + m_fLambdaPared * m_VecDireccion.x;
		pInters.y = m_PosOrigen.y + m_fLambdaPared * m_VecDireccion.y;
	}

 	public void CalcInterseccionExacta3D( ref TVector3 pInters )
	{
		pInters.x = m_PosOrigen.x + m_fLambdaPared * m_VecDireccion.x;
		pInters.y = m_PosOrigen.y + m_fLambdaPared * m_VecDireccion.y;
		pInters.z = m_PosOrigen.z + m_fLambdaPared * m_DirecZ;
	}

    public void CalcInterseccion2DSalidaSectorActual( ref TVector2 pInters )
    {
        TPared	p_ParedTmp=null;
        // The exit lambda is recomputed from the current sector without changing the trace state
        // or the stored wall.
        float	LambdaTmp=m_pSectorActual.GetMapa().GetLambdaSalidaSector( m_pSectorActual, m_PosOrigen, m_VecDireccion, ref p_ParedTmp );
        pInters.x = m_PosOrigen.x + LambdaTmp * m_VecDireccion.x;
        pInters.y = m_PosOrigen.y + LambdaTmp * m_VecDireccion.y;
    }

    /// <summary>
    /// If the desired destination is already in the current sector it is used as is. Otherwise the
    /// crossing point is pulled toward the sector centroid so it lies inside the sector.
    /// </summary>
    public void CalcInterseccion2DPasadaPared( ref TVector3 pInters, TVector3 DestinoDeseado )
    {
        if( m_pSectorActual.PuntoEnSector( DestinoDeseado ) )
        {
            pInters = DestinoDeseado;
            return;
        }

        pInters.x = m_PosOrigen.x + m_VecDireccion.x * m_fLambdaPared;
        pInters.y = m_PosOrigen.y + m_VecDireccion.y * m_fLambdaPared;
        m_pSectorActual.TiraHaciaCentroide( ref pInters );
    }

	public void CalcInterseccion3D( ref TVector3 pInters )
	{
		float	NormaDirecXY	= math.sqrt( m_VecDireccion.x * m_VecDireccion.x + m_VecDireccion.y * m_VecDireccion.y);
		// Steps a fixed 0.20 world units past the wall in XY, whatever the length of the line. For
		// example, a direction of length 10 adds 0.02 to lambda.
		float	LambdaAux		= m_fLambdaPared + (0.20f / NormaDirecXY);

		pInters.x = m_PosOrigen.x + m_VecDireccion.x * LambdaAux;
		pInters.y = m_PosOrigen.y + m_VecDireccion.y * LambdaAux;
		pInters.z = m_PosOrigen.z + m_DirecZ * LambdaAux;

		// If the nudge overshoots the sector, the midpoint between the wall lambda and the
		// sector's exit lambda is used instead.
		if( !m_pSectorActual.PuntoEnSector( pInters ))
	    {
	        TPared		p_ParedTmp=null;
	        float	LambdaTmp=m_pSectorActual.GetMapa().GetLambdaSalidaSector( m_pSectorActual,m_PosOrigen,m_VecDireccion,ref p_ParedTmp );

			pInters.x = m_PosOrigen.x + m_VecDireccion.x * ((m_fLambdaPared + LambdaTmp) * 0.5f);
			pInters.y = m_PosOrigen.y + m_VecDireccion.y * ((m_fLambdaPared + LambdaTmp) * 0.5f);
			pInters.z = m_PosOrigen.z + m_DirecZ * ((m_fLambdaPared + LambdaTmp) * 0.5f);
		}
	}

 	/// <summary>
 	/// Point just before the wall, stepped back 0.20 world units in XY. It uses the previous sector
 	/// when the wall leads somewhere, and the current one when it does not.
 	/// </summary>
 	public void CalcInterseccion3DAnterior( ref TVector3 pInters )
	{
		TSector	pSectorAnt = m_pPared!=null && m_pPared.GetOtroSector()!=null ? m_pSectorAnterior : m_pSectorActual;

		// A wall at the origin (lambda under 0.001) returns the origin, so the step-back never
		// goes behind the start.
		if( m_fLambdaPared < 0.001f )
		{
			pInters = m_PosOrigen;
			return;
		}

		float	NormaDirecXY	= math.sqrt( m_VecDireccion.x * m_VecDireccion.x + m_VecDireccion.y * m_VecDireccion.y);
		float	LambdaAux		= m_fLambdaPared - (0.20f / NormaDirecXY);

		pInters.x = m_PosOrigen.x + m_VecDireccion.x * LambdaAux;
		pInters.y = m_PosOrigen.y + m_VecDireccion.y * LambdaAux;
		pInters.z = m_PosOrigen.z + m_DirecZ * LambdaAux;

		if( !pSectorAnt.PuntoEnSector( pInters ))
	    {
	        TPared		p_ParedTmp=null;
	        // On overshoot, the midpoint with the sector's entry lambda keeps the point on the
	        // near side.
	        float	LambdaTmp=pSectorAnt.GetMapa().GetLambdaEntradaSector( pSectorAnt,m_PosOrigen,m_VecDireccion,ref p_ParedTmp );

			pInters.x = m_PosOrigen.x + m_VecDireccion.x * ((m_fLambdaPared + LambdaTmp) * 0.5f);
			pInters.y = m_PosOrigen.y + m_VecDireccion.y * ((m_fLambdaPared + LambdaTmp) * 0.5f);
			pInters.z = m_PosOrigen.z + m_DirecZ * ((m_fLambdaPared + LambdaTmp) * 0.5f);
		}
	}

	/// <summary>
	/// Wall crossing snapped into the previous sector, with z placed on that sector's floor.
	/// </summary>
	public void CalcInterseccionAnterior( ref TVector3 pInters )
	{
		if( m_fLambdaPared < 0.001f )
		{
			pInters = m_PosOrigen;
			return;
		}

		pInters.x = m_PosOrigen.x + m_VecDireccion.x * m_fLambdaPared;
		pInters.y = m_PosOrigen.y + m_VecDireccion.y * m_fLambdaPared;
        m_pSectorAnterior.TiraHaciaCentroide( ref pInters );
	    pInters.z = m_pSectorAnterior.GetAltura( pInters );
	}
}
