/// <summary>
/// Plain data record: a waiting flag, a type, text, two windows, a command and parameters.
/// </summary>
public class TConfirmacion
{
	public bool bEsperandoConfirmacion;
	public uint uTipoConfirmacion;
	public string pszTexto;
	public V_CVentana pVentanaConfirmar;
	public V_CVentana pVentanaOrigen;
	public uint uComandoConfirmar;
	public uint uParamsConfirmar;
};
