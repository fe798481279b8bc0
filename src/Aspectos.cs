/// <summary>
/// Translates in both directions between the text names of character appearances and TipoAspecto
/// values, using one static table of name/value pairs. Both lookups scan the table linearly from
/// the start and return the first match. A name that is not found yields ASPECTO_DEFAULT. A value
/// that is not found yields the fixed text "Aspecto Indefinido".
/// </summary>
public static class Aspectos
{
	/// <summary>
	/// Returns the aspect whose table name compares equal to pNombre, where a zero result from
	/// Base.stricmp counts as a match. The fallback is ASPECTO_DEFAULT, which is also what
	/// "Default" maps to, so a caller cannot tell an unknown name from an explicit "Default".
	/// </summary>
	public static TipoAspecto GetTipoAspectoPorNombre(string pNombre)
	{
		// The bound 51 equals the number of rows in TablaRegistroAspectos. Adding a row means
		// raising this bound and the one in GetNombreAspectoPorTipo, or the new row is never
		// reached. Removing a row without lowering them makes the index run past the array.
		for (int i = 0; i < 51; i++)
		{
			if (Base.stricmp(pNombre, TablaRegistroAspectos[i].pszNombre) == 0)
			{
				return TablaRegistroAspectos[i].Aspecto;
			}
		}
		return TipoAspecto.ASPECTO_DEFAULT;
	}

	/// <summary>
	/// Reverse lookup: returns the stored name of the first row holding Aspecto, exactly as written
	/// in the table. For example, ASPECTO_SS gives "ss" in lower case.
	/// </summary>
	public static string GetNombreAspectoPorTipo(TipoAspecto Aspecto)
	{
		for (int i = 0; i < 51; i++)
		{
			if (TablaRegistroAspectos[i].Aspecto == Aspecto)
			{
				return TablaRegistroAspectos[i].pszNombre;
			}
		}
		// Any value without a row, such as a TipoAspecto missing from the table, gets this fixed
		// label rather than null.
		return "Aspecto Indefinido";
	}

	/// <summary>
	/// One table row: a text name and the aspect it selects.
	/// </summary>
	private class RegistroAspecto
	{
		public string pszNombre;

		public TipoAspecto Aspecto;
	}

	/// <summary>
	/// Each TipoAspecto listed here appears once and every name is distinct, so both lookups are
	/// one-to-one over these rows. Names mix upper and lower case, such as "ss" and "japofranco",
	/// and name matching depends entirely on Base.stricmp.
	/// </summary>
	private static Aspectos.RegistroAspecto[] TablaRegistroAspectos = new Aspectos.RegistroAspecto[]
	{
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Default",
			Aspecto = TipoAspecto.ASPECTO_DEFAULT
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Quemado",
			Aspecto = TipoAspecto.ASPECTO_QUEMADO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Colgando",
			Aspecto = TipoAspecto.ASPECTO_COLGANDO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Nieve",
			Aspecto = TipoAspecto.ASPECTO_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Buzo",
			Aspecto = TipoAspecto.ASPECTO_BUZO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Seductor",
			Aspecto = TipoAspecto.ASPECTO_SEDUCTOR
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Oficinista",
			Aspecto = TipoAspecto.ASPECTO_OFICINISTA
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "China",
			Aspecto = TipoAspecto.ASPECTO_CHINA
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Preso",
			Aspecto = TipoAspecto.ASPECTO_PRESO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Marinero",
			Aspecto = TipoAspecto.ASPECTO_MARINERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "NieveAli",
			Aspecto = TipoAspecto.ASPECTO_NIEVE_ALIADO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Oficinistaale",
			Aspecto = TipoAspecto.ASPECTO_OFICINISTA_ALE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Metrallero",
			Aspecto = TipoAspecto.ASPECTO_METRALLERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Fusilero",
			Aspecto = TipoAspecto.ASPECTO_FUSILERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Francotirador",
			Aspecto = TipoAspecto.ASPECTO_FRANCOTIRADOR
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Cabo",
			Aspecto = TipoAspecto.ASPECTO_CABO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Oficial",
			Aspecto = TipoAspecto.ASPECTO_OFICIAL
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Mecanico",
			Aspecto = TipoAspecto.ASPECTO_MECANICO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Sanitario",
			Aspecto = TipoAspecto.ASPECTO_SANITARIO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Almirante",
			Aspecto = TipoAspecto.ASPECTO_ALMIRANTE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "OficialSS",
			Aspecto = TipoAspecto.ASPECTO_OFICIAL_SS
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ss",
			Aspecto = TipoAspecto.ASPECTO_SS
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Coronel",
			Aspecto = TipoAspecto.ASPECTO_CORONEL
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Granadero",
			Aspecto = TipoAspecto.ASPECTO_GRANADERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "MetralleroJ",
			Aspecto = TipoAspecto.ASPECTO_METRALLERO_JAPO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "FusileroJ",
			Aspecto = TipoAspecto.ASPECTO_FUSILERO_JAPO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japofranco",
			Aspecto = TipoAspecto.ASPECTO_FRANCOTIRADOR_JAPO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "CaboJ",
			Aspecto = TipoAspecto.ASPECTO_CABO_JAPO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "OficialJ",
			Aspecto = TipoAspecto.ASPECTO_OFICIAL_JAPO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Japoraso",
			Aspecto = TipoAspecto.ASPECTO_JAPO_RASO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japoinfante",
			Aspecto = TipoAspecto.ASPECTO_JAPO_INFANTE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japomarinero",
			Aspecto = TipoAspecto.ASPECTO_JAPO_MARINERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japomecanico",
			Aspecto = TipoAspecto.ASPECTO_JAPO_MECANICO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japopiloto",
			Aspecto = TipoAspecto.ASPECTO_JAPO_PILOTO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japovigia",
			Aspecto = TipoAspecto.ASPECTO_JAPO_VIGIA
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "canionero",
			Aspecto = TipoAspecto.ASPECTO_JAPO_CANIONERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japocarcelero",
			Aspecto = TipoAspecto.ASPECTO_JAPO_CARCELERO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ignifugo",
			Aspecto = TipoAspecto.ASPECTO_JAPO_IGNIFUGO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japocurrito",
			Aspecto = TipoAspecto.ASPECTO_JAPO_CURRITO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "japocasco",
			Aspecto = TipoAspecto.ASPECTO_JAPO_CASCO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "MetralleroN",
			Aspecto = TipoAspecto.ASPECTO_METRALLERO_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "CaboHielo",
			Aspecto = TipoAspecto.ASPECTO_CABO_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "OficialN",
			Aspecto = TipoAspecto.ASPECTO_OFICIAL_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "FrancotHielo",
			Aspecto = TipoAspecto.ASPECTO_FRANCOTIRADOR_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "FusiHielo",
			Aspecto = TipoAspecto.ASPECTO_FUSILERO_NIEVE
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "Posado",
			Aspecto = TipoAspecto.ASPECTO_POSADO
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ParedRota_LN",
			Aspecto = TipoAspecto.ASPECTO_PAREDROTA_LN
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ParedRota_LB",
			Aspecto = TipoAspecto.ASPECTO_PAREDROTA_LB
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ParedRota_PU",
			Aspecto = TipoAspecto.ASPECTO_PAREDROTA_PU
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ParedRota_PD",
			Aspecto = TipoAspecto.ASPECTO_PAREDROTA_PD
		},
		new Aspectos.RegistroAspecto
		{
			pszNombre = "ParedRota_BM",
			Aspecto = TipoAspecto.ASPECTO_PAREDROTA_BM
		}
	};
}
