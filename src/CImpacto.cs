/// <summary>
/// Describes what a hit does: a static table gives each TTipoImpacto a default record of impact
/// kind, explosion kind, damage mode and damage amount. Set copies the chosen row into a
/// TInfoImpacto that this instance owns, so later changes such as SetDano never touch the shared
/// table. m_bOk records whether an impact has been set, and Serialise writes that flag before the
/// record, so an unset impact saves only the flag. TMsgImpacto groups an impact with a CBicho, a
/// CDummy, an origin position and iMomentoImpacto. TMsgImpactoAngular adds an angle to that
/// message, and TImpulso carries a planar push applied at a 3D position.
/// </summary>
public class CImpacto 
{
	/// <summary>
	/// Values are used directly as indexes into m_aInfoArma, so their order must match that table
	/// row for row; CANTIDAD_TIPOS_IMPACTO is a count with no row of its own and must not be passed
	/// to Set.
	/// </summary>
	public enum TTipoImpacto
	{
		ARPON = 0,
		PISTOLA,
		CUCHILLO,
		CUCHILLO_CUELLO,
		RIFLE,
		RIFLECORTO,
		METRALLETA,
		CANION,
		EXPLOSION,
		ATROPELLO,
		IMPACTO_SALVAJE,
		CONGELACION,
		VENENO,
		LANZALLAMAS,
		MORDISCO_TIBURON,
		MORDISCO_CUELLO,
		MORDISCO_PIERNA,
		VAPOR,
		MORDISCO_MORSA,
		MORDISCO_COCODRILO,		
		GENERICO,
		GOLPE_JAIMITO,
		ELECTRICO,
		CAIDA,
		AHOGO,
		CANTIDAD_TIPOS_IMPACTO
	}
	
	/// <summary>
	/// Stored as a single byte by TInfoImpacto.Serialise.
	/// </summary>
	public enum TTipoDano
	{
		TD_ENERGIA = 0,
		TD_MITAD_VIDA_INICIAL,
		TD_UN_IMPACTO,
		TD_MUERTE_INSTANTANEA
	}
	
	/// <summary>
	/// Holds only enum and int fields, so a copy made with CopyFrom shares no state with its
	/// source.
	/// </summary>
	public class TInfoImpacto
	{
		public TTipoImpacto TipoImpacto;
		public TTipoExplosion TipoExplosion;
		public TTipoDano TipoDano;
		public int iDano;
		
		/// <summary>
		/// The result of each savType call is assigned back, so the same call sequence writes the
		/// current values or replaces them with stored ones. The three enums pass through a byte
		/// cast and take one byte each. The field order here is the stored layout, so reading and
		/// writing must keep it. Returns 0 in every case.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			TipoImpacto = (TTipoImpacto)_pRW.savType((byte)TipoImpacto);

			TipoExplosion = (TTipoExplosion)_pRW.savType((byte)TipoExplosion);

			TipoDano = (TTipoDano)_pRW.savType((byte)TipoDano);

			iDano = _pRW.savType(iDano);

			return 0;
		}

		public void CopyFrom(TInfoImpacto aSrc)
		{
			TipoImpacto = aSrc.TipoImpacto;
			TipoExplosion = aSrc.TipoExplosion;
			TipoDano = aSrc.TipoDano;
			iDano = aSrc.iDano;
		}
	}

	/// <summary>
	/// Indexed by (int)TTipoImpacto, so row k must describe enum value k; the 25 rows run from
	/// ARPON to AHOGO in enum order. Every row uses EXPLO_MINA_ANTIPERSONAL. Rows using TD_ENERGIA
	/// carry a real amount in iDano (for example PISTOLA 34, GENERICO 0), while every other row
	/// holds -1.
	/// </summary>
	private static TInfoImpacto[] m_aInfoArma = new TInfoImpacto[]{
																   //TipoImpacto,		TipoExplosion,							TipoDano,							iDano,
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.ARPON,			TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO,				iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.PISTOLA,		TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_ENERGIA,	iDano = 34},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.CUCHILLO,		TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO,					iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.CUCHILLO_CUELLO,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO,				iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.RIFLE,			TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_MUERTE_INSTANTANEA,	iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.RIFLECORTO,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_ENERGIA,	iDano = 100},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.METRALLETA,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_ENERGIA,	iDano = 75},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.CANION,			TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO,	iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.EXPLOSION,		TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO, iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.ATROPELLO,		TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO, iDano = -1},
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.IMPACTO_SALVAJE,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_MUERTE_INSTANTANEA,	iDano = -1},
																	//CONGELACIoN
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.CONGELACION,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano = TTipoDano.TD_ENERGIA,	iDano = 5},
																	//VENENO
																	new TInfoImpacto{TipoImpacto=TTipoImpacto.VENENO,			TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,	TipoDano = TTipoDano.TD_UN_IMPACTO,	iDano = -1},
																	//LANZALLAMAS
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.LANZALLAMAS,	TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano = TTipoDano.TD_UN_IMPACTO,	iDano = -1},
																	//MORDISCO TIBURON
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.MORDISCO_TIBURON,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=75},
																	//MORDISCO CUELLO
																		new TInfoImpacto {TipoImpacto=TTipoImpacto.MORDISCO_CUELLO,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=50},
																	//MORDISCO PIERNA
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.MORDISCO_PIERNA,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=15},
																	//VAPOR
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.VAPOR,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_UN_IMPACTO,iDano=-1},
																	//MORDISCO MORSA
																		new TInfoImpacto {TipoImpacto =TTipoImpacto.MORDISCO_MORSA,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=15},
																	//MORDISCO COCODRILO
																		new TInfoImpacto {TipoImpacto=TTipoImpacto.MORDISCO_COCODRILO,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=200},
																	//GENERICO
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.GENERICO,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=0},
																	//GOLPE JAIMITO
																		new TInfoImpacto{TipoImpacto = TTipoImpacto.GOLPE_JAIMITO,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=34},
																	//ELECTRICIDAD
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.ELECTRICO,TipoExplosion=TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,TipoDano=TTipoDano.TD_ENERGIA,iDano=100},
																	//CAIDA
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.CAIDA,TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL, TipoDano = TTipoDano.TD_ENERGIA, iDano=200},
																	//AHOGO
																		new TInfoImpacto{TipoImpacto=TTipoImpacto.AHOGO, TipoExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL, TipoDano = TTipoDano.TD_ENERGIA, iDano=5},
																   };

	/// <summary>
	/// True once Set has been called, or once a saved impact with the flag set has been loaded; it
	/// decides whether Serialise includes m_InfoImpacto.
	/// </summary>
	private bool m_bOk;

	/// <summary>
	/// Owned record filled by Set; GetInfo hands out this same instance, so edits made through it
	/// change this impact.
	/// </summary>
	private TInfoImpacto m_InfoImpacto = new TInfoImpacto();
		
	public CImpacto()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Copies the table row rather than keeping a reference to it, so SetDano on this impact cannot
	/// alter the default for every impact of the same kind. For example, Set(METRALLETA) yields
	/// TD_ENERGIA with iDano 75.
	/// </summary>
	public void Set(TTipoImpacto TipoImpacto)
	{
		m_bOk = true;

		m_InfoImpacto.CopyFrom(m_aInfoArma[(int)TipoImpacto]);
	}

	/// <summary>
	/// The explosion kind is replaced after the copy; in the other order CopyFrom would overwrite
	/// it with the table's value.
	/// </summary>
	public void Set(TTipoImpacto TipoImpacto, TTipoExplosion TipoExplosion)
	{
		m_bOk = true;

		m_InfoImpacto.CopyFrom(m_aInfoArma[(int)TipoImpacto]);
		m_InfoImpacto.TipoExplosion = TipoExplosion;
	}

	/// <summary>
	/// Changes only this impact's copy and does not set m_bOk, so on its own it does not mark the
	/// impact as set.
	/// </summary>
	public void SetDano(int iDano)
	{
		m_InfoImpacto.iDano = iDano;
	}

	public TInfoImpacto GetInfo()
	{
		return m_InfoImpacto;
	}

	public void BorraVars()
	{

	}

	public void LiberaVars()
	{

	}

	/// <summary>
	/// On load the stored flag replaces m_bOk. When that flag is false the record is not read, and
	/// BorraVars leaves it as it is, so m_InfoImpacto keeps whatever values it already held.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())
		{
			BorraVars();
		}
		
		m_bOk = _pRW.savType(m_bOk);
		if(m_bOk)
		{
			m_InfoImpacto.Serialise(_pRW);
		}

		return 0;
	}

	/// <summary>
	/// Copies both the record, by value, and the flag, leaving the two impacts independent.
	/// </summary>
	public void CopyFrom(CImpacto aSrc)
	{
		m_InfoImpacto.CopyFrom(aSrc.m_InfoImpacto);
		m_bOk = aSrc.m_bOk;
	}
}

public class TMsgImpacto
{
	public CBicho pBicho;
	public CDummy pDummy;
	public CImpacto pImpacto;
	// Información del Proyectil
	public TDescriptorPosicion DescPosOrigen = new TDescriptorPosicion();
	public int iMomentoImpacto;

	public TMsgImpacto()
	{
		pBicho = null;
		pDummy = null;
		pImpacto = null;
		DescPosOrigen.Posicion = TVector3.Zero;
		DescPosOrigen.pSector = null;

		iMomentoImpacto = 0;
	}
	
	/// <summary>
	/// pBicho, pDummy and pImpacto are copied as references, so both messages then point at the
	/// same CImpacto; only DescPosOrigen is copied through its own CopyFrom.
	/// </summary>
	public void CopyFrom(TMsgImpacto aSrc)
	{
		pBicho = aSrc.pBicho;
		pDummy = aSrc.pDummy;
		pImpacto = aSrc.pImpacto;

		DescPosOrigen.CopyFrom(aSrc.DescPosOrigen);

		iMomentoImpacto = aSrc.iMomentoImpacto;
	}
};

public class TMsgImpactoAngular
{
	public TAngulo AnguloImpacto;
	public TMsgImpacto Impacto = new TMsgImpacto();
};

public class TImpulso
{
	public CBicho pBicho;
	public TVector3 PosAplique;
	public TVector2 VecImpulso;

	public void Init(CBicho _pBicho, TVector3 _Pos, TVector2 _Vec)
	{
		pBicho = _pBicho;
		PosAplique = _Pos;
		VecImpulso = _Vec;
	}
};
