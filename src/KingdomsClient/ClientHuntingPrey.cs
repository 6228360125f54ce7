/*
 * Client side of a hunt. It parses prey settings from the server stream after the shared base has
 * read its part, exposes the hunt value range and duration for the current prey type, and shows a
 * tracking icon on each tried cell while the prey is still undiscovered. Destroy removes those
 * icons again by cell and ID.
 */
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHuntingPrey : SharedHuntingPrey
    {
        private readonly int m_huntingSeconds;
        private readonly PreyDetails m_bearPreyDetails;
        private readonly PreyDetails m_boarPreyDetails;
        private readonly PreyDetails m_wolfPreyDetails;
        private readonly List<GridCellIcon> m_trackIcons = new List<GridCellIcon>();

        public ClientHuntingPrey(ClientRealmState realmState)
            : base(realmState)
        {
        }

        public ClientHuntingPrey(TextReader reader, ClientRealmState realmState)
            : base(reader, realmState)
        {
            // The stream order is fixed: three ignored words, the hunting seconds, one ignored
            // word, prey details for bears, boars and wolves in that order, then a count followed
            // by that many search distances.
            ParsingHelpers.ReadWord(reader);
            ParsingHelpers.ReadWord(reader);
            ParsingHelpers.ReadWord(reader);
            m_huntingSeconds = int.Parse(ParsingHelpers.ReadWord(reader));

            ParsingHelpers.ReadWord(reader);
            m_bearPreyDetails = new PreyDetails(reader);
            m_boarPreyDetails = new PreyDetails(reader);
            m_wolfPreyDetails = new PreyDetails(reader);

            // A count of zero leaves an empty distance array.
            int numBuildingSearchTiers = int.Parse(ParsingHelpers.ReadWord(reader));
            m_buildingTierSearchDistances = new int[numBuildingSearchTiers];
            for (int i = 0; i < numBuildingSearchTiers; i++)
            {
                m_buildingTierSearchDistances[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            if (!IsDiscovered)
                CreateIcons();
        }

        public override int MinHuntingValue
        {
            get { return PreyDetails.MinHuntValue; }
        }

        public override int MaxHuntingValue
        {
            get { return PreyDetails.MaxHuntValue; }
        }

        public override int HuntingSeconds
        {
            get { return m_huntingSeconds; }
        }

        public void Destroy()
        {
            foreach (var icon in m_trackIcons)
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon(icon.Cell, icon.ID);
            }

            m_trackIcons.Clear();
        }

        private PreyDetails PreyDetails
        {
            // Bears and boars pick their own details; every other prey type uses the wolf details.
            get { return PreyType == HuntingPreyType.Bears ? m_bearPreyDetails : PreyType == HuntingPreyType.Boars ? m_boarPreyDetails : m_wolfPreyDetails; }
        }

        private ClientRealmState ClientRealmState
        {
            get { return (ClientRealmState)RealmState; }
        }

        private void CreateIcons()
        {
            int i = 0;

            foreach (var pair in m_trackingAttempts)
            {
                var cell = pair.Key;
                var tierCount = pair.Value;

                // A non-negative tier count is an offset from Tracking0, so 2 gives Tracking0 + 2;
                // negative counts show the out-of-range icon. IDs run TrackFail0, TrackFail1 and
                // so on in iteration order, and Destroy removes icons by these same cell and ID
                // pairs.
                var iconType = tierCount >= 0 ? IconType.Tracking0 + tierCount : IconType.TrackingOutOfRange;
                var icon = ClientRealmState.UIManager.ShowGridCellIcon((ClientGridCell)cell, Vector3.zero, "TrackFail" + i++, iconType, Color.white, Vector3.one, false, 0, false, true);
                m_trackIcons.Add(icon);
            }
        }
    }
}
