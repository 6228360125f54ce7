// Stand-in for the game's servers' HTTP front (not the real servers): a small HTTP/1.1 listener on one
// loopback port. A connection that opens with a TLS handshake is served over TLS with the certificate
// made at start-up, any other is plain HTTP. Each request goes to the server's handler. A listener made
// with tunnels also acts as an HTTP proxy for its server: a `CONNECT host:port` is answered
// `200 Connection established` and the tunnel is served here, over TLS with a self-signed certificate
// made for that host when first asked (nothing is forwarded anywhere).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
    public sealed class HttpStandIn
    {
        public delegate void Handler(Request request, Connection connection);

        readonly TcpListener m_listener;
        readonly X509Certificate2 m_certificate;
        readonly Handler m_handler;
        readonly List<Connection> m_connections = new List<Connection>();
        readonly Dictionary<string, X509Certificate2> m_tunnelCertificates;

        public HttpStandIn(IPEndPoint endPoint, X509Certificate2 certificate, Handler handler, bool tunnels = false)
        {
            m_listener = new TcpListener(endPoint);
            m_certificate = certificate;
            m_handler = handler;
            m_tunnelCertificates = tunnels ? new Dictionary<string, X509Certificate2>() : null;
        }

        /// <summary>A self-signed certificate named by the first name (CN), with every name as an alternative name.</summary>
        public static X509Certificate2 MakeCertificate(params string[] names)
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + names[0], key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var alternatives = new SubjectAlternativeNameBuilder();
                foreach (var name in names)
                {
                    IPAddress address;
                    if (IPAddress.TryParse(name, out address))
                        alternatives.AddIpAddress(address);
                    else
                        alternatives.AddDnsName(name);
                }
                request.CertificateExtensions.Add(alternatives.Build());
                using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
            }
        }

        public IPEndPoint EndPoint { get { return (IPEndPoint)m_listener.LocalEndpoint; } }

        public void Start()
        {
            m_listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_connections)
            {
                foreach (var connection in m_connections.ToArray())
                    connection.Close();
            }
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await m_listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var thread = new Thread(() => Serve(client)) { IsBackground = true };
                thread.Start();
            }
        }

        void Serve(TcpClient client)
        {
            Connection connection = null;
            try
            {
                Stream stream = client.GetStream();
                // A TLS connection starts with a handshake record (content type 22).
                var first = new byte[1];
                if (client.Client.Receive(first, SocketFlags.Peek) == 1 && first[0] == 22)
                    stream = Secure(stream, m_certificate);
                connection = Open(client, stream);
                var reader = new BufferedStream(stream);
                while (true)
                {
                    var request = Request.Read(reader);
                    if (request == null)
                        break;
                    if (request.Method == "CONNECT" && m_tunnelCertificates != null)
                    {
                        // The client takes this server for its proxy: the tunnel ends here, and its
                        // requests come to this server's handler. (The client waits for this answer
                        // before it speaks again, so the reader holds nothing of the tunnel yet.)
                        var established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        stream.Write(established, 0, established.Length);
                        stream = Secure(stream, TunnelCertificate(request.Path.Substring(0, request.Path.LastIndexOf(':'))));
                        Forget(connection);
                        connection = Open(client, stream);
                        reader = new BufferedStream(stream);
                        continue;
                    }
                    m_handler(request, connection);
                    if (connection.IsClosed)
                        break;
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException || e is ObjectDisposedException || e is AuthenticationException))
                    Console.Error.WriteLine("stand-in server: " + e);
            }
            if (connection != null)
                connection.Close();
            client.Close();
        }

        static Stream Secure(Stream stream, X509Certificate2 certificate)
        {
            var tls = new SslStream(stream, false);
            tls.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = certificate, EnabledSslProtocols = SslProtocols.None });
            return tls;
        }

        X509Certificate2 TunnelCertificate(string host)
        {
            lock (m_tunnelCertificates)
            {
                X509Certificate2 certificate;
                if (!m_tunnelCertificates.TryGetValue(host, out certificate))
                    m_tunnelCertificates[host] = certificate = MakeCertificate(host);
                return certificate;
            }
        }

        Connection Open(TcpClient client, Stream stream)
        {
            var connection = new Connection(client, stream, this);
            lock (m_connections)
                m_connections.Add(connection);
            return connection;
        }

        void Forget(Connection connection)
        {
            lock (m_connections)
                m_connections.Remove(connection);
        }

        /// <summary>One request: method, path, the query's pairs (a bare key such as "send.c" maps to ""), body.</summary>
        public sealed class Request
        {
            public string Method;
            public string Path;
            public readonly Dictionary<string, string> Query = new Dictionary<string, string>();
            public string Body = string.Empty;

            public string this[string key]
            {
                get { string value; return Query.TryGetValue(key, out value) ? value : null; }
            }

            internal static Request Read(Stream stream)
            {
                string line = ReadLine(stream);
                if (string.IsNullOrEmpty(line))
                    return null;
                var words = line.Split(' ');
                var request = new Request { Method = words[0] };
                var target = words.Length > 1 ? words[1] : "/";
                var queryStart = target.IndexOf('?');
                request.Path = queryStart < 0 ? target : target.Substring(0, queryStart);
                if (queryStart >= 0)
                {
                    foreach (var pair in target.Substring(queryStart + 1).Split('&'))
                    {
                        var equals = pair.IndexOf('=');
                        if (equals < 0)
                            request.Query[pair] = string.Empty;
                        else
                            request.Query[pair.Substring(0, equals)] = WebUtility.UrlDecode(pair.Substring(equals + 1));
                    }
                }
                int contentLength = 0;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        contentLength = int.Parse(line.Substring(15).Trim());
                }
                if (line == null)
                    return null;
                if (contentLength > 0)
                {
                    var body = new byte[contentLength];
                    int read = 0;
                    while (read < contentLength)
                    {
                        int n = stream.Read(body, read, contentLength - read);
                        if (n <= 0)
                            return null;
                        read += n;
                    }
                    request.Body = Encoding.UTF8.GetString(body);
                }
                return request;
            }

            static string ReadLine(Stream stream)
            {
                var bytes = new List<byte>();
                while (true)
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return bytes.Count > 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
                    if (b == '\n')
                        break;
                    if (b != '\r')
                        bytes.Add((byte)b);
                }
                return Encoding.UTF8.GetString(bytes.ToArray());
            }
        }

        /// <summary>
        /// One client connection. Reply writes one whole response; Push writes one chunk of a chunked
        /// response that stays open, the first Push with the header, so the client reads each package
        /// as it comes (HTTPRequest fires OnReceive per chunk). Every write is one call, so it reaches
        /// the client in one TLS record when it fits in one.
        /// </summary>
        public sealed class Connection
        {
            readonly TcpClient m_client;
            readonly Stream m_stream;
            readonly HttpStandIn m_server;
            bool m_streaming;

            internal Connection(TcpClient client, Stream stream, HttpStandIn server)
            {
                m_client = client;
                m_stream = stream;
                m_server = server;
            }

            public bool IsClosed { get; private set; }

            /// <summary>The reason text of the status line is the status's name unless given.</summary>
            public void Reply(int status, string body, string contentType = "text/plain", string reason = null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                Write("HTTP/1.1 " + status + " " + (reason ?? ((HttpStatusCode)status).ToString()) + "\r\nContent-Type: " + contentType + "; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\n\r\n", bytes, string.Empty);
            }

            public void Push(string body)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                string head = bytes.Length.ToString("x") + "\r\n";
                lock (this)
                {
                    if (!m_streaming)
                        head = "HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nTransfer-Encoding: chunked\r\n\r\n" + head;
                    m_streaming = true;
                    Write(head, bytes, "\r\n");
                }
            }

            void Write(string head, byte[] body, string tail)
            {
                var headBytes = Encoding.UTF8.GetBytes(head);
                var tailBytes = Encoding.UTF8.GetBytes(tail);
                var all = new byte[headBytes.Length + body.Length + tailBytes.Length];
                Buffer.BlockCopy(headBytes, 0, all, 0, headBytes.Length);
                Buffer.BlockCopy(body, 0, all, headBytes.Length, body.Length);
                Buffer.BlockCopy(tailBytes, 0, all, headBytes.Length + body.Length, tailBytes.Length);
                lock (this)
                {
                    if (IsClosed)
                        return;
                    try
                    {
                        m_stream.Write(all, 0, all.Length);
                        m_stream.Flush();
                    }
                    catch (Exception)
                    {
                        Close();
                    }
                }
            }

            public void Close()
            {
                lock (this)
                {
                    if (IsClosed)
                        return;
                    IsClosed = true;
                }
                m_server.Forget(this);
                try { m_stream.Dispose(); } catch (Exception) { }
                m_client.Close();
            }
        }
    }
}
