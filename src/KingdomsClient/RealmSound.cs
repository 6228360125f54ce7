using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The realm's sound: the listener rides on the realm camera, the realm bank is loaded for
    /// as long as the realm runs, and the season's ambience plays, its mix following the camera
    /// zoom.
    /// </summary>
    public class RealmSound
    {
        const string RealmBank = "Realm.bnk";

        readonly GameObject m_gameObject;
        readonly ClientRealm m_realm;
        SeasonType m_season = SeasonType.None;

        public RealmSound(GameObject gameObject, ClientRealm realm)
        {
            m_gameObject = gameObject;
            m_realm = realm;
            SoundEngine.Initialise();
            SoundEngine.LoadGlobalBanks();
            AkBankManager.LoadBank(RealmBank);
            SoundEngine.SetListener(gameObject, SoundEngine.CameraType.Realm);
        }

        /// <summary>
        /// Switches the ambience when the season changes and passes the zoom (0 to 100) on.
        /// </summary>
        public void Update(float deltaRealtime)
        {
            SeasonType season = m_realm.ClientRealmState.Season;
            if (season != m_season)
            {
                StopAmbience();
                m_season = season;
                if (m_season != SeasonType.None)
                    AkSoundEngine.PostEvent(AmbienceEvent("start"), m_gameObject);
            }

            AkSoundEngine.SetRTPCValue("RE_camera_zoom", m_realm.ClientRealmState.CameraNormalisedZoom * 100f);
        }

        public void Release()
        {
            StopAmbience();
            AkBankManager.UnloadBank(RealmBank);
        }

        void StopAmbience()
        {
            if (m_season != SeasonType.None)
                AkSoundEngine.PostEvent(AmbienceEvent("stop"), m_gameObject);
        }

        /// <summary>
        /// For example "RE_ambience_winter_start".
        /// </summary>
        string AmbienceEvent(string action)
        {
            return "RE_ambience_" + m_season.ToString().ToLowerInvariant() + "_" + action;
        }
    }
}
