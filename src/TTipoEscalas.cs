/// <summary>
/// Three kinds from 0 to 2; TE_NINGUNA comes last, so the default is TE_SIMPLE.
/// </summary>
public enum TTipoEscalas {
	TE_SIMPLE,
	TE_INTERESCENARIO,
	TE_NINGUNA
};
