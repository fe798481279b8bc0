/*
 * Adds six integer size limits to the shared DefineConstants class.
 */
using UnityEngine;

internal static partial class DefineConstants
{
	public const int KANJISIZEX = 12;

	public const int KANJISIZEY = 13;

	public const int QUESVIS_MAXVERTEX = 64;

	public const int QUESVIS_SEGMENTOSPARATROCEOCIRCULAR = 4;

	public const int QUESVIS_POLYSPARATROCEOCIRCULAR = 4;

	/// <summary>
	/// One more than the 4 segments.
	/// </summary>
	public const int QUESVIS_VERTICESPARATROCEOCIRCULAR = 5;
}
