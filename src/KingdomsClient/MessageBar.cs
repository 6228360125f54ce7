using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The bar that shows short messages over the game ("MessageBarNode",
    /// "LiveOpsMessageBarNode"): a message stays for a few seconds, then fades; queued messages
    /// follow one another.
    /// </summary>
    public class MessageBar
    {
        private const float DisplaySeconds = 3.0f;
        private const float FadeSeconds = 0.5f;

        private readonly GameObject m_gameObject;
        private readonly UILabel m_label;
        private readonly UIWidget m_widget;
        private readonly Queue<string> m_queuedMessages = new Queue<string>();
        private float m_secondsLeft;

        public MessageBar(GameObject gameObject)
        {
            m_gameObject = gameObject;
            m_label = TransformHelpers.FindIncludingInactive(gameObject.transform, "Label").GetComponent<UILabel>();
            m_widget = gameObject.GetComponent<UIWidget>();
            NGUIHelpers.SetActive(m_gameObject, false);
        }

        /// <summary>
        /// Shows the message at once, in place of the one showing. Over an overlay panel the bar
        /// moves to the overlay layer so it stays on top. truncateNumbers cuts decimal numbers to
        /// their whole part ("2.75" becomes "2").
        /// </summary>
        public void ShowMessage(string message, bool overlay, float extraTime, bool truncateNumbers)
        {
            m_label.text = truncateNumbers ? Regex.Replace(message, @"(\d+)\.\d+", "$1") : message;
            m_secondsLeft = DisplaySeconds + extraTime;
            m_gameObject.layer = LayerMask.NameToLayer(overlay ? "NGUI2" : "NGUI");
            SetAlpha(1.0f);
            NGUIHelpers.SetActive(m_gameObject, true);
        }

        /// <summary>
        /// Shows the message after those before it, or at once when the bar is free.
        /// </summary>
        public void QueueMessage(string message)
        {
            if (NGUITools.GetActive(m_gameObject))
            {
                m_queuedMessages.Enqueue(message);
            }
            else
            {
                ShowMessage(message, false, 0.0f, true);
            }
        }

        /// <summary>
        /// Takes the message showing away; the next queued one follows on the next frame.
        /// </summary>
        public void Hide()
        {
            m_secondsLeft = 0.0f;
            NGUIHelpers.SetActive(m_gameObject, false);
        }

        public void FrameStepUpdate(float deltaTime)
        {
            if (!NGUITools.GetActive(m_gameObject))
            {
                if (m_queuedMessages.Count > 0)
                {
                    ShowMessage(m_queuedMessages.Dequeue(), false, 0.0f, true);
                }
                return;
            }

            m_secondsLeft -= deltaTime;
            SetAlpha(Mathf.Clamp01(m_secondsLeft / FadeSeconds));
            if (m_secondsLeft <= 0.0f)
            {
                Hide();
            }
        }

        private void SetAlpha(float alpha)
        {
            if (m_widget != null)
            {
                m_widget.alpha = alpha;
            }
        }
    }
}
