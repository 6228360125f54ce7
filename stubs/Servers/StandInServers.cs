// Stand-in for the game's servers (not the real servers): starts and stops the login, sign-in, realm
// and battle stand-ins on the loopback end points given, with a self-signed certificate made at start.
// The sign-in port is also the proxy for the client's sign-in host (HttpStandIn's tunnels).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Servers
{
    public static class StandInServers
    {
        static HttpStandIn[] ms_listeners;
        static Timer ms_ticker;

        public static IPEndPoint Login { get; private set; }
        public static IPEndPoint Auth { get; private set; }
        public static IPEndPoint Realm { get; private set; }
        public static IPEndPoint Battle { get; private set; }

        /// <summary>Starts the four servers; a port of 0 takes any free port (the end points above tell which).</summary>
        public static void Start(IPEndPoint login, IPEndPoint auth, IPEndPoint realm, IPEndPoint battle, string dataDirectory = null)
        {
            foreach (var endPoint in new[] { login, auth, realm, battle })
            {
                if (!IPAddress.IsLoopback(endPoint.Address))
                    throw new ArgumentException("the stand-in servers serve loopback addresses only: " + endPoint);
            }
            dataDirectory = dataDirectory ?? Path.Combine(AppContext.BaseDirectory, "Data");
            // The TLS servers' certificate, named as the client names its server.
            var certificate = HttpStandIn.MakeCertificate("GALDAVIA_Server", "localhost", "127.0.0.1");
            var players = new Players();
            ms_listeners = new HttpStandIn[4];
            // The listeners start before the servers exist, so each server knows the others' ports.
            LoginServer loginServer = null;
            SignInServer signInServer = new SignInServer(players);
            RealmServer realmServer = null;
            BattleServer battleServer = new BattleServer(players, Path.Combine(dataDirectory, "battlesetup.txt"), Path.Combine(dataDirectory, "realm.txt"));
            ms_listeners[0] = new HttpStandIn(login, null, (q, c) => loginServer.Handle(q, c));
            ms_listeners[1] = new HttpStandIn(auth, certificate, signInServer.Handle, true);
            ms_listeners[2] = new HttpStandIn(realm, certificate, (q, c) => realmServer.Handle(q, c));
            ms_listeners[3] = new HttpStandIn(battle, certificate, battleServer.Handle);
            foreach (var listener in ms_listeners)
                listener.Start();
            Login = ms_listeners[0].EndPoint;
            Auth = ms_listeners[1].EndPoint;
            Realm = ms_listeners[2].EndPoint;
            Battle = ms_listeners[3].EndPoint;
            realmServer = new RealmServer(players, Path.Combine(dataDirectory, "realm.txt"), Path.Combine(dataDirectory, "battlesetup.txt"), battleServer, Battle.ToString());
            loginServer = new LoginServer(players, Login.ToString(), Realm.ToString(), Battle.ToString(), Path.Combine(dataDirectory, "legal.txt"));

            var clock = Stopwatch.StartNew();
            ms_ticker = new Timer(_ =>
            {
                float deltaTime = (float)clock.Elapsed.TotalSeconds;
                clock.Restart();
                realmServer.Update(deltaTime);
                battleServer.Update(deltaTime);
            }, null, 100, 100);
        }

        public static void Stop()
        {
            if (ms_ticker != null)
                ms_ticker.Dispose();
            ms_ticker = null;
            if (ms_listeners != null)
                foreach (var listener in ms_listeners)
                    listener.Stop();
            ms_listeners = null;
        }
    }
}
