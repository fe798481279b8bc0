/*
 * Core sentinels, numeric limits, memory-manager masks and movement radii for the shared partial
 * DefineConstants class. Each member is const, so its value is compiled into every place that
 * reads it, and changing one means rebuilding all code that uses it.
 */
using UnityEngine;

internal static partial class DefineConstants
{
	/// <summary>
	/// uint.MaxValue (4294967295) marks an invalid value here and in the next entries; it has the
	/// same bits as int −1, while the signed fields below use −1 directly.
	/// </summary>
	public const uint NUM_INVALIDO_VAR_SCRIPT = uint.MaxValue;

	public const uint NUM_INVALIDO_SECUENCIA = uint.MaxValue;

	public const uint TICKS_NO_DEFINIDOS = uint.MaxValue;

	public const uint NUM_ESCENARIO_INVALIDO = uint.MaxValue;

	public const int NUM_INT_ZONA_INVALIDO = -1;

	public const uint CSB_POR_DEFECTO = 1u;

	/// <summary>
	/// All 32 bits set, against the default of bit 0 alone.
	/// </summary>
	public const uint CSB_TODOS_LOS_BICHOS = uint.MaxValue;

	public const int ESCENARIO_INVALIDO = -1;

	public const uint NUM_INVALIDO_SECUENCIALOG = uint.MaxValue;

	public const uint NUM_INVALIDO_FRAM = uint.MaxValue;

	public const uint UINT_MAX = uint.MaxValue;

	public const int INT_MAX = int.MaxValue;

	public const int BLOOD_NORMAL = 0;

	public const int BLOOD_UNDERWATER = 1;

	/// <summary>
	/// FLT_MAX equals float.MaxValue; FLT_MIN is the smallest positive normal float, far larger
	/// than C#'s float.Epsilon (about 1.4E-45), and unlike float.MinValue it is positive.
	/// </summary>
	public const float FLT_MAX = 3.40282347E+38f;

	public const float FLT_MIN = 1.17549435E-38f;

	public const int SUPPORT_LANGUAGE_PACKS = 1;

	public const int FORCE_GERMAN_ASSETS = 0;

	/// <summary>
	/// An int zero, not a null reference.
	/// </summary>
	public const int NULL = 0;

	public const int K = 1024;

	public const string CRLF = "\r\n";

	public const int NUMBLOQUES = 3;

	public const string MARCA_VAR_DIFFLEVELS = "<L@>";

	public const string ARCHIVO_EN_CD = "DATA2.PCK";

	public const int WND_FALSE = 0;

	public const int WND_TRUE = 1;

	public const string CLASSNAME = "COM2WINWIN";

	public const int NUMMAXXIMOVENTANASDIALOG = 20;

	public const int MARGENX = 40;

	public const int MARGENY = 60;

	public const int MAXFICHERO = 260;

	public const int MAP_MAX_VERTS_PER_SECTOR = 20;

	public const int MAXNAME = 32;

	public const float CERCANIA_LAMBDA_PARED = 0.01f;

	public const int TAMANO_INICIAL_CJTO_DINAMICO = 8;

	public const int TAMANO_CRECIMIENTO_CJTO_DINAMICO = 4;

	/// <summary>
	/// The ten masks put the values 1 to 10 in the top four bits (0x10000000 to 0xA0000000) with
	/// the low 28 bits clear; from 0x80000000 on they exceed int.MaxValue and so are uint. They are
	/// not single bits: 0x30000000 is 0x10000000 | 0x20000000.
	/// </summary>
	public const int MASCARA_GESTORMEM_PRINCIPAL = 268435456;

	public const int MASCARA_GESTORMEM_TEMPORALCARGAMISION = 536870912;

	public const int MASCARA_GESTORMEM_PATHTOOL = 805306368;

	public const int MASCARA_GESTORMEM_SCRIPT = 1073741824;

	public const int MASCARA_GESTORMEM_VISUALDINAMICO = 1342177280;

	public const int MASCARA_GESTORMEM_CACHE = 1610612736;

	public const int MASCARA_GESTORMEM_MATERIALMODELOSSOMBRAS = 1879048192;

	public const uint MASCARA_GESTORMEM_ESCENARIO = 2147483648u;

	public const uint MASCARA_GESTORMEM_CAMARA = 2415919104u;

	public const uint MASCARA_GESTORMEM_GEOMETRIAS = 2684354560u;

	public const int WORD_LEN = 2;

	public const int MAX_NOMBRE_SEC = 32;

	public const int MAX_NOMBRE_NODO = 64;

	/// <summary>
	/// Every movement radius is 12 except the shark's 50.
	/// </summary>
	public const float TMOV_ALIADO_RADIO = 12f;

	public const float TMOV_ALIADO_BUCEANDO_RADIO = 12f;

	public const float TMOV_ALIADO_NADANDO_RADIO = 12f;

	public const float TMOV_ALIADO_ANFIBIO_RADIO = 12f;

	public const float TMOV_ALIADO_AGACHADO_RADIO = 12f;

	public const float TMOV_CADAVER_RADIO = 12f;

	public const float TMOV_ALEMAN_RADIO = 12f;

	public const float TMOV_ALEMAN_BUCEANDO_RADIO = 12f;

	public const float TMOV_ALEMAN_NADANDO_RADIO = 12f;

	public const float TMOV_ALEMAN_ANFIBIO_RADIO = 12f;

	public const float TMOV_TIBURON_RADIO = 50f;
}
