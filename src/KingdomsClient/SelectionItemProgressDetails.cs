using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// What the cell info panel's progress bar shows: the kind of timer, the time left and how
    /// far the timer has run.
    /// </summary>
    public class SelectionItemProgressDetails
    {
        private readonly EventTimer m_timer;
        private readonly float m_secondsRemaining;
        private readonly float m_totalSeconds;

        /// <summary>
        /// Follows the timer, so the values move on as it counts down.
        /// </summary>
        public SelectionItemProgressDetails(EventTimer timer, GameTimerType gameTimerType, bool isRushed, CellAction cellAction)
        {
            m_timer = timer;
            GameTimerType = gameTimerType;
            IsRushed = isRushed;
        }

        /// <summary>
        /// Fixed values, for bars worked out over several ranks. A paused timer's type already
        /// says so (the "…Stopped" timer types), and fixed values stand still either way.
        /// </summary>
        public SelectionItemProgressDetails(float secondsRemaining, float totalSeconds, bool isPaused, GameTimerType gameTimerType, CellAction cellAction)
        {
            m_secondsRemaining = secondsRemaining;
            m_totalSeconds = totalSeconds;
            GameTimerType = gameTimerType;
        }

        public GameTimerType GameTimerType { get; private set; }

        public bool IsRushed { get; private set; }

        public float SecondsRemaining
        {
            get { return m_timer != null ? m_timer.Seconds : m_secondsRemaining; }
        }

        public string TimeRemainingText
        {
            get { return UIManager.FormatTimePartial(SecondsRemaining, UIManager.TimeFormat.Dynamic); }
        }

        /// <summary>
        /// The part of the timer that has run, 0 at the start and 1 at the end.
        /// </summary>
        public float TimerNormal
        {
            get
            {
                if (m_timer != null)
                {
                    return m_timer.Progress;
                }
                return m_totalSeconds > 0 ? 1.0f - m_secondsRemaining / m_totalSeconds : 0.0f;
            }
        }
    }
}
