/// <summary>
/// Expression icons over a creature (Anim_SetPegoteExpresion), numbered as TiposPegoteExpresion's
/// table: 0 none, 21 exclamation, 22 question mark, 23 surprise, 24 dazed, 25 sleeping. The dog is
/// furious with the exclamation, dazed when stunned, and puzzled while it follows footsteps.
/// </summary>
public enum TPegoteObjetos
{
	PO_NULO = 0,
	PO_DOBERMAN_FURIOSO = 21,
	PO_GENERICO_INTERGOGATORIO = 22,
	PO_DOBERMAN_HUELE = 22,
	PO_GENERICO_NUMEROS = 24,
	PO_DOBERMAN_DURMIENDO = 25
}
