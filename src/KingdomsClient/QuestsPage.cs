/*
 * Base class for a quest page inside QuestsInfoPanel. A page rebuilds its display only when a
 * packed state value changes. On each FrameStepUpdate, an active page compares the subclass's
 * StateValue with the value it saw last and calls BuildDisplay when they differ. The shared game
 * object starts as the panel's own object, and a subclass constructor can replace it with a child.
 */
using UnityEngine;

namespace KingdomsClient
{
    public abstract class QuestsPage
    {
        protected GameObject m_gameObject;
        private readonly QuestsInfoPanel m_questPanel;
        /// <summary>
        /// Starts at 0, so a StateValue of 0 on the first update does not trigger a rebuild.
        /// </summary>
        private ulong m_lastStateValue;

        protected abstract ulong StateValue { get; }

        protected QuestsPage(QuestsInfoPanel questPanel)
        {
            m_questPanel = questPanel;
            m_gameObject = m_questPanel.GameObject;
        }

        public virtual void Show(bool show)
        {
            m_gameObject.SetActive(show);
        }

        public virtual void FrameStepUpdate()
        {
            // Inactive pages skip the comparison entirely, so the stored value goes stale. When
            // the page is reactivated, any change made in the meantime triggers one rebuild.
            if (!Active)
            {
                return;
            }

            bool rebuildDisplay = UpdateQuestStates();

            if (rebuildDisplay)
            {
                BuildDisplay();
            }
        }

        protected abstract void BuildDisplay();

        protected bool Active
        {
            get { return m_gameObject.activeSelf; }
        }

        protected Transform Transform
        {
            get { return m_gameObject.transform; }
        }

        protected LanguageManager LanguageManager
        {
            get { return m_questPanel.LanguageManager; }
        }

        protected ClientRealmState ClientRealmState
        {
            get { return m_questPanel.ClientRealmState; }
        }

        protected void SetBasicObjectiveText(int objectiveIndex, string text, bool complete, bool showPips = true)
        {
            // Objective indices are zero-based, but the object names are one-based: index 0 maps
            // to "Objective1".
            string objectiveName = "Objective" + (objectiveIndex + 1);
            Transform objective = TransformHelpers.FindIncludingInactive(Transform, objectiveName);
            objective.GetComponent<UILabel>().text = text;

            TransformHelpers.FindIncludingInactive(objective.transform, "Check").gameObject.SetActive(showPips);
            TransformHelpers.FindIncludingInactive(objective.transform, "Tick").gameObject.SetActive(showPips && complete);

            // The separator is looked up under the page as a whole, and setting any objective
            // turns it on.
            TransformHelpers.FindIncludingInactive(Transform, "Separator").gameObject.SetActive(true);
        }

        private bool UpdateQuestStates()
        {
            ulong stateValue = StateValue;
            // The stored value is overwritten on every call, so one change in state produces
            // exactly one rebuild.
            bool stateChanged = !(m_lastStateValue == stateValue);
            m_lastStateValue = stateValue;

            return stateChanged;
        }
    }
}
