/*
 * Records resource pickups taken from a cell. The constructor copies the cell's coordinates and
 * keeps the caller's package list. ResourceCount and ContainsResourceType query that list by type,
 * while the metrics record describes only the first package. MetricsID is null for a null list or
 * an untracked first package, so only tracked pickups are named "Resource_Collect".
 */
using KingdomsRealm;
using System.Collections.Generic;

/// <summary>
/// Called when pickups on a cell has been taken
/// </summary>
public class GameActionPickupsTaken : GameAction
{
    /// <summary>
    /// The pickups taken.
    /// </summary>
    public GameActionPickupsTaken(List<ResourcePackage> packages, KingdomsRealm.GridCell cell)
    {
        X = cell.X;
        Y = cell.Y;
        Packages = packages;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return IsResourceTypeTracked() ? "Resource_Collect" : null;
        }
    }

    public int X { get; private set; }
    public int Y { get; private set; }

    public List<ResourcePackage> Packages { get; private set; }

    public int ResourceCount(ResourceType resourceType)
    {

        int amount = 0;

        // Sums UnitCount over every package of exactly this type. The raw Type is compared, so a
        // package carrying SlaveFlag matches only a query that includes the flag.
        foreach (ResourcePackage package in Packages)
        {
            if (package.Type == resourceType)
            {
                amount += package.UnitCount;
            }
        }
        return amount;
    }


    public bool ContainsResourceType(ResourceType resourceType)
    {
        foreach (ResourcePackage package in Packages)
        {
            if (package.Type == resourceType)
            {
                return true;
            }
        }
        return false;
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Only the first package is reported, with SlaveFlag cleared from its type. An empty
            // list makes this index throw.
            ResourcePackage package = Packages[0];
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Resource", GetResourcePackageType(package) },
                { "Amount", package.UnitCount },
            };

            return values;
        }
    }

    private ResourceType GetResourcePackageType(ResourcePackage resourcePackage)
    {
        // Clears the SlaveFlag bit, so a flagged package reports its base type.
        return resourcePackage.Type & ~ResourceType.SlaveFlag;
    }

    private bool IsResourceTypeTracked()
    {
        if (Packages == null)
        {
            return false;
        }

        ResourcePackage package = Packages[0];
        // Soldier, Church, Honour and Treasure are not tracked. The check uses only the first
        // package, after SlaveFlag is cleared.
        switch (GetResourcePackageType(package))
        {
            case ResourceType.Soldier:
            case ResourceType.Church:
            case ResourceType.Honour:
            case ResourceType.Treasure:
                {
                    return false;
                }
        }

        return true;
    }
}
