/// <summary>
/// Mission kinds run from 0 to 2; TIPO_MISION_PRINCIPAL is explicitly 0 and so the default.
/// </summary>
public enum TTiposMisones {
    TIPO_MISION_PRINCIPAL = 0,
    TIPO_MISION_CHICHINABO,
    TIPO_MISION_TUTORIAL
}
