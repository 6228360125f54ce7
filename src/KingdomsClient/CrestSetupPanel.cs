/*
 * Lets the player step each crest attribute through its choices and see the result on a preview
 * texture before sending it. Setup copies the stored values into m_attributeValues and makes the
 * render texture once. The Next and Previous buttons of each row go through Step, which moves one
 * value and calls Refresh to redraw the labels and the preview. Apply sends a copy of the values.
 * Setup must run before any button is used, because Step and Refresh read the array it fills.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The setups tab of the crest: one row per attribute (named after it, with "Previous" /
    /// "Next" buttons and a "Value" label) over a live preview ("Crest"). Only unlocked choices
    /// are offered, and the two tones cannot share a colour. Apply sends the crest.
    /// </summary>
    public class CrestSetupPanel : GamePanel
    {
        private const int PreviewSize = 256;

        /// <summary>
        /// One label per attribute, indexed by the attribute's number, so the array holds Count
        /// entries.
        /// </summary>
        private readonly UILabel[] m_valueLabels = new UILabel[(int)CrestAttributeType.Count];
        private readonly UITexture m_preview;
        private int[] m_attributeValues;

        public CrestSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.CrestSetupPanel)
        {
            for (var attribute = CrestAttributeType.Background; attribute < CrestAttributeType.Count; ++attribute)
            {
                // Each row is the child named after the enum member, as ToString gives it.
                Transform row = TransformHelpers.FindIncludingInactive(Transform, attribute.ToString());
                // The attribute number passed here is what the click handlers read back from the
                // button's ID.
                InitialiseButton("Next", OnNextClicked, null, null, (int)attribute, row);
                InitialiseButton("Previous", OnPreviousClicked, null, null, (int)attribute, row);
                m_valueLabels[(int)attribute] = GetLabel("Value", row);
            }
            m_preview = GetTexture("Crest");
            InitialiseButton("Apply", OnApplyClicked, null, LocalizedStringID.UI_Action_Apply);
        }

        public void Setup(CrestConfig config)
        {
            // Works on a copy, so stepping does not touch the given config until Apply sends a new
            // one.
            m_attributeValues = (int[])config.AttributeValues.Clone();
            // The texture is made on the first Setup and reused after that. Once
            // DestroyRenderTexture has nulled it, the next Setup makes a fresh one.
            if (m_renderTexture == null)
            {
                m_renderTexture = CrestGenerator.CreateRenderTexture(PreviewSize, PreviewSize, false);
                m_preview.mainTexture = m_renderTexture;
            }
            Refresh();
        }

        protected override void DestroyRenderTexture()
        {
            if (m_renderTexture != null)
            {
                CrestGenerator.Destroy(m_renderTexture);
                m_renderTexture = null;
            }
        }

        private void Refresh()
        {
            for (var attribute = CrestAttributeType.Background; attribute < CrestAttributeType.Count; ++attribute)
            {
                // Shows the choice counted from one, so value 0 of 12 choices reads 1/12.
                m_valueLabels[(int)attribute].text = (m_attributeValues[(int)attribute] + 1) + "/" + CrestGenerator.AttributeVariationCount(attribute);
            }
            CrestGenerator.RenderCrest(CrestPreviewType.KiteShield, m_attributeValues, m_renderTexture, true);
        }

        /// <summary>
        /// Steps to the next unlocked choice of the attribute, wrapping round and skipping a
        /// second tone equal to the first.
        /// </summary>
        private void Step(CrestAttributeType attribute, int step)
        {
            int count = CrestGenerator.AttributeVariationCount(attribute);
            int value = m_attributeValues[(int)attribute];
            // Tries at most count moves. If no move is allowed, the count moves bring the value
            // back to where it started, so it stays unchanged.
            for (int i = 0; i < count; ++i)
            {
                // Adding count keeps the left side non-negative, because C# % keeps the sign.
                // Stepping back from 0 with 5 choices gives (0 - 1 + 5) % 5 = 4.
                value = (value + step + count) % count;
                int goldCost;
                GatedContentType requiredContent;
                bool clashes = attribute == CrestAttributeType.SecondaryColour && !CrestGenerator.IsallowedColourCombo(m_attributeValues[(int)CrestAttributeType.PrimaryColour], value)
                    || attribute == CrestAttributeType.PrimaryColour && !CrestGenerator.IsallowedColourCombo(value, m_attributeValues[(int)CrestAttributeType.SecondaryColour]);
                if (!clashes && ClientRealmState.AvatarSettings.IsCrestAttributeUnlocked(ClientRealmState, attribute, value, out goldCost, out requiredContent))
                {
                    break;
                }
            }

            m_attributeValues[(int)attribute] = value;
            Refresh();
        }

        private void OnNextClicked(GameObject button)
        {
            Step((CrestAttributeType)button.GetComponent<UIButtonClick>().ID, 1);
        }

        private void OnPreviousClicked(GameObject button)
        {
            Step((CrestAttributeType)button.GetComponent<UIButtonClick>().ID, -1);
        }

        private void OnApplyClicked(GameObject button)
        {
            ClientRealmState.SetCrestSetup(new CrestConfig((int[])m_attributeValues.Clone()));
            // Only the first crest choice closes the panel; later applies leave it open.
            if (ClientRealmState.AvatarSettings.InitialCrestSelection)
            {
                ClientRealmState.AvatarSettings.InitialCrestSelection = false;
                GamePanelManager.HideCurrentPanel();
            }
        }
    }
}
