internal static partial class DefineConstants
{
	/// <summary>
	/// Name limits: 32 for 3D sequences, 60 in general.
	/// </summary>
	public const int MAX_SECUENCIA_ANIM3D_NAME = 32;

	public const int MAX_SECNAME = 60;

	public const int NUMUINTS = 2;

	/// <summary>
	/// Oxygen, effort and cold resistance all top out at 100.
	/// </summary>
	public const int MAX_OXIGENO = 100;

	public const int MAX_ESFUERZO = 100;

	public const int MAX_RESISTENCIAFRIO = 100;

	public const int MAX_CARACTERES = 2200;

	public const float RADIO_CHOQUE_PEATON = 12f;

	public const float OFFSETZ_ORDENACION_NADANDO = -50f;

	public const int MAX_LONG_TOKEN = 128;

	/// <summary>
	/// German speeds: walk 3, run 6, crawl and dive 1.3, swim 1.8, climb and scale 2.
	/// </summary>
	public const float VEL_ANDAR_ALEMAN = 3f;

	public const float VEL_CORRER_ALEMAN = 6f;

	public const float VEL_ARRASTRARSE_ALEMAN = 1.3f;

	public const float VEL_BUCEAR_ALEMAN = 1.3f;

	public const float VEL_NADAR_ALEMAN = 1.8f;

	public const float VEL_TREPAR_ALEMAN = 2f;

	public const float VEL_ESCALAR_ALEMAN = 2f;

	/// <summary>
	/// Rat speeds: 15 on land, 5 climbing and swimming, 9 swimming fast, 4 scaling; the land speed
	/// is three times the climbing one.
	/// </summary>
	public const float VELOCIDAD_RATA = 15f;

	public const float VELOCIDAD_RATA_TREPANDO = 5f;

	public const float VELOCIDAD_RATA_NADANDO = 5f;

	public const float VELOCIDAD_RATA_NADANDO_RAPIDO = 9f;

	public const float VELOCIDAD_RATA_ESCALANDO = 4f;

	public const float VELOCIDAD_COCODRILO = 6f;

	public const float VELOCIDAD_MORSA = 2.5f;

	public const float VELOCIDAD_PINGUINO = 2.5f;
}
