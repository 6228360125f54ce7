// Stand-in servers for the game's login, sign-in, realm and battle servers (not the real servers): see README.md.
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace Servers
{
    static class Program
    {
        static int Main(string[] args)
        {
            IPEndPoint login = null, auth = null, realm = null, battle = null;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                IPEndPoint endPoint;
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                    continue;
                }
                if (!IPEndPoint.TryParse(args[i + 1], out endPoint))
                    return Usage();
                switch (args[i])
                {
                    case "--login": login = endPoint; break;
                    case "--auth": auth = endPoint; break;
                    case "--realm": realm = endPoint; break;
                    case "--battle": battle = endPoint; break;
                    default: return Usage();
                }
            }
            if (login == null || auth == null || realm == null || battle == null)
                return Usage();

            try
            {
                StandInServers.Start(login, auth, realm, battle, data);
            }
            catch (Exception e) when (e is ArgumentException || e is System.Net.Sockets.SocketException || e is System.IO.IOException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Console.WriteLine("login (http) " + StandInServers.Login + ", sign-in (https, and proxy for the sign-in host) " + StandInServers.Auth + ", realm (tls) " + StandInServers.Realm + ", battle (tls) " + StandInServers.Battle);
            var stop = new ManualResetEventSlim();
            Action<PosixSignalContext> onSignal = context => { context.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
                stop.Wait();
            StandInServers.Stop();
            Console.WriteLine("stopped");
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: Servers --login 127.0.0.1:PORT --auth 127.0.0.1:PORT --realm 127.0.0.1:PORT --battle 127.0.0.1:PORT [--data DIR]");
            return 2;
        }
    }
}
