/*
 * Owns a big and a small advisor panel and shows one of them at a time, either at once or after a
 * delay counted down in real-time seconds by Update. Show records the pending type and message. A
 * delay of zero or less shows the panel at once; otherwise Update shows it on the frame the
 * countdown reaches zero. Only the big panel flashes its button, and the small panel is always
 * shown without one. Clicks on either panel go to the constructor callback, tagged with whichever
 * panel was visible.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Shows advice messages to the player during a battle.
	/// </summary>
	internal class BattleAdvisor
	{
		private readonly AdvisorBattlePanel m_panelSmall;
		private readonly AdvisorBattlePanel m_panelBig;
		private readonly ButtonClickedCallback m_buttonClickedCallback;

		private float m_showDelay;
		private LocalizedStringID m_showMessageID;
		private ShowType m_showType;

		public enum ShowType
		{
			Big,
			Small
		}

		public delegate void ButtonClickedCallback(ShowType showType);

		public BattleAdvisor(ButtonClickedCallback buttonClickedCallback)
		{
			GameObject uiBig = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialAdvisorBig").gameObject;
			m_panelBig = new AdvisorBattlePanel(uiBig, true, OnPanelButtonClicked);

			GameObject uiSmall = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialAdvisorSmall").gameObject;
			m_panelSmall = new AdvisorBattlePanel(uiSmall, false, OnPanelButtonClicked);

			m_buttonClickedCallback = buttonClickedCallback;
		}

		public void Show(ShowType showType, LocalizedStringID messageID, float delay = 0)
		{
			m_showDelay = delay;
			m_showMessageID = messageID;
			m_showType = showType;

			// Example: with delay 0.5 and frames of 0.1 s, Update counts down to zero and shows
			// the panel on about the fifth frame.
			if (delay <= 0)
			{
				ShowImmediately();
			}
		}

		public void Update(float deltaRealtime)
		{
			if (m_showDelay > 0)
			{
				m_showDelay -= deltaRealtime;
				if (m_showDelay <= 0)
				{
					ShowImmediately();
				}
			}

			m_panelSmall.FramestepUpdate(deltaRealtime);
			m_panelBig.FramestepUpdate(deltaRealtime);
		}

		public void Hide()
		{
			// Clearing the delay cancels any pending show, so Update cannot reopen a panel after
			// Hide.
			m_showDelay = 0;
			m_panelBig.Hide();
			m_panelSmall.Hide();
		}

		private void ShowImmediately()
		{
			if (m_showType == ShowType.Big)
			{
				m_panelBig.Show(m_showMessageID);
				m_panelSmall.Hide();
			}
			else
			{
				m_panelBig.Hide();
				m_panelSmall.Show(m_showMessageID, false);
			}
		}

		private void OnPanelButtonClicked(GameObject button)
		{
			m_buttonClickedCallback((m_panelBig.IsVisible) ? ShowType.Big : ShowType.Small);
		}
	}
}
