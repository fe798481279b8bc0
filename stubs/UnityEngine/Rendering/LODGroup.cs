// Stand-in for UnityEngine (rendering): LODGroup. It keeps the forced level; nothing is drawn.
namespace UnityEngine
{
	public class LODGroup : Component
	{
		// -1 gives the level back to distance selection, as ForceLOD(-1) does in the engine.
		int m_forcedLOD = -1;

		public void ForceLOD(int index) { m_forcedLOD = index; }
	}
}
