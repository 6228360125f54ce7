using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace KingdomsClient
{
    /// <summary>
    /// Decides which server certificates the client trusts. The game's servers present a
    /// certificate under their own private name (HTTPRequest asks for "GALDAVIA_Server"), which no
    /// public authority signs, so a chain ending in a root this machine does not know is
    /// accepted; a certificate for another name, a missing one, or any other chain fault is not.
    /// </summary>
    public static class CertificatePolicy
    {
        public static bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors || chain == null)
            {
                return false;
            }

            foreach (X509ChainStatus status in chain.ChainStatus)
            {
                if (status.Status != X509ChainStatusFlags.UntrustedRoot)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
