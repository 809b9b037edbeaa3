/*
 * Maps identities to and from IdentitySerializationInfo, a name plus ID pair. Serialize accepts
 * only BaseBioWesIdentity and, where it can, takes the name from the identity's "FL" formatting.
 * Deserialize resolves the ID first through an in-memory cache, then through IdentityLoader. When
 * no user row exists, it falls back to a BioWesSubstituteIdentity carrying the stored name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Serializer pro <see cref="BaseBioWesIdentity"/>.
    /// </summary>
    internal sealed class IdentitySerializer
    {
        private const string _identityFormatString = "FL";
        private const int _maxCacheSize = 500;

        private IdentityLoader _loader;
        private Dictionary<int, BaseBioWesIdentity> _cache;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="loader">Loader identit.</param>
        public IdentitySerializer(IdentityLoader loader)
        {
            _loader = loader;
            _cache = new Dictionary<int, BaseBioWesIdentity>();
        }

        private IdentitySerializationInfo Serialize(IIdentity identity)
        {
            if (identity == null)
                throw new ArgumentNullException("identity");

            BaseBioWesIdentity bioWesIdentity = identity as BaseBioWesIdentity;
            if (bioWesIdentity == null)
            {
                throw new ArgumentException(Resources.Messages.IdentitySerializer_BadIdentity);
            }

            int id = bioWesIdentity.Id;
            string name = bioWesIdentity.Name;

            // If formatting with "FL" throws FormatException, the plain Name read above is kept.
            IFormattable formatted = identity as IFormattable;
            if (formatted != null)
            {
                try
                {
                    name = formatted.ToString(_identityFormatString, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                }
            }

            return new IdentitySerializationInfo(name, id);
        }

        /// <summary>
        /// Deserializuje identitu a ulozi ji do kese.
        /// </summary>
        /// <param name="info">Serializovana identita.</param>
        /// <returns>Deserializovana identita.</returns>
        public IIdentity Deserialize(IdentitySerializationInfo info)
        {
            // A cache hit skips the database, so a user row changed after its first load is not
            // seen again while its entry stays cached.
            if (_cache.ContainsKey(info.Id))
            {
                return _cache[info.Id];
            }

            BaseBioWesIdentity ret = _loader.TryLoad(info.Id);
            if (ret == null)
            {
                // The substitute keeps info.Id as its RecordedId and passes -1 to its base
                // constructor.
                ret = new BioWesSubstituteIdentity(info.Name, info.Id);
            }
            // With 500 entries, one key is removed before the add, which keeps the count at 500.
            // The removed key is whichever one the dictionary enumerates first, and that is not
            // guaranteed to be the oldest.
            while (_cache.Count >= _maxCacheSize)
            {
                _cache.Remove(_cache.Keys.ElementAt(0));
            }
            _cache.Add(info.Id, ret);

            return ret;
        }
    }
}
