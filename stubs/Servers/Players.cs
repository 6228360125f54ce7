// Stand-in for the game's account and session store (not the real one): players, accounts and the
// sessions and tokens the stand-in servers issued, kept in memory for the life of the program.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Servers
{
    public sealed class Players
    {
        public const int AccessTokenSeconds = 3600;
        public const int RefreshTokenSeconds = 30 * 24 * 3600;

        public sealed class Player
        {
            public string Name;
            public bool IsTrial;
            /// <summary>The account the player was linked to; a linked trial can no longer be continued.</summary>
            public Account Account;
        }

        public sealed class Account
        {
            public string Email;
            public string Password;
            public string Guid;
            public bool AcceptsMarketing;
            public string Source;
            public Player Player;
        }

        sealed class Token
        {
            public Account Account;
            public DateTime Expiry;
        }

        readonly Dictionary<string, Player> m_sessions = new Dictionary<string, Player>();
        /// <summary>Sessions of newly registered trials whose realm has not been connected yet.</summary>
        readonly HashSet<string> m_newTrialSessions = new HashSet<string>();
        readonly Dictionary<string, Player> m_trials = new Dictionary<string, Player>();
        readonly Dictionary<string, Account> m_accountsByEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Token> m_accessTokens = new Dictionary<string, Token>();
        readonly Dictionary<string, Token> m_refreshTokens = new Dictionary<string, Token>();

        public static string NewKey()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        public string NewTrial()
        {
            lock (this)
            {
                var player = new Player { Name = "trial_" + NewKey().Substring(0, 12), IsTrial = true };
                m_trials.Add(player.Name, player);
                return player.Name;
            }
        }

        public Player FindTrial(string name)
        {
            lock (this)
            {
                Player player;
                return name != null && m_trials.TryGetValue(name, out player) ? player : null;
            }
        }

        public string OpenSession(Player player, bool newTrial = false)
        {
            lock (this)
            {
                var session = NewKey();
                m_sessions.Add(session, player);
                if (newTrial)
                    m_newTrialSessions.Add(session);
                return session;
            }
        }

        public Player FindSession(string session)
        {
            lock (this)
            {
                Player player;
                return session != null && m_sessions.TryGetValue(session, out player) ? player : null;
            }
        }

        /// <summary>True for a new trial's session at its first realm connection only.</summary>
        public bool TakeNewTrialSession(string session)
        {
            lock (this)
                return m_newTrialSessions.Remove(session);
        }

        public Account FindAccount(string email)
        {
            lock (this)
            {
                Account account;
                return email != null && m_accountsByEmail.TryGetValue(email, out account) ? account : null;
            }
        }

        public Account FindAccountByGuid(string guid)
        {
            lock (this)
            {
                foreach (var account in m_accountsByEmail.Values)
                    if (account.Guid == guid)
                        return account;
                return null;
            }
        }

        public Account Register(string email, string password, bool acceptsMarketing, string source)
        {
            lock (this)
            {
                var account = new Account { Email = email, Password = password, Guid = Guid.NewGuid().ToString(), AcceptsMarketing = acceptsMarketing, Source = source };
                m_accountsByEmail.Add(email, account);
                return account;
            }
        }

        /// <summary>Issues an access token and a refresh token for the account.</summary>
        public void IssueTokens(Account account, out string accessToken, out string refreshToken)
        {
            lock (this)
            {
                accessToken = NewKey();
                refreshToken = NewKey();
                m_accessTokens.Add(accessToken, new Token { Account = account, Expiry = DateTime.UtcNow.AddSeconds(AccessTokenSeconds) });
                m_refreshTokens.Add(refreshToken, new Token { Account = account, Expiry = DateTime.UtcNow.AddSeconds(RefreshTokenSeconds) });
            }
        }

        public Account FindByAccessToken(string token)
        {
            return Find(m_accessTokens, token, false);
        }

        /// <summary>A refresh token is used once: it is spent when found.</summary>
        public Account SpendRefreshToken(string token)
        {
            return Find(m_refreshTokens, token, true);
        }

        Account Find(Dictionary<string, Token> tokens, string key, bool remove)
        {
            lock (this)
            {
                Token token;
                if (key == null || !tokens.TryGetValue(key, out token) || token.Expiry < DateTime.UtcNow)
                    return null;
                if (remove)
                    tokens.Remove(key);
                return token.Account;
            }
        }
    }
}
