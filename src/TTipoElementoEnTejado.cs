/// <summary>
/// Roof element kinds run from 0 to 3; ELEMENTO_NINGUNO is 0 and so the default.
/// </summary>
public enum TTipoElementoEnTejado
 {
	ELEMENTO_NINGUNO,
	ELEMENTO_VALLA,
	ELEMENTO_CANALON,
	ELEMENTO_SALIDA
 };
