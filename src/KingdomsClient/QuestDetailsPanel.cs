/*
 * Fills a quest details dialog from an ActiveQuestObjectivesSet. The constructor does the one-time
 * work: it sets the title and reward caption, wires Confirm, and removes any DebugComplete node.
 * Setup must then run before each display to write the quest title, description, optional progress
 * counter, icon, reward and header. Only the first objective drives the counter. The reward shows
 * the first reward's gold amount for King's Path quests and otherwise the honour computed by the
 * realm's battle settings. Confirm simply hides the current panel.
 */
namespace KingdomsClient
{
    public class QuestDetailsPanel : GamePanel
    {
        public QuestDetailsPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.QuestDetailsPanel)
        {
            SetTitle(LocalizedStringID.Quest_Name);
            TransformHelpers.FindIncludingInactive(Transform, "RewardTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Missions_Reward);

            InitialiseButton("Confirm", OnConfirmClicked);
            // The DebugComplete node is destroyed if the prefab has one, so it never shows; a
            // prefab without it is tolerated by the null check.
            var debugComplete = TransformHelpers.FindIncludingInactive(Transform, "DebugComplete");
            if (debugComplete != null)
                NGUITools.Destroy(debugComplete.gameObject);
        }

        public void Setup(ActiveQuestObjectivesSet questObjectiveSet)
        {
            // Assumes Objectives has at least one entry; with an empty list this indexing throws
            // before anything is written.
            var objective = questObjectiveSet.Objectives[0];

            TransformHelpers.FindIncludingInactive(Transform, "QuestTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(questObjectiveSet.Name);
            // The description key is the quest name with "_Description" appended, so every quest
            // needs a matching localised entry.
            var questString = LanguageManager.GetLocalizedString(questObjectiveSet.Name + "_Description");

            // The counter line appears only when the first objective's TargetCount reaches this
            // threshold. The base is 2, raised to 3 for connected-towns quests whose target is at
            // most 2. For example, target 2 with HaveConnectedTowns gives threshold 3 and no
            // counter, while target 2 otherwise shows "0/2".
            var resultCounterTarget = 2;
            
            // Add one for chance to go out of your kingdom.
            if (questObjectiveSet.HasObjective(QuestObjectiveType.HaveConnectedTowns) && questObjectiveSet.Objectives[0].TargetCount <= 2)
                resultCounterTarget++;
            
            if (questObjectiveSet.Objectives[0].TargetCount >= resultCounterTarget)
                questString += "\n\n" + objective.Counter + "/" + objective.TargetCount;

            TransformHelpers.FindIncludingInactive(Transform, "QuestText").GetComponent<UILabel>().text = questString;
            
            var iconSprite = TransformHelpers.FindIncludingInactive(Transform, "QuestIcon").GetComponent<UISprite>();
            iconSprite.spriteName = IconTypeInfo.GetIconSpriteName(questObjectiveSet.IconType);

            var rewardText = TransformHelpers.FindIncludingInactive(Transform, "RewardText").GetComponent<UILabel>();
            var rewardIcon = TransformHelpers.FindIncludingInactive(Transform, "RewardIcon").GetComponent<UISprite>();

            if (questObjectiveSet.IsKingsPathQuest)
            {
                // Only the first reward entry's amount is shown, so King's Path quests must carry
                // at least one reward.
                var gold = questObjectiveSet.Rewards[0].Amount;
                rewardIcon.spriteName = "RE_resource_gold";
                rewardText.text = gold.ToString();
            }
            else
            {
                var honour = ClientRealmState.BattleSystemSettings.CalcHonorRewardForRealmQuest(questObjectiveSet.Name);
                rewardIcon.spriteName = "RE_resource_honour";
                rewardText.text = honour.ToString();
            }

            // The Title label is found under the Header child and set per quest kind, choosing the
            // King's quest name string or the generic quest name.
            var title = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "Header"), "Title").GetComponent<UILabel>();
            title.text = LanguageManager.GetLocalizedString(questObjectiveSet.IsKingsPathQuest ? LocalizedStringID.Quest_Name_KingsQuest : LocalizedStringID.Quest_Name);
        }

        void OnConfirmClicked(UnityEngine.GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
