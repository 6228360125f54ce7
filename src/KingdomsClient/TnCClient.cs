using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Terms and conditions: the latest legal documents, and which of them a user still has to
    /// accept. The calls wait for the server's answer.
    /// </summary>
    public abstract class TnCClient
    {
        /// <summary>
        /// The latest documents every player agrees to; empty when they cannot be fetched.
        /// </summary>
        public abstract List<LegalDocument> GetLatestTnCForClient();

        /// <summary>
        /// The latest documents the user has not accepted yet; empty when there are none or they
        /// cannot be fetched.
        /// </summary>
        public abstract List<LegalDocument> GetLatestTnCForUser(string guid);

        public abstract void AcceptLegalDocument(string guid, LegalDocument document);
    }
}
