using UnityEngine;

namespace FFBase
{
	/// <summary>
	/// A slider whose value is set at once through value, or moved there over m_Duration seconds of
	/// unscaled time through SetValue; it shows the value on its progress bar.
	/// </summary>
	public class TweenSlider : MonoBehaviour
	{
		[SerializeField]
		private UIProgressBar m_Bar;
		[SerializeField]
		private float m_Duration = 0.2f;

		private float m_Value;
		private float m_From;
		private float m_Target;
		private float m_Elapsed;
		private bool m_Moving;

		public float value
		{
			get { return m_Value; }
			set
			{
				m_Moving = false;
				Show(value);
			}
		}

		public void SetValue(float pValue)
		{
			m_From = m_Value;
			m_Target = pValue;
			m_Elapsed = 0f;
			m_Moving = true;
		}

		private void Update()
		{
			if (!m_Moving)
			{
				return;
			}
			m_Elapsed += Time.unscaledDeltaTime;
			float lFactor = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
			m_Moving = lFactor < 1f;
			Show(Mathf.Lerp(m_From, m_Target, lFactor));
		}

		private void Show(float pValue)
		{
			m_Value = pValue;
			if (m_Bar != null)
			{
				m_Bar.value = pValue;
			}
		}
	}
}
