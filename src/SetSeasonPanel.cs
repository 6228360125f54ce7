/*
 * Lets the player pick one of four season card buttons and buy a change to that season for a gold
 * cost. Clicking a card moves the edge glow to it and stores it as the selection, which updates
 * the heading. Each frame step enables Buy only while the cost is affordable and a card is
 * selected. Buying issues the set-season order with the selected card's season and hides the
 * panel, and hiding clears the selection and its glow.
 */
using KingdomsRealm;
using UnityEngine;
using KingdomsClient;

/// <summary>
/// Lets the player pick a season card and pay gold to set the season
/// </summary>
public class SetSeasonPanel : GamePanel
{
	/// <summary>
	/// The selected card button, or null while none is chosen; Show and Hide both reset it.
	/// </summary>
	GameObject m_selectedSeasonButton;
	private readonly UIButton m_buyButton;

    public SetSeasonPanel(GamePanelManager panelManager)
        : base(panelManager, GamePanelType.SetSeasonPanel)
	{
        SetTitle(LocalizedStringID.FortuneTeller_Title);
        InitialiseLabel("FortuneTellerTitleLabel", LocalizedStringID.FortuneTeller_Header_Name);
        InitialiseLabel("FortuneTellerTextLabel", LocalizedStringID.FortuneTeller_Description);

        InitialiseButton("Exit", OnExitClicked);

        m_buyButton = InitialiseButton("BuyButton", OnBuyButtonClicked, OnBuyButtonClickedDisabled, LocalizedStringID.UI_Action_Buy);
        // Card buttons are named 1Season to 4Season, and each carries a ButtonSeason component
        // that is read for its season.
        for (int i = 0; i < 4; ++i)
        {
            InitialiseButton((i + 1) + "Season", OnSeasonButtonClicked);
        }
    }

	public override void Show(bool fade = false)
	{
        // The cost label is rebuilt on every Show from the current gold cost.
        InitialiseLabel("BuyCost", SetSeasonCost.Gold + " <GOLD>");

	    m_selectedSeasonButton = null;
	    UpdateSeasonLabel();

        Color[] colours = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs;
        // Same paired colour layout as the season info panel: the header at season*2 and the
        // highlight at the next entry.
        int index = (int)ClientRealmState.Season * 2;
        UIWidget headerWidget = TransformHelpers.FindIncludingInactive(Transform, "Header").GetComponent<UIWidget>();
        headerWidget.color = colours[index];
        UIWidget highlightWidget = TransformHelpers.FindIncludingInactive(Transform, "Highlight").GetComponent<UIWidget>();
        highlightWidget.color = colours[index + 1];

		base.Show(fade);
	}

	public override void PanelFrameStepUpdate(float deltaTime)
	{
		// Re-evaluated on every frame step, so the button follows changes in gold and selection.
		m_buyButton.isEnabled = ClientRealmState.CanAfford(SetSeasonCost)  && m_selectedSeasonButton!=null;
	}

	/// <summary>
	/// Recomputed on each read from the battle settings; only the first cost component, gold, is
	/// non-zero.
	/// </summary>
	private ConstructionCost SetSeasonCost
	{
		get
		{
			int goldCost = ClientRealmState.BattleSystemSettings.GetGoldCost(GoldCostType.AstrologerCard);
			return new ConstructionCost(goldCost, 0, 0, 0, 0, 0, 0);
		}
	}

	private void OnSeasonButtonClicked(GameObject button)
	{
		// Clears the glow on the previous card so that at most one card glows.
		if(m_selectedSeasonButton !=null) SetButtonGlow(m_selectedSeasonButton,false);
		SetButtonGlow(button,true);
		m_selectedSeasonButton=button;
		UpdateSeasonLabel();
	}

	private void UpdateSeasonLabel()
	{
		// Falls back to the choose-card heading when nothing is selected or the season has no
		// case.
		LocalizedStringID seasonText = LocalizedStringID.FortuneTeller_Header_ChooseCard;
		if (m_selectedSeasonButton != null)
		{
			SeasonType seasonType = m_selectedSeasonButton.GetComponent<ButtonSeason>().Season;
			switch (seasonType)
			{
				case SeasonType.Spring:
					seasonText = LocalizedStringID.FortuneTeller_Header_Spring;
					break;
				case SeasonType.Summer:
                    seasonText = LocalizedStringID.FortuneTeller_Header_Summer;
					break;
				case SeasonType.Autumn:
                    seasonText = LocalizedStringID.FortuneTeller_Header_Autumn;
					break;
				case SeasonType.Winter:
                    seasonText = LocalizedStringID.FortuneTeller_Header_Winter;
					break;
				default:
					break;
			}
		}
		InitialiseLabel("SeasonsTitleLabel" , seasonText);
	}

	private static void SetButtonGlow(GameObject button, bool glow)
	{
		NGUITools.SetActive(TransformHelpers.FindIncludingInactive(button.transform, "EdgeGlow").gameObject, glow);
	}

    private void OnBuyButtonClicked(GameObject button)
	{
		// Relies on a card being selected, which PanelFrameStepUpdate requires before it enables
		// this button.
		SeasonType seasonType = m_selectedSeasonButton.GetComponent<ButtonSeason>().Season;
		ClientRealmState.IssueSetSeasonOrder(seasonType);

        GamePanelManager.HideCurrentPanel();
	}

	private void OnBuyButtonClickedDisabled(GameObject button)
	{
		// Funds are checked first, so when both conditions fail only the insufficient-funds
		// message appears.
		if (!ClientRealmState.CanAfford(SetSeasonCost))
		{
			ClientRealmState.ShowMessage(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds_extended), ClientRealmState.CreateCostString(SetSeasonCost)), false, 0f, true);
		}
		else if (m_selectedSeasonButton == null)
		{
            ClientRealmState.ShowMessage(LocalizedStringID.FortuneTeller_Message_ChooseCard, false, 0f);
		}
	}

	private void OnExitClicked(GameObject button)
	{
        GamePanelManager.HideCurrentPanel();
	}

	public override void Hide(bool fade = false)
	{
		// Skips the work when already hidden, so repeated Hide calls do nothing.
		if (m_state != StateType.Hidden)
		{
			if (m_selectedSeasonButton != null)
			{
				SetButtonGlow(m_selectedSeasonButton, false);
				m_selectedSeasonButton = null;
			}
			base.Hide(fade);
		}

	}
}
