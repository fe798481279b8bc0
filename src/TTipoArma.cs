//-------------------------------------------------------
public enum TTipoArma
{
	/// <summary>
	/// Zero and the default; NUM_ARMAS below equals 9, a count that includes this member.
	/// </summary>
	ARMA_NINGUNA,
	ARMA_PISTOLA,
	ARMA_RIFLE,
	ARMA_RIFLECORTO,
	ARMA_METRALLETA,
	ARMA_ARPON,
	ARMA_LANZALLAMAS,
	ARMA_BAZOOKA,
	ARMA_TIRACHINAS,
	NUM_ARMAS
};

//-------------------------------------------------------
