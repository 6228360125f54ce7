/// <summary>
/// Object used for configuring the commands that a tutorial when ran.
/// </summary>
public static class TutorialCommandSequence
{
    /// <summary>
    /// Holds the whole tutorial script as one ordered array, from PrepBlacksmith at the start to
    /// TutorialComplete as the last entry. readonly only fixes the array reference, so its elements
    /// can still be replaced at runtime. RestorePoint entries split the script into segments. Most
    /// steps end with a SendMetrics entry whose name suffix rises by one in array order, from
    /// TutB_TutorialStep_0 to TutB_TutorialStep_120. Cell coordinates are repeated between related
    /// entries: for example, the WaitCellSelected at 3, 9 and the WaitConstructionOf Dam at 3, 9
    /// name the same cell. Changing a location therefore means changing every entry that uses it.
    /// </summary>
    public static readonly TutorialCommand[] Commands = new TutorialCommand[]
    {
        TutorialCommand.Create(TutorialCommandType.PrepBlacksmith, 3, 6),

        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_0", 0),

        TutorialCommand.Create(TutorialCommandType.MoveCameraToCell, 5, 1),
        TutorialCommand.Create(TutorialCommandType.PanCameraToCell , 5, 7, 1f, 5f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor1", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_1", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAvatarPanel),
        TutorialCommand.Create(TutorialCommandType.WaitAvatarSetup),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_2", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor2", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_3", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor3", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_4", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor4", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_5", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 3, 9, "Advisor_Action_River"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_6", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "3ConstructionTab", "Advisor_Action_Landscape"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_7", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Dam", "Advisor_Action_Dam"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_8", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Build"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_9", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Dam, 3, 9),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor5", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_10", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 2, 8, "Advisor_Action_Terrain"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_11", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Raising", "Advisor_Action_Raise"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_12", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Confirm"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_13", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Raising, 2, 8),

        TutorialCommand.Create(TutorialCommandType.ClearSelection),
        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor6", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_14", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 4, 5, "Advisor_Action_Terrain"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_15", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "0CityTab", "Advisor_Action_Town"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_16", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Houses", "Advisor_Action_Houses"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_17", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Build"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_18", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Houses, 4, 5),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor7", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_19", 0),


        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor8", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_20", 0),

        TutorialCommand.Create(TutorialCommandType.ForceSelectCell, 4, 5),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Complete", "Advisor_Action_Complete"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_21", 0),

        TutorialCommand.Create(TutorialCommandType.ClearSelection),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedPickupTaken, 4, 5, "Advisor_Action_Worker"),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),

        TutorialCommand.Create(TutorialCommandType.WaitSpecifiedTime, 1f),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_22", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor9", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_23", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 4, 7, "Advisor_Action_Castle"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_24", 0),

        TutorialCommand.Create(TutorialCommandType.HighlightWorkerPanel, true),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor10", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_25", 0),

        TutorialCommand.Create(TutorialCommandType.HighlightWorkerPanel, false),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor11", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_26", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "MinimizedTab", "Advisor_Action_Maximise"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_27", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor12", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_28", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "MaximizedTab", "Advisor_Action_Minimise"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_29", 0),

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor13", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_30", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 3, 6, "Advisor_Action_SelectBlacksmith"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_31", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/AssignSkilledWorker", "Advisor_Action_AddSkilledWorker"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_32", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor14", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_33", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor15", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_34", 0),

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 6, 10, 0f, 3f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor16", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_35", 0),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 6, 10, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor17", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_36", 0),


        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 6, 8, "Advisor_Action_SelectWoodCutter"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_37", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Fell", "Advisor_Action_ChopDown"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_38", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedIconSelected, "Felling", 5, 9, "Advisor_Action_Axe"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_39", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 5, 9, "Advisor_Action_OakTrees"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_40", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Complete", "Advisor_Action_Complete"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_41", 0),

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor18", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_42", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 6, 8, "Advisor_Action_SelectWoodCutter"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_43", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Fell", "Advisor_Action_ChopDown"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_44", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedIconSelected, "Felling", 5, 8, "Advisor_Action_Axe"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_45", 0),

        //Selcting the second cell might fail if the player gets the first one wrong. 
        //therefor this doesn't prompt a restore the second command is only executed after the first one is already confirmed as complete
        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 5, 8, "Advisor_Action_PineTrees"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_46", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Complete", "Advisor_Action_Complete"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_47", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor19", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_48", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellHeld, 6, 8, "Advisor_Action_HoldWoodCutter"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_49", 0),
        
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitSpecifiedTime, 1f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor20", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_50", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 11, 13, 1f, 3f),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor21", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_51", 0),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 5, 10, 1f, 3f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor22", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_52", 0),


        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 5, 10, "Advisor_Action_Terrain"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_53", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "3ConstructionTab", "Advisor_Action_Landscape"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_54", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Lowering", "Advisor_Action_Lower"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_55", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Confirm"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_56", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Lowering, 5, 10),
        TutorialCommand.Create(TutorialCommandType.DropWaterAfterSeconds, 5, 10, 10, 0f), //-----------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 11, 13, 1f, 3f),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor23", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_57", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 12, 7, 0f, 3f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor24", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_58", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 12, 5, "Advisor_Action_SelectQuarry"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_59", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Prospect", "Advisor_Action_Prospect"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_60", 0),

        TutorialCommand.Create(TutorialCommandType.SetDigsiteLocation, 12, 7),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Complete", "Advisor_Action_Complete"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_61", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 12, 9, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor25", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_62", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor26", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_63", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 12, 7, "Advisor_Action_Digsite"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_64", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Dig", "Advisor_Action_Dig"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_65", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),

        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.StoneDeposit, 12, 7),
        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor27", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_66", 0),

        

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.SpawnBanditCamp, 12, 9),
        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 12, 11, 0f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor28", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_67", 0),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 3, 9, 1f, 3f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor30", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_68", 0),


        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 3, 7, "Advisor_Action_Terrain"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_69", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "2MilitaryTab", "Advisor_Action_MilitaryTab"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_70", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Barracks", "Advisor_Action_Barracks"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_71", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Build"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_72", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Barracks, 3, 7),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedPickupTaken, 3, 7, "Advisor_Action_Soldier"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_73", 0),
        
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "UnitSelectionPanel/Unit0", "Advisor_Action_Recruit"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_74", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "UnitSelectionPanel/Confirm", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_75", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor31", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_76", 0),
        
        TutorialCommand.Create(TutorialCommandType.SetNextArmyPanelPage, SetupsPanelGroupTabType.Army),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "RealmMenuPanel/SetupsButton", "Advisor_Action_Setup"),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected, 0, string.Empty),

        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_77", 0),

        //point at 0th card as swordsmen.
        //perform nothing in the advice panel until the skip button is pressed
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected, "Advisor_Action_Swordsmen"),

        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_78", 0),

        //click position tab
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ArmySetupPanel/RightGrid/card7", "Advisor_Action_Position"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_79", 0),

        //click the accept button
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ArmySetupPanel/Exit", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_80", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),
        
        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 3, 6, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor32", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_81", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 3, 4, "Advisor_Action_Terrain"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_82", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "2MilitaryTab", "Advisor_Action_MilitaryTab"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_83", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Church", "Advisor_Action_Church"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_84", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Build"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_85", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Church, 3, 4),
        TutorialCommand.Create(TutorialCommandType.RestorePoint),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedPickupTaken, 3, 4, "Advisor_Action_Artefact"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_86", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ChurchPanel/Option3","Advisor_Action_LanceOfLonginus"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_87", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected,"ChurchPanel/Confirm", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_88", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor33", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_89", 0),

        TutorialCommand.Create(TutorialCommandType.ClearSelection),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "RealmMenuPanel/SetupsButton", "Advisor_Action_Setup"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_90", 0),
        
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected, 3, "Advisor_Action_OrderSetup"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_91", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "PowerSetupPanel/1LeftPanel/Item8", "Advisor_Action_TakeAim"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_92", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "PowerSetupPanel/2RightPanel/Item0", "Advisor_Action_OrderSlot"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_93", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "PowerSetupPanel/Exit", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_94", 0),


        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 7, 10, 0f, 3f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor34", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_95", 0),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 7, 10, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 7, 8, "Advisor_Action_Ruins"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_96", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Clear", "Advisor_Action_Clear"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_97", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Clearing, 7, 8),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "3ConstructionTab", "Advisor_Action_Landscape"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_98", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Path", "Advisor_Action_Road"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_99", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Confirm"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_100", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Path, 7, 8),

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 8, 10, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor35", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_101", 0),
        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 8, 8, "Advisor_Action_River"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_102", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "Bridge", "Advisor_Action_Bridge"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_103", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedIconSelected, "Arrow", "Advisor_Action_EitherDirection"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_104", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ActionConfirm", "Advisor_Action_Build"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_105", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitConstructionOf, GridCellType.Bridge, 8, 8),

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 12, 11, 0f, 2f),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor36", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_106", 0),

        TutorialCommand.Create(TutorialCommandType.WaitCellSelected, 12, 9, "Advisor_Action_BanditCamp"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_107", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "StructureOptionsPanel/Battle", "Advisor_Action_BanditBattle"),
        TutorialCommand.Create(TutorialCommandType.WaitBattleResults),

        TutorialCommand.Create(TutorialCommandType.RestorePoint), //------------------------------------

        TutorialCommand.Create(TutorialCommandType.ClearSelection),

        TutorialCommand.Create(TutorialCommandType.PanCameraToCell, 12, 11, 1f, 2f),

        TutorialCommand.Create(TutorialCommandType.SetPlayerResource, ResourceType.Gold, 0),   //This is to make sure we dont have enough to build the workshop
        TutorialCommand.Create(TutorialCommandType.SetPlayerResource, ResourceType.Silver, 750),
        TutorialCommand.Create(TutorialCommandType.SetPlayerResource, ResourceType.Stone, 750),
        TutorialCommand.Create(TutorialCommandType.SetPlayerResource, ResourceType.Wood, 750),
        TutorialCommand.Create(TutorialCommandType.SetPlayerResource, ResourceType.Food, 750),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor37", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_108", 0),

        TutorialCommand.Create(TutorialCommandType.AdvanceHonorLevel, 2),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "CelebrationPanel/Base/Confirm", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_109", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor38", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_110", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor39", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_111", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "RealmMenuPanel/SetupsButton", "Advisor_Action_Setup"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_112", 0),

        //point at 0th card as swordsmen.
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected, "Advisor_Action_Swordsmen"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_113", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ArmySetupPanel/0Details", "Advisor_Action_Upgrade"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_114", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "UnitCustomizationPanel/0StatButton", "Advisor_Action_Attack"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_115", 0),
        
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "UnitCustomizationPanel/2UpgradeButton", "Advisor_Action_Upgrade"),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_116", 0),

        TutorialCommand.Create(TutorialCommandType.ShowAdvisorInstruction, false),
        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "UnitCustomizationPanel/BackOrExit", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_117", 0),

        TutorialCommand.Create(TutorialCommandType.WaitHighlightedButtonSelected, "ArmySetupPanel/Exit", string.Empty),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_118", 0),


        TutorialCommand.Create(TutorialCommandType.AwardAdvisor),

        TutorialCommand.Create(TutorialCommandType.HighlightAdvisorIcon, true),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor40", AdvisorPanelMode.Instruction),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_119", 0),

        TutorialCommand.Create(TutorialCommandType.HighlightAdvisorIcon, false),
        TutorialCommand.Create(TutorialCommandType.ShowAdvisorStory, true, "Realm_Advisor41", AdvisorPanelMode.Story),
        TutorialCommand.Create(TutorialCommandType.HighlightQuestPanel, true),
        TutorialCommand.Create(TutorialCommandType.WaitAdvisorDismissed),
        TutorialCommand.Create(TutorialCommandType.HighlightQuestPanel, false),
        TutorialCommand.Create(TutorialCommandType.SendMetrics, "TutB_TutorialStep_120", 0),

        TutorialCommand.Create(TutorialCommandType.TutorialComplete)
    };
}
