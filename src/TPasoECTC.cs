/// <summary>
/// Steps of a German caught by a wire trap (CAlemanScript's CTC state), in the order its step switch
/// lists them: the trip, moving (lying), staying and the surprise.
/// </summary>
public enum TPasoECTC : uint
{
	CTC_COMPROBAR_COLISION,
	CTC_MOVERTE,
	CTC_ESTAR,
	CTC_SORPRENDERTE
}
