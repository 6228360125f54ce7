using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The missions on offer, one per MissionType: the index of the offered mission in the battle
    /// settings' mission list (negative for none) and the timer until the offer changes. Saved as
    /// "missionIndex timer" for each type in MissionType order.
    /// </summary>
    public abstract class SharedRealmMissions
    {
        private readonly int[]        m_missionIndices = new int[(int)MissionType.Count];
        private readonly EventTimer[] m_timers         = new EventTimer[(int)MissionType.Count];

        protected SharedRealmMissions()
        {
            for (int i = 0; i < m_missionIndices.Length; i++)
            {
                m_missionIndices[i] = -1;
            }
        }

        /// <summary>
        /// The running offer timers.
        /// </summary>
        public IEnumerable<EventTimer> Timers
        {
            get
            {
                foreach (EventTimer timer in m_timers)
                {
                    if (timer != null)
                        yield return timer;
                }
            }
        }

        public void Initialise(TextReader reader)
        {
            for (int i = 0; i < m_missionIndices.Length; i++)
            {
                m_missionIndices[i] = int.Parse(ParsingHelpers.ReadWord(reader));
                m_timers[i] = EventTimer.Initialise(reader);
            }
        }

        protected int GetMissionIndex(MissionType missionType)
        {
            return m_missionIndices[(int)missionType];
        }
    }
}
