/// <summary>
/// Reusable ray trace request: Init sets the inputs, the trace fills the results, and Reset or
/// CopyFrom recycle it.
/// </summary>
public class TPeticionTrazaLinea
{
	public	CFlags			FlagPeticion = new CFlags();	//! Flags para controlar que calculos hay que realizar.
	public	TVector3		PosOrigen;						//! Posicion de origen del rayo.
	public	TVector3		VecDirec;						//! Direccion del rayo. (NO NORMALIZADO )

	public	float			fLambdaColision;				//! Lambda de la interseccion con alguna pared.(Si fLambda > 1 hubo colision ).
	public	TPared			pParedColision;					//! Pared con la que colisiona.
	public	TSector			pSectorColision;				//! El sector con el que eventualmente colisona.

	public	TSector[]		ppListaSectores;				//! Lista de sectores afectados por la pareced de salida. Si es cero devolvera el numero de sectores.
	public	uint			uNumSectores;					//! Numero de elementos de la lista de sector.

	public	float			fLambdaSalidaSinOtroSector;		//! Esta es la lambda de salida del sector cuando hay que extender.
	public	TPared			pParedSalidaSinOtroSector;		//! Esta pared es la de salida del sector cuando hay que extender el mapa.
	public	float			fLambdaEntradaSinOtroSector;	//! Esta es la lambda de entrada en pParedEntradaSinOtroSector.
	public	TPared			pParedEntradaSinOtroSector;		//! Pared por la que entra al sector.

	//! estas variables solo tienen sentido CAlcularPosCursor
	public	float			fZMasAltoCursor;				//! Por si hay varias puertas lo usamos para discriminar la puerta a usar.
	public	float			fZMasBajoCursor;				//! Por si hay varias puertas lo usamos para discriminar la puerta a usar.
	public	TVector2		pVecCursor;						//! Posicion del cursor
	public	CTransformacionMundo Transform;					//! Transformaciones del mundo.

	public				TPeticionTrazaLinea() {}
	public	void		Reset()
	{
		// The flag word and sector count share one assignment; both return to zero.
		FlagPeticion.m_uFlags = uNumSectores = 0;
		PosOrigen = VecDirec = TVector3.Zero;
		fLambdaColision = fLambdaSalidaSinOtroSector = fLambdaEntradaSinOtroSector = fZMasAltoCursor = fZMasBajoCursor = 0.0f;
		pParedColision = null;
		pSectorColision = null;
		ppListaSectores = null;
		// Clearing every wall, sector and transform reference keeps a reused request from holding
		// on to the last trace's map objects.
		pParedSalidaSinOtroSector = pParedEntradaSinOtroSector = null;
		pVecCursor = TVector2.Zero;
		Transform = null;
	}
	public	void		Init(TVector3 vPos, TVector3 vDir, uint uFlag, TSector[] pLista, uint uNum )
	{
		PosOrigen = vPos;
		VecDirec = vDir;
		// Init leaves the hit results and cursor fields untouched, so call Reset first when
		// reusing a request.
		FlagPeticion.Set( uFlag );
		ppListaSectores = pLista;
		uNumSectores = uNum;
	}

	/// <summary>
	/// Only needed for cursor traces; call after Init, since this sets only the cursor and
	/// no-other-sector fields.
	/// </summary>
	public	void		Init_ParaCursor(float fLambdaSLejano, TPared pParedSLejana, float fLambdaECercano, TPared pParedECercana, float fZCursorMasAlto, float fZCursorMasBajo, TVector2 vPosCursorMapa, CTransformacionMundo pMTransform )
	{
		fLambdaSalidaSinOtroSector = fLambdaSLejano;
		pParedSalidaSinOtroSector = pParedSLejana;
		fLambdaEntradaSinOtroSector = fLambdaECercano;
		pParedEntradaSinOtroSector = pParedECercana;
		fZMasAltoCursor = fZCursorMasAlto;
		fZMasBajoCursor = fZCursorMasBajo;
		pVecCursor = vPosCursorMapa;
		Transform = pMTransform;
	}

	public	void		CopyFrom( TPeticionTrazaLinea aSrc )
	{
		// Flags are copied into this request's own CFlags object rather than sharing the source's,
		// so later flag changes stay separate.
		FlagPeticion.CopyFrom( aSrc.FlagPeticion );
		PosOrigen = aSrc.PosOrigen;
		VecDirec = aSrc.VecDirec;
		fLambdaColision = aSrc.fLambdaColision;
		pParedColision = aSrc.pParedColision;
		pSectorColision = aSrc.pSectorColision;
		// The sector list array is shared by reference, not cloned; filling it through either
		// request changes both.
		ppListaSectores = aSrc.ppListaSectores;
		uNumSectores = aSrc.uNumSectores;
		fLambdaSalidaSinOtroSector = aSrc.fLambdaSalidaSinOtroSector;
		pParedSalidaSinOtroSector = aSrc.pParedSalidaSinOtroSector;
		fLambdaEntradaSinOtroSector = aSrc.fLambdaEntradaSinOtroSector;
		pParedEntradaSinOtroSector = aSrc.pParedEntradaSinOtroSector;
		fZMasAltoCursor = aSrc.fZMasAltoCursor;
		fZMasBajoCursor = aSrc.fZMasBajoCursor;
		pVecCursor = aSrc.pVecCursor;
		Transform = aSrc.Transform;
	}
};
