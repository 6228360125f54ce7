/*
 * Sends HTTP/1.1 GET requests over one TCP connection, wrapped in TLS on any port but 80, and
 * turns the responses into callbacks. Connect starts an asynchronous connect guarded by a
 * 15-second timer. The timer and the connect callback race under m_connectionStateLock, and
 * whichever still finds the timer current wins: the timer retries, and the callback goes on to the
 * handshake. Queries sent before the state is Connected wait in a queue that Connected drains.
 * Reads run as a chain of asynchronous reads whose callback parses the status line, the headers
 * and a Content-Length or chunked body, raising OnReceive per body piece, and the connection is
 * torn down once a response ends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Timers;
using UnityEngine;


namespace KingdomsClient
{
    /// <summary>
    /// One instance holds at most one connection at a time, and its callbacks can run on timer and
    /// socket worker threads rather than on the caller's thread.
    /// </summary>
    public class HTTPRequest
    {
        /// <summary>
        /// m_connectionState goes from Disconnected to Connecting in Connect, to Connected in
        /// Connected(), and back to Disconnected in ResetNetworkConnectionState.
        /// </summary>
        public enum ConnectionState
        {
            Disconnected,
            Connecting,
            Connected,
            Error,
        }

        /// <summary>
        /// 262144 bytes (256 KiB) is only the starting size of a read buffer; ReadMore doubles a
        /// buffer once it is full.
        /// </summary>
        const int IncomingBufferSize = 262144;
        /// <summary>
        /// Counts retries, not attempts: timeouts at counts 0 to 4 retry, so an unreachable host
        /// gets 6 attempts of 15 seconds, about 90 seconds, before the timeout error.
        /// </summary>
        const int m_maximumConnectionAttempts = 5;
        /// <summary>
        /// 15 seconds bounds three things: each connect attempt through the timer, the TcpClient
        /// receive wait, and the TLS handshake reads.
        /// </summary>
        const double m_connectionTimeoutInMSec = 15000;

        

        /// <summary>
        /// Each callback takes a message key and an HTTPResponse that carries the code, such as 500
        /// for errors or 200 for a sent request.
        /// </summary>
        public IoCompletedDelegate OnError;
        public IoCompletedDelegate OnReceive;
        public IoCompletedDelegate OnSend;
        public ConnectionClosedDelegate OnClose;

        private NetworkStream m_netStream;
        private SslStream m_sslStream;
        
        private TcpClient m_tcpClient;
       
        /// <summary>
        /// Read through IsInState under m_connectionStateLock.
        /// </summary>
        private ConnectionState m_connectionState;

        private string m_host;
        private int m_port;

        /// <summary>
        /// These are set by CheckHTTPHeader and read by ParsePayload. They are kept across passes,
        /// so later chunks that come without a header carry the code and message of the header
        /// before them.
        /// </summary>
        private int m_responseCode;
        private string m_responseMessage;
        private int m_contentLength;

        /// <summary>
        /// Holds queries sent before Connected. Connected drains it in order, and Disconnect drops
        /// whatever is still waiting.
        /// </summary>
        private Queue<string> m_storedQueries;
        private readonly object m_storedQueriesQueueLock;
        private readonly object m_connectionStateLock;
        // One write at a time: a TLS stream takes no write while another is pending.
        private readonly System.Threading.SemaphoreSlim m_writing = new System.Threading.SemaphoreSlim(1);

        /// <summary>
        /// Names the current connect attempt. Elapsed and ConnectCompleted compare against it, and
        /// a timer that is no longer this one belongs to an attempt that is over.
        /// </summary>
        private System.Timers.Timer m_connectionTimeoutTimer;

        private int m_attemptedConnections;
        public HTTPRequest()
        {            
            m_storedQueries = new Queue<string>();
            m_connectionStateLock = new object();
            m_storedQueriesQueueLock = new object();
            this.m_connectionState = ConnectionState.Disconnected;
            this.m_attemptedConnections = 0;
        }
        /// <summary>
        /// The state is copied under the lock and compared afterwards, so the answer can already be
        /// stale when the caller uses it.
        /// </summary>
        public bool IsInState(ConnectionState state)
        {
            ConnectionState currentState;

            lock(m_connectionStateLock)
            {
                currentState = m_connectionState;
            }

            return currentState == state;
        }

        /// <summary>
        /// Socket-level only, so it can differ from the state: it is true during the TLS handshake
        /// while the state is still Connecting.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return m_tcpClient != null && m_tcpClient.Connected;
            }
        }

        /// <summary>
        /// Unsent queued queries are lost here. OnClose is raised after the socket is closed,
        /// including after every error path below.
        /// </summary>
        public void Disconnect()
        {
            lock(m_storedQueriesQueueLock)
            {
                m_storedQueries.Clear();
            }

            ResetNetworkConnectionState();

            if (OnClose != null)
            {
                OnClose(m_host, m_port);
            }
        }

        /// <summary>
        /// Starts one connection attempt and returns at once when the state is not Disconnected, so
        /// a Connect made while connecting or connected is ignored. The outcome arrives later
        /// through ConnectCompleted or the timer.
        /// </summary>
        public void Connect(string host, int port)
        {
            if (!IsInState(ConnectionState.Disconnected))
                return;
            
            this.m_connectionState = ConnectionState.Connecting;

            // A new TcpClient is made per attempt; a retry first closes the old one in
            // ResetNetworkConnectionState.
            this.m_tcpClient = new TcpClient();

            this.m_host = host;
            this.m_port = port;

            // The timer runs before the connect starts: a connect that completes at once stops it.
            m_connectionTimeoutTimer = new System.Timers.Timer();
            m_connectionTimeoutTimer.Interval = m_connectionTimeoutInMSec;
            m_connectionTimeoutTimer.Elapsed += new ElapsedEventHandler(m_connectionTimeoutTimer_Elapsed);
            m_connectionTimeoutTimer.Enabled = true;
            m_connectionTimeoutTimer.Start();            

            try
            {
                // Until ConnectCompleted sets the stream timeouts, a socket read waits at most 15
                // seconds.
                m_tcpClient.ReceiveTimeout = (int)m_connectionTimeoutInMSec;
                // The attempt's timer goes with it: ConnectCompleted tells its own attempt by it.
                m_tcpClient.BeginConnect(host, port, ConnectCompleted, m_connectionTimeoutTimer);
            }
            catch (Exception e)
            {
                // A failure to start the connect, such as an out-of-range port, tears down and
                // reports at once, with no retry.
                ResetNetworkConnectionState();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }

                return;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when an attempt has not completed within 15 seconds.
        /// </summary>
        private void m_connectionTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var timer = sender as System.Timers.Timer;
            lock (m_connectionStateLock)
            {
                // The connect has completed, or the connection was closed, while this event waited.
                if (timer == null || timer != m_connectionTimeoutTimer)
                    return;

                timer.Enabled = false;
                timer.Close();
                this.m_connectionTimeoutTimer = null;
            }

            if (this.m_attemptedConnections < m_maximumConnectionAttempts)
            {
                this.m_attemptedConnections++;

                // Resetting puts the state back to Disconnected, which Connect requires before it
                // will start again.
                ResetNetworkConnectionState();

                Connect(m_host, m_port);
            }
            else
            {
                // Disconnect raises OnClose before OnError reports the timeout.
                this.Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Timeout", HTTPResponse.CreateResponse(500, "General_Message_Timeout", 0));
                }
            }
        }

        void ConnectCompleted(IAsyncResult ar)
        {
            var request = this;

            // The connect has completed, so its timer stops; an attempt whose timer has already
            // fired, or whose connection was closed, is over.
            lock (m_connectionStateLock)
            {
                if (ar.AsyncState == null || ar.AsyncState != m_connectionTimeoutTimer)
                    return;

                m_connectionTimeoutTimer.Enabled = false;
                m_connectionTimeoutTimer.Close();
                m_connectionTimeoutTimer = null;
            }

            // A connection closed under this callback (Disconnect on another thread) leaves it
            // nothing to work on.
            try
            {
                try
                {
                    request.m_tcpClient.EndConnect(ar);
                }
                catch (SocketException)
                {
                    // A refused connection throws here; it takes the not-connected path below.
                }

                // Connected reflects the outcome of the connect. A refused or failed attempt ends
                // in Disconnect, so it raises OnClose but no OnError.
                if(!request.m_tcpClient.Connected)
                {
                    request.Disconnect();
                    return;
                }
           
                // The plain stream comes first; the TLS stream, when one is made, wraps it.
                request.m_netStream = this.m_tcpClient.GetStream();
                request.m_sslStream = null;

                // From here on, reads and writes on the plain stream wait with no time limit.
                request.m_netStream.ReadTimeout = Timeout.Infinite;
                request.m_netStream.WriteTimeout = Timeout.Infinite;

                // Only port 80 is plain HTTP; any other port, for example 443 or 8080, goes
                // through TLS.
                if(m_port != 80)
                {
                    // SSL
                    ServicePointManager.ServerCertificateValidationCallback += 
                        new RemoteCertificateValidationCallback(CertificatePolicy.ServerCertificateValidationCallback);


                    // The argument true leaves the NetworkStream open when the SslStream closes.
                    // Certificate checking is handed to CertificatePolicy's callback.
                    request.m_sslStream = new SslStream(request.m_netStream, 
                        true, 
                        new RemoteCertificateValidationCallback(CertificatePolicy.ServerCertificateValidationCallback)
                        );

                    // The handshake's reads are bounded by 15 seconds.
                    request.m_sslStream.ReadTimeout = (int)m_connectionTimeoutInMSec;

                    try
                    {
                        // The handshake gets a fixed target name rather than m_host, no client
                        // certificates, and false for the revocation check.
                        request.m_sslStream.AuthenticateAsClient("GALDAVIA_Server",
                         null, SslProtocols.None, false
                        );
                    }
                    catch (Exception)
                    {
                        // A failed handshake throws here; it takes the failed-handshake path below.
                    }

                    // An exception swallowed above leaves these flags false, so a failed handshake
                    // ends here with OnClose followed by the SSL error.
                    if(!request.m_sslStream.IsSigned
                        || !request.m_sslStream.IsEncrypted
                        || !request.m_sslStream.IsAuthenticated)
                    {
                        // ssl hanshake failed
                        request.Disconnect();

                        if (request.OnError != null)
                            request.OnError("General_Message_SSL_Auth_Error", HTTPResponse.CreateResponse(500, "General_Message_SSL_Auth_Error", 0));
                    
                        return;
                    }

                    // After the handshake, TLS reads and writes wait with no time limit.
                    request.m_sslStream.ReadTimeout = Timeout.Infinite;
                    request.m_sslStream.WriteTimeout = Timeout.Infinite;
                }

                // Connected() sets the state, starts reading and flushes the queue.
                request.Connected();
            }
            catch (Exception)
            {
                request.Disconnect();
                if (request.OnError != null)
                {
                    request.OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Finishes a connect: the state becomes Connected, reading starts, and the queued queries
        /// are written in the order they were queued.
        /// </summary>
        void Connected()
        {   
            // This is usually null already, because ConnectCompleted clears the timer before
            // calling here.
            if (m_connectionTimeoutTimer != null)
            {
                m_connectionTimeoutTimer.Enabled = false;
                m_connectionTimeoutTimer.Close();
                m_connectionTimeoutTimer = null;
            }

            if(!m_tcpClient.Connected)
            {
                Disconnect();

                if (OnError != null)
                {
                    OnError("General_Message_Timeout", HTTPResponse.CreateResponse(500, "General_Message_Timeout", 0));
                    return;
                }
            }

            // Connected and the queue's sending are one step for SendQuery, so no query is queued
            // after the queue was sent.
            lock(m_storedQueriesQueueLock)
            {
                lock (m_connectionStateLock)
                {
                    this.m_connectionState = ConnectionState.Connected;
                }

                // Reading starts before any queued query is written, so a read is already pending
                // when a response arrives.
                StartReading();

                // The count is taken before sending. SendQuery now sees Connected and writes
                // instead of re-queueing, and it re-enters the queue lock on this thread, which
                // Monitor allows.
                int queriesToSend = m_storedQueries.Count;
                int sentQueries = 0;
                while(sentQueries < queriesToSend)
                {
                    try{
                        var query = m_storedQueries.Dequeue();
                        // A query whose send throws is skipped, and the loop moves on to the next
                        // one.
                        SendQuery(query);
                    }catch(Exception e){
                    }

                    sentQueries++;
                }
                m_storedQueries.Clear();
            }
        }

        /// <summary>
        /// Writes a GET for the query, or queues it until the state is Connected. It never starts a
        /// connection, so queued queries go out only after Connect succeeds.
        /// </summary>
        public void SendQuery(string query)
        {
            lock(m_storedQueriesQueueLock)
            {
                // The check and the enqueue share the queue lock with Connected's drain, so each
                // query is either drained by it or sent directly here.
                if (!IsInState(ConnectionState.Connected))
                {
                    m_storedQueries.Enqueue(query);
                    return;
                }
            }


            // The query is written as-is into the request line.
            var request = CreateRequestFromQueryString(query);

            // The request bytes are copied into an HTTPResponse so the buffer travels as the
            // write's state object. Bytes.Length equals the request length, so the whole buffer is
            // written.
            var response = new HTTPResponse(request.Length);
            
            Buffer.BlockCopy(request, 0, response.Bytes, 0, request.Length);
            
            // Blocks until the previous write's WriteCompleted releases the semaphore, so a second
            // SendQuery waits on its own thread.
            m_writing.Wait();
            try
            {
                if(m_sslStream != null)
                {
                    m_sslStream.BeginWrite(response.Bytes, 0, response.Bytes.Length, new AsyncCallback(WriteCompleted), response);
                }else{
                    m_netStream.BeginWrite(response.Bytes, 0, response.Bytes.Length, new AsyncCallback(WriteCompleted), response);
                }
            }
            catch (Exception e)
            {
                // Released here because WriteCompleted never runs when BeginWrite throws.
                m_writing.Release();
                this.Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }
        /// <summary>
        /// OnSend signals only that the bytes went out, with an empty 200 OK; the response arrives
        /// separately through OnReceive.
        /// </summary>
        void WriteCompleted(IAsyncResult ar)
        {
            try
            {
                try
                {
                    if(m_sslStream != null)
                    {
                        m_sslStream.EndWrite(ar);
                        m_sslStream.Flush();
                    }else{
                        m_netStream.EndWrite(ar);
                        m_netStream.Flush();
                    }
                }
                finally
                {
                    // Released in finally so that an EndWrite failure still frees the next
                    // SendQuery.
                    m_writing.Release();
                }
                if (OnSend != null)
                {
                    OnSend("OK", HTTPResponse.CreateResponse(200, "OK", 0));
                }
            }
            catch (Exception e)
            {
                this.Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Builds the request text with query as the request target. For example, "/a?b=1" gives
        /// "GET /a?b=1 HTTP/1.1", followed by the Host, Accept, User-Agent and keep-alive headers
        /// and the blank line that ends a request with no body.
        /// </summary>
        byte[] CreateRequestFromQueryString(string query)
        {
            var building = new StringBuilder(512);

            building.Append("GET ");
            building.Append(query);
            building.Append(" HTTP/1.1\r\n");
            building.Append("Host: ");
            building.Append(m_host);
            building.Append("\r\n");
            building.Append("Accept: text/*, text/html, text/html;level=1, */*\r\n");
            building.Append("User-Agent:GALDAVIA/Kingomds\r\n");
            building.Append("Connection: keep-alive\r\n");
            building.Append("\r\n");

            return Encoding.UTF8.GetBytes(building.ToString());
        }

        /// <summary>
        /// Starts one asynchronous read when the state is Connected. Each ReadCompleted chains the
        /// next read, so one read is pending at a time.
        /// </summary>
        void StartReading(HTTPResponse response = null)
        {
            if (!IsInState(ConnectionState.Connected))
                return;

            if (response == null)
            {
                response = new HTTPResponse(IncomingBufferSize);
            }
            try
            {
                if(m_sslStream != null)
                {
                    // Reads start at offset BytesRead. Every call in this class passes no
                    // response, so each read fills a fresh buffer from index 0.
                    m_sslStream.BeginRead(response.Bytes, response.BytesRead, response.Bytes.Length, ReadCompleted, response);
                }else{
                    m_netStream.BeginRead(response.Bytes, response.BytesRead, response.Bytes.Length, ReadCompleted, response);
                }
            }
            catch (Exception e)
            {
                this.Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Read callback: adds the bytes just read, parses them, and then either chains another
        /// read or disconnects once the response is complete.
        /// </summary>
        void ReadCompleted(IAsyncResult ar)
        {
            HTTPResponse response = null;
            try
            {
                if (ar == null || ar.AsyncState == null)
                {
                    Disconnect();
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    return;
                }

                // AsyncState is the buffer that StartReading passed to BeginRead.
                response = ar.AsyncState as HTTPResponse;
                if (response == null)
                {
                    Disconnect();
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    return;
                }
                int bytesJustRead;
                if(m_sslStream != null)
                {
                    bytesJustRead = m_sslStream.EndRead(ar);
                }else{
                    bytesJustRead = m_netStream.EndRead(ar);
                }
               
                // A zero-byte read means the peer closed and leaves BytesRead at 0.
                // CheckHTTPHeader then finds no 'H', ParsePayload throws, and the catch below
                // disconnects and raises OnError.
                response.BytesRead += bytesJustRead;

                // ParsePacket returns true only when every byte read was consumed and the last
                // chunk has not arrived yet, so starting the next read in a fresh buffer loses
                // nothing.
                if (ParsePacket(response)) // there is more to read
                {
                    StartReading();
                }else{// we are done reading for this query
                    Disconnect();
                }
            }
            catch(SocketException e)
            {
                // A WouldBlock error starts a new read instead of closing.
                if(e.SocketErrorCode == SocketError.WouldBlock)
                {
                    StartReading();
                    return;
                }
                Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
            catch (Exception e)
            {
                this.Disconnect();
                if (OnError != null)
                {
                    OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Parses header and body pieces in a loop over one buffer. It returns true to ask for
        /// another read and false once the response has ended.
        /// </summary>
        bool ParsePacket(HTTPResponse response)
        {
            int position = 0;
            bool chunked;
            bool isFinished = false;

            while (!isFinished)
            {
                // Each pass parses a header if one starts at position, then one body piece; a
                // chunked body takes one pass per chunk.
                position = CheckHTTPHeader(response, position, out chunked);
                position = ParsePayload(response, position, chunked, out isFinished);
                
                // Take a header followed by "5\r\nhello\r\n0\r\n\r\n" in one read. Pass one
                // delivers "hello". Pass two finds no 'H', reads size 0 and finishes, so the loop
                // exits and false is returned.
                if(position == response.BytesRead && !isFinished)
                {
                    // we have a partial packet
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the status line and headers when one starts at position, sets the code, message
        /// and content-length fields, and returns where the body starts.
        /// </summary>
        int CheckHTTPHeader(HTTPResponse response, int position, out bool chunked)
        {
            // A position that does not hold 'H' is taken as the next chunk of a chunked body
            // already under way; the fields from the last header stay in effect.
            if(response.Bytes[position] != (byte)'H')
            {
                chunked = true;
                return position;
            }
            
            // p defaults to BytesRead, so when no blank line is found the whole read is taken as
            // header. The scan for CR LF CR LF starts at index 0.
            int p = response.BytesRead;
            for(int i = 0; i < response.BytesRead - 4; i++)
            {
                if (response.Bytes[i] == 13
                    && response.Bytes[i + 1] == 10
                    && response.Bytes[i + 2] == 13
                    && response.Bytes[i + 3] == 10
                    )
                {
                    p = i;
                    break;
                }
            }

            byte[] headerBytes = new byte[p - position];
            Buffer.BlockCopy(response.Bytes, position, headerBytes, 0, headerBytes.Length);

            string header = Encoding.UTF8.GetString(headerBytes);

            // Lines are split on LF only, so each keeps its trailing CR until Trim removes it.
            string[] parts = header.Split((char)10);

            bool chunking = false;
            m_contentLength = 0;

            for (int i = 0; i < parts.Length; i++)
            {
                // For "HTTP/1.1 404 Not Found", q[1] is "404" and the message runs from the first
                // "Not" to the end of the line, giving "Not Found".
                if (i == 0 && parts[0].Substring(0, 4) == "HTTP")
                {
                    var q = parts[0].Split((char)32);
                    if (q.Length > 2)
                    {
                        m_responseCode = Convert.ToInt32(q[1]);
                        m_responseMessage = parts[0].Substring(parts[0].IndexOf(q[2])).Trim();
                    }
                }
                else
                {
                    // Header lines are compared lower-cased, so "Transfer-Encoding: chunked" sets
                    // chunking whatever its case.
                    var s = parts[i].Trim().ToLower();
                    if (s.Contains("transfer-encoding")
                        && s.Contains("chunked"))
                    {
                        chunking = true;
                    }
                    else if (s.StartsWith("content-length:"))
                    {
                        // A Content-Length that is not an integer throws FormatException;
                        // ReadCompleted catches it and disconnects.
                        m_contentLength = Convert.ToInt32(s.Substring("content-length:".Length).Trim());
                    }
                }
            }

            
            chunked = chunking;

            // Returns the index just after the blank line: with CR LF CR LF at 96, the body starts
            // at 100. Math.Min keeps the result within the bytes read when no blank line was
            // found.
            return Math.Min(p + 4, response.BytesRead);
        }
        /// <summary>
        /// Delivers the body data from position onward and returns where parsing stopped; finished
        /// tells ParsePacket whether the response has ended.
        /// </summary>
        int ParsePayload(HTTPResponse response, int position, bool chunked, out bool finished)
        {
            // With no status line parsed, the code defaults to 200 and the message to OK.
            if (m_responseCode == 0)
                m_responseCode = 200;

            // BytesRead is 0 only after a read that brought nothing, that is, a closed connection.
            if(response.BytesRead == 0)
            {
                throw new Exception("Connection lost, read 0 bytes");
            }

            if (string.IsNullOrEmpty(m_responseMessage))
                m_responseMessage = "OK";

            if (!chunked)
            {
                // A body longer than one read: the rest of what Content-Length gives is read here.
                while (response.BytesRead < position + m_contentLength)
                {
                    ReadMore(response);
                }

                // Everything read after the header is delivered, which can be more than
                // Content-Length. With the header ending at 120 and Content-Length 500, reading
                // goes on until at least 620 bytes are in. With no Content-Length the length is 0,
                // and only what this read brought is delivered.
                var newResponse = new HTTPResponse(response.BytesRead - position);
                newResponse.BytesRead = newResponse.Bytes.Length;
                Buffer.BlockCopy(response.Bytes, position, newResponse.Bytes, 0, newResponse.BytesRead);
                newResponse.Code = m_responseCode;
                newResponse.Message = m_responseMessage;
                
                if (OnReceive != null)
                {
                    OnReceive(m_responseMessage, newResponse);
                }
                finished = true;

                // Returning BytesRead with finished set ends ParsePacket's loop.
                return response.BytesRead;
            }

            // p starts at position and stays there when no CR LF is found.
            int p = position;

            // The read may end before the chunk-size line does (or right after the header).
            while (Array.IndexOf(response.Bytes, (byte)10, position, response.BytesRead - position) < 0)
            {
                ReadMore(response);
            }
            
            // Finds the CR that ends the chunk-size line; p becomes its index.
            for (int i = position; i < response.BytesRead - 1; i++ )
            {
                if(response.Bytes[i] == 13
                    && response.Bytes[i+1] == 10)
                {
                    p = i;
                    break;
                }
            }
            
            byte[] lengthBytes = new byte[p - position];
            Buffer.BlockCopy(response.Bytes, position, lengthBytes, 0, lengthBytes.Length);

            string responseLength = Encoding.UTF8.GetString(lengthBytes);

            // Chunk sizes are hexadecimal, so "1a" gives 26. A size line that is not plain hex
            // throws, and ReadCompleted catches it.
            int responseBytesLength = Int32.Parse(responseLength
                                      , System.Globalization.NumberStyles.HexNumber
                                      );

            position = p + 2; // 2 for CRLF character

            // A size of 0 marks the last chunk and ends the response.
            if (responseBytesLength > 0)
            {
                // The chunk's data and the CRLF after it.
                if(response.BytesRead < position + responseBytesLength + 2)
                {
                    try
                    {
                        while(response.BytesRead < position + responseBytesLength + 2)
                        {
                            // get the rest of the response
                            ReadMore(response);
                        }
                    }catch(Exception e)
                    {
                        // connection drop if we hit this
                        if(OnError != null)
                        {
                            // This path raises OnError and disconnects on its own, then reports
                            // finished, so ParsePacket returns false and ReadCompleted calls
                            // Disconnect again.
                            OnError("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                        }

                        Disconnect();

                        finished = true;

                        return response.BytesRead;
                    }
                }

                // Each chunk goes out as its own piece with the header's code and message; a
                // 26-byte chunk gives a 26-byte HTTPResponse.
                var newResponse = new HTTPResponse(responseBytesLength);
                newResponse.BytesRead = responseBytesLength;
                Buffer.BlockCopy(response.Bytes, position, newResponse.Bytes, 0, newResponse.BytesRead);
                newResponse.Code = m_responseCode;
                newResponse.Message = m_responseMessage;
                
                if (OnReceive != null)
                {
                    OnReceive(m_responseMessage, newResponse);
                }
                
                finished = false;
            }
            else 
            {
                finished = true;
            }
            // A 26-byte chunk whose data starts at 4 spans 4 to 29, with its CRLF at 30 and 31, so
            // the next size line starts at 32. For size 0, this step skips the CRLF that ends the
            // body.
            position += responseBytesLength + 2; // 2 for the CRLF after the chunk data

            return position;
        }

        /// <summary>
        /// Reads what follows into the response's buffer, which grows when it is full. A connection
        /// that ends before the response does throws.
        /// </summary>
        void ReadMore(HTTPResponse response)
        {
            // A full buffer doubles first, from 262144 to 524288 bytes. Array.Resize copies into a
            // new array and stores it in Bytes, so the read continues at the same BytesRead.
            if (response.BytesRead == response.Bytes.Length)
            {
                Array.Resize(ref response.Bytes, response.Bytes.Length * 2);
            }

            int bytesJustRead;
            if(m_sslStream != null)
            {
                // A blocking read made inside the asynchronous read callback. After connecting, it
                // waits for the peer with no time limit.
                bytesJustRead = m_sslStream.Read(response.Bytes, response.BytesRead, response.Bytes.Length - response.BytesRead);
            }else{
                bytesJustRead = m_netStream.Read(response.Bytes, response.BytesRead, response.Bytes.Length - response.BytesRead);
            }

            if (bytesJustRead == 0)
            {
                throw new Exception("Connection lost, read 0 bytes");
            }
            response.BytesRead += bytesJustRead;
        }

        /// <summary>
        /// Puts everything back as it was before Connect. It is called on every teardown and before
        /// each retry.
        /// </summary>
        private void ResetNetworkConnectionState()
        {
            lock (m_connectionStateLock)
            {
                this.m_connectionState = ConnectionState.Disconnected;

                // Nulling the timer makes any pending Elapsed or ConnectCompleted for that attempt
                // find a mismatch and return.
                if (m_connectionTimeoutTimer != null)
                {
                    m_connectionTimeoutTimer.Enabled = false;
                    m_connectionTimeoutTimer.Close();
                    this.m_connectionTimeoutTimer = null;
                }

                // The SslStream was made to leave its inner stream open, so the NetworkStream is
                // closed on its own next.
                if (m_sslStream != null)
                {
                    m_sslStream.Close();
                    this.m_sslStream = null;
                }

                if (m_netStream != null)
                {
                    m_netStream.Close();
                    this.m_netStream = null;
                }

                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                    this.m_tcpClient = null;
                }
            }
        }
    }

    /// <summary>
    /// Serves three roles: the write buffer of a request, the growing read buffer with its fill
    /// count, and the body piece or status handed to callbacks through Code and Message.
    /// </summary>
    public class HTTPResponse
    {
        public byte[] Bytes;
        public string Request;
        /// <summary>
        /// Number of valid bytes at the start of Bytes; in a read buffer it can be less than
        /// Bytes.Length.
        /// </summary>
        public int BytesRead;
        public int Code;
        public string Message;

        public HTTPResponse(int bufferSize)
        {
            Bytes = new byte[bufferSize];
        }

        /// <summary>
        /// Every call in this class passes size 0, which gives an empty body carrying only the
        /// code, such as 500, and the message key.
        /// </summary>
        public static HTTPResponse CreateResponse(int error, string message, int size)
        {
            return new HTTPResponse(size){ Code = error, Message = message };
        }
    }
}
