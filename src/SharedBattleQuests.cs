/*
 * Base for the realm's battle quest line. It loads from saved text whether battle quests are
 * enabled and which battle quest is active, and it reports progress as that quest's position in
 * the realm's battle quest setup list. Initialise sets both the enabled flag and the active quest,
 * so CompletedQuestCount reflects the save only after Initialise has run.
 */
using System;
using System.IO;
using KingdomsRealm;

public abstract class SharedBattleQuests
{
    protected bool m_enabled;
	protected readonly RealmState m_realmState;

    protected SharedBattleQuests(RealmState realmState)
	{
        m_realmState = realmState;
    }

    public bool Dirty { get; set; }

    public ActiveQuestObjectivesSet ActiveBattleQuest { get; protected set; }

    public bool Enabled
    {
        get
        {
            return m_enabled;
        }
    }

    /// <summary>
    /// Quests before the active one count as done, so an active quest at index 2 gives 2. An active
    /// name missing from the setup gives -1.
    /// </summary>
    public int CompletedQuestCount
    {
        get
        {
            if (!m_enabled)
            {
                return 0;
            }

            if (ActiveBattleQuest == null)
            {
                // if the player managed to beat everything, we should tell them this without crashing
                return m_realmState.BattleQuestsSetup.Length;
            }

            return GetQuestIndex(ActiveBattleQuest.Name);
        }
    }

    public virtual void Initialise(TextReader reader)
    {
        // Tokens are read in a fixed order: the enabled flag, then either a bool or an integer
        // count, then the quest's details.
        m_enabled = bool.Parse( ParsingHelpers.ReadWord( reader ) );
        ActiveBattleQuest = null;
        string battleQuestBool = ParsingHelpers.ReadWord( reader );

        bool battleQuestExists = false;
        int questCount;
        // Example: a word of 3 means a quest exists, 0 means none, and True or False is read as
        // the flag itself.
        if (!int.TryParse(battleQuestBool, out questCount))
        {
            // assume battleQuestBool to be true/false value
            battleQuestExists = bool.Parse( battleQuestBool );
        }
        else
        {
            // battleQuest Count was read, means battleQuest exists.
            battleQuestExists = questCount > 0;
        }

        if(battleQuestExists)
        {
            // A saved quest turns the enabled flag on even when the first flag was false.
            m_enabled = true;
            string battleQuestName = ParsingHelpers.ReadWord( reader );
            QuestObjectivesSetFlowType flowType = (QuestObjectivesSetFlowType)Enum.Parse( typeof( QuestObjectivesSetFlowType ), ParsingHelpers.ReadWord( reader ) );
            int objectiveCount = int.Parse( ParsingHelpers.ReadWord( reader ) );
            var battleQuestObjectives = new QuestObjective[objectiveCount];
            for (int i = 0; i < objectiveCount; ++i)
            {
                // Objectives are rebuilt as that many WinBattle objectives with no data; only
                // their count is stored here.
                battleQuestObjectives[i] = QuestObjective.Create(string.Empty, QuestObjectiveType.WinBattle, null);
            }
            int rewardCount = int.Parse(ParsingHelpers.ReadWord(reader));
            var rewards = rewardCount > 0 ? new QuestReward[rewardCount] : null;
            for (int i = 0; i < rewardCount; ++i)
            {
                QuestRewardType type = (QuestRewardType)Enum.Parse( typeof( QuestRewardType ), ParsingHelpers.ReadWord(reader) );
                int amount = int.Parse( ParsingHelpers.ReadWord(reader) );
                rewards[i] = new QuestReward(type, amount);
            }
            bool rewardPending = bool.Parse(ParsingHelpers.ReadWord(reader));
            QuestObjectivesSet set = QuestObjectivesSet.Create(battleQuestName, flowType, battleQuestObjectives, rewards, (GatedContentType[])null, true);

            this.ActiveBattleQuest = new ActiveQuestObjectivesSet(set, reader, 0){ RewardsPending = rewardPending };
        }
    }

    protected int GetQuestIndex(string questNameStringID)
    {
        for (int i = 0; i < m_realmState.BattleQuestsSetup.Length; ++i)
        {
            if( m_realmState.BattleQuestsSetup[i].NameStringID == questNameStringID )
            {
                return i;
            }
        }

        return -1;
    }
}
