/*
 * Records tracking hunting prey: the tracker cell and the number of attempts it took, and flags
 * changed cells.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionHuntingPreyTracked : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Hunting_Prey_Tracked"; }
    }
    
    private readonly int m_trackAttempts;

    public GameActionHuntingPreyTracked(GridCell tracker, int trackAttempts)
    {
        Tracker = tracker;
        m_trackAttempts = trackAttempts;
    }

    public GridCell Tracker { get; private set; }
    public int TrackAttempts
    {
        get { return m_trackAttempts; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            // Only the attempt count goes into the metrics; the tracker cell is exposed through
            // Tracker alone.
            valuesList.Add("Track_Attempts", m_trackAttempts);
            return valuesList;
        }
    }
}
