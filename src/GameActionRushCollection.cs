using KingdomsRealm;

/// <summary>
/// Raised when a collector's collection is rushed: the collector's cell type and how much it produced.
/// </summary>
public class GameActionRushCollection : GameAction
{
    public GameActionRushCollection(GridCellType collector, int resourcesProduced)
    {
        Collector = collector;
        ResourcesProduced = resourcesProduced;
    }

    public GridCellType Collector { get; private set; }
    public int ResourcesProduced { get; private set; }
}
