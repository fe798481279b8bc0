using velrevel.acc;
using velrevel.ani;
using velrevel.are;
using velrevel.bicho;
using velrevel.cmp;
using velrevel.dis;
using velrevel.ent;
using velrevel.ldr;
using velrevel.mcfg;
using velrevel.mnd;
using velrevel.mus;
using velrevel.opt;
using velrevel.prim;
using velrevel.spr;
using velrevel.tools;
using velrevel.tra;
using velrevel.vid;

public class Registros
{
	/// <summary>
	/// Fills every registry table in one pass; it has to run before anything asks a registry to
	/// create an object by name, such as CCondicion.RegistroCreate.
	/// </summary>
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
		Int_RegistroCondiciones.InicializaTablaRegistroCondicion();
		Int_RegistroOperaciones.InicializaTablaRegistroOperacion();
	}
}
