/*
 * Holds the prefabs, materials, colours, sizes and timings of the realm interface as public fields
 * that carry no logic of their own. The only behaviour is HexSelectionHeight, which looks up the
 * height at which the selection diamond floats for a cell type. It scans the SelectionHeights
 * entries, each pairing a cell type with a height, and falls back to DefaultSelectionHeight when
 * nothing matches.
 */
using System;
using KingdomsClient;
using UnityEngine;

/// <summary>
/// Height above the cell at which the selection diamond floats for one cell type.
/// </summary>
[Serializable]
public class CellTypeSelectionHeight
{
    /// <summary>
    /// Compared by equality against the requested type in HexSelectionHeight.
    /// </summary>
    public GridCellType CellType;
    public float Height;
}

/// <summary>
/// Prefabs, materials, colours and sizes of the realm interface.
/// </summary>
public class ClientRealmUISetup : MonoBehaviour
{
    public GameObject GridCellIconPrefab;
    public GameObject RegionPlateGridCellIconPrefab;
    public GameObject PickupResouceValuePrefab;
    public GameObject WorkerAddedPrefab;
    public GameObject BonusCollected;
    public GameObject TutorialHighlightPrefab;
    public GameObject SelectedCellHighlightModel;
    public GameObject HeightDisplayArrowUp;
    public GameObject HeightDisplayArrowDown;

    public Material AreaHighlightMaterial;
    public Material HeightLevelsMaterial;

    public float HeightLevelSize;
    public int HeightLevelsRadius;
    public bool HeightLevelsVisiblePanel;
    public Color[] HeightArrowLevelColors;

    public float PCUIScale = 1;
    public int UIConstructionProgressBarWidth;
    public Color UIConstructionProgressBarColourUpto1Hour;
    public Color UIConstructionProgressBarColourUpto8Hours;
    public Color UIConstructionProgressBarColourUpto1Day;
    public Color UIConstructionProgressBarColourInfinite;
    public Color FrozenProgressBarColour;

    /// <summary>
    /// One colour per crafting quality: failed (scrap), normal, good, perfect.
    /// </summary>
    public Color[] CraftingQualityColours;

    public float DefaultSelectionHeight;
    /// <summary>
    /// Searched in order by HexSelectionHeight. When two entries share a cell type the first one
    /// wins, and types missing from the array use DefaultSelectionHeight.
    /// </summary>
    public CellTypeSelectionHeight[] SelectionHeights;

    public HighlightColorSequence[] TutorialHighlightColorSequence;
    public UpgradePanelSettings UpgradePanelSettings;

    public Color[] SeasonPanelGoodBadColours;
    public Color[] SeasonPanelHeaderColourPairs;
    public Color[] BattleDifficultyColor;
    public Color CelebrationPVPCenterColor;
    public Color ResourceTextNormalColor;
    public Color ResourceTextCappedColor;
    public Color UnitCustomizationUpgradeAvalableColor;

    public Color MastersListItemAssigned;
    public Color MastersListItemFulfilling;
    public Color MastersListItemFulfilledButUnassigned;
    public Color MastersListItemUnfulfilled;

    public Color ArmySetupPanelListHighlightColor;
    public Color ArmySetupPanelListUsedColor;
    public Color ArmySetupPanelListUnusedColor;
    public Color ArmySetupPanelListUsedFontColor;
    public Color ArmySetupPanelDropHighlightColor;
    public Color ArmySetupPanelDropUsedColor;
    public Color ArmySetupPanelInjuredColor;
    public float ArmySetupPanelDropHighlightFrequency;
    public float ArmySetupPanelDropHighlightAnimationLength;
    public float ArmySetupPanelDropMovingAnimationLength;
    public float ArmySetupPanelDropHidingAnimationLength;

    /// <summary>
    /// Cell types without an entry of their own use the default height.
    /// </summary>
    public float HexSelectionHeight(GridCellType cellType)
    {
        // A null array skips the search, so every cell type gets DefaultSelectionHeight.
        if (SelectionHeights != null)
        {
            // A linear scan, so the cost grows with the number of entries. The first entry
            // matching the type returns; for example, entries {Farm, 2} then {Farm, 5} give 2 for
            // Farm.
            foreach (CellTypeSelectionHeight entry in SelectionHeights)
            {
                if (entry.CellType == cellType)
                    return entry.Height;
            }
        }
        // Reached for a null array, or when no entry matches, such as a type listed nowhere.
        return DefaultSelectionHeight;
    }
}
