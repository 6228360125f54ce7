/*
 * Looks up mission setups in the client realm's battle system settings, either by difficulty
 * through an index from the base class or by name.
 */
using KingdomsRealm;

namespace KingdomsClient {
    public class ClientRealmMissions : SharedRealmMissions
    {
        readonly ClientRealm m_clientRealm;
        public ClientRealmMissions(ClientRealm clientRealm) {
            m_clientRealm = clientRealm;
        }

        public BattleSystemSetup.MissionSetup GetMission(MissionType difficulty)
        {
            var missionIndex = GetMissionIndex(difficulty);
            // A negative index returns null instead of indexing into Missions.
            return missionIndex < 0 ? null : m_clientRealm.BattleSystemSettings.Missions[missionIndex];
        }

        public BattleSystemSetup.MissionSetup GetMission(string missionName)
        {
            return m_clientRealm.BattleSystemSettings.GetMission(missionName);
        }
    }
}
