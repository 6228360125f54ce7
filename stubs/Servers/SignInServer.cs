// Stand-in for the game's sign-in (account) server (not the real server): auth/login, auth/register,
// auth/refresh/<token>, auth/resend_activation/<email>, with the XML bodies BELLATIALoginClient sends
// and parses; accounts are kept in memory and are active from registration on. Failures are a 4xx
// reply with <errors>CODE</errors>, shown by the client as Login_Message_Resp_CODE.
using System;
using System.Xml;

namespace Servers
{
    public sealed class SignInServer
    {
        readonly Players m_players;

        public SignInServer(Players players)
        {
            m_players = players;
        }

        public void Handle(HttpStandIn.Request request, HttpStandIn.Connection connection)
        {
            string reply;
            int status = Answer(request, out reply);
            connection.Reply(status, status == 200 ? "<response>" + reply + "</response>" : "<errors>" + reply + "</errors>", "application/xml");
        }

        int Answer(HttpStandIn.Request request, out string reply)
        {
            string access;
            string refresh;
            var path = request.Path;
            if (path.EndsWith("/auth/login") || path.EndsWith("/auth/register"))
            {
                XmlDocument document = new XmlDocument();
                try { document.LoadXml(request.Body); }
                catch (XmlException) { reply = "GeneralXmlError"; return 400; }
                var email = Field(document, "email");
                var password = Field(document, "password");
                var account = m_players.FindAccount(email);
                if (path.EndsWith("/auth/login"))
                {
                    if (account == null || account.Password != password)
                    {
                        reply = "BadCredentials";
                        return 401;
                    }
                    m_players.IssueTokens(account, out access, out refresh);
                    reply = "<access_token>" + access + "</access_token><refresh_token>" + refresh + "</refresh_token><expires_in_access>" + Players.AccessTokenSeconds
                        + "</expires_in_access><expires_in_refresh>" + Players.RefreshTokenSeconds + "</expires_in_refresh>";
                    return 200;
                }
                reply = email.Length == 0 ? "email__required" : !email.Contains("@") ? "email__invalid" : password.Length == 0 ? "password__required"
                    : account != null ? "user_exists" : null;
                if (reply != null)
                    return 422;
                bool acceptsMarketing;
                bool.TryParse(Field(document, "accepts_marketing"), out acceptsMarketing);
                reply = "<user_id>" + m_players.Register(email, password, acceptsMarketing, Field(document, "source")).Guid + "</user_id>";
                return 200;
            }
            var refreshAt = path.IndexOf("/auth/refresh/", StringComparison.Ordinal);
            if (refreshAt >= 0)
            {
                var refreshed = m_players.SpendRefreshToken(path.Substring(refreshAt + 14));
                if (refreshed == null)
                {
                    reply = "unauthorized";
                    return 401;
                }
                m_players.IssueTokens(refreshed, out access, out refresh);
                reply = "<access_token>" + access + "</access_token><refresh_token>" + refresh + "</refresh_token><expires_in>" + Players.AccessTokenSeconds + "</expires_in>";
                return 200;
            }
            var resendAt = path.IndexOf("/auth/resend_activation/", StringComparison.Ordinal);
            if (resendAt >= 0)
            {
                // Accounts are active from registration on, so there is never an activation to resend.
                reply = m_players.FindAccount(Uri.UnescapeDataString(path.Substring(resendAt + 24))) == null ? "NOT_FOUND" : "wrong_state";
                return reply == "NOT_FOUND" ? 404 : 409;
            }
            reply = "NOT_FOUND";
            return 404;
        }

        static string Field(XmlDocument document, string name)
        {
            var node = document.SelectSingleNode("//" + name);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
