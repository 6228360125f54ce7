/*
 * Defines a quest: its title, flow type, icon, uniqueness flag, objectives, rewards and the gated
 * content it unlocks, which ActiveQuestObjectivesSet instances read while tracking progress.
 * Instances come from the static Create overloads, which all funnel into the private constructor,
 * or from the parameterless constructor, which yields a one-objective placeholder.
 */
using KingdomsRealm;
using UnityEngine;

public class QuestObjectivesSet
{
    private readonly QuestReward[] m_rewards;
    private readonly QuestObjective[] m_objectives;

    public QuestObjectivesSet()
    {
        // Title, rewards and unlocked content stay null here, so an active set built on this has
        // no name.
        m_objectives = new QuestObjective[] { new QuestObjectiveDummy("Dummy") };
    }

    private QuestObjectivesSet(string objectiveTitle, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives,
        QuestReward[] rewards = null, GatedContentType[] unlockedContent = null, bool unique = true)
    {
        Unique = unique;
        TitleLabel = objectiveTitle;
        FlowType = flowType;
        UnlockedContent = unlockedContent;

        // The arrays are kept as given rather than copied, so later edits by the caller show up
        // here.
        m_objectives = objectives;

        m_rewards = rewards;
    }

    public bool Unique { get; set; }

    public QuestObjectivesSetFlowType FlowType { get; set; }

    public IconType IconType { get; set; }

    public string TitleLabel
    {
        get; private set;
    }

    public GatedContentType[] UnlockedContent { get; private set; }

    public QuestObjective[] Objectives
    {
        get { return m_objectives; }
    }

    public QuestReward[] Rewards
    {
        get { return m_rewards; }
    }

    public static QuestObjectivesSet Create(RealmState realmState, BattleSystemSetup.QuestSetup quest, GatedContentType[] unlockedContent, bool unique = true)
    {
        // Builds one gold reward from the quest's completion amount and one win-battle objective
        // per mission. Each objective takes the mission's name string as its instruction and the
        // repeat count at the same index, so MissionRepeats must be at least as long as
        // MissionNames or the indexing throws.
        var rewards = new[] { new QuestReward(QuestRewardType.Gold, quest.CompletionReward) };

        var objectives = new QuestObjective[quest.MissionNames.Length];
        for (var i = 0; i < objectives.Length; i++)
        {
            var missionName = quest.MissionNames[i];
            var instruction = realmState.GetMissionSetup(missionName).NameStringID;
            objectives[i] = new QuestObjectiveWinBattle(instruction, quest.MissionRepeats[i])
            {
                Name = missionName
            };
        }

        // Battle-setup quests use Ordered flow.
        return Create(quest.NameStringID, QuestObjectivesSetFlowType.Ordered, objectives, rewards, unlockedContent, unique);
    }

    public static QuestObjectivesSet Create(string instructionLabel, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, IconType iconType)
    {
        // These two overloads set the icon but keep the defaults of no unlocked content and unique
        // true.
        return new QuestObjectivesSet(instructionLabel, flowType, objectives)
        {
            IconType = iconType
        };
    }

    public static QuestObjectivesSet Create(string instructionLabel, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, QuestReward[] rewards, IconType iconType)
    {
        return new QuestObjectivesSet(instructionLabel, flowType, objectives, rewards)
        {
            IconType = iconType
        };
    }

    public static QuestObjectivesSet Create(string questTitle, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, QuestReward[] rewards = null, GatedContentType[] unlockedContent = null, bool unique = true)
    {
        // This overload leaves IconType at its default value.
        return new QuestObjectivesSet(questTitle, flowType, objectives, rewards, unlockedContent, unique);
    }
}
