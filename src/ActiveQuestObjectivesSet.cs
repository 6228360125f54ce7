/*
 * Tracks live progress on one quest by wrapping a shared QuestObjectivesSet definition and holding
 * one ActiveQuestObjective per defined objective, in the same order. Title, flow, icon, rewards
 * and unlocked content come from the definition, and some of them are written back to it.
 * Completion, counters and the pending-rewards and delete flags live here. Dirty combines this
 * object's own flag with each objective's flag, and setting it false clears both levels.
 */
using System;
using System.IO;
using KingdomsRealm;

public class ActiveQuestObjectivesSet
{
    private readonly QuestObjectivesSet m_objectivesSet;
    private readonly ActiveQuestObjective[] m_activeObjectives;
    private bool m_rewardsPending;
    private bool m_dirty;
    private bool m_needsToBeDeleted;

    public ActiveQuestObjectivesSet(QuestObjectivesSet objectivesSet, TextReader textReader = null, int version = 0)
    {
        m_rewardsPending = false;
        // A new set starts dirty, so it reports as changed until Dirty is set false.
        m_dirty = true;

        m_objectivesSet = objectivesSet;
        m_activeObjectives = new ActiveQuestObjective[objectivesSet.Objectives.Length];
        // The same reader and version go to each objective in array order, so the active array
        // lines up index for index with the definition's objectives.
        for (int i = 0; i < objectivesSet.Objectives.Length; i++)
        {
            var objective = objectivesSet.Objectives[i];
            var activeObjective = new ActiveQuestObjective(objective, textReader, version);
            m_activeObjectives[i] = activeObjective;
        }
    }

    public GatedContentType[] UnlockedContent
    {
        get { return m_objectivesSet.UnlockedContent; }
    }

    public bool IsKingsPathQuest
    {
        get { return Name.StartsWith("Kings_"); }
    }

    public string Name
    {
        get { return m_objectivesSet.TitleLabel; }
    }

    /// <summary>
    /// These setters write to the shared definition, so every active set built from the same
    /// QuestObjectivesSet sees the change.
    /// </summary>
    public QuestObjectivesSetFlowType FlowType
    {
        get { return m_objectivesSet.FlowType; }
        set { m_objectivesSet.FlowType = value; }
    }

    public IconType IconType
    {
        get { return m_objectivesSet.IconType; }
        set { m_objectivesSet.IconType = value; }
    }

    public bool Unique
    {
        get { return m_objectivesSet.Unique; }
        set { m_objectivesSet.Unique = value; }
    }

    public ActiveQuestObjective[] Objectives
    {
        get { return m_activeObjectives; }
    }

    public QuestReward[] Rewards
    {
        get { return m_objectivesSet.Rewards; }
    }

    public void GetStateValues(out ulong completeCount, out ulong progressCount, out ulong targetCount)
    {
        // Counts complete objectives and sums targets and counters; e.g. objectives at 3 of 3 and
        // 1 of 5 give complete 1, progress 4 and target 8.
        completeCount = progressCount = targetCount = 0;

        foreach (var activeObjective in Objectives)
        {
            if (activeObjective.Complete)
            {
                completeCount++;
            }
            targetCount += (ulong)activeObjective.TargetCount;
            progressCount += (ulong)activeObjective.Counter;
        }
    }


    public bool RewardsPending
    {
        get { return m_rewardsPending; }
        set
        {
            // Dirty is raised only on an actual change, so assigning the same value again does not
            // mark the set as changed.
            if (m_rewardsPending != value)
            {
                Dirty = true;
                m_rewardsPending = value;
            }
        }
    }

    public bool NeedsToBeDeleted
    {
        get { return m_needsToBeDeleted; }
        set
        {
            if (m_needsToBeDeleted != value)
            {
                Dirty = true;
                m_needsToBeDeleted = value;
            }
        }
    }

    public bool Dirty
    {
        get
        {
            // True when this set's own flag is set or any objective reports dirty.
            if (m_dirty)
            {
                return true;
            }

            var dirty = false;
            foreach (var activeObjective in Objectives)
            {
                if (activeObjective.Dirty)
                {
                    dirty = true;
                }
            }

            return dirty;
        }
        set
        {
            // Clearing resets every objective's flag too; setting true marks only this set and
            // leaves the objectives alone.
            if (!value)
            {
                foreach (var activeObjective in Objectives)
                {
                    activeObjective.Dirty = false;
                }
            }
            m_dirty = value;
        }
    }

    public bool HasObjective(QuestObjectiveType type)
    {
        foreach (var activeObjective in Objectives)
        {
            if (activeObjective.Type == type)
            {
                return true;
            }
        }
        return false;
    }

    public string GetUniqueQuestName()
    {
        if (String.IsNullOrEmpty(Name))
        {
            return null;
        }
        var splitName = Name.Split('_');
        // The key is the first underscore segment of the title and the flow type, then the type,
        // instruction and target of each non-null objective, ending in ID; e.g. title Kings_A,
        // flow Ordered and one objective with target 3 give
        // Kings_Ordered_<type>_<instruction>_3_ID.
        var res = splitName[0] + "_" + FlowType + "_";
        foreach (var obj in Objectives)
        {
            if (obj == null)
            {
                continue;
            }

            res += obj.Type + "_" + obj.Instruction + "_" + obj.TargetCount + "_";
        }
        res += "ID";

        return res;
    }

    public int GetStepNumberInChain()
    {
        if (String.IsNullOrEmpty(Name))
        {
            return -1;
        }
        var splitName = Name.Split('_');

        var res = -1;
        try
        {
            // Reads the third underscore segment after its first five characters, so
            // Kings_Path_Chain12 gives 12; too few segments, a short segment or a non-number lands
            // in the catch and yields -1.
            res = Int32.Parse(splitName[2].Substring(5));
        }
        catch (Exception)
        {
            return -1;
        }

        return res;
    }

    public bool Complete
    {
        get
        {
            // With no objectives this returns true.
            foreach (var objective in m_activeObjectives)
            {
                if (!objective.Complete)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public ActiveQuestObjective FirstIncomplete
    {
        get
        {
            // Returns the first unfinished objective in array order, or null once all of them are
            // complete.
            foreach (var objective in m_activeObjectives)
            {
                if (!objective.Complete)
                {
                    return objective;
                }
            }
            return null;
        }
    }
}
