/*
 * Passes a quest's objective set to the quest details panel's Setup when that panel is
 * initialised, and always reports success.
 */
namespace KingdomsClient
{
    public class QuestDetailsPanelInitialiser : GamePanelInitialiser
    {
        private readonly ActiveQuestObjectivesSet m_questObjectiveSet;

        public QuestDetailsPanelInitialiser(ActiveQuestObjectivesSet questObjectiveSet)
        {
            m_questObjectiveSet = questObjectiveSet;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as QuestDetailsPanel).Setup(m_questObjectiveSet);
            return true;
        }
    }
}
