using System;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The persistent object of the first scene. It outlives every level and keeps what the
    /// scenes share: the settings, the language, the quality, the options, the player's crest and
    /// the purchase authorisation still to be told to the realm server. Its Goto methods ask the
    /// engine for the next level.
    /// </summary>
    public class Client : MonoBehaviour
    {
        private const string QualityKey = "Client.Quality";
        private const string RealmLevel = "Realm";
        private const int CrestTextureSize = 256;

        /// <summary>
        /// Android's memory figure leaves out what the system keeps for itself, so a 1 GB device
        /// reports somewhat under 1024 MB; below three quarters of that it has less than 1 GB.
        /// </summary>
        private const int OneGigMB = 1024;
        private const int UnderOneGigMB = 768;

        public static Client Instance { get; private set; }

        public static readonly ClientSettings ClientSettings = new ClientSettings();

        public static PlatformQualitySettings PlatformQualitySettings { get; private set; }

        /// <summary>
        /// The realm's last picture, shown while reconnecting.
        /// </summary>
        public static RenderTexture TextureReconnect { get; set; }

        public static bool IsAndroid { get { return Application.platform == RuntimePlatform.Android; } }

        public static bool IsIos { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }

        public static bool IsDesktop { get { return !IsAndroid && !IsIos; } }

        public static bool IsOneGigOrLowerAndroidDevice { get { return IsAndroid && SystemInfo.systemMemorySize <= OneGigMB; } }

        public static bool IsLowerThanOneGigAndroidDevice { get { return IsAndroid && SystemInfo.systemMemorySize < UnderOneGigMB; } }

        /// <summary>
        /// Names the quality variant of the realm's levels and resources.
        /// </summary>
        public static string QualityPostfixString { get { return PlatformQualitySettings.HighQuality ? "HQ" : "LQ"; } }

        private LanguageManager m_languageManager;
        private OptionsSettings m_optionsSettings;
        private OptionsSettings m_unconfirmedResolutionRevert;
        private CrestConfig m_clientCrestConfig;
        private TransactionAuthorizationType m_pendingAuthorization = TransactionAuthorizationType.None;

        /// <summary>
        /// Made on first use: it sets the sound engine's language as it starts.
        /// </summary>
        public LanguageManager LanguageManager
        {
            get
            {
                if (m_languageManager == null)
                {
                    m_languageManager = new LanguageManager((Language)m_optionsSettings.LanguageIndex, null);
                }

                return m_languageManager;
            }
        }

        public ClientComponent ActiveComponent { get; set; }

        public bool IsTrialUser { get { return ClientProfile.IsTrialUser; } set { ClientProfile.IsTrialUser = value; } }

        public string UserName { get { return IsTrialUser ? ClientProfile.TrialUserName : ClientProfile.RegisteredUserName; } }

        /// <summary>
        /// Set while a new screen resolution waits for the player to keep it.
        /// </summary>
        public bool ResolutionConfirmRequired { get; private set; }

        public RenderTexture ClientCrestBannerTexture { get; private set; }
        public RenderTexture ClientCrestRoundShieldTexture { get; private set; }
        public RenderTexture ClientCrestKiteShieldTexture { get; private set; }

        /// <summary>
        /// The options in use, the quality among them. A new language, quality or window size
        /// reloads the scene; a new window size waits for the player to keep it.
        /// </summary>
        public OptionsSettings OptionsSettings
        {
            get
            {
                OptionsSettings settings = m_optionsSettings;
                settings.QualityIndex = QualityIndex(ClientSettings.Quality);
                return settings;
            }
            set
            {
                OptionsSettings previous = OptionsSettings;
                m_optionsSettings = value;
                SaveOptionsSettings();

                SoundEngine.SetListenerMusicPercent(value.MusicPercent);
                SoundEngine.SetListenerSoundPercent(value.SoundPercent);
                QualitySettings.vSyncCount = value.VSync ? 1 : 0;

                bool reload = false;
                if (value.LanguageIndex != previous.LanguageIndex)
                {
                    LanguageManager.Language = (Language)value.LanguageIndex;
                    reload = true;
                }

                if (value.QualityIndex != previous.QualityIndex)
                {
                    SetQuality(QualityOfIndex(value.QualityIndex));
                    reload = true;
                }

                if (value.ResolutionIndex != previous.ResolutionIndex || value.FullScreen != previous.FullScreen)
                {
                    m_unconfirmedResolutionRevert = previous;
                    ApplyResolution(value);
                    ResolutionConfirmRequired = true;
                    reload = true;
                }

                if (reload && ActiveComponent != null)
                {
                    ActiveComponent.ReloadScene = true;
                }
            }
        }

        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath + "/";
        }

        public void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            ClientSettings.Quality = (QualityType)PlayerPrefs.GetInt(QualityKey, (int)QualityType.Default);
            m_optionsSettings = new OptionsSettings(
                PlayerPrefs.GetInt("Options.LanguageIndex", (int)Language.English),
                0,
                PlayerPrefs.GetInt("Options.ResolutionIndex", Math.Max(0, Array.FindIndex(Resolution.ResolutionInfos, r => r.width == Screen.width && r.height == Screen.height))),
                PlayerPrefs.GetInt("Options.MusicPercent", 100),
                PlayerPrefs.GetInt("Options.SoundPercent", 100),
                PlayerPrefs.GetInt("Options.FullScreen", Screen.fullScreen ? 1 : 0) != 0,
                PlayerPrefs.GetInt("Options.VSync", 1) != 0);
            SoundEngine.SetListenerMusicPercent(m_optionsSettings.MusicPercent);
            SoundEngine.SetListenerSoundPercent(m_optionsSettings.SoundPercent);
            QualitySettings.vSyncCount = m_optionsSettings.VSync ? 1 : 0;
        }

        /// <summary>
        /// On Android the expansion files are checked before the login; elsewhere the splash
        /// leads to it.
        /// </summary>
        public void Start()
        {
            Application.LoadLevel(IsAndroid ? "EnsureGooglePlayOBBs" : "Splash");
        }

        public void GotoLogin()
        {
            Application.LoadLevel("Login");
        }

        public void GotoIntro()
        {
            Application.LoadLevel("Intro");
        }

        /// <summary>
        /// The realm's level, or the given one (a realm level reloading itself).
        /// </summary>
        public void GotoRealm(string level = null)
        {
            Application.LoadLevel(level ?? RealmLevel);
        }

        /// <summary>
        /// A battle's level is its battlefield's scene in the realm's season, such as
        /// BA_woodland_winter.
        /// </summary>
        public void GotoBattle(BattlefieldType battlefield, SeasonType season)
        {
            Application.LoadLevel("BA_" + BattlefieldTypeInfo.SceneName(battlefield) + "_" + SeasonTypeInfo.SeasonName(season));
        }

        /// <summary>
        /// Default stands for the platform's own tier: an iPad's by its generation, High on the
        /// others (Android picks its tier with the benchmark instead).
        /// </summary>
        public void SetQuality(QualityType quality)
        {
            if (quality == QualityType.Default)
            {
                quality = IsIos ? IPadQuality() : IsAndroid ? QualityType.Android1High : QualityType.Windows1High;
            }

            ClientSettings.Quality = quality;
            PlatformQualitySettings = new PlatformQualitySettings(quality);
            PlayerPrefs.SetInt(QualityKey, (int)quality);
        }

        public void ConfirmResolutionChanges()
        {
            ResolutionConfirmRequired = false;
        }

        public void RevertResolutionChanges()
        {
            ResolutionConfirmRequired = false;
            m_optionsSettings.ResolutionIndex = m_unconfirmedResolutionRevert.ResolutionIndex;
            m_optionsSettings.FullScreen = m_unconfirmedResolutionRevert.FullScreen;
            SaveOptionsSettings();
            ApplyResolution(m_optionsSettings);
            if (ActiveComponent != null)
            {
                ActiveComponent.ReloadScene = true;
            }
        }

        /// <summary>
        /// Every button click, for the scene that is running.
        /// </summary>
        public void GlobalOnButtonClicked(UIButton button)
        {
            if (ActiveComponent != null)
            {
                ActiveComponent.GlobalOnButtonClicked(button);
            }
        }

        /// <summary>
        /// Draws the player's crest as a banner, a round shield and a kite shield.
        /// </summary>
        public void CreateClientCrestTexture(CrestConfig crestConfig)
        {
            m_clientCrestConfig = crestConfig;
            if (ClientCrestBannerTexture == null)
            {
                ClientCrestBannerTexture = CrestGenerator.CreateRenderTexture(CrestTextureSize, CrestTextureSize, true);
                ClientCrestRoundShieldTexture = CrestGenerator.CreateRenderTexture(CrestTextureSize, CrestTextureSize, true);
                ClientCrestKiteShieldTexture = CrestGenerator.CreateRenderTexture(CrestTextureSize, CrestTextureSize, true);
            }

            RenderClientCrest();
        }

        /// <summary>
        /// A render texture loses what was drawn on it when the graphics device lets it go; the
        /// crest is drawn again before it is shown.
        /// </summary>
        public void CrestClientCrestCheck()
        {
            if (m_clientCrestConfig != null && (!ClientCrestBannerTexture.IsCreated() || !ClientCrestRoundShieldTexture.IsCreated() || !ClientCrestKiteShieldTexture.IsCreated()))
            {
                RenderClientCrest();
            }
        }

        /// <summary>
        /// Keeps a purchase authorisation that could not be sent, for the next connect order; None
        /// clears it.
        /// </summary>
        public void QueueTransactionAuthorizationMessage(TransactionAuthorizationType authorization)
        {
            m_pendingAuthorization = authorization;
        }

        public string GetPendingQueuedAuthorizationMessage()
        {
            return m_pendingAuthorization.ToString();
        }

        private void RenderClientCrest()
        {
            ClientCrestBannerTexture.Create();
            ClientCrestRoundShieldTexture.Create();
            ClientCrestKiteShieldTexture.Create();
            CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_clientCrestConfig.AttributeValues, ClientCrestBannerTexture, false);
            CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, m_clientCrestConfig.AttributeValues, ClientCrestRoundShieldTexture, false);
            CrestGenerator.RenderCrest(CrestPreviewType.KiteShield, m_clientCrestConfig.AttributeValues, ClientCrestKiteShieldTexture, false);
        }

        private void SaveOptionsSettings()
        {
            PlayerPrefs.SetInt("Options.LanguageIndex", m_optionsSettings.LanguageIndex);
            PlayerPrefs.SetInt("Options.ResolutionIndex", m_optionsSettings.ResolutionIndex);
            PlayerPrefs.SetInt("Options.MusicPercent", m_optionsSettings.MusicPercent);
            PlayerPrefs.SetInt("Options.SoundPercent", m_optionsSettings.SoundPercent);
            PlayerPrefs.SetInt("Options.FullScreen", m_optionsSettings.FullScreen ? 1 : 0);
            PlayerPrefs.SetInt("Options.VSync", m_optionsSettings.VSync ? 1 : 0);
        }

        private static void ApplyResolution(OptionsSettings settings)
        {
            UnityEngine.Resolution resolution = Resolution.ResolutionInfos[settings.ResolutionIndex];
            Screen.SetResolution(resolution.width, resolution.height, settings.FullScreen);
        }

        /// <summary>
        /// The options' quality index runs from very low (0) to very high (4); the tiers the other
        /// way. The iPad tiers keep their own (the options hide the row for them).
        /// </summary>
        private static int QualityIndex(QualityType quality)
        {
            if (quality.IsWindows())
            {
                return QualityType.Windows4VeryLow - quality;
            }

            if (quality >= QualityType.Android0VeryHigh && quality <= QualityType.Android4VeryLow)
            {
                return QualityType.Android4VeryLow - quality;
            }

            return 0;
        }

        private static QualityType QualityOfIndex(int index)
        {
            return (IsDesktop ? QualityType.Windows4VeryLow : QualityType.Android4VeryLow) - index;
        }

        /// <summary>
        /// The iPad's generation from its model name ("iPad4,1"), kept within the tiers there are.
        /// </summary>
        private static QualityType IPadQuality()
        {
            string model = SystemInfo.deviceModel;
            int generation;
            if (!model.StartsWith("iPad") || !int.TryParse(model.Substring(4).Split(',')[0], out generation))
            {
                return QualityType.iPad6;
            }

            return QualityType.iPad2 + Mathf.Clamp(generation - 2, 0, QualityType.iPad6 - QualityType.iPad2);
        }
    }
}
