
/// <summary>
/// Initialises the lookup tables of sixteen registries in a fixed sequence from one static entry
/// point.
/// </summary>
public class Registros
{
	public static void InicializaRegistros()
	{
		RegistroAcUsuario.InicializaTablaRegistroAcUsuario();
		RegistroAcScript.InicializaTablaRegistroAcScript();
		RegistroAccion.InicializaTablaRegistroAccion();
		RegistroAnimadores.InicializaTablaRegistroAnimador();
		RegistroArea.InicializaTablaRegistroArea();
		RegistroCompor.InicializaTablaRegistroCompor();
		RegistroEntes.InicializaTablaRegistroEnte();
		RegistroFiltrosAnimador.InicializaTablaRegistroFiltroAnimador();
		RegistroMotores.InicializaTablaRegistroMotor();
		RegistroOidos.InicializaTablaRegistroOido();
		RegistroOlfatos.InicializaTablaRegistroOlfato();
		RegistroVistas.InicializaTablaRegistroVista();
		RegistroVolColision.InicializaTablaRegistroVolColision();
		RegistroZonaSeleccion.InicializaTablaRegistroZonaSeleccion();
		// Int_RegistroCondiciones is the table that CCondicion.RegistroCreate and RegistroName use
		// to create and name conditions by type string.
		Int_RegistroCondiciones.InicializaTablaRegistroCondicion();
		Int_RegistroOperaciones.InicializaTablaRegistroOperacion();
	}
}
