using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsClient
{
    /// <summary>
    /// Asks the login server for the legal documents. Its replies are KEY=value lines, one
    /// document a line: DOCUMENT=id;version;type;url (the url last, as it may hold any character).
    /// </summary>
    public class BELLATIATnCClient : TnCClient
    {
        private const int RequestTimeout = 10000; // In ms

        public override List<LegalDocument> GetLatestTnCForClient()
        {
            return ReadDocuments(Request("getlatesttnc"));
        }

        public override List<LegalDocument> GetLatestTnCForUser(string guid)
        {
            return ReadDocuments(Request("getlatesttnc&guid=" + HttpHelpers.UrlEncode(guid)));
        }

        public override void AcceptLegalDocument(string guid, LegalDocument document)
        {
            // A document left unaccepted is simply offered again by the next fetch.
            Request("accepttnc&guid=" + HttpHelpers.UrlEncode(guid) + "&id=" + HttpHelpers.UrlEncode(document.ID) + "&version=" + HttpHelpers.UrlEncode(document.Version));
        }

        /// <summary>
        /// The reply's text, or null when the request failed.
        /// </summary>
        private static string Request(string order)
        {
            string url = "http://" + Client.ClientSettings.LoginBoxAddress + "/v2/?tnc.c&order=" + order;
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                request.Timeout = RequestTimeout;
                request.Method = "GET";
                using (System.Net.WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    return HttpHelpers.DownloadContent(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static List<LegalDocument> ReadDocuments(string reply)
        {
            List<LegalDocument> documents = new List<LegalDocument>();
            if (reply == null)
            {
                return documents;
            }

            StringReader reader = new StringReader(reply);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                const string key = "DOCUMENT=";
                if (!line.StartsWith(key))
                {
                    continue;
                }

                string[] fields = line.Substring(key.Length).Split(new[] { ';' }, 4);
                if (fields.Length == 4)
                {
                    documents.Add(new LegalDocument { ID = fields[0], Version = fields[1], DocumentType = fields[2], Url = fields[3] });
                }
            }

            return documents;
        }
    }
}
