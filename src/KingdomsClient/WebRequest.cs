/*
 * Keeps one HTTPRequest per host:port key in a static table, guarded by a lock, creating it on the
 * first Send and dropping it when its close callback fires. URLs are split into host, port and
 * path, and port 80 is always rewritten to 443, so lookups by URL and by domain string land on the
 * same key. Send attaches the caller's callbacks, connects only when disconnected, then sends the
 * path. Parse and connect failures go to onError as locally built responses, and Disconnect and
 * DisconnectAll detach the caller's handlers before closing.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Timers;
using UnityEngine;

namespace KingdomsClient
{
    public static class WebRequest
    {
        /// <summary>
        /// Keys are host:port strings built the same way in every lookup, and every read or write
        /// of this table happens under m_requestsLock.
        /// </summary>
        private static Dictionary<string, HTTPRequest> m_requests = new Dictionary<string, HTTPRequest>();
        private static object m_requestsLock = new object();

        public static void DisconnectAll()
        {
            lock(m_requestsLock)
            {
                var keys = new List<string>(m_requests.Keys);
                foreach(var key in keys)
                {
                    var request = m_requests[key];
                    // All four callbacks are cleared before Disconnect, OnClose included, so no
                    // caller handler runs and no OnClose removal touches the table while it is
                    // being walked; the table is emptied once afterwards.
                    request.OnClose = null;
                    request.OnError = null;
                    request.OnReceive = null;
                    request.OnSend = null;
                    request.Disconnect();
                }
                m_requests.Clear();
            }
        }

        public static bool IsConnected(string url)
        {
            string host;
            int port;
            string query;

            GetUrlParts(url, out host, out port, out query);
            // A URL that is not http or https, or has a non-numeric port, gives a null host and
            // counts as not connected.
            if (host == null)
                return false;

            // GetExistingRequest is used instead of GetRequest, so checking a URL never adds an
            // entry to the table.
            var request = GetExistingRequest(host, port);
            return request != null ? request.IsConnected : false;
        }

        public static void Disconnect(string domainAndPort)
        {
            string host;
            int port;

            // Accepts either a bare host or host:port; a port that fails to parse returns without
            // doing anything.
            var parts = domainAndPort.Split(':');
            if(parts.Length == 2)
            {
                host = parts[0];
                try{
                    port = Convert.ToInt32(parts[1]);
                }catch(Exception e){
                    return;
                }
            }else{
                host = domainAndPort;
                port = 80;
            }
            // Same 80-to-443 rewrite as GetUrlParts, so a bare host maps to the key host:443 that
            // Send would have used.
            if(port == 80)
            {
                port = 443;
            }

            var r = GetRequest(host, port);
            if(r != null)
            {
                // OnClose is kept while the other callbacks are cleared, so the caller's handlers
                // stay silent but a close reported through OnClose still drops the entry.
                r.OnClose = OnClose;
                r.OnError = null;
                r.OnReceive = null;
                r.OnSend = null;
                r.Disconnect();
            }
        }

        public static void Send(string url, IoCompletedDelegate onError, IoCompletedDelegate onReceive, IoCompletedDelegate onSend)
        {
            string host;
            int port;
            string query;
            GetUrlParts(url, out host, out port, out query);

            // A URL that fails to parse never opens a connection; the caller gets a locally built
            // 500 response instead.
            if(host == null)
            {
                if(onError != null)
                {
                    onError("Invalid query", HTTPResponse.CreateResponse(500, "Invalid query", 0));
                }
                return;
            }

            Send(host, port, query, onError, onReceive, onSend);
        }

        static void Send(string host, int port, string path, IoCompletedDelegate onError, IoCompletedDelegate onReceive, IoCompletedDelegate onSend)
        {
            // One request object is shared per host:port, and each Send overwrites its callbacks,
            // so only the most recent caller's handlers receive later events on that connection.
            var req = GetRequest(host, port);
            req.OnError = onError;
            req.OnReceive = onReceive;
            req.OnSend = onSend;
            req.OnClose = OnClose;

            // Connect runs only from the Disconnected state; otherwise the query goes out on the
            // existing request. A connect exception is reported as a local 404, and the query is
            // then not sent.
            if (req.IsInState(HTTPRequest.ConnectionState.Disconnected))
            {
                try{
                    req.Connect(host, port );
                }catch(Exception e){
                    SendError(HTTPResponse.CreateResponse(404, "Unable to connect to server", 0), onError);
                    return;
                }
            }

            req.SendQuery(path);
        }

        static void SendError(HTTPResponse response, IoCompletedDelegate errorHandler)
        {
            // A null handler means the error is silently dropped.
            if(errorHandler != null)
            {
                errorHandler(response.Message, response);
            }
        }

        static HTTPRequest GetExistingRequest(string host, int port)
        {
            var domain = host + ":" + port;

            lock(m_requestsLock)
            {
                if(m_requests.ContainsKey(domain))
                {
                    return m_requests[domain];
                }
            }
            return null;
        }

        static HTTPRequest GetRequest(string host, int port)
        {
            var domain = host + ":" + port;

            // Lookup and insert happen under one lock, so two threads cannot both add the same
            // key, which Dictionary.Add would reject.
            lock(m_requestsLock)
            {
                if(m_requests.ContainsKey(domain))
                {
                    return m_requests[domain];
                }
                else
                {
                    var r = new HTTPRequest();
                
                    m_requests.Add(domain, r);
                    return r;
                }
            }
        }

        static void OnClose(string host, int port)
        {
            // This is registered as each request's close callback. Removing the entry means the
            // next Send for this host:port builds a fresh HTTPRequest, and an absent key is
            // ignored.
            var domain = host + ":" + port;

            lock(m_requestsLock)
            {
                if(m_requests.ContainsKey(domain))
                {
                    m_requests.Remove(domain);
                }
            }
        }

        static void GetUrlParts(string url, out string host, out int port, out string query)
        {
            if(!url.StartsWith("http://")
                && !url.StartsWith("https://"))
            {
                host = null;
                port = 0;
                query = null;
                return;
            }

            var domainAndPort = url.Substring(url.StartsWith("https") ? 8 : 7);

            var queryStartIndex = domainAndPort.IndexOf('/');

            // Everything from the first '/' onward is the query, and with no '/' the query is "/".
            // A URL with host h and path /a/b gives hostPortString h and query /a/b.
            var hostPortString = queryStartIndex == -1 ? domainAndPort : domainAndPort.Substring(0, queryStartIndex);

            query = queryStartIndex == -1 ? "/" : domainAndPort.Substring(queryStartIndex);

            // Only exactly one colon counts as an explicit port; with two or more colons the whole
            // string is kept as the host.
            var parts = hostPortString.Split(':');

            if(parts.Length == 2)
            {
                host = parts[0];
                try{
                    port = Convert.ToInt32(parts[1]);
                }catch(Exception e){
                    // A non-numeric port is treated like a bad scheme: a null host.
                    host = null;
                    port = 0;
                    return;
                }
            }else{
                host = hostPortString;
                port = url[5] == 's' ? 443 : 80;
            }
            // Port 80, whether written in the URL or defaulted, becomes 443, so such URLs share
            // the key host:443.
            if(port == 80)
            {
                port = 443;
            }
        }
    }
}
