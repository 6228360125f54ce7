/*
 * Runs the client side of the realm scene: it loads configuration prefabs into static settings,
 * connects to the realm server, and turns each server reply into realm state, lookup tables and
 * scene changes. Server text arrives through ProcessServerMessage, either from the base message
 * loop or from login-client results, and is parsed one line at a time. A header line names a
 * message, and that message's handler reads its payload from the same reader. The ClientRealm
 * message builds the region grid, hex grid, ClientRealmState and sound. The first SetSeason call
 * then builds RealmWorldRendering, and only after that does FrameStepUpdate drive the realm each
 * frame. FrameStepUpdate also runs the screenshot cross-dissolve, deferred season changes,
 * keepalives, connection checks and the loading-panel transitions to battle, reload or login.
 */
using KingdomsRealm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
    /// <summary>
    /// Realm-scene client component. Most settings are static, so they are shared by the whole
    /// process until Destroy clears them and CreateSetup builds them again.
    /// </summary>
    public class ClientRealm : ClientComponent
    {
        public const int CloudsRenderQueue = 9000;
        /// <summary>
        /// SendKeepalive compares this against the time of the last order sent. For example, if the
        /// last order went out at unix time 1000, a button click causes a ping only from time 1301
        /// on.
        /// </summary>
        private const int PingInterval = 300; // intervalo te tiempo en segundos para mandar ping al server
        /// <summary>
        /// OnApplicationFocus sets a deadline this many seconds ahead. A server error reported
        /// before that deadline triggers a connection check instead of a return to login.
        /// </summary>
        private const int IgnoreServerConnectionErrorTimeout = 2; //cantidad de segundos para el server termine de resolver sus asuntos, para ganar tiempo

        /// <summary>
        /// Filled by CreateSetup from ParticleSettings and keyed by effect name, so a later entry
        /// with a repeated name replaces the earlier one. Destroy clears it and sets it to null.
        /// </summary>
        public static Dictionary<string, ParticleEffectInfo> ParticleEffectsInfo;

        private bool m_unlockContent;
        /// <summary>
        /// None means no battle transition is pending. LoadBattleLevel sets it, and FrameStepUpdate
        /// then shows the loading panel and switches to the battle scene once the panel is fully
        /// visible.
        /// </summary>
        private BattlefieldType m_battlefieldToLoad = BattlefieldType.None;
        /// <summary>
        /// Replaced as a whole by each Constructables tuning section and queried by
        /// IsConstructable.
        /// </summary>
        private readonly List<GridCellType> m_constructables = new List<GridCellType>();
        /// <summary>
        /// Kept in the order the server sends them. GetGeneralSpeedCost scans them as if Seconds
        /// rises with the index.
        /// </summary>
        private SpeedupCostPair[] m_speedupCosts;
        private SpeedupCostPair[] m_healingSpeedupCosts;
        /// <summary>
        /// Handle from DynamicTextureManager for the crest flag. It is set when the realm is
        /// deserialized and released in Destroy.
        /// </summary>
        private DynamicTexture m_flagRenderTexture;
        private Transform m_mobilesGroupNode;
        private Transform m_effectsGroupNode;
        /// <summary>
        /// Two costs per cell type, one for each upgrade tier, indexed directly by GetUpgradeCost.
        /// </summary>
        private readonly Dictionary<GridCellType, ConstructionCost[]> m_upgradeCosts = new Dictionary<GridCellType, ConstructionCost[]>();
        private readonly Dictionary<GridCellType, ConstructionCost> m_constructionCosts = new Dictionary<GridCellType, ConstructionCost>();
        /// <summary>
        /// Each array is [tier, season], 3 by 4, and is filled tier by tier from twelve numbers in
        /// the ConstructionTimes section.
        /// </summary>
        private readonly Dictionary<GridCellType, int[,]> m_constructionTimes = new Dictionary<GridCellType, int[,]>();
        private readonly Dictionary<MobileType, ConstructionCost> m_mobileCosts = new Dictionary<MobileType, ConstructionCost>();
        /// <summary>
        /// Three values per producer type, indexed by the extractor tier from 0 to 2.
        /// </summary>
        private readonly Dictionary<GridCellType, int[]> m_producersExtractableTierValues = new Dictionary<GridCellType, int[]>();
        private readonly Dictionary<GridCellType, int[]> m_producersCollectableTierValues = new Dictionary<GridCellType, int[]>();
        /// <summary>
        /// Per mobile producer and per grazer action, three values indexed by the collector tier.
        /// </summary>
        private readonly Dictionary<MobileType, Dictionary<GrazerActionType, int[]>> m_mobileProducersCollectableTierValues = new Dictionary<MobileType, Dictionary<GrazerActionType, int[]>>();
        /// <summary>
        /// Built when the ClientRealm message arrives. While it is null, CrossDissolve keeps the
        /// reconnect screenshot fully opaque.
        /// </summary>
        private ClientRegionGrid m_regionGrid;
        private float m_demolishNormalTimeFactor;
        private float m_demolishRuinedTimeFactor;
        /// <summary>
        /// Set when a PvE battle asks the login service for a battle server. A BATTLE_BOX line is
        /// acted on only while this is true.
        /// </summary>
        private bool m_requestingBattleServerAddress;
        /// <summary>
        /// Once set after a failed message, the base frame update and further server-message
        /// processing stop, and control has already been sent back to login.
        /// </summary>
        private bool m_serverMessageError;
        private bool m_battleIsPVP;
        /// <summary>
        /// One-shot request, raised by focus regain or by an error inside the grace window. It is
        /// consumed on the next FrameStepUpdate.
        /// </summary>
        private bool m_checkConnectionStatus;
        /// <summary>
        /// Tells PostRealmDeserialization that this is the first processed batch. It is cleared
        /// after the first call.
        /// </summary>
        private bool m_firstPanelSetup = true;
        /// <summary>
        /// Unix time in seconds. While the current time is below it, server errors are treated as
        /// possibly transient.
        /// </summary>
        private int m_ignoreServerConnectionErrorTimestamp;
        /// <summary>
        /// Time.time at the last finger-down. FingerHeldCell subtracts it to get the hold duration.
        /// </summary>
        private float m_fingerHeldTime;
        private ClientGridCell m_fingerHeldCell;
        private bool m_blockDrag;
        private LoginClient m_loginClient;
        /// <summary>
        /// Raised when a deferred season change has been applied. ChangeSeason shows the
        /// season-change panel only after the screenshot fade has finished.
        /// </summary>
        private bool m_pendientShowSeasonPanel;
        /// <summary>
        /// Season waiting to be applied by ChangeSeason on the next frame. While it is not None,
        /// DeserializeClientRealmState skips the rendering refresh, because ChangeSeason does that
        /// refresh itself.
        /// </summary>
        private SeasonType m_pendientChangeSeason = SeasonType.None;
        /// <summary>
        /// Countdown in real seconds. It starts at zero, so the first frame unloads unused assets,
        /// and after that every 900 seconds.
        /// </summary>
        private float m_time2UnloadUnusedAssets;
        /// <summary>
        /// Shared across scene loads because its GameObject is kept with DontDestroyOnLoad in
        /// CreateUnityMessageListener.
        /// </summary>
        private static UnityMessageInterface ms_unityMessageInterface;

        /// <summary>
        /// UI texture that shows the captured screen during a cross-dissolve, found under the UI
        /// root in InitialiseUI.
        /// </summary>
        private UITexture m_UITextureScreenBlend;
        /// <summary>
        /// Dissolve clock. Values of 1 or more keep the screenshot fully opaque, values between 0
        /// and 1 become its alpha, and dropping below 0 ends the dissolve.
        /// </summary>
        private float m_screenTextureBlend;
        /// <summary>
        /// One directional light per season, stored in the order of SeasonTypeInfo.SeasonNames and
        /// later indexed by the season value.
        /// </summary>
        private readonly GameObject[] m_seasonLights = new GameObject[4];

        #region Properties

        /// <summary>
        /// Taken from the first word of the ClientRealm message.
        /// </summary>
        public bool UnlockContent {
            get { return m_unlockContent; }
        }

        /// <summary>
        /// When set, FrameStepUpdate fades in the loading banner, clears the stored session and
        /// returns to login.
        /// </summary>
        public bool Logout { get; set; }

        public static UnityMessageInterface UnityMessageInterface {
            get { return ms_unityMessageInterface; }
        }

        public ClientShop Shop { get; private set; }
        public static PortraitConfig AvatarPortraitConfig { get; set; }
        public static CrestConfig AvatarCrestConfig { get; set; }
        public static bool IsRegistered { get; set; }
        /// <summary>
        /// The season-independent settings are created by CreateSetup. The seasonal ones, such as
        /// render, water, vegetation and bank contour settings, are replaced on every
        /// CreateSetupSeason call.
        /// </summary>
        public static ClientRealmSetup RealmSettings { get; private set; }
        public BattleSystemSetup BattleSystemSettings { get; private set; }
        public static ClientRenderSetup RealmRenderSettings { get; private set; }
        public static ClientSharedUISetup SharedUISettings { get; private set; }
        public static ClientRealmUISetup RealmUISettings { get; private set; }
        public static ClientVegetationSetup VegetationSettings { get; private set; }
        public static ClientVegetationSetupQuality VegetationSettingsQuality { get; private set; }
        public static ClientFireSetup FireSettings { get; private set; }

        /// <summary>
        /// Rebuilt from the FullSkilledWorkerBonuses section. Each cell type maps to a percentage.
        /// </summary>
        public Dictionary<GridCellType, int> FullSkilledWorkersBonusPercent { get; private set; }
        /// <summary>
        /// Filled by DeserializeMarketExchangeRates. It has the same length as
        /// MarketCountGoldExchangeRates, and both arrays use the same second count word.
        /// </summary>
        public int[] MarketCountExchangeRates { get; private set; }
        public int[] MarketCountGoldExchangeRates { get; private set; }

        public static ClientParticleSetup ParticleSettings { get; private set; }
        public static ClientTerrainSetup TerrainSettings { get; private set; }
        public static ClientTerrainMaterialSetup TerrainMaterialSettings { get; private set; }
        public static ClientWaterSetup WaterSettings { get; private set; }
        public static ClientWaterSetupQuality WaterSettingsQuality { get; private set; }
        public static ClientCameraSetup CameraSettings { get; private set; }
        public static ClientCloudSetup CloudSettings { get; private set; }
        public static ClientMobilesSetup MobileSettings { get; private set; }
        public static ClientHuntingSetup HuntingSettings { get; private set; }
        public static ClientTownLoad TownSettings { get; private set; }
        public static ClientTownLoad TownSettingsRuined { get; private set; }
        public static ClientStructuresLoad StructureSettings { get; private set; }
        public static ClientStructuresLoad RuinedStructureSettings { get; private set; }
        public static ClientPerimetersLoad PerimeterSettings { get; private set; }
        public static ClientPathSetup PathSettings { get; private set; }
        public static ClientPathSetupQuality PathSettingsQuality { get; private set; }
        public static ClientBoatsSetup BoatsSettings { get; private set; }
        public static ClientBankContourSetup BankContourSettings { get; private set; }
        public static ClientBankContourSetupQuality BankContourSettingsQuality { get; private set; }
        public static ClientCelebrationSetup CelebrationSettings { get; private set; }
        public static ClientGrassSetup GrassSettings { get; private set; }
        public static ClientNaturalFoodSetup ClientNaturalFoodSettings { get; private set; }
        public static ClientWindSetup WindSettings { get; private set; }
        public static ClientProgressBarSetup ProgressBarSettings { get; private set; }
        public static ClientCellLevelColorsSetup CellLevelColorsSettings { get; private set; }
        public static ClientMasterBannerSetup MasterBannerSettings { get; private set; }
        public static ClientBurningSetup BurningSettings { get; private set; }
        public static ClientWaterfallParticlesSetup WaterfallParticlesSettings { get; private set; }
        public static ClientCloudShadowSetup ClientCloudShadowSettings { get; private set; }
        /// <summary>
        /// Null until the ClientRealm message is processed. Many handlers dereference it, which is
        /// why ProcessServerMessage rejects other messages until the grid exists.
        /// </summary>
        public ClientRealmState ClientRealmState { get; private set; }
        /// <summary>
        /// Created by the first SetSeason call. FrameStepUpdate advances the realm only once both
        /// this and ClientRealmState exist.
        /// </summary>
        public RealmWorldRendering RealmWorldRendering { get; private set; }
        public ClientHexGrid ClientHexGrid { get; private set; }
        /// <summary>
        /// Only writable from outside. FrameStepUpdate consumes it by asking the login client to
        /// refresh the session and then skipping the rest of that frame.
        /// </summary>
        public bool TryReconnectRealm { private get; set; }
        /// <summary>
        /// Set when the server asks for the registration window while the current panel cannot be
        /// dismissed, so it can be shown later.
        /// </summary>
        public bool PendingRegistrationWindowPopup { get; set; }
        public ConstructionCost ChurchPledgeCost { get; private set; }
        public int FriendlyDuelRequestTimeout { get; private set; }
        public RealmSound RealmSound { get; private set; }
        public static string UserDeviceIdentifier { get; private set; }
        public RenderTexture ScreenTexture { get; private set; }
        /// <summary>
        /// True while the screenshot dissolve is still running, from the moment a screenshot is
        /// taken until CrossDissolve brings the blend to zero.
        /// </summary>
        public bool IsFadingSeason {
            get { return m_screenTextureBlend > 0.0f; }
        }
        /// <summary>
        /// Asks WebRequest on every read, using the ack send/receive address with an http prefix.
        /// </summary>
        public bool ConnectedToServer {
            get { return WebRequest.IsConnected("http://" + AckSendReceiveAddress); }
        }
        #endregion

        #region ClientComponent overrides
        /// <summary>
        /// Reports whether the realm state has been built from server data, not whether the network
        /// link is up.
        /// </summary>
        protected override bool IsConnectedToServer {
            get { return ClientRealmState != null; }
        }

        /// <summary>
        /// When the client carries a screen texture over from a reconnect, the dissolve starts from
        /// it with a grey tint. A blend of 2 keeps it opaque until the region grid exists.
        /// </summary>
        protected override void InitialiseUI() {
            var sp = GameObject.Find("UIRoot/UICamera/CrossDissolve/Texture");
            sp.SetActive(false);
            m_UITextureScreenBlend = sp.GetComponent<UITexture>();
            if (Client.TextureReconnect) {
                ScreenTexture = Client.TextureReconnect;
                Client.TextureReconnect = null;
                m_screenTextureBlend = 2f;
                m_UITextureScreenBlend.mainTexture = ScreenTexture;
                m_UITextureScreenBlend.color = new Color(0.6f, 0.6f, 0.6f);
                m_UITextureScreenBlend.alpha = 1f;
                m_UITextureScreenBlend.gameObject.SetActive(true);
            }
            base.InitialiseUI();
            // Runs after the base UI setup, so the step panel is searched for in the already
            // initialised UI root.
            DestroyStepPanel();
        }

        /// <summary>
        /// Order matters here. CreateSetup must run first because the resend interval reads
        /// RealmSettings, and the transport must be initialised with the realm address before
        /// StartConnectToRealmServer sends the Connect order.
        /// </summary>
        protected override void Initialise() {
            CreateSetup();

            m_loginClient = new BELLATIALoginClient(Client.ClientSettings.LoginBoxAddress);

            Shop = ClientShop.Create(this, ShopType.GooglePlay, Client.Instance.LanguageManager.LanguageCode);

            m_resendMessageSeconds = RealmSettings.ResendMessageSeconds;
            Initialise(Client.ClientSettings.RealmBoxAddress);

            StartConnectToRealmServer();
            CreateUnityMessageListener();
            AppsFlyerInterface.Initialise();
        }

        public void SetPushNotificationsToken(string pushNotificationsToken, string deviceType) {
        }

        /// <summary>
        /// The order carries the new identifier and whether it differs from the stored one. The
        /// static is updated only after sending, so the comparison uses the previous value: an
        /// empty store and a new identifier send True.
        /// </summary>
        public void SetUserDeviceIdentifier(string userDeviceIdentifier) {
            if (string.IsNullOrEmpty(userDeviceIdentifier))
                return;

            SendClientMessage(RealmClientOrderType.AppsFlyerDeviceID + ";" + userDeviceIdentifier + ";" + (userDeviceIdentifier != UserDeviceIdentifier));
            UserDeviceIdentifier = userDeviceIdentifier;
        }

        protected override void ApplicationQuit() {
            if (ClientRealmState != null)
                ClientRealmState.ApplicationQuit();
        }

        /// <summary>
        /// Per-frame driver. Season visuals update first, then login results, shop, Unity messages,
        /// keepalive and connection checks, then scene transitions, and finally server messages and
        /// the realm simulation.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float addedTime) {
            CrossDissolve();
            ChangeSeason();

            m_time2UnloadUnusedAssets -= deltaRealtime;
            if (m_time2UnloadUnusedAssets < 0) {
                m_time2UnloadUnusedAssets = 900.0f;
                Resources.UnloadUnusedAssets();
            }

            // Polls the login client. A success is parsed as an ordinary server reply. A failure
            // during the tutorial or after a session refresh goes back to login, and any other
            // failure shows a warning panel.
            if (m_loginClient != null) {
                var result = m_loginClient.Update();
                if (result != null) {
                    if (result.Result == LoginClient.ReturnCode.Success)
                        ParseLoginClientResult(result);
                    else if (ClientRealmState.TutorialActive || result.LastOperation == LoginClient.OperationType.RefreshSession) { //si es el tutorial o fue la salida del reset me voy a la misma
                        ReturnToLogin(result.GetErrorMessage(Client.Instance.LanguageManager));
                    }
                    else
                        TryShowErrorPanel(result.GetFirstError());
                }
            }

            Shop.Update(deltaRealtime);

            if (UnityMessageInterface != null) {
                UnityMessageInterface.ProcessMessages(true);
            }

            // Any UI click counts as user activity and may send a ping if the link has been quiet
            // too long.
            if (UIButtonClick.WasAnyButtonClicked) {
                SendKeepalive();
                UIButtonClick.WasAnyButtonClicked = false;
            }

            if (ConnectedToServer) {
                KeepMobileConnectionsAlive();
            }
            // Reached after focus regain or a transient error. When the link is down, all requests
            // are dropped and the disconnect panel is shown, or login if no panel can be shown.
            // The flag is cleared in every case.
            if (m_checkConnectionStatus) {
                if (!ConnectedToServer) {
                    WebRequest.DisconnectAll();
                    if (!TryShowDisconnectPanel())
                        ReturnToLogin(null);
                }
                m_checkConnectionStatus = false;
            }

            if (!m_serverMessageError) {
                base.FrameStepUpdate(deltaRealtime, addedTime);
            }

            if (ms_loadingPanel != null) {
                ms_loadingPanel.FramestepUpdate(deltaRealtime);
            }

            // Two-phase battle transition. The first frame starts showing the loading panel, and a
            // later frame, once it is fully visible, saves the camera and switches scenes. Without
            // a loading panel the switch happens at once, and returning stops all further realm
            // work this frame.
            if (m_battlefieldToLoad != BattlefieldType.None) {
                if (ms_loadingPanel != null && ms_loadingPanel.IsHidden) {
                    ms_loadingPanel.Show(m_battleIsPVP ? LoadingPanel.IconType.RoundShield : LoadingPanel.IconType.KiteShield, true);
                }
                else if (ms_loadingPanel == null || ms_loadingPanel.IsFullyVisible) {
                    ClientRealmState.SaveRealmCamera();
                    Client.Instance.GotoBattle(m_battlefieldToLoad, ClientRealmState.Season);
                    return;
                }
            }

            // Reload and logout follow the same fade-then-act pattern. Both flags are cleared
            // after acting, and the frame returns so the realm is not updated during the scene
            // change.
            if (ReloadScene || Logout) {
                if (ms_loadingPanel.IsHidden) {
                    ms_loadingPanel.Show(LoadingPanel.IconType.Banner, true);
                }
                else if (ms_loadingPanel.IsFullyVisible) {
                    ClientRealmState.SaveRealmCamera();
                    if (ReloadScene) {
                        Client.Instance.GotoRealm(Application.loadedLevelName);
                    }
                    else {
                        ClientProfile.LastSession = string.Empty; //si el logout se hace desde el reloj no tengo q perderme en el login
                        ReturnToLogin(null);
                    }
                    Logout = false;
                    ReloadScene = false;
                    return;
                }
            }

            // Reconnect skips message processing for this frame. The login client's later result
            // is handled by the polling block above.
            if (TryReconnectRealm) {
                if (m_loginClient != null) {
                    m_loginClient.RefreshSession(Client.ClientSettings.SessionID);
                }
                TryReconnectRealm = false; //en todos los pasos manejo si estoy desconectado o no

                return;
            }
            var updatedMobileServer = true;
            if (!m_serverMessageError) {
                // The base loop hands each pending reply to ProcessServerMessage and reports
                // errors through OnProcessServerMessageError. Its result decides whether the
                // initial camera is set and ConnectCompleted is sent.
                updatedMobileServer = ProcessServerMessages(OnProcessServerMessageError);

                // A fatal error set during this call shows the loading banner without waiting and
                // stops the frame, because control is going back to login.
                if (m_serverMessageError) {
                    if (ms_loadingPanel != null) {
                        ms_loadingPanel.Show(LoadingPanel.IconType.Banner, false);
                    }

                    return;
                }
            }

            // Both objects must exist: the state comes from the ClientRealm message and the
            // rendering from the first SetSeason.
            if (ClientRealmState != null && RealmWorldRendering != null) {
                if (updatedMobileServer) {
                    ClientRealmState.SetInitialCamera();
                    SendClientMessage(RealmClientOrderType.ConnectCompleted.ToString());
                }
                ClientRealmState.FramestepUpdate(deltaRealtime, addedTime);
                RealmWorldRendering.FrameStep();
                RealmSound.Update(deltaRealtime);
            }
        }

        /// <summary>
        /// Reads the reply line by line. Header lines of the form key=value update settings. Any
        /// other line must be a RealmServerMessageType name, and the following lines are that
        /// message's payload, read by its handler from the same reader. Each handler must therefore
        /// consume exactly its own lines, or the next header will be misread. Returns whether a
        /// full realm description was received.
        /// </summary>
        protected override bool ProcessServerMessage(string message) {
            var realmReceived = false;

            using (var reader = new StringReader(message)) {
                while (true) {
                    var line = reader.ReadLine();
                    if (line == null)
                        break;
                    if (line.Length == 0)
                        continue;
                    // parameters[1] is the text between the first and second '='. The address is
                    // applied only while a PvE battle is waiting for it; otherwise the line is
                    // skipped.
                    if (line.StartsWith("BATTLE_BOX")) {
                        if (m_requestingBattleServerAddress) {
                            m_requestingBattleServerAddress = false;
                            var parameters = line.Split(new[] { '=' });
                            Client.ClientSettings.BattleBoxAddress = parameters[1];
                            ResetAcksendReceive();
                            LoadBattleLevel();
                        }
                        continue;
                    }
                    if (line.StartsWith("SESSION")) {
                        var parameters = line.Split(new[] { '=' });
                        Client.ClientSettings.SessionID = parameters[1];
                        continue;
                    }
                    // Receiving a new realm box address reloads the realm scene against it.
                    if (line.StartsWith("REALM_BOX")) {
                        var parameters = line.Split(new[] { '=' });
                        Client.ClientSettings.RealmBoxAddress = parameters[1];
                        Client.Instance.GotoRealm();
                        continue;
                    }
                    // Stored trimmed in TWASID, which StartConnectToRealmServer sends with the
                    // next Connect order.
                    if (line.StartsWith("GUID")) {
                        var parameters = line.Split(new[] { '=' });
                        TWASID = parameters[1].Trim();
                        continue;
                    }
                    if (line.StartsWith("REALMID"))
                        continue;

                    // Enum.Parse throws on a name it does not know, so an unexpected line aborts
                    // processing of the whole reply.
                    var messageType = (RealmServerMessageType)Enum.Parse(typeof(RealmServerMessageType), line);
                    // Until the grid exists, most handlers would touch a null ClientRealmState, so
                    // any other message abandons the rest of the reply and returns false.
                    if (ClientHexGrid == null && messageType != RealmServerMessageType.ClientRealm)
                        return false;
                    switch (messageType) {
                        case RealmServerMessageType.ShowRegistration:
                            ClientRealmState.ShowRegistration = true;
                            break;
                        case RealmServerMessageType.ProspectingFailed:
                            ClientRealmState.OnProspectingFailed();
                            break;
                        // Consumes lines until the ClientTuningEnd marker, so the tuning block
                        // must end with it before any further header.
                        case RealmServerMessageType.ClientTuning:
                            DeserializeTuningParameters(reader);
                            break;
                        case RealmServerMessageType.ClientRealm:
                            DeserializeClientRealm(reader);
                            realmReceived = true;
                            break;
                        case RealmServerMessageType.ClientRealmState:

                            DeserializeClientRealmState(reader);
                            break;
                        case RealmServerMessageType.StartPvEBattle:
                            // The payload is one line holding the mission name and the encrypted
                            // realm info, separated by ';'.
                            var pveWords = reader.ReadLine().Split(new[] {';'});
                            var missionName = pveWords[0].Trim();
                            var encryptedPvERealmInfo = pveWords[1].Trim();
                            StartPvEBattle(missionName, encryptedPvERealmInfo);
                            break;
                        case RealmServerMessageType.StartDuelBattle:
                            // Five ';'-separated fields: battle server, opponent name, portrait,
                            // encrypted info and a number that picks the map. All fields except
                            // the name are trimmed.
                            var pvpWords = reader.ReadLine().Split(new[] { ';' });
                            var battleServerAddress = pvpWords[0].Trim();
                            var opponentName = pvpWords[1];
                            var opponentPortraitConfig = PortraitConfig.Deserialize(pvpWords[2]);
                            var encryptedPvPRealmInfo = pvpWords[3].Trim();
                            var randomMap = int.Parse(pvpWords[4].Trim());
                            StartPvPBattle(battleServerAddress, opponentName, opponentPortraitConfig, encryptedPvPRealmInfo, randomMap);
                            break;
                        case RealmServerMessageType.MatchmakingCancelled:
                            // Two payload lines: whether the friend was offline, then the
                            // friendly-duel response.
                            var friendOffline = bool.Parse(reader.ReadLine());
                            var friendlyResponse = (FriendlyDuelResponseType)Enum.Parse(typeof(FriendlyDuelResponseType), reader.ReadLine());
                            ClientRealmState.OnMatchmakingEnded(false, friendOffline, friendlyResponse);
                            break;
                        case RealmServerMessageType.AddFriendStatusChanged:
                            var playerId = int.Parse(reader.ReadLine());
                            var playerName = reader.ReadLine();
                            var status = (AddFriendStatus)Enum.Parse(typeof(AddFriendStatus), reader.ReadLine());
                            ClientRealmState.OnAddFriendStatusChanged(playerId, playerName, status);
                            break;
                        case RealmServerMessageType.RemoveFriendCompleted:
                            var idToRemove = int.Parse(reader.ReadLine());
                            var okToRemove = bool.Parse(reader.ReadLine());
                            ClientRealmState.OnRemoveFriendCompleted(idToRemove, okToRemove);
                            break;
                        case RealmServerMessageType.FriendOnlineStatusChanged:
                            var friendId = int.Parse(reader.ReadLine());
                            var isOnline = bool.Parse(reader.ReadLine());
                            ClientRealmState.OnFriendConnectionStatusChanged(friendId, isOnline);
                            break;
                        case RealmServerMessageType.RemovedAsFriend:
                            var removedById = int.Parse(reader.ReadLine());
                            ClientRealmState.OnRemovedAsFriend(removedById);
                            break;
                        case RealmServerMessageType.ConfirmFriendCompleted:
                            var confirmedId = int.Parse(reader.ReadLine());
                            ClientRealmState.OnConfirmFriendCompleted(confirmedId);
                            break;
                        case RealmServerMessageType.FriendlyDuelRequest:
                            var duelerId = int.Parse(reader.ReadLine());
                            var battlePowerScore = int.Parse(reader.ReadLine());
                            ClientRealmState.OnIncomingFriendlyDuelRequest(duelerId, battlePowerScore);
                            break;
                        case RealmServerMessageType.MotdMessage:
                            var motdMessage = reader.ReadLine();
                            // The message text arrives on one line, so line breaks are encoded as
                            // [ENDLINE] and restored here.
                            ClientRealmState.OnIncomingOperationsMessage(motdMessage.Replace("[ENDLINE]", "\n"), messageType);
                            break;
                        case RealmServerMessageType.LiveOpsMessage:
                            var liveOpsMessage = reader.ReadLine();
                            ClientRealmState.OnIncomingOperationsMessage(liveOpsMessage, messageType);
                            break;
                        case RealmServerMessageType.OpenRegistrationWindow:
                            // If the current panel cannot be closed now, the request is stored in
                            // PendingRegistrationWindowPopup instead of being lost.
                            if (ClientRealmState.UIManager.GamePanelManager.CanDismissPanel)
                                ClientRealmState.UIManager.GamePanelManager.TryShowRegistrationPanel();
                            else
                                PendingRegistrationWindowPopup = true;
                            break;
                        case RealmServerMessageType.ShopTransactionCompleted:
                            ClientRealmState.LastShopTransactionResult = ShopTransactionResult.Deserialize(reader.ReadLine());
                            Shop.OnServerCompletedTransaction(ClientRealmState, ClientRealmState.LastShopTransactionResult);
                            break;
                        case RealmServerMessageType.FinalizeTransaction:
                            Shop.FinalizeTransaction();
                            break;
                        case RealmServerMessageType.GiftReceived:
                            ClientRealmState.LastGiftResult = Gift.Deserialize(reader.ReadLine());
                            break;
                        case RealmServerMessageType.RedeemVoucherError:
                            // Statuses other than the three error values leave the text ID as
                            // None, and that is still passed to ShowMessage.
                            var error = (RedeemVoucherStatus)Enum.Parse(typeof(RedeemVoucherStatus), reader.ReadLine());
                            var txtID = LocalizedStringID.None;
                            switch (error) {
                                case RedeemVoucherStatus.ErrorExpired:
                                    txtID = LocalizedStringID.RedeemCode_Message_CodeExpired;
                                    break;
                                case RedeemVoucherStatus.ErrorInvalid:
                                    txtID = LocalizedStringID.RedeemCode_Message_InvalidCode;
                                    break;
                                case RedeemVoucherStatus.ErrorUsed:
                                    txtID = LocalizedStringID.RedeemCode_Message_AlreadyRedeemed;
                                    break;
                            }
                            ClientRealmState.ShowMessage(txtID);
                            break;
                        case RealmServerMessageType.DeveloperPayload:
                            Shop.OnPayloadReceived(reader.ReadLine());
                            break;
                        case RealmServerMessageType.OK:
                            break;
                    }
                }
            }

            // Runs once per processed reply unless the component was destroyed meanwhile. It gives
            // the crafting manager the battle settings and passes the last acknowledged message ID
            // to post-processing.
            if (!Destroyed) {
                ClientRealmState.ClientCraftingManager.SetBattleSystemSettings(BattleSystemSettings);             
                ClientRealmState.PostRealmDeserialization(m_ackSendReceive.LastMessageID, m_firstPanelSetup);
                m_firstPanelSetup = false;
            }

            return realmReceived;
        }

        #region Event Handling

        /// <summary>
        /// The hold timer starts and DismissNextFingerUp is cleared before the bounds check, so
        /// these run even for touches above or below the screen. Only in-screen touches pick a cell
        /// and begin a drag from it.
        /// </summary>
        public override void OnFingerDown(Vector2 position, int touchID) {
            m_fingerHeldTime = Time.time;
            if (ClientRealmState != null)
                ClientRealmState.DismissNextFingerUp = false;
            if (position.y > Screen.height
                || position.y < 0.0f)
                return;

            if (ClientRealmState != null) {
                m_fingerHeldCell = ClientRealmState.GetFingerCell();
                if (m_fingerHeldCell != null) {
                    ClientRealmState.StartDrag(m_fingerHeldCell.Position);
                    ClientRealmState.HandleFingerDownOnCell(m_fingerHeldCell);
                }
            }
        }

        protected override void OnFingerScroll(Vector2 position, float delta) {
            if (ClientRealmState != null)
                ClientRealmState.Zoom(delta);
        }

        protected override void OnFingerDragged(Vector2 v, int touchID) {
            if (ClientRealmState != null && !m_blockDrag) {
                ClientRealmState.FingerDrag(v);
            }
        }

        /// <summary>
        /// The held cell and drag block are cleared before the bounds check, so releasing
        /// off-screen still resets them. A release without a drag is a tap on the cell under the
        /// finger; a release after a drag ends the drag.
        /// </summary>
        protected override void OnFingerUp(Vector2 v, int touchID, bool drag) {
            m_blockDrag = false;
            m_fingerHeldCell = null;
            if (v.y > Screen.height
                || v.y < 0.0f)
                return;

            if (ClientRealmState != null) {
                if (!drag)
                    ClientRealmState.FingerUp(ClientRealmState.GetFingerCell());
                else
                    ClientRealmState.EndDrag();
            }
        }

        /// <summary>
        /// When connected, the result is sent now and the queued authorization is reset to None.
        /// Otherwise the decision is queued, and StartConnectToRealmServer includes it in the next
        /// Connect order.
        /// </summary>
        public void QueueTransactionAuthorizationResultMessage(bool authorized) {
            if (ConnectedToServer) {
                SendClientMessage(RealmClientOrderType.ShopTransactionAuthorizationResult + ";" + authorized);
                Client.Instance.QueueTransactionAuthorizationMessage(TransactionAuthorizationType.None);
            }
            else
                Client.Instance.QueueTransactionAuthorizationMessage(authorized ? TransactionAuthorizationType.UserValidated : TransactionAuthorizationType.UserDeclined);
        }

        /// <summary>
        /// Renders the main camera once into a new screen-sized texture, restores the previous
        /// target and starts the dissolve with the blend at 2. Each call creates a new texture,
        /// which CrossDissolve releases when the fade ends.
        /// </summary>
        public void TakeScreenShot() {
            var previous = Camera.main.targetTexture;
            Camera.main.targetTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
            Camera.main.Render();
            ScreenTexture = Camera.main.targetTexture;

            Camera.main.targetTexture = previous;
            var panel = m_UITextureScreenBlend.gameObject.transform.parent;
            var cameraGameObject = GameObject.Find("UIRoot/UICamera");
            var cullingCameraFlags = cameraGameObject.GetComponent<Camera>().cullingMask;
            // True only when the UI camera culls exactly the NGUI2 layer. The dissolve panel is
            // then moved onto that layer so the camera draws it.
            if (cullingCameraFlags == (1 << LayerMask.NameToLayer("NGUI2"))) 
               panel.gameObject.SetLayerRecursively(LayerMask.NameToLayer("NGUI2"));

            m_screenTextureBlend = 2.0f;
            m_UITextureScreenBlend.mainTexture = ScreenTexture;
            m_UITextureScreenBlend.color = Color.white;
            m_UITextureScreenBlend.alpha = 1f;
            m_UITextureScreenBlend.gameObject.SetActive(true);
        }

        /// <summary>
        /// Walks the object and all its descendants depth-first. In Unity, reading
        /// renderer.material gives each renderer its own material instance, so shader changes stay
        /// per object. The flag material is swapped for the shared crest material.
        /// </summary>
        public void MaterialSetAlphaMode(GameObject go) {
            if (go) {
                var renderer = go.GetComponent<Renderer>();
                if (renderer != null) {
                    MaterialSetAlphaMode(renderer.material);
                    if (renderer.material.name.Contains("RE_flags"))
                        renderer.material = RealmSettings.CrestFlagsMaterial;
                }
                for (var i = 0; i < go.transform.childCount; i++) {
                    MaterialSetAlphaMode(go.transform.GetChild(i).gameObject);
                }
            }
        }

        #endregion

        #endregion

        #region Unity message listener
        /// <summary>
        /// Creates the listener only if no object with that name exists. If one survived a scene
        /// load, the static field keeps the component set earlier.
        /// </summary>
        private static void CreateUnityMessageListener() {
            if (GameObject.Find("UnityMessageListener") == null) {
                GameObject o = new GameObject("UnityMessageListener");
                ms_unityMessageInterface = o.AddComponent<UnityMessageInterface>();
                DontDestroyOnLoad(o);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Login-service replies use the same text format as realm replies, so they go through the
        /// same parser.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result) {
            ProcessServerMessage(result.ReturnValue);
        }

        private void SendKeepalive() {
            if (!ConnectedToServer)
                return;
            var unixTimestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
            if (unixTimestamp - m_ackSendReceive.LastOrderSent > PingInterval) {
                SendClientMessage(RealmClientOrderType.Ping.ToString());
            }
        }

        /// <summary>
        /// While a season change is pending, the rendering refresh and burnable displays are left
        /// to ChangeSeason, which rebuilds them after the season assets are swapped.
        /// </summary>
        private void DeserializeClientRealmState(StringReader reader) {
            ClientRealmState.DeserializeState(reader);
            if (m_pendientChangeSeason == SeasonType.None) {
                RealmWorldRendering.Update();
                foreach (var burnableStructure in ClientRealmState.BurnableStructures()) {
                    burnableStructure.CreateDisplay();
                }
            }
        }

        /// <summary>
        /// Payload order: unlock flag, portrait line, crest line, then a line with the world size,
        /// region size and currency. Mobile, structure and system-manager setups follow, then a
        /// blank line and the region grid. The region counts use integer division: 64 by 48 cells
        /// with 16 by 16 regions gives 4 by 3 regions.
        /// </summary>
        private void DeserializeClientRealm(StringReader reader) {
            m_unlockContent = bool.Parse(ParsingHelpers.ReadWord(reader));
            AvatarPortraitConfig = PortraitConfig.Deserialize(reader.ReadLine());
            AvatarCrestConfig = CrestConfig.Deserialize(reader.ReadLine());
            CreateFlagTexture(AvatarCrestConfig);
            int i = 0;
            var words = ParsingHelpers.ReadLine(reader);
            int sizeX = int.Parse(words[i++]);
            int sizeY = int.Parse(words[i++]);
            int regionSizeX = int.Parse(words[i++]);
            int regionSizeY = int.Parse(words[i++]);
            Shop.Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), words[i]);
            DeserializeMobileSetups(reader);
            DeserializeStructureSetups(reader);
            DeserializeSystemManagerSetups(reader);
            //World setup
            m_regionGrid = new ClientRegionGrid(TerrainSettings.CellTotalWidth, regionSizeX, regionSizeY, sizeX / regionSizeX,
                                                sizeY / regionSizeY);
            reader.ReadLine(); //one blank line
            m_regionGrid.Deserialize(reader);

            // Needs the region grid built above, because the hex grid and realm state are created
            // on top of it.
            CreateRealm(sizeX, sizeY);

            ResetTimeSinceConnect();
            // The loading panel is hidden after 0.1 once the realm exists.
            if (ms_loadingPanel != null)
                ms_loadingPanel.Hide(0.1f);
        }

        private void DeserializeMobileSetups(StringReader reader) {
            ClientMobilesSetup.DeserializeMobileSetups(reader);
        }

        private void DeserializeStructureSetups(StringReader reader) {
            ClientStructuresSetup.DeserializeStructureSetups(reader);
        }

        private void DeserializeSystemManagerSetups(StringReader reader) {
            ClientSystemManagersSetup.DeserializeSystemManagerSetups(reader);
        }

        /// <summary>
        /// Callback for DynamicTextureManager. It makes a 256 by 256 mipmapped target, binds it to
        /// the crest flag material and draws the flag from AvatarCrestConfig, which must already be
        /// set.
        /// </summary>
        private RenderTexture CreateFlagTexture() {
            var flagRenderTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32) { name = "RT Flag", useMipMap = true };
            RealmSettings.CrestFlagsMaterial.SetTexture("_MainTex", flagRenderTexture);
            CrestGenerator.RenderFlag(AvatarCrestConfig.AttributeValues);
            return flagRenderTexture;
        }

        /// <summary>
        /// Stores the crest first so the callback above draws the new flag.
        /// </summary>
        private void CreateFlagTexture(CrestConfig avatarCrestConfig) {
            AvatarCrestConfig = avatarCrestConfig;
            m_flagRenderTexture = DynamicTextureManager.CreateTexture(CreateFlagTexture);
        }

        /// <summary>
        /// Beach is mapped to Grassland before the transition. Setting the field only schedules the
        /// transition, which FrameStepUpdate carries out on later frames.
        /// </summary>
        private void LoadBattleLevel() {
            var battlefieldType = Client.ClientSettings.Battlefield;
            if (battlefieldType == BattlefieldType.Beach)
                battlefieldType = BattlefieldType.Grassland;
            m_battlefieldToLoad = battlefieldType;
        }

        /// <summary>
        /// Stores the mission's battlefield and the encrypted info, then asks the login service for
        /// a battle server. The address comes back as a BATTLE_BOX line, which triggers
        /// LoadBattleLevel.
        /// </summary>
        private void StartPvEBattle(string missionName, string encryptedRealmInfo) {
            m_battleIsPVP = false;
            //1. get battlefield from mission 
            var battlefield = BattleSystemSettings.GetMission(missionName).Battlefield;
            Client.ClientSettings.Battlefield = battlefield;
            Client.ClientSettings.EncryptedRealmInfo = encryptedRealmInfo;

            m_requestingBattleServerAddress = true;
            m_loginClient.GetBattleServerAddress(Client.ClientSettings.SessionID);
        }

        /// <summary>
        /// The battlefield is the remainder of randomMap divided by 4, so 7 picks enum value 3.
        /// This only stores the settings and tells the realm state that matchmaking ended;
        /// LoadPvPBattleLevel starts the scene change.
        /// </summary>
        private void StartPvPBattle(string battleServerAddress, string opponentName, PortraitConfig opponentPortraitConfig, string encryptedRealmInfo, int randomMap) {
            var battlefield = (BattlefieldType)(randomMap % 4);
            Client.ClientSettings.Battlefield = battlefield;
            Client.ClientSettings.EncryptedRealmInfo = encryptedRealmInfo;
            Client.ClientSettings.BattleBoxAddress = battleServerAddress;
            ClientRealmState.OnMatchmakingEnded(true, false, FriendlyDuelResponseType.None, opponentName, opponentPortraitConfig);
        }
        #region Setup deserializers

        /// <summary>
        /// Reads named sections until the ClientTuningEnd marker or the end of input. Blank and
        /// unknown lines are skipped, and each section reader consumes only its own words.
        /// </summary>
        private void DeserializeTuningParameters(StringReader reader) {
            while (true) {
                var line = reader.ReadLine();
                if (line == null)
                    break;
                if (line.Length == 0)
                    continue;
                if (line == "BattleSystemSettings")
                    DeserializeBattleSystemSettings(reader);
                else if (line == "CollectionRanges")
                    ClientRealmState.DeserializeCollectionRanges(reader);
                else if (line == "Constructables")
                    DeserializeConstructables(reader);
                else if (line == "ConstructionCosts")
                    DeserializeConstructionCosts(reader);
                else if (line == "ConstructionTimes")
                    DeserializeConstructionTimes(reader);
                else if (line == "MarketExchangeRates")
                    DeserializeMarketExchangeRates(reader);
                else if (line == "FullSkilledWorkerBonuses")
                    DeserializeSkilledWorkerBonuses(reader);
                else if (line == "SpeedupCosts")
                    DeserializeSpeedupCosts(reader);
                else if (line == "ChurchPledgeValues")
                    DeserializeChurchPledgeValues(reader);
                else if (line == "HealingSpeedupCosts")
                    DeserializeHealingSpeedupCosts(reader);
                else if (line == "CollectableTypesTierValues")
                    DeserializeTierCollectionValues(reader);
                else if (line == "ExtractableTypesTierValues")
                    DeserializeExtractableTypesTierValues(reader);
                else if (line == "DuelValues")
                    DeserializeDuelValues(reader);
                else if (line == RealmServerMessageType.ClientTuning + "End")
                    break;
            }
        }

        /// <summary>
        /// Format: a count of structure types, each followed by three tier values, then a count of
        /// mobiles. Each mobile has an action count and, for each action, its type and three
        /// values. Both tables are cleared first, but a type repeated within one message makes Add
        /// throw.
        /// </summary>
        private void DeserializeTierCollectionValues(TextReader reader) {
            m_producersCollectableTierValues.Clear();
            var collectableStructuresInfos = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < collectableStructuresInfos; i++) {
                var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                var t = new int[3];
                for (var j = 0; j < 3; j++) {
                    t[j] = int.Parse(ParsingHelpers.ReadWord(reader));
                }
                m_producersCollectableTierValues.Add(cellType, t);
            }

            m_mobileProducersCollectableTierValues.Clear();
            var collectableMobilesInfos = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < collectableMobilesInfos; i++) {
                var mobileType = (MobileType)Enum.Parse(typeof(MobileType), ParsingHelpers.ReadWord(reader));
                var actionsCount = int.Parse(ParsingHelpers.ReadWord(reader));
                var actionValues = new Dictionary<GrazerActionType, int[]>();
                for (var j = 0; j < actionsCount; j++) {                    
                    var actionType = (GrazerActionType) Enum.Parse(typeof (GrazerActionType), ParsingHelpers.ReadWord(reader));
                    var t = new int[3];
                    for (var k = 0; k < 3; k++) {
                        t[k] = int.Parse(ParsingHelpers.ReadWord(reader));
                    }
                    actionValues.Add(actionType, t);
                }
                m_mobileProducersCollectableTierValues.Add(mobileType, actionValues);
            }
        }

        /// <summary>
        /// Same layout as the structure part of the collectable tiers: a count, then a type and
        /// three values for each entry.
        /// </summary>
        private void DeserializeExtractableTypesTierValues(TextReader reader) {
            m_producersExtractableTierValues.Clear();
            var collectableStructuresInfos = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < collectableStructuresInfos; i++) {
                var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                var t = new int[3];
                for (var j = 0; j < 3; j++) {
                    t[j] = int.Parse(ParsingHelpers.ReadWord(reader));
                }
                m_producersExtractableTierValues.Add(cellType, t);
            }
        }

        /// <summary>
        /// A single word holding the friendly-duel request timeout.
        /// </summary>
        private void DeserializeDuelValues(TextReader reader) {
            FriendlyDuelRequestTimeout= int.Parse(ParsingHelpers.ReadWord(reader));            
        }

        /// <summary>
        /// The whole battle-system setup is serialized on one line.
        /// </summary>
        private void DeserializeBattleSystemSettings(TextReader reader) {
            BattleSystemSettings = BattleSystemSetup.Deserialize(reader.ReadLine());
        }

        /// <summary>
        /// A new dictionary replaces the old one. The format is a count followed by pairs of cell
        /// type and percentage, and a repeated type makes Add throw.
        /// </summary>
        private void DeserializeSkilledWorkerBonuses(TextReader reader) {
            FullSkilledWorkersBonusPercent = new Dictionary<GridCellType, int>();
            var count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < count; i++) {
                var gridCellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));

                FullSkilledWorkersBonusPercent.Add(gridCellType, int.Parse(ParsingHelpers.ReadWord(reader)));
            }
        }

        /// <summary>
        /// Two counts are read. Only the second sets the size of both arrays, followed by that many
        /// regular rates and then that many gold rates. With counts 2 3, six numbers follow: the
        /// first three fill the regular rates and the next three the gold rates.
        /// </summary>
        private void DeserializeMarketExchangeRates(TextReader reader) {
            var countMinusOne = int.Parse(ParsingHelpers.ReadWord(reader));
            var count = int.Parse(ParsingHelpers.ReadWord(reader));
            MarketCountExchangeRates = new int[count];
            MarketCountGoldExchangeRates = new int[count];
            for (var i = 0; i < count; i++) {
                MarketCountExchangeRates[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
            for (var i = 0; i < count; i++) {
                MarketCountGoldExchangeRates[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
        }

        /// <summary>
        /// A count followed by that many pairs of seconds and cost, stored in the order read.
        /// </summary>
        private void DeserializeSpeedupCosts(TextReader reader) {
            var count = int.Parse(ParsingHelpers.ReadWord(reader));
            m_speedupCosts = new SpeedupCostPair[count];
            for (var i = 0; i < count; i++) {
                var newSpeedupCost = new SpeedupCostPair
                {
                    Seconds = int.Parse(ParsingHelpers.ReadWord(reader)),
                    Cost = int.Parse(ParsingHelpers.ReadWord(reader))
                };
                m_speedupCosts[i] = newSpeedupCost;
            }
        }

        /// <summary>
        /// The first word is read only to step past it. The next four words are passed, in the
        /// order read, as the second to fifth arguments of the cost.
        /// </summary>
        private void DeserializeChurchPledgeValues(TextReader reader)
        {
            var countMinusOne = int.Parse(ParsingHelpers.ReadWord(reader));
            var gold = int.Parse(ParsingHelpers.ReadWord(reader));
            var foodWood = int.Parse(ParsingHelpers.ReadWord(reader));
            var wood = int.Parse(ParsingHelpers.ReadWord(reader));
            var food = int.Parse(ParsingHelpers.ReadWord(reader));
            ChurchPledgeCost = new ConstructionCost(0, gold, foodWood, wood, food, 0, 0);
        }

        private void DeserializeHealingSpeedupCosts(TextReader reader) {
            var count = int.Parse(ParsingHelpers.ReadWord(reader));
            m_healingSpeedupCosts = new SpeedupCostPair[count];
            for (var i = 0; i < count; i++) {
                var newSpeedupCost = new SpeedupCostPair();
                newSpeedupCost.Seconds = int.Parse(ParsingHelpers.ReadWord(reader));
                newSpeedupCost.Cost = int.Parse(ParsingHelpers.ReadWord(reader));
                m_healingSpeedupCosts[i] = newSpeedupCost;
            }
        }

        /// <summary>
        /// A count, then for each cell type twelve numbers filling [tier, season] row by row: the
        /// first four are the seasons of tier 0, the next four those of tier 1, and so on.
        /// </summary>
        private void DeserializeConstructionTimes(TextReader reader) {
            m_constructionTimes.Clear();
            var constructionTimes = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < constructionTimes; i++) {
                var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                m_constructionTimes.Add(cellType, new int[3, 4]);
                for (var j = 0; j < 3; j++) {
                    for (var k = 0; k < 4; k++) {                        
                        var time = int.Parse(ParsingHelpers.ReadWord(reader));
                        m_constructionTimes[cellType][j, k] = time;
                    }
                }
            }
        }

        /// <summary>
        /// Each value sits on its own line. The two demolish factors come first, then three counted
        /// blocks: construction costs, upgrade costs and mobile costs. Unlike the other tables, a
        /// repeated key here overwrites the earlier entry instead of throwing.
        /// </summary>
        private void DeserializeConstructionCosts(TextReader reader) {
            m_demolishNormalTimeFactor = float.Parse(ParsingHelpers.ReadLine(reader)[0]);
            m_demolishRuinedTimeFactor = float.Parse(ParsingHelpers.ReadLine(reader)[0]);
            m_constructionCosts.Clear();
            m_mobileCosts.Clear();
            m_upgradeCosts.Clear();
            var constructableStructuresCostsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for (var i = 0; i < constructableStructuresCostsCount; i++) {
                var words = ParsingHelpers.ReadLine(reader);
                var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), words[0]);
                var constructionCost = DeserializeConstructionCost(words, 1);
                if (!m_constructionCosts.ContainsKey(cellType))
                    m_constructionCosts.Add(cellType, constructionCost);
                else
                    m_constructionCosts[cellType] = constructionCost;
            }
            constructableStructuresCostsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for (var i = 0; i < constructableStructuresCostsCount; i++) {
                // Each upgrade entry spans two lines, tier 0 then tier 1, and each line repeats
                // the cell type.
                for (var k = 0; k < 2; k++) {
                    var words = ParsingHelpers.ReadLine(reader);
                    var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), words[0]);
                    var constructionCost = DeserializeConstructionCost(words, 1);
                    if (!m_upgradeCosts.ContainsKey(cellType))
                        m_upgradeCosts.Add(cellType, new ConstructionCost[2]);
                    m_upgradeCosts[cellType][k] = constructionCost;
                }
            }
            constructableStructuresCostsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for (var i = 0; i < constructableStructuresCostsCount; i++) {
                var words = ParsingHelpers.ReadLine(reader);
                var mobileType = (MobileType)Enum.Parse(typeof(MobileType), words[0]);
                var constructionCost = DeserializeConstructionCost(words, 1);

                if (!m_mobileCosts.ContainsKey(mobileType))
                    m_mobileCosts.Add(mobileType, constructionCost);
                else
                    m_mobileCosts[mobileType] = constructionCost;

            }
        }

        /// <summary>
        /// A single line: the count, then that many cell type names.
        /// </summary>
        private void DeserializeConstructables(TextReader reader) {
            m_constructables.Clear();
            var words = ParsingHelpers.ReadLine(reader);
            var constructableTypesCount = int.Parse(words[0]);
            for (var i = 0; i < constructableTypesCount; i++)
                m_constructables.Add((GridCellType)Enum.Parse(typeof(GridCellType), words[i + 1]));
        }

        /// <summary>
        /// Reads five numbers starting at index i: wood, gold, food-wood, food and population. The
        /// last two constructor arguments are always 0.
        /// </summary>
        private static ConstructionCost DeserializeConstructionCost(string[] words, int i) {
            var wood = int.Parse(words[i++]);
            var gold = int.Parse(words[i++]);
            var foodWood = int.Parse(words[i++]);
            var food = int.Parse(words[i++]);
            var population = int.Parse(words[i]);
            return new ConstructionCost(wood, gold, foodWood, food, population, 0, 0);
        }
        #endregion

        /// <summary>
        /// Inside the focus grace window, the error only schedules a connection check and the
        /// window closes. Otherwise a session timeout shows the disconnect panel when one is
        /// available, and any other error stops message processing and returns to login with the
        /// message.
        /// </summary>
        private void OnProcessServerMessageError(string message) {
            Debug.LogWarning("Server message error : " + message);
            if (m_ignoreServerConnectionErrorTimestamp > TimeHelpers.GetUnixTime()) {
                m_ignoreServerConnectionErrorTimestamp = 0;
                m_checkConnectionStatus = true;
            }
            else {
                if (message.Contains("SESSION_TIMEOUT") && TryShowDisconnectPanel())
                    return;
                m_serverMessageError = true;
                ReturnToLogin(message);
            }
        }

        /* Trata de mostrar el panel de error de servidor
         * return false sólo cuando no hay panel q mostrar
         * por lo general pasa el el login i will be back
         */
        private bool TryShowErrorPanel(LocalizedStringID errorMessage) {
            // The warning needs the whole chain from realm state to panel manager, which does not
            // exist before the realm has been received.
            if (ClientRealmState != null && ClientRealmState.UIManager != null && ClientRealmState.UIManager.GamePanelManager != null) {
                ClientRealmState.UIManager.GamePanelManager.TryShowWarningPanel(errorMessage, null, null, LocalizedStringID.None);
                return true;
            }

            return false;
        }
        
        /* Trata de mostrar el panel de desconexión del servidor
         * return false sólo cuando no hay panel q mostrar
         * por lo general pasa el el login i will be back
         */
        private bool TryShowDisconnectPanel() {
            if (ClientRealmState != null && ClientRealmState.UIManager != null && ClientRealmState.UIManager.GamePanelManager != null) {
                ClientRealmState.UIManager.GamePanelManager.ShowDisconnectPanel();
                return true;
            }

            return false;
        }
        #region Environment
        /// <summary>
        /// Rebuilds everything that depends on the season. The asset paths use CurrentSeasonName,
        /// which reads ClientRealmState.Season rather than the parameter, so callers set the season
        /// first. The previous seasonal settings are detached and destroyed before the new prefabs
        /// are loaded under ClientSettings.
        /// </summary>
        private Light CreateSetupSeason(SeasonType newSeasonType) {
            if (newSeasonType == SeasonType.None)
                return null;
            var srcDataRoot = GameObject.Find("Season");
            if (srcDataRoot != null)
                DestroyObject(srcDataRoot);

            if (ClientRealmState != null) {
                ClientRealmState.RealmCamera.ParticlesDirty = true;
            }

            var clientSettings = GameObject.Find("ClientSettings");

            string qualityPostfix = " " + Client.QualityPostfixString;
            string terrainPostfix = Client.PlatformQualitySettings.RealmTerrainHighQuality ? " HQ" : " LQ";
            string prefix = "Realm/Seasons/" + CurrentSeasonName;
            // Unity defers destruction to the end of the frame. Detaching first means the old
            // objects are no longer children of ClientSettings when their replacements are
            // parented there.
            if (RealmRenderSettings)
                RealmRenderSettings.transform.parent = null;
            if (BankContourSettings)
                BankContourSettings.transform.parent = null;
            if (BankContourSettingsQuality)
                BankContourSettingsQuality.transform.parent = null;
            if (TerrainMaterialSettings)
                TerrainMaterialSettings.transform.parent = null;
            if (VegetationSettings)
                VegetationSettings.transform.parent = null;
            if (VegetationSettingsQuality)
                VegetationSettingsQuality.transform.parent = null;
            if (ClientCloudShadowSettings)
                ClientCloudShadowSettings.transform.parent = null;
            if (WaterSettings)
                WaterSettings.transform.parent = null;
            if (WaterSettingsQuality)
                WaterSettingsQuality.transform.parent = null;
            if (PathSettingsQuality)
                PathSettingsQuality.transform.parent = null;

            DestroyObject(RealmRenderSettings);
            DestroyObject(BankContourSettings);
            DestroyObject(BankContourSettingsQuality);
            DestroyObject(TerrainMaterialSettings);
            DestroyObject(VegetationSettings);
            DestroyObject(VegetationSettingsQuality);
            DestroyObject(ClientCloudShadowSettings);
            DestroyObject(WaterSettings);
            DestroyObject(WaterSettingsQuality);
            DestroyObject(PathSettingsQuality);
            Resources.UnloadUnusedAssets(); //da problemas con NPE en unity cuando cambio los settings, en el destroy de los renderer

            RealmRenderSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientRenderSettings").GetComponent<ClientRenderSetup>();
            BankContourSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientBankContourSettings").GetComponent<ClientBankContourSetup>();
            BankContourSettingsQuality = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientBankContourSettings" + qualityPostfix).GetComponent<ClientBankContourSetupQuality>();
            TerrainMaterialSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientTerrainMaterial" + terrainPostfix).GetComponent<ClientTerrainMaterialSetup>();
            VegetationSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientVegetationSettings").GetComponent<ClientVegetationSetup>();
            VegetationSettingsQuality = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientVegetationSettings" + qualityPostfix).GetComponent<ClientVegetationSetupQuality>();
            ClientCloudShadowSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientCloudShadowSettings").GetComponent<ClientCloudShadowSetup>();
            PathSettingsQuality = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientPathSettings" + qualityPostfix).GetComponent<ClientPathSetupQuality>();

            TownSettings = new ClientTownLoad(newSeasonType, Client.QualityPostfixString);
            PerimeterSettings = new ClientPerimetersLoad(newSeasonType, Client.QualityPostfixString);
            StructureSettings = new ClientStructuresLoad(newSeasonType, Client.QualityPostfixString);
            // The terrain material is cloned before its shader is swapped, so the loaded asset is
            // not modified.
            if (Client.PlatformQualitySettings.GrassTab) {
                TerrainMaterialSettings.TerrainMaterial = Instantiate(TerrainMaterialSettings.TerrainMaterial) as Material;
                TerrainMaterialSettings.TerrainMaterial.shader = Shader.Find("GALDAVIA/TerrainMultiTexGrass");
            }

            WaterSettings = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientWaterSettings").GetComponent<ClientWaterSetup>();
            PlatformQualitySettings.WaterQualityType waterQualityType = Client.PlatformQualitySettings.WaterQuality;
            string nameExtended = null;
            // Low quality selects the batched low variant and High the medium one. Reflection uses
            // the high variant only when water edges are enabled, otherwise the medium one. Any
            // other value leaves the suffix empty.
            switch (waterQualityType) {
                case PlatformQualitySettings.WaterQualityType.Low:
                    nameExtended = "LQ Batch";
                    break;
                case PlatformQualitySettings.WaterQualityType.High:
                    nameExtended = "MQ";
                    break;
                case PlatformQualitySettings.WaterQualityType.Reflection:
                    nameExtended = Client.PlatformQualitySettings.WaterEdge ? "HQ" : "MQ";
                    break;
            }
            WaterSettingsQuality = CreateResourceGameObject(clientSettings.transform, prefix + "/ClientWaterSettings " + nameExtended).GetComponent<ClientWaterSetupQuality>();


            // Appends the season to each instance name, for example a render settings clone ends
            // with Winter, so the active season can be told apart in the hierarchy.
            RealmRenderSettings.name += (object)newSeasonType;
            BankContourSettings.name += (object)newSeasonType;
            BankContourSettingsQuality.name += (object)newSeasonType;
            TerrainMaterialSettings.name += ((object)newSeasonType).ToString();
            VegetationSettings.name += (object)newSeasonType;
            VegetationSettingsQuality.name += (object)newSeasonType;
            ClientCloudShadowSettings.name += (object)newSeasonType;
            PathSettingsQuality.name += (object)newSeasonType;
            WaterSettings.name += (object)newSeasonType;
            WaterSettingsQuality.name += (object)newSeasonType;





            var borderTop = GameObject.Find("XSeason/Cliffs/Cliffs_left_01/RE_cliff_large_top_02_LQ");
            // This sets the texture on a shared material, so every renderer using that material
            // shows the new border texture.
            borderTop.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", TerrainMaterialSettings.BorderTexture);

            var waterfalls = new[] {
                                       GameObject.Find("XSeason/Cliffs/Cliffs_top_01/Waterfall_Particles"),
                                       GameObject.Find("XSeason/Cliffs/Cliffs_top_02/Waterfall_Particles"),
                                       GameObject.Find("XSeason/Cliffs/Cliffs_top_03/Waterfall_Particles")
                                   };
            foreach (var waterfall in waterfalls) {
                // Waterfall particles are switched off only in winter.
                waterfall.SetActive(newSeasonType != SeasonType.Winter);
            }

            ParticleSystem particlesAutumn = GameObject.Find("XSeason/Particles Autumn").GetComponent<ParticleSystem>();
            ParticleSystem particlesWinter = GameObject.Find("XSeason/Particles Winter").GetComponent<ParticleSystem>();
            // Autumn and winter each play their own particle system and tell the camera its name;
            // winter also sets it as the snow particle. Spring and summer stop and clear both.
            switch (newSeasonType) {
                case SeasonType.Autumn:
                    particlesWinter.Stop();
                    particlesWinter.Clear();
                    particlesAutumn.Play();
                    ClientRealmState.RealmCamera.NameCameraParticle = particlesAutumn.gameObject.name;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;
                case SeasonType.Spring:
                    particlesWinter.Stop();
                    particlesWinter.Clear();
                    particlesAutumn.Stop();
                    particlesAutumn.Clear();
                    ClientRealmState.RealmCamera.NameCameraParticle = string.Empty;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;
                case SeasonType.Summer:
                    particlesWinter.Stop();
                    particlesWinter.Clear();
                    particlesAutumn.Stop();
                    particlesAutumn.Clear();
                    ClientRealmState.RealmCamera.NameCameraParticle = string.Empty;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;
                case SeasonType.Winter:
                    particlesAutumn.Stop();
                    particlesAutumn.Clear();
                    particlesWinter.Play();
                    ClientRealmState.RealmCamera.NameCameraParticle = particlesWinter.gameObject.name;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = particlesWinter.gameObject.name;
                    break;
            }

            // Needs m_seasonLights, which CreateSeasonLights fills when the realm is created, and
            // returns the light of the current season.
            var light = SeasonLightEnable();

            ClientRealmState.RealmCamera.SetSeason(newSeasonType, light.GetComponent<CameraInfo>());
            return light;
        }

        /// <summary>
        /// Loads a prefab from Resources, instantiates it and parents it. The instance keeps
        /// Unity's clone suffix in its name.
        /// </summary>
        private static GameObject CreateResourceGameObject(Transform parent, string resourceName) {
            Object resource = Resources.Load(resourceName);
            GameObject gameObject = (GameObject)Instantiate(resource);
            gameObject.transform.parent = parent;
            return gameObject;
        }
        #endregion

        /// <summary>
        /// Instantiates every season-independent settings prefab, plus the ruined town and
        /// structure loaders, and parents them under ClientSettings. It then applies the terrain
        /// subdivision quality and indexes the particle effects by name. It must run before
        /// anything reads these statics.
        /// </summary>
        public static void CreateSetup() {
            var clientSettings = GameObject.Find("ClientSettings");
            SharedUISettings = ((GameObject)Instantiate(Resources.Load("ClientSharedUISettings"))).GetComponent<ClientSharedUISetup>();
            RealmSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientRealmSettings"))).GetComponent<ClientRealmSetup>();
            RealmUISettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientRealmUISettings"))).GetComponent<ClientRealmUISetup>();
            FireSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientFireSettings"))).GetComponent<ClientFireSetup>();
            ParticleSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientParticleSettings " + (Client.PlatformQualitySettings.RealmHighQualityParticles ? "HQ" : "LQ")))).GetComponent<ClientParticleSetup>();
            CameraSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientCameraSettings"))).GetComponent<ClientCameraSetup>();
            CelebrationSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientCelebrationSettings"))).GetComponent<ClientCelebrationSetup>();
            TerrainSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientTerrainSettings"))).GetComponent<ClientTerrainSetup>();
            CloudSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientCloudSettings"))).GetComponent<ClientCloudSetup>();
            GrassSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientGrassSettings"))).GetComponent<ClientGrassSetup>();
            ClientNaturalFoodSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientNaturalFoodSettings"))).GetComponent<ClientNaturalFoodSetup>();
            MobileSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientMobilesSettings"))).GetComponent<ClientMobilesSetup>();
            HuntingSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientHuntingSettings"))).GetComponent<ClientHuntingSetup>();
            PathSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientPathSettings"))).GetComponent<ClientPathSetup>();
            BoatsSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientBoatsSettings"))).GetComponent<ClientBoatsSetup>();
            WindSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientWindSettings"))).GetComponent<ClientWindSetup>();
            ProgressBarSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientProgressBarSettings"))).GetComponent<ClientProgressBarSetup>();
            CellLevelColorsSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientCellLevelColorsSettings"))).GetComponent<ClientCellLevelColorsSetup>();
            MasterBannerSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientMasterBannerSettings"))).GetComponent<ClientMasterBannerSetup>();
            BurningSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientBurningSettings"))).GetComponent<ClientBurningSetup>();
            WaterfallParticlesSettings = ((GameObject)Instantiate(Resources.Load("Realm/ClientWaterfallParticlesSettings"))).GetComponent<ClientWaterfallParticlesSetup>();

            TownSettingsRuined = new ClientTownLoad("Ruined");
            RuinedStructureSettings = new ClientStructuresLoad("Ruined");
            RealmSettings.gameObject.transform.parent = clientSettings.transform;
            SharedUISettings.gameObject.transform.parent = clientSettings.transform;
            RealmUISettings.gameObject.transform.parent = clientSettings.transform;
            FireSettings.gameObject.transform.parent = clientSettings.transform;
            ParticleSettings.gameObject.transform.parent = clientSettings.transform;
            CameraSettings.gameObject.transform.parent = clientSettings.transform;
            CelebrationSettings.gameObject.transform.parent = clientSettings.transform;
            TerrainSettings.gameObject.transform.parent = clientSettings.transform;
            CloudSettings.gameObject.transform.parent = clientSettings.transform;
            GrassSettings.gameObject.transform.parent = clientSettings.transform;
            ClientNaturalFoodSettings.gameObject.transform.parent = clientSettings.transform;
            MobileSettings.gameObject.transform.parent = clientSettings.transform;
            HuntingSettings.gameObject.transform.parent = clientSettings.transform;
            PathSettings.gameObject.transform.parent = clientSettings.transform;
            BoatsSettings.gameObject.transform.parent = clientSettings.transform;
            WindSettings.gameObject.transform.parent = clientSettings.transform;
            ProgressBarSettings.gameObject.transform.parent = clientSettings.transform;
            CellLevelColorsSettings.gameObject.transform.parent = clientSettings.transform;
            MasterBannerSettings.gameObject.transform.parent = clientSettings.transform;
            BurningSettings.gameObject.transform.parent = clientSettings.transform;
            WaterfallParticlesSettings.gameObject.transform.parent = clientSettings.transform;

            TerrainSettings.CellBorderSubdivisions = Client.PlatformQualitySettings.RealmTerrainSegments;
            ParticleEffectsInfo = new Dictionary<string, ParticleEffectInfo>();
            foreach (var particleEffectInfo in ParticleSettings.ParticleEffectsInfo) {
                ParticleEffectsInfo[particleEffectInfo.Name] = particleEffectInfo;
            }
        }

        private void CreateSeasonLights() {
            float[] multiply = {
                                       Client.PlatformQualitySettings.RealmSummerLightIntensity  ,
                                       Client.PlatformQualitySettings.RealmAutumnLightIntensity  ,
                                       Client.PlatformQualitySettings.RealmWinterLightIntensity  ,
                                       Client.PlatformQualitySettings.RealmSpringLightIntensity
                                      // % de la luz por temporada.
                                   };


            // Only empty slots are filled, so each light's intensity is scaled once even if this
            // runs again. The multiplier order must match the order of SeasonTypeInfo.SeasonNames.
            // A light not found leaves its slot empty, and SeasonLightEnable expects all four to
            // be present.
            for (var n = 0; n < 4; n++) {
                if (m_seasonLights[n] == null) {
                    string directionalLight = "Directional light " + SeasonTypeInfo.SeasonNames[n];
                    GameObject d = GameObject.Find(directionalLight);
                    if (d != null) {
                        var lightToDisable = d.GetComponent<Light>();
                        lightToDisable.intensity *= multiply[n]; //he modifiado la intensidad de la luz manteniendo el total = 1.
                        lightToDisable.enabled = false;
                        m_seasonLights[n] = d;
                    }
                }
            }
        }

        /// <summary>
        /// Disables all four lights and enables the one at the current season's index, with shadows
        /// taken from quality settings. Fog comes from a ClientRenderSetup on the light if it has
        /// one, otherwise from RealmRenderSettings.
        /// </summary>
        private Light SeasonLightEnable() {
            for (var n = 0; n < 4; n++) {
                var lightToDisable = m_seasonLights[n].GetComponent<Light>();
                lightToDisable.enabled = false;
            }
            GameObject obj = m_seasonLights[(int)ClientRealmState.Season];
            var light = obj.GetComponent<Light>();
            light.enabled = true;

            light.shadows = Client.PlatformQualitySettings.RealmShadows;

            var renderSetting = light.GetComponent<ClientRenderSetup>();
            if (renderSetting != null) {
                renderSetting.ApplySettings(Client.PlatformQualitySettings.RealmFog);
            }
            else {
                RealmRenderSettings.ApplySettings(Client.PlatformQualitySettings.RealmFog);
            }


            return light;
        }

        /// <summary>
        /// Builds the hex grid on the region grid, then the realm state. The grid gets a
        /// back-reference to the state because each needs the other. Season lights are prepared
        /// first so a later SetSeason can enable one.
        /// </summary>
        private void CreateRealm(int cellCountX, int cellCountY) {
            CreateSeasonLights();

            ClientHexGrid = new ClientHexGrid(cellCountX, cellCountY, m_regionGrid);

            ClientRealmState = new ClientRealmState(this, ClientHexGrid, m_regionGrid);
            ClientHexGrid.RealmState = ClientRealmState;
            ClientRealmState.RealmCamera.ParticlesDirty = true;

            RealmSound = new RealmSound(gameObject, this);

            if (Client.Instance.ResolutionConfirmRequired)
                ClientRealmState.ShowConfirmResolutionPanel();
        }

        /// <summary>
        /// Only acts in high quality. With two-pass alpha, a shader ending in Cutout is replaced by
        /// the Hidden variant ending in 2Pass: Foo/LeafCutout becomes Hidden/Foo/Leaf2Pass. Without
        /// it, a name ending in 2Pass is mapped to the same name ending in Cutout. The cutoff is
        /// set to 0.5 whenever a shader is switched or already has the target suffix.
        /// </summary>
        private void MaterialSetAlphaMode(Material material) {
            if (Client.PlatformQualitySettings.HighQuality) {
                if (Client.PlatformQualitySettings.Alpha2Passes) {
                    string shaderName = material.shader.name;
                    if (shaderName.Length >= 6 && shaderName.Substring(shaderName.Length - 6, 6) == "Cutout") {
                        shaderName = shaderName.Substring(0, shaderName.Length - 6);
                        Shader shader = Shader.Find("Hidden/" + shaderName + "2Pass");
                        if (shader != null) {
                            material.shader = shader;
                            material.SetFloat("_Cutoff", 0.5f);
                        }
                    }
                    else if (shaderName.Length >= 5 && shaderName.Substring(shaderName.Length - 5, 5) == "2Pass") {
                        material.SetFloat("_Cutoff", 0.5f);
                    }
                }
                else {
                    string shaderName = material.shader.name;
                    if (shaderName.Length >= 5 && shaderName.Substring(shaderName.Length - 5, 5) == "2Pass") {
                        shaderName = shaderName.Substring(0, shaderName.Length - 5);
                        Shader shader = Shader.Find(shaderName + "Cutout");
                        if (shader != null) {
                            material.shader = shader;
                            material.SetFloat("_Cutoff", 0.5f);
                        }
                    }
                    else if (shaderName.Length >= 6 && shaderName.Substring(shaderName.Length - 6, 6) == "Cutout") {
                        material.SetFloat("_Cutoff", 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the object and every descendant whose name contains the text, in depth-first order.
        /// </summary>
        private static void GetObjectsContainsName(GameObject go, string name, ref List<GameObject> objects) {
            if (go.name.Contains(name))
                objects.Add(go);
            foreach (Transform child in go.transform) {
                GetObjectsContainsName(child.gameObject, name, ref objects);
            }
        }
        private void BorderSetQualityMaterials() {
        }

        private void DestroyStepPanel() {
            var stepPanel = ClientComponent.UIRoot.FindIncludingInactive("StepPanel");
            if (stepPanel != null)
                DestroyObject(stepPanel.gameObject);
        }

        /// <summary>
        /// Any open request to the realm address is dropped first. The Connect order then carries
        /// the device, shop, any queued purchase authorization and TWASID, or UNREGISTERED when it
        /// is empty.
        /// </summary>
        private void StartConnectToRealmServer() {
            WebRequest.Disconnect(AckSendReceiveAddress);
            var twuuid = (string.IsNullOrEmpty(TWASID) ? "UNREGISTERED" : TWASID);
            SendClientMessage(RealmClientOrderType.Connect + ";" + ClientDeviceType + ";" + ShopType.GooglePlay + ";" + Shop.ClientShopInfo + ";" + "0" + ";" + Client.Instance.GetPendingQueuedAuthorizationMessage() + ";" + twuuid); 
        }

        private void OnCrossDissolveComplete() {
            ClientRealmState.OnCrossDissolveComplete();
        }

        /// <summary>
        /// Each frame the blend falls by 0.33 times the frame time, so fading from 1 to 0 takes
        /// about three seconds. At 1 or more it is held at 2 until the region grid exists, then
        /// dropped to 1 so the fade starts next frame. Below 0 the texture is freed and the realm
        /// state is notified.
        /// </summary>
        private void CrossDissolve() {
            if (ScreenTexture != null) {
                m_screenTextureBlend -= Time.deltaTime * 0.33f;
                if (m_screenTextureBlend < 0.0f) {
                    ScreenTexture.Release();
                    Destroy(ScreenTexture);
                    m_screenTextureBlend = 0.0f;
                    ScreenTexture = null;
                    m_UITextureScreenBlend.mainTexture = null;
                    m_UITextureScreenBlend.gameObject.SetActive(false);
                    OnCrossDissolveComplete();
                }
                else if (m_screenTextureBlend < 1f) {
                    m_UITextureScreenBlend.alpha = m_screenTextureBlend;
                }
                else if (m_regionGrid == null) {
                    m_screenTextureBlend = 2f;
                }
                else {
                    m_screenTextureBlend = 1f;
                }
            }
        }

        /// <summary>
        /// The first call builds the rendering directly with the new season's light. Later calls
        /// take a screenshot and defer the change to ChangeSeason on the next frame, so the asset
        /// swap happens behind the opaque dissolve.
        /// </summary>
        public void SetSeason(SeasonType season) {
            ClientRealmState.ClearSelection();
            if (RealmWorldRendering == null) {
                ClientRealmState.Season = season;
                var light = CreateSetupSeason(season);
                RealmWorldRendering = new RealmWorldRendering(light, ClientHexGrid, EffectsGroupNode);
            }
            else {
                TakeScreenShot();
                m_pendientChangeSeason = season;
            }
        }

        /// <summary>
        /// Applies a deferred season: it swaps the assets, lights and grid visuals and refreshes
        /// the rendering and burnable displays. The season-change panel is shown on a later frame,
        /// once the screenshot fade has ended, unless the disconnect panel is active.
        /// </summary>
        private void ChangeSeason() {
            if (m_pendientChangeSeason != SeasonType.None) {
                ClientRealmState.Season = m_pendientChangeSeason;
                ClientRealmState.ClearSelection();
                RealmWorldRendering.ClearSeason();
                var light = CreateSetupSeason(m_pendientChangeSeason);
                RealmWorldRendering.ChangeSeason(light);
                ClientHexGrid.ChangeSeason();
                m_pendientChangeSeason = SeasonType.None;
                RealmWorldRendering.Update();
                foreach (var burnableStructure in ClientRealmState.BurnableStructures()) {
                    burnableStructure.CreateDisplay();
                }
                if (ClientRealmState.UIManager.GamePanelManager.ActivePanelType != GamePanelType.DisconnectPanel) {
                    m_pendientShowSeasonPanel = true;
                }
            }
            else if (m_pendientShowSeasonPanel && ScreenTexture == null) {
                m_pendientShowSeasonPanel = false;
                if (ClientRealmState.UIManager.GamePanelManager.IsSeasonPanelVisible)
                    ClientRealmState.UIManager.GamePanelManager.HideCurrentPanel();
                ClientRealmState.UIManager.GamePanelManager.TryShowSeasonChangePanel(ClientRealmState.Season);
            }
        }

        /// <summary>
        /// Coroutine that loads the season's border scene additively, named from the season and
        /// quality suffix, and then applies the border materials.
        /// </summary>
        IEnumerator LoadBorders() {
            var async = Application.LoadLevelAdditiveAsync("RE_" + CurrentSeasonName + "_" + Client.QualityPostfixString);
            yield return async;

            BorderSetQualityMaterials();
        }

        public string CurrentSeasonName {
            get { return SeasonTypeInfo.SeasonName(ClientRealmState.Season); }
        }

        /// <summary>
        /// Created on first use and created again if Unity has destroyed the previous node, for
        /// example after a scene change.
        /// </summary>
        public Transform MobilesGroupNode {
            get {
                if (m_mobilesGroupNode == null)
                    m_mobilesGroupNode = new GameObject("Mobiles").transform;
                return m_mobilesGroupNode;
            }
        }

        public Transform EffectsGroupNode {
            get {
                if (m_effectsGroupNode == null)
                    m_effectsGroupNode = new GameObject("Effects").transform;
                return m_effectsGroupNode;
            }
        }

        public bool IsConstructable(GridCellType cellType) {
            return m_constructables.Contains(cellType);
        }

        /// <summary>
        /// Returns null for a cell type with no upgrade data. The tier must be 0 or 1, because two
        /// costs are stored per type.
        /// </summary>
        public ConstructionCost GetUpgradeCost(GridCellType cellType, int tier) {
            if (!m_upgradeCosts.ContainsKey(cellType))
                return null;
            return m_upgradeCosts[cellType][tier];
        }

        public int GetSpeedupCost(int remainingSeconds) {
            return GetGeneralSpeedCost(false, remainingSeconds);
        }

        public int GetHealingSpeedupCost(int remainingSeconds) {
            return GetGeneralSpeedCost(true, remainingSeconds);
        }

        /// <summary>
        /// Finds the first pair whose seconds reach remainingSeconds, steps back one pair and
        /// interpolates linearly, truncating the result. With pairs (60, 10) and (3600, 100), 1830
        /// seconds gives t = 0.5 and a cost of 55. Times beyond the last pair cost the last pair's
        /// price.
        /// </summary>
        private int GetGeneralSpeedCost(bool forHealing, int remainingSeconds) {
            var speedupCostPair = forHealing ? m_healingSpeedupCosts : m_speedupCosts;
            for (var i = 0; i < speedupCostPair.Length; i++) {
                if (speedupCostPair[i].Seconds >= remainingSeconds) {
                    i = Math.Max(0, i - 1);
                    if (i < speedupCostPair.Length - 1) {
                        var c0 = speedupCostPair[i].Cost;
                        var s0 = speedupCostPair[i].Seconds;
                        var c1 = speedupCostPair[i + 1].Cost;
                        var s1 = speedupCostPair[i + 1].Seconds;
                        var t = ((float)remainingSeconds - s0) / (s1 - s0);
                        return c0 + (int)((c1 - c0) * t);
                    }
                    else
                        return speedupCostPair[i].Cost;
                }
            }

            return speedupCostPair[speedupCostPair.Length - 1].Cost;
        }

        /// <summary>
        /// Returns 0 for an unknown cell type. Otherwise it reads the [tier, season] entry for the
        /// current season.
        /// </summary>
        public int GetConstructionSeconds(GridCellType cellType, int tier) {
            if (!m_constructionTimes.ContainsKey(cellType))
                return 0;
            var ret = m_constructionTimes[cellType][tier, (int)ClientRealmState.Season];
            return ret;
        }

        /// <summary>
        /// Uses dictionary indexers, so an unknown mobile or action throws instead of returning a
        /// default.
        /// </summary>
        public int TierCollectionValue(MobileType producerType, GrazerActionType actionType, int collectorTier) {
            return m_mobileProducersCollectableTierValues[producerType][actionType][collectorTier];
        }

        /// <summary>
        /// A rushed collection always yields 1. Otherwise the structure's tier value is used, and
        /// an unknown type throws.
        /// </summary>
        public int TierCollectionValue(GridCellType producerType, int collectorTier, bool rushed) {
            if (rushed) return 1;
            return m_producersCollectableTierValues[producerType][collectorTier];
        }

        public int TierExtractionValue(GridCellType producerType, int extractorTier, ResourceType resource = ResourceType.Count) {
            return m_producersExtractableTierValues[producerType][extractorTier];
        }

		public ConstructionCost GetConstructionCost(GridCellType cellType) {
			if (!m_constructionCosts.ContainsKey(cellType))
				return null;
			return m_constructionCosts[cellType];
		}

        public ConstructionCost GetConstructionCost(MobileType mobileType) {
            if (!m_mobileCosts.ContainsKey(mobileType))
                return null;
            return m_mobileCosts[mobileType];
        }

        public float GetDemolishTimeFactor(bool ruined) {
            return ruined ? m_demolishRuinedTimeFactor : m_demolishNormalTimeFactor;
        }

        public override void GlobalOnButtonClicked(UIButton button) {
            if (ClientRealmState != null)
                ClientRealmState.GlobalOnButtonClicked(button);
        }

        public void ClearFingerHeldCell() {
            m_fingerHeldCell = null;
            m_fingerHeldTime = 0f;
        }

        /// <summary>
        /// Returns the cell under the finger and how long it has been held. During the tutorial
        /// both are suppressed unless the tutorial is waiting for a long press.
        /// </summary>
        public ClientGridCell FingerHeldCell(out float timeHeld) {
            timeHeld = m_fingerHeldCell != null ? Time.time - m_fingerHeldTime : 0;
            if (ClientRealmState.TutorialActive) {
                if (!ClientRealmState.ClientRealmTutorial.IsWaitingFingerHeld) {
                    timeHeld = 0;
                    return null;
                }
            }

            return m_fingerHeldCell;
        }

        /// <summary>
        /// Cancels any pending duel search, then releases the camera, season root, flag texture,
        /// rendering, grid and the static settings. Nulling the statics lets a later CreateSetup
        /// rebuild them cleanly. The base class is torn down last.
        /// </summary>
        public override void Destroy() {
            if (ClientRealmState != null) {
                if (ClientRealmState.HasActiveOpponentSearch) {
                    ClientRealmState.HasActiveOpponentSearch = false;
                    ClientRealmState.IssueOrderDuelRequestCancel();
                }
                ClientRealmState.RealmCamera.Destroy();
            }

            var seasonRoot = GameObject.Find("Season");
            if (seasonRoot) {
                DestroyObject(seasonRoot);
            }

            // clear and destroy flag texture
            RealmSettings.CrestFlagsMaterial.SetTexture("_MainTex", null);
            if (m_flagRenderTexture != null) {
                CrestGenerator.Destroy();
                DynamicTextureManager.DestroyTexture(m_flagRenderTexture);
                m_flagRenderTexture = null;
            }


            // clear and destroy pixler filter texture
            HighlightRenderer.Destroy();

            if (RealmWorldRendering != null) {
                RealmWorldRendering.Destroy();
                RealmWorldRendering = null;
            }

            if (m_regionGrid != null) {
                m_regionGrid.Destroy();
                m_regionGrid = null;
            }

            if (BankContourSettingsQuality != null) {
                Destroy(BankContourSettingsQuality);
                BankContourSettingsQuality = null;
            }
            if (RealmSettings != null) {
                Destroy(RealmSettings);
                RealmSettings = null;
            }
            if (RealmRenderSettings != null) {
                Destroy(RealmRenderSettings);
                RealmRenderSettings = null;
            }
            if (VegetationSettings != null) {
                Destroy(VegetationSettings);
                VegetationSettings = null;
            }
            if (VegetationSettingsQuality != null) {
                Destroy(VegetationSettingsQuality);
                VegetationSettingsQuality = null;
            }
            if (FireSettings != null) {
                Destroy(FireSettings);
                FireSettings = null;
            }
            if (ParticleSettings != null) {
                Destroy(ParticleSettings);
                ParticleSettings = null;
            }

            if (ParticleEffectsInfo != null) {
                ParticleEffectsInfo.Clear();
                ParticleEffectsInfo = null;
            }

            if (TerrainSettings != null) {
                Destroy(TerrainSettings);
                TerrainSettings = null;
            }
            if (TerrainMaterialSettings != null) {
                Destroy(TerrainMaterialSettings);
                TerrainMaterialSettings = null;
            }
            if (ClientRealmState != null)
                ClientRealmState.UIManager.SelectionHighlight.Destroy();


            if (CelebrationSettings != null) {
                Destroy(CelebrationSettings);
                CelebrationSettings = null;
            }
            Destroy(FireSettings);
            FireSettings = null;
            Destroy(RealmUISettings);
            RealmUISettings = null;
			Destroy(ClientCloudShadowSettings);
			ClientCloudShadowSettings = null;
            Destroy(WaterSettings);
            WaterSettings = null;
            Destroy(WaterSettingsQuality);
            WaterSettingsQuality = null;
            Destroy(CameraSettings);
            CameraSettings = null;
            Destroy(CloudSettings);
            CloudSettings = null;
            Destroy(MobileSettings);
            MobileSettings = null;
            Destroy(HuntingSettings);
            HuntingSettings = null;
            TownSettings = null;
            TownSettingsRuined = null;
            StructureSettings = null;
            RuinedStructureSettings = null;
            PerimeterSettings = null;
            Destroy(PathSettings);
            PathSettings = null;
            Destroy(PathSettingsQuality);
            PathSettingsQuality = null;
            Destroy(BoatsSettings);
            BoatsSettings = null;
            Destroy(BankContourSettings);
            BankContourSettings = null;
            Destroy(BankContourSettingsQuality);
            BankContourSettingsQuality = null;
            Destroy(GrassSettings);
            GrassSettings = null;
            Destroy(ClientNaturalFoodSettings);
            ClientNaturalFoodSettings = null;
            Destroy(WindSettings);
            WindSettings = null;
            if (MasterBannerSettings != null) {
                Destroy(MasterBannerSettings);
                MasterBannerSettings = null;
            }
            if (BurningSettings != null) {
                Destroy(BurningSettings);
                BurningSettings = null;
            }
            if (WaterfallParticlesSettings != null) {
                Destroy(WaterfallParticlesSettings);
                WaterfallParticlesSettings = null;
            }

            if (RealmSound != null)
                RealmSound.Release();

            base.Destroy();
        }

        /// <summary>
        /// Uses the battlefield and server address stored by StartPvPBattle. It drops all open
        /// requests and resets the acknowledgement state before scheduling the transition.
        /// </summary>
        public void LoadPvPBattleLevel() {
            m_battleIsPVP = true;
            WebRequest.DisconnectAll();
            ResetAcksendReceive();
            LoadBattleLevel();
        }

        /// <summary>
        /// Regaining focus opens a short window in which server errors are treated as transient,
        /// and it schedules a connection check for the next frame.
        /// </summary>
        public void OnApplicationFocus(bool focus) {
            if (focus) {
                m_ignoreServerConnectionErrorTimestamp = TimeHelpers.GetUnixTime() + IgnoreServerConnectionErrorTimeout;
                m_checkConnectionStatus = true;
            }
        }
        #endregion

        /// <summary>
        /// One point of a speedup price curve: the remaining time in seconds and its cost.
        /// </summary>
        private class SpeedupCostPair {
            public int Seconds;
            public int Cost;
        }
    }
}
