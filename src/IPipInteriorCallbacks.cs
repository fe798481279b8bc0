/// <summary>
/// What a scenario's interior does around the pip interior camera's render (Pip.m_interiorCallbacks,
/// set through PipManager.SetCameraCallbacks): get ready before it and restore the main view after.
/// </summary>
public interface IPipInteriorCallbacks
{
	void PipInteriorPreRender();

	void PipInteriorPostRender();
}
