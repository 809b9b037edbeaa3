using System.Runtime.Serialization;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Serializace pro <see cref="BaseBioWesIdentity"/>.
    /// </summary>
    [DataContract]
    internal struct IdentitySerializationInfo
    {
        /// <summary>
        /// As a struct, a default instance has a null Name and Id 0, and Deserialize would then
        /// look up identity 0.
        /// </summary>
        private string _name;
        private int _id;

        /// <summary>
        /// Jmeno identity.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// ID identity.
        /// </summary>
        [DataMember]
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="name">Jmeno identity.</param>
        /// <param name="id">ID identity.</param>
        public IdentitySerializationInfo(string name, int id)
        {
            // Name may hold the "FL"-formatted text produced by IdentitySerializer rather than the
            // bare identity name.
            _name = name;
            _id = id;
        }
    }
}
