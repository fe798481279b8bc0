// Stand-in for UnityEngine.UI (Unity UI): Graphic, MaskableGraphic, Image, RawImage, Text, Mask; they hold their state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public virtual Texture mainTexture => null;

		// Nothing is drawn, so there is no mesh or material to rebuild.
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] Sprite m_Sprite;
		Sprite m_OverrideSprite;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] bool m_FillClockwise = true;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set => m_OverrideSprite = value; }
		public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
		public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

		// Sizes the rect to the sprite's pixel size.
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get => m_Texture; set => m_Texture = value; }
		public override Texture mainTexture => m_Texture;

	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;
		[SerializeField] bool m_RichText = true;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public Font font { get => m_Font; set => m_Font = value; }
	}

	public class Mask : UIBehaviour
	{
		[SerializeField] bool m_ShowMaskGraphic = true;
		public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
	}
}
