using System;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// Events in the game are modelled with timers, when these timers run out the event is completed and action taken.
    /// </summary>
    public class EventTimer
    {
        /// Current state of whether this event is paused or not
        public float PausedTime;

        // If this timer goes off-line and the server time advances whilst offline then this event timer needs to be updated accordingly, this variable is used to
        // keep track of how much time has been "stacked" up.
        public float ServerTimeAdvanceTotal;
        /// <summary>
        /// Seconds counts down toward zero. InitialSeconds is the full length of the timer.
        /// </summary>
        public float Seconds;
        public float InitialSeconds;

        public EventTimer(float seconds)
        {
            Seconds = seconds;
            InitialSeconds = seconds;
        }

        public bool DirtyForClient
        {
            get;
            set;
        }

        public float SecondsPassed
        {
            get { return (InitialSeconds - Seconds); }
        }

        public float Progress
        {
            get { return 1.0f - ProgressRemaining; }
        }

        public float ProgressRemaining
        {
            get
            {
                if (InitialSeconds > 0)
                {
                    // Gives the fraction left, 1 at the start. A zero-length timer reports 0.
                    return Seconds / InitialSeconds;
                }

                return 0;
            }

            set
            {
                Seconds = InitialSeconds * value;
            }
        }

        public bool IsPaused
        {
            // Any positive PausedTime counts as paused.
            get { return PausedTime > 0; }
        }

        public static EventTimer Initialise(TextReader reader)
        {
            if (reader != null)
            {
                // Saved order is progress fraction, full length, paused time, server advance. The
                // first word is the remaining fraction, not a number of seconds.
                float timerInitialSeconds = float.Parse(ParsingHelpers.ReadWord(reader));
                float initialTime = float.Parse(ParsingHelpers.ReadWord(reader));
                float pausedTime = float.Parse(ParsingHelpers.ReadWord(reader));
                float serverTimeAdvanceTotal = float.Parse(ParsingHelpers.ReadWord(reader));

                bool timerExists = initialTime > 0;// may exist but just serialised as zero time so needs to be null
                if (timerExists)
                {
                    // Remaining seconds = fraction × full length. For example, 0.25 of 400 gives
                    // 100.
                    var timer = new EventTimer(initialTime * timerInitialSeconds)
                    {
                        PausedTime = pausedTime,
                        InitialSeconds = initialTime,
                        ServerTimeAdvanceTotal = serverTimeAdvanceTotal
                    };
                    return timer;
                }
            }
            return null;
        }

        // serverSave parameter tells us whether this method is being called to create the savegame that the server is OK with (true), or for the player's local
        // save game (false).
        public static string Serialize(EventTimer timer, bool serverSave)
        {
            string result;
            if (timer != null)
            {
                if (serverSave)
                {
                    // Server saves never carry accumulated offline advance.
                    timer.ServerTimeAdvanceTotal = 0;
                }

                if (timer.InitialSeconds > 0)
                {
                    float progress = timer.Seconds / timer.InitialSeconds;
                    // The remaining fraction is stored instead of the seconds, and Initialise
                    // turns it back into seconds.
                    result = progress + " " + timer.InitialSeconds + " " + timer.PausedTime + " " + timer.ServerTimeAdvanceTotal + " ";
                }
                else // InitialSeconds should never be less than zero, this handles the 0 case, which means no timer and if there is no timer pausedTime and serversTimerAdvanceTotal don't matter
                    result = "0 0 0 0 ";

                // Clear out
                timer.ServerTimeAdvanceTotal = 0;
            }
            else // null means no timer

                result = "0 0 0 0 ";

            return result;
        }

        // newInitialTime is in seconds.
        public void UpdateInitialTime(float newInitialTime, string context)
        {
            // If InitialSeconds is zero, this gives 0.
            float currentProgress = ProgressRemaining;
            // Keeps the same fraction left. For example, half of 100 seconds resized to 60 gives
            // 30. Min stops it from going past the new length.
            Seconds = Math.Min(newInitialTime, currentProgress * newInitialTime);
            if (Seconds <= 0.0f)
            {
                // A timer is never left at zero or below, so it still has one second before
                // completing.
                Seconds = 1.0f;
            }

            InitialSeconds = newInitialTime;
        }

        public void OnCycleCompleted()
        {
            DirtyForClient = true;
        }
    }
}
