/*
 * Base for the realm's main quest line. It holds the active realm quests, the Kings Path stage and
 * the enabled, dirty and stage-advanced flags, and restores them from saved text, with Initialise
 * choosing between a versioned and a legacy layout by the first word. Both loaders match each
 * saved quest by name against MainQuestLineObjectiveSets, honour DELETE entries, add or replace
 * entries in the active list, and salvage or reset the first objective's counter when its saved
 * type or checksum no longer matches the current definition. TryAdvanceKingsPathStage moves the
 * stage toward the highest Kings_Path number in those definitions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

public abstract class SharedRealmQuests
{
    protected readonly RealmState m_realmState;
    /// <summary>
    /// Callers reach this list through ActiveQuests, which returns this same list rather than a
    /// copy.
    /// </summary>
    readonly protected List<ActiveQuestObjectivesSet> m_activeRealmQuests = new List<ActiveQuestObjectivesSet>();
    /// <summary>
    /// A value of -1 means no stage yet. The first successful advance makes it 0, and both loaders
    /// overwrite it from saved data.
    /// </summary>
    int m_kingsPathStage = -1;

    protected SharedRealmQuests(RealmState realmState)
    {
        m_realmState = realmState;
    }

    public bool Dirty{ get; set; }
    public bool Enabled{ get; set; }
    public bool KingsPathAdvanced{ get; set; }
    public int KingsPathStage
    { 
        get
        {
            return m_kingsPathStage;
        }
    }
    
    public bool TryAdvanceKingsPathStage()
    {
        // Stage numbers come from the single character after the Kings_Path prefix, so the titles
        // Kings_Path1_Quest1 and Kings_Path3_Quest2 give a maximum of 3. A second digit would be
        // ignored, and a non-digit in that position makes int.Parse throw.
        int maxStage = 0;
        for (int i = 0; i < MainQuestLineObjectiveSets.ObjectivesSets.Length; ++i)
        {
            if (MainQuestLineObjectiveSets.ObjectivesSets[i].TitleLabel.StartsWith("Kings_Path"))
            {
                string stageNumber = MainQuestLineObjectiveSets.ObjectivesSets[i].TitleLabel.Substring("Kings_Path".Length, 1);
                maxStage = Math.Max(maxStage, int.Parse(stageNumber));
            }
        }

        // Kings path premise says that reaching higher realm level will also give extra stage.
        // However this can only occur if player completes previous kings path requirement.
        // hence current stage must be one less than max stage when reaching higher realm levels.
        // We need current stage to be one less than max stage to increase.
        if (m_kingsPathStage < (maxStage - 1))
        {
            // With a maximum of 3, the stage can climb from -1 up to 2, one step per call.
            m_kingsPathStage += 1;
            // Dirty is set only on an actual advance; a failed attempt clears KingsPathAdvanced
            // but leaves Dirty alone.
            KingsPathAdvanced = Dirty = true;
        }
        else
        {
            KingsPathAdvanced = false;
        }

        return this.KingsPathAdvanced;
    }

    public List<ActiveQuestObjectivesSet> ActiveQuests
    {
        get
        {
            return m_activeRealmQuests;
        }
    }

    /// <summary>
    /// Linear search by Name that returns the first match's position, or -1 when no active quest
    /// has that name.
    /// </summary>
    public int GetActiveQuestIndexByName(string name)
    {
        for (int i = 0; i < m_activeRealmQuests.Count; ++i)
        {
            if (m_activeRealmQuests[i].Name == name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reads the versioned layout: the enabled flag, the advanced flag, the stage and the quest
    /// count, then for each quest a name followed by either DELETE or the quest's saved state.
    /// Every read consumes the next word, so the order must match the saved text exactly.
    /// </summary>
    void InitialiseVersion(TextReader reader, int version)
    {
        Enabled = bool.Parse(ParsingHelpers.ReadWord(reader));
        KingsPathAdvanced = bool.Parse(ParsingHelpers.ReadWord(reader));
        m_kingsPathStage = int.Parse(ParsingHelpers.ReadWord(reader));

        string count = ParsingHelpers.ReadWord(reader);
        int totalCount = int.Parse(count);

        for (int quest = 0; quest < totalCount; ++quest)
        {
            // Get Quest Objectives Set info

            string questName = ParsingHelpers.ReadWord(reader);

            // Short names are expanded, so L2Q3 becomes Realm_Level2_Quest3 and P1Q2 becomes
            // Kings_Path1_Quest2. Replace acts on every occurrence of the letter, not just the
            // first.
            if (questName.StartsWith("P") || questName.StartsWith("L"))
            {
                questName = questName.StartsWith("L") ? questName.Replace("L", "Realm_Level").Replace("Q", "_Quest") : questName.Replace("P", "Kings_Path").Replace("Q", "_Quest");
            }

            // This lookup happens before any removal or insertion for this entry, so it reflects
            // the quests loaded by earlier entries.
            int activeQuestIndex = GetActiveQuestIndexByName(questName);

            var questObjectivesSet = GetQuestObjectivesSetByName(questName);

            // questObjectivesSet may be null if it isn't converted to MainQuestLineObjectiveSets

            // Initialise Active Quest Objectives Set

            string nextWord = ParsingHelpers.ReadWord(reader);
            bool deletion = nextWord == "DELETE";

            if (deletion)
            {
                // DELETE entries remove a quest loaded earlier; one skipped as unknown is not there.
                if (activeQuestIndex >= 0)
                {
                    m_activeRealmQuests.RemoveAt(activeQuestIndex);
                }
            }
            else
            {
                // Default objective does not have an associated parameter hash, so it will not be found.
                // We need to assume the saved value is a checksum and cope accordingly...
                ulong objectiveChecksum = 0;
                int paramatersCheckSum = -1;
                bool oldFormat = false;
                try
                {
                    // An objective type name here marks the old layout, which carries the type and
                    // a parameter checksum before the reward flag. In the newer layout this word
                    // is already the reward flag, so the parse fails and the catch leaves
                    // oldFormat false.
                    paramatersCheckSum = (int)Enum.Parse(typeof(QuestObjectiveType), nextWord);

                    objectiveChecksum = ulong.Parse(ParsingHelpers.ReadWord(reader));
                    oldFormat = true;
                }
                catch
                {
                    // wasn't the previous save format
                }

                // The old layout reads the flag from the following word; the new layout parses the
                // word already read.
                bool rewardPending = oldFormat ? bool.Parse(ParsingHelpers.ReadWord(reader)) : bool.Parse(nextWord);

                if (questObjectivesSet == null)
                {
                    // An unknown quest is still constructed against the reader and then dropped,
                    // so it is not restored.
                    var set = new ActiveQuestObjectivesSet(new QuestObjectivesSet(), reader, version);
                }
                else
                {
                    ActiveQuestObjectivesSet set = new ActiveQuestObjectivesSet(questObjectivesSet, reader, version){ RewardsPending = rewardPending };

                    // Only the first objective is compared, and only in the old layout, where a
                    // type and a checksum were read; new-layout saves skip this check.
                    bool typeMismatch = oldFormat && paramatersCheckSum != (int)questObjectivesSet.Objectives[0].Type;
                    bool parameterMismatch = oldFormat && objectiveChecksum != questObjectivesSet.Objectives[0].ParamatersCheckSum;
                    if (typeMismatch || parameterMismatch)
                    {
                        ulong objectiveMask = 0xFFFFFFFFFFFF0000; 
                        // The mask clears the low 16 bits, so checksums that differ only there,
                        // with the same type, count as the same objective.
                        bool sameObjective = !typeMismatch && ((objectiveChecksum & objectiveMask) == (questObjectivesSet.Objectives[0].ParamatersCheckSum & objectiveMask));
                        // A matching objective keeps its progress clamped below completion, so
                        // with TargetCount 5 a saved counter of 7 becomes 4. Any other mismatch
                        // restarts the counter at 0.
                        set.Objectives[0].Counter = sameObjective ? Math.Max(0, Math.Min(questObjectivesSet.Objectives[0].TargetCount - 1, set.Objectives[0].Counter)) : 0;
                    }

                    // A new name is appended and an existing one is overwritten in place, so a
                    // later entry for the same name wins over an earlier one.
                    if (activeQuestIndex < 0)
                    {
                        if (!m_activeRealmQuests.Contains(set))
                        {
                            m_activeRealmQuests.Add(set);
                        }
                    }
                    else
                    {
                        m_activeRealmQuests[activeQuestIndex] = set;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first word picks the layout: Version2 selects the versioned reader with version 2, while
    /// a word such as True goes to the legacy reader as its enabled flag. Only one digit after
    /// Version is read.
    /// </summary>
    public virtual void Initialise(TextReader reader)
    {
        string firstWord = ParsingHelpers.ReadWord(reader);

        // test for qualities like enable, count, etc...
        if (firstWord.StartsWith("Version"))
        {
            int versionNumber = int.Parse(firstWord.Substring("Version".Length, 1));
            InitialiseVersion(reader, versionNumber);
        }
        else
        {
            // default
            LegacyInitialise(firstWord, reader);
        }
    }

    /// <summary>
    /// Returns the position of the definition whose TitleLabel matches, or -1 when none does.
    /// </summary>
    public int QuestIndex(string questNameStringID)
    {
        for (int i = 0; i < MainQuestLineObjectiveSets.ObjectivesSets.Length; ++i)
        {
            if( MainQuestLineObjectiveSets.ObjectivesSets[i].TitleLabel == questNameStringID )
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first definition with that TitleLabel, or null; a null result is how both
    /// loaders detect quests that are no longer defined.
    /// </summary>
    static QuestObjectivesSet  GetQuestObjectivesSetByName( string name )
    {
        foreach( var questObjectivesSet in MainQuestLineObjectiveSets.ObjectivesSets )
        {
            if( questObjectivesSet.TitleLabel == name )
            {
                return questObjectivesSet;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the legacy layout, where each quest entry spells out its flow type, icon, gated
    /// content, objective types and rewards before the per-objective state, which is handed to
    /// ActiveQuestObjectivesSet with version 0.
    /// </summary>
    void LegacyInitialise(string firstWord, TextReader reader)
    {
        Enabled = bool.Parse(firstWord);
        KingsPathAdvanced = bool.Parse(ParsingHelpers.ReadWord(reader));
        m_kingsPathStage = int.Parse(ParsingHelpers.ReadWord(reader));

        string count = ParsingHelpers.ReadWord(reader);
        int totalCount = int.Parse(count);

        for (int quest = 0; quest < totalCount; ++quest)
        {
            // Get Quest Objectives Set info

            string questName = ParsingHelpers.ReadWord(reader);
            var questObjectivesSet = GetQuestObjectivesSetByName( questName );
            int activeQuestIndex = GetActiveQuestIndexByName(questName);

            // Initialise Active Quest Objectives Set

            {
                string skip0 = ParsingHelpers.ReadWord(reader);

                bool deletion = skip0 == "DELETE";
                if( deletion )
                {
                    // A quest discarded or never added has nothing to remove.
                    if (activeQuestIndex >= 0)
                    {
                        m_activeRealmQuests.RemoveAt(activeQuestIndex);
                    }
                }
                else
                {
                    QuestObjectivesSetFlowType type = (QuestObjectivesSetFlowType)Enum.Parse(typeof(QuestObjectivesSetFlowType), skip0);

                    IconType iconType = (IconType)Enum.Parse(typeof(IconType), ParsingHelpers.ReadWord(reader));

                    string gatedTypeCountString = ParsingHelpers.ReadWord(reader);

                    int gatedTypeCount = 0;
                    // Example: the words 2 A B give two gated types, A and B, while a single
                    // non-numeric word is itself the one gated type. A count of 0 leaves
                    // gatedTypes null.
                    bool hasGatedTypeCount = int.TryParse(gatedTypeCountString, out gatedTypeCount);
                    if (!hasGatedTypeCount)
                    {
                        // old quest data: a single gated type with no count before it
                        gatedTypeCount = 1;
                    }

                    GatedContentType[] gatedTypes = null;
                    if (gatedTypeCount > 0)
                    {
                        gatedTypes = new GatedContentType[gatedTypeCount];
                        for (int gatedIndex = 0; gatedIndex < gatedTypeCount; ++gatedIndex)
                        {
                            gatedTypes[gatedIndex] = (GatedContentType)Enum.Parse(typeof(GatedContentType), hasGatedTypeCount ? ParsingHelpers.ReadWord(reader) : gatedTypeCountString);
                        }
                    }

                    int objectiveCount = int.Parse(ParsingHelpers.ReadWord(reader));
                    QuestObjective[] objectives = new QuestObjective[objectiveCount];
                    for (int objective = 0; objective < objectiveCount; ++objective)
                    {
                        string objectiveName = ParsingHelpers.ReadWord(reader);
                        // Entries saved as UpgradeUnit load as UpgradeUnitRank objectives.
                        if (objectiveName == "UpgradeUnit")
                        {
                            objectiveName = "UpgradeUnitRank";
                        }

                        QuestObjectiveType questObjectiveType = (QuestObjectiveType)Enum.Parse(typeof(QuestObjectiveType), objectiveName);

                        // Objectives are rebuilt with no data, so only their types come from the
                        // save.
                        objectives[objective] = QuestObjective.Create(string.Empty, questObjectiveType, null);
                    }

                    int rewardCount = int.Parse(ParsingHelpers.ReadWord(reader));
                    // A count of 0 or less leaves rewards null and reads no reward pairs.
                    QuestReward[] rewards = rewardCount > 0 ? new QuestReward[rewardCount] : null;
                    for (int reward = 0; reward < rewardCount; ++reward)
                    {
                        QuestRewardType type2 = (QuestRewardType)Enum.Parse(typeof(QuestRewardType), ParsingHelpers.ReadWord(reader));
                        int amount = int.Parse(ParsingHelpers.ReadWord(reader));
                        rewards[reward] = new QuestReward(type2, amount);
                    }

                    bool rewardPending = bool.Parse(ParsingHelpers.ReadWord(reader));

                    QuestObjectivesSet set = null;
                    // The saved entry is rebuilt only while a current definition with that name
                    // exists, and the set is built from the saved fields, not from the definition.
                    if (questObjectivesSet != null)
                    {
                        set = QuestObjectivesSet.Create(questName, type, objectives, rewards, gatedTypes, true);
                    }

                    if (set != null)
                    {
                        set.IconType = iconType;

                        ActiveQuestObjectivesSet instance = new ActiveQuestObjectivesSet(set, reader, 0){ RewardsPending = rewardPending };

                        // set internals of the ActiveQuestObjectivesSet to new QuestObjectives...
                        instance.Objectives[0].ObjectiveData = questObjectivesSet.Objectives[0];

                        // silent discard for m_global bad data...
                        if (instance.Name == "Realm_Level1_Quest1")
                        {
                            // no op
                        }
                        else
                        {
                            // The comparison is between the objective rebuilt from the save and
                            // the current definition's first objective, so each set needs at least
                            // one objective for these lookups.
                            bool typeMismatch = set.Objectives[0].Type != questObjectivesSet.Objectives[0].Type;
                            bool parameterMismatch = set.Objectives[0].ParamatersCheckSum != questObjectivesSet.Objectives[0].ParamatersCheckSum;
                            if (typeMismatch || parameterMismatch)
                            {
                                ulong objectiveMask = 0xFFFFFFFFFFFF0000; 
                                bool sameObjective = !typeMismatch && ((set.Objectives[0].ParamatersCheckSum & objectiveMask) == (questObjectivesSet.Objectives[0].ParamatersCheckSum & objectiveMask));
                                // This is the same clamp as in the versioned loader: TargetCount 5
                                // and a saved counter of 5 become 4, leaving the objective one
                                // step short.
                                instance.Objectives[0].Counter = sameObjective ? Math.Max(0, Math.Min(questObjectivesSet.Objectives[0].TargetCount - 1, instance.Objectives[0].Counter)) : 0;
                            }
                            
                            // A new name is added and an existing entry is overwritten in place,
                            // so the last entry for a name wins.
                            int index = GetActiveQuestIndexByName(instance.Name);
                            if (index < 0)
                            {
                                if (!m_activeRealmQuests.Contains(instance))
                                {
                                    m_activeRealmQuests.Add(instance);
                                }
                            }
                            else
                            {
                                m_activeRealmQuests[index] = instance;
                            }
                        } 
                    }
                    else
                    {
                        // With no current definition, the entry's remaining state is still handed
                        // to a throwaway set built with the reader, and nothing is added.
                        new ActiveQuestObjectivesSet(new QuestObjectivesSet(), reader, 0);
                    }
                }
            }
        }
    }
}
