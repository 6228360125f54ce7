namespace KingdomsClient
{
    /// <summary>
    /// The running client's settings: the session and the servers' addresses the login and realm
    /// servers hand out, the battle to load, the quality in use and the input thresholds.
    /// </summary>
    public class ClientSettings
    {
        public string SessionID;
        public string LoginBoxAddress;
        public string ServiceBoxAddress;
        public string RealmBoxAddress;
        public string BattleBoxAddress;
        /// <summary>
        /// Opaque to the client: handed from the realm server to the battle server unchanged.
        /// </summary>
        public string EncryptedRealmInfo;
        public BattlefieldType Battlefield;
        public QualityType Quality;
        /// <summary>
        /// Seconds the battle waits for its server to set the battle up.
        /// </summary>
        public float ServerConnectTimeout = 30f;
        /// <summary>
        /// How far a finger or mouse moves before a press becomes a drag, as a fraction of the
        /// screen height.
        /// </summary>
        public float MinMoveToDragRealm = 0.02f;
        public float MinMoveToDragBattle = 0.02f;
    }
}
