/// <summary>
/// Script data kinds on uint: simple kinds run 0–10 and list kinds 11–20, so a value v is a list
/// kind when 11 ≤ v &lt; 21. TDS_CANT_TIPOS is 21, while TDS_CANT_TIPOS_TABLA is fixed at 22.
/// TDS_PRIM_TIPO_LISTA shares 11 with TDS_LISTA_POSPREDEF, so ToString may print either name.
/// </summary>
public enum TTipoDatoScript : uint
{
	TDS_ETIQUETA		= 0,
	TDS_CADENA			= 1,
	TDS_NUMERO			= 2,
	TDS_ANGULO			= 3,
	TDS_POSXYZESC		= 4,
	TDS_POSPREDEF		= 5,
	TDS_ESTADOLOGICO	= 6,
	TDS_BOOL			= 7,
	TDS_BICHO			= 8,
	TDS_MIEMBRO			= 9,
	TDS_FLAGSREACT		= 10,

	TDS_LISTA_POSPREDEF = 11,
	TDS_LISTA_BICHOS	= 12,
	TDS_LISTA_MIEMBROS	= 13,
	TDS_LISTA_BOOL		= 14,
	TDS_LISTA_NUMEROS	= 15,
	TDS_LISTA_CADENAS	= 16,
	TDS_LISTA_POSXYZESC = 17,
	TDS_LISTA_ESTADOSLOGICOS = 18,
	TDS_LISTA_FLAGSREACT = 19,
	TDS_LISTA_MULTITIPOS = 20,

	TDS_CANT_TIPOS,
	TDS_CANT_TIPOS_TABLA = 22,

	TDS_PRIM_TIPO_LISTA = 11, // el primero que es lista
	TDS_CANT_TIPOS_LISTA = 10,
	TDS_CANT_TIPOS_SIMPLES = 11,
	TDS_INDEFINIDO = 0xffffffff,
	TDS_OBTENER_TIPO = 0xfffffffe
};
