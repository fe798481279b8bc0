/*
 * Adds debug level values and three posture heights to the shared constant class.
 */
using UnityEngine;

internal static partial class DefineConstants
{
	/// <summary>
	/// Levels two to five are single bits; level one sets none.
	/// </summary>
	public const int NIVEL1_INFODEBUGANIMADOR = 0;

	public const int NIVEL2_INFODEBUGANIMADOR = 4;

	public const int NIVEL3_INFODEBUGANIMADOR = 8;

	public const int NIVEL4_INFODEBUGANIMADOR = 16;

	public const int NIVEL5_INFODEBUGANIMADOR = 32;

	public const float AP_TUMBADO = 20f;

	public const float AP_ARRODILLADO = 35f;

	public const float AP_DE_PIE = 50f;
}
