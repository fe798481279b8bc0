/// <summary>
/// Anything the silhouette code can outline: ModelRender for 3D models and SpriteInstance for
/// sprites. CVisualGraficoSpriteSilueta drives it through these four calls.
/// </summary>
public interface OutlineRenderObject
{
	void SetOutline(OutlineType aSetting);

	void SetOutlineGradient(int aHeight);

	void SetOutlineStrength(float aStrength);

	void SetOutlineColor(float aR, float aG, float aB);
}
