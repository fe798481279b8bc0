using System;

using TPoderInt32 = System.Int32;

//=========================================================================

/// <summary>
/// Clase que almacena un sector angular de un vector de direcciones dado
/// </summary>
public class CSectorAngular
{
    /// <summary>
    /// Tipos de relaciones entre dos sectores
    /// </summary>
    public enum TRelacion
    {
        REL_ERROR               = 0,
        REL_IZQUIERDA           = 1,
        REL_DERECHA             = 2,
        REL_CONTENIDO           = 3,
        REL_CONTENEDOR          = 4,
        REL_INTERSECCION_IZ     = 5,
        REL_INTERSECCION_DER    = 6
    }

    private bool m_bOk;
    private TVector2 m_vec2Centro;
    private TVector2 m_vec2Der;
    private TVector2 m_vec2Iz;
    private TAngulo m_aAnguloDer;
    private TAngulo m_aAnguloIz;

    /// <summary>
    /// Copia los valores de otro sector 
    /// </summary>
    /// <param name="aSrc">Sector a copiar</param>
    public void CopyFrom(CSectorAngular aSrc)
    {
        m_bOk = aSrc.m_bOk;
        m_vec2Centro = aSrc.m_vec2Centro;
        m_vec2Der = aSrc.m_vec2Der;
        m_vec2Iz = aSrc.m_vec2Iz;
        m_aAnguloDer = aSrc.m_aAnguloDer;
        m_aAnguloIz = aSrc.m_aAnguloIz;
    }

	/// <summary>
	/// Constructora.
	/// </summary>
	public CSectorAngular()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Crea un sector angular a partir de los puntos de origen, direccion izquierda y derecha
    /// NOTA: Los puntos izquierda y derecha han de estar ordenados en el sentido de las agujas del reloj
    /// </summary>
    /// <param name="pOrigen">Punto de origen</param>
    /// <param name="pPuntoIz">Punto de direccion izquierda</param>
    /// <param name="pPuntoDer">Punto de direccion derecha</param>
    /// <param name="bUsaAngulos">Indica si se calculan además los angulos de los vectores</param>
    /// <returns>true si lo crea correctamente </returns>
    public bool SetPuntos(TVector2 pOrigen,TVector2 pPuntoIz,TVector2 pPuntoDer,bool bUsaAngulos = false)
    {
        End();
        BorraVars();

        bool bOk = false;

        m_vec2Centro = pOrigen;
        // Both edges become offsets from the origin, so every later test works on directions
        // relative to the center rather than on absolute points.
        GlobalMembers.SubVector(ref m_vec2Der, pPuntoDer, pOrigen);
        GlobalMembers.SubVector(ref m_vec2Iz, pPuntoIz, pOrigen);

        // The angles stay at zero unless requested; GetAngIz and GetAngDer are only meaningful
        // when bUsaAngulos was true.
        if (bUsaAngulos)
        {
            m_aAnguloDer.SetFromVector(m_vec2Der.x, m_vec2Der.y);
            m_aAnguloIz.SetFromVector(m_vec2Iz.x, m_vec2Iz.y);
        }

        // Valid only when the 2D cross product der × iz is non-negative, i.e. iz is at or
        // counterclockwise of der. Example: der (1,0), iz (0,1) gives 1*1 - 0*0 = 1, so the sector
        // is accepted; swapping them gives -1 and the sector is marked not ok.
        bOk = ((m_vec2Der.x * m_vec2Iz.y - m_vec2Der.y * m_vec2Iz.x) >= 0);
        
		m_bOk = bOk;
        return bOk;
    }

    /// <summary>
    /// Crea un sector angular a partir de los vectores de origen,size,pDir y size de direccion izquierda y derecha
    /// NOTA: Los punteros izquierda y derecha han de estar ordenados en el sentido de las agujas del reloj
    /// </summary>
    /// <param name="pOrigen">Punto de origen</param>
    /// <param name="pVecIz">Vector de direccion izquierda</param>
    /// <param name="pVecDer">Vector de direccion derecha</param>
    /// <param name="bUsaAngulos">Indica si se calculan además los angulos de los vectores</param>
    /// <returns>true si lo crea correctamente </returns>
    public bool SetVectores(TVector2 pOrigen,TVector2 pVecIz,TVector2 pVecDer,bool bUsaAngulos = false)
    {
        End();
        BorraVars();

        bool bOk=false;

        m_vec2Centro = pOrigen;
        m_vec2Iz = pVecIz;
        m_vec2Der = pVecDer;

        if (bUsaAngulos)
        {
            m_aAnguloDer.SetFromVector(m_vec2Der.x, m_vec2Der.y);
            m_aAnguloIz.SetFromVector(m_vec2Iz.x, m_vec2Iz.y);
        }

        // Same orientation rule as SetPuntos; the vectors are stored even when the check fails,
        // but IsOk reports false.
        bOk = ((m_vec2Der.x * m_vec2Iz.y - m_vec2Der.y * m_vec2Iz.x) >= 0);
        
		m_bOk = bOk;
        return bOk;
    }


    /// <summary>
    /// Crea un sector angular a partir de los vectores de origen y angulos de direccion izquierda y derecha
    /// NOTA: Los punteros izquierda y derecha han de estar ordenados en el sentido de las agujas del reloj
    /// </summary>
    /// <param name="pOrigen">Punto de origen</param>
    /// <param name="aIz">Angulo de direccion izquierda</param>
    /// <param name="aDer">Angulo de direccion derecha</param>
    /// <param name="bUsaAngulos">Indica si se han construido usando los angulos</param>
    /// <returns>true si lo crea correctamente </returns>
    public bool SetAngulos(TVector2 pOrigen,TAngulo aIz,TAngulo aDer,bool bUsaAngulos = false)
    {
        End();
        BorraVars();

        bool bOk = false;

        m_vec2Centro = pOrigen;
        // Edges built from cos and sin are unit length, which GetRelacionVector assumes when
        // comparing cross products with zero.
        m_vec2Der.x = aDer.Cos();
        m_vec2Der.y = aDer.Sin();
        m_vec2Iz.x = aIz.Cos();
        m_vec2Iz.y = aIz.Sin();

        if (bUsaAngulos)
        {
            m_aAnguloDer = aDer;
            m_aAnguloIz = aIz;
        }

        bOk = ((m_vec2Der.x * m_vec2Iz.y - m_vec2Der.y * m_vec2Iz.x) >= 0.0f);
        
		m_bOk = bOk;
        return bOk;
    }

    /// <summary>
    /// Crea un sector angular a partir de los vectores de origen y angulos de direccion izquierda y derecha
    /// NOTA: Los punteros izquierda y derecha han de estar ordenados en el sentido de las agujas del reloj
    /// </summary>
    /// <param name="pOrigen">Punto de origen</param>
    /// <param name="aIz">Angulo de direccion izquierda</param>
    /// <param name="aDer">Angulo de direccion derecha</param>
    /// <param name="bUsaAngulos">Indica si se han construido usando los angulos</param>
    /// <returns>true si lo crea correctamente </returns>

    public bool SetAngulos(TVector3 pOrigen,TAngulo aIz,TAngulo aDer,bool bUsaAngulos= false)
    {
        // The z component is dropped; the sector lives in the x-y plane only.
        TVector2 pPOrigen = new TVector2(pOrigen.x, pOrigen.y);
        return SetAngulos(pPOrigen, aIz, aDer, bUsaAngulos);
    }

    /// <summary>
    /// Elimina el sector calculado
    /// </summary>
    public void End()
    {
        // Only clears state that was valid; a sector that failed construction is left as it is.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// IS OK
    /// </summary>
    public bool IsOk()
    {
        return (m_bOk);
    }

    /// <summary>
    /// Comprueba si las coordenadas del vector son las mismas que las del otro
    /// </summary>
    /// <returns>true si son iguales</returns>
    public bool EsMismoCentro(CSectorAngular pSec)
    {
        return (pSec.m_vec2Centro.x == m_vec2Centro.x && pSec.m_vec2Centro.y == m_vec2Centro.y);
    }

    /// <summary>
    /// Comprueba la relacion de un CSector con respecto al receptor
    /// </summary>
    /// <param name="pSecAngular">Sector angular a comprobar</param>
    /// <param name="pDest">Para guardar el sector calculado (si es solapada) (OPCIONAL)</param>
    /// <returns>La relacion</returns>
    //----------------------------------------------------------------
    public TRelacion GetRelacionSector(CSectorAngular pSecAngular, CSectorAngular pDest = null)
    {
        TRelacion iRelacion, iIz, iDer;
        TVector2 vec2Iz = new TVector2();
        TVector2 vec2Der = new TVector2();

        // Classifies each edge of the other sector against this one; the pair of results decides
        // the overall relation.
        iIz = GetRelacionVector(pSecAngular.GetpVecIz());
        iDer = GetRelacionVector(pSecAngular.GetpVecDer());

		switch (iIz)
		{
			case TRelacion.REL_IZQUIERDA:
			{
				vec2Iz = m_vec2Iz;

				// The other left edge lies left of ours, so its right edge decides between fully
				// left, partial overlap on the left, or enclosing us.
				switch(iDer)
				{
					case TRelacion.REL_IZQUIERDA:
						{
							iRelacion = TRelacion.REL_IZQUIERDA;
						}break;


						case TRelacion.REL_CONTENIDO:
						{
							vec2Der=pSecAngular.GetpVecDer();
							iRelacion=TRelacion.REL_INTERSECCION_IZ;
						}break;

						case TRelacion.REL_DERECHA:
						{
							vec2Der=m_vec2Der;
							iRelacion=TRelacion.REL_CONTENEDOR;
						}break;
					
						default:
						{
							// Any other right edge result, such as REL_ERROR, is passed through
							// unchanged.
							iRelacion=iDer;
						}break;
				}
			}break;

			case TRelacion.REL_CONTENIDO:
			{
				vec2Iz=pSecAngular.GetpVecIz();

				// Our left side still bounds the overlap; the other right edge decides whether the
				// overlap reaches past our right edge.
				switch (iDer)
				{
					case TRelacion.REL_DERECHA:
					{
						vec2Der=m_vec2Der;
						iRelacion=TRelacion.REL_INTERSECCION_DER;
					}break;

					case TRelacion.REL_CONTENIDO:
					{
						vec2Der=pSecAngular.GetpVecDer();
						iRelacion=TRelacion.REL_CONTENIDO;
					}break;
				
					default:
					{
						iRelacion=iDer;
					}break;
				}
			}break;

			// If the other left edge is already right of us, its right edge cannot bring it back,
			// so the other sector is wholly to the right.
			case TRelacion.REL_DERECHA:
			{
				iRelacion = TRelacion.REL_DERECHA;
			}break;

			default:
			{
				iRelacion = iIz;
			}break;

		}

		// A destination sector is only filled when an overlap exists; for disjoint or error
		// results pDest is left untouched.
		if (pDest!=null && iRelacion!=TRelacion.REL_IZQUIERDA && iRelacion!=TRelacion.REL_DERECHA &&  iRelacion!=TRelacion.REL_ERROR )
		{
			// The overlap shares this sector's center and is rebuilt without angles, so its
			// GetAngIz and GetAngDer return zero.
			pDest.SetVectores(m_vec2Centro,vec2Iz,vec2Der,false);
		}

		return iRelacion;

	}

    /// <summary>
    /// Comprueba la relacion de un punto con respecto al sector
    /// </summary>
    /// <param name="pPunto">Punto a comprobar</param>
    /// <returns>La relacion</returns>
  //----------------------------------------------------------------
  public TRelacion GetRelacionPunto(TVector2 pPunto)
  {
    TVector2 pVector= new TVector2();

    // transformamos el punto en vector
    GlobalMembers.SubVector(ref pVector, pPunto, m_vec2Centro);

    // normalizamos el vector
    GlobalMembers.NormalizeVector(ref pVector);

    return GetRelacionVector(pVector);
  }

  /// <summary>
  /// Comprueba la relacion de un vector normalizado con respecto al sector
  /// </summary>
  /// <param name="pVector">Vector a comprobar</param>
  /// <returns>La relacion</returns>
  //----------------------------------------------------------------
  public TRelacion GetRelacionVector(TVector2 pVector)
  {

    float fProductoCruz;
    float fProductoCruzIz, fProductoCruzDer;

	// Sign of each cross product says on which side of an edge the vector lies; zero counts as
	// inside, so vectors on an edge are contained.
	fProductoCruzIz  = pVector.x * m_vec2Iz.y - m_vec2Iz.x  * pVector.y; 
	fProductoCruzDer = m_vec2Der.x * pVector.y - pVector.x * m_vec2Der.y; 

	if(fProductoCruzIz>= 0.0f)
	{
		fProductoCruz=fProductoCruzDer>=0.0f?(int)TRelacion.REL_CONTENIDO:(int)TRelacion.REL_DERECHA;
	}
	else
	{
		// Negative against both edges can happen for sectors wider than 180 degrees or vectors
		// pointing backwards; it is reported as REL_ERROR.
		fProductoCruz=fProductoCruzDer>=0.0f?(int)TRelacion.REL_IZQUIERDA:(int)TRelacion.REL_ERROR;
	}

    // devolvemos el resultado
    return (TRelacion)fProductoCruz;
  }

  /// <summary>
  /// Comprueba la relacion de un angulo con respecto al sector
  /// </summary>
  /// <param name="aAngulo">Angulo a comprobar</param>
  /// <returns>La relacion</returns>
  //----------------------------------------------------------------
  public TRelacion GetRelacionAngulo(TAngulo aAngulo)
  {
    TVector2 pVector;
    float X,Y;

    // obtenemos el sin,cos   
    aAngulo.SinCos(out Y, out X);

    // contruimos el vector
    pVector = new TVector2(X, Y);

    // llamamos a calcular la relacion
    return GetRelacionVector(pVector);
  }



	public TVector2 GetpCentro()
	{
		return(m_vec2Centro);
	}

	public TVector2 GetpVecIz()
	{
		return(m_vec2Iz);
	}

	public TVector2 GetpVecDer()
	{
		return(m_vec2Der);
	}
	    
    public TAngulo GetAngIz()
    {
        return(m_aAnguloIz);
    }

    public TAngulo GetAngDer()
    {
        return(m_aAnguloDer);
    }





  //-------------------------------------------------
  // Limita la direccion de avance al sector
  //-------------------------------------------------
  public void CalcDireccionAvance(TVector2 pPuntoDestino,ref TVector2 pDirAvanceCorregida)
  {
	// Turns the destination point into a direction from the center, then clamps that direction.
	Globals_SubVectorDireccion(pPuntoDestino, ref pDirAvanceCorregida);
	CalcDireccionAvance(ref pDirAvanceCorregida);
  }

  private void Globals_SubVectorDireccion(TVector2 pPuntoDestino, ref TVector2 pDirAvanceCorregida)
  {
	GlobalMembers.SubVector(ref pDirAvanceCorregida,pPuntoDestino, m_vec2Centro);
  }

  //-------------------------------------------------
  // Limita la direccion de avance al sector
  //-------------------------------------------------
  public void CalcDireccionAvance(ref TVector2 pDirAvanceCorregida)
  {
	bool bPuntosIguales=false;

	float fDistanciaBorde;
    float fDistanciaEje;

    TAngulo aDir = new TAngulo(), aBorde = new TAngulo(), aDistBordes = new TAngulo();

	// calculamos la relacion de los puntos entrantes con respecto al sector
	bPuntosIguales=((pDirAvanceCorregida.x*m_vec2Der.y-pDirAvanceCorregida.y*m_vec2Der.x)>0.0f);
	
	if(bPuntosIguales ==false)
	{
		bPuntosIguales = ((pDirAvanceCorregida.x*m_vec2Iz.y-pDirAvanceCorregida.y*m_vec2Iz.x)<0);	
	}

      if (bPuntosIguales)
      {
            // obtenemos el angulo de direccion
          aDir.SetFromVector(pDirAvanceCorregida.x, pDirAvanceCorregida.y);

          // obtenemos el angulo del borde derecho
          aBorde.SetFromVector(m_vec2Der.x, m_vec2Der.y);

          // miramos que distancia hay
          fDistanciaBorde = (float) aBorde.GetDistancia(aDir).GetGrados();

          // obtenemos el angulo del borde izquierdo
          aDistBordes.SetFromVector(m_vec2Iz.x, m_vec2Iz.y);

          // miramos que distancia hay
          fDistanciaEje = (float) aDistBordes.GetDistancia(aDir).GetGrados();

          // miramos el lado mas cercano y lo asignamos
          pDirAvanceCorregida = fDistanciaBorde < fDistanciaEje ? m_vec2Der : m_vec2Iz;
      }

  }




//para binarios
///////////////////////////////////////////////////////////////////////////////////////
public int Serialise(ISavRW _pRW)
{
  if (_pRW.IsReading())
  {
    // On load the fields are zeroed first so a sector saved as not ok does not keep stale vectors.
    BorraVars();
  }
    
  m_bOk= _pRW.savType(m_bOk);
  // Geometry is only written and read when the sector is valid; reader and writer must agree on
  // this order.
  if(m_bOk)
  {
    m_vec2Centro= _pRW.savType(m_vec2Centro);
    m_vec2Der= _pRW.savType(m_vec2Der);
    m_vec2Iz= _pRW.savType(m_vec2Iz);
    m_aAnguloDer= _pRW.savType(m_aAnguloDer);
    m_aAnguloIz= _pRW.savType(m_aAnguloIz);
  }
  return (0);
}



//=========================================================================

//---------------------------------------------
//borra las variables
private void BorraVars()
{
    m_vec2Centro = TVector2.Zero;
    m_vec2Der = TVector2.Zero;
    m_vec2Iz = TVector2.Zero;
    m_aAnguloDer = TAngulo.c_ZeroAng;
    m_aAnguloIz = TAngulo.c_ZeroAng;
}

//---------------------------------------------
// libera variables
private void LiberaVars()
{

}

}
