/*
 * Stores each remembered value under its own PlayerPrefs key that starts with "Profile.". A key
 * that was never written reads back as an empty string or zero, and booleans are stored as 1 or 0.
 * The registered user name, the password and the remember-me flag have no setters: SetLoginData
 * writes all three together, and ClearRememberedUserAccount resets the last two. The intro and
 * camera keys include the user name, so each account on one install keeps its own values.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// What the client remembers between runs, kept in the engine's PlayerPrefs. The password is
    /// kept encrypted with this install's key.
    /// </summary>
    public static class ClientProfile
    {
        /// <summary>
        /// The Password getter, SetLoginData and ClearRememberedUserAccount all use this one key.
        /// </summary>
        private const string PasswordKey = "Profile.Password";

        public static string LastSession
        {
            get { return PlayerPrefs.GetString("Profile.LastSession", string.Empty); }
            set { PlayerPrefs.SetString("Profile.LastSession", value); }
        }

        public static string TrialUserName
        {
            get { return PlayerPrefs.GetString("Profile.TrialUserName", string.Empty); }
            set { PlayerPrefs.SetString("Profile.TrialUserName", value); }
        }

        public static bool IsTrialUser
        {
            // Any stored value other than zero reads as true, while the setter only ever writes 1
            // or 0.
            get { return PlayerPrefs.GetInt("Profile.IsTrialUser", 0) != 0; }
            set { PlayerPrefs.SetInt("Profile.IsTrialUser", value ? 1 : 0); }
        }

        public static string TrialUserLordName
        {
            get { return PlayerPrefs.GetString("Profile.TrialUserLordName", string.Empty); }
            set { PlayerPrefs.SetString("Profile.TrialUserLordName", value); }
        }

        public static string RegisteredUserName
        {
            get { return PlayerPrefs.GetString("Profile.RegisteredUserName", string.Empty); }
        }

        public static string Password
        {
            get
            {
                // An empty stored value skips decryption and reads as an empty password.
                // SetLoginData stores an empty value for an empty password, and
                // ClearRememberedUserAccount does the same.
                string encrypted = PlayerPrefs.GetString(PasswordKey, string.Empty);
                return encrypted == string.Empty ? string.Empty : Encryption.DecryptString(encrypted);
            }
        }

        public static bool RememberMe
        {
            get { return PlayerPrefs.GetInt("Profile.RememberMe", 0) != 0; }
        }

        public static bool StartPanelIsLogin
        {
            get { return PlayerPrefs.GetInt("Profile.StartPanelIsLogin", 0) != 0; }
            set { PlayerPrefs.SetInt("Profile.StartPanelIsLogin", value ? 1 : 0); }
        }

        public static string AuthRefreshToken
        {
            get { return PlayerPrefs.GetString("Profile.AuthRefreshToken", string.Empty); }
            set { PlayerPrefs.SetString("Profile.AuthRefreshToken", value); }
        }

        public static string AuthUserToken
        {
            get { return PlayerPrefs.GetString("Profile.AuthUserToken", string.Empty); }
            set { PlayerPrefs.SetString("Profile.AuthUserToken", value); }
        }

        /// <summary>
        /// Unix time in seconds.
        /// </summary>
        public static int AuthAccessTokenExpiry
        {
            // Reads 0 when never stored and after ClearRememberedUserAccount.
            get { return PlayerPrefs.GetInt("Profile.AuthAccessTokenExpiry", 0); }
            set { PlayerPrefs.SetInt("Profile.AuthAccessTokenExpiry", value); }
        }

        public static int AuthRefreshTokenExpiry
        {
            // Also reads 0 when never stored, and ClearRememberedUserAccount resets it to 0.
            get { return PlayerPrefs.GetInt("Profile.AuthRefreshTokenExpiry", 0); }
            set { PlayerPrefs.SetInt("Profile.AuthRefreshTokenExpiry", value); }
        }

        public static int BenchmarkFPS
        {
            // Reads 0 until a value has been stored.
            get { return PlayerPrefs.GetInt("Profile.BenchmarkFPS", 0); }
            set { PlayerPrefs.SetInt("Profile.BenchmarkFPS", value); }
        }

        public static int RealmQuestFocusIndex
        {
            // Reads index 0 when nothing has been stored.
            get { return PlayerPrefs.GetInt("Profile.RealmQuestFocusIndex", 0); }
            set { PlayerPrefs.SetInt("Profile.RealmQuestFocusIndex", value); }
        }

        /// <summary>
        /// An empty password is kept as nothing at all.
        /// </summary>
        public static void SetLoginData(string userName, string password, bool rememberMe)
        {
            PlayerPrefs.SetString("Profile.RegisteredUserName", userName);
            PlayerPrefs.SetString(PasswordKey, string.IsNullOrEmpty(password) ? string.Empty : Encryption.EncryptString(password));
            // The remember-me flag is stored exactly as passed. The user name and password are
            // written whatever its value.
            PlayerPrefs.SetInt("Profile.RememberMe", rememberMe ? 1 : 0);
        }

        /// <summary>
        /// Forgets the password and the sign-in tokens; the user name stays for the login form.
        /// </summary>
        public static void ClearRememberedUserAccount()
        {
            // Password has no setter, so its key is emptied directly, and the getter then reads it
            // as no password.
            PlayerPrefs.SetString(PasswordKey, string.Empty);
            PlayerPrefs.SetInt("Profile.RememberMe", 0);
            AuthRefreshToken = string.Empty;
            AuthUserToken = string.Empty;
            AuthAccessTokenExpiry = 0;
            AuthRefreshTokenExpiry = 0;
        }

        public static void ClearTrialData()
        {
            // Puts the three trial values back to what they read as before anything was stored.
            TrialUserName = string.Empty;
            TrialUserLordName = string.Empty;
            IsTrialUser = false;
        }

        public static bool GetHasSeenIntro(string userName)
        {
            // The key ends with the user name, so each name has its own flag. A name that was
            // never marked reads 0, which is false.
            return PlayerPrefs.GetInt("Profile.HasSeenIntro." + userName, 0) != 0;
        }

        public static void SetHasSeenIntro(string userName)
        {
            // Only ever sets the flag; nothing in this class clears it.
            PlayerPrefs.SetInt("Profile.HasSeenIntro." + userName, 1);
        }

        public static bool HasRealmCameraInfo(string userName)
        {
            // Checks only the zoom key, because SetRealmCameraInfo writes the three coordinates
            // and the zoom together.
            return PlayerPrefs.HasKey("Profile.RealmCamera." + userName + ".Zoom");
        }

        public static void GetRealmCameraInfo(string userName, out Vector3 position, out float zoom)
        {
            string key = "Profile.RealmCamera." + userName;
            // Missing keys read as 0, so without HasRealmCameraInfo a camera stored at the origin
            // looks the same as no stored camera.
            position = new Vector3(PlayerPrefs.GetFloat(key + ".X"), PlayerPrefs.GetFloat(key + ".Y"), PlayerPrefs.GetFloat(key + ".Z"));
            zoom = PlayerPrefs.GetFloat(key + ".Zoom");
        }

        public static void SetRealmCameraInfo(string userName, Vector3 position, float zoom)
        {
            string key = "Profile.RealmCamera." + userName;
            // Each coordinate gets its own float key, because PlayerPrefs stores only ints, floats
            // and strings.
            PlayerPrefs.SetFloat(key + ".X", position.x);
            PlayerPrefs.SetFloat(key + ".Y", position.y);
            PlayerPrefs.SetFloat(key + ".Z", position.z);
            PlayerPrefs.SetFloat(key + ".Zoom", zoom);
        }
    }
}
