using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A 2D icon (a copy of a "PipIcons" child) that hangs over one soldier on screen. It lives for
	/// its lifetime (0: until Destroy is called), or until the soldier's object goes away.
	/// </summary>
	public class SoldierPipEffect
	{
		private const float HeightAboveSoldier = 2.5f;
		private const float PopTime = 0.3f;

		private readonly GameObject m_refLink;
		private readonly bool m_pop;
		private GameObject m_icon;
		private float m_timeLeft;
		private float m_time;

		/// <summary>
		/// With pop set, the icon grows in with an elastic ease instead of appearing at full size.
		/// </summary>
		public SoldierPipEffect(GameObject refLink, GameObject iconPrefab, bool pop, float lifeTime)
		{
			m_refLink = refLink;
			m_pop = pop;
			m_icon = NGUITools.AddChild(iconPrefab.transform.parent.gameObject, iconPrefab);
			m_icon.SetActive(true);
			m_timeLeft = (lifeTime > 0.0f ? lifeTime : float.MaxValue);
			Place();
		}

		/// <summary>
		/// False once the effect has ended; its icon is gone by then.
		/// </summary>
		public bool Update()
		{
			if (m_icon == null)
			{
				return false;
			}

			m_timeLeft -= Time.deltaTime;
			if (m_timeLeft <= 0.0f || m_refLink == null)
			{
				Destroy(0.0f);
				return false;
			}

			m_time += Time.deltaTime;
			Place();
			return true;
		}

		/// <summary>
		/// Ends the effect after delay seconds, or at once for 0.
		/// </summary>
		public void Destroy(float delay)
		{
			if (delay > 0.0f)
			{
				m_timeLeft = delay;
			}
			else if (m_icon != null)
			{
				Object.Destroy(m_icon);
				m_icon = null;
			}
		}

		private void Place()
		{
			if (m_refLink == null)
			{
				return;
			}
			Vector3 screenPosition = NGUIHelpers.WorldToScreenPosition(m_refLink.transform.position + Vector3.up * HeightAboveSoldier, false);
			screenPosition.z = 0.0f;
			m_icon.transform.localPosition = screenPosition;
			float scale = m_pop ? Easing.Function(Easing.Equation.ElasticOut, Mathf.Min(1.0f, m_time / PopTime), 0.0f, 1.0f, 1.0f) : 1.0f;
			m_icon.transform.localScale = Vector3.one * scale;
		}
	}
}
