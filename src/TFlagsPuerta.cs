/// <summary>
/// Flag numbers of a sliding door's saved world modifications (CModifDatPostInit.GetFlagsPuerta):
/// CModifDatPostInit's FP_ELECTRIFICABLE and FP_ELECTRIFICADA.
/// </summary>
public enum TFlagsPuerta
{
	pues_ElectrificableActiva = CModifDatPostInit.FP_ELECTRIFICABLE,
	pues_ElectrificableElectrificada = CModifDatPostInit.FP_ELECTRIFICADA
}
