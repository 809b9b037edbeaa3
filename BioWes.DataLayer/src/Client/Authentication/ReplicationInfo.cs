using System.Net;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Informace nutne pro replikace
    /// </summary>
    public class ReplicationInfo
    {
        /// <summary>
        /// Identita uzivatele nutna k overeni prav.
        /// </summary>
        public NetworkCredential Credentials { get; set; }

        /// <summary>
        /// Publish.
        /// </summary>
        public bool IsPublic { get; set; }
    }
}
