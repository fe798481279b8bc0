/// <summary>
/// Flag numbers of a door's saved world modifications (CModifDatPostInit.GetFlagsPuerta) under the
/// names CComporPuerta uses: CModifDatPostInit's FP_ numbers.
/// </summary>
public enum EFlagPuerta
{
	EF_CERRADA_CON_CANDADO = CModifDatPostInit.FP_CANDADA,
	EF_CERRADA_CON_LLAVE = CModifDatPostInit.FP_CERRADA_CON_LLAVE,
	EF_BLOQUEADO = CModifDatPostInit.FP_BLOQUEADA,
	EF_INUTILIZADA = CModifDatPostInit.FP_INUTILIZADA
}
