/*
 * Static helpers that fill an army panel's UI from mission data. Enemy units sit in a 3-by-3 grid
 * of stands indexed row*3+col. UpdateEnemyArmyStands refreshes every stand, the selection label
 * and the per-row reinforcement icons. The icons are found by name and wired by
 * SetReinforcementIconCallbacks to one stored callback. UnitSlot gathers one slot's widgets by
 * indexed or fixed child names, and the remaining methods turn difficulty values and rank numbers
 * into colours, localized text and star strings.
 */
using System;
using KingdomsClient;
using UnityEngine;


public static class UIArmyLayout
{
    #region Delegates
    public delegate void ReinforcementsIconCallback();
    #endregion


    #region Public Classes

    /// <summary>
    /// Widgets of one enemy stand. UpdateEnemyUnit needs all three set.
    /// </summary>
    public class UnitStand
    {
        public UISprite UnitIcon { get; set; }
        public UISprite Highlight { get; set; }
        public UIButton Button { get; set; }
    }

    public class UnitSlot
    {
        public UnitSlot()
        {
        }

        /// <summary>
        /// Finds the eight numbered child widgets under parent; index 2, for example, finds
        /// "background2" and "icon2". The drop surface, drag item, button and collider come from
        /// parent itself. Each named child must exist, because GetComponent is called on the search
        /// result.
        /// </summary>
        public UnitSlot( Transform parent, int index )
        {
            Background      = parent.FindIncludingInactive( "background" + index ).GetComponent<UISprite>();
            Frame           = parent.FindIncludingInactive( "frame" + index ).GetComponent<UISprite>();
            UnitIcon        = parent.FindIncludingInactive( "icon" + index ).GetComponent<UISprite>();
            Highlight       = parent.FindIncludingInactive( "highlight" + index ).GetComponent<UISprite>();
            WarningIcon     = parent.FindIncludingInactive( "warning" + index ).GetComponent<UISprite>();
            PadLockIcon     = parent.FindIncludingInactive( "padLock" + index ).GetComponent<UISprite>();
            RemoveButton    = parent.FindIncludingInactive( "remove" + index ).GetComponent<UIButton>();
            RankLabel       = parent.FindIncludingInactive( "rank" + index ).GetComponent<UILabel>(); 

            DropSurface     = parent.GetComponent<MilitaryUnitDragDropSurface>();
            DropItem        = parent.GetComponent<MilitaryUnitDragDropItem>();
            Button          = parent.GetComponent<UIButton>();
            Collider        = parent.GetComponent<Collider>();
        }

        /// <summary>
        /// Fixed child names are used here instead of numbered ones. Frame, PadLockIcon,
        /// RemoveButton, Button, Collider and the drag-drop components stay null.
        /// </summary>
        public UnitSlot( Transform parent )
        {
            Background      = parent.FindIncludingInactive( "DragItem" ).GetComponent<UISprite>();
            WarningIcon     = parent.FindIncludingInactive( "DragWarning" ).GetComponent<UISprite>();
            Highlight       = parent.FindIncludingInactive( "DragHighlight" ).GetComponent<UISprite>();
            UnitIcon        = parent.FindIncludingInactive( "DragIcon" ).GetComponent<UISprite>();
            RankLabel       = parent.FindIncludingInactive( "Rank" ).GetComponent<UILabel>(); 
        }

        public float FlashingTimer { get; set; }
        public UISprite CatapultIcon { get; set; }
        public float RemovalTimer { get; set; }
        public UISprite Frame { get; private set; }
        public UISprite Background { get; set; }
        public UISprite UnitIcon { get; set; }
        public UISprite Highlight { get; set; }
        public UISprite WarningIcon { get; private set; }
        public UISprite PadLockIcon { get; private set; }
        public UIButton Button { get; set; }
        public UIButton RemoveButton { get; private set; }
        public UILabel RankLabel { get; private set; }
        public MilitaryUnitDragDropSurface DropSurface { get; private set; }
        public MilitaryUnitDragDropItem DropItem { get; private set; }
        public Collider Collider { get; set; }


        /// <summary>
        /// RankLabel is null after the parameterless constructor, and then the rank is ignored.
        /// </summary>
        public void SetRank(int rank)
        {
            if(RankLabel != null)
            {
                RankLabel.text = GetRankString(rank);
            }
        }

        /// <summary>
        /// Hides the icon, highlight, warning and rank, leaving background and frame as they are.
        /// Icon, highlight and warning must be set.
        /// </summary>
        public void CleanCard()
        {
            NGUITools.SetActive( UnitIcon.gameObject, false );
            NGUITools.SetActive( Highlight.gameObject, false );
            NGUITools.SetActive( WarningIcon.gameObject, false );
            if(RankLabel != null)
            {
                NGUITools.SetActive( RankLabel.gameObject, false );
            }
        }

    }
    #endregion


    #region Public  Methods
    /// <summary>
    /// One callback shared by all panels. Each call to SetReinforcementIconCallbacks replaces it,
    /// so icons wired by an earlier panel call the newest callback.
    /// </summary>
    static UIArmyLayout.ReinforcementsIconCallback MS_reinforcementsIconCallback;

	/// <summary>
	/// Column 3 of the unit grid holds each row's reinforcement, so UnitTypes needs at least four
	/// columns.
	/// </summary>
	public static bool RowHasReinforcements( BattleSystemSetup.MissionSetup enemyConfig, int row )
	{
		return enemyConfig.UnitTypes[3, row] != UnitType.None;
	}
	
	/// <summary>
	/// Each existing icon from "Reinforcements0" to "Reinforcements2" gets the shared handler. Each
	/// icon found must carry a UIButtonClick.
	/// </summary>
	public static void SetReinforcementIconCallbacks( Transform panelTransform, UIArmyLayout.ReinforcementsIconCallback callback )
	{
		MS_reinforcementsIconCallback = callback;
		
		for ( int i = 0; i < 3; i++ )
		{
			Transform icon = panelTransform.FindIncludingInactive( "Reinforcements" + i );
			if ( icon != null )
			{
				icon.GetComponent<UIButtonClick>().OnClicked = OnReinforcementsIconClicked;
			}
		}
	}
	
	private static void OnReinforcementsIconClicked(GameObject button)
	{
		if(MS_reinforcementsIconCallback!=null)
		{
			MS_reinforcementsIconCallback();
		}
	}
    
    /// <summary>
    /// Needs nine unitStands, since row 1, col 2 maps to stand 5. With autoSelect, the first
    /// occupied cell in row-major order replaces selectedEnemyUnitIndex, but only locally; the
    /// caller's value is unchanged. Only the selected unit's type and tier feed the label, which is
    /// hidden when no occupied cell matches the selection.
    /// </summary>
    public static void UpdateEnemyArmyStands(ClientRealmState clientRealmState, Transform panelTransform, BattleSystemSetup.MissionSetup missionSetup, UnitStand[] unitStands, UILabel unitSelectionLabel, int selectedEnemyUnitIndex, bool autoSelect)
    {
		bool[] reinforcements = new bool[3];

        // Fetch the current unit info
        UnitType currentUnitType = UnitType.None;
        int currentUnitRank = -1;

        bool foundNextSelection = false;

		for(int row = 0; row < 3; ++row)
		{
			reinforcements[row] = RowHasReinforcements(missionSetup, row);
			
            for(int col = 0; col < 3; ++col)
            {
                int unitIndex = row * 3 + col;

                UnitType currentUnit = missionSetup.UnitTypes[row, col];
                int currentUnitTier = missionSetup.UnitTiers[row, col];

                if(currentUnit == UnitType.None)
                {
                    UpdateEnemyUnit(unitStands, unitIndex, UnitType.None, false);
                }
                else 
                {
                    // For example, with row 0 empty and cell (1,0) occupied, the selection becomes
                    // stand 3.
                    if ( !foundNextSelection && autoSelect )
                    {
                        foundNextSelection = true;
                        selectedEnemyUnitIndex = unitIndex;
                    }

                    UpdateEnemyUnit(unitStands, unitIndex, currentUnit, selectedEnemyUnitIndex == unitIndex);

                    if(unitIndex == selectedEnemyUnitIndex)
                    {
                        currentUnitType = currentUnit;
                        currentUnitRank = currentUnitTier;
                    }
                }
            }
        }

        // Unit info
        NGUITools.SetActive( unitSelectionLabel.gameObject, currentUnitType != UnitType.None );
        if ( currentUnitType != UnitType.None )
		{
			// Shows the unit name followed by one to three "<RANK0>" symbols, chosen by tier.
			unitSelectionLabel.text = clientRealmState.GetUnitNameString( currentUnitType ) + " " + GetRankString( currentUnitRank, "<RANK0>" );
		}
		
		 //Reinforcements
		for( int r = 0; r < reinforcements.Length; r++ )
		{
			Transform reinforcementTransform = panelTransform.FindIncludingInactive( "Reinforcements" + r );
			if(reinforcementTransform != null)
			{
				NGUITools.SetActive(reinforcementTransform.gameObject, reinforcements[r]);		
			}
		}
	}

	/// <summary>
	/// Maps a stand index to grid coordinates in reverse: x = 2 - i/3 and y = 2 - i%3, so 0 gives
	/// (2,2) and 5 gives (1,0). Any index outside 0..8 gives (0,0), the same as index 8.
	/// </summary>
	public static void GetCoordinateFromIndex( int i, out int x, out int y )
	{
		y = x = 0;
		switch ( i )
		{
			case 0: x = 2; y = 2; break;
			case 1: x = 2; y = 1; break;
			case 2: x = 2; y = 0; break;
			case 3: x = 1; y = 2; break;
			case 4: x = 1; y = 1; break;
			case 5: x = 1; y = 0; break;
			case 6: x = 0; y = 2; break;
			case 7: x = 0; y = 1; break;
			case 8: x = 0; y = 0; break;
		}
	}
	
	/// <summary>
	/// Colour slots 0 to 4 follow difficulty order from Easy to Insane. Any other value gets white.
	/// </summary>
	public static Color GetColorForDifficulty( DifficultyType difficulty )
	{
		switch (difficulty)
		{
			case DifficultyType.Easy:
				return ClientRealm.RealmUISettings.BattleDifficultyColor[0];
				
			case DifficultyType.Normal:
				return ClientRealm.RealmUISettings.BattleDifficultyColor[1];
				
			case DifficultyType.Challenging:
				return ClientRealm.RealmUISettings.BattleDifficultyColor[2];
				
			case DifficultyType.Brutal:
				return ClientRealm.RealmUISettings.BattleDifficultyColor[3];
				
			case DifficultyType.Insane:
				return ClientRealm.RealmUISettings.BattleDifficultyColor[4];
				
			default:
				return Color.white;
		}
	}
	
	/// <summary>
	/// Unlisted difficulties return null, so callers must handle a missing label.
	/// </summary>
	public static string GetLabelForDifficulty( LanguageManager languageManager, DifficultyType difficulty )
	{
		switch (difficulty)
		{
			case DifficultyType.Easy:
				return languageManager.GetLocalizedString( LocalizedStringID.Missions_Difficulty_Easy );
				
			case DifficultyType.Normal:
				return languageManager.GetLocalizedString( LocalizedStringID.Missions_Difficulty_Normal );
				
			case DifficultyType.Challenging:
				return languageManager.GetLocalizedString( LocalizedStringID.Missions_Difficulty_Challenging );
				
			case DifficultyType.Brutal:
				return languageManager.GetLocalizedString( LocalizedStringID.Missions_Difficulty_Brutal );
				
			case DifficultyType.Insane:
				return languageManager.GetLocalizedString( LocalizedStringID.Missions_Difficulty_Insane );
				
			default:
				return null;
		}
	}
	
	/// <summary>
	/// Brutal and Insane share the high-XP text, and an unlisted difficulty looks up
	/// LocalizedStringID.None. A multiplier of 2 or 3 appends a tag, so Normal with 3 gives the low
	/// text plus " &lt;x3&gt;"; other multipliers add nothing.
	/// </summary>
	public static string GetExpRewardForDifficulty( LanguageManager languageManager, DifficultyType difficulty, int xpMultiplier )
	{
		LocalizedStringID stringID = LocalizedStringID.None;

		switch ( difficulty )
		{
		    case DifficultyType.Easy:
		        stringID = LocalizedStringID.Missions_EXP_None;
		        break;
				
		    case DifficultyType.Normal:
                stringID = LocalizedStringID.Missions_EXP_Low;
				break;
				
		    case DifficultyType.Challenging:
                stringID = LocalizedStringID.Missions_EXP_Medium;
				break;
				
		    case DifficultyType.Brutal:
            case DifficultyType.Insane:
                stringID = LocalizedStringID.Missions_EXP_High;
				break;
				
		    default:
				break;
		}

        string lString = languageManager.GetLocalizedString( stringID );

        if ( xpMultiplier == 3 )
        {
            lString += " <x3>";
        }
        else if ( xpMultiplier == 2 )
        {
            lString += " <x2>";
        }

		return lString;
	}
	
	/// <summary>
	/// Produces rankIndex+1 symbols, capped at three: 0 gives one, 1 gives two and 5 gives three. A
	/// negative index gives an empty string.
	/// </summary>
	public static string GetRankString(int rankIndex, string starSymbol = "<Star>")
	{
		string rankString = string.Empty;
		for(int starsDrawn = 0; starsDrawn <= Math.Min(2, rankIndex); ++starsDrawn)
		{
			rankString += starSymbol;
		}
		return rankString;
	}
	#endregion


    #region Private Methods

    #region UpdateEnemyUnit

    /// <summary>
    /// An empty cell hides the icon and highlight and disables the button. An occupied cell shows
    /// its portrait and shows the highlight only when selected.
    /// </summary>
    private static void UpdateEnemyUnit(UnitStand[] unitStands, int index, UnitType unitType, bool highlight)
    {
        if (unitType == UnitType.None)
        {
            NGUITools.SetActive(unitStands[index].UnitIcon.gameObject, false);
            NGUITools.SetActive(unitStands[index].Highlight.gameObject, false);
            unitStands[index].Button.isEnabled = false;
        }
        else
        {
            NGUITools.SetActive(unitStands[index].UnitIcon.gameObject, true);
            NGUITools.SetActive(unitStands[index].Highlight.gameObject, highlight);
            unitStands[index].Button.isEnabled = true;
            unitStands[index].UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType);
        }
    }
    #endregion
    #endregion
}
