/// <summary>
/// Maps inventory-grid graphics between numeric ids and resource names, and holds the limits on how
/// a scene is drawn. Item ids index a name table directly, and grid kinds index a table of grid and
/// weapon-background names. Reverse lookups scan those tables and return the first entry that
/// Base.stricmp reports equal. A third table links an item to one other item whose graphics must
/// also be loaded. Records save and load through ISavRW, reassigning every field from savType's
/// result so one Serialise serves both directions. Per camera, the scene limits decide whether a
/// scene is drawn at a view angle and whether a world position is visible.
/// </summary>
public class TipoCuadricula
{
	/// <summary>
	/// Each value before CUADRICULA_NULA is used directly as a row index into
	/// TablaInfoGfxCuadricula, so the enum order and that table's rows must match. CUADRICULA_NULA
	/// is both the loop bound and the "not found" result of the lookups.
	/// </summary>
	public enum Val	{
	CUADRICULA_PERSONA = 0,
	CUADRICULA_PERRO,
	CUADRICULA_FUSILERO,
	CUADRICULA_PISTOLERO,
	CUADRICULA_BAZOKERO,
	CUADRICULA_NULA
	}
}
/// <summary>
/// Size of an item in the grid plus the id of its graphic.
/// </summary>
public class TInfoBichoEnCuadricula : ISavRWSerialise {
  public int iDimCX;
  public int iDimCY;
  public IdGfxEnCuad.Val IdGfxEnCuad;
  /// <summary>
  /// Field order defines the saved layout, so reading and writing must keep this exact sequence.
  /// The id is stored as a single byte, so any id value used here has to fit in 0 to 255. The
  /// method always returns 0.
  /// </summary>
  public int Serialise(ISavRW _pRW) {
    iDimCX = _pRW.savType(iDimCX);
    iDimCY = _pRW.savType(iDimCY);
    IdGfxEnCuad = (IdGfxEnCuad.Val)_pRW.savType((byte)IdGfxEnCuad);
    return 0;
  }
}
/// <summary>
/// Grid dimensions and the kind of grid, used to pick its graphics through InfoCuadricula.
/// </summary>
public class TInfoCuadricula {
  public int iAncho;
  public int iAlto;
  public TipoCuadricula.Val TipoCuadricula;
  /// <summary>
  /// Saves width, height and then the kind as one byte, in the same read/write pattern as
  /// TInfoBichoEnCuadricula.
  /// </summary>
  public int Serialise(ISavRW _pRW) {
    iAncho = _pRW.savType(iAncho);
    iAlto = _pRW.savType(iAlto);
    TipoCuadricula = (TipoCuadricula.Val)_pRW.savType((byte)TipoCuadricula);
    return 0;
  }
}
/// <summary>
/// One row of the dependency table: an item graphic and the extra item graphic that must be loaded
/// along with it.
/// </summary>
public class TInfoBichosDependientes {
  public IdGfxEnCuad.Val IdGfxBichoOriginal;
  public IdGfxEnCuad.Val IdGfxBichoQueTambienDebeCargarGRL;
}
/// <summary>
/// Pairs the grid graphic name with an optional weapon-background graphic name for one grid kind.
/// </summary>
public class TGfxCuadricula
{
	public string pszCuadricula;
	public string pszFondoArma;
}
public class InfoCuadricula {
  /// <summary>
  /// Indexes the name table by the numeric id value, so entry i names id i. The upper bound 112
  /// equals the number of names in TablaInfoGfxEnCuad, so the table and this bound must change
  /// together. Ids outside the range give null.
  /// </summary>
  public static string FindNombreGFXEnCuadPorId(
     IdGfxEnCuad.Val Id)
  {
     string pszGfx = null;
     if( Id >= IdGfxEnCuad.Val.INV_SENUELO && (int)Id < 112) {
	   pszGfx = TablaInfoGfxEnCuad[(int)Id];
     }
     return pszGfx;
  }
  /// <summary>
  /// Out-of-range kinds, including CUADRICULA_NULA, give null. For example, CUADRICULA_PERRO (1)
  /// gives "CUADPERR".
  /// </summary>
  public static string FindNombreGFXCuadriculaPorId(
     TipoCuadricula.Val Id) {
	  string pszGfx = null;
	  if( Id >= TipoCuadricula.Val.CUADRICULA_PERSONA &&
	     (int)Id < (int)TipoCuadricula.Val.CUADRICULA_NULA) {
		  pszGfx = TablaInfoGfxCuadricula[(int)Id].pszCuadricula;
		}
		return pszGfx;
	}
	/// <summary>
	/// Returns null only for an out-of-range kind. CUADRICULA_PERSONA and CUADRICULA_PERRO have an
	/// empty background entry, so they yield an empty string rather than null.
	/// </summary>
	public static string FindNombreGFXFondoArmaCuadriculaPorId(
       TipoCuadricula.Val Id) {
		string pszGfx = null;
		if( Id >= TipoCuadricula.Val.CUADRICULA_PERSONA &&
		   (int)Id < (int)TipoCuadricula.Val.CUADRICULA_NULA) {
			pszGfx = TablaInfoGfxCuadricula[(int)Id].pszFondoArma;
			  }
		return pszGfx;
	  }

     /// <summary>
     /// The loop condition also stops once Id leaves INV_NULO, so the first matching name wins. A
     /// name with no match returns INV_NULO.
     /// </summary>
     public static IdGfxEnCuad.Val FindIdBichoEnCuadPorGFX(string pszGFX) {
       IdGfxEnCuad.Val Id = IdGfxEnCuad.Val.INV_NULO;
       for(int i = 0; i < (int)IdGfxEnCuad.Val.INV_NULO &&
		   Id == IdGfxEnCuad.Val.INV_NULO; ++i) {
         if( Base.stricmp(pszGFX, TablaInfoGfxEnCuad[i]) == 0) {
           Id = (IdGfxEnCuad.Val)i;
		       }
		 }
       return Id;
	   }
     /// <summary>
     /// Because "CUADRIC" is shared by rows 0, 2, 3 and 4, searching for it always returns
     /// CUADRICULA_PERSONA. A weapon grid kind can't be recovered from its grid name alone.
     /// "CUADPERR" returns CUADRICULA_PERRO, and an unknown name returns CUADRICULA_NULA.
     /// </summary>
     public static TipoCuadricula.Val FindTipoCuadriculaPorGFX(string pszGFX) {
       TipoCuadricula.Val Id = TipoCuadricula.Val.CUADRICULA_NULA;
       for(int i = 0; i < (int)TipoCuadricula.Val.CUADRICULA_NULA &&
		   Id == TipoCuadricula.Val.CUADRICULA_NULA; ++i) {
			   if(Base.stricmp(pszGFX, TablaInfoGfxCuadricula[i].pszCuadricula) == 0){

				 Id = (TipoCuadricula.Val)i;
			   }
		   }
       return Id;
	   }
	 /// <summary>
	 /// Linear search of TablaBichosDependientes that stops at the first row whose original
	 /// matches. For example, INV_RIFLE_ALEMAN gives INV_CARGADOR_RIFLECORTO and any listed uniform
	 /// gives INV_TRAPO. Items not listed give INV_NULO. Only one dependent is returned per item.
	 /// </summary>
	 public static IdGfxEnCuad.Val FindIdBichoQueTambienDebeCargarGRLPorId(
	    IdGfxEnCuad.Val Id) {
		 IdGfxEnCuad.Val IdResultado = IdGfxEnCuad.Val.INV_NULO;
		 for(int i = 0; i < TablaBichosDependientes.Length &&
		     IdResultado == IdGfxEnCuad.Val.INV_NULO; ++i) {
			  if(TablaBichosDependientes[i].IdGfxBichoOriginal == Id) {
				  IdResultado =
				 TablaBichosDependientes[i].IdGfxBichoQueTambienDebeCargarGRL;
			  }
		   }
		 return IdResultado;
	   }

/// <summary>
/// Position in this array is the id value, so inserting or reordering names shifts every later id's
/// graphic.
/// </summary>
static string[] TablaInfoGfxEnCuad= {
  "CSENUELO",
  "CBOMBA",
  "CBOMBAA",
  "CZODIAK",
  "CPISTOLA",
  "CPISTALE",
  "CPISTJAPO",
  "CRIFLE",
  "CRIFLEAL",
  "CRIFLEJAPO",
  "CRIFLEMP",
  "CRIFLEF",
  "CRIFLEFA",
  "CRIFLEFR",
  "CRIFLEFJ",
  "CCUCHI",
  "CUNIFORME",
  "CUSOLD",
  "CUCABO",
  "CUOFIC",
  "CUFUSI",
  "CUHSOLD",
  "CUCABOH",
  "CUHOFIC",
  "CUHFUSI",
  "CUFRAN",
  "CUMECA",
  "CUCORO",
  "CUSANI",
  "CUSOLDJAPO",
  "CUCABOJAPO",
  "CUOFIJAPO",
  "CUFUSIJAPO",
  "CUJAPOVI",
  "CUCANIO",
  "CUJCARC",
  "CUJPILO",
  "CUIGNI",
  "CUJCURR",
  "CUJMARI",
  "CUJINFAN",
  "CUJALM",
  "CUJCASCO",
  "CUJMECA",
  "CUJFRAN",
  "CUSOLDSS",
  "CUOFISS",
  "CUGRANA",
  "CUOFICIN",
  "CCARGA",
  "CCARGAB",
  "CCARGARC",
  "CCARGAZ",
  "CCARGAP",
  "CCARGAA",
  "CBOTELLA",
  "CTABACO",
  "CMALETIN",
  "CTENAZAS",
  "CSOPLETE",
  "CLANZALL",
  "CBAZOKA",
  "CGRANA",
  "CDETEC",
  "CMINA",
  "CPRISMAT",
  "CSILBATO",
  "CBUCEO",
  "CGANZUA",
  "CJERING",
  "CMOLOTOV",
  "CMETRALL",
  "CCOMIDAPERRO",
  "CCOMIDAPECES",
  "CARPON",
  "CMINACONTRACARRO",
  "CVESTIDONATACHA",
  "CVESTIDONATACHAJAPO",
  "CESCALAENROLLABLE",
  "CCEPO",
  "CPALA",
  "CCABLETRAMPA",
  "CTRAJENIEVE",
  "CAMPOLLA",
  "CLLAVE",
  "CTIRACHINAS",
  "CTRAJEPRESO",
  "CDOCSENIGMA",
  "CSANTOYSENA",
  "CACTIVADOR",
  "CLATACOMIDA",
  "CCODIGOSRADIO",
  "CMAPAI",
  "CNARCOTICOS",
  "CCAJADEBOTELLAS",
  "CESPEJO",
  "CGARFIO",
  "CBOMBAHUMO",
  "CTRAJENIEVEALIADO",
  "CTRAPO",
  "CENIGMA",
  "CUMARI",
  "CGAS",
  "CRENIGMA",
  "CUALM",
  "CUJAPO",
  "CESCALASABANAS",
  "CCHICHINABO",
  "CENCRIP",
  "CDOCSCOLDITZ",
  "CDETONADOR",
  "CMORADO"
};
/// <summary>
/// Five rows, one per TipoCuadricula value before CUADRICULA_NULA, in enum order.
/// </summary>
static TGfxCuadricula[] TablaInfoGfxCuadricula = {
	 new TGfxCuadricula{pszCuadricula = "CUADRIC", pszFondoArma = ""},
	 new TGfxCuadricula{pszCuadricula = "CUADPERR", pszFondoArma = ""},
	 new TGfxCuadricula{pszCuadricula = "CUADRIC", pszFondoArma = "CUADFUSIL"},
	 new TGfxCuadricula{pszCuadricula = "CUADRIC", pszFondoArma = "CUADPISTOLA"},
	 new TGfxCuadricula{pszCuadricula = "CUADRIC", pszFondoArma = "CUADBAZOOKA"},
};
/// <summary>
/// Searched front to back, so if an original appeared twice only its first row would ever be
/// returned. Several originals may share the same dependent.
/// </summary>
static TInfoBichosDependientes[] TablaBichosDependientes = {
 new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_PISTOLA,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_PISTOLA
  },
 new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_PISTALE,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_PISTOLA
  },
 new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_PISTJAPO,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_PISTOLA
  },
 new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLECORTO
 },
  new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE_ALEMAN,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLECORTO
  },
  new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE_JAPONES,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLECORTO
  },
   new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE_FRANCO,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLE
 },
   new TInfoBichosDependientes {
 IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE_FRANCO_ALEMAN,
 IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLE
  },
   new TInfoBichosDependientes {
	     IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_RIFLE_FRANCO_JAPONES,
	     IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_RIFLE
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_ARPON,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_ARPON
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_BAZOOKA,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_BAZOOKA
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_METRALLETA,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_CARGADOR_ZETA
     },
     new TInfoBichosDependientes {
     IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME,
     IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_SOLDADO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_CABO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_OFICIAL,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_FUSILERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEHIELO_SOLDADO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEHIELO_CABO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEHIELO_OFICIAL,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEHIELO_FUSILERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_FRANCOTIRADOR,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_MECANICO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_CORONEL,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_SANITARIO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_SOLDADO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_CABO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_OFICIAL,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_FUSILERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_ALMIRANTE,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_VIGIA,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_CANIONERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_CARCELERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_PILOTO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_IGNIFUGO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_CURRITO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_MARINERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_INFANTE,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_ALMIRANTE,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_CASCO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORMEJAPO_FRANCO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_SOLDADO_SS,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_OFICIAL_SS,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_GRANADERO,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     },
     new TInfoBichosDependientes {
       IdGfxBichoOriginal = IdGfxEnCuad.Val.INV_UNIFORME_OFICINISTA,
       IdGfxBichoQueTambienDebeCargarGRL = IdGfxEnCuad.Val.INV_TRAPO
     }
};
}

/// <summary>
/// Optional per-scene limits: a view-angle range, a separating line, a Z range and one map polygon
/// per camera. The constructor leaves every limit off, so a fresh instance draws at every angle and
/// reports every position visible.
/// </summary>
public class TInfoEscenarioAdicional : ISavRWSerialise {
  /// <summary>
  /// Sets both the polygon array size and the number of presence flags in the saved data, so
  /// changing it changes the save layout.
  /// </summary>
  public const int MAX_CAMARAS = 4;
  public CPolygon2[] Poly2d = new CPolygon2[MAX_CAMARAS];
  public bool bAngulosPintadoLimitados;
  public TAngulo AngLim1;
  public TAngulo AngLim2;
  public bool bHayRectaSeparadora;
  public TVector2 vPuntoRecta1;
  public TVector2 vPuntoRecta2;
  public bool bHayRangoZetas;
  public bool bSoloPorPoligono;
  public float fZMin;
  public float fZMax;

	public TInfoEscenarioAdicional() {
		bAngulosPintadoLimitados = false;
		AngLim1 = TAngulo.c_ZeroAng;
		AngLim2 = TAngulo.c_ZeroAng;
		bHayRectaSeparadora = false;
		vPuntoRecta1 = TVector2.Zero;
		vPuntoRecta2 = TVector2.Zero;
		bHayRangoZetas = false;
		fZMin = 0.0f;
		fZMax = 0.0f;
		bSoloPorPoligono = false;
		for(int i = 0; i < MAX_CAMARAS; ++i) {
			Poly2d[i] = null;
		}
	}
  /// <summary>
  /// For each camera slot, a bool says whether a polygon follows. When writing, the flag reflects
  /// whether the slot is filled. When reading, the flag comes from the file and a new CPolygon2 is
  /// created before it loads itself.
  /// </summary>
  public int MiSav(ISavRW _pRW) {
    for(int i = 0; i < MAX_CAMARAS; i++)
    {
      if (_pRW.savType(Poly2d[i] != null)) {
        if (_pRW.IsReading())
          Poly2d[i] = new CPolygon2();
        Poly2d[i].Serialise(_pRW);
      }
    }
    return 0;
  }
  /// <summary>
  /// Scalar limits are saved first and the per-camera polygons last. Reading must follow the same
  /// order.
  /// </summary>
  public int Serialise(ISavRW _pRW) {
    bAngulosPintadoLimitados =   _pRW.savType(bAngulosPintadoLimitados);
    AngLim1 = _pRW.savType(AngLim1);
    AngLim2 = _pRW.savType(AngLim2);
    bHayRectaSeparadora = _pRW.savType(bHayRectaSeparadora);
    vPuntoRecta1 = _pRW.savType(vPuntoRecta1);
    vPuntoRecta2 = _pRW.savType(vPuntoRecta2);
    bHayRangoZetas = _pRW.savType(bHayRangoZetas);
    bSoloPorPoligono = _pRW.savType(bSoloPorPoligono);
    fZMin = _pRW.savType(fZMin);
    fZMax = _pRW.savType(fZMax);
    MiSav(_pRW);
    return 0;
  }
  /// <summary>
  /// Any camera index outside 0 to MAX_CAMARAS-1 yields null, which EsPosicionVisible treats as
  /// having no polygon.
  /// </summary>
  public CPolygon2 GetPolygon2(int iCamara){
    if(iCamara < 0 || iCamara >= MAX_CAMARAS)
      return null;
    return Poly2d[iCamara];
  }
  /// <summary>
  /// With no angle limit the scene is always drawn. Otherwise Ang.EstaEntreDosAngulos against
  /// AngLim1 and AngLim2 decides.
  /// </summary>
  public bool SeDebePintarEscenarioEnEsteGiro(TAngulo Ang) {
    return !bAngulosPintadoLimitados ||
    (bAngulosPintadoLimitados &&
     Ang.EstaEntreDosAngulos(
       AngLim1,
       AngLim2));
  }
  /// <summary>
  /// Tests are only applied when bSoloPorPoligono is set, or when both the line and the Z range are
  /// set; a line or a Z range alone leaves every position visible.
  /// </summary>
  public bool EsPosicionVisible(TVector3 vPos,
    CTransformacionMundo pTrans, int iCamara) {
    bool bPosVisible = true; // = Si no hay ningun problemilla es que si
    if((bHayRectaSeparadora && bHayRangoZetas) || bSoloPorPoligono) {
      // The Z range is ignored in polygon mode. For example, with fZMin 0 and fZMax 10, z = 12
      // hides the position.
      if( !bSoloPorPoligono && bHayRangoZetas) {
        if(vPos.z < fZMin || vPos.z > fZMax) {
          bPosVisible = false;
        }
      }
      // The world position is first converted to map coordinates through pTrans, and the position
      // is hidden when it falls outside this camera's polygon. If polygon mode has no polygon for
      // this camera, the line test below runs instead when a line is set.
      if(bSoloPorPoligono && GetPolygon2(iCamara) != null) {
         TVector2 vPosEnElMapa = default(TVector2);
         pTrans.MundoAMapa(ref vPosEnElMapa, vPos);
          if(!GetPolygon2(iCamara).IsInside(vPosEnElMapa)) {
              bPosVisible = false;
          }
      }else if(bHayRectaSeparadora) {
        // Uses only x and y of the position. A negative value from DistanceLine hides the point,
        // while a value of zero or above leaves it visible.
        TLine2 lin = new TLine2();
        GlobalMembers.SetLine(ref lin, vPuntoRecta1, vPuntoRecta2);
        if(GlobalMembers.DistanceLine(lin, new TVector2(vPos.x, vPos.y)) < 0.0f) {
          bPosVisible = false;
        }
      } // else if Hay recta separadora
    }
    return bPosVisible;
  }
};
/// <summary>
/// Transition entry: unsigned origin and destination values, a duration in ticks and a
/// synchronisation flag.
/// </summary>
public class TTablaTransiciones {
  public uint Origen;
  public uint Destino;
  public int iTicks;
  public bool bSincronizada;
}
