using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel showing the outcome ("Victory" or "Defeat") as soon as the battle ends. The
	/// victory phase hides it when the statistics appear.
	/// </summary>
	public class OutcomeBattlePanel : BattlePanel
	{
		private readonly UILabel m_titleLabel;

		public OutcomeBattlePanel(GameObject panelObject) : base(panelObject)
		{
			m_titleLabel = InitialiseLabel("Title");
		}

		public void Show(bool victory)
		{
			m_titleLabel.text = LanguageManager.GetLocalizedString(victory ? LocalizedStringID.Battle_Victory : LocalizedStringID.Battle_Defeat);
			base.Show();
		}
	}
}
