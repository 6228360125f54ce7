/*
 * Shows the court advisor offer: a benefits list built from the battle settings' effect
 * percentages, and one buy button per duration, each labelled with its length in days and its gold
 * cost. The constructor wires every buy button once. After that, Setup and each frame update hide
 * the buy buttons and show the remaining time while an advisor is active, and restore the buttons
 * when none is. Clicking a button issues a buy order for the duration parsed from the button's
 * name, and a click on a disabled button reports an unaffordable cost.
 */
using System;
using UnityEngine;
using KingdomsRealm;

public class CourtAdvisorsPanel : KingdomsClient.GamePanel
{
    readonly UILabel m_advisorTimeLeft;

    public CourtAdvisorsPanel(KingdomsClient.GamePanelManager panelManager)
        : base(panelManager, KingdomsClient.GamePanelType.CourtAdvisorsPanel)
	{
        InitialiseLabel("Title", LocalizedStringID.Advisors_Title);
        InitialiseLabel("Benefits", LocalizedStringID.Advisors_Header_Benefits);

        // Needs at least three entries; entries 0, 1 and 2 are each formatted into one benefit
        // string, in that order.
        int[] benefits = ClientRealmState.BattleSystemSettings.AdvisorEffectPercentages;
        UILabel benefitsList = InitialiseLabel("BenefitsList", "<BULLET> " + String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit1), benefits[0]));
        benefitsList.text += "\n<BULLET> " + String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit2), benefits[1]);
        benefitsList.text += "\n<BULLET> " + String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit3), benefits[2]);

        this.m_advisorTimeLeft = KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "TimeLeft").GetComponent<UILabel>();

        int durationLevel = 0;
        Transform buyButtons = KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "BuyButtons");
        // Children of BuyButtons must be named with integers; the name is both the index into
        // AdvisorDurations and the offset AdvisorCost adds to Advisor1Day.
        foreach (Transform button in buyButtons)
        {
            button.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnBuyClicked;
            button.GetComponent<KingdomsClient.UIButtonClick>().OnClickedDisabled = OnBuyClickedDisabled;

            int duration = int.Parse(button.name);
            // The plural key is chosen by index, not by day count: index 0 uses the singular key
            // and every later index uses the plural one.
            string id = "Advisors_Duration_Day" + (duration > 0 ? "s" : String.Empty);
            // Durations are in seconds; dividing by 86400 gives whole days, e.g. 259200 becomes 3.
            int time = ClientRealmState.BattleSystemSettings.AdvisorDurations[duration] / 86400;
            KingdomsClient.TransformHelpers.FindIncludingInactive(button, "Label").GetComponent<UILabel>().text = String.Format(LanguageManager.GetLocalizedString(id), time);
            UILabel goldCostText = KingdomsClient.TransformHelpers.FindIncludingInactive(button, "Cost").GetComponent<UILabel>();
            // The cost label uses the child's position rather than its name, so it matches the
            // price charged on click only when the children are ordered 0, 1, 2 and so on.
            int goldCost = AdvisorCost(durationLevel++).Amount(ResourceType.Gold);
            goldCostText.text = goldCost.ToString() + " <GOLD>";
        }

        KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "Exit").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnExitClicked;
	}

    /// <summary>
    /// Refreshes at once so the panel opens with the current state rather than waiting for the next
    /// frame.
    /// </summary>
    public void Setup()
    {
        UpdateButtons();

        UpdateTime();
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
        UpdateButtons();
        UpdateTime();
    }

    void UpdateButtons()
    {
        bool active = ClientRealmState.HasActiveAdvisor;

        Transform buyButtons = KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "BuyButtons");
        // While an advisor is active the whole group is hidden and each button is disabled, so a
        // second purchase cannot be started from here.
        NGUITools.SetActive(buyButtons.gameObject, !active);
        foreach (Transform button in buyButtons)
        {
            UIButton b = button.GetComponent<UIButton>();
            b.isEnabled = !active;
        }
    }

    void UpdateTime()
    {
        InitialiseLabel("Duration", ClientRealmState.HasActiveAdvisor ? LocalizedStringID.Advisors_Header_Extend : LocalizedStringID.Advisors_Title);

        bool active = ClientRealmState.HasActiveAdvisor;
        NGUITools.SetActive(m_advisorTimeLeft.gameObject, active);
        if (active)
        {
            m_advisorTimeLeft.text = KingdomsClient.UIManager.FormatTimePartial(ClientRealmState.AdvisorTimeRemaining, KingdomsClient.UIManager.TimeFormat.Dynamic);
        }
    }

    void OnBuyClicked(UnityEngine.GameObject button)
    {
        int durationLevel = int.Parse(button.name);
        ClientRealmState.IssueBuyAdvisorOrder(durationLevel);
    }

    void OnBuyClickedDisabled(UnityEngine.GameObject button)
    {
        int durationLevel = int.Parse(button.name);
        if (!ClientRealmState.CanAfford(AdvisorCost(durationLevel)))
        {
            ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds), false, 0f, true);
        }
    }

    ConstructionCost AdvisorCost(int durationLevel)
    {
        // Relies on the gold cost entries for advisors being consecutive from Advisor1Day,
        // e.g. level 2 is the value two after it.
        int goldCostType = (int)GoldCostType.Advisor1Day + durationLevel;
        int cost = ClientRealmState.BattleSystemSettings.GetGoldCost((GoldCostType)goldCostType);
        return new ConstructionCost(ResourceType.Gold, cost);
    }

    void OnExitClicked(GameObject button)
    {
        GamePanelManager.HideCurrentPanel();
    }
}
