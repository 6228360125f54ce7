using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A button that can pulse to draw the eye: the tutorial flash runs until it is stopped, the
	/// short flash (for example when a power is ready again) runs for FlashTime seconds. The pulse
	/// scales the button around the scale it had when the flash started.
	/// </summary>
	public class FlashingButton : UIButtonClick
	{
		private const float FlashTime = 1.5f;
		private const float FlashScale = 0.15f;
		private const float FlashFrequency = 2.0f;

		private bool m_tutorialFlash;
		private float m_flashTimeLeft;
		private float m_flashTime;
		private float m_lastRealtime;
		private Vector3 m_baseScale;

		private bool IsFlashing
		{
			get { return m_tutorialFlash || m_flashTimeLeft > 0.0f; }
		}

		public void SetActive(bool active)
		{
			NGUITools.SetActive(gameObject, active);
		}

		public void StartTutorialFlash()
		{
			BeginFlash();
			m_tutorialFlash = true;
		}

		public void StopTutorialFlash()
		{
			m_tutorialFlash = false;
			if (!IsFlashing)
			{
				EndFlash();
			}
		}

		/// <summary>
		/// Stops both the short flash and the tutorial flash.
		/// </summary>
		public void StopFlash()
		{
			m_tutorialFlash = false;
			m_flashTimeLeft = 0.0f;
			EndFlash();
		}

		protected void StartFlash()
		{
			BeginFlash();
			m_flashTimeLeft = FlashTime;
		}

		private void BeginFlash()
		{
			if (!IsFlashing)
			{
				m_baseScale = transform.localScale;
				m_flashTime = 0.0f;
				m_lastRealtime = Time.realtimeSinceStartup;
			}
		}

		private void EndFlash()
		{
			if (m_baseScale != Vector3.zero)
			{
				transform.localScale = m_baseScale;
			}
		}

		private void LateUpdate()
		{
			if (!IsFlashing)
			{
				return;
			}

			// Real time, so the flash goes on while the battle is paused.
			float deltaTime = Time.realtimeSinceStartup - m_lastRealtime;
			m_lastRealtime = Time.realtimeSinceStartup;
			m_flashTime += deltaTime;
			if (m_flashTimeLeft > 0.0f)
			{
				m_flashTimeLeft -= deltaTime;
				if (!IsFlashing)
				{
					EndFlash();
					return;
				}
			}
			transform.localScale = m_baseScale * (1.0f + FlashScale * Mathf.Abs(Mathf.Sin(m_flashTime * Mathf.PI * FlashFrequency)));
		}
	}
}
