// Stand-in for the game's login server (not the real server): plain HTTP orders of
// BELLATIALoginClient (trial, token, session, realm/battle box, link), answered with KEY=value
// lines; failures are a 400 reply with <errors>CODE</errors>, which the client shows as
// Login_Message_Resp_CODE. The terms (tnc.c: getlatesttnc, accepttnc, document) are the documents of
// Data/legal.txt, one a line: id;version;type;text.
using System.Collections.Generic;
using System.IO;

namespace Servers
{
    public sealed class LoginServer
    {
        readonly Players m_players;
        readonly string m_ownAddress;
        readonly string m_realmAddress;
        readonly string m_battleAddress;
        readonly string m_legalFile;
        /// <summary>"id;version" of the documents each account guid accepted.</summary>
        readonly Dictionary<string, HashSet<string>> m_accepted = new Dictionary<string, HashSet<string>>();

        public LoginServer(Players players, string ownAddress, string realmAddress, string battleAddress, string legalFile)
        {
            m_legalFile = legalFile;
            m_players = players;
            m_ownAddress = ownAddress;
            m_realmAddress = realmAddress;
            m_battleAddress = battleAddress;
        }

        public void Handle(HttpStandIn.Request request, HttpStandIn.Connection connection)
        {
            string reply;
            string error = Answer(request, out reply);
            if (error != null)
                connection.Reply(400, "<errors>" + error + "</errors>", "application/xml");
            else
                connection.Reply(200, reply);
        }

        /// <summary>Works out the reply to one order; returns the error code when it fails.</summary>
        string Answer(HttpStandIn.Request request, out string reply)
        {
            reply = null;
            var session = request["session"];
            Players.Player player;
            if (request["tnc.c"] != null)
                return AnswerTerms(request, out reply);
            switch (request["order"])
            {
                case "registernewtrial":
                    player = m_players.FindTrial(m_players.NewTrial());
                    reply = Session(player, true) + "SAVE_TRIAL_USERNAME=" + player.Name + "\n";
                    return null;
                case "continuetrial":
                    player = m_players.FindTrial(request["username"]);
                    if (player == null)
                        return "MISSING_TRIAL";
                    if (!player.IsTrial)
                        return "DEPRECATED_ACCOUNT";
                    reply = Session(player);
                    return null;
                case "validatetoken":
                    var account = m_players.FindByAccessToken(request["token"]);
                    if (account == null)
                        return "INVALID_TOKEN";
                    if (account.Player == null)
                    {
                        var trial = m_players.FindSession(session);
                        if (trial != null && trial.IsTrial)
                            Link(trial, account);
                        else
                            Link(new Players.Player { Name = account.Email }, account);
                    }
                    reply = Session(account.Player) + "GUID=" + account.Guid + "\n";
                    return null;
                case "refreshsession":
                    player = m_players.FindSession(session);
                    if (player == null)
                        return "SESSION_TIMEOUT";
                    reply = "SESSION=" + session + "\nREALM_BOX=" + m_realmAddress + "\n" + RealmId(player);
                    return null;
                case "getrealmbox":
                case "getbattlebox":
                    if (m_players.FindSession(session) == null)
                        return "SESSION_TIMEOUT";
                    reply = request["order"] == "getrealmbox"
                        ? "SESSION=" + session + "\nREALM_BOX=" + m_realmAddress + "\n"
                        : "BATTLE_BOX=" + m_battleAddress + "\n";
                    return null;
                case "link":
                    player = m_players.FindSession(session);
                    if (player == null)
                        return "SESSION_TIMEOUT";
                    var token = request["token"];
                    var linked = token != null ? m_players.FindByAccessToken(token) : m_players.FindAccountByGuid(request["guid"]);
                    if (linked == null)
                        return token != null ? "INVALID_TOKEN" : "NOT_FOUND";
                    if (linked.Player != null && linked.Player != player)
                        return "HAS_REALM";
                    Link(player, linked);
                    reply = linked.Guid + "\n";
                    return null;
                default:
                    return "NOT_FOUND";
            }
        }

        string AnswerTerms(HttpStandIn.Request request, out string reply)
        {
            reply = string.Empty;
            var guid = request["guid"] ?? string.Empty;
            HashSet<string> accepted;
            lock (m_accepted)
            {
                if (!m_accepted.TryGetValue(guid, out accepted))
                    m_accepted[guid] = accepted = new HashSet<string>();
            }
            foreach (var line in File.ReadAllLines(m_legalFile))
            {
                var fields = line.Split(new[] { ';' }, 4);
                if (fields.Length < 4)
                    continue;
                switch (request["order"])
                {
                    case "getlatesttnc":
                        // For a guid only the documents (at this version) it has not accepted yet.
                        if (guid.Length == 0 || !accepted.Contains(fields[0] + ";" + fields[1]))
                            reply += "DOCUMENT=" + fields[0] + ";" + fields[1] + ";" + fields[2] + ";http://" + m_ownAddress + "/v2/?tnc.c&order=document&id=" + fields[0] + "\n";
                        break;
                    case "accepttnc":
                        if (fields[0] != request["id"] || fields[1] != request["version"] || guid.Length == 0)
                            continue;
                        lock (m_accepted)
                            accepted.Add(fields[0] + ";" + fields[1]);
                        reply = "OK\n";
                        return null;
                    case "document":
                        if (fields[0] == request["id"])
                        {
                            reply = fields[3];
                            return null;
                        }
                        break;
                }
            }
            return request["order"] == "getlatesttnc" ? null : "NOT_FOUND";
        }

        string Session(Players.Player player, bool newTrial = false)
        {
            return "SESSION=" + m_players.OpenSession(player, newTrial) + "\nSERVICE_BOX=" + m_ownAddress + "\n" + RealmId(player);
        }

        /// <summary>For a player with an account, its guid: Login asks for the terms under it (as accepttnc keeps them).</summary>
        static string RealmId(Players.Player player)
        {
            return player.Account != null ? "REALMID=" + player.Account.Guid + "\n" : string.Empty;
        }

        static void Link(Players.Player player, Players.Account account)
        {
            player.IsTrial = false;
            player.Account = account;
            account.Player = player;
        }
    }
}
