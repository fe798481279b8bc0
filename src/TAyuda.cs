/// <summary>
/// Maps a CBicho, an interface element or an area type to a help topic key by scanning tables that
/// end in a sentinel row. Each table ends with a row whose id is -1 and whose text is null. Each
/// lookup walks forward until it finds the id or reaches that row, so an unknown id yields null.
/// ObtenerAyudaBicho first gives suits and weapon magazines special handling, using the suit type
/// or the magazine's weapon. For every other case it looks up the creature type itself. The three
/// small classes are the row types of these tables.
/// </summary>
public class TAyudaBicho
{
	/// <summary>
	/// Numeric creature type, compared with (int)GetTipoBicho(); -1 marks the terminating row.
	/// </summary>
	public int idBicho;

	/// <summary>
	/// Help topic key returned to the caller; null in the terminating row.
	/// </summary>
	public string szTextoAyuda;
}

public class TAyudaElem
{
	/// <summary>
	/// Numeric IdElem.Val value; -1 marks the terminating row.
	/// </summary>
	public int idElem;

	public string szTextoAyuda;
}

public class TAyudaArea
{
	/// <summary>
	/// Numeric TipoArea value; -1 marks the terminating row.
	/// </summary>
	public int idArea;

	public string szTextoAyuda;
}

public static class AyudaBichos
{
	/// <summary>
	/// pBicho must not be null, because its type is read at once. bResuelto records whether the
	/// special handling for suits or magazines settled the answer. Only while it stays false is the
	/// creature type itself looked up in TABLA_AYUDA_BICHOS.
	/// </summary>
	public static string ObtenerAyudaBicho(CBicho pBicho)
	{
		// Shared by both table walks below. The magazine walk and the generic walk never both run,
		// so each one starts from 0.
		uint uIndice = 0U;
		int idTipoBicho = (int)pBicho.GetTipoBicho();
		bool bResuelto = false;
		string result = null;
		switch ((TipoBicho)idTipoBicho)
		{
		case TipoBicho.TPB_TRAJEGENERICO:
		{
			// The explicit cast requires that a suit's special info be a TInfoTraje; a non-null
			// object of another type throws InvalidCastException.
			TInfoTraje tinfoTraje = (TInfoTraje)pBicho.GetInfoEspecial();
			if (tinfoTraje != null)
			{
				TTipoTraje tipoTraje = tinfoTraje.TipoTraje;
				// Each listed suit type picks a fixed slot of TTablaTrajesEspeciales:
				// VESTIDONATACHA gives "SEDUCCION", TRAJENIEVEALIADO gives "FRIO" and TRAJEBUZO
				// gives "TRAJE_BUCEO".
				if (tipoTraje != TTipoTraje.VESTIDONATACHA)
				{
					if (tipoTraje != TTipoTraje.TRAJENIEVEALIADO)
					{
						if (tipoTraje == TTipoTraje.TRAJEBUZO)
						{
							result = AyudaBichos.TTablaTrajesEspeciales[2];
							bResuelto = true;
						}
					}
					else
					{
						result = AyudaBichos.TTablaTrajesEspeciales[1];
						bResuelto = true;
					}
				}
				else
				{
					result = AyudaBichos.TTablaTrajesEspeciales[0];
					bResuelto = true;
				}
			}
			// A suit with no info or an unlisted suit type leaves bResuelto false and falls through to
			// the generic lookup by creature type.
			break;
		}
		// A magazine shows the help of the weapon it feeds: its weapon type is turned into that
		// weapon's creature id, and that id is looked up in TABLA_AYUDA_BICHOS.
		case TipoBicho.TPB_CARGADOR:
		{
			TInfoCargador tinfoCargador = (TInfoCargador)pBicho.GetInfoEspecial();
			if (tinfoCargador != null)
			{
				int idArmaAyuda = 0;
				// For example, ARMA_RIFLE gives 13, whose row holds "RIFLE_FRANCOTIRADOR", and
				// ARMA_METRALLETA gives 56, whose row holds "METRALLETA".
				switch (tinfoCargador.TipoCargador)
				{
				case TTipoArma.ARMA_PISTOLA:
					idArmaAyuda = 11;
					break;
				case TTipoArma.ARMA_RIFLECORTO:
					idArmaAyuda = 12;
					break;
				case TTipoArma.ARMA_RIFLE:
					idArmaAyuda = 13;
					break;
				case TTipoArma.ARMA_METRALLETA:
					idArmaAyuda = 56;
					break;
				case TTipoArma.ARMA_BAZOOKA:
					idArmaAyuda = 36;
					break;
				case TTipoArma.ARMA_ARPON:
					idArmaAyuda = 61;
					break;
				}
				// An unlisted weapon leaves idArmaAyuda at 0 and result null. bResuelto is still set, so no
				// generic lookup happens and the magazine gets no help.
				if (idArmaAyuda != 0)
				{
					// All six ids chosen above have rows in the table. An id without a row would
					// stop at the sentinel and give null.
					while (AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].idBicho != -1 && AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].idBicho != idArmaAyuda)
					{
						uIndice += 1U;
					}
					result = AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].szTextoAyuda;
				}
				bResuelto = true;
			}
			// A magazine whose special info is null leaves bResuelto false, so it falls through to
			// the generic lookup by its own creature type.
			break;
		}
		}
		// Also reached for every creature type other than suits and magazines.
		if (!bResuelto)
		{
			// Stops on the first row with a matching id. Several ids share one key: for example,
			// 20, 43, 63 and 79 all give "CAJAS".
			while (AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].idBicho != -1 && AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].idBicho != idTipoBicho)
			{
				uIndice += 1U;
			}
			result = AyudaBichos.TABLA_AYUDA_BICHOS[(int)uIndice].szTextoAyuda;
		}
		// Null when nothing matched, or for a magazine whose weapon type is unlisted.
		return result;
	}

	/// <summary>
	/// Runs the same sentinel walk over TABLA_AYUDA_ELEM with the numeric value of idElem; an
	/// unknown element gives null.
	/// </summary>
	public static string ObtenerAyudaElem(IdElem.Val idElem)
	{
		uint uIndice = 0U;
		while (AyudaBichos.TABLA_AYUDA_ELEM[(int)uIndice].idElem != -1 && AyudaBichos.TABLA_AYUDA_ELEM[(int)uIndice].idElem != (int)idElem)
		{
			uIndice += 1U;
		}
		return AyudaBichos.TABLA_AYUDA_ELEM[(int)uIndice].szTextoAyuda;
	}

	/// <summary>
	/// Only area 4 has a key, "ESCALAR". Areas 0 to 3 and 5 have rows with null text, so they
	/// return null just as an id missing from the table does.
	/// </summary>
	public static string ObtenerAyudaArea(TipoArea idArea)
	{
		uint uIndice = 0U;
		while (AyudaBichos.TABLA_AYUDA_AREA[(int)uIndice].idArea != -1 && AyudaBichos.TABLA_AYUDA_AREA[(int)uIndice].idArea != (int)idArea)
		{
			uIndice += 1U;
		}
		return AyudaBichos.TABLA_AYUDA_AREA[(int)uIndice].szTextoAyuda;
	}

	/// <summary>
	/// Each id appears once, so row order does not change results. The row with id -1 must stay
	/// last, because every walk relies on it to stop; without it, an unknown id would index past
	/// the end of the array.
	/// </summary>
	private static readonly TAyudaBicho[] TABLA_AYUDA_BICHOS = new TAyudaBicho[]
	{
		new TAyudaBicho
		{
			idBicho = 32,
			szTextoAyuda = "CIZALLAS"
		},
		new TAyudaBicho
		{
			idBicho = 29,
			szTextoAyuda = "BOTIQUIN"
		},
		new TAyudaBicho
		{
			idBicho = 95,
			szTextoAyuda = "ARMARIOS"
		},
		new TAyudaBicho
		{
			idBicho = 20,
			szTextoAyuda = "CAJAS"
		},
		new TAyudaBicho
		{
			idBicho = 43,
			szTextoAyuda = "CAJAS"
		},
		new TAyudaBicho
		{
			idBicho = 63,
			szTextoAyuda = "CAJAS"
		},
		new TAyudaBicho
		{
			idBicho = 79,
			szTextoAyuda = "CAJAS"
		},
		new TAyudaBicho
		{
			idBicho = 38,
			szTextoAyuda = "DETECTOR_DE_MINAS"
		},
		new TAyudaBicho
		{
			idBicho = 70,
			szTextoAyuda = "ESCALA_PORTATIL"
		},
		new TAyudaBicho
		{
			idBicho = 48,
			szTextoAyuda = "GANZUA"
		},
		new TAyudaBicho
		{
			idBicho = 42,
			szTextoAyuda = "PRISMATICOS"
		},
		new TAyudaBicho
		{
			idBicho = 57,
			szTextoAyuda = "RADIO"
		},
		new TAyudaBicho
		{
			idBicho = 86,
			szTextoAyuda = "RATA"
		},
		new TAyudaBicho
		{
			idBicho = 5,
			szTextoAyuda = "SENYUELO"
		},
		new TAyudaBicho
		{
			idBicho = 34,
			szTextoAyuda = "SOPLETE"
		},
		new TAyudaBicho
		{
			idBicho = 19,
			szTextoAyuda = "TABACO"
		},
		new TAyudaBicho
		{
			idBicho = 80,
			szTextoAyuda = "UNIFORME_ALEMAN"
		},
		new TAyudaBicho
		{
			idBicho = 23,
			szTextoAyuda = "VEHICULO"
		},
		new TAyudaBicho
		{
			idBicho = 24,
			szTextoAyuda = "VEHICULO"
		},
		new TAyudaBicho
		{
			idBicho = 11,
			szTextoAyuda = "PISTOLA"
		},
		new TAyudaBicho
		{
			idBicho = 36,
			szTextoAyuda = "BAZOOKA"
		},
		new TAyudaBicho
		{
			idBicho = 7,
			szTextoAyuda = "BOMBA_ACTIVABLE"
		},
		new TAyudaBicho
		{
			idBicho = 14,
			szTextoAyuda = "CUCHILLO"
		},
		new TAyudaBicho
		{
			idBicho = 37,
			szTextoAyuda = "GRANADA"
		},
		new TAyudaBicho
		{
			idBicho = 109,
			szTextoAyuda = "GRANADA_GAS"
		},
		new TAyudaBicho
		{
			idBicho = 12,
			szTextoAyuda = "RIFLE_CORTO"
		},
		new TAyudaBicho
		{
			idBicho = 13,
			szTextoAyuda = "RIFLE_FRANCOTIRADOR"
		},
		new TAyudaBicho
		{
			idBicho = 39,
			szTextoAyuda = "MINA_ANTIPERSONAL"
		},
		new TAyudaBicho
		{
			idBicho = 40,
			szTextoAyuda = "MINA_ANTITANQUE"
		},
		new TAyudaBicho
		{
			idBicho = 53,
			szTextoAyuda = "POSTE"
		},
		new TAyudaBicho
		{
			idBicho = 30,
			szTextoAyuda = "ALEMANES"
		},
		new TAyudaBicho
		{
			idBicho = 8,
			szTextoAyuda = "ALEMANES"
		},
		new TAyudaBicho
		{
			idBicho = 3,
			szTextoAyuda = "ESCALA"
		},
		new TAyudaBicho
		{
			idBicho = 54,
			szTextoAyuda = "ESCALA"
		},
		new TAyudaBicho
		{
			idBicho = 2,
			szTextoAyuda = "PUERTA"
		},
		new TAyudaBicho
		{
			idBicho = 52,
			szTextoAyuda = "PUERTA"
		},
		new TAyudaBicho
		{
			idBicho = 1,
			szTextoAyuda = "VENTANA"
		},
		new TAyudaBicho
		{
			idBicho = 56,
			szTextoAyuda = "METRALLETA"
		},
		new TAyudaBicho
		{
			idBicho = 51,
			szTextoAyuda = "ESCONDITE"
		},
		new TAyudaBicho
		{
			idBicho = 65,
			szTextoAyuda = "ESCONDITE"
		},
		new TAyudaBicho
		{
			idBicho = 28,
			szTextoAyuda = "ALIADOS"
		},
		new TAyudaBicho
		{
			idBicho = 17,
			szTextoAyuda = "ARROJAR_BOTELLA"
		},
		new TAyudaBicho
		{
			idBicho = 112,
			szTextoAyuda = "ARROJAR_BOTELLA"
		},
		new TAyudaBicho
		{
			idBicho = 77,
			szTextoAyuda = "TRAMPA_GARFIO"
		},
		new TAyudaBicho
		{
			idBicho = 55,
			szTextoAyuda = "MOLOTOV"
		},
		new TAyudaBicho
		{
			idBicho = 111,
			szTextoAyuda = "BOMBA_HUMO"
		},
		new TAyudaBicho
		{
			idBicho = 103,
			szTextoAyuda = "BOMBA_HUMO"
		},
		new TAyudaBicho
		{
			idBicho = 93,
			szTextoAyuda = "SENYUELO"
		},
		new TAyudaBicho
		{
			idBicho = 94,
			szTextoAyuda = "LATA_COMIDA"
		},
		new TAyudaBicho
		{
			idBicho = 35,
			szTextoAyuda = "LANZALLAMAS"
		},
		new TAyudaBicho
		{
			idBicho = 98,
			szTextoAyuda = "NARCOTICOS"
		},
		new TAyudaBicho
		{
			idBicho = 61,
			szTextoAyuda = "ARPON"
		},
		new TAyudaBicho
		{
			idBicho = -1,
			szTextoAyuda = null
		}
	};

	/// <summary>
	/// Several element ids share one key: 6 to 11 all give "AGACHARSE_LEVANTARSE", and 35, 124, 125
	/// and 126 give "SELECCION_DE_COMANDOS". As in the creature table, the terminating -1 row must
	/// stay last.
	/// </summary>
	private static readonly TAyudaElem[] TABLA_AYUDA_ELEM = new TAyudaElem[]
	{
		new TAyudaElem
		{
			idElem = 45,
			szTextoAyuda = "CIZALLAS"
		},
		new TAyudaElem
		{
			idElem = 44,
			szTextoAyuda = "BOTIQUIN"
		},
		new TAyudaElem
		{
			idElem = 42,
			szTextoAyuda = "DETECTOR_DE_MINAS"
		},
		new TAyudaElem
		{
			idElem = 71,
			szTextoAyuda = "ESCALA_PORTATIL"
		},
		new TAyudaElem
		{
			idElem = 62,
			szTextoAyuda = "GANZUA"
		},
		new TAyudaElem
		{
			idElem = 49,
			szTextoAyuda = "PRISMATICOS"
		},
		new TAyudaElem
		{
			idElem = 137,
			szTextoAyuda = "RATA"
		},
		new TAyudaElem
		{
			idElem = 15,
			szTextoAyuda = "SENYUELO"
		},
		new TAyudaElem
		{
			idElem = 16,
			szTextoAyuda = "SENYUELO"
		},
		new TAyudaElem
		{
			idElem = 17,
			szTextoAyuda = "SENYUELO"
		},
		new TAyudaElem
		{
			idElem = 46,
			szTextoAyuda = "SOPLETE"
		},
		new TAyudaElem
		{
			idElem = 41,
			szTextoAyuda = "TABACO"
		},
		new TAyudaElem
		{
			idElem = 23,
			szTextoAyuda = "UNIFORME_ALEMAN"
		},
		new TAyudaElem
		{
			idElem = 43,
			szTextoAyuda = "VEHICULO"
		},
		new TAyudaElem
		{
			idElem = 1,
			szTextoAyuda = "PISTOLA"
		},
		new TAyudaElem
		{
			idElem = 48,
			szTextoAyuda = "BAZOOKA"
		},
		new TAyudaElem
		{
			idElem = 13,
			szTextoAyuda = "BOMBA_ACTIVABLE"
		},
		new TAyudaElem
		{
			idElem = 14,
			szTextoAyuda = "BOMBA_ACTIVABLE"
		},
		new TAyudaElem
		{
			idElem = 4,
			szTextoAyuda = "CUCHILLO"
		},
		new TAyudaElem
		{
			idElem = 40,
			szTextoAyuda = "GRANADA"
		},
		new TAyudaElem
		{
			idElem = 157,
			szTextoAyuda = "BOMBA_GAS"
		},
		new TAyudaElem
		{
			idElem = 3,
			szTextoAyuda = "RIFLE_CORTO"
		},
		new TAyudaElem
		{
			idElem = 20,
			szTextoAyuda = "RIFLE_CORTO"
		},
		new TAyudaElem
		{
			idElem = 19,
			szTextoAyuda = "RIFLE_FRANCOTIRADOR"
		},
		new TAyudaElem
		{
			idElem = 2,
			szTextoAyuda = "METRALLETA"
		},
		new TAyudaElem
		{
			idElem = 51,
			szTextoAyuda = "MINA_ANTIPERSONAL"
		},
		new TAyudaElem
		{
			idElem = 52,
			szTextoAyuda = "MINA_ANTITANQUE"
		},
		new TAyudaElem
		{
			idElem = 64,
			szTextoAyuda = "ENTERRARSE"
		},
		new TAyudaElem
		{
			idElem = 65,
			szTextoAyuda = "ATAR_&_AMORDAZAR"
		},
		new TAyudaElem
		{
			idElem = 67,
			szTextoAyuda = "ACECHAR"
		},
		new TAyudaElem
		{
			idElem = 32,
			szTextoAyuda = "BUCEAR"
		},
		new TAyudaElem
		{
			idElem = 140,
			szTextoAyuda = "APOSTARSE"
		},
		new TAyudaElem
		{
			idElem = 6,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 7,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 8,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 9,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 10,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 11,
			szTextoAyuda = "AGACHARSE_LEVANTARSE"
		},
		new TAyudaElem
		{
			idElem = 87,
			szTextoAyuda = "CAMARA"
		},
		new TAyudaElem
		{
			idElem = 34,
			szTextoAyuda = "EXAMINAR"
		},
		new TAyudaElem
		{
			idElem = 88,
			szTextoAyuda = "MAPA"
		},
		new TAyudaElem
		{
			idElem = 35,
			szTextoAyuda = "SELECCION_DE_COMANDOS"
		},
		new TAyudaElem
		{
			idElem = 124,
			szTextoAyuda = "SELECCION_DE_COMANDOS"
		},
		new TAyudaElem
		{
			idElem = 125,
			szTextoAyuda = "SELECCION_DE_COMANDOS"
		},
		new TAyudaElem
		{
			idElem = 126,
			szTextoAyuda = "SELECCION_DE_COMANDOS"
		},
		new TAyudaElem
		{
			idElem = 79,
			szTextoAyuda = "INTERFAZ"
		},
		new TAyudaElem
		{
			idElem = 80,
			szTextoAyuda = "INTERFAZ"
		},
		new TAyudaElem
		{
			idElem = 123,
			szTextoAyuda = "INTERFAZ"
		},
		new TAyudaElem
		{
			idElem = 38,
			szTextoAyuda = "ARROJAR_BOTELLA"
		},
		new TAyudaElem
		{
			idElem = 159,
			szTextoAyuda = "ARROJAR_BOTELLA"
		},
		new TAyudaElem
		{
			idElem = 74,
			szTextoAyuda = "TRAMPA_GARFIO"
		},
		new TAyudaElem
		{
			idElem = 66,
			szTextoAyuda = "MOLOTOV"
		},
		new TAyudaElem
		{
			idElem = 155,
			szTextoAyuda = "BOMBA_HUMO"
		},
		new TAyudaElem
		{
			idElem = 139,
			szTextoAyuda = "LATA_COMIDA"
		},
		new TAyudaElem
		{
			idElem = 47,
			szTextoAyuda = "LANZALLAMAS"
		},
		new TAyudaElem
		{
			idElem = -1,
			szTextoAyuda = null
		}
	};

	private static readonly TAyudaArea[] TABLA_AYUDA_AREA = new TAyudaArea[]
	{
		new TAyudaArea
		{
			idArea = 0,
			szTextoAyuda = null
		},
		new TAyudaArea
		{
			idArea = 1,
			szTextoAyuda = null
		},
		new TAyudaArea
		{
			idArea = 2,
			szTextoAyuda = null
		},
		new TAyudaArea
		{
			idArea = 3,
			szTextoAyuda = null
		},
		new TAyudaArea
		{
			idArea = 4,
			szTextoAyuda = "ESCALAR"
		},
		new TAyudaArea
		{
			idArea = 5,
			szTextoAyuda = null
		},
		new TAyudaArea
		{
			idArea = -1,
			szTextoAyuda = null
		}
	};

	/// <summary>
	/// The suit branch of ObtenerAyudaBicho reads this array by fixed position, so reordering these
	/// three strings changes which suit gets which key.
	/// </summary>
	private static readonly string[] TTablaTrajesEspeciales = new string[]
	{
		"SEDUCCION",
		"FRIO",
		"TRAJE_BUCEO"
	};
}
