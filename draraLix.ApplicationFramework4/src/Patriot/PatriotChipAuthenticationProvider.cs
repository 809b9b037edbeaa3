/*
 * Authenticates a user from a chip code passed in place of a user name; the password is never
 * read. SetParameter configures the provider by choosing the access and Patriot databases and
 * building a list of chip-code transforms. AuthenticateUser decodes the hex chip code, runs it
 * through each configured transform and looks up the resulting codes in the access database. When
 * no real transform applies, or decoding fails, it looks up the raw text instead. A matched chip
 * gives a user id whose Patriot identity is wrapped in a PatriotPrincipal, and a failed step
 * returns null.
 */
using System.Collections.Generic;
using log4net;
using draraLix.Data.Common;
using draraLix.ApplicationFramework4.Resources;
using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.Security.Cryptography;

namespace draraLix.ApplicationFramework4.Patriot
{
    public class PatriotChipAuthenticationProvider : ApplicationFramework4.Security.Users.IAuthenticationProvider, draraLix.Configuration.IParameterConfigurable
    {
        private DatabaseSetup _patriotDatabase;
        private DatabaseSetup _accessDatabase;
        private IAppFramework _appFramework;
        /// <summary>
        /// Null until SetParameter receives ChipCodeTransforms; each later call of that kind
        /// appends to the same list.
        /// </summary>
        private List<ChipCodeTransform> _chipCodeTransforms;

        public IFrameworkPrincipal AuthenticateUser(string userName, string password)
        {
            var chipMap = new ChipToUserMapping();
            var accessLayer = new AccessDataLayer(_accessDatabase);

            // if no chip code transforms are defined, then load chip mapping assuming there is no transform

            bool loadChipByPlainText = _chipCodeTransforms == null || _chipCodeTransforms.Count == 0 ||
                                       (_chipCodeTransforms.Count == 1 && _chipCodeTransforms[0] is ChipCodeIdentityTransform);

            // chip code must be a hex encoded string, and must be even length
            if (!loadChipByPlainText && (userName.Length & 1) != 0) loadChipByPlainText = true;

            // This is the transform path, taken only when a non-identity transform is configured
            // and the code has even length, e.g. "0A1B" but not "0A1".
            if (!loadChipByPlainText)
            {
                try
                {
                    // convert hex encoded chip code to byte array
                    var chipCode = BinHex.Hex2Bin(userName);

                    // transform the chip code
                    var patriotChips = new SortedSet<string>();
                    // Null or empty outputs are dropped, and the sorted set keeps one copy when
                    // two transforms give the same upper-case hex code.
                    for (int i = 0; i < _chipCodeTransforms.Count; i++)
                    {
                        var xformed = _chipCodeTransforms[i].Transform(chipCode);
                        if (xformed != null && xformed.Length > 0)
                        {
                            var patriotChip = BinHex.Bin2Hex(xformed, LetterCase.Upper);
                            patriotChips.Add(patriotChip);
                        }
                    }

                    chipMap = accessLayer.LoadChipToUserMapping(patriotChips);
                }
                catch (System.Data.Common.DbException)
                {
                    // do not mask database errors
                    throw;
                }
                catch (System.Exception ex)
                {
                    // Any error other than a database error, for example one from decoding or from
                    // a transform, is logged, and then the raw user name is tried instead.
                    _log.Error(Messages.PatriotChipAuthenticationProvider_CodeTransformError, ex);
                    loadChipByPlainText = true;   // use plain text chip code to attempt to load the chip map
                }
            }
            
            if (loadChipByPlainText)
            {
                chipMap = accessLayer.LoadChipToUserMapping(userName);
            }

            // if the chip map is empty, the logon failed
            if (chipMap.IsEmpty())
            {
                return null;
            }

            // With only LogIfNotFound set, a missing user record or an unconfigured Patriot setup
            // yields null rather than an exception, but a user id of zero or less throws
            // ArgumentException.
            var patriotUser = PatriotIdentityLoader.LoadIdentity(chipMap.UserId, PatriotIdentityLoadOptions.LogIfNotFound);

            // if there is no identity, then logon failed
            if (patriotUser == null)
            {
                return null;
            }

            return new PatriotPrincipal(patriotUser);
        }

        /// <summary>
        /// AccessDatabase names an alias that is looked up in the framework's DatabaseList together
        /// with the Patriot alias. ChipCodeTransforms takes a comma-separated list such as
        /// "Identity, Nibble", matched case-sensitively after trimming, and unknown names are
        /// logged and skipped.
        /// </summary>
        public void SetParameter(string name, object value)
        {
            if (name.Equals("AccessDatabase", System.StringComparison.InvariantCultureIgnoreCase))
            {
                var accessDatabaseAlias = (string)value;
                Initialize(_appFramework.DatabaseList[PatriotSetup.DatabaseAlias], 
                           _appFramework.DatabaseList[accessDatabaseAlias]);
            }
            else if (name.Equals("ChipCodeTransforms", System.StringComparison.InvariantCultureIgnoreCase))
            {
                var transforms = ((string)value).Split(',');
                foreach (var transform in transforms)
                {
                    if (_chipCodeTransforms == null) _chipCodeTransforms = new List<ChipCodeTransform>(transforms.Length);

                    switch (transform.Trim())
                    {
                        case "Identity":
                            _chipCodeTransforms.Add(new ChipCodeIdentityTransform());
                            break;

                        case "Zware":
                            _chipCodeTransforms.Add(new ChipCodeZwareTransform());
                            break;

                        case "Nibble":
                            _chipCodeTransforms.Add(new ChipCodeNibbleTransform());
                            break;

                        default:
                            _log.ErrorFormat(Messages.PatriotChipAuthenticationProvider_UnknownTransform, transform);
                            break;
                    }
                }
            }
        }

        public PatriotChipAuthenticationProvider(IAppFramework appFramework)
        {
            _appFramework = appFramework;
        }

        private void Initialize(DatabaseSetup patriotDatabase, DatabaseSetup accessDatabase)
        {
            _patriotDatabase = patriotDatabase;
            _accessDatabase = accessDatabase;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(PatriotChipAuthenticationProvider));
    }
}
