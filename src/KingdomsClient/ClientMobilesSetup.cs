/*
 * Reads grazer collection rules for each mobile type from a whitespace-separated text stream and
 * serves them by action type and tier. DeserializeMobileSetups reads a mobile count, and for each
 * mobile a type name followed by one ClientMobileSetup block. Every block reads its own tokens
 * from the same reader, so the sections must follow one another in order. The resulting setups are
 * kept in a static map that GetMobileSetup looks up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientMobileSetup : MobileSetup
    {
        private readonly GrazerActionsDetails m_actionsDetails;

        public ClientMobileSetup(TextReader reader)
        {
            m_actionsDetails = new GrazerActionsDetails(reader);
        }

        /// <summary>
        /// Reads tier 0 of the action.
        /// </summary>
        public override int GrazerCollectionSeconds(GrazerActionType actionType)
        {
            return m_actionsDetails.GetActionDetails(actionType).ActionSeconds;
        }

        public override int TierCollectionValue(GrazerActionType actionType, int tier)
        {
            return m_actionsDetails.GetActionDetails(actionType, tier).ResourceValue;
        }


        #region Grazer action details

        class GrazerActionsDetails
        {
            private readonly Dictionary<GrazerActionType, GrazerActionDetails[]> m_actionsDetails = new Dictionary<GrazerActionType, GrazerActionDetails[]>();

            /// <summary>
            /// The token layout is: action count, then for each action its type name, a tier count,
            /// and a resource value and seconds for each tier. For example, a type name followed by
            /// "2 10 30 15 60" gives tier 0 a value of 10 and 30 seconds, and tier 1 a value of 15
            /// and 60 seconds. A duplicate action type makes Add throw, and a name that is not in
            /// the enum makes Enum.Parse throw.
            /// </summary>
            public GrazerActionsDetails(TextReader reader)
            {
                int actionsCount = int.Parse(ParsingHelpers.ReadWord(reader));
                for (int i = 0; i < actionsCount; i++)
                {
                    var actionType = (GrazerActionType)Enum.Parse(typeof(GrazerActionType), ParsingHelpers.ReadWord(reader));

                    int tiers = int.Parse(ParsingHelpers.ReadWord(reader));

                    var grazerActionDetails = new GrazerActionDetails[tiers];

                    m_actionsDetails.Add(actionType, grazerActionDetails);

                    for (int j = 0; j < tiers; j++)
                    {
                        int resourceValue = int.Parse(ParsingHelpers.ReadWord(reader));
                        int actionSeconds = int.Parse(ParsingHelpers.ReadWord(reader));

                        grazerActionDetails[j] = new GrazerActionDetails(resourceValue, actionSeconds);
                    }
                }
            }

            /// <summary>
            /// Returns null for an action type that was never read. A tier outside the stored range
            /// throws an IndexOutOfRangeException.
            /// </summary>
            public GrazerActionDetails GetActionDetails(GrazerActionType actionType, int tier = 0)
            {
                if (m_actionsDetails.ContainsKey(actionType))
                    return m_actionsDetails[actionType][tier];
                return null;
            }
        }

        class GrazerActionDetails
        {
            public GrazerActionDetails(int resourceValue, int actionSeconds)
            {
                ResourceValue = resourceValue;
                ActionSeconds = actionSeconds;
            }

            public int ResourceValue { get; private set; }

            public int ActionSeconds { get; private set; }
        }

        #endregion
    }

    public class ClientMobilesSetup : MonoBehaviour
    {
        public GameObject[] SheepModels;

        public GameObject[] ShearedSheepModels;

        public GameObject[] CattleModels;

        /// <summary>
        /// Shared by all instances. Filled only by DeserializeMobileSetups.
        /// </summary>
        private static readonly Dictionary<MobileType, ClientMobileSetup> Setups = new Dictionary<MobileType, ClientMobileSetup>();

        /// <summary>
        /// Returns null for a mobile type that has no setup.
        /// </summary>
        public static ClientMobileSetup GetMobileSetup(MobileType mobileType)
        {
            if (Setups != null && Setups.ContainsKey(mobileType))
                return Setups[mobileType];
            return null;
        }

        /// <summary>
        /// Clearing the map first means each call replaces all earlier setups. A mobile type listed
        /// twice makes Add throw.
        /// </summary>
        public static void DeserializeMobileSetups(StringReader reader)
        {
            Setups.Clear();

            int setupsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < setupsCount; i++)
            {
                var mobileType = (MobileType)Enum.Parse(typeof(MobileType), ParsingHelpers.ReadWord(reader));

                Setups.Add(mobileType, new ClientMobileSetup(reader));
            }
        }
    }
}
