/*
 * Shows a confirmation panel before a structure on a grid cell is demolished. The constructor
 * localises the fixed labels, wires the demolish and cancel buttons and detaches a template
 * resource item. Setup then fills in the cell's warning text, icon, name and rank, the two refund
 * rules and one resource entry per refund item. Both click handlers hide the current panel and
 * then invoke the callbacks stored by Setup, so Setup has to run before the buttons can report
 * anything.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
	public class DemolishPanel : GamePanel {
		public DemolishPanel (GamePanelManager panelManager) : base(panelManager, GamePanelType.DemolishPanel) {
			// The same localised title is reused below as the demolish button's caption.
			string titleText = LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Demolish);
			TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>().text = titleText;
			TransformHelpers.FindIncludingInactive(Transform, "Refund").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Header_Refund);

			var demolishButton = TransformHelpers.FindIncludingInactive(Transform, "DemolishButton");
			demolishButton.GetComponent<UIButtonClick>().OnClicked = OnDemolishClicked;
			TransformHelpers.FindIncludingInactive(demolishButton, "Label").GetComponent<UILabel>().text = titleText;

			var cancelButton = TransformHelpers.FindIncludingInactive(Transform, "Cancel");
			cancelButton.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;

			// The "Item" child serves as a template: it is unparented and deactivated, so clearing
			// the Resources grid in Setup cannot destroy it and it never shows on its own.
			m_resourceItem = TransformHelpers.FindIncludingInactive(Transform, "Item").gameObject;
			m_resourceItem.transform.parent = null;
			NGUITools.SetActive(m_resourceItem, false);
		}

		public void Setup (GridCell cell, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel) {
			m_cell = cell;
			m_onAccept = onAccept;
			m_onCancel = onCancel;

			bool isCastle = m_cell.IsCastle;
			var topText = TransformHelpers.FindIncludingInactive(Transform, "TopText").GetComponent<UILabel>();
			// Castles get a red warning prefix before the castle-specific text, while every other
			// cell gets the plain demolish description.
			topText.text = isCastle ? HTMLHelpers.Colour(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info_Castle_Warning), Color.red) + LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info_Castle) : LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info);
			topText.color = Color.white;

			TransformHelpers.FindIncludingInactive(Transform, "Icon").GetComponent<UISprite>().spriteName = ConstructionButtonAction.SpriteName(m_cell.CellType);

			var labelComponent = TransformHelpers.FindIncludingInactive(Transform, "BuildingLabel").GetComponent<UILabel>();
			// The rank suffix is added only for upgradable types; for other types the name is
			// followed by a single space and an empty string.
			labelComponent.text = LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(m_cell.CellType, false, m_cell.ExtractableResource)) + " " + (m_cell.IsUpgradableType ? (UIArmyLayout.GetRankString(m_cell.Tier, "<RANK0>")) : string.Empty);

			bool hasAdvisor = ClientRealmState.HasActiveAdvisor;
			// The two colours swap, so the refund line that matches the player's current advisor
			// state is white and the other is grey. With an active advisor, the no-advisor line is
			// grey and the advisor line is white.
			var hasAdvisorColour = hasAdvisor ? Color.gray : Color.white;
			var noAdvisorColour = hasAdvisor ? Color.white : Color.gray;

			string noAdvisorText = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Refund_NoAdvisor), BattleSystemSetup.DemolishRefundDefaultAmount);
			// The advisor line adds the advisor's construction-cost percentage to the default
			// refund. For example, a default of 50 plus an effect of 25 would be shown as 75.
			string advisorText = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Refund_Advisor), BattleSystemSetup.DemolishRefundDefaultAmount + ClientRealmState.BattleSystemSettings.AdvisorEffectPercentages[(int)AdvisorEffectType.ConstructionCost]);
			TransformHelpers.FindIncludingInactive(Transform, "RefundText").GetComponent<UILabel>().text = "<BULLET> " + HTMLHelpers.Colour(noAdvisorText, hasAdvisorColour) + "\n<BULLET> " + HTMLHelpers.Colour(advisorText, noAdvisorColour);

			var cost = ClientRealmState.GetDemolishRefund(m_cell);
			var resources = TransformHelpers.FindIncludingInactive(Transform, "Resources").GetComponent<UIGridExtended>();
			// Clears the entries left by an earlier Setup, so the grid holds only the refund for
			// this cell.
			while (resources.transform.childCount > 0) {
				NGUITools.Destroy(resources.transform.GetChild(0).gameObject);
			}

			foreach (var item in cost.Items) {
				ResourceType resource = item.Key;
				int amount = item.Value;
				// Each refund item clones the template under the grid. The clone starts inactive
				// like the template and is activated only after its icon and amount are set.
				GameObject newItem = NGUITools.AddChild(resources.gameObject, m_resourceItem);
				newItem.GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName(IconTypeInfo.GetIconType(resource));
				TransformHelpers.FindIncludingInactive(newItem.transform, "Label").GetComponent<UILabel>().text = amount.ToString();

				NGUITools.SetActive(newItem, true);
			}

			// Lays out the newly added entries; without this the clones would keep the template's
			// position.
			resources.Reposition();
		}

		private void OnDemolishClicked (GameObject button) {
			// The panel is hidden first, and then the caller's accept callback, if one was given,
			// receives the clicked button.
			GamePanelManager.HideCurrentPanel();

			if (m_onAccept != null) {
				m_onAccept(button);
			}
		}

		private void OnCancelClicked (GameObject button) {
			// Mirrors the demolish handler, but calls the cancel callback instead.
			GamePanelManager.HideCurrentPanel();

			if (m_onCancel != null) {
				m_onCancel(button);
			}
		}

		private GridCell m_cell;
		private UIButtonClick.Clicked m_onAccept;
		private UIButtonClick.Clicked m_onCancel;
		/// <summary>
		/// The detached template for resource entries, set once in the constructor.
		/// </summary>
		private readonly GameObject m_resourceItem;
	}
}
