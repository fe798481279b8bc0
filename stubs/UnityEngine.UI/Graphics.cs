// Stand-in for UnityEngine.UI (Unity UI): Graphic, MaskableGraphic, Image, RawImage, Text, Mask; they hold their state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;

		// Nothing is drawn, so there is no mesh or material to rebuild.
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] bool m_FillClockwise = true;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }

		// Sizes the rect to the sprite's pixel size.
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get => m_Texture; set => m_Texture = value; }

	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public Font font { get => m_Font; set => m_Font = value; }
	}

	public class Mask : UIBehaviour
	{
		[SerializeField] bool m_ShowMaskGraphic = true;
		public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
	}
}
