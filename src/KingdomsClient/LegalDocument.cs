/*
 * Describes one legal document by ID, version, URL and type code. Its text is downloaded on first
 * access to Content, with a blocking HTTP GET that is retried on later reads while no text has
 * been stored.
 */
using System;
using System.IO;
using UnityEngine;

namespace KingdomsClient
{
    public class LegalDocument
    {
        public string ID;
        public string Version;
        public string Url;
        public string DocumentType;

        private string m_content;

        public TermsOfServicePanel.TermsOfServiceSelectionType Type
        {
            get
            {
                // Several product codes share one panel type, and any unlisted code maps to
                // Unknown.
                switch (DocumentType)
                {
                    case "TWK_EULA":
                        return TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement;
                    case "TWBK_EULA":
                        return TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement;
                    case "DORBETOR_PRIV":
                        return TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy;
                    case "DORBETOR_TOS":
                        return TermsOfServicePanel.TermsOfServiceSelectionType.TermsOfService;
                    case "TWBK_PRIV":
                        return TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy;
                    default:
                        return TermsOfServicePanel.TermsOfServiceSelectionType.Unknown;
                }
            }
        }

        public string Content
        {
            get
            {
                // Only a non-empty result is stored, so after a failed or empty download every
                // read of Content issues a new request.
                if (string.IsNullOrEmpty(m_content))
                {
                    FetchContent();
                }

                return m_content;
            }
        }
        private void FetchContent()
        {
            // Without a URL there is nothing to fetch and Content returns null.
            if (string.IsNullOrEmpty(Url))
            {
                m_content = null;
                return;
            }

            // GetResponse below blocks the calling thread until the server answers or the request
            // fails.
            System.Net.WebRequest req = System.Net.WebRequest.Create(Url);
            req.ContentType = "text/plain;charset=UTF-8";
            req.Method = "GET";
            req.ContentLength = 0;

            try
            {
                using (System.Net.WebResponse response = req.GetResponse())
                {
                    using (Stream receiveStream = response.GetResponseStream())
                    {
                        // An empty download leaves m_content untouched.
                        string str = HttpHelpers.DownloadContent(receiveStream);

                        if (!string.IsNullOrEmpty(str))
                        {
                            m_content = str;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any network or read failure is swallowed, and Content returns whatever was held
                // before, usually null.
                return;
            }

        }
    }
}
