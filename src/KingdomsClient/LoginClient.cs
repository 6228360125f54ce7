using System;
using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Base of the account and login server clients. Every request runs in the background and
    /// leaves one LoginCallResult behind, which the scene picks up by calling Update each frame.
    /// </summary>
    public abstract class LoginClient
    {
        /// <summary>
        /// None is 0, so a result nobody has given an operation reads as None.
        /// </summary>
        public enum OperationType
        {
            None,
            Login,
            Register,
            ResendActivationEmail,
            RefreshToken,
            Validate,
            RefreshSession,
            StartTrial,
            ContinueTrial,
            GetRealmServerAddress,
            GetBattleServerAddress,
            Link
        }

        /// <summary>
        /// Unknown is 0, so a result is a failure until a request sets Success.
        /// </summary>
        public enum ReturnCode
        {
            Unknown,
            Success,
            TimeOut
        }

        public class LoginCallResult
        {
            public OperationType LastOperation;
            public ReturnCode Result;
            public string ReturnValue;
            public string RawOutputValue;

            protected List<LocalizedStringID> m_localizedErrorStrings = new List<LocalizedStringID>();

            public LoginCallResult()
            {
            }

            /// <summary>
            /// A disabled account is one whose e-mail address has not been verified yet.
            /// </summary>
            public bool IsUserDisabled
            {
                get
                {
                    return m_localizedErrorStrings.Contains(LocalizedStringID.Login_Message_Resp_UserIsDisabled)
                        || m_localizedErrorStrings.Contains(LocalizedStringID.Login_Message_Resp_not_active);
                }
            }

            public void AddErrorID(LocalizedStringID errorID)
            {
                if (!m_localizedErrorStrings.Contains(errorID))
                {
                    m_localizedErrorStrings.Add(errorID);
                }
            }

            /// <summary>
            /// A failure that named no error reads as the unknown error.
            /// </summary>
            public LocalizedStringID[] GetErrorMessages()
            {
                if (m_localizedErrorStrings.Count == 0)
                {
                    return new[] { LocalizedStringID.Login_Message_UnknownError };
                }

                return m_localizedErrorStrings.ToArray();
            }

            public LocalizedStringID GetFirstError()
            {
                return GetErrorMessages()[0];
            }

            /// <summary>
            /// The localised errors, one a line.
            /// </summary>
            public string GetErrorMessage(LanguageManager languageManager)
            {
                LocalizedStringID[] errors = GetErrorMessages();
                string[] messages = new string[errors.Length];
                for (int i = 0; i < errors.Length; i++)
                {
                    messages[i] = languageManager.GetLocalizedString(errors[i]);
                }

                return String.Join("\n", messages);
            }
        }

        public abstract void Login(AccountDetails account, bool disableCredentialSave = false);

        public abstract void Register(AccountDetails account);

        public abstract void ResendActivationEmail(string email);

        public abstract void RefreshToken(string refreshToken);

        public abstract void Validate(string token, string session = "");

        public abstract void RefreshSession(string session);

        public abstract void StartTrial();

        public abstract void ContinueTrial(string token);

        public abstract void GetRealmServerAddress(string session);

        public abstract void GetBattleServerAddress(string session);

        public abstract void Link(string session, string token, string guid);

        /// <summary>
        /// Returns the result of the last finished request once, or null while none is waiting.
        /// </summary>
        public abstract LoginCallResult Update();
    }
}
