using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// A directly executable GameAction, for which preconditions MUST be fulfilled, and which further MUST NOT fail.
/// Can NOT be executed remotely.
/// </summary>
public abstract class GameAction
{
    /// <summary>
    /// Base for recorded player actions; subclasses override only what they report. True when the
    /// action changed grid cells.
    /// </summary>
    public virtual bool CellsChanged
    {
        get { return false; }
    }

    /// <summary>
    /// Analytics event name; null means the action reports no event.
    /// </summary>
    public virtual string MetricsID
    {
        get { return null; }
    }

    public virtual Dictionary<string, object> MetricsValues
    {
        // A new dictionary on each read, so callers may modify it.
        get { return new Dictionary<string, object>(); }
    }

    /// <summary>
    /// Used for analytics. Only set if specific cell type is relevant
    /// </summary>
    public virtual GridCellType CellType
    {
        get { return GridCellType.None; }
    }
}
