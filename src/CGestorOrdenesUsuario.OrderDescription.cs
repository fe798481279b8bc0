/*
 * Declares a nested, behavior-free descriptor for a user order: its literal, a verb typed through
 * the alias above, a mode flag, which union field its data uses, a modifier and a description with
 * a parameter-string length.
 */
using TOrdenUsuario_Verbo = TOrdenUsuario.Verbo.Val;

public partial class CGestorOrdenesUsuario
{
	private class TDescOrden
	{
		public enum TModificador
		{
			MOD_NADA = 0,
			MOD_SIN_SECTOR_POS = 1,
			MOD_PUEDE_BICHO_NULL = 2
		}

		public string pszLit;
		public TOrdenUsuario_Verbo Verbo;
		public bool bModo;
		public TCampoUnion CampoUnion;
		public TModificador Modificador;
		public string pszDesc;
		public uint uLenStrParams;

		public enum TCampoUnion
		{
			CU_NINGUNA = 0,
			CU_POS = 1,
			CU_BICHO = 2,
			CU_DUMMY = 3,
			CU_ANGULO = 4,
			CU_INFOVALLAINTERESANTE = 5,
			CU_INFORATON = 6,
			CU_INFOTECLADO = 7,
			CU_INFOPARED = 8,
			CU_INFOACCESOAFACHADA = 9,
			CU_INFOACCESOAFACHADADESDECABLE = 10,
			CU_INFOACCESOAFACHADADESDEVALLA = 11,
			CU_INFOPOSICIONES = 12,
			CU_INFOSOLTAR = 13,
			CU_INFOINTERCAMBIAR = 14,
			CU_INFOCOLOCAR = 15,
			CU_INFOMOVERSEPORFACHADA = 16,
			CU_PREGUNTAINTERROGATORIO = 17,
			CU_INFODOBLEBICHO = 18,
			CU_INFOOBJETO = 19,
			CU_INFOCARGARTRAMPA = 20,
			CU_INFOMENSAJEENTREJUGADORES = 21,
			CU_INFOEVENTO = 22,
			/// <summary>
			/// Each name from here on is an alias for a CU_ value. Members without an explicit
			/// value take the previous value plus one, so Dummy follows Bicho=2 as 3, and
			/// InfoTeclado through InfoObjeto run from 7 to 19, matching CU_INFOTECLADO to
			/// CU_INFOOBJETO.
			/// </summary>
			Nada = 0,
			Bicho = 2,
			Dummy,
			Posicion = 1,
			InfoRaton = 6,
			InfoTeclado,
			InfoPared,
			InfoAccesoAFachada,
			InfoAccesoAFachadaDesdeCable,
			InfoAccesoAFachadaDesdeValla,
			InfoPosiciones,
			InfoSoltar,
			InfoIntercambiar,
			InfoColocar,
			InfoMoversePorFachada,
			PreguntaInterrogatorio,
			InfoDobleBicho,
			InfoObjeto,
			Angulo = 4,
			InfoVallaInteresante = 5,
			InfoCargarTrampa = 20,
			InfoMensajeEntreJugadores = 21,
			Evento = 22
		}
	};
}
