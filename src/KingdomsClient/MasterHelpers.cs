/*
 * Builds display text for masters by forming localization keys from the master type's enum name,
 * such as Masters_Priest_Title, and looking them up through LanguageManager. The title, name,
 * flavour, effect and demand texts each use their own key suffix. The effect and demand texts are
 * format strings filled with values from the master or objective details. GetImageSpriteName maps
 * master types straight to sprite names.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public static class MasterHelpers
    {
        public static string GetMasterTitleString(this MasterType masterType, LanguageManager languageManager)
        {
            // Concatenating an enum gives the member name, so renaming a MasterType member changes
            // the key that is looked up.
            string localizationString = "Masters_" + masterType + "_Title";
            return languageManager.GetLocalizedString(localizationString);
        }

        public static string GetMasterNameString(this MasterType masterType, LanguageManager languageManager)
        {
            string localizationString = "Masters_" + masterType + "_Name";
            return languageManager.GetLocalizedString(localizationString);
        }

        public static string GetApplicableBuildingsDescription(this BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager)
        {
            string buildingList = string.Empty;
            // Joins the localized building names with ", " between them; an empty LegalBuildings
            // gives an empty string.
            foreach(GridCellType type in masterDetails.LegalBuildings)
            {
                if(string.IsNullOrEmpty(buildingList) == false)
                {
                    buildingList += ", ";
                }
                buildingList += languageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(type, false));
            }

            return buildingList;
        }

        public static string GetEffectsDescription(this BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager) 
        {
            string localizationString = languageManager.GetLocalizedString("Masters_" + masterDetails.MasterType + "_Effect");
            // EffectValue is passed to the localized text as format argument {0}.
            return string.Format(localizationString, masterDetails.EffectValue);
        }

        public static string GetMasterFlavourText(this MasterType masterType, LanguageManager languageManager)
        {
            return languageManager.GetLocalizedString("Masters_" + masterType + "_Description");
        }

        public static string GetDemandsDescription(this BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager) 
        {
            string localizationString = languageManager.GetLocalizedString("Masters_" + masterDetails.MasterType + "_Demand");
            // The objective's target value fills format argument {0} of the localized demand text.
            return String.Format(localizationString, masterDetails.Objective.ObjectiveValue);
        }

        public static string GetDemandsDescription(MasterObjectiveDetails objectiveDetails, LanguageManager languageManager)
        {
            string localizationString = languageManager.GetLocalizedString("Masters_" + objectiveDetails.MasterType + "_Demand");
            localizationString = String.Format(localizationString, objectiveDetails.ObjectiveCount);
            // Appends progress against the target, clamped so it never shows more than the target.
            // With ObjectiveCount 5, ProgressCount1 7 and a secondary ProgressCount2 of 2, it adds
            // ": 5/5 & 2/5".
            localizationString += ": " + 
                Math.Min(objectiveDetails.ProgressCount1, objectiveDetails.ObjectiveCount) + 
                "/" + 
                objectiveDetails.ObjectiveCount + 
                (objectiveDetails.HasSecondaryObjective ? " & " + 
                                                          Math.Min(objectiveDetails.ProgressCount2, objectiveDetails.ObjectiveCount) + 
                                                          "/" + 
                                                          objectiveDetails.ObjectiveCount : String.Empty);


            return localizationString;
        }

        public static string GetImageSpriteName(this MasterType masterType) 
        {
            switch(masterType)
            {
                case MasterType.Overseer: return "RE_master_overseer";
    	        case MasterType.Priest: return "RE_master_priest";
    	        case MasterType.OldSeaCaptain: return "RE_master_old_sea_captain";
    	        case MasterType.RecruitingSergeant: return "RE_master_recruiting_sergent";
    	        case MasterType.Surveyor: return "RE_master_townplanner";
    	        case MasterType.FrenchCarpenter: return "RE_master_carpenter";
    	        case MasterType.Ferryman: return "RE_master_ferryman";
    	        case MasterType.MasterBrewer: return "RE_master_master_brewer";
    	        case MasterType.PictWarchief: return "RE_master_pict";
                case MasterType.Gambler: return "RE_master_gambler";
                case MasterType.KnightInstructor: return "RE_master_knight_instructor";
                case MasterType.IrrigationMaster: return "RE_master_irrigation";
                case MasterType.Bishop: return "RE_master_bishop";
                case MasterType.Hunter: return "RE_hunter";
                case MasterType.Shepherd: return "RE_shepherd";
            }
            // Master types without a case here fall out of the switch and get null.
            return null;
        }
    }
}
