using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The setups tab of the lord's portrait: one row per attribute (named after it, with
    /// "Previous" / "Next" buttons and a "Value" label) over a live preview ("Portrait"). Only
    /// unlocked choices are offered. Apply sends the portrait; the first time, the name entry
    /// follows, which sends it once the name is accepted.
    /// </summary>
    public class PortraitSetupPanel : GamePanel
    {
        private readonly UILabel[] m_valueLabels = new UILabel[(int)PortraitAttributeType.Count];
        private readonly UITexture m_preview;
        private int[] m_attributeValues;

        public PortraitSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.PortraitSetupPanel)
        {
            SetTitle(LocalizedStringID.Portrait_Title);
            for (var attribute = PortraitAttributeType.Gender; attribute < PortraitAttributeType.Count; ++attribute)
            {
                Transform row = TransformHelpers.FindIncludingInactive(Transform, attribute.ToString());
                InitialiseButton("Next", OnNextClicked, null, null, (int)attribute, row);
                InitialiseButton("Previous", OnPreviousClicked, null, null, (int)attribute, row);
                m_valueLabels[(int)attribute] = GetLabel("Value", row);
            }
            m_preview = GetTexture("Portrait");
            InitialiseButton("Apply", OnApplyClicked, null, LocalizedStringID.UI_Action_Apply);
        }

        /// <summary>
        /// The portrait last applied; the name entry sends it once the name is accepted.
        /// </summary>
        public static PortraitConfig LastAppliedSettings { get; private set; }

        public void Setup(PortraitConfig config)
        {
            m_attributeValues = (int[])config.AttributeValues.Clone();
            LastAppliedSettings = config;
            if (m_renderTexture == null)
            {
                m_renderTexture = PortraitGenerator.CreateRenderTexture();
                m_preview.mainTexture = m_renderTexture;
            }
            Refresh();
        }

        protected override void DestroyRenderTexture()
        {
            if (m_renderTexture != null)
            {
                PortraitGenerator.Destroy(m_renderTexture);
                m_renderTexture = null;
            }
        }

        private void Refresh()
        {
            var gender = (GenderType)m_attributeValues[(int)PortraitAttributeType.Gender];
            for (var attribute = PortraitAttributeType.Gender; attribute < PortraitAttributeType.Count; ++attribute)
            {
                int count = PortraitGenerator.AttributeVariationCount(gender, attribute);
                m_valueLabels[(int)attribute].text = (m_attributeValues[(int)attribute] + 1) + "/" + count;
            }
            PortraitGenerator.RenderPortrait(m_attributeValues, m_renderTexture);
        }

        /// <summary>
        /// Steps to the next unlocked choice of the attribute, wrapping round; a change of gender
        /// starts the other attributes again from their first choice.
        /// </summary>
        private void Step(PortraitAttributeType attribute, int step)
        {
            var gender = (GenderType)m_attributeValues[(int)PortraitAttributeType.Gender];
            int count = PortraitGenerator.AttributeVariationCount(gender, attribute);
            int value = m_attributeValues[(int)attribute];
            for (int i = 0; i < count; ++i)
            {
                value = (value + step + count) % count;
                int goldCost;
                GatedContentType requiredContent;
                if (ClientRealmState.AvatarSettings.IsPortraitAttributeUnlocked(ClientRealmState, gender, attribute, value, out goldCost, out requiredContent))
                {
                    break;
                }
            }

            m_attributeValues[(int)attribute] = value;
            if (attribute == PortraitAttributeType.Gender)
            {
                for (int other = 1; other < m_attributeValues.Length; ++other)
                {
                    m_attributeValues[other] = 0;
                }
            }
            Refresh();
        }

        private void OnNextClicked(GameObject button)
        {
            Step((PortraitAttributeType)button.GetComponent<UIButtonClick>().ID, 1);
        }

        private void OnPreviousClicked(GameObject button)
        {
            Step((PortraitAttributeType)button.GetComponent<UIButtonClick>().ID, -1);
        }

        private void OnApplyClicked(GameObject button)
        {
            LastAppliedSettings = new PortraitConfig((int[])m_attributeValues.Clone());
            if (ClientRealmState.AvatarSettings.InitialPortraitSelection)
            {
                GamePanelManager.HideCurrentPanel();
                GamePanelManager.TryShowNameSetupPanel();
            }
            else
            {
                ClientRealmState.SetPortraitSetup(LastAppliedSettings);
            }
        }
    }
}
