/*
 * Fills up to four consumable buttons from the list the battle passes to Show, each with its
 * localized name, description, icon and gold cost. Each call to Show first resets the choice to
 * None, so a pick from an earlier showing is not kept. A click stores the choice, asks
 * ClientBattle to show that consumable and hides the panel; skipping only resets the choice and
 * hides.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel offered before the battle: up to four consumables ("Consumable0" to
	/// "Consumable3", each with "Icon", "Name", "Description" and "Cost"), bought with gold, and
	/// "SkipButton" to go without. Choosing (or skipping) hides the panel; the consumables phase
	/// then reports ChosenConsumable to the server.
	/// </summary>
	public class ConsumablesBattlePanel : BattlePanel
	{
		private const int MaxConsumables = 4;

		private readonly ClientBattle m_clientBattle;
		private readonly UIButton[] m_buttons = new UIButton[MaxConsumables];
		/// <summary>
		/// Maps each button slot to the consumable it shows; the slot index is the button's ID.
		/// </summary>
		private readonly ConsumableType[] m_consumables = new ConsumableType[MaxConsumables];
		private readonly UILabel m_timeLabel;
		private readonly UILabel m_goldLabel;
		private readonly UILabel m_braceletsLabel;

		public ConsumablesBattlePanel(ClientBattle clientBattle, GameObject panelObject) : base(panelObject)
		{
			m_clientBattle = clientBattle;
			InitialiseLabel("Title", LocalizedStringID.Battle_ConsumablesPanel_Title);
			InitialiseLabel("Instructions", LocalizedStringID.Battle_Consumable_MakeSelection);
			InitialiseLabel("TimeLabel", LocalizedStringID.Battle_Consumable_TimeLeft);
			m_timeLabel = InitialiseLabel("Time");
			m_goldLabel = InitialiseLabel("Gold");
			m_braceletsLabel = InitialiseLabel("Bracelets");
			for (int i = 0; i < MaxConsumables; i++)
			{
				// The last argument, i, becomes the button's UIButtonClick ID, which
				// OnConsumableClicked uses to look up m_consumables.
				m_buttons[i] = InitialiseButton("Consumable" + i, OnConsumableClicked, null, null, i);
			}
			InitialiseButton("SkipButton", OnSkipClicked, null, LanguageManager.GetLocalizedString(LocalizedStringID.Battle_Consumable_None_Name));
			// Starts at None, so the choice is None until a consumable is clicked.
			ChosenConsumable = ConsumableType.None;
		}

		public ConsumableType ChosenConsumable { get; private set; }

		/// <summary>
		/// Seconds left to choose, shown rounded up.
		/// </summary>
		public float Time
		{
			// Rounds up, e.g. 2.1 seconds shows "3" and 0 shows "0".
			set { m_timeLabel.text = Mathf.CeilToInt(value).ToString(); }
		}

		/// <summary>
		/// A consumable the gold does not cover is shown but disabled.
		/// </summary>
		public void Show(ConsumableType[] consumables, int goldAmount, int braceletAmount, BattleSimulation simulation)
		{
			ChosenConsumable = ConsumableType.None;
			m_goldLabel.text = goldAmount.ToString();
			m_braceletsLabel.text = braceletAmount.ToString();
			for (int i = 0; i < MaxConsumables; i++)
			{
				// Slots beyond the array or holding None are hidden, e.g. two consumables leave
				// slots 2 and 3 hidden; hidden slots keep their old entries in m_consumables.
				bool used = i < consumables.Length && consumables[i] != ConsumableType.None;
				NGUITools.SetActive(m_buttons[i].gameObject, used);
				if (!used)
				{
					continue;
				}
				ConsumableType consumable = consumables[i];
				int cost = simulation.BattleSystemSettings.GetConsumableCost(consumable);
				m_consumables[i] = consumable;
				Transform button = m_buttons[i].transform;
				TransformHelpers.FindIncludingInactive(button, "Icon").GetComponent<UISprite>().spriteName = ConsumableTypeInfo.ConsumableBattleIconName(consumable);
				TransformHelpers.FindIncludingInactive(button, "Name").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(ConsumableTypeInfo.ConsumableNameStringID(consumable));
				TransformHelpers.FindIncludingInactive(button, "Description").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(ConsumableTypeInfo.ConsumableDescriptionStringID(consumable));
				TransformHelpers.FindIncludingInactive(button, "Cost").GetComponent<UILabel>().text = cost.ToString();
				// Equal cost and gold is allowed: a cost of 50 with 50 gold leaves the button
				// enabled.
				m_buttons[i].isEnabled = cost <= goldAmount;
			}
			base.Show();
		}

		private void OnConsumableClicked(GameObject button)
		{
			// The ID is the slot index set at initialisation.
			ChosenConsumable = m_consumables[button.GetComponent<UIButtonClick>().ID];
			m_clientBattle.ShowConsumable(ChosenConsumable);
			Hide();
		}

		private void OnSkipClicked(GameObject button)
		{
			ChosenConsumable = ConsumableType.None;
			Hide();
		}
	}
}
