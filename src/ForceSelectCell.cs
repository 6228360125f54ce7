/// <summary>
/// Defines the tutorial commands that carry parameters. Each subclass of TutorialCommand stores its
/// constructor arguments in properties, most of them with private setters. Most subclasses override
/// ParametersString to render their values as "Name = value" pairs joined by commas.
/// TutorialCommand.Create builds these objects from a command type and an object array and sets
/// their Type, so an instance made directly with new keeps the default Type. ForceSelectCell itself
/// keeps a grid cell as X and Y and does not override ParametersString, so it reports the base
/// class's empty string.
/// </summary>
public class ForceSelectCell : TutorialCommand
{
    public ForceSelectCell(int x, int y)
    {
        X = x;
        Y = y;
    }                

    public int X { get; private set; }

    public int Y { get; private set; }
}

/// <summary>
/// Create builds this from one boxed bool in data[0]. Bool concatenation uses Boolean.ToString, so
/// Lock true yields "Lock = True".
/// </summary>
public class LockCameraInput : TutorialCommand
{
    public LockCameraInput(bool lockInput)
    {
        Lock = lockInput;
    }

    public bool Lock { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Lock = " + Lock;
        }
    }
}

/// <summary>
/// Carries a target cell that Create reads from data[0] and data[1], each of which must be a boxed
/// int for the unboxing cast to succeed.
/// </summary>
public class MoveCameraToCell : TutorialCommand
{
    public MoveCameraToCell(int x, int y)
    {
        TargetCellX = x;
        TargetCellY = y;
    }

    public int TargetCellX { get; private set; }

    public int TargetCellY { get; private set; }

    public override string ParametersString
    {
        get
        {
            // For cell (3, 5) this yields "TargetCellX = 3, TargetCellY = 5".
            return "TargetCellX = " + TargetCellX + ", TargetCellY = " + TargetCellY;
        }
    }
}

/// <summary>
/// Adds Zoom and PanTime to a target cell. Create reads them from data[2] and data[3] as boxed
/// floats, so a boxed double in either slot fails the cast.
/// </summary>
public class PanCameraToCell : TutorialCommand
{
    public PanCameraToCell(int x, int y, float zoom, float panTime)
    {
        TargetCellX = x;
        TargetCellY = y;
        Zoom = zoom;
        PanTime = panTime;
    }

    public int TargetCellX { get; private set; }

    public int TargetCellY { get; private set; }

    public float Zoom { get; private set; }

    public float PanTime { get; private set; }

    public override string ParametersString
    {
        get
        {
            // Floats are formatted with the current culture when concatenated, so 1.5 can appear
            // as "1,5" under a culture that uses a decimal comma.
            return "TargetCellX = " + TargetCellX + ", TargetCellY = " + TargetCellY + ", Zoom = " + Zoom + ", PanTime = " + PanTime;
        }
    }
}

/// <summary>
/// Holds only a zoom and a pan time and no cell. The constructor takes zoom first even though it
/// assigns PanTime first.
/// </summary>
public class PanCameraToNextObjective : TutorialCommand
{
    public PanCameraToNextObjective(float zoom, float panTime)
    {
        PanTime = panTime;
        Zoom = zoom;
    }

    public float PanTime { get; private set; }

    public float Zoom { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Zoom = " + Zoom + ", PanTime = " + PanTime;
        }
    }
}

/// <summary>
/// Create builds this for the ShowAdvisorStory type. Show, TextID and AdvisorMode come from data[0]
/// to data[2], with the mode as a boxed int. HideDismiss is true only when a fourth element is
/// present and true.
/// </summary>
public class ShowAdvisorStoryPanel : TutorialCommand
{
    public ShowAdvisorStoryPanel(bool show, string textID, AdvisorPanelMode nextMode, bool hideDismiss)
    {
        Show = show;
        TextID = textID;
        AdvisorMode = nextMode;
        HideDismiss = hideDismiss;
    }

    public bool Show { get; private set; }

    public string TextID { get; private set; }

    public AdvisorPanelMode AdvisorMode { get; private set; }

    public bool HideDismiss { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Show = " + Show + ", TextID = " + TextID + ", AdvisorMode = " + AdvisorMode + ", HideDismiss = " + HideDismiss;
        }

    }
}

/// <summary>
/// Create builds this for the ShowAdvisorInstruction type. When only the Show flag is supplied,
/// MessageID is the empty string rather than null.
/// </summary>
public class ShowAdvisor : TutorialCommand
{
    public ShowAdvisor(bool show, string messageID)
    {
        Show = show;
        MessageID = messageID;
    }

    public bool Show { get; private set; }

    public string MessageID { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Show = " + Show + ", MessageID = " + MessageID;
        }
    }
}

/// <summary>
/// Create expects the data in the order x, y, flag, while ParametersString lists the flag first,
/// for example "Highlight = True, X = 2, Y = 4".
/// </summary>
public class HighlightCell : TutorialCommand
{
    public HighlightCell(int x, int y, bool highlight)
        {
        X = x;
        Y = y;
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public int X { get; private set; }

    public int Y { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight + ", X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// The target is identified by the Name from data[0], with the on/off flag in data[1].
/// </summary>
public class HighlightButton : TutorialCommand
{
    public HighlightButton(string name, bool highlight)
        {
        Name = name;
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public string Name { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight + ", Name = " + Name;
        }
    }
}

/// <summary>
/// Carries a single flag taken from data[0] in Create. Its text is either "Highlight = True" or
/// "Highlight = False".
/// </summary>
public class HighlightQuestPanel : TutorialCommand
{
    public HighlightQuestPanel(bool highlight)
    {
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight;
        }
    }
}

/// <summary>
/// Same single-flag layout and text as HighlightQuestPanel, read from data[0].
/// </summary>
public class HighlightWorkerPanel : TutorialCommand
{
    public HighlightWorkerPanel(bool highlight)
        {
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight;
        }
    }
}

/// <summary>
/// Same single-flag layout as the other panel highlights, built from one boxed bool.
/// </summary>
public class HighlightAdvisorIcon : TutorialCommand
{
    public HighlightAdvisorIcon(bool highlight)
        {
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight;
        }
    }
}

/// <summary>
/// Same x, y, flag layout and text format as HighlightCell, built from data[0] to data[2].
/// </summary>
public class HighlightPickup : TutorialCommand
{
    public HighlightPickup(int x, int y, bool highlight)
        {
        X = x;
        Y = y;
        Highlight = highlight;
    }

    public bool Highlight { get; private set; }

    public int X { get; private set; }

    public int Y { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Highlight = " + Highlight + ", X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Stores only a cell, read by Create from two boxed ints. For the cell (7, 1) the text is "X = 7,
/// Y = 1".
/// </summary>
public class PrepBlacksmith : TutorialCommand
{
    public PrepBlacksmith(int x, int y)
    {
        X = x;
        Y = y;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Create builds this for the SetDigsiteLocation command type, whose name differs from the class
/// name. It holds one cell.
/// </summary>
public class DigsiteLocation : TutorialCommand
{
    public DigsiteLocation(int x, int y)
    {
        X = x;
        Y = y;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Create reads x, y and Count as boxed ints and Seconds as a boxed float from data[3]. The
/// arguments (4, 6, 2, 1.5f) print as "X = 4, Y = 6, Count = 2, Seconds = 1.5" under a culture
/// using a decimal point.
/// </summary>
public class DropWaterAfterSeconds : TutorialCommand
{
    public DropWaterAfterSeconds(int x, int y, int count, float seconds)
    {
        X = x;
        Y = y;
        Count = count;
        Seconds = seconds;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public int Count { get; private set; }

    public float Seconds { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "X = " + X + ", Y = " + Y + ", Count = " + Count + ", Seconds = " + Seconds;
        }
    }
}

/// <summary>
/// Holds one objective index and prints it as "ObjectiveIndex = n".
/// </summary>
public class ObjectiveComplete : TutorialCommand
{
    public ObjectiveComplete(int objectiveIndex)
    {
        ObjectiveIndex = objectiveIndex;
    }

    public int ObjectiveIndex { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "ObjectiveIndex = " + ObjectiveIndex;
        }
    }
}

/// <summary>
/// Carries no parameters. Create sets only its Type, and ParametersString stays the base empty
/// string.
/// </summary>
public class ShowAvatarPanel : TutorialCommand
{

}

/// <summary>
/// Carries no parameters, so its ParametersString is the base empty string.
/// </summary>
public class ShowMasterObjective : TutorialCommand
{

}

/// <summary>
/// Create builds this for the SetPlayerResource type. data[0] is a boxed int cast to ResourceType,
/// and data[1] is the amount.
/// </summary>
public class AddPlayerResource : TutorialCommand
{
    public AddPlayerResource(ResourceType resource, int amount)
        {
        // The this qualifier refers to the property, whose name is the same as its type
        // ResourceType.
        this.ResourceType = resource;
        Amount = amount;
    }

    public ResourceType ResourceType { get; private set; }
            
    public int Amount { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "ResourceType = " + this.ResourceType + ", Amount = " + Amount;
        }
    }
}

/// <summary>
/// Holds one cell, which Create reads from two boxed ints.
/// </summary>
public class SpawnBanditCamp : TutorialCommand
{
    public SpawnBanditCamp(int x, int y)
        {
        X = x;
        Y = y;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Create passes one boxed int as Level.
/// </summary>
public class AdvanceHonorLevel : TutorialCommand
{
    public AdvanceHonorLevel(int level)
        {
        Level = level;
    }

    public int Level { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Level = " + Level;
        }
    }
}

/// <summary>
/// Has no data. Its position in TutorialCommandSequence.Commands marks where a new section begins,
/// as SharedRealmTutorial.GetSectionsStarts shows.
/// </summary>
public class RestorePoint : TutorialCommand
{

}

/// <summary>
/// ParametersString reads ObjectivesSet.TitleLabel, so ObjectivesSet must not be null when that
/// text is requested, or a NullReferenceException follows.
/// </summary>
public class SetObjectives : TutorialCommand
{
    public SetObjectives(QuestObjectivesSet objectivesSet)
        
        {
        ObjectivesSet = objectivesSet;
    }

    public QuestObjectivesSet ObjectivesSet { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "ObjectivesSet = " + ObjectivesSet.TitleLabel;
        }
    }
}

/// <summary>
/// Seconds here is a whole int, unlike the float in WaitSpecifiedTime.
/// </summary>
public class AdvanceTime : TutorialCommand
{
    public AdvanceTime(int seconds)
    {
        Seconds = seconds;
    }

    public int Seconds { get; private set; }


    public override string ParametersString
    {
        get
        {
            return "Seconds = " + Seconds;
        }
    }
}

/// <summary>
/// Create reads one boxed bool for this. ShowLastCompletedObjectives and ShowHighlights below share
/// the same layout.
/// </summary>
public class ShowObjectives : TutorialCommand
{
    public ShowObjectives(bool show)
    {
        Show = show;
    }

    public bool Show { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Show = " + Show;
        }
    }
}

public class ShowLastCompletedObjectives : TutorialCommand
{
    public ShowLastCompletedObjectives(bool show)
    {
        Show = show;
    }

    public bool Show { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Show = " + Show;
        }
    }
}

public class ShowHighlights : TutorialCommand
{
    public ShowHighlights(bool show)
    {
        Show = show;
    }

    public bool Show { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Show = " + Show;
        }
    }
}

/// <summary>
/// Has two constructors, and Create picks one by the runtime type of data[0]. A bool sets
/// ForRegistration and leaves ProxyButtonName null. A string, or no data at all, sets
/// ProxyButtonName and leaves ForRegistration false.
/// </summary>
public class WaitAdvisorDismissed : TutorialCommand
{
    public WaitAdvisorDismissed(bool forRegistration)
    {
        ForRegistration = forRegistration;
    }

    public WaitAdvisorDismissed(string proxyButtonName)
    {
        ProxyButtonName = proxyButtonName;
    }

    public bool ForRegistration { get; private set; }

    public string ProxyButtonName { get; private set; }

    public override string ParametersString
    {
        get
        {
            // Only ProxyButtonName is shown. A null name concatenates as an empty string, giving
            // "ProxyButtonName = ".
            return "ProxyButtonName = " + ProxyButtonName;
        }
    }
}

/// <summary>
/// Holds only advisor text and names no cell of its own.
/// </summary>
public class WaitCurrentObjectiveCellSelected : TutorialCommand
{
    public WaitCurrentObjectiveCellSelected(string advisorText)
    {
        AdvisorText = advisorText;
    }

    public string AdvisorText { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "AdvisorText = " + AdvisorText;
        }
    }
}

/// <summary>
/// Create builds this for the WaitHighlightedSetupsPanelGroupTabSelected type. The tab arrives as a
/// boxed int cast to SetupsPanelGroupTabType, followed by the advisor text.
/// </summary>
public class WaitHighlightedArmyTabSelected : TutorialCommand
{
    public WaitHighlightedArmyTabSelected(SetupsPanelGroupTabType tabType, string advisorMessage)
    {
        TabType = tabType;
        AdvisorText = advisorMessage;
    }

    public SetupsPanelGroupTabType TabType { get; private set; }

    public string AdvisorText { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "TabType = " + TabType + " AdvisorText = " + AdvisorText;
        }
    }
}

/// <summary>
/// Create passes the button name in data[0] and the advisor text in data[1].
/// </summary>
public class WaitHighlightedButtonSelected : TutorialCommand
{
    public WaitHighlightedButtonSelected(string buttonName, string advisorText)
    {
        ButtonName = buttonName;
        AdvisorText = advisorText;
    }

    public string ButtonName { get; private set; }

    public string AdvisorText { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "ButtonName = " + ButtonName + ", AdvisorText = " + AdvisorText;
        }
    }
}

public class WaitHighlightedArmyPanelSwordsmenSelected : TutorialCommand
{
    public WaitHighlightedArmyPanelSwordsmenSelected(string advisorText)
    {
        AdvisorText = advisorText;
    }

    public string AdvisorText { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "AdvisorText = " + AdvisorText;
        }
    }
}

/// <summary>
/// Unlike X and Y, AdvisorText has a public setter, so code holding the command can replace the
/// text after construction.
/// </summary>
public class WaitCellSelected : TutorialCommand
{
    public WaitCellSelected(int x, int y, string advisorText)
    {
        X = x;
        Y = y;
        AdvisorText = advisorText;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public string AdvisorText { get; set; }

    public override string ParametersString
    {
        get
        {
            return "AdvisorText = " + AdvisorText + ", X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Same layout as WaitCellSelected, built from the x, y and text in data[0] to data[2].
/// </summary>
public class WaitCellHeld : TutorialCommand
{
    public WaitCellHeld(int x, int y, string advisorText)
    {
        X = x;
        Y = y;
        AdvisorText = advisorText;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public string AdvisorText { get; set; }

    public override string ParametersString
    {
        get
        {
            return "AdvisorText = " + AdvisorText + ", X = " + X + ", Y = " + Y;
        }
    }
}

/// <summary>
/// Create passes the cell type first, as a boxed int, then x and y. Only CellType appears in
/// ParametersString. SharedRealmTutorial.AllowTime is true while the last command it recorded has
/// this type.
/// </summary>
public class WaitConstructionOf : TutorialCommand
{
    public WaitConstructionOf(GridCellType cellType, int x, int y)
        {
        X = x;
        Y = y;
        CellType = cellType;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public GridCellType CellType { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "CellType = " + CellType;
        }
    }
}

/// <summary>
/// Mirrors WaitConstructionOf with a ResourceType in place of the cell type, and only the resource
/// is printed.
/// </summary>
public class WaitCollectionOf : TutorialCommand
{
    public WaitCollectionOf(ResourceType resourceType, int x, int y)
        
        {
        X = x;
        Y = y;
        this.ResourceType = resourceType;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public ResourceType ResourceType { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "ResourceType = " + this.ResourceType;
        }
    }
}

/// <summary>
/// The page arrives as a boxed int from data[0] and is cast to SetupsPanelGroupTabType.
/// </summary>
public class SetNextArmyPanelPage : TutorialCommand
{
    public SetNextArmyPanelPage(SetupsPanelGroupTabType page)
    {
        PageTab = page;
    }

    public SetupsPanelGroupTabType PageTab { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "PageTab = " + PageTab;
        }
    }
}

/// <summary>
/// Has no parameters. Create sets only its Type.
/// </summary>
public class WaitAvatarSetup : TutorialCommand
{

}

/// <summary>
/// Has no parameters, so it relies entirely on the base members.
/// </summary>
public class ForceCurrentObjectiveCellSelected : TutorialCommand
{

}

/// <summary>
/// The two constructors record in CellSpecified whether a cell was given. With the name-only form X
/// and Y stay 0, so readers must check CellSpecified before using them. Create picks the cell form
/// when data[1] is an int.
/// </summary>
public class WaitHighlightedIconSelected : TutorialCommand
{
    public WaitHighlightedIconSelected(string name, string advisorText)
        
    {
        CellSpecified = false;
        Name = name;
        AdvisorText = advisorText;
    }

    public WaitHighlightedIconSelected(string name, int x, int y, string advisorText)
        
        
    {
        CellSpecified = true;
        Name = name;
        X = x;
        Y = y;
        AdvisorText = advisorText;
    }

    public bool CellSpecified { get; private set; }

    public string Name { get; private set; }

    public int X { get; private set; }

    public int Y { get; private set; }

    public string AdvisorText { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "CellSpecified = " + CellSpecified + "Name = " + Name + ", X = " + X + ", Y = " + Y + ", AdvisorText = " + AdvisorText;
        }
    }
}

/// <summary>
/// The parameterless constructor serves Create's SpecialParameter path, which fills
/// SpecialParameter and AdvisorText through an object initializer and leaves X and Y at 0. The
/// other constructor takes an explicit cell.
/// </summary>
public class WaitHighlightedPickupTaken : TutorialCommand
{
    public WaitHighlightedPickupTaken()
    {

    }

    public WaitHighlightedPickupTaken(int x, int y, string advisorText)
    {
        X = x;
        Y = y;
        AdvisorText = advisorText;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    /// <summary>
    /// The public setter lets Create, which lives in TutorialCommand, assign the text in an object
    /// initializer after using the parameterless constructor.
    /// </summary>
    public string AdvisorText { get; set; }

    public override string ParametersString
    {
        get
        {
            return "X = " + X + ", Y = " + Y + ", AdvisorText = " + AdvisorText;
        }
    }
}

/// <summary>
/// Create reads Seconds as a boxed float, so an int or double in data[0] fails the cast.
/// </summary>
public class WaitSpecifiedTime : TutorialCommand
{
    public WaitSpecifiedTime(float time)
    {
        Seconds = time;
    }

    public float Seconds { get; private set; }

    public override string ParametersString
    {
        get
        {
            return "Seconds = " + Seconds;
        }
    }
}

/// <summary>
/// Create passes data[1] through ToString, so any non-null value becomes Value.
/// </summary>
public class SendMetrics : TutorialCommand
{
    public SendMetrics(string id, string val)
    {
        ID = id;
        Value = val;
    }

    public string ID { get; private set; }
    public string Value { get; private set; }

    public override string ParametersString
    {
        get
        {
            // Value is appended without a label, so ID "start" with value 3 gives "ID = start, 3".
            return "ID = " + ID + ", " + Value;
        }
    }
}
