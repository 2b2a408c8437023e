/*
 * Decides whether server certificates are accepted for connections made through
 * ServicePointManager, once EnableCertificateValidation(true) attaches the callback. A certificate
 * is accepted at once when there are no policy errors, when "*" was added as a host, or when the
 * leaf thumbprint is listed. Otherwise only chain errors can pass. They pass only when every chain
 * status flag is in the ignore set and either a chain certificate's thumbprint or the WebRequest's
 * host is listed.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Zenlavan
{
    public class CertificateValidationManager : Singleton<CertificateValidationManager>, ISingleton
    {
        /// <summary>
        /// The chain status flags tolerated by the chain check. Any other flag rejects, for example
        /// an expired certificate.
        /// </summary>
        private const X509ChainStatusFlags IgnoreChainStatus = X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.RevocationStatusUnknown | X509ChainStatusFlags.PartialChain | X509ChainStatusFlags.OfflineRevocation;

        bool trustedAll;
        HashSet<string> trustedHostNames = new HashSet<string>();
        HashSet<string> trustedThumbprints = new HashSet<string>();

        public CertificateValidationManager()
        {
        }

        #region Host Access

        public void AddTrustedHostName(string hostname)
        {
            // "*" sets a separate flag instead of going into the host set, so it must also be
            // removed with "*".
            if ("*" == hostname)
            {
                this.trustedAll = true;
            }
            else
            {
                this.trustedHostNames.Add(hostname);
            }
        }

        public bool RemoveTrustedHostName(string hostname)
        {
            if ("*" == hostname)
            {
                // Returns false when the flag was not set.
                if (!this.trustedAll)
                {
                    return false;
                }
                this.trustedAll = false;
                return true;
            }
            return this.trustedHostNames.Remove(hostname);
        }

        public void ClearTrustedHostNames()
        {
            this.trustedAll = false;
            this.trustedHostNames.Clear();
        }

        #endregion

        #region Thumbprint Access

        public void AddTrustedThumbprint(string hash)
        {
            // Compared with the certificate's Thumbprint string by an exact, case-sensitive match.
            this.trustedThumbprints.Add(hash);
        }

        public void AddTrustedThumbprints(string[] hashs)
        {
            foreach (var hash in hashs)
            {
                this.trustedThumbprints.Add(hash);
            }
        }

        public bool RemoveTrustedThumbprint(string hash)
        {
            return this.trustedThumbprints.Remove(hash);
        }

        public void ClearTrustedThumbprints()
        {
            this.trustedThumbprints.Clear();
        }

        #endregion

        /// <summary>
        /// The method group that EnableCertificateValidation registers and removes.
        /// </summary>
        private bool remoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var chkResult = _remoteCertificateValidationCallback(sender, certificate, chain, sslPolicyErrors);
            return chkResult;
        }

        private bool _remoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None ||
                trustedAll)
            {
                return true;
            }

            var certificate2 = certificate as X509Certificate2;
            if (null != certificate2 &&
                this.trustedThumbprints.Contains(certificate2.Thumbprint))
            {
                return true;
            }

            // Any other error, including a name mismatch or a mix of errors, is rejected here.
            if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors)
            {
                return false;
            }

            for (int i = 0; i < chain.ChainStatus.Length; ++i)
            {
                // Masking out the ignored flags leaves only the statuses that must reject.
                if ((chain.ChainStatus[i].Status & ~IgnoreChainStatus) != 0)
                {
                    return false;
                }
            }

            for (int i = 0; i < chain.ChainElements.Count; i++)
            {
                var element = chain.ChainElements[i];
                if (this.trustedThumbprints.Contains(element.Certificate.Thumbprint))
                {
                    return true;
                }
            }

            if (0 == this.trustedHostNames.Count)
            {
                return false;
            }

            // Host matching needs the request URI, so senders that are not a WebRequest are
            // rejected.
            var request = sender as WebRequest;
            if (null == request)
            {
                return false;
            }

            return this.trustedHostNames.Contains(request.RequestUri.Host);
        }

        public void EnableCertificateValidation(bool enable)
        {
            if (enable)
            {
                // Each enable adds another copy of the handler and each disable removes one, so
                // the calls must pair up. When several handlers are attached, the last one's
                // result decides.
                ServicePointManager.ServerCertificateValidationCallback += remoteCertificateValidationCallback;
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback -= remoteCertificateValidationCallback;
            }
        }
    }
}
