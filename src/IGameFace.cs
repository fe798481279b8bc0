/// <summary>
/// A HUD face of an allied character that GameHudFaces drives: appearance changes and the face
/// animations, each for the character it names.
/// </summary>
public interface IGameFace
{
	void AppearanceChanged(IdAliado.Val aCharacterId, TAspectosCaras3D anAppearance);

	float GetAnimationDuration(IdAliado.Val aCharacterId, FaceAnimationIndex anAnimationIndex);

	bool IsPlayingAnimation(IdAliado.Val aCharacterId);

	void PlayAnimation(IdAliado.Val aCharacterId, FaceAnimationIndex anAnimationIndex);

	void StopAnimation(IdAliado.Val aCharacterId);
}
