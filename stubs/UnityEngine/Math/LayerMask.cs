// Stand-in for UnityEngine (maths): LayerMask, a bit mask of the 32 layers and their names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// The engine's built-in layers. The project's own layers (8..31) come from its settings, which are not
		// here: each name gets the next free user layer the first time it is asked for.
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Names)
			{
				for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] == layerName) return i;
				for (int i = 8; i < s_Names.Length; i++) if (s_Names[i].Length == 0) { s_Names[i] = layerName; return i; }
			}
			return -1;
		}
	}
}
