/*
 * Swaps a localized string ID for a variant that fits the current state. SeasonalTranslation picks
 * ice messages in winter for cells not connected to the sea. GenderTranslation picks a
 * _Female-suffixed ID when the avatar is female and the ID is in a fixed set.
 */
using System.Collections.Generic;

namespace KingdomsClient
{
    public static class LocalizationHelpers
    {
        /// <summary>
        /// IDs that GenderTranslation replaces with a _Female variant; it returns every other ID
        /// unchanged.
        /// </summary>
        private static readonly HashSet<LocalizedStringID> GenderTranslations = new HashSet<LocalizedStringID>
        {
            LocalizedStringID.Gold_Message_HowToAcquire, 
            LocalizedStringID.Kings_Path_Title, 
            LocalizedStringID.Kings_Path_Advisor1,
            LocalizedStringID.Kings_Path_Advisor2,
            LocalizedStringID.Kings_Path_Advisor4,
            LocalizedStringID.Kings_Path_Advisor5
        };

        public static LocalizedStringID SeasonalTranslation(LocalizedStringID normalVersion, KingdomsRealm.GridCell cell)
        {
            // When the active component isn't a ClientRealm, the as cast gives null and the ID is
            // returned unchanged.
            ClientRealm realm = Client.Instance.ActiveComponent as ClientRealm;
            
            if (realm != null && realm.ClientRealmState.Season == SeasonType.Winter && !cell.IsConnectedToSea)
            {
                switch(normalVersion)
                {
                    // Only these three IDs have winter variants; any other ID falls through the
                    // switch to the unchanged return.
                    case LocalizedStringID.Structure_Condition_ClearHex: return LocalizedStringID.Building_Message_ThickIce;
                    case LocalizedStringID.LowerTerrain_Message_CantLowerWater: return LocalizedStringID.Lower_Message_Ice;
                    case LocalizedStringID.Raise_Message_FloodedTerrain: return LocalizedStringID.Raise_Message_Ice;
                }
            }

            return normalVersion;
        }

        public static LocalizedStringID GenderTranslation(LocalizedStringID maleVersion)
        {
            // Builds the female variant's name from the enum member name plus _Female and parses
            // it. Enum.Parse throws if a listed ID has no matching member.
            return ClientRealm.AvatarPortraitConfig != null &&
                   ClientRealm.AvatarPortraitConfig.Gender == GenderType.Female &&
                GenderTranslations.Contains(maleVersion) ?
                (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), maleVersion + "_Female") :
                maleVersion;
        }
    }
}
