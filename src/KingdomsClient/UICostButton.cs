/*
 * Pairs a button with a named child label, found once at construction, whose text SetValue
 * rewrites.
 */
namespace KingdomsClient
{
    public class UICostButton
    {
        public readonly UIButton Button;
        private readonly UILabel m_valueLabel;

        public UICostButton(UIButton button, string valueLabel)
        {
            Button = button;
            m_valueLabel = TransformHelpers.FindIncludingInactive(button.transform, valueLabel).GetComponent<UILabel>();
        }

        public void SetValue(string text)
        {
            m_valueLabel.text = text;
        }
    }
}
