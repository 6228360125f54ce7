/*
 * Fills the season information panel from the current season each time it is shown: the title,
 * header and highlight colours, the season icon, up to eight bulleted effect lines and a
 * transition message. Each bullet pairs a localized template with a value from
 * GetSeasonEffectValue, which turns a realm modifier into a percentage of normal or returns a
 * sentinel. DescriptionFromSeasonalPercentage turns that value into a coloured word that is placed
 * into the template. The bullet column is then shifted left by half its widest line, and every
 * frame step refreshes the remaining-time label.
 */
using KingdomsClient;
using UnityEngine;
using KingdomsRealm;

/// <summary>
/// Shows information about the game season including current time and effect of that season
/// </summary>
public class SeasonInfoPanel : GamePanel
{
    /// <summary>
    /// Number of bullet slots tried; the BulletPoints object is expected to hold at least this many
    /// children.
    /// </summary>
    private const int MaxDisplayedEffects = 8;
    /// <summary>
    /// Sentinel values placed at the top of the int range and returned instead of a percentage;
    /// NoEffect hides the bullet, while the other two select fixed localized descriptions.
    /// </summary>
    private const int NoEffect = int.MaxValue;
    private const int DecayEffect = int.MaxValue - 1;
    private const int StopGrowingEffect = int.MaxValue - 2;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="panelManager">The manager of this game panel</param>
    public SeasonInfoPanel(PanelManager panelManager)
        : base(panelManager, GamePanelType.SeasonInfoPanel)
    {
        // Initial title; Show replaces it with the title for the current season.
        SetTitle(LocalizedStringID.Season_Header_SeasonEffect);
        InitialiseButton("Exit", OnExitClicked);

    }

    public override void Show(bool fade = false)
    {
        SeasonType currentSeason = ClientRealmState.Season;

        // Key built from the enum name, e.g. Summer gives Season_Title_Summer.
        SetTitle(LanguageManager.GetLocalizedString("Season_Title_" + currentSeason));

        InitialiseLabel("SeasonEffectTitle", LocalizedStringID.AdvInfoPanel_Header_SeasonEffect);

        UIWidget headerWidget = TransformHelpers.FindIncludingInactive(Transform, "Header").GetComponent<UIWidget>();
        // Colours are stored in pairs per season, with the header at season*2 and the highlight at
        // season*2+1; e.g. a season value of 2 reads entries 4 and 5.
        headerWidget.color = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs[(int)currentSeason * 2];

        UIWidget highlightWidget = TransformHelpers.FindIncludingInactive(Transform, "Highlight").GetComponent<UIWidget>();
        highlightWidget.color = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs[(int)currentSeason * 2 + 1];

        // Sprite name uses the lower-case season name, e.g. RE_season_window_winter.
        TransformHelpers.FindIncludingInactive(Transform, "SeasonIcon").GetComponent<UISprite>().spriteName = string.Format("RE_season_window_{0}", currentSeason.ToString().ToLower());

        int maxPanelWidth = 0;
        Transform bulletParent = TransformHelpers.FindIncludingInactive(Transform, "BulletPoints");
        for (int i = 0; i < MaxDisplayedEffects; ++i)
        {
            UILabel effectLabel = bulletParent.GetChild(i).gameObject.GetComponent<UILabel>();
            // Bullet templates are keyed from 1, e.g. i = 0 in Summer reads Season_Summer_Effect1;
            // the template's {0} placeholder receives the coloured description.
            string seasonEffect = LanguageManager.GetLocalizedString("Season_" + currentSeason  + "_Effect" + (i + 1));

            bool timeBased;
            int effectValue = GetSeasonEffectValue(currentSeason, i, out timeBased);

            // For time-based effects lower is better, so 80 (faster) is good; for reward effects
            // higher is better, so 120 is good. Exactly 100 is not good either way. The Decay and
            // StopGrowing sentinels are time-based and above 100, so they take the bad colour.
            bool goodEffect = timeBased ? effectValue < 100 : effectValue > 100;

            if (effectValue != NoEffect)
            {
                string description = DescriptionFromSeasonalPercentage(effectValue, timeBased);
                string effectString = HTMLHelpers.Colour(description, goodEffect ? ClientRealm.RealmUISettings.SeasonPanelGoodBadColours[0] : ClientRealm.RealmUISettings.SeasonPanelGoodBadColours[1]);
                seasonEffect = string.Format(seasonEffect, effectString);
            }
            
            // A bullet is hidden when its slot has no effect or its localized template is empty.
            bool display = effectValue != NoEffect && !string.IsNullOrEmpty(seasonEffect);
            
            effectLabel.gameObject.SetActive(display);
            if (display)
            {
                effectLabel.text = string.Format("<BULLET>  {0}", seasonEffect);

                //find the largest width of the text column, we need our panel centered
                int effectLabelWidth = (int)effectLabel.CalculatePrintedSize().x;
                if (effectLabelWidth > maxPanelWidth) maxPanelWidth = effectLabelWidth;
            }
        }
        
        // Lays out the bullet grid again after bullets were shown or hidden.
        bulletParent.GetComponent<UIGridExtended>().Reposition();

        Vector3 pos = bulletParent.localPosition;
        // Halving the widest printed line centres the column, e.g. a widest line of 300 gives x =
        // -150; with no bullet shown x becomes 0.
        pos.x = -(maxPanelWidth >> 1);
        bulletParent.localPosition = pos;

        // Key is the season name followed by Time_Message, e.g. WinterTime_Message.
        string transitionString = LanguageManager.GetLocalizedString(currentSeason + "Time_Message");

        TransformHelpers.FindIncludingInactive(Transform, "SeasonTimeTitle").GetComponent<UILabel>().text = transitionString;

        base.Show(fade);
    }
    

    public override void PanelFrameStepUpdate(float deltaTime)
    {
        // Remaining time is the duration times the unfinished fraction, e.g. a duration of 600 at
        // progress 0.25 gives 450.
        string timeLeft = UIManager.FormatTimePartial(ClientRealmState.SeasonDuration * (1.0f - ClientRealmState.SeasonProgress), UIManager.TimeFormat.Dynamic);
        TransformHelpers.FindIncludingInactive(Transform, "Time").GetComponent<UILabel>().text = timeLeft;
    }

    /// <summary>
    /// Exit button clicked
    /// </summary>
    /// <param name="button">The button gameObject</param>
    private void OnExitClicked(GameObject button)
    {
        GamePanelManager.HideCurrentPanel();
    }

    /// <summary>
    /// Gets the seasonal effect value for the specified season and effect
    /// </summary>
    /// <returns>The seasonal effect value</returns>
    /// <param name="season">The game season</param>
    /// <param name="effect">The seasonal effect</param>
    /// <param name="timeBased">True if the season effect is based on time</param>
    private int GetSeasonEffectValue(SeasonType season, int effect, out bool timeBased)
    {
        // Defaults to time-based; only the butcher reward cases clear it before returning.
        timeBased = true;

        // Modifiers are scaled by 100 and truncated by the int cast, e.g. 1.25 gives 125 and 0.999
        // gives 99. Slots that break, indices beyond a season's cases and seasons not listed all
        // fall through to NoEffect.
        switch (season)
        {
            case SeasonType.Summer:
                switch (effect)
                {
                    case 0: break;
                    case 1: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Blacksmith));
                    case 2: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Crop));
                    case 3: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tree));
                    case 4: return (int)(100 * ClientRealmState.SeasonalExtractionTimeModifier(season, GridCellType.Quarry));
                    case 5: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Grass));
                    case 6: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tavern));
                    case 7: timeBased = false; return (int)(100 * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Butcher));
                }
                break;

            case SeasonType.Autumn:
                switch (effect)
                {
                    case 0: break;
                    case 1: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tavern));
                    case 2: return (int)(100 * ClientRealmState.SeasonalExtractionTimeModifier(season, GridCellType.Quarry));
                    case 3: timeBased = false; return (int)(100 * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Butcher));
                    case 4: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Crop));
                    case 5: return (int)(100 * ClientRealmState.SeasonalConstructionTimeModifier());
                    case 6: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tree));
                    case 7: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Grass));
                }
                break;

            case SeasonType.Winter:
                switch (effect)
                {
                    case 0: break;
                    case 1: break;
                    case 2: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tavern));
                    case 3: return (int)(100 * ClientRealmState.SeasonalConstructionTimeModifier());
                    case 4: timeBased = false; return (int)(100 * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Butcher));
                    // Winter uses the two sentinels for these slots instead of a modifier.
                    case 5: return DecayEffect;
                    case 6: return StopGrowingEffect;
                    case 7: return (int)(100 * ClientRealmState.SeasonalExtractionTimeModifier(season, GridCellType.Quarry));
                }
                break;

            case SeasonType.Spring:
                switch (effect)
                {
                    case 0: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Crop));
                    case 1: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Grass));
                    case 2: return (int)(100 * ClientRealmState.SeasonalExtractionTimeModifier(season, GridCellType.Quarry));
                    case 3: return (int)(100 * ClientRealmState.SeasonalConstructionTimeModifier());
                    case 4: return (int)(100 * ClientRealmState.SeasonalProductionTimeModifier(GridCellType.Tavern));
                    case 5: timeBased = false; return (int)(100 * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Butcher));
                }
                break;
        }

        return NoEffect;
    }

    /// <summary>
    /// Translate a seasonal effect percentage to a string
    /// </summary>
    /// <param name="effectValue">Percentage gainst 100</param>
    /// <param name="timeBased">True if this effect is time based</param>
    /// <returns>The localized description of the effect</returns>
    private string DescriptionFromSeasonalPercentage(int effectValue, bool timeBased)
    {
        // Sentinels are checked first because both exceed 100 and would otherwise read as slower.
        if (effectValue == DecayEffect)
        {
            return LanguageManager.GetLocalizedString(LocalizedStringID.Season_Decay);
        }

        if (effectValue == StopGrowingEffect)
        {
            return LanguageManager.GetLocalizedString(LocalizedStringID.Season_StopGrowing);
        }

        // Above 100 reads slower or more, strengthened from 150 up, e.g. 160 time-based gives
        // Season_MuchSlower and 120 reward-based gives Season_More. Below 100 mirrors this,
        // strengthened at 50 and under, e.g. 40 time-based gives Season_MuchFaster.
        if (effectValue > 100)
        {
            return LanguageManager.GetLocalizedString(effectValue >= 150 ? (timeBased ? "Season_MuchSlower" : "Season_MuchMore") : (timeBased ? "Season_Slower" : "Season_More"));
        }
        if (effectValue < 100)
        {
            return LanguageManager.GetLocalizedString(effectValue <= 50 ? (timeBased ? "Season_MuchFaster" : "Season_MuchLess") : (timeBased ? "Season_Faster" : "Season_Less"));
        }

        // Only a value of exactly 100 reaches here, and it returns literal text rather than a
        // localized string.
        return "normal";
    }
}
