/*
 * Maps each walk variation to the movement, idle and turning modes used for it, and maps variation
 * names to their numbers. The getters index TablaVariacionesAndar directly by variation number, so
 * its row order must match the EVariacionesAndar values. GetVariacionAndarString looks a name up
 * in the second table and falls back to VARIACION_ANDAR_NORMAL when nothing matches.
 */
using UnityEngine;

/// <summary>
/// One row of modes per variation: forward modes for walking and running, the idle mode, and turns
/// of 90 and 180 degrees both while moving and while stopped.
/// </summary>
public class TipoVariacionesAndar
{
    public TModoAvance ModoAvanceAndar;
    public TModoAvance ModoAvanceCorrer;
    public TModoQuieto ModoQuieto;
	public TModoGiro ModoGiro90;
    public TModoGiro ModoGiro180;

    public TModoGiro ModoGiroParado90;
    public TModoGiro ModoGiroParado180;
}

/// <summary>
/// Pairs a variation number with its name as written in data, for lookup by
/// GetVariacionAndarString.
/// </summary>
public class TVariacionesAndarString
{
	public uint uVariacion;
	public string szVariacion;
}

public class ClassVariacionesAndar
{
	/// <summary>
	/// Seven rows indexed by variation number. Only the first row has turning-while-stopped modes;
	/// every other row uses MG_NINGUNO there. The CON_CAJA_PUERTO row uses MG_NINGUNO for every
	/// turn, and it shares MA_CORRIENDO for running with the NORMAL, MARCIAL and PRESO rows.
	/// </summary>
	static TipoVariacionesAndar[] TablaVariacionesAndar =
	{
		// VARIACION_ANDAR_NORMAL
		new TipoVariacionesAndar() {
			ModoAvanceAndar = TModoAvance.MA_ANDANDO, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO, ModoQuieto = TModoQuieto.MQ_DE_PIE,
			ModoGiro90 = TModoGiro.MG_ANDANDO_90, ModoGiro180 = TModoGiro.MG_ANDANDO_180, ModoGiroParado90 = TModoGiro.MG_PARADO_90, ModoGiroParado180 = TModoGiro.MG_PARADO_180
		},
		// VARIACION_ANDAR_LINTERNA
		new TipoVariacionesAndar() 
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_LINTERNA, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO_LINTERNA, ModoQuieto = TModoQuieto.MQ_DE_PIE_CON_LINTERNA,
			ModoGiro90 = TModoGiro.MG_ANDANDO_90, ModoGiro180 = TModoGiro.MG_ANDANDO_180, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		},
		// VARIACION_ANDAR_DETECTOR
		new TipoVariacionesAndar() 
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_DETECTOR, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO_DETECTOR, ModoQuieto = TModoQuieto.MQ_DE_PIE_DETECTOR,
			ModoGiro90 = TModoGiro.MG_CON_DETECTOR_90, ModoGiro180 = TModoGiro.MG_CON_DETECTOR_180, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		},
		// VARIACION_ANDAR_AMENAZANTE
		new TipoVariacionesAndar()
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_AMENAZANTE, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO_AMENAZANTE, ModoQuieto = TModoQuieto.MQ_DE_PIE_AMENAZANTE,
			ModoGiro90 = TModoGiro.MG_AMENAZANTE_90, ModoGiro180 = TModoGiro.MG_AMENAZANTE_180, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		},
		// VARIACION_ANDAR_CON_CAJA_PUERTO
		new TipoVariacionesAndar()
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_CON_CAJA_PUERTO, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO, ModoQuieto = TModoQuieto.MQ_DE_PIE_CON_CAJA_PUERTO,
			ModoGiro90 = TModoGiro.MG_NINGUNO, ModoGiro180 = TModoGiro.MG_NINGUNO, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		},
		// VARIACION_ANDAR_MARCIAL
		new TipoVariacionesAndar()
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_MARCIAL, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO, ModoQuieto = TModoQuieto.MQ_DE_PIE,
			ModoGiro90 = TModoGiro.MG_MARCIAL_90, ModoGiro180 = TModoGiro.MG_MARCIAL_180, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		},
		// VARIACION_ANDAR_PRESO
		new TipoVariacionesAndar()
		{
			ModoAvanceAndar = TModoAvance.MA_ANDANDO_PRESO, ModoAvanceCorrer = TModoAvance.MA_CORRIENDO, ModoQuieto = TModoQuieto.MQ_PRESO,
			ModoGiro90 = TModoGiro.MG_ANDANDO_90, ModoGiro180 = TModoGiro.MG_ANDANDO_180, ModoGiroParado90 = TModoGiro.MG_NINGUNO, ModoGiroParado180 = TModoGiro.MG_NINGUNO
		}
	};

	/// <summary>
	/// Names equal the enum member names. Because uVariacion is stored explicitly, this table's
	/// order need not follow the enum, but it must hold at least NUM_VARIACIONES_ANDAR entries,
	/// since the lookup loop reads that many.
	/// </summary>
	static TVariacionesAndarString[] TablaVariacionesAndarString =
	{
		// VARIACION_ANDAR_NORMAL
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_NORMAL, szVariacion = "VARIACION_ANDAR_NORMAL"
		},
		// VARIACION_ANDAR_LINTERNA
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_LINTERNA, szVariacion = "VARIACION_ANDAR_LINTERNA"
		},
		// VARIACION_ANDAR_DETECTOR
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_DETECTOR, szVariacion = "VARIACION_ANDAR_DETECTOR"
		},
		// VARIACION_ANDAR_AMENAZANTE
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_AMENAZANTE, szVariacion = "VARIACION_ANDAR_AMENAZANTE"
		},
		// VARIACION_ANDAR_CON_CAJA_PUERTO
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_CON_CAJA_PUERTO, szVariacion = "VARIACION_ANDAR_CON_CAJA_PUERTO"
		},
		// VARIACION_ANDAR_MARCIAL
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_MARCIAL, szVariacion = "VARIACION_ANDAR_MARCIAL"
		},
		// VARIACION_ANDAR_PRESO
		new TVariacionesAndarString() {
			uVariacion = (uint)EVariacionesAndar.VARIACION_ANDAR_PRESO, szVariacion = "VARIACION_ANDAR_PRESO"
		}
	};

	/// <summary>
	/// uVariacion must be below the table length of seven rows or the array access throws
	/// IndexOutOfRangeException; the same holds for every getter below.
	/// </summary>
	public static TModoAvance GetMAndarVariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoAvanceAndar;
	}

	public static TModoAvance GetMCorrerVariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoAvanceCorrer;
	}

	public static TModoQuieto GetMQuietoVariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoQuieto;
	}

	public static TModoGiro GetMGiro90VariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoGiro90;
	}

	public static TModoGiro GetMGiro180VariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoGiro180;
	}

	/// <summary>
	/// Returns MG_PARADO_90 only for the first row; every other row answers MG_NINGUNO, and the
	/// 180-degree getter below behaves the same way.
	/// </summary>
	public static TModoGiro GetMGiroParado90VariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoGiroParado90;
	}

	public static TModoGiro GetMGiroParado180VariacionAndar(uint uVariacion)
	{
		return TablaVariacionesAndar[uVariacion].ModoGiroParado180;
	}

	/// <summary>
	/// Compares szVariacion with each stored name through Base.stricmp and returns the number
	/// stored with the first match. When no name matches, the result is VARIACION_ANDAR_NORMAL.
	/// </summary>
	public static uint GetVariacionAndarString(string szVariacion)
	{
		uint uRes = (uint) EVariacionesAndar.VARIACION_ANDAR_NORMAL;
		for(uint i = 0; i < (uint)EVariacionesAndar.NUM_VARIACIONES_ANDAR; i++)
		{
			if(Base.stricmp(szVariacion, TablaVariacionesAndarString[i].szVariacion) == 0)
			{
				uRes = TablaVariacionesAndarString[i].uVariacion;
				// Setting i to the count ends the loop after this pass, so the first match wins.
				i = (uint)EVariacionesAndar.NUM_VARIACIONES_ANDAR;
			}
		}

		return uRes;
	}
}
