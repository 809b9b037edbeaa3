using System.Runtime.Serialization;
using System.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Identita urcena pro serializaci. Vyplnena pouze jmenem a ID zaznamu.
    /// </summary>
    internal sealed class BioWesSubstituteIdentity : BaseBioWesIdentity
    {
        /// <summary>
        /// The base Id is always -1 for a substitute. The ID of the stored record is kept here, so
        /// RecordedId, not Id, tells where the identity came from.
        /// </summary>
        private int _recordedId;
        /// <summary>
        /// ID zaznamu, kde byla identita ulozena.
        /// </summary>
        [DataMember]
        public int RecordedId
        {
            get { return _recordedId; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="name">Jmeno identity.</param>
        /// <param name="recordedId">ID zaznamu, kde byla identita ulozena.</param>
        public BioWesSubstituteIdentity(string name, int recordedId) : base(name, -1)
        {
            _recordedId = recordedId;
        }
    }
}
