/*
 * Shows the crafting item attached to one grid cell and lets the user advance, destroy or confirm
 * it. The display includes the item's icon, a bonus text per quality tier, a five-stage progress
 * bar with a timer for the current stage, and a quality bar built from each finished stage's
 * result. Setup stores the cell and the panel the user came from, assigns a new item to the cell
 * when a starting type is given, fills in the fixed content, then runs one refresh. Each later
 * frame update re-reads the item from the client crafting manager and calls UpdateButtons,
 * UpdateStage and UpdateQualityBar in that order. The costs fetched in UpdateButtons are kept in
 * fields that the cost labels and the disabled-click messages also read.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
   /// <summary>
   /// Displays information about the item the user is crafting and confirms the user's pick when the crafting is complete.
   /// </summary>
   public class CraftingItemPanel : GamePanel
   {
      /// <summary>
      /// Holds the two resource types and amounts one crafting option costs; UpdateButtons fills it
      /// through the out parameters of GetCraftingCost.
      /// </summary>
      private struct CraftingCost
      {
         public ResourceType ResourceType0;
         public ResourceType ResourceType1;
         public int ResourceCost0;
         public int ResourceCost1;
      }

      /// <summary>
      /// Cell whose crafting item is shown; every refresh, request and panel switch in this class
      /// is keyed on it.
      /// </summary>
      private KingdomsRealm.GridCell m_cell;
      /// <summary>
      /// When non-null, Setup routes the back button to unit selection for this cell, and this
      /// value takes precedence over m_customizingUnit.
      /// </summary>
      private KingdomsRealm.GridCell m_unitSelectionCell;
      /// <summary>
      /// When non-null and there is no unit selection cell, the back button returns to
      /// customization of this unit.
      /// </summary>
      private MilitaryConfig.Unit m_customizingUnit;
      /// <summary>
      /// Re-read from the crafting manager on every frame update, so handlers act on the item as of
      /// the last refresh.
      /// </summary>
      private KingdomsRealm.CraftingItem m_craftingItem;
      /// <summary>
      /// Taken from the cell's structure in Setup; its LastQualityBarFlashed lives on the
      /// structure, so a bar that has already flashed does not flash again when the panel is
      /// reopened.
      /// </summary>
      private ClientBlacksmithStructure m_blacksmithStructure;

      /// <summary>
      /// Cost of a normal craft for the current stage; used by the cost label and by the
      /// disabled-click message.
      /// </summary>
      private CraftingCost m_craftingCost;
      /// <summary>
      /// Same as m_craftingCost, but for master crafting.
      /// </summary>
      private CraftingCost m_masterCraftingCost;

      /// <summary>
      /// Kept only so that cancelling a destroy can reopen this panel with the same arguments.
      /// </summary>
      CraftingItemType m_startingItemType;
      int m_startingItemIndex;

      readonly UILabel m_stageLabel;
      readonly UICostButton m_craftButton;
      readonly UICostButton m_masterCraftButton;
      readonly UIButton m_backButton;
      readonly UIButton m_destroyButton;
      readonly UILabel m_craftingMaterialValueLabel;

      /// <summary>
      /// One timer label per crafting stage; only the label for the current stage is ever shown.
      /// </summary>
      readonly UILabel[] m_stageTimerLabels = new UILabel[5];
      readonly UIScrollBar m_stageBar;

      /// <summary>
      /// One bar segment per stage, laid end to end inside the quality frame as stages finish.
      /// </summary>
      readonly UISprite[] m_qualityBars = new UISprite[5];
      /// <summary>
      /// Markers for the three result boundaries from the crafting settings, placed once in Setup.
      /// </summary>
      readonly UISprite[] m_qualityDividers = new UISprite[3];
      readonly UIWidget m_qualityFrameWidget;

      readonly UILabel m_scrapLabel;
      readonly UILabel m_normalLabel;
      readonly UILabel m_goodLabel;
      readonly UILabel m_perfectLabel;
      readonly UILabel m_qualityHeaderLabel;
      readonly UISprite m_equipmentIconSprite;

      readonly UISprite m_unitIconSprite;
      readonly UILabel m_itemTitleLabel;
      /// <summary>
      /// True while the most recently finished stage's bar is fading from full overbright back to
      /// normal.
      /// </summary>
      bool m_qualityBarFlashing = false;
      float m_flashingTimer = 0;

      readonly UILabel m_titleLabel;

      /// <summary>
      /// Instantiates a new instance of the CraftingItemPanel class.
      /// </summary>
      /// <param name="panelManager">The game panel manager that is creating this game panel.</param>
      public CraftingItemPanel( GamePanelManager panelManager ) :
         base( panelManager, GamePanelType.CraftingItemPanel )
      {
         m_titleLabel = InitialiseLabel( "PanelTitle", LocalizedStringID.Crafting_Title_Crafting );
         m_itemTitleLabel = InitialiseLabel( "TitleLabel", LocalizedStringID.Crafting_ItemBeingCrafted );
         m_qualityHeaderLabel = InitialiseLabel( "QualityHeaderLabel", LocalizedStringID.Crafting_WeaponQuality );
         m_scrapLabel = InitialiseLabel( "QualityName0", LocalizedStringID.Crafting_Quality_Scrap );
         m_normalLabel = InitialiseLabel( "QualityName1", LocalizedStringID.Crafting_Quality_Normal );
         m_goodLabel = InitialiseLabel( "QualityName2", LocalizedStringID.Crafting_Quality_Good );
         m_perfectLabel = InitialiseLabel( "QualityName3", LocalizedStringID.Crafting_Quality_Perfect );
         InitialiseLabel( "CraftingMaterialLabel", LocalizedStringID.Crafting_CraftingMaterial );

         // The material count label works as a button that explains how to get crafting material.
         InitialiseButton( "CraftingMaterialValueLabel", OnCraftingMaterialValueClicked );
         m_craftingMaterialValueLabel = GetLabel( "CraftingMaterialValueLabel" );

         m_stageLabel = GetLabel( "StageLabel" );
         m_equipmentIconSprite = GetSprite( "EquipmentSprite" );
         m_unitIconSprite = GetSprite( "UnitSprite" );
         // The disabled handler lets a click on a greyed-out destroy button still explain why it
         // is unavailable.
         m_destroyButton = InitialiseButton( "DestroyButton", OnDestroyClick, OnDestroyClickedWhenDisabled, "DestroyLabel", LocalizedStringID.Crafting_Action_Destroy );

         m_craftButton = InitialiseCostButton( "CraftButton",
            OnCraftButtonClicked, OnCraftButtonClickedWhenDisabled,
            "CraftButtonLabel", LocalizedStringID.Crafting_Action_Craft, "CraftButtonValueLabel" );

         m_masterCraftButton = InitialiseCostButton( "MasterCraftButton",
            OnMasterCraftClicked, OnMasterCraftButtonClickedWhenDisabled,
            "MasterCraftLabel", LocalizedStringID.Crafting_Action_MasterCraft, "MasterCraftValueLabel" );

         // The confirm button's handler closes the panel and only acts further when crafting is
         // done.
         InitialiseButton( "ConfirmButton", OnConfirmClick );
         // Default back behaviour; Setup replaces this handler to match where the user came from.
         m_backButton = InitialiseButton( "BackButton", OnBackToCraftingSetupClick );
         // FindIncludingInactive is used because these objects may be hidden when the panel is
         // built.
         m_qualityFrameWidget = TransformHelpers.FindIncludingInactive( Transform, "QualityFrame" ).GetComponent<UIWidget>();
         m_stageBar = TransformHelpers.FindIncludingInactive( Transform, "StageScrollBar" ).GetComponent<UIScrollBar>();

         m_qualityDividers[0] = GetSprite( "QualityDivider0" );
         m_qualityDividers[1] = GetSprite( "QualityDivider1" );
         m_qualityDividers[2] = GetSprite( "QualityDivider2" );


         // Five bars and five timer labels are looked up by index suffix, matching the five stages
         // used throughout.
         for( int i = 0; i < 5; ++i )
         {
            m_qualityBars[i] = TransformHelpers.FindIncludingInactive( Transform, "QualityBar" + i ).GetComponent<UISprite>();
            m_stageTimerLabels[i] = TransformHelpers.FindIncludingInactive( Transform, "StageTimer" + i ).GetComponent<UILabel>();
         }
      }

      public override void Hide( bool fade = false )
      {
         // The guard stops a repeated Hide from issuing the clear request a second time.
         if( m_state != StateType.Hidden )
         {
            base.Hide( fade );

            // Clears an item that was set on the cell but never started (stage 0, no crafting
            // running), so leaving the panel does not leave an unstarted item on the cell.
            if( m_cell != null && !m_cell.IsCrafting && ClientRealmState.ClientCraftingManager != null )
            {
               KingdomsRealm.CraftingItem craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem( m_cell );

               if( craftingItem != null && craftingItem.CurrentStageIndex == 0 )
               {
                  ClientRealmState.IssueClearCraftingItemFromCellRequest( m_cell );
               }
            }
         }
      }

      public void Setup( KingdomsRealm.GridCell cell, CraftingItemType startingItemType, int startingItemIndex,
         MilitaryConfig.Unit customizingUnit, KingdomsRealm.GridCell unitSelectionCell )
      {
         // The cell should be able to access the full crafting item
         m_cell = cell;
         m_startingItemType = startingItemType;
         m_startingItemIndex = startingItemIndex;
         m_customizingUnit = customizingUnit;
         m_unitSelectionCell = unitSelectionCell;

         // Picks the back button's destination; each choice also destroys the unstarted item
         // before switching panels.
         if( unitSelectionCell != null )       // This is used for craft-as-you-recruit: start a crafting matching units available in cell
         {
            m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToUnitSelectionClick;
         }
         else if( customizingUnit != null )    // This is used for CustomizeUnitCraft
         {
            m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToUnitCustomizationClick;
         }
         else
         {
            m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToCraftingSetupClick;
         }

         ClientCraftingManager craftingManager = ClientRealmState.ClientCraftingManager;

         // The item is assigned locally before the request is issued, so the GetCraftingItem call
         // below already returns it. When the type is None, Setup shows whatever item the cell
         // already holds.
         if( startingItemType != CraftingItemType.None )
         {
            ClientRealmState.ClientCraftingManager.SetCraftingItemToCell( m_cell, startingItemType, startingItemIndex );
            ClientRealmState.IssueSetCraftingItemToCellRequest( m_cell, startingItemType, startingItemIndex );
         }

         m_craftingItem = craftingManager.GetCraftingItem( cell );
         // Nothing on the panel is configured when the cell holds no item.
         if( m_craftingItem != null )
         {
            m_blacksmithStructure = m_cell.Structure as ClientBlacksmithStructure;

            m_itemTitleLabel.text = LanguageManager.GetLocalizedString( KingdomsRealm.CraftingItem.GetNameID( m_craftingItem.Type, m_craftingItem.ItemIndex ) );

            // Get the quality header text
            m_qualityHeaderLabel.text = LanguageManager.GetLocalizedString( ClientCraftingManager.GetQualityTitle( m_craftingItem.Type, m_craftingItem.ItemIndex ) );

            switch( m_craftingItem.Type )
            {
               case CraftingItemType.Troopsequipments:
               case CraftingItemType.Medals:
                  // Only show the equipment icon
                  NGUITools.SetActive( m_equipmentIconSprite.gameObject, true );
                  NGUITools.SetActive( m_unitIconSprite.gameObject, false );

                  // Equipment shows its Good-quality sprite as a neutral preview, and medals use
                  // their medal-type sprite.
                  m_equipmentIconSprite.spriteName = ( m_craftingItem.Type == CraftingItemType.Troopsequipments ) ?
                     ClientCraftingManager.GetEquipmentItemSpriteName( KingdomsRealm.CraftingItem.GetEquipmentType( m_craftingItem.ItemIndex ), CraftingQualityType.Good ) :
                     EquipmentItemTypeInfo.GetEquipmentItemSpriteName( KingdomsRealm.CraftingItem.GetMedalType( m_craftingItem.ItemIndex ) );

                  NGUITools.SetActive( m_goodLabel.gameObject, true );
                  NGUITools.SetActive( m_perfectLabel.gameObject, true );
                  break;
               case CraftingItemType.BattleConsumable:
               {
                  NGUITools.SetActive( m_equipmentIconSprite.gameObject, true );
                  NGUITools.SetActive( m_unitIconSprite.gameObject, false );
                  m_equipmentIconSprite.spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();

                  NGUITools.SetActive( m_goodLabel.gameObject, true );
                  NGUITools.SetActive( m_perfectLabel.gameObject, true );
               }
               break;
               case CraftingItemType.MilitaryUnit:
                  NGUITools.SetActive( m_equipmentIconSprite.gameObject, false );
                  NGUITools.SetActive( m_unitIconSprite.gameObject, true );
                  // For military units the item index is the UnitType value.
                  UnitType selectedUnitType = (UnitType)m_craftingItem.ItemIndex;

                  // Artillery has no Good or Perfect tier labels on this panel.
                  NGUITools.SetActive( m_goodLabel.gameObject, !UnitTypeInfo.IsArtillery( selectedUnitType ) );
                  NGUITools.SetActive( m_perfectLabel.gameObject, !UnitTypeInfo.IsArtillery( selectedUnitType ) );

                  m_unitIconSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName( selectedUnitType );
                  break;
            }

            // Setup the quality panel text values
            int normalBonus = craftingManager.GetCraftingQualityBonus( m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Normal );
            int goodBonus = craftingManager.GetCraftingQualityBonus( m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Good );
            int perfectBonus = craftingManager.GetCraftingQualityBonus( m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Perfect );
            CraftingItemType craftingItemType = m_craftingItem.Type;

            // Only the scrap label gets a quality colour; the other tiers are reset to white each
            // time Setup runs.
            m_scrapLabel.color = craftingManager.GetCraftingQualityColor( CraftingQualityType.Failed );
            m_normalLabel.color = Color.white;
            m_goodLabel.color = Color.white;
            m_perfectLabel.color = Color.white;

            m_normalLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem( craftingItemType, m_craftingItem.ItemIndex, CraftingQualityType.Normal, normalBonus );
            m_goodLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem( craftingItemType, m_craftingItem.ItemIndex, CraftingQualityType.Good, goodBonus );
            m_perfectLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem( craftingItemType, m_craftingItem.ItemIndex, CraftingQualityType.Perfect, perfectBonus );

            // Each divider sits at boundary * frameWidth / 150, the same scale UpdateQualityBar
            // uses for bar widths, so bars and dividers line up; for example, a boundary of 50 in
            // a 300-wide frame gives x = 100.
            int qualityBarWidth = m_qualityFrameWidget.width;
            BattleSystemSetup.CraftingSetup craftingSetup = ClientRealmState.BattleSystemSettings.CraftingSettings;

            int q0 = craftingSetup.CraftResultBoundaries[0].Value;
            int q1 = craftingSetup.CraftResultBoundaries[1].Value;
            int q2 = craftingSetup.CraftResultBoundaries[2].Value;

            m_qualityDividers[0].transform.localPosition = new Vector3( q0 * qualityBarWidth / 150.0f, 0.0f, 0.0f );
            m_qualityDividers[1].transform.localPosition = new Vector3( q1 * qualityBarWidth / 150.0f, 0.0f, 0.0f );
            m_qualityDividers[2].transform.localPosition = new Vector3( q2 * qualityBarWidth / 150.0f, 0.0f, 0.0f );

            // The stage bar is reset and forced to redraw before the first refresh, so a value
            // from a previous item is not shown.
            m_stageBar.barSize = 0.0f;
            m_stageBar.ForceUpdate();

            // An immediate refresh with zero elapsed time fills in the buttons, stage and quality
            // bar before the first frame.
            PanelFrameStepUpdate( 0.0f );
         }
      }

      public override void PanelFrameStepUpdate( float deltaTime )
      {
         base.PanelFrameStepUpdate( deltaTime );

         // Re-fetched every frame because crafting progress can change the item held for this
         // cell.
         m_craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem( m_cell );

         // Update the panel title depending on whether crafting is done
         m_titleLabel.text = LanguageManager.GetLocalizedString( m_craftingItem.IsDoneCrafting() ? ClientCraftingManager.GetCraftedHeaderTitle(
            m_craftingItem.Type, m_craftingItem.ItemIndex ) : LocalizedStringID.Crafting_Title_Crafting );

         // Update all the crafting buttons
         UpdateButtons();

         // Update the crafting progress
         UpdateStage();

         // Update the quality bars
         UpdateQualityBar( deltaTime );
      }

      /// <summary>
      /// Any type other than Craft reads the master cost. Costs of 3 and 5 produce "3 &lt;icon&gt;
      /// 5 &lt;icon&gt;", with two spaces between the resources.
      /// </summary>
      private string GetCraftingStringValue( KingdomsRealm.CraftingManager.CraftingType craftingType )
      {
         ResourceType firstResourceType = ( craftingType == KingdomsRealm.CraftingManager.CraftingType.Craft ) ? m_craftingCost.ResourceType0 : m_masterCraftingCost.ResourceType0;
         ResourceType secondResourceType = ( craftingType == KingdomsRealm.CraftingManager.CraftingType.Craft ) ? m_craftingCost.ResourceType1 : m_masterCraftingCost.ResourceType1;
         int firstResourceCost = ( craftingType == KingdomsRealm.CraftingManager.CraftingType.Craft ) ? m_craftingCost.ResourceCost0 : m_masterCraftingCost.ResourceCost0;
         int secondResourceCost = ( craftingType == KingdomsRealm.CraftingManager.CraftingType.Craft ) ? m_craftingCost.ResourceCost1 : m_masterCraftingCost.ResourceCost1;

         return firstResourceCost + " " + IconTypeInfo.GetResourceEmoticon( firstResourceType ) + "  "
            + secondResourceCost + " " + IconTypeInfo.GetResourceEmoticon( secondResourceType );
      }

      private void UpdateButtons()
      {
         // Shows the player's current crafting material count on the clickable label.
         m_craftingMaterialValueLabel.text = ClientRealmState.GetResourceAmount( ResourceType.CraftingMaterial ) + " <Craft>";
         m_craftButton.SetValue( GetCraftingStringValue( KingdomsRealm.CraftingManager.CraftingType.Craft ) );
         m_masterCraftButton.SetValue( GetCraftingStringValue( KingdomsRealm.CraftingManager.CraftingType.MasterCraft ) );

         // The cost depends on the current stage index, so it is re-fetched for both options on
         // every refresh.
         ClientRealmState.ClientCraftingManager.GetCraftingCost( KingdomsRealm.CraftingManager.CraftingType.Craft,
            m_craftingItem.Type, m_craftingItem.ItemIndex, m_craftingItem.CurrentStageIndex,
            out m_craftingCost.ResourceType0, out m_craftingCost.ResourceCost0,
            out m_craftingCost.ResourceType1, out m_craftingCost.ResourceCost1 );

         ClientRealmState.ClientCraftingManager.GetCraftingCost( KingdomsRealm.CraftingManager.CraftingType.MasterCraft,
            m_craftingItem.Type, m_craftingItem.ItemIndex, m_craftingItem.CurrentStageIndex,
            out m_masterCraftingCost.ResourceType0, out m_masterCraftingCost.ResourceCost0,
            out m_masterCraftingCost.ResourceType1, out m_masterCraftingCost.ResourceCost1 );

         // A craft is affordable only when the player holds enough of both resources.
         bool craftHasSufficientResources = ClientRealmState.HasResourceQuantity( m_craftingCost.ResourceType0, m_craftingCost.ResourceCost0 ) &&
            ClientRealmState.HasResourceQuantity( m_craftingCost.ResourceType1, m_craftingCost.ResourceCost1 );

         bool masterCraftHasSufficientResources = ClientRealmState.HasResourceQuantity( m_masterCraftingCost.ResourceType0, m_masterCraftingCost.ResourceCost0 ) &&
            ClientRealmState.HasResourceQuantity( m_masterCraftingCost.ResourceType1, m_masterCraftingCost.ResourceCost1 );

         // Destroy stays available until all stages are done.
         m_destroyButton.isEnabled = !m_craftingItem.IsDoneCrafting();
         bool isCurrentlyCrafting = ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting( m_cell );

         // Crafting requires a fully staffed cell, no stage already running, an unfinished item
         // and enough resources; the same rules apply to master crafting on the next line.
         m_craftButton.Button.isEnabled = m_cell.IsFullyStaffed && !isCurrentlyCrafting && !m_craftingItem.IsDoneCrafting() && craftHasSufficientResources;
         m_masterCraftButton.Button.isEnabled = m_cell.IsFullyStaffed && !isCurrentlyCrafting && !m_craftingItem.IsDoneCrafting() && masterCraftHasSufficientResources;

         // Both craft buttons are hidden, not just disabled, while a stage is running.
         NGUITools.SetActive( m_craftButton.Button.gameObject, !isCurrentlyCrafting );
         NGUITools.SetActive( m_masterCraftButton.Button.gameObject, !isCurrentlyCrafting );

         // Before the first stage starts, back replaces destroy, because every back handler also
         // destroys the unstarted item.
         if( m_craftingItem.CurrentStageIndex == 0 && !isCurrentlyCrafting )
         {
            NGUITools.SetActive( m_backButton.gameObject, true );
            NGUITools.SetActive( m_destroyButton.gameObject, false );
         }
         else
         {
            NGUITools.SetActive( m_backButton.gameObject, false );
            NGUITools.SetActive( m_destroyButton.gameObject, true );
         }
      }

      public void UpdateStage()
      {
         bool isCurrentlyCrafting = ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting( m_cell );
         // After crafting starts, the label shows the current stage index + 1, capped at 5 (index
         // 4 or 5 both show stage 5 of 5); before that it shows stage 0 of 5.
         m_stageLabel.text = ( m_craftingItem.CurrentStageIndex != 0 || isCurrentlyCrafting ) ?
            string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_CraftingStage ), Math.Min(m_craftingItem.CurrentStageIndex + 1, 5), 5) :
            string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_CraftingStage ), 0, 5 );

         float currentCraftingProgress = 0.0f;
         KingdomsRealm.CellAction craftingAction = null;
         // Progress comes from the cell's crafting action and is only read while a stage is
         // running.
         if( isCurrentlyCrafting )
         {
            craftingAction = ClientRealmState.GetCellAction( m_cell, KingdomsRealm.CellActionType.Crafting );
            currentCraftingProgress = craftingAction.Progress;
         }

         if( isCurrentlyCrafting || m_craftingItem.CurrentStageIndex > 0 )
         {
            if( isCurrentlyCrafting )
            {
               // Each stage fills a fifth of the bar; at stage index 2 with progress 0.5 the bar
               // size is 0.4 + 0.1 = 0.5.
               m_stageBar.barSize = Math.Max(0, m_craftingItem.CurrentStageIndex) * ( 1.0f / 5 ) + currentCraftingProgress * ( 1.0f / 5 );
            }
            else
            {
               m_stageBar.barSize = Math.Max(0, m_craftingItem.CurrentStageIndex) * ( 1.0f / 5 );
            }
         }
         else
         {
            m_stageBar.barSize = 0.0f;
         }

         // The timer label whose index equals the current stage is shown; once the index reaches
         // 5, none match and all are hidden.
         for( int i = 0; i < 5; ++i )
         {
            // If the current index for this foreach, activate it
            bool isCurrentIndex = ( i == m_craftingItem.CurrentStageIndex );
            NGUITools.SetActive( m_stageTimerLabels[i].gameObject, isCurrentIndex );

            // The remaining time is shown only while a stage is running and time is left;
            // otherwise the label is empty.
            if( isCurrentIndex && isCurrentlyCrafting && craftingAction.TimeRemaining > 0.0f )
            {
               m_stageTimerLabels[i].text = UIManager.FormatTimePartial( craftingAction.TimeRemaining, UIManager.TimeFormat.Dynamic );
            }
            else
            {
               m_stageTimerLabels[i].text = string.Empty;
            }
         }
      }

      public void UpdateQualityBar( float deltaTime )
      {
         // Stage results are read as integers for all five stages, including ones not yet reached.
         System.Collections.Generic.List<int> stageQuality = new System.Collections.Generic.List<int>();

         for( int i = 0; i < 5; ++i )
         {
            stageQuality.Add( (int)m_craftingItem.StageResults[i] );
         }

         int qualityBarWidth = m_qualityFrameWidget.width;
         int latestStageFinished = -1;
         float nextBarLeft = 0.0f;
         for( int i = 0; i < stageQuality.Count; ++i )
         {
            int stageResult = stageQuality[i];
            // Only stages before the current index with a positive result get a bar; the rest are
            // hidden.
            if( stageResult > 0 && i < m_craftingItem.CurrentStageIndex )
            {
               latestStageFinished = i;
               NGUITools.SetActive( m_qualityBars[i].gameObject, true );
               // Bars are stacked left to right: each bar starts where the previous visible bar's
               // width ended.
               m_qualityBars[i].transform.localPosition = new Vector3( nextBarLeft, 0.0f, 0.0f );
               // Width uses the same /150 scale as the dividers; a result of 15 in a 300-wide
               // frame gives a 30-wide bar.
               m_qualityBars[i].width = (int)( stageResult * qualityBarWidth / 150.0f );
               // Sprite by result band: 1–10 uses the min segment, 11–20 the normal segment, and
               // above 20 the max segment.
               if( stageResult > 0 && stageResult <= 10 )
               {
                  m_qualityBars[i].spriteName = "RE_crafting_bar_segment_min";
               }
               else if( stageResult > 10 && stageResult <= 20 )
               {
                  m_qualityBars[i].spriteName = "RE_crafting_bar_segment_normal";
               }
               else
               {
                  m_qualityBars[i].spriteName = "RE_crafting_bar_segment_max";
               }

               // Resets the colour so every visible bar is drawn white regardless of its previous
               // state.
               m_qualityBars[i].color = Color.white;

               nextBarLeft += m_qualityBars[i].width;
            }
            else
            {
               NGUITools.SetActive( m_qualityBars[i].gameObject, false );
            }
         }

         // A newly finished stage that differs from the one last flashed on the structure starts a
         // flash at full overbright and records that stage index.
         if( latestStageFinished != m_blacksmithStructure.LastQualityBarFlashed && latestStageFinished >= 0 )
         {
            m_qualityBarFlashing = true;
            m_blacksmithStructure.LastQualityBarFlashed = latestStageFinished;
            m_flashingTimer = 0.0f;
            m_qualityBars[m_blacksmithStructure.LastQualityBarFlashed].overbright = 1.0f;
         }
         
         if( m_qualityBarFlashing == true )
         {
            m_flashingTimer += deltaTime;

            // LerpAngle between 1 and 0 reduces to a clamped linear fade, 1 - t, so overbright
            // falls to 0 over the configured animation length.
            m_qualityBars[m_blacksmithStructure.LastQualityBarFlashed].overbright = Mathf.LerpAngle( 1.0f, 0.0f, m_flashingTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength );

            if( m_flashingTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength )
            {
               m_qualityBarFlashing = false;
            }
         }
      }

      void OnCraftingMaterialValueClicked( GameObject button )
      {
         // Explains how to acquire crafting material when the material count is clicked.
         ClientRealmState.ShowMessage( LocalizedStringID.CraftingMaterial_Message_HowToAcquire );
      }

      void OnCraftButtonClicked( GameObject button )
      {
         // Sends the craft request for the item as of the last refresh; the button's enabled state
         // already checked cost, staffing and progress.
         ClientRealmState.IssueCraftRequest( m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex );
      }

      void OnMasterCraftClicked( GameObject button )
      {
         // Same as OnCraftButtonClicked, but sends the master craft request.
         ClientRealmState.IssueMasterCraftRequest( m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex );
      }

      void OnDestroyClick( GameObject button )
      {
         // Opens a confirmation panel; the actual destroy happens only in OnDestroyConfirmed.
         ConfirmDestroyCraftingItemPanelInitialiser initialiser = new ConfirmDestroyCraftingItemPanelInitialiser(
            LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Title_DestroyItemConfirm ),
            LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Destroy ),
            LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Action_Destroy ),
            OnDestroyConfirmed, OnDestroyCanceled, m_craftingItem );
         GamePanelManager.TryShowConfirmDestroyCraftItemPanel( initialiser );
      }

      void OnDestroyConfirmed( GameObject button )
      {
         // Removes the reminder icon before requesting the destroy, then closes this panel.
         ClientRealmState.UIManager.TryRemoveGridCellIcon( ( ClientGridCell )m_cell, "CraftingReminder" );
         ClientRealmState.IssueCraftDestroyRequest( m_cell );
         GamePanelManager.HideCurrentPanel();
      }

      void OnDestroyCanceled( GameObject button )
      {
         // Cancelling reopens this panel with the same cell, starting item and navigation context.
         GamePanelManager.TryShowCraftingItemMenuPanel( m_cell, m_startingItemType, m_startingItemIndex, m_customizingUnit, m_unitSelectionCell );
      }

      void OnDestroyClickedWhenDisabled( GameObject button )
      {
         // Only a finished item gets an explanation; other disabled cases stay silent.
         if( m_craftingItem.IsDoneCrafting() )
         {
            ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Message_CantDestroy ), tutorialAllows: true );
         }
      }

      /// <summary>
      /// Messages are checked in order: finished item, then insufficient resources, then missing
      /// workers. If a stage is already running, the button is hidden, so none of these apply.
      /// </summary>
      void OnCraftButtonClickedWhenDisabled( GameObject button )
      {
         if( m_craftingItem.IsDoneCrafting() )
         {
            ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Message_CantCraft ), tutorialAllows: true );
         }
         else
         {
            // Uses the costs stored by the last UpdateButtons call.
            bool craftHasSufficientResources = ClientRealmState.HasResourceQuantity( m_craftingCost.ResourceType0, m_craftingCost.ResourceCost0 ) &&
               ClientRealmState.HasResourceQuantity( m_craftingCost.ResourceType1, m_craftingCost.ResourceCost1 );

            if( !craftHasSufficientResources )
            {
               ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Cost_Message_InsufficientFunds ), tutorialAllows: true );
            }
            else
            {
               if( !m_cell.IsFullyStaffed )
               {
                  ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_RequiresWorkers ), tutorialAllows: true );
               }
            }
         }
      }

      /// <summary>
      /// Same checks as OnCraftButtonClickedWhenDisabled, but against the master craft cost.
      /// </summary>
      void OnMasterCraftButtonClickedWhenDisabled( GameObject button )
      {
         if( m_craftingItem.IsDoneCrafting() )
         {
            ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Crafting_Message_CantMasterCraft ), tutorialAllows: true );
         }
         else
         {
            bool craftHasSufficientResources = ClientRealmState.HasResourceQuantity( m_masterCraftingCost.ResourceType0, m_masterCraftingCost.ResourceCost0 ) &&
               ClientRealmState.HasResourceQuantity( m_masterCraftingCost.ResourceType1, m_masterCraftingCost.ResourceCost1 );

            if( !craftHasSufficientResources )
            {
               ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Cost_Message_InsufficientFunds ), tutorialAllows: true );
            }
            else
            {
               if( !m_cell.IsFullyStaffed )
               {
                  ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_RequiresWorkers ), tutorialAllows: true );
               }
            }
         }
      }

      private void OnBackToUnitCustomizationClick( GameObject button )
      {
         // Hide runs first (it may issue a clear request for a stage-0 item); the destroy request
         // follows, then the customization panel for the same unit opens.
         GamePanelManager.HideCurrentPanel();
         ClientRealmState.IssueCraftDestroyRequest( m_cell );
         GamePanelManager.TryShowUnitCustomizationPanel( m_customizingUnit, false );
      }

      private void OnBackToUnitSelectionClick( GameObject button )
      {
         // Same order as the other back handlers, returning to unit selection for the recruiting
         // cell.
         GamePanelManager.HideCurrentPanel();
         ClientRealmState.IssueCraftDestroyRequest( m_cell );
         GamePanelManager.TryShowUnitSelectionPanel( ( ClientGridCell )m_unitSelectionCell );
      }

      private void OnBackToCraftingSetupClick( GameObject button )
      {
         // Same order as the other back handlers, returning to the crafting menu for this cell.
         GamePanelManager.HideCurrentPanel();
         ClientRealmState.IssueCraftDestroyRequest( m_cell );
         GamePanelManager.TryShowCraftingMenuPanel( m_cell );
      }

      private void OnConfirmClick( GameObject button )
      {
         // The panel closes in every case; for an unfinished item, confirm only dismisses it.
         GamePanelManager.HideCurrentPanel();

         // Only close the crafting item icon and show post crafting panel if crafting is done
         if( m_craftingItem.IsDoneCrafting() )
         {
            // Marks the result as seen locally and issues the matching order before showing the
            // post-crafting panel.
            m_craftingItem.HasSeenResult = true;
            ClientRealmState.IssueCraftingSeenResultOrder( m_cell );
            ClientRealmState.TryShowPostCraftingPanel(m_cell);
         }
      }
   }
}
