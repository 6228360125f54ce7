/*
 * Shows a preview of a building's next tier, what the upgrade brings and what it requires, and
 * lets the player order the upgrade. Setup records the cell, builds a spinning 3D scene of the
 * next-tier model, and fills the time, effect and requirement labels. Every frame the scene is
 * rocked around its captured start rotation and the upgrade button is re-enabled or disabled from
 * a fresh evaluation. When realm data is reloaded the panel either closes, because the structure
 * is gone, or refreshes its labels without rebuilding the scene. Closing restores the start
 * rotation and destroys the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KingdomsClient;
using KingdomsRealm;

public class UpgradeBuildingPanel : GamePanel
{
    /// <summary>
    /// Builds the next-tier building scene; its return value is the name of the scene object, which
    /// is then looked up under this panel.
    /// </summary>
    private readonly UIBuildingLayout m_sceneCreator;
    /// <summary>
    /// Glow object under BuildingDisplay; ShowBuildingScene hides every child of BuildingDisplay
    /// and then switches this one back on.
    /// </summary>
    private readonly Transform m_glow;
    /// <summary>
    /// Cell being previewed; it must be set by Setup before any frame update, reload or click
    /// handler runs, since all of them read it.
    /// </summary>
    private ClientGridCell m_cell;

    /// <summary>
    /// Root of the created scene; PanelFrameStepUpdate rotates it every frame.
    /// </summary>
    private Transform m_scene;
    /// <summary>
    /// Model of the next tier, owned by this panel: DestroyScene destroys it and clears the field,
    /// so it is never destroyed twice.
    /// </summary>
    private GameObject m_buildingModel;
    /// <summary>
    /// Scene rotation captured before any spinning, used as the base of the per-frame rotation and
    /// restored on close.
    /// </summary>
    private Vector3 m_sceneStartRotation;
    private readonly UIButton m_upgradeButton;

    public UpgradeBuildingPanel(PanelManager panelManager) : base(panelManager, GamePanelType.UpgradeBuildingPanel)
    {
        m_sceneCreator = new UIBuildingLayout(this);

        // FindIncludingInactive is used so the lookups still succeed while the panel's objects are
        // switched off.
        Transform displayRoot = Transform.FindIncludingInactive("BuildingDisplay");            
        m_glow = displayRoot.FindIncludingInactive("RE_celebration_glow");

        SetTitle(LocalizedStringID.Upgrade_Title);

		Transform.FindIncludingInactive("RequirementsTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Upgrade_Header_Requirements);


            Transform.FindIncludingInactive("Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            m_upgradeButton = Transform.FindIncludingInactive("UpgradeButton").GetComponent<UIButton>();
            m_upgradeButton.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Upgrade_Title);
        
            UIButtonClick upgradeButtonClick = m_upgradeButton.GetComponent<UIButtonClick>();
            upgradeButtonClick.OnClicked = OnUpgradeClicked;
            upgradeButtonClick.OnClickedDisabled = OnUpgradeClickedDisabled;
        
    }

    public override void PostRealmDeserialization(int ackID)
    {
        // The realm state was reloaded; if the cell no longer holds a structure, close the panel
        // instead of showing stale data.
        if (!m_cell.HasStructure)
        {
            ClosePanel();
            return;
        }

        // Passing true refreshes only the time and bullet labels and keeps the existing scene and
        // model.
        Setup(m_cell, true);
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
        // The yaw offset is sin(time·v)·Rad2Deg·v degrees, applied on top of the start rotation.
        // For v = 0.5 it swings about ±28.6° with a period of 2π/0.5 ≈ 12.6 s, so the model rocks
        // rather than spinning all the way round.
        m_scene.transform.localRotation = Quaternion.Euler(m_sceneStartRotation) * Quaternion.Euler(new Vector3(0.0f, Mathf.Sin(Time.time * ClientRealm.CelebrationSettings.RotationVel) * Mathf.Rad2Deg * ClientRealm.CelebrationSettings.RotationVel, 0.0f));

        // Evaluated again every frame so the button follows resource or state changes while the
        // panel is open.
        var result = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, false);

        m_upgradeButton.isEnabled = result.CanPerform;
    }

    /// <summary>
    /// Entry point for opening the panel. Outside calls rebuild the scene, while reloads pass
    /// internalInvoked so the model is kept.
    /// </summary>
    public void Setup(ClientGridCell cell, bool internalInvoked = false)
    {
        m_cell = cell;

        if (!internalInvoked)
        {
            ShowBuildingScene();
        }
        
        UILabel timeLabel = Transform.FindIncludingInactive("Time").GetComponent<UILabel>();
        // The label shows the upgrade duration at the current tier, formatted by the UI manager,
        // followed by a markup tag.
        timeLabel.text = UIManager.FormatTimePartial(m_cell.Structure.UpgradeSeconds(m_cell.Tier), UIManager.TimeFormat.Dynamic) + " <TIME>";
        ShowEffectBulletPoints();
        ShowRequirementBulletPoints();
    }

    /// <summary>
    /// Lists the upgrade conditions the panel is meant to show, one per label child, then centres
    /// the block horizontally on its widest line.
    /// </summary>
    private void ShowRequirementBulletPoints()
    {
        int maxWidth = 0;
        Transform bulletPoints = Transform.FindIncludingInactive("RequirementBulletPoints");
        var action = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, true);
        List<EvaluatorConditionResult> errors = action.ConditionResults;
        // Keeps only the conditions whose ErrorID is in the panel's display set. The list is
        // filtered in place, so indices below match the filtered order.
        FilterConditionResults(errors);

        for (int i = 0; i < bulletPoints.childCount; i++)
        {
            UILabel label = bulletPoints.GetChild(i).gameObject.GetComponent<UILabel>();

            // Children past the number of conditions, or with an empty message, are hidden. Hidden
            // children keep their index and are not reused.
            string errorMessage = i < errors.Count ? errors[i].FormattedError : null;
            var show = !string.IsNullOrEmpty(errorMessage);

            label.gameObject.SetActive(show);
            if (show)
            {
                // Met conditions are drawn white with a tick tag, unmet ones gray with a bullet
                // tag.
                label.color = errors[i].Passed ? Color.white : Color.gray;
                label.text = (errors[i].Passed ? "<Tick>  " : "<BULLET>  ") + errorMessage;

                int width = (int)label.CalculatePrintedSize().x;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }
        }

        // Re-lays out the grid only once every label's visibility and text are final.
        bulletPoints.GetComponent<UIGridExtended>().Reposition();

        Vector3 pos = bulletPoints.localPosition;
        // Shifts left by half the widest printed line; for a widest line of 300 units, x becomes
        // -150.
        pos.x = -(maxWidth >> 1);
        bulletPoints.localPosition = pos;
    }

    private void FilterConditionResults(List<EvaluatorConditionResult> conditionResults)
    {
        // Iterates a copy because removing from a List while it is being enumerated with foreach
        // throws InvalidOperationException.
        List<EvaluatorConditionResult> copy = new List<EvaluatorConditionResult>(conditionResults);
        foreach(EvaluatorConditionResult result in copy)
        {
            if(!PlayerActionEvaluator.UpgradePanelDisplayedRequirements.Contains(result.ErrorID))
            {
                conditionResults.Remove(result);
            }
        }
    }

    /// <summary>
    /// Builds the benefit lines from localized keys named after the cell type. The first child uses
    /// Benefit1, the second Benefit2, and so on. A line is shown only if both the raw string and
    /// its formatted result are non-empty. The block is centred the same way as the requirements.
    /// </summary>
    private void ShowEffectBulletPoints()
    {
        int maxWidth = 0;
        Transform bulletPoints = Transform.FindIncludingInactive("EffectBulletPoints");
        for (int i = 0; i < bulletPoints.childCount; i++)
        {
            UILabel label = bulletPoints.GetChild(i).gameObject.GetComponent<UILabel>();
            // For a Farm cell and child index 1, this gives "Upgrade_Farm_Benefit2".
            string key = "Upgrade_" + m_cell.CellType + "_Benefit" + (i + 1);
            string effect = LanguageManager.GetLocalizedString(key);

            bool show = !string.IsNullOrEmpty(effect);

            if (show)
            {
                // Any key that resolves to a non-empty string must also be a LocalizedStringID
                // member, because Enum.Parse throws ArgumentException for unknown names.
                effect = FormatEffectsString(effect, (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), key));

                show = !string.IsNullOrEmpty(effect);
                if (show)
                {
                    label.text = "<BULLET>  " + effect;

                    int width = (int)label.CalculatePrintedSize().x;
                    if (width > maxWidth)
                    {
                        maxWidth = width;
                    }
                }
            }
            // Also hides the label when FormatEffectsString returns empty, which happens for IDs
            // it has no case for.
            label.gameObject.SetActive(show);
        }

        bulletPoints.GetComponent<UIGridExtended>().Reposition();
        Vector3 pos = bulletPoints.localPosition;
        pos.x = -(maxWidth >> 1);
        bulletPoints.localPosition = pos;
    }

    /// <summary>
    /// Fills the benefit text with numbers computed for the step from Tier to Tier + 1. Most cases
    /// format the difference between the two tiers, some of them scaled by ten. IDs with no case,
    /// or the base case that is skipped, return an empty string, which hides the line.
    /// </summary>
    private string FormatEffectsString(string effectsString, LocalizedStringID effectID)
    {
        switch (effectID)
        {
            case LocalizedStringID.Upgrade_Base_Benefit1:
                // Finds the highest tier among the other castle cells. This line is shown only if
                // the upgrade makes this castle strictly the highest. Example: at Tier 2 with the
                // other castles at 1 and 3, the max is 3 and 3 < 3 is false, so the line is
                // hidden. With the others at 2 or below, it is shown with 4.
                int maxTierBesidesCurrent = 0;
                foreach (GridCell cell in ClientRealmState.CastleCells)
                {
                    if (m_cell != cell && cell.Tier > maxTierBesidesCurrent)
                    {
                        maxTierBesidesCurrent = cell.Tier;
                    }
                }
                if(maxTierBesidesCurrent < m_cell.Tier + 1)
                {
					// Tier + 2 is passed, the same next-tier number used by the other "+ 1 + 1"
					// cases; for Tier 2 the argument is 4.
					return string.Format(effectsString, (m_cell.Tier + 1) + 1);
                }
                break;
            
            case LocalizedStringID.Upgrade_Base_Benefit2:
				return string.Format(effectsString, (m_cell.Tier + 1) + 1);
                
            case LocalizedStringID.Upgrade_Base_Benefit3:
                // Formats the gain in allowed town buildings, for example 8 at the next tier minus
                // 6 now gives 2.
                return string.Format(effectsString, m_cell.GetMaxTownBuildings(m_cell.Tier + 1) - m_cell.MaxTownBuildings);
                
            case LocalizedStringID.Upgrade_Base_Benefit4:
                return string.Format(effectsString, m_cell.GetMaxTownWalls(m_cell.Tier + 1) - m_cell.MaxTownWalls);
                
            case LocalizedStringID.Upgrade_Base_Benefit5:
                return string.Format(effectsString, ClientRealmState.MaxCityWorkers(m_cell.Tier + 1) - ClientRealmState.MaxCityWorkers(m_cell.Tier));
                
            case LocalizedStringID.Upgrade_Blacksmith_Benefit1:
                return string.Format(effectsString, (m_cell.TierCollectionValue(m_cell.Tier + 1, false) - m_cell.TierCollectionValue(m_cell.Tier, false)) * 10);
                
            case LocalizedStringID.Upgrade_Tavern_Benefit1:
                return string.Format(effectsString, (m_cell.TierCollectionValue(m_cell.Tier + 1, false) - m_cell.TierCollectionValue(m_cell.Tier, false)) * 10);
                
            case LocalizedStringID.Upgrade_Tavern_Benefit2:
                return string.Format(effectsString, m_cell.Tier + 1 + 1);
                
            case LocalizedStringID.Upgrade_Harbour_Benefit1:
                return string.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.Fish).TierExtractionValue(m_cell.Tier + 1) - ClientRealmState.GetStructureSetup(GridCellType.Fish).TierExtractionValue(m_cell.Tier)) * 10);
                
            case LocalizedStringID.Upgrade_Harbour_Benefit2:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));
                
            case LocalizedStringID.Upgrade_Farm_Benefit1:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));
                
            case LocalizedStringID.Upgrade_Farm_Benefit2:
                return string.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(m_cell.Tier + 1, false) - ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(m_cell.Tier, false)) * 10);
                
            case LocalizedStringID.Upgrade_Farm_Benefit3:
                return string.Format(effectsString, m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier));

            case LocalizedStringID.Upgrade_WoodCutter_Benefit1:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_WoodCutter_Benefit2:
                return string.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.DecidForest).TierCollectionValue(m_cell.Tier + 1, false) - ClientRealmState.GetStructureSetup(GridCellType.DecidForest).TierCollectionValue(m_cell.Tier, false)) * 10);

            case LocalizedStringID.Upgrade_WoodCutter_Benefit3:
                return string.Format(effectsString, m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier));

            case LocalizedStringID.Upgrade_Quarry_Benefit1:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_Quarry_Benefit2:
                return string.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.StoneDeposit).TierExtractionValue(m_cell.Tier + 1) - ClientRealmState.GetStructureSetup(GridCellType.StoneDeposit).TierExtractionValue(m_cell.Tier)) * 10);

            case LocalizedStringID.Upgrade_Quarry_Benefit3:
                return string.Format(effectsString, ClientRealmState.GetStructureSetup(GridCellType.GoldDeposit).TierExtractionValue(m_cell.Tier + 1) - ClientRealmState.GetStructureSetup(GridCellType.GoldDeposit).TierExtractionValue(m_cell.Tier));
                
            case LocalizedStringID.Upgrade_SheepFarm_Benefit1:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));
                
            case LocalizedStringID.Upgrade_SheepFarm_Benefit2:
                // Unlike the other collection deltas in this switch, the Shear delta is not
                // multiplied by ten.
                return string.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Shear, m_cell.Tier + 1) - ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Shear, m_cell.Tier)));
                
            case LocalizedStringID.Upgrade_SheepFarm_Benefit3:
                return string.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Butcher, m_cell.Tier + 1) - ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Butcher, m_cell.Tier)) * 10);
                
            case LocalizedStringID.Upgrade_SheepFarm_Benefit4:
                return string.Format(effectsString, m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier));
                
            case LocalizedStringID.Upgrade_CattleFarm_Benefit1:
                return string.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));
                
            case LocalizedStringID.Upgrade_CattleFarm_Benefit2:
                return string.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Trade, m_cell.Tier + 1) - ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Trade, m_cell.Tier)) * 10);
                
            case LocalizedStringID.Upgrade_CattleFarm_Benefit3:
                return string.Format(effectsString, ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Skin, m_cell.Tier + 1) - ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Skin, m_cell.Tier));
                
            case LocalizedStringID.Upgrade_CattleFarm_Benefit4:
                return string.Format(effectsString, m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier));
                
            case LocalizedStringID.Upgrade_Barracks_Benefit1:
            case LocalizedStringID.Upgrade_ArcheryRange_Benefit1:
            case LocalizedStringID.Upgrade_Stables_Benefit1:
            case LocalizedStringID.Upgrade_KnightsQuarters_Benefit1:
                // Each of the four military buildings formats the name of its resident unit
                // together with the next-tier number.
                string unitName = LanguageManager.GetLocalizedString(UnitTypeInfo.GetNameLocalizedStringID(m_cell.ResidentUnit.Type));
                return string.Format(effectsString, unitName, m_cell.Tier + 1 + 1);
                
            case LocalizedStringID.Upgrade_Church_Benefit1:
				int maxLevel;
                // ActivePower returns the power type and reports its maximum level through
                // maxLevel; the text shows maxLevel + 1.
                string powerName = LanguageManager.GetLocalizedString(PowerTypeInfo.GetNameLocalizedStringID(m_cell.ActivePower(out maxLevel)));
                return string.Format(effectsString, powerName, maxLevel + 1);
        }

        return string.Empty;
    }

    /// <summary>
    /// Rebuilds the preview for the next tier: it names the building and rank, clears the display,
    /// creates the scene and model, and places them using castle or non-castle settings.
    /// </summary>
    private void ShowBuildingScene()
    {
        // Removes any model from an earlier opening before a new one is created.
        DestroyScene();
        
        Transform.FindIncludingInactive("BuildingName").GetComponent<UILabel>().text =
            LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(m_cell.CellType, false, m_cell.ExtractableResource)) 
            + " " + UIArmyLayout.GetRankString(m_cell.Tier + 1, "<RANK0>");


        Transform displayRoot = Transform.FindIncludingInactive("BuildingDisplay");
        foreach (Transform child in displayRoot.transform)
        {
            child.gameObject.SetActive(false);
        }

        // The scene and the rank string both use Tier + 1, so the preview shows the tier after the
        // upgrade.
        string sceneName = m_sceneCreator.CreateBuildingScene(m_cell.CellType, m_cell.Tier + 1, false, out m_buildingModel);
        m_scene = Transform.FindIncludingInactive(sceneName);

        // Captured before the first frame update rotates the scene; ClosePanel puts this rotation
        // back.
        m_sceneStartRotation = m_scene.transform.localRotation.eulerAngles;

        if (m_buildingModel != null)
        {
            // Parented to the scene with zero local rotation, so the model rocks together with the
            // scene.
            m_buildingModel.transform.parent = m_scene;
            m_buildingModel.transform.localEulerAngles = Vector3.zero;
        }

        UpgradePanelSettings settings = ClientRealm.RealmUISettings.UpgradePanelSettings;

        // Castle cells use their own vertical offsets and scale from the UI settings; every other
        // cell shares the non-castle values.
        var nextSceneOffset = m_cell.IsCastle ? settings.CastleSceneY : settings.NonCastleSceneY;
        var modelOffset = m_cell.IsCastle ? settings.CastleY : settings.NonCastleY;
        var modelScale = m_cell.IsCastle ? settings.CastleScale : settings.NonCastleScale;
        
        Vector3 scenePosition = m_scene.localPosition;
        scenePosition.y = nextSceneOffset;
        m_scene.localPosition = scenePosition;
        if (m_buildingModel != null)
        {
            m_buildingModel.transform.localPosition = new Vector3(0, modelOffset, 0);
            m_buildingModel.transform.localScale = Vector3.one * modelScale;
            // Puts the model and all its children on the layer named NGUI.
            GameObjectHelpers.SetLayerRecursively(m_buildingModel, LayerMask.NameToLayer("NGUI"));
        }

        m_glow.gameObject.SetActive(true);
        m_scene.gameObject.SetActive(true);
    }

    private void OnUpgradeClicked(GameObject button)
    {
        // Issues the upgrade order and closes at once; the panel does not wait for a result.
        ClientRealmState.IssueUpgradeStructureOrder(m_cell);
        ClosePanel();
    }
    
    private void OnUpgradeClickedDisabled(GameObject button)
    {
        // Reached when the disabled button is clicked; it shows the first failing condition as a
        // message.
        var result = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, false);

        ClientRealmState.ShowMessage(result.FirstError, false, 0, true);
    }

    private void OnExitClicked(GameObject button)
    {
        ClosePanel();
    }

    void ClosePanel()
    {
        // Restores the captured rotation so that the next ShowBuildingScene captures the unrotated
        // orientation.
        m_scene.transform.localRotation = new Quaternion { eulerAngles = m_sceneStartRotation };
        DestroyScene();
        GamePanelManager.HideCurrentPanel();
    }

    /// <summary>
    /// Destroys only the building model. The scene object itself stays.
    /// </summary>
    void DestroyScene()
    {
        if (m_buildingModel != null)
        {
            UnityEngine.Object.Destroy(m_buildingModel);
            m_buildingModel = null;
        }
    }
}
