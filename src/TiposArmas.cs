/// <summary>
/// Converts weapon creature types to weapon types and back, over the same eight pairs.
/// TPB_RIFLEFRANCO pairs with ARMA_RIFLE and TPB_RIFLE with ARMA_RIFLECORTO. Unlisted inputs give
/// ARMA_NINGUNA or TPB_NULL.
/// </summary>
public class TiposArmas
{
	public static TTipoArma GetTipoArmaPorTipoBicho(TipoBicho TpBicho)
	{
		TTipoArma result = TTipoArma.ARMA_NINGUNA;
		switch (TpBicho)
		{
		case TipoBicho.TPB_PISTOLA:
			result = TTipoArma.ARMA_PISTOLA;
			break;
		case TipoBicho.TPB_RIFLEFRANCO:
			result = TTipoArma.ARMA_RIFLE;
			break;
		case TipoBicho.TPB_RIFLE:
			result = TTipoArma.ARMA_RIFLECORTO;
			break;
		case TipoBicho.TPB_METRALLETA:
			result = TTipoArma.ARMA_METRALLETA;
			break;
		case TipoBicho.TPB_ARPON:
			result = TTipoArma.ARMA_ARPON;
			break;
		case TipoBicho.TPB_LANZALLAMAS:
			result = TTipoArma.ARMA_LANZALLAMAS;
			break;
		case TipoBicho.TPB_BAZOOKA:
			result = TTipoArma.ARMA_BAZOOKA;
			break;
		case TipoBicho.TPB_TIRACHINAS:
			result = TTipoArma.ARMA_TIRACHINAS;
			break;
		}
		return result;
	}

	public static TipoBicho GetTipoBichoPorTipoArma(TTipoArma TpArma)
	{
		TipoBicho result = TipoBicho.TPB_NULL;
		switch (TpArma)
		{
		case TTipoArma.ARMA_PISTOLA:
			result = TipoBicho.TPB_PISTOLA;
			break;
		case TTipoArma.ARMA_RIFLE:
			result = TipoBicho.TPB_RIFLEFRANCO;
			break;
		case TTipoArma.ARMA_RIFLECORTO:
			result = TipoBicho.TPB_RIFLE;
			break;
		case TTipoArma.ARMA_METRALLETA:
			result = TipoBicho.TPB_METRALLETA;
			break;
		case TTipoArma.ARMA_ARPON:
			result = TipoBicho.TPB_ARPON;
			break;
		case TTipoArma.ARMA_LANZALLAMAS:
			result = TipoBicho.TPB_LANZALLAMAS;
			break;
		case TTipoArma.ARMA_BAZOOKA:
			result = TipoBicho.TPB_BAZOOKA;
			break;
		case TTipoArma.ARMA_TIRACHINAS:
			result = TipoBicho.TPB_TIRACHINAS;
			break;
		}
		return result;
	}
}
