/*
 * Models raider and invader events at a grid cell: an abstract base holds the army name, cell,
 * raider flag, event type and loot percent, and there is one subclass per event kind.
 * DeserializeEvents reads a count, then for each event reads the base fields, resolves the cell
 * through the realm's hex grid and picks the subclass by event type. Each subclass's reader
 * constructor can consume further words after the base fields; only the looting-complete event
 * does, reading the loot list that its SerializeState override appends. SerializeState writes the
 * base fields but not the leading count.
 */
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

/// <summary>
/// All fields are set once through the subclass constructors and are read-only after that.
/// </summary>
public abstract class RaiderInvaderEvent
{
    public RaiderInvaderEventType EventType { get; private set; }
    public GridCell GridCell { get; private set; }
    public int LootPercent { get; private set; }
    public bool IsRaider { get; private set; }
    public string ArmyName { get; private set; }

    protected RaiderInvaderEvent(string armyName, GridCell cell, bool isRaider, RaiderInvaderEventType eventType, int lootPercent)
    {
        ArmyName = armyName;
        GridCell = cell;
        EventType = eventType;
        LootPercent = lootPercent;
        IsRaider = isRaider;
    }

    /// <summary>
    /// The words are the raider flag, the army name with spaces as underscores, the event type, X,
    /// Y and the loot percent, each followed by a space, for example "True Red_Band StartsLooting 4
    /// 7 25 ".
    /// </summary>
    public virtual string SerializeState()
    {
        return IsRaider + " " + ArmyName.Replace(" ", "_") + " " + EventType + " " + GridCell.X + " " + GridCell.Y + " "+ LootPercent +" ";
    }

    public static List<RaiderInvaderEvent> DeserializeEvents(RealmState realmState, TextReader reader)
    {
        var raidersInvadersEvents = new List<RaiderInvaderEvent>();
        // The event count comes before all events, and each event then begins with the words
        // SerializeState writes, in the same order.
        var numberOfEvents = int.Parse(ParsingHelpers.ReadWord(reader));
        for (var i = 0; i < numberOfEvents; ++i)
        {
            var isRaider = bool.Parse(ParsingHelpers.ReadWord(reader));
            var armyName = ParsingHelpers.ReadWord(reader).Replace("_", " ");
            var eventType = (RaiderInvaderEventType)System.Enum.Parse(typeof(RaiderInvaderEventType), ParsingHelpers.ReadWord(reader));
            var xCoord = int.Parse(ParsingHelpers.ReadWord(reader));
            var yCoord = int.Parse(ParsingHelpers.ReadWord(reader));
            // The coordinates are turned into a cell from realmState, so the grid must be in place
            // before events are read.
            var gridCell = realmState.HexGrid.GetCell(xCoord, yCoord);
            var lootPercent = int.Parse(ParsingHelpers.ReadWord(reader));
            // An event type with no case here has its base words read but is not added to the
            // list.
            switch (eventType)
            {
                case RaiderInvaderEventType.StartsRaiding:
                    raidersInvadersEvents.Add(new RaiderInvaderStartRaidingEvent(armyName, gridCell, isRaider, lootPercent, reader));
                    break;
                case RaiderInvaderEventType.StartsInvading:
                    raidersInvadersEvents.Add(new RaiderInvaderStartInvadingEvent(armyName, gridCell, isRaider, lootPercent, reader));
                    break;
                case RaiderInvaderEventType.StartsLooting:
                    raidersInvadersEvents.Add(new RaiderInvaderStartLootingEvent(armyName, gridCell, isRaider, lootPercent, reader));
                    break;
                case RaiderInvaderEventType.CompletesLooting:
                    raidersInvadersEvents.Add(new RaiderInvaderCompleteLootingEvent(armyName, gridCell, isRaider, lootPercent, reader));
                    break;
            }
        }

        return raidersInvadersEvents;
    }
}

public class RaiderInvaderStartRaidingEvent : RaiderInvaderEvent
{
    /// <summary>
    /// Reads nothing beyond the base fields; the reader parameter keeps the shape of the dispatch
    /// in DeserializeEvents.
    /// </summary>
    public RaiderInvaderStartRaidingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent, TextReader reader) : 
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsRaiding, lootPercent)
    {
    }
    public RaiderInvaderStartRaidingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent) :
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsRaiding, lootPercent)
    {
    }
}

public class RaiderInvaderStartInvadingEvent : RaiderInvaderEvent
{
    public RaiderInvaderStartInvadingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent, TextReader reader) : 
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsInvading, lootPercent)
    {
    }
    public RaiderInvaderStartInvadingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent) :
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsInvading, lootPercent)
    {
    }
}

public class RaiderInvaderStartLootingEvent : RaiderInvaderEvent
{
    public RaiderInvaderStartLootingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent, TextReader reader) : 
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsLooting, lootPercent)
    {
    }

    public RaiderInvaderStartLootingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent) :
        base(armyName, cell, isRaider, RaiderInvaderEventType.StartsLooting, lootPercent)
    {
    }
}

/// <summary>
/// Adds the looted resources, which are written and read after the base fields.
/// </summary>
public class RaiderInvaderCompleteLootingEvent : RaiderInvaderEvent
{
    public ConstructionCost Loot { get; private set; }
    public RaiderInvaderCompleteLootingEvent(string armyName, GridCell cell, bool isRaider, int lootPercent, TextReader reader) : 
        base(armyName, cell, isRaider, RaiderInvaderEventType.CompletesLooting,lootPercent)
    {
        Loot = new ConstructionCost();
        // Loot is a count followed by that many type and amount pairs: "1 Gold 30" sets Gold to
        // 30.
        var numberOfLootItems = int.Parse(ParsingHelpers.ReadWord(reader));
        for (var i = 0; i < numberOfLootItems; ++i)
        {
            var resourceType = (ResourceType)System.Enum.Parse(typeof (ResourceType), ParsingHelpers.ReadWord(reader));
            var amount = int.Parse(ParsingHelpers.ReadWord(reader));
            Loot.SetResourceAmount(resourceType, amount);
        }
    }

    public RaiderInvaderCompleteLootingEvent(string armyName, GridCell cell, bool isRaider, ConstructionCost loot,
        int lootPercent) : base(armyName, cell, isRaider, RaiderInvaderEventType.CompletesLooting, lootPercent)
    {
        Loot = loot;
    }

    /// <summary>
    /// Appends the loot count and one type and amount pair per item, which is the format the reader
    /// constructor expects.
    /// </summary>
    public override string SerializeState()
    {
        var serializedResult = base.SerializeState();

        serializedResult += Loot.Items.Count + " ";
        foreach (var item in Loot.Items)
        {
            serializedResult += item.Key + " " + item.Value + " ";
        }

        return serializedResult;
    }
}
