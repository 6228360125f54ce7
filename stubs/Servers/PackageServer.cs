// Stand-in for the front of the game's realm and battle servers (not the real servers): the
// client's GET /?send.c&compression=1&session=S&order=<escaped package> requests over TLS, answered
// on one chunked response that stays open, one package per chunk. Packages are framed and resent by
// the project's own AckSendReceive, as on the client's side; a bare "ping" order is answered "OK".
using System.Collections.Generic;

namespace Servers
{
    public abstract class PackageServer
    {
        public const float ResendSeconds = 5.0f;

        readonly Players m_players;
        readonly Dictionary<string, Channel> m_channels = new Dictionary<string, Channel>();

        protected PackageServer(Players players)
        {
            m_players = players;
        }

        protected Players Players { get { return m_players; } }

        /// <summary>One session's end of the ack connection, with the connection its packages go out on.</summary>
        public sealed class Channel
        {
            readonly AckSendReceive m_ack;
            HttpStandIn.Connection m_connection;

            public Channel(string session, Players.Player player, string opening)
            {
                Session = session;
                Opening = opening;
                Player = player;
                m_ack = new AckSendReceive(0, ResendSeconds, 0, 0, Deliver);
            }

            public string Session { get; private set; }
            public Players.Player Player { get; private set; }
            /// <summary>The package that started the channel, so a resend of it does not start it again.</summary>
            public string Opening { get; private set; }
            /// <summary>Whatever the server keeps about this session (the battle server: its battle).</summary>
            public object State;

            public string Receive(string package, HttpStandIn.Connection connection)
            {
                lock (this)
                {
                    m_connection = connection;
                    return m_ack.ReceiveMessage(package);
                }
            }

            public void Send(string message)
            {
                lock (this)
                {
                    int id;
                    m_ack.SendMessage(message, out id);
                }
            }

            public void Update(float deltaTime)
            {
                lock (this)
                    m_ack.Update(deltaTime);
            }

            void Deliver(int id, string package)
            {
                if (m_connection != null)
                    m_connection.Push(package);
            }
        }

        public void Handle(HttpStandIn.Request request, HttpStandIn.Connection connection)
        {
            var session = request["session"];
            var player = m_players.FindSession(session);
            var order = request["order"];
            if (request["send.c"] == null || player == null || order == null)
            {
                // The client hands the status line's reason text to its error path.
                connection.Reply(403, "<errors>SESSION_TIMEOUT</errors>", "application/xml", "SESSION_TIMEOUT");
                connection.Close();
                return;
            }
            if (!order.StartsWith("Package"))
            {
                connection.Push(order == "ping" ? "OK" : AnswerPlainOrder(order, player));
                return;
            }
            Channel channel;
            lock (m_channels)
            {
                if (!m_channels.TryGetValue(session, out channel) || (StartsAgain(order) && order != channel.Opening))
                    m_channels[session] = channel = new Channel(session, player, order);
            }
            var message = channel.Receive(order, connection);
            if (message != null)
                lock (this)
                    ProcessMessage(channel, message);
        }

        /// <summary>Steps every channel's resends.</summary>
        public void Update(float deltaTime)
        {
            List<Channel> channels;
            lock (m_channels)
                channels = new List<Channel>(m_channels.Values);
            foreach (var channel in channels)
                channel.Update(deltaTime);
            lock (this)
                Update(deltaTime, channels);
        }

        /// <summary>True when a package opens a new conversation, so the channel starts afresh.</summary>
        protected virtual bool StartsAgain(string package) { return false; }

        /// <summary>The reply to an order that came without ack framing (such as getcrestsetup).</summary>
        protected abstract string AnswerPlainOrder(string order, Players.Player player);

        /// <summary>One message that came in a PackageMsg, already acked.</summary>
        protected abstract void ProcessMessage(Channel channel, string message);

        protected virtual void Update(float deltaTime, List<Channel> channels) { }
    }
}
