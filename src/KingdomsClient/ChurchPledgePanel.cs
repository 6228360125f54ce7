/*
 * Panel for pledging at a church or cancelling a running pledge. Each frame update reads the
 * church cell's IsPledging flag and switches the cost section, button text and time label between
 * the two modes, alongside the pledge count and the order bonus. The confirm handler checks the
 * same flag at click time, so one button both starts and cancels a pledge. Setup must set the cell
 * before any frame update reads it.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ChurchPledgePanel : GamePanel
	{
		readonly UILabel m_pledgesMadeLabel;

		readonly string m_orderBonusFormatString;
		readonly UILabel m_orderBonusLabel;

		readonly UIButton m_confirmButton;

		readonly UILabel m_costSectionTitleLabel;
		readonly UILabel m_timeRemainingInfoLabel;

		KingdomsRealm.GridCell m_churchCell;

		public ChurchPledgePanel(PanelManager panelManager) : base(panelManager, GamePanelType.ChurchPledgePanel)
		{
			SetTitle(LocalizedStringID.Church_Title_Pledge);

			InitialiseLabel("PledgesMadeTitle", LocalizedStringID.Church_Header_Pledge_PledgesMade);
			InitialiseLabel("OrderBonusTitle", LocalizedStringID.Church_Header_Pledge_OrderBonus);
			InitialiseLabel("Text", LocalizedStringID.Church_Description_Pledge);

			InitialiseButton("ExitButton", OnCancelClicked);

			m_costSectionTitleLabel = GetLabel("PledgeCostTitle");
			m_timeRemainingInfoLabel = GetLabel("TimeRemainingInfo");

			m_pledgesMadeLabel = GetLabel("PledgesMadeCount");

			// Loaded once; the cooldown reduction percent is substituted into it on every frame.
			m_orderBonusFormatString = LanguageManager.GetLocalizedString(LocalizedStringID.Church_Info_Pledge_OrderBonus);
			m_orderBonusLabel = GetLabel("OrderBonusInfo");

			m_confirmButton = InitialiseButton("PledgeButton", OnConfirmClicked, OnConfirmDisabledClicked);

			InitialiseConstructionCostLabels();
		}

		public void Setup(ClientChurchStructure church)
		{
			m_churchCell = church.GridCell;

			PanelFrameStepUpdate(0.0f);
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			m_pledgesMadeLabel.text = ClientRealmState.PledgeCount.ToString();
			m_orderBonusLabel.text = string.Format(m_orderBonusFormatString, ClientRealmState.MilitaryConfig.PowerCooldownReductionPercent);

			if (m_churchCell.IsPledging)
			{
				// While pledging there is nothing to pay, so the cost section shows the remaining
				// time and the button always stays enabled to allow cancelling.
				LocalizeLabel(m_costSectionTitleLabel, LocalizedStringID.Church_Header_Pledge_TimeRemaining);
				SetButtonlabel(m_confirmButton, LocalizedStringID.Structure_Action_CancelPledge);

				HideConstructionCost();

				m_confirmButton.isEnabled = true;

				NGUITools.SetActive(m_timeRemainingInfoLabel.gameObject, true);

				var timer = ClientRealmState.GetCellActionTimer(m_churchCell, CellActionType.Pledging);
				m_timeRemainingInfoLabel.text = UIManager.FormatTimePartial(timer.Seconds, UIManager.TimeFormat.Dynamic);
			}
			else
			{
				LocalizeLabel(m_costSectionTitleLabel, LocalizedStringID.Church_Header_Pledge_PledgeCost);
				SetButtonlabel(m_confirmButton, LocalizedStringID.Structure_Action_Pledge);

				// Outside pledging the button is enabled only if the pledge cost can be paid;
				// otherwise clicks go to OnConfirmDisabledClicked.
				ConstructionCost pledgeCost = m_clientRealm.ChurchPledgeCost;
				ShowConstructionCost(pledgeCost);

				NGUITools.SetActive(m_timeRemainingInfoLabel.gameObject, false);

				m_confirmButton.isEnabled = ClientRealmState.CanAfford(pledgeCost);
			}
		}

		void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}

		void OnConfirmClicked(GameObject button)
		{
			if (m_churchCell.IsPledging)
			{
				ClientRealmState.IssueCancelChurchPledgeOrder(m_churchCell);
			}
			else
			{
				ClientRealmState.IssueChurchPledgeOrder(m_churchCell);
			}
		}

		void OnConfirmDisabledClicked(GameObject button)
		{
			// Affordability is the only reason this panel disables the button, so the message is
			// shown without any further check.
			ClientRealmState.ShowMessage(LocalizedStringID.Cost_Message_InsufficientFunds, false);
		}
	}
}
