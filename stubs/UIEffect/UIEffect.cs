// Stand-in for UIEffect (Coffee.UIExtensions): the effect components hold their settings; nothing is drawn.
using UnityEngine;

namespace Coffee.UIExtensions
{
	public class UIEffect : MonoBehaviour
	{
		[SerializeField] [Range(0, 1)] float m_EffectFactor = 1;
		[SerializeField] [Range(0, 1)] float m_ColorFactor = 1;
		[SerializeField] Color m_EffectColor = Color.white;

		public float effectFactor
		{
			get { return m_EffectFactor; }
			set { m_EffectFactor = Mathf.Clamp01(value); }
		}

		public float colorFactor
		{
			get { return m_ColorFactor; }
			set { m_ColorFactor = Mathf.Clamp01(value); }
		}

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}
	}

	// A shine that sweeps across the graphic: Play runs effectFactor from 0 to 1 over duration seconds.
	public class UIShiny : MonoBehaviour
	{
		[SerializeField] [Range(0, 1)] float m_EffectFactor = 0;
		[SerializeField] float m_Duration = 1;
		bool m_Playing;

		public void Play(bool fromStart = true)
		{
			if (fromStart)
				m_EffectFactor = 0;
			m_Playing = true;
		}

		void Update()
		{
			if (!m_Playing)
				return;
			m_EffectFactor = m_Duration > 0 ? Mathf.Min(1, m_EffectFactor + Time.deltaTime / m_Duration) : 1;
			if (m_EffectFactor >= 1)
				m_Playing = false;
		}
	}
}
