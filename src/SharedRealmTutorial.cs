/*
 * Tracks progress through the global tutorial command list, which is split into sections that
 * begin at index 0 and at each RestorePoint command. Subclasses load their state through
 * Initialise and keep the current section, the section index and the last command type. The static
 * helpers rebuild the section starts and lengths from TutorialCommandSequence.Commands on every
 * call. NextAdvisorPanelIsFlowing uses these helpers to look ahead, across section boundaries, for
 * the next advisor panel.
 */
using System.Collections.Generic;
using System.IO;

using KingdomsRealm;

public abstract class SharedRealmTutorial
{
    /// <summary>
    /// AllowTime reads this field and is true only while it holds WaitConstructionOf.
    /// </summary>
    protected TutorialCommandType m_lastCommand;

    public abstract TutorialState Initialise(TextReader reader);

    /// <summary>
    /// The value int.MaxValue means no section has been entered. GetSectionLength returns 0 for it,
    /// and in the look-ahead the increment wraps it to int.MinValue (default unchecked context), so
    /// the scan stops.
    /// </summary>
    protected int m_sectionIndex = int.MaxValue;
    /// <summary>
    /// A fresh section has Length 0, so Enabled stays false until Section is replaced or
    /// initialised.
    /// </summary>
    protected TutorialSection m_section = new TutorialSection();


    protected readonly RealmState m_realmState;

    protected SharedRealmTutorial(RealmState realmState)
    {
        this.m_realmState = realmState;
    }

    public bool Enabled
    {
        get { return Section.Length > 0; }
    }

    public TutorialSection Section
    {
        get { return m_section; }
        set { m_section = value; }
    }

    public bool AllowTime
    {
        get { return m_lastCommand == TutorialCommandType.WaitConstructionOf; }
    }

    /// <summary>
    /// Gets the length of a tutorial section..
    /// </summary>
    /// <param name="sectionIndex">Index of the section.</param>
    public static int GetSectionLength(int sectionIndex)
    {
        List<int> sectionsStarts = GetSectionsStarts();
        // An index past the last start yields 0 instead of throwing.
        if (sectionIndex > (sectionsStarts.Count - 1))
        {
            return 0;
        }

        // The last section runs to the end of the list. For 10 commands with starts [0, 4, 7],
        // section 2 has length 10 - 7 = 3 and section 0 has length 4 - 0 = 4.
        if (sectionIndex == (sectionsStarts.Count - 1))
        {
            return TutorialCommandSequence.Commands.Length - sectionsStarts[sectionIndex];
        }

        return sectionsStarts[sectionIndex + 1] - sectionsStarts[sectionIndex];
    }

    /// <summary>
    /// Gets the sections starts.
    /// </summary>
    public static List<int> GetSectionsStarts()
    {
        List<int> startsList = new List<int>();
        for (int i = 0; i < TutorialCommandSequence.Commands.Length; i++)
        {
            // Index 0 always starts a section, and the || test keeps a RestorePoint at index 0
            // from adding a second, empty section.
            if (i == 0 || TutorialCommandSequence.Commands[i].Type == TutorialCommandType.RestorePoint)
            {
                startsList.Add(i);
            }
        }

        return startsList;
    }

    public bool NextAdvisorPanelIsFlowing
    {
        get
        {
            List<int> sectionStarts = GetSectionsStarts();
            int commandIndex = Section.CommandIndex;
            int sectionIndex = m_sectionIndex;
            while (true)
            {
                commandIndex++;
                // Stepping past the current section's length moves to command 0 of the next
                // section. The sectionIndex < 0 test catches the wrap from int.MaxValue, and the
                // upper test ends the scan after the last section.
                if (commandIndex >= GetSectionLength(sectionIndex))
                {
                    commandIndex = 0;
                    sectionIndex++;
                    if (sectionIndex < 0 || sectionIndex >= sectionStarts.Count)
                    {
                        break;
                    }
                }
                TutorialCommandType lookaheadCommand = TutorialCommandSequence.Commands[sectionStarts[sectionIndex] + commandIndex].Type;
                // The advisor panel types are tested before the flow check because
                // TutorialCommandBreaksAdvisorFlow returns true for them.
                if (lookaheadCommand == TutorialCommandType.ShowAdvisorInstruction || lookaheadCommand == TutorialCommandType.ShowAdvisorStory)
                {
                    return true;
                }
                if (TutorialCommandBreaksAdvisorFlow(lookaheadCommand))
                {
                    break;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The listed types pass through without interrupting the advisor. Every other type, waits
    /// included, ends the look-ahead.
    /// </summary>
    private static bool TutorialCommandBreaksAdvisorFlow(TutorialCommandType command)
    {
        switch (command)
        {
            case TutorialCommandType.SendMetrics:
            case TutorialCommandType.LockCameraInput:
            case TutorialCommandType.ClearSelection:
            case TutorialCommandType.SpawnBanditCamp:
            case TutorialCommandType.PrepBlacksmith:
            case TutorialCommandType.SetDigsiteLocation:
            case TutorialCommandType.MoveCameraToCell:
            case TutorialCommandType.ForceSelectCell:
            case TutorialCommandType.HighlightQuestPanel:
            case TutorialCommandType.HighlightWorkerPanel:
            case TutorialCommandType.HighlightPickup:
            case TutorialCommandType.HighlightButton:
            case TutorialCommandType.HighlightCell:
            case TutorialCommandType.ShowObjectives:
            case TutorialCommandType.ShowHighlights:
            case TutorialCommandType.ShowLastCompletedObjectives:
            case TutorialCommandType.SetNextArmyPanelPage:
            case TutorialCommandType.AdvanceHonorLevel:
            case TutorialCommandType.SetPlayerResource:
            case TutorialCommandType.StartKingsPath:
            case TutorialCommandType.StartHonorLevelQuests:
            case TutorialCommandType.AwardAdvisor:
            case TutorialCommandType.HighlightAdvisorIcon:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Started is the only mutable member, and the cell type and location stay fixed after
    /// construction.
    /// </summary>
    protected class WaitConstructionDetails
    {
        public WaitConstructionDetails(GridCellType cellType, GridCell location)
        {
            CellType = cellType;
            Location = location;
        }

        public bool Started { get; set; }

        public GridCell Location { get; private set; }

        public GridCellType CellType { get; private set; }
    }

    protected class WaitCollectionDetails
    {
        public WaitCollectionDetails(ResourceType resourceType, GridCell location)
        {
            this.ResourceType = resourceType;
            Location = location;
        }

        public bool Started { get; set; }

        public GridCell Location { get; private set; }

        public ResourceType ResourceType { get; private set; }
    }
}
