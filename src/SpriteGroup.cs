/*
 * Asset holding a texture array, created from the Create menu under UI/SpriteGroup.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/SpriteGroup")]
public class SpriteGroup : ScriptableObject
{
	public Texture2D[] texture2D;
}
