/*
 * Provides the base tutorial command and the factory that turns a command type plus a loosely
 * typed argument array into a concrete command object. Create switches on the type, unboxes each
 * array element to the type the constructor expects, and sets Type through an object initializer.
 * That initializer can reach the private setter because Create is a member of this class. Commands
 * that need no data are plain TutorialCommand instances whose ParametersString is empty. A command
 * type with no case throws ArgumentOutOfRangeException.
 */
using System;

public class TutorialCommand
{
    public TutorialCommand()
    {
    }

    /// <summary>
    /// Create sets this only on the WaitHighlightedPickupTaken path whose first argument is a
    /// SpecialParameter. Every other command keeps the default value.
    /// </summary>
    public SpecialParameter SpecialParameter { get; protected set; }

    /// <summary>
    /// Because the setter is private, only code inside this class (in practice Create) assigns
    /// Type, so commands built with new elsewhere keep the enum default.
    /// </summary>
    public TutorialCommandType Type { get; private set; }

    /// <summary>
    /// Subclasses override this to return "Name = value" text, and the base returns the empty
    /// string.
    /// </summary>
    public virtual string ParametersString
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Element types must match exactly: an int slot needs a boxed int, a float slot needs a boxed
    /// float, and enums are passed as boxed ints. A wrong type throws InvalidCastException, and a
    /// short array throws IndexOutOfRangeException. For example, (HighlightCell, 2, 4, true) builds
    /// HighlightCell(2, 4, true).
    /// </summary>
    public static TutorialCommand Create(TutorialCommandType commandType, params object[] data)
    {
        switch (commandType)
        {
            case TutorialCommandType.SendMetrics:
                // data[1] is turned into text with ToString, so the number 5 becomes "5", while
                // data[0] must already be a string.
                return new SendMetrics((string)data[0], data[1].ToString())
                {
                    Type = commandType
                };
            // These types carry no arguments, so a bare base command with only Type set stands for
            // each of them.
            case TutorialCommandType.ClearSelection:
            case TutorialCommandType.WaitBattleResults:
            case TutorialCommandType.ShowBattleResults:
            case TutorialCommandType.ShowRegistrationPanel:
            case TutorialCommandType.StartKingsPath:
            case TutorialCommandType.StartHonorLevelQuests:
            case TutorialCommandType.TutorialComplete:
                return new TutorialCommand
                {
                    Type = commandType
                };
            case TutorialCommandType.SetPlayerResource:
                // The SetPlayerResource type builds an AddPlayerResource. The resource arrives as
                // a boxed int and is cast to ResourceType.
                return new AddPlayerResource((ResourceType)((int)data[0]), (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.AdvanceHonorLevel:
                return new AdvanceHonorLevel((int)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.SetNextArmyPanelPage:
                return new SetNextArmyPanelPage((SetupsPanelGroupTabType)((int)data[0]))
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowAvatarPanel:
                return new ShowAvatarPanel
                {
                    Type = commandType
                };
            case TutorialCommandType.SpawnBanditCamp:
                return new SpawnBanditCamp((int)data[0], (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitAdvisorDismissed:
                // A bool argument selects the ForRegistration constructor. The data.Length test
                // keeps an empty array from throwing.
                if (data.Length > 0 && data[0] is bool)
                {
                    return new WaitAdvisorDismissed((bool)data[0])
                    {
                        Type = commandType
                    };
                }
                // Otherwise data[0] is taken as the proxy button name, or the empty string when no
                // arguments were given.
                return new WaitAdvisorDismissed((data.Length > 0) ? ((string)data[0]) : string.Empty)
                   {
                       Type = commandType
                   };
            case TutorialCommandType.ForceSelectCell:
                return new ForceSelectCell((int)data[0], (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitCellSelected:
                return new WaitCellSelected((int)data[0], (int)data[1], (string)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitCellHeld:
                return new WaitCellHeld((int)data[0], (int)data[1], (string)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitConstructionOf:
                // The argument order is cell type, x, y, matching the constructor.
                return new WaitConstructionOf((GridCellType)((int)data[0]), (int)data[1], (int)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitCollectionOf:
                return new WaitCollectionOf((ResourceType)((int)data[0]), (int)data[1], (int)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitAvatarSetup:
                return new WaitAvatarSetup
                {
                    Type = commandType
                };
            // RestorePoint entries mark section starts for SharedRealmTutorial.GetSectionsStarts.
            case TutorialCommandType.RestorePoint:
                return new RestorePoint
                {
                    Type = commandType
                };
            case TutorialCommandType.PrepBlacksmith:
                return new PrepBlacksmith((int)data[0], (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.DropWaterAfterSeconds:
                // Seconds in data[3] must be a boxed float, so a double literal such as 1.5
                // without the f suffix fails the cast.
                return new DropWaterAfterSeconds((int)data[0], (int)data[1], (int)data[2], (float)data[3])
                {
                    Type = commandType
                };
            case TutorialCommandType.SetDigsiteLocation:
                return new DigsiteLocation((int)data[0], (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowObjectives:
                return new ShowObjectives((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowLastCompletedObjectives:
                return new ShowLastCompletedObjectives((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowHighlights:
                return new ShowHighlights((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.LockCameraInput:
                return new LockCameraInput((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.MoveCameraToCell:
                return new MoveCameraToCell((int)data[0], (int)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.PanCameraToCell:
                return new PanCameraToCell((int)data[0], (int)data[1], (float)data[2], (float)data[3])
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowAdvisorStory:
                // HideDismiss is optional: the && short-circuit reads data[3] only when a fourth
                // element exists, and otherwise the value is false.
                return new ShowAdvisorStoryPanel((bool)data[0], (string)data[1], (AdvisorPanelMode)((int)data[2]), data.Length > 3 && (bool)data[3])
                {
                    Type = commandType
                };
            case TutorialCommandType.ShowAdvisorInstruction:
                // The message ID is optional and defaults to the empty string.
                return new ShowAdvisor((bool)data[0], (data.Length > 1) ? ((string)data[1]) : string.Empty)
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightCell:
                return new HighlightCell((int)data[0], (int)data[1], (bool)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightButton:
                return new HighlightButton((string)data[0], (bool)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightPickup:
                return new HighlightPickup((int)data[0], (int)data[1], (bool)data[2])
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightWorkerPanel:
                return new HighlightWorkerPanel((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightQuestPanel:
                return new HighlightQuestPanel((bool)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitSpecifiedTime:
                return new WaitSpecifiedTime((float)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected:
                // The type name and class name differ here: this command type yields a
                // WaitHighlightedArmyTabSelected.
                return new WaitHighlightedArmyTabSelected((SetupsPanelGroupTabType)((int)data[0]), (string)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitHighlightedButtonSelected:
                return new WaitHighlightedButtonSelected((string)data[0], (string)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected:
                return new WaitHighlightedArmyPanelSwordsmenSelected((string)data[0])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitHighlightedIconSelected:
                // A boxed int in data[1] selects the form with a cell, which reads name, x, y and
                // text. Otherwise data[1] is the advisor text.
                if (data[1] is int)
                {
                    return new WaitHighlightedIconSelected((string)data[0], (int)data[1], (int)data[2], (string)data[3])
                    {
                        Type = commandType
                    };
                }
                return new WaitHighlightedIconSelected((string)data[0], (string)data[1])
                {
                    Type = commandType
                };
            case TutorialCommandType.WaitHighlightedPickupTaken:
                // When data[0] is a SpecialParameter the command has no cell. The parameterless
                // constructor runs and the initializer sets SpecialParameter and AdvisorText,
                // leaving X and Y at 0.
                if (data[0] is SpecialParameter)
                {
                    return new WaitHighlightedPickupTaken
                    {
                        Type = commandType,
                        SpecialParameter = (SpecialParameter)((int)data[0]),
                        AdvisorText = (string)data[1]
                    };
                }
                return new WaitHighlightedPickupTaken((int)data[0], (int)data[1], (string)data[2])
                {
                    Type = commandType
                };
            // AwardAdvisor also needs no arguments and is built as a bare base command.
            case TutorialCommandType.AwardAdvisor:
                return new TutorialCommand
                {
                    Type = commandType
                };
            case TutorialCommandType.HighlightAdvisorIcon:
                return new HighlightAdvisorIcon((bool)data[0])
                {
                    Type = commandType
                };
        }
        // Reached for any command type without a case above, and the exception message is the
        // type's name.
        throw new ArgumentOutOfRangeException(commandType.ToString());
    }
}
