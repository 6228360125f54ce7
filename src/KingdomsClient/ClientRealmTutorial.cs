/*
 * Drives the client half of a server-led tutorial. Initialise parses each section the server
 * sends, drops repeats and queues the command the section points at as a pending command.
 * FrameStepUpdate, called each frame, runs that command through TryProcessPendingCommand once
 * nothing is being waited on. If the command started a wait, it is parked as the waiting command;
 * otherwise a tutorial advance order is sent to the server at once. Input events from the realm
 * state and UI (selections, finger holds, pickups, button and icon clicks) clear the wait fields,
 * and IsWaiting combines them, so the advance for a parked command is sent once every wait has
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
  // The client realm tutorial is sent a series of TutorialCommand objects from the server to
  // inform it of both events that have happened on the server as well as when to wait for events.
  // This class descends from the realm tutorial with its own set of client specific actions such
  // as waiting for the player to select a cell in the world or to click a button on the UI or
  // to play an environment fly over so the player can see an objective  that they've recieved.

  public class ClientRealmTutorial : SharedRealmTutorial
  {
    /// <summary>
    /// Callback types held in the m_onWait fields. A non-null field means that wait is active, and
    /// the matching event handler invokes it when the right input arrives.
    /// </summary>
    delegate void WaitButtonEventCompleteCallback(UIButton button);
    delegate void WaitIconEventCompleteCallback(GridCell cell, string typeName);
    delegate void WaitPickupEventCompleteCallback(GridCell cell);

    /// <summary>
    /// Pairs a command with the section index and in-section command index it arrived with, so
    /// Initialise can recognise a resend of the same step.
    /// </summary>
    private class ClientTutorialCommandDetails
    {
      public ClientTutorialCommandDetails(TutorialCommand command, int sectionIndex, int commandIndex)
      {
        Command = command;
        SectionIndex = sectionIndex;
        CommandIndex = commandIndex;
      }
      public TutorialCommandType Type { get { return Command.Type; } }
      public TutorialCommand Command { private set; get; }
      public int SectionIndex { private set; get; }
      public int CommandIndex { private set; get; }
    }

    /// <summary>
    /// Time.time at the start of the latest timed wait (icon, pickup, advisor dismissal or
    /// highlighted button). It is static, so WaitTimeStart can read it without an instance.
    /// </summary>
    private static float ms_waitTimeStart;

    /// <summary>
    /// Set by ShowAvatarPanel and SetNextArmyPanelPage and read through SetupsPanelGroupStartPanel.
    /// </summary>
    private SetupsPanelGroupTabType m_setupsPanelGroupPanelTab;
    /// <summary>
    /// Cell of the select or hold wait that just ended. UpdateHighlights drops its highlight once
    /// neither wait is active.
    /// </summary>
    private GridCell m_previousHighlightedCell;
    private GridCell m_highlightedIconsCell;
    private WaitButtonEventCompleteCallback m_onWaitHighlightedButtonClicked;
    private WaitIconEventCompleteCallback m_onWaitObjectiveIconSelected;
    private WaitPickupEventCompleteCallback m_onWaitHighlightedPickupTaken;
    private string m_highlightedIconsType;
    private string m_highlightedButtonName;
    /// <summary>
    /// Seconds left before the next command may run. FrameStepUpdate counts it down and clamps it
    /// at zero, and IsWaiting holds commands back while it is positive.
    /// </summary>
    private float m_nextCommandDelay;
    /// <summary>
    /// When false, FrameStepUpdate removes every target-cell highlight each frame instead of
    /// updating them.
    /// </summary>
    private bool m_showHighlightedCell;
    /// <summary>
    /// Set by ShowAdvisorStory and cleared on dismissal. Together with m_waitAdvicePanelStory it
    /// holds IsWaiting until the story panel is dismissed.
    /// </summary>
    private bool m_advicePanelStoryShown;
    /// <summary>
    /// Target-cell highlight icons currently on screen, keyed by cell so that each cell has at most
    /// one.
    /// </summary>
    private Dictionary<GridCell, AnimatedIcon> m_highlights = new Dictionary<GridCell, AnimatedIcon>();

    //----------------------------------------------------
    // Wait-for index states
    //----------------------------------------------------
    private int m_fingerDownCount;
    /// <summary>
    /// True from the start of a tutorial camera pan until OnCameraPanComplete. While it is set,
    /// IsSelectionAllowed rejects every cell.
    /// </summary>
    private bool m_waitCameraPan;
    private bool m_waitAdvicePanelStory;
    /// <summary>
    /// While set, IsWaiting holds only until ClientRealmState.BattleResults becomes non-null. The
    /// flag itself stays set until a later section clears it.
    /// </summary>
    private bool m_waitingBattleResults;
    /// <summary>
    /// Cleared by OnRegistrationPanelClosed and by a move to a higher section index.
    /// </summary>
    private bool m_waitingAccountPanel;
    /// <summary>
    /// Cleared by OnAvatarNameAccepted and by a move to a higher section index.
    /// </summary>
    private bool m_waitingAvatarSetup;
    /// <summary>
    /// Cells the player must select, hold, or collect a pickup from. Each wait is active while its
    /// field is non-null.
    /// </summary>
    private GridCell m_waitSelectedCell;
    private GridCell m_waitHeldCell;
    private GridCell m_waitHighlightedPickupCell;

    // If a command is recieved that requires other calculation or action before registered as
    // a wait state, then we store it here until previous actions are complete.
    private ClientTutorialCommandDetails m_pendingCommand;

    // Once we process a pending command and find it to be a wait for state then we store it here.
    private ClientTutorialCommandDetails m_waitingCommand;

    public ClientRealmTutorial(ClientRealmState realmState) : base(realmState)
    {}

    /// <summary>
    /// True while the current step needs the player to hold a finger on a cell.
    /// </summary>
    public bool IsWaitingFingerHeld
    {
      get { return m_waitHeldCell != null; }
    }

    /// <summary>
    /// Reads a section index followed by a TutorialSection. It returns End once the section points
    /// past the last entry of TutorialCommandSequence.Commands, and Continue otherwise. For
    /// example, StartIndex 10 with CommandIndex 2 selects command 12; if the previous section also
    /// pointed at 12, no new pending command is queued.
    /// </summary>
    public override TutorialState Initialise(TextReader reader)
    {
      //
      // A new section starting at zero index is processed as the first, new tutorial state has begun,
      // (this will only happen right after the player makes a decision in the dialog).
      // Otherwise if the command index hasn't changed, then avoid processing dups.
      //
      bool newTutorialState = m_section.Length == 0;
      // Absolute index of the command before this update. It is compared below to tell whether a
      // new command has arrived.
      int currentCommandIndex = m_section.StartIndex + m_section.CommandIndex;

      // Read the parameters from the command, creating a new section object
      int newSectionIndex = int.Parse(ParsingHelpers.ReadWord(reader));
      TutorialSection newSection = new TutorialSection();
      newSection.Initialise(reader);

      // Check for dups early out positive as soon as possible, note that
      // this's only early out if we haven't started a new section yet...
      // (we check commands and the wait command because they are processed in sequence)
      ClientTutorialCommandDetails detailsRef = m_pendingCommand ?? m_waitingCommand;
      // The repeat check compares the in-section CommandIndex, not the absolute index, and uses
      // the pending command in preference to the waiting one. A match returns before any state
      // changes.
      if (detailsRef != null && (detailsRef.SectionIndex == newSectionIndex) &&
          (detailsRef.CommandIndex == newSection.CommandIndex))
      {
        Debug.Log("** TutorialState SKIPPED initialize due to matching states");
        return TutorialState.Continue;
      }

      // If we move on to the next section index and we were expecting a selection, then we are out
      // of sync with advancing, so we should abort the expected selection to make sure we can progress.
      if (newSectionIndex > m_sectionIndex)
      {
        // Only a higher section index clears waits. The advisor-story wait, the pickup cell, the
        // highlighted icon cell and the delay are kept.
        m_waitSelectedCell = null;
        m_waitHeldCell = null;
        m_onWaitObjectiveIconSelected = null;
        m_onWaitHighlightedPickupTaken = null;
        m_onWaitHighlightedButtonClicked = null;
        m_waitCameraPan = m_waitingAccountPanel = m_waitingAvatarSetup = m_waitingBattleResults = false;
      }

      // Otherwise initialise the new section
      m_sectionIndex = newSectionIndex;
      m_section = newSection;

      // This is the "end" of the tutorial...
      if (m_section.StartIndex + m_section.CommandIndex >= TutorialCommandSequence.Commands.Length)
      {
        return TutorialState.End;
      }

      // Store a pending command to be processed, if the index is new or the last command has been processed
      int newCommandIndex = m_section.StartIndex + m_section.CommandIndex;
      // A brand-new tutorial always queues its first command. Otherwise only a changed absolute
      // index does, so a resent section that points at the same command queues nothing.
      if (newTutorialState || (newCommandIndex != currentCommandIndex))
      {
        // Stores the in-section CommandIndex, the form the repeat check above compares against.
        m_pendingCommand = new ClientTutorialCommandDetails(TutorialCommandSequence.Commands[newCommandIndex], m_sectionIndex, m_section.CommandIndex);
      }

      return TutorialState.Continue;
    }

    #region Helpers

    private ClientRealmState ClientRealmState
    {
      // Valid because the constructor only accepts a ClientRealmState for the base realm state.
      get { return (ClientRealmState)m_realmState; }
    }
    /// <summary>
    /// The pickup wait counts here only through its callback; m_waitHighlightedPickupCell alone
    /// does not make this true.
    /// </summary>
    public bool IsWaitingForWorldSelection
    {
      // In some cases we can be held waiting for a specific selection response.
      get { return
          m_waitSelectedCell != null ||
          m_waitHeldCell != null ||
          m_onWaitObjectiveIconSelected != null ||
          m_onWaitHighlightedPickupTaken != null;
      }
    }
    public bool IsWaitingForUISelection
    {
      // If we're not waiting for a world selection, we can be held waiting for various UI widgets to be selected.
      get { return !IsWaitingForWorldSelection &&
          (m_waitingAccountPanel ||
          m_waitingAvatarSetup ||
          m_waitingBattleResults ||
          m_onWaitHighlightedButtonClicked != null
          ); }
    }

    public SetupsPanelGroupTabType SetupsPanelGroupStartPanel     { get { return m_setupsPanelGroupPanelTab; } }
    public GridCell HighlightedIconsCell     { get { return m_highlightedIconsCell; } }
    public static float WaitTimeStart { get { return ms_waitTimeStart; } }

    /// <summary>
    /// Prefers the cell of an active select wait, then a hold wait, then the highlighted pickup
    /// cell, and falls back to the player's current selection.
    /// </summary>
    public GridCell FocusCell   { get { return m_waitSelectedCell ?? m_waitHeldCell ?? m_waitHighlightedPickupCell ?? ClientRealmState.SelectedCell; } }
    public bool IsBeginning
    {
      // False before any section has arrived, because m_section is then null.
      get { return m_section != null && m_section.StartIndex == 0; }
    }
    /// <summary>
    /// Returns the position of the first PanCameraToCell whose target resolves to a ClientGridCell,
    /// with y replaced by that pan's zoom. Pans whose target does not resolve are skipped, and
    /// Vector3.zero is returned if none resolves.
    /// </summary>
    public Vector3 FirstCameraPosition
    {
      get
      {
        foreach (TutorialCommand cmd in TutorialCommandSequence.Commands)
        {
          PanCameraToCell panCmd = cmd as PanCameraToCell;
          if (panCmd != null)
          {
            ClientGridCell cell = m_realmState.HexGrid.GetCell(panCmd.TargetCellX, panCmd.TargetCellY) as ClientGridCell;
            if (cell != null)
            {
              Vector3 position = cell.Position;
              position.y = panCmd.Zoom;
              return position;
            }
          }
        }
        return Vector3.zero;
      }
    }

    /// <summary>
    /// Returns true for a highlighted button, for any button under one of the listed setup,
    /// account, menu or options nodes, for the OptionsButton under RealmMenuNode, and for the two
    /// buttons named outright. All other buttons return false.
    /// </summary>
    public bool IsButtonEnabled(UIButton button)
    {
      return ClientRealmState.UIManager.IsWidgetHighlighted(button.gameObject) ||
              TransformHelpers.HasParent(button.transform, "PortraitSetupNode") ||
              TransformHelpers.HasParent(button.transform, "NameSetupNode") ||
              TransformHelpers.HasParent(button.transform, "AcceptConditionsNode") ||
              TransformHelpers.HasParent(button.transform, "RegistrationNode") ||
              TransformHelpers.HasParent(button.transform, "TermsOfServiceNode") ||
              TransformHelpers.HasParent(button.transform, "GameMenuNode") ||
              TransformHelpers.HasParent(button.transform, "GameOptionsNode") ||
              TransformHelpers.HasParent(button.transform, "GameOptionsNodeMobile") ||
              TransformHelpers.HasParent(button.transform, "ConfirmResolutionNode") ||
              (TransformHelpers.HasParent(button.transform, "RealmMenuNode") && button.name == "OptionsButton") ||
              button.name == "ConfirmReconnect" ||
              button.name == "AdvisorPanelFocus";
    }

    public void OnRegistrationPanelClosed()
    {
      m_waitingAccountPanel = false;
    }

    public void OnAvatarNameAccepted()
    {
      m_waitingAvatarSetup = false;
    }

    //----------------------------------------------------
    // Events
    //----------------------------------------------------

    public void OnItemSelected(SelectionItem item)
    {
      // Successful cell selection
      if (m_waitSelectedCell != null)
      {
        // Only a selection of exactly the awaited cell ends the wait; selections of other cells
        // are ignored.
        if (item.Cell == m_waitSelectedCell)
        {
          OnWaitCellSelected();
        }
      }
    }

    /// <summary>
    /// Counts finger-down events on the awaited hold cell. On the fifth event, and on each later
    /// one while the wait lasts, it reports the hold as complete to the realm state. The count is
    /// reset to zero whenever a WaitCellHeld command starts.
    /// </summary>
    public void OnFingerDownOnCell(ClientGridCell cell)
    {
      if (m_waitHeldCell != null)
      {
        if (cell == m_waitHeldCell)
        {
          m_fingerDownCount++;
          if (m_fingerDownCount >= 5)
          {
            ClientRealmState.CellHeldCompleted(cell);
          }
        }
      }
    }

    /// <summary>
    /// Ends the hold wait only when the held cell is the awaited one.
    /// </summary>
    public void OnCellHeld(GridCell cell)
    {
      if (m_waitHeldCell != null)
      {
        if (m_waitHeldCell == cell)
        {
          OnWaitCellHeld();
        }
      }
    }

    /// <summary>
    /// On the awaited cell it removes the pickup highlight, runs the pickup callback if one is set,
    /// then clears the awaited cell. Collections on other cells are ignored.
    /// </summary>
    public void OnPickupCollected(GridCell cell)
    {
      if (cell == m_waitHighlightedPickupCell)
      {
        ClientRealmState.UIManager.HighlightPickup((ClientGridCell)m_waitHighlightedPickupCell, false);
        if (m_onWaitHighlightedPickupTaken != null)
        {
          m_onWaitHighlightedPickupTaken(cell);
        }
        m_waitHighlightedPickupCell = null;
      }
    }

    public void OnButtonClicked(UIButton button)
    {
      if (button != null)
      {
        // List button names can be delimited with a slash, looking for a new clickable tab button...
        if (m_onWaitHighlightedButtonClicked != null)
        {
          // The expected name may be a slash-separated path, and only its last segment is
          // compared. For example, "SetupsPanelGroupNode/TabPanel/X/Icon" matches a button named
          // "Icon".
          string[] buttonNameModifiers = m_highlightedButtonName.Split('/');

          // If the second character of the name is '_', the first two characters are dropped
          // before comparing, so "a_Icon" compares as "Icon". Indexing [1] requires names of at
          // least two characters.
          string buttonName = (button.name[1] == '_') ? button.name.Substring(2, button.name.Length - 2) : button.name;
          if (buttonNameModifiers[buttonNameModifiers.Length - 1] == buttonName)
          {
            m_onWaitHighlightedButtonClicked(button);
          }
        }
      }
    }

    /// <summary>
    /// Returns true whenever an icon wait is active, whether or not this click satisfies it. With
    /// no icon wait it returns false.
    /// </summary>
    public bool OnGridCellIconClicked(GridCell cell, string typeName)
    {
      if (m_onWaitObjectiveIconSelected != null)
      {
        m_onWaitObjectiveIconSelected(cell, typeName);
        return true;
      }

      return false;
    }

    public void OnCelebrationPanelDismissed()
    {
      SoundEngine.StopAdvice();
    }

    public void OnAdvicePanelDismissed()
    {
      // Clearing both flags ends the story term of IsWaiting.
      m_advicePanelStoryShown = m_waitAdvicePanelStory = false;
      SoundEngine.StopAdvice();
    }

    /// <summary>
    /// Checks in priority order. A disabled tutorial allows any cell and a camera pan blocks every
    /// cell. After that, the first active wait decides which cell is allowed. With no active wait
    /// the answer is false, so free selection is blocked while the tutorial runs.
    /// </summary>
    public bool IsSelectionAllowed(GridCell cell)
    {
      if (!Enabled)
      {
        return true;
      }

      if (m_waitCameraPan)
      {
        return false;
      }

      if (m_waitSelectedCell != null)
      {
        return cell == m_waitSelectedCell;
      }

      if (m_onWaitObjectiveIconSelected != null)
      {
        if (m_highlightedIconsCell != null)
        {
          return cell == m_highlightedIconsCell;
        }
        else
        {
          // With no fixed cell, any cell showing an action icon of the awaited type is allowed.
          return ClientRealmState.CellHasActionIcon(cell, m_highlightedIconsType);
        }
      }

      if (m_onWaitHighlightedPickupTaken != null)
      {
        return cell == m_waitHighlightedPickupCell;
      }

      return false;
    }

    #endregion

    #region Main loop update

    /// <summary>
    /// Must be called once per frame, because the delay countdown uses Time.deltaTime.
    /// </summary>
    public void FrameStepUpdate()
    {
      // For example, a 2.0 second delay at a deltaTime of 0.5 reaches zero after four frames.
      m_nextCommandDelay = Mathf.Max(0.0f, m_nextCommandDelay - Time.deltaTime);

      // Try to process a pending command once nothing is being waited on.
      if (m_pendingCommand != null && !IsWaiting)
      {
        // True means the client handled the command. If that started a wait, the command is parked
        // and its advance order is sent later; if not, the advance is sent now. False, returned
        // for server-managed types, sends nothing.
        bool waitingForAction = TryProcessPendingCommand();
        if (waitingForAction)
        {
          if (IsWaiting)
          {
            m_waitingCommand = m_pendingCommand;
          }
          else
          {
            ClientRealmState.IssueTutorialAdvanceOrder();
          }
        }
        // The pending command is dropped on every path; only Initialise queues a new one.
        m_pendingCommand = null;
      }
      else
      {
        // Once the parked command's waits have all cleared, the advance order is sent once and the
        // command is forgotten.
        if (m_waitingCommand != null && !IsWaiting)
        {
          m_waitingCommand = null;
          ClientRealmState.IssueTutorialAdvanceOrder();
        }
      }

      // Re-applies the pickup highlight whenever the UI has none. The awaited pickup cell is
      // preferred over the highlighted icon cell.
      GridCell pickupCell = m_waitHighlightedPickupCell ?? m_highlightedIconsCell;
      if (pickupCell != null && ClientRealmState.UIManager.HighlightedPickupCell == null)
      {
        ClientRealmState.UIManager.HighlightPickup((ClientGridCell)pickupCell, true);
      }

      if (m_showHighlightedCell)
      {
        UpdateHighlights();
      }
      else
      {
        RemoveAllTargetCellHighlights();
      }
    }

    /// <summary>
    /// Any one true term holds back the next command. The story term counts only while a story
    /// panel is marked as shown.
    /// </summary>
    private bool IsWaiting
    {
      get {
        return m_nextCommandDelay > 0.0f || m_waitHeldCell != null ||
            (m_waitingBattleResults && ClientRealmState.BattleResults == null) ||
            m_waitingAvatarSetup ||
            m_waitingAccountPanel ||
            m_waitSelectedCell != null ||
            m_onWaitObjectiveIconSelected != null ||
            m_onWaitHighlightedButtonClicked != null ||
            m_onWaitHighlightedPickupTaken != null ||
            m_waitCameraPan ||
            (m_waitAdvicePanelStory && m_advicePanelStoryShown);
      }
    }

    /// <summary>
    /// Keeps only the highlight for the active select or hold wait, using the hold style when a
    /// hold is awaited, and removes the highlight from every other cell. Despite its name,
    /// destroyedCells holds the cells to keep.
    /// </summary>
    private void UpdateHighlights()
    {
      // Selected and held cells only have highlight state held during a wait-state.
      List<GridCell> destroyedCells = new List<GridCell>();

      // First make sure we have our selection/holding state onscreen.
      GridCell rootedCell = m_waitSelectedCell ?? m_waitHeldCell;
      if (rootedCell != null)
      {
        destroyedCells.Add(rootedCell);
        TryHighlightTargetCell(rootedCell, m_waitHeldCell != null);
      }
      else
      {
        // After a select or hold wait completes, its cell's highlight is removed and the cell is
        // forgotten.
        if (m_previousHighlightedCell != null)
        {
          destroyedCells.Remove(m_previousHighlightedCell);
          TryRemoveTargetCellHighlight(m_previousHighlightedCell);
          m_previousHighlightedCell = null;
        }
      }

      // Then remove the highlights of all other cells.
      Dictionary<GridCell, AnimatedIcon> copiedDictionary = new Dictionary<GridCell, AnimatedIcon>(m_highlights);
      // Iterates a copy because TryRemoveTargetCellHighlight removes entries from m_highlights,
      // and that is not allowed while enumerating the dictionary itself.
      foreach (KeyValuePair<GridCell, AnimatedIcon> pair in copiedDictionary)
      {
        if (!destroyedCells.Contains(pair.Key))
        {
          TryRemoveTargetCellHighlight(pair.Key);
        }
      }
    }

    /// <summary>
    /// Does nothing if the cell already has a highlight, so repeated calls each frame do not stack
    /// icons. A cell therefore keeps the style it was first given.
    /// </summary>
    private void TryHighlightTargetCell(GridCell cell, bool holdRequired)
    {
      if (!m_highlights.ContainsKey(cell))
      {
        AnimatedIcon3D targetHighlight;
        if (holdRequired)
        {
          targetHighlight = new TutorialHighlightHoldCell((ClientGridCell)cell);
        }
        else
        {
          targetHighlight = new TutorialHighlightSelectCell((ClientGridCell)cell);
        }
        m_highlights.Add(cell, targetHighlight);
        ClientRealmState.UIManager.ShowAnimatedIcon(targetHighlight);
      }
    }

    private void TryRemoveTargetCellHighlight(GridCell cell)
    {
      if (m_highlights.ContainsKey(cell))
      {
        ClientRealmState.UIManager.RemoveAnimatedIcon(m_highlights[cell]);
        m_highlights.Remove(cell);
      }
    }

    /// <summary>
    /// Clear runs only after the loop, so the dictionary is not modified while it is being
    /// enumerated.
    /// </summary>
    private void RemoveAllTargetCellHighlights()
    {
      foreach (KeyValuePair<GridCell, AnimatedIcon> entry in m_highlights)
      {
        ClientRealmState.UIManager.RemoveAnimatedIcon(entry.Value);
      }
      m_highlights.Clear();
    }

    #endregion

    #region Command Implementation

    // Processes a pending command, returns true if it should be put into a wait state to complete it.
    // This means that the command is going to do something rather than expecting to wait for events to occur.
    private bool TryProcessPendingCommand()
    {
      // Server-managed types return false and are dropped without an advance order. Every other
      // handled type returns true, whether or not it set a wait field. A type not listed throws
      // ArgumentOutOfRangeException.
      ClientTutorialCommandDetails details = m_pendingCommand;
      if (details == null)
      {
        return false;
      }

      LanguageManager language = ClientRealmState.UIManager.LanguageManager;
      TutorialCommand commandRef = details.Command;
      switch (details.Type)
      {
        //-------------------------------------------------------------
        //-------------------------------------------------------------
        // Managed server side.
        case TutorialCommandType.RestorePoint:
        // The server carries these types out, so the client does nothing and sends no advance
        // order.
        case TutorialCommandType.SendMetrics:
        case TutorialCommandType.SpawnBanditCamp:
        case TutorialCommandType.PrepBlacksmith:
        case TutorialCommandType.SetDigsiteLocation:
        case TutorialCommandType.DropWaterAfterSeconds:
        case TutorialCommandType.WaitConstructionOf:
        case TutorialCommandType.WaitCollectionOf:
        case TutorialCommandType.HighlightCell:
        case TutorialCommandType.ShowObjectives:
        case TutorialCommandType.ShowLastCompletedObjectives:
        case TutorialCommandType.AdvanceHonorLevel:
        case TutorialCommandType.SetPlayerResource:
        case TutorialCommandType.StartKingsPath:
        case TutorialCommandType.StartHonorLevelQuests:
        case TutorialCommandType.AwardAdvisor:
          return false;

        //-------------------------------------------------------------
        case TutorialCommandType.TutorialComplete:
          {
            // Hides the advisor panels for AdvisorPanelMode values 0 through 4 by casting the loop
            // index.
            for (int i = 0; i < 5; ++i)
            {
              ClientRealmState.UIManager.GamePanelManager.HideAdvisor((AdvisorPanelMode)i);
            }
            ClientRealmState.UIManager.TryHighlightButton("RealmMenuPanel/Battles", true);
            ClientRealmState.IssueClientTutorialCompleteOrder();
          }
          break;
        case TutorialCommandType.ShowAvatarPanel:
          {
            m_setupsPanelGroupPanelTab = SetupsPanelGroupTabType.Portrait;
            ClientRealmState.UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait, null);
          }
          break;
        case TutorialCommandType.SetNextArmyPanelPage:
          {
            m_setupsPanelGroupPanelTab = ((SetNextArmyPanelPage)commandRef).PageTab;
          }
          break;
        case TutorialCommandType.WaitAvatarSetup:
          {
            m_waitingAvatarSetup = true;
          }
          break;
        case TutorialCommandType.WaitBattleResults:
          {
            m_waitingBattleResults = true;
          }
          break;
        case TutorialCommandType.ShowBattleResults:
          {
            // This can be managed from the client side if we have recieved the battle results...
            if (ClientRealmState.BattleResults != null)
            {
              ShowAdvisorStory(ClientRealmState.BattleResults.PlayerWon ? "Realm_Advisor_BattleWon" : "Realm_Advisor_BattleLost", false);
            }
            else
            // Otherwise we rely on faking the show arbitrarily by checking for a battle result (yet) (happens on reconnection)
            {
              // Without battle results, the outcome is inferred from cell (17, 10): any cell type
              // other than BanditCamp counts as a win.
              GridCell cell = ClientRealmState.HexGrid.GetCell(17, 10);
              ShowAdvisorStory(cell.CellType != GridCellType.BanditCamp ? "Realm_Advisor_BattleWon" : "Realm_Advisor_BattleLost", false);
            }
          }
          break;
        case TutorialCommandType.ShowRegistrationPanel:
          {
            // A player who is already registered skips the panel, and the server is told directly.
            if (!ClientRealm.IsRegistered)
            {
              m_waitingAccountPanel = true;
              ClientRealmState.UIManager.GamePanelManager.TryShowRegistrationPanel();
            }
            else
            {
              ClientRealmState.IssueAccountRegisteredOrder();
            }
          }
          break;
        case TutorialCommandType.WaitSpecifiedTime:
          {
            // This delay is a wait term in IsWaiting, so FrameStepUpdate parks this command until
            // the seconds run out.
            m_nextCommandDelay = ((WaitSpecifiedTime)commandRef).Seconds;
          }
          break;
        case TutorialCommandType.ClearSelection:
          {
            ClientRealmState.ClearSelection();
          }
          break;
        case TutorialCommandType.HighlightPickup:
          {
            ClientRealmState.UIManager.HighlightPickup(((HighlightPickup)commandRef).X, ((HighlightPickup)commandRef).Y, ((HighlightPickup)commandRef).Highlight);
          }
          break;
        case TutorialCommandType.HighlightButton:
          {
            ClientRealmState.UIManager.TryHighlightButton(((HighlightButton)commandRef).Name, ((HighlightButton)commandRef).Highlight);
          }
          break;
        case TutorialCommandType.HighlightQuestPanel:
          {
            ClientRealmState.UIManager.HighlightQuestPanel(((HighlightQuestPanel)commandRef).Highlight);
          }
          break;
        case TutorialCommandType.HighlightWorkerPanel:
          {
            ClientRealmState.UIManager.HighlightWorkerPanel(((HighlightWorkerPanel)commandRef).Highlight);
          }
          break;
        case TutorialCommandType.HighlightAdvisorIcon:
          {
            ClientRealmState.UIManager.HighlightAdvisorIcon(((HighlightAdvisorIcon)commandRef).Highlight);
          }
          break;
        case TutorialCommandType.WaitHighlightedIconSelected:
          {
            ms_waitTimeStart = Time.time;
            m_highlightedIconsType = ((WaitHighlightedIconSelected)commandRef).Name;
            // When CellSpecified is false the cell stays null, so any icon of the named type can
            // satisfy the wait.
            m_highlightedIconsCell = ((WaitHighlightedIconSelected)commandRef).CellSpecified ? ClientRealmState.HexGrid.GetCell(((WaitHighlightedIconSelected)commandRef).X, ((WaitHighlightedIconSelected)commandRef).Y) : null;
            ClientRealmState.UIManager.TryHighlightCellIconsOfType(m_highlightedIconsCell, m_highlightedIconsType, true);
            m_onWaitObjectiveIconSelected = OnWaitHighlightedIconSelected;

            ShowAdvisorInstruction(((WaitHighlightedIconSelected)commandRef).AdvisorText);
          }
          break;
        case TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected:
          {
            SetupsPanelGroupTabType tabType = ((WaitHighlightedArmyTabSelected)commandRef).TabType;
            string advisorText = ((WaitHighlightedArmyTabSelected)commandRef).AdvisorText;
            // If the tab is already open, no wait is set and the command advances at once.
            if (ClientRealmState.UIManager.GamePanelManager.CurrentSetupsPanelGroupTab != tabType)
            {
              TryHighlightButton("SetupsPanelGroupNode/TabPanel/" + SetupsPanelGroup.TabName(tabType) + "/Icon", advisorText);
            }
          }
          break;
        case TutorialCommandType.WaitHighlightedButtonSelected:
          {
            string name = ((WaitHighlightedButtonSelected)commandRef).ButtonName;
            string advisorText = ((WaitHighlightedButtonSelected)commandRef).AdvisorText;
            TryHighlightButton(name, advisorText);
          }
          break;
        case TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected:
          {
            string unitName = ClientRealmState.UIManager.GamePanelManager.ArmySetupPanelSwordsmenItemName;
            // With no swordsmen item name, the step sets no wait and advances at once.
            if (!string.IsNullOrEmpty(unitName))
            {
              string advisorText = ((WaitHighlightedArmyPanelSwordsmenSelected)commandRef).AdvisorText;
              TryHighlightButton("ArmySetupPanel/" + unitName, advisorText);
            }
          }
          break;
        case TutorialCommandType.ForceSelectCell:
          {
            ClientGridCell cell = (ClientGridCell)ClientRealmState.HexGrid.GetCell(((ForceSelectCell)commandRef).X, ((ForceSelectCell)commandRef).Y);
            ClientRealmState.TryChangeSelection(new CellSelection(cell, ClientRealmState));
          }
          break;
        case TutorialCommandType.WaitCellSelected:
          {
            // If the cell is already selected, no wait is set and the command advances at once,
            // although highlights stay switched on.
            m_showHighlightedCell = true;

            int x = ((WaitCellSelected)commandRef).X;
            int y = ((WaitCellSelected)commandRef).Y;
            GridCell cell = ClientRealmState.HexGrid.GetCell(x, y);
            if (ClientRealmState.SelectedCell != cell)
            {
              m_showHighlightedCell = true;
              m_waitSelectedCell = cell;
              string advisorText = ((WaitCellSelected)commandRef).AdvisorText;
              ShowAdvisorInstruction(advisorText);
            }
          }
          break;
        case TutorialCommandType.WaitCellHeld:
          {
            // Unlike the select wait, the hold wait is always set, and the finger-down count
            // starts again from zero.
            m_showHighlightedCell = true;

            int x = ((WaitCellHeld)commandRef).X;
            int y = ((WaitCellHeld)commandRef).Y;
            GridCell cell = ClientRealmState.HexGrid.GetCell(x, y);

            m_showHighlightedCell = true;
            m_waitHeldCell = cell;
            m_fingerDownCount = 0;

            string advisorText = ((WaitCellHeld)commandRef).AdvisorText;
            ShowAdvisorInstruction(advisorText);
          }
          break;
        case TutorialCommandType.WaitHighlightedPickupTaken:
          {
            ms_waitTimeStart = Time.time;

            int x = ((WaitHighlightedPickupTaken)commandRef).X;
            int y = ((WaitHighlightedPickupTaken)commandRef).Y;
            string advisorText = ((WaitHighlightedPickupTaken)commandRef).AdvisorText;
            ClientRealmState.UIManager.HighlightPickup(x, y, true);
            // OnPickupCollected clears this cell, and the callback clears only itself.
            m_waitHighlightedPickupCell = m_realmState.HexGrid.GetCell(x, y);
            m_onWaitHighlightedPickupTaken = OnWaitHighlightedPickupTaken;

            ShowAdvisorInstruction(advisorText);
          }
          break;
        case TutorialCommandType.ShowHighlights:
          {
            m_showHighlightedCell = ((ShowHighlights)commandRef).Show;
          }
          break;
        case TutorialCommandType.LockCameraInput:
          {
            bool locked = ((LockCameraInput)commandRef).Lock;
            ClientRealmState.LockCameraInput(locked);
          }
          break;
        case TutorialCommandType.MoveCameraToCell:
          {
            int targetX = ((MoveCameraToCell)commandRef).TargetCellX;
            int targetY = ((MoveCameraToCell)commandRef).TargetCellY;
            Vector3 movePosition = ((ClientGridCell)ClientRealmState.ClientHexGrid.GetCell(targetX, targetY)).Position;
            ClientRealmState.TryMoveCamera(movePosition);
          }
          break;
        case TutorialCommandType.PanCameraToCell:
          {
            int targetX = ((PanCameraToCell)commandRef).TargetCellX;
            int targetY = ((PanCameraToCell)commandRef).TargetCellY;
            float zoom = ((PanCameraToCell)commandRef).Zoom;
            float panTime = ((PanCameraToCell)commandRef).PanTime;
            // StartCameraPan sets the pan wait, which holds the next command until the pan
            // completes.
            StartCameraPan(targetX, targetY, zoom, panTime);
          }
          break;
        case TutorialCommandType.WaitAdvisorDismissed:
          {
            bool forRegistration = ((WaitAdvisorDismissed)commandRef).ForRegistration;
            // A dismissal tied to registration is skipped for registered players, so the command
            // advances with no wait.
            if (!forRegistration || !ClientRealm.IsRegistered)
            {
              ms_waitTimeStart = Time.time;

              // Not every advisor story is dismissable via the dismiss panel, some have other ways to be dismissed,
              // e.g.; the quest button opening the quest panel, so we have proxy buttons to handle these.
              bool useProxyButton = !string.IsNullOrEmpty(((WaitAdvisorDismissed)commandRef).ProxyButtonName);
              string dismissButtonName = useProxyButton ? ((WaitAdvisorDismissed)commandRef).ProxyButtonName : "AdvisorPanelDismiss";

              // The story wait engages only if a story panel is currently marked as shown.
              m_waitAdvicePanelStory = m_advicePanelStoryShown;
              // If the dismiss button cannot be highlighted, no button wait is set, which leaves
              // only the story wait, if there is one.
              if (ClientRealmState.UIManager.TryHighlightButton(dismissButtonName, true))
              {
                m_highlightedButtonName = dismissButtonName;
                if (useProxyButton)
                {
                  // The proxy callback also dismisses the advice panel itself, because the proxy
                  // button is not the panel's own dismiss button.
                  m_onWaitHighlightedButtonClicked = OnAdvisorProxyButtonSelected;
                }
                else
                {
                  m_onWaitHighlightedButtonClicked = OnWaitHighlightedButtonSelected;
                }
              }
            }
          }
          break;
        case TutorialCommandType.ShowAdvisorStory:
          {
            ShowAdvisorStoryPanel showStoryCommand = (ShowAdvisorStoryPanel)commandRef;
            if (showStoryCommand.AdvisorMode != AdvisorPanelMode.Registration || !ClientRealm.IsRegistered)
            {
              ShowAdvisorStory(showStoryCommand.TextID, showStoryCommand.HideDismiss);
            }
          }
          break;
        case TutorialCommandType.ShowAdvisorInstruction:
          {
            bool showAdvice = ((ShowAdvisor)commandRef).Show;
            string messageID = ((ShowAdvisor)commandRef).MessageID;
            if (showAdvice && !string.IsNullOrEmpty(messageID))
            {
              // A message beginning with '<' is shown as is; any other message is used as a
              // localisation key.
              string localized = messageID.StartsWith("<") ? messageID : language.GetLocalizedString(messageID);
              ClientRealmState.ShowAdvisor(localized, AdvisorPanelMode.Instruction);
            }
            else
            {
              ClientRealmState.HideAdvisor(AdvisorPanelMode.Instruction);
            }
          }
          break;
        default:
          throw new ArgumentOutOfRangeException(details.Type.ToString());
      }
      return true;
    }

    /// <summary>
    /// If the button is not the active tab, it highlights the button, starts the timer and waits
    /// for a click. If it is the active tab, the wait completes at once by calling the callback
    /// with null, which clears any button callback already set.
    /// </summary>
    private void TryHighlightButton(string buttonName, string advisorText)
    {
      if (!ClientRealmState.UIManager.IsActiveTabButton(buttonName))
      {
        ClientRealmState.UIManager.TryHighlightButton(buttonName, true);

        ms_waitTimeStart = Time.time;

        m_highlightedButtonName = buttonName;
        m_onWaitHighlightedButtonClicked = OnWaitHighlightedButtonSelected;
        ShowAdvisorInstruction(advisorText);
      }
      else
            // This advisor instruction is manually written to indicate to the player that they should swipe left
            // to get back to the primary game panel, let's give the server that impression without the extra tutorial
            // wait state, we know that the last panel state depends on this selection anyway.
            {
        // So skip this tutorial step...
        OnWaitHighlightedButtonSelected(null);
      }
    }

    /// <summary>
    /// The pan wait is set before the pan is requested. If the realm state refuses the pan, the
    /// camera jumps straight to the cell and the completion handler runs at once to clear the wait.
    /// </summary>
    private void StartCameraPan(int x, int y, float zoom, float time)
    {
      m_waitCameraPan = true;

      Vector3 targetPan = ((ClientGridCell)ClientRealmState.ClientHexGrid.GetCell(x, y)).Position;
      if (!ClientRealmState.TryPanCamera(targetPan, time, zoom, OnCameraPanComplete))
      {
        ClientRealmState.TryMoveCamera(targetPan);
        OnCameraPanComplete();
      }
    }

    /// <summary>
    /// A null or empty ID shows the story panel with empty text. An ID beginning with '&lt;' is
    /// shown as is; any other ID is localised, and SoundEngine.StopAdvice is called first. Marking
    /// the story as shown lets a later WaitAdvisorDismissed wait on it.
    /// </summary>
    private void ShowAdvisorStory(string textID, bool hideDismiss)
    {
      string localized = string.Empty;
      if (!string.IsNullOrEmpty(textID))
      {
        if (textID.StartsWith("<"))
        {
          localized = textID;
        }
        else
        {
          LanguageManager language = ClientRealmState.UIManager.LanguageManager;
          localized = language.GetLocalizedString(textID);
          SoundEngine.StopAdvice();
        }
      }
      ClientRealmState.UIManager.GamePanelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Story, localized, hideDismiss, null);
      m_advicePanelStoryShown = true;
    }

    /// <summary>
    /// A null or empty ID does nothing, so any instruction already showing stays on screen.
    /// </summary>
    private void ShowAdvisorInstruction(string messageID)
    {
      if (!string.IsNullOrEmpty(messageID))
      {
        string localized;
        if (messageID.StartsWith("<"))
        {
          localized = messageID;
        }
        else
        {
          LanguageManager language = ClientRealmState.UIManager.LanguageManager;
          localized = language.GetLocalizedString(messageID);
          SoundEngine.StopAdvice();
        }
        ClientRealmState.ShowAdvisor(localized, AdvisorPanelMode.Instruction);
      }
    }

    #endregion

    #region Wait for callback events
    /// <summary>
    /// Clears the pan wait and saves the camera's final position.
    /// </summary>
    private void OnCameraPanComplete()
    {
      m_waitCameraPan = false;
      ClientRealmState.SaveRealmCamera();
    }

    private void OnAdvisorProxyButtonSelected(UIButton button)
    {
      ClientRealmState.UIManager.TryHighlightButton(m_highlightedButtonName, false);
      ClientRealmState.UIManager.DismissAdvicePanel();
      m_onWaitHighlightedButtonClicked = null;
    }

    /// <summary>
    /// A null button comes from a skipped step. The highlight is removed only if the clicked button
    /// is the highlighted widget, but the wait is cleared in either case.
    /// </summary>
    private void OnWaitHighlightedButtonSelected(UIButton button)
    {
      if (button != null)
      {
        if (ClientRealmState.UIManager.IsWidgetHighlighted(button.gameObject))
        {
          ClientRealmState.UIManager.TryHighlightButton(m_highlightedButtonName, false);
        }
      }
      m_onWaitHighlightedButtonClicked = null;
    }

    private void OnWaitHighlightedIconSelected(GridCell cell, string typeName)
    {
      // Matches on the exact highlighted cell, or else on a non-empty type name. When no cell was
      // specified, any cell whose icon has the awaited type ends the wait, as does a null cell.
      if ((cell == m_highlightedIconsCell) || (!string.IsNullOrEmpty(m_highlightedIconsType) && m_highlightedIconsType == typeName))
      {
        ClientRealmState.UIManager.TryHighlightCellIconsOfType(m_highlightedIconsCell, m_highlightedIconsType, false);
        m_highlightedIconsCell = null;
        m_highlightedIconsType = null;
        m_onWaitObjectiveIconSelected = null;
      }
    }

    private void OnWaitHighlightedPickupTaken(GridCell cell)
    {
      m_onWaitHighlightedPickupTaken = null;
    }

    /// <summary>
    /// Remembers the cell so UpdateHighlights can drop its highlight, then ends the select wait and
    /// turns highlights off.
    /// </summary>
    private void OnWaitCellSelected()
    {
      m_previousHighlightedCell = m_waitSelectedCell;

      m_waitSelectedCell = null;
      m_showHighlightedCell = false;
    }

    private void OnWaitCellHeld()
    {
      m_previousHighlightedCell = m_waitHeldCell;

      m_waitHeldCell = null;
      m_showHighlightedCell = false;
    }
    #endregion
  }
}
