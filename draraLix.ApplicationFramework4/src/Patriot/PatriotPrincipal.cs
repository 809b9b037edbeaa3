/*
 * Decides whether a logged-on user passes a role string. It parses the string into a descriptor
 * and checks it against the user's module roles and form access rights. IsInRole passes the string
 * to Parse, which pulls tokens from the nested AccessDescriptorParser and hands each key, or key
 * and value, to SetDescriptorParam. That method stores them in a dictionary under private static
 * key objects and merges capability bits through AddFlags. AccessCheck then reads the dictionary
 * back, resolves the module and role through PatriotSetup, and asks CheckFormAccess about form
 * rights. A malformed string ends in an ArgumentException, not a false result.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Security.Principal;

using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// Implements the IPrincipal interface to provide role information for users working
    /// with the system.
    /// </summary>
    public class PatriotPrincipal : IFrameworkPrincipal
    {
        /// <summary>
        /// Descriptor keys are plain object instances compared by reference, so no string a caller
        /// writes can collide with them.
        /// </summary>
        private static readonly object _moduleKey = new object();
        private static readonly object _formKey = new object();
        private static readonly object _actionKey = new object();
        private static readonly object _roleKey = new object();
        private static readonly object _flagsKey = new object();

        /// <summary>
        /// Internal use for bit flags
        /// </summary>
        [Flags]
        internal enum PatriotAccessFlags
        {
            None = 0,
            CanRead = 1,
            CanReadValid = 2,
            CanWrite = 4,
            CanWriteValid = 8,
            ShowInMenu = 16,
            ShowInMenuValid = 32,
            ModuleAdmin = 64,
            ModuleAdminValid = 128
        }

        private PatriotIdentity _identity;
        private PatriotSetup _patriotSetup;

        /// <summary>
        /// Uses the shared PatriotSetup.Instance for module and role lookups.
        /// </summary>
        protected internal PatriotPrincipal(PatriotIdentity identity) :
            this(identity, PatriotSetup.Instance)
        {
        }

        /// <summary>
        /// Takes the setup as a parameter so lookups can run against a setup other than the shared
        /// instance.
        /// </summary>
        protected internal PatriotPrincipal(PatriotIdentity identity, PatriotSetup patriotSetup)
        {
            _identity = identity;
            _patriotSetup = patriotSetup;
        }

        /// <summary>
        /// Reads tokens as key or key=value items and writes each into the descriptor through
        /// SetDescriptorParam. For "module=Sales form=Orders rw", it stores module "Sales", form
        /// "Orders", and then the rw flags, because rw is followed by end of string.
        /// </summary>
        private void Parse(IDictionary<object, object> descriptor, string s)
        {
            AccessDescriptorParser parser = new AccessDescriptorParser(s);
            LexanState state = LexanState.Idle;

            AccessDescriptorToken token = parser.GetNextToken();
            // A token that is not a String at the start of an item, such as a leading '=' or a
            // bare number, is rejected at once.
            while (token.TokenType != AccessDescriptorTokenType.EndOfString)
            {
                if (token.TokenType == AccessDescriptorTokenType.String)
                {
                    state = LexanState.ExpectEqualSignOrString;
                    // One token of look-ahead tells a key=value pair apart from a bare flag key.
                    AccessDescriptorToken lookAheadToken = parser.GetNextToken();
                    if (lookAheadToken.TokenType == AccessDescriptorTokenType.EqualSign)
                    {
                        state = LexanState.ExpectValue;
                        lookAheadToken = parser.GetNextToken();
                        if (lookAheadToken.TokenType == AccessDescriptorTokenType.String)
                        {
                            SetDescriptorParam(descriptor, token.AsString, lookAheadToken.AsString);
                            state = LexanState.Idle;
                        }
                        else if (lookAheadToken.TokenType == AccessDescriptorTokenType.Number)
                        {
                            // A numeric value is stored as int, so "module=12" makes AccessCheck
                            // look the module up by id instead of by name.
                            SetDescriptorParam(descriptor, token.AsString, lookAheadToken.AsNumber);
                            state = LexanState.Idle;
                        }
                        else
                        {
                            throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                        }
                    }
                    else if (state == LexanState.ExpectEqualSignOrString)
                    {
                        // A key without '=' is a flag with a null value. The look-ahead token has
                        // already been read, so it becomes the next token instead of reading
                        // another one.
                        SetDescriptorParam(descriptor, token.AsString, null);
                        state = LexanState.Idle;
                        token = lookAheadToken;
                        continue;
                    }
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }

                token = parser.GetNextToken();
            }

            // A pair left unfinished at end of string is rejected.
            if (state != LexanState.Idle)
            {
                throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
            }
        }

        /// <summary>
        /// Flag keys can repeat or combine, so bits are OR-ed into any flags already stored. For "r
        /// w", the result is CanRead|CanReadValid|CanWrite|CanWriteValid (15).
        /// </summary>
        private void AddFlags(IDictionary<object, object> descriptor, PatriotAccessFlags flags)
        {
            object o;
            if (descriptor.TryGetValue(_flagsKey, out o))
            {
                flags |= (PatriotAccessFlags)o;
            }

            descriptor[_flagsKey] = flags;
        }

        /// <summary>
        /// Key names are matched case-insensitively. Module, form, action and role use
        /// Dictionary.Add, so naming one of them twice throws ArgumentException. Flag keys must
        /// have no value. Any other key is invalid.
        /// </summary>
        protected virtual void SetDescriptorParam(IDictionary<object, object> descriptor, string key, object value)
        {
            if (string.Compare(key, "module", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Module and role accept either a name or a number, because AccessCheck resolves
                // both ways. Form and action accept only strings.
                if (value is string || value is int)
                {
                    descriptor.Add(_moduleKey, value);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "form", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value is string)
                {
                    descriptor.Add(_formKey, value);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "action", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value is string)
                {
                    descriptor.Add(_actionKey, value);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "role", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value is string || value is int)
                {
                    descriptor.Add(_roleKey, value);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "r", StringComparison.InvariantCultureIgnoreCase) == 0
                    || string.Compare(key, "read", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value == null)
                {
                    AddFlags(descriptor, PatriotAccessFlags.CanRead | PatriotAccessFlags.CanReadValid);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "w", StringComparison.InvariantCultureIgnoreCase) == 0
                    || string.Compare(key, "write", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value == null)
                {
                    AddFlags(descriptor, PatriotAccessFlags.CanWrite | PatriotAccessFlags.CanWriteValid);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "rw", StringComparison.InvariantCultureIgnoreCase) == 0
                    || string.Compare(key, "readwrite", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value == null)
                {
                    AddFlags(descriptor, PatriotAccessFlags.CanRead | PatriotAccessFlags.CanReadValid
                        | PatriotAccessFlags.CanWrite | PatriotAccessFlags.CanWriteValid);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "moduleadmin", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value == null)
                {
                    AddFlags(descriptor, PatriotAccessFlags.ModuleAdmin | PatriotAccessFlags.ModuleAdminValid);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else if (string.Compare(key, "showinmenu", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (value == null)
                {
                    AddFlags(descriptor, PatriotAccessFlags.ShowInMenu | PatriotAccessFlags.ShowInMenuValid);
                }
                else
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }
            else
            {
                throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
            }
        }

        /// <summary>
        /// Checks structure first, then grants. Read, write and showinmenu flags need a form, an
        /// action needs a form, and a role or form needs a module, or the call throws. An unknown
        /// module, an unknown role name, a role mismatch or denied form access returns false.
        /// </summary>
        protected virtual bool AccessCheck(IDictionary<object, object> descriptor)
        {
            object o;

            PatriotAccessFlags flags = PatriotAccessFlags.None;
            if (descriptor.TryGetValue(_flagsKey, out o))
            {
                flags = (PatriotAccessFlags)o;
            }

            string form = null;
            if (descriptor.TryGetValue(_formKey, out o))
            {
                form = (string)o;
            }

            string action = null;
            if (descriptor.TryGetValue(_actionKey, out o))
            {
                action = (string)o;
            }

            // Only the Valid bits are tested here, so the question is whether any read, write or
            // menu flag was given at all.
            if ((flags & (PatriotAccessFlags.CanReadValid | PatriotAccessFlags.CanWriteValid | PatriotAccessFlags.ShowInMenuValid)) != 0)
            {
                if (form == null)
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }

            if (action != null)
            {
                if (form == null)
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }
            }

            PatriotModuleInfo module = null;
            bool containsModule = descriptor.TryGetValue(_moduleKey, out o);
            if (containsModule)
            {
                // The value type recorded by SetDescriptorParam picks the lookup: a string goes by
                // name, otherwise the value is unboxed as the int id.
                if ((o as string) != null)
                {
                    module = _patriotSetup.FindModuleByName((string)o);
                }
                else
                {
                    module = _patriotSetup.FindModuleById((int)o);
                }
            }

            if (descriptor.TryGetValue(_roleKey, out o))
            {
                if (!containsModule)
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }

                if (module == null)
                {
                    return false;
                }

                int roleId;
                if (o is string)
                {
                    // Role names are resolved against the user types defined for this module, so
                    // the same name can map to different ids in different modules.
                    IList<UserType> userTypes = _patriotSetup.GetUserTypesForModule(module);
                    if ( !TryGetRoleId(userTypes, (string)o, out roleId))
                    {
                        return false;
                    }
                }
                else
                {
                    roleId = (int)o;
                }

                // A zero id is rejected because TryGetRoleId uses 0 to mean not found.
                if (roleId == 0)
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }

                // The user must hold exactly this role in the module, compared by id.
                if (roleId != _identity.GetRoleForModule(module.Id))
                {
                    return false;
                }
            }

            if (form != null)
            {
                if (!containsModule)
                {
                    throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                }

                if (module == null)
                {
                    return false;
                }

                // A form given without read, write or showinmenu is checked as if rw had been
                // written.
                if ((flags & (PatriotAccessFlags.CanReadValid | PatriotAccessFlags.CanWriteValid | PatriotAccessFlags.ShowInMenuValid)) == 0)
                {
                    flags |= PatriotAccessFlags.CanRead | PatriotAccessFlags.CanReadValid
                         | PatriotAccessFlags.CanWrite | PatriotAccessFlags.CanWriteValid;
                }

                if (!CheckFormAccess(module, form, flags))
                {
                    return false;
                }
            }

            // A descriptor that reaches this point and holds at least one entry passes. One left
            // empty, for example by a string of only separators such as ";;", returns false.
            if (descriptor.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear, case-insensitive search in which the first matching name wins. On a miss, roleId
        /// is 0.
        /// </summary>
        private static bool TryGetRoleId(IList<UserType> list, string roleName, out int roleId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                UserType type = list[i];
                if (string.Compare(type.Name, roleName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    roleId = list[i].Id;
                    return true;
                }
            }

            roleId = 0;
            return false;
        }

        /// <summary>
        /// The user's own entry for this form is consulted first, then the entry for the user's
        /// role in the module. The result comes from the first role-type entry found. Without a
        /// matching role-type entry, the result is false.
        /// </summary>
        private bool CheckFormAccess(PatriotModuleInfo module, string form, PatriotAccessFlags access)
        {
            int userId = _identity.Id;
            // Keeps the Valid bits and shifts them down to the capability bits. For rw flags, 15 &
            // (2|8|32) = 10, and 10 >> 1 = 5, which is CanRead|CanWrite. ShowInMenuValid, 32,
            // becomes ShowInMenu, 16.
            PatriotAccessFlags accessMask = (PatriotAccessFlags)((int)(access & (PatriotAccessFlags.CanReadValid | PatriotAccessFlags.CanWriteValid | PatriotAccessFlags.ShowInMenuValid)) >> 1);

            if (module.FormAccessForUsers != null)
            {
                var formAccessList =
                    from formAccess in module.FormAccessForUsers
                    where (formAccess.UserId == userId) && (formAccess.Form == form)
                    select formAccess;

                foreach (AccessUserToForm formAccess in formAccessList)
                {
                    // Only the first user entry is examined. It can refuse access when it lacks
                    // any requested bit, but even when it passes, the loop breaks and the
                    // role-type check below still decides.
                    if ((formAccess.AccessFlags & accessMask) != accessMask)
                    {
                        return false;
                    }
                    break;
                }
            }

            if (module.FormAccessForUserTypes != null)
            {
                // The user type here is the role the identity holds in this module.
                int userType = _identity.GetRoleForModule(module.Id);

                var formAccessList =
                    from formAccess in module.FormAccessForUserTypes
                    where (formAccess.UserType == userType) && (formAccess.Form == form)
                    select formAccess;

                foreach (AccessUserTypeToForm formAccess in formAccessList)
                {
                    // The first matching role-type entry decides: every bit in the mask must be
                    // present.
                    return (formAccess.AccessFlags & accessMask) == accessMask;
                }
            }

            return false;
        }

        /// <summary>
        /// Called at the time of login before session is opened.
        /// </summary>
        public void OnLogon()
        {
            _identity.OnLogon();
        }

        /// <summary>
        /// Called at the time of logout after session is closed.
        /// </summary>
        public void OnLogoff()
        {
            _identity.OnLogoff();
        }

        /// <summary>
        /// Gets the date when the user logged on last time. 
        /// </summary>
        public DateTime LastLogonDate
        {
            get { return _identity.LastLogonDate; }
        }

        /// <summary>
        /// Gets the address where the user logged on last time. 
        /// </summary>
        public string LastLogonAddress
        {
            get { return _identity.LastLogonAddress; }
        }

        #region IPrincipal Members

        public IIdentity Identity
        {
            get { return _identity; }
        }

        public bool IsInRole(string role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(Messages.PatriotPrincipal_RoleStringInvalid);
            }

            if (role.Length == 0)
            {
                throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
            }

            // These two exact, case-sensitive strings return true before any parsing. Every other
            // string goes through the descriptor check.
            if ("Administrator".Equals(role) || "User Manager".Equals(role))
            {
                return true;
            }

            // A fresh descriptor is built for each call, so nothing carries over between role
            // checks.
            IDictionary<object, object> descriptor = new Dictionary<object, object>();
            Parse(descriptor, role);
            return AccessCheck(descriptor);
        }

        #endregion

        #region IFormattable Members

        /// <summary>
        /// Returns an empty string, never null, when there is no identity or its name is null.
        /// </summary>
        public override string ToString()
        {
            string s = null;

            if (_identity != null)
            {
                s = _identity.Name;
            }

            return s ?? string.Empty;
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (_identity == null)
            {
                return string.Empty;
            }

            return _identity.ToString(format, formatProvider);
        }

        #endregion

        /// <summary>
        /// Idle means no key is waiting for its value. Parse refuses to finish in any other state.
        /// </summary>
        private enum LexanState
        {
            Idle,
            ExpectEqualSignOrString,
            ExpectValue
        }

        private enum AccessDescriptorTokenType
        {
            None,
            EndOfString,
            String,
            Number,
            EqualSign
        }

        private struct AccessDescriptorToken
        {
            private AccessDescriptorTokenType _tokenType;
            private string _data;

            internal AccessDescriptorTokenType TokenType
            {
                get { return _tokenType; }
            }

            internal string AsString
            {
                get { return _data; }
            }

            /// <summary>
            /// Parses the text on each access. Parse reads it only from tokens typed Number, which
            /// hold digits only.
            /// </summary>
            internal int AsNumber
            {
                get { return int.Parse(_data); }
            }

            internal AccessDescriptorToken(AccessDescriptorTokenType type, string data)
            {
                _tokenType = type;
                _data = data;
            }

            internal AccessDescriptorToken(AccessDescriptorTokenType type)
            {
                _tokenType = type;
                _data = null;
            }
        }

        /// <summary>
        /// Splits a role string into tokens on demand. The read position persists between
        /// GetNextToken calls, so successive calls walk the string once, and calls after the end
        /// keep returning EndOfString.
        /// </summary>
        private class AccessDescriptorParser
        {
            private string _accessDescriptor;

            private int _pos;

            internal AccessDescriptorParser(string accessDescriptor)
            {
                _accessDescriptor = accessDescriptor;
                _pos = 0;
            }

            private enum ParserState
            {
                Idle,
                InString,
                InSingleQuoteString,
                InDoubleQuoteString,
                InNumber
            }

            internal AccessDescriptorToken GetNextToken()
            {
                // Scans from the saved position until one token is complete. Whitespace, ';' and
                // ',' between tokens are skipped. For "form='My Form'", successive calls yield
                // String form, EqualSign, String "My Form", then EndOfString.
                StringBuilder sb = new StringBuilder();
                int len = _accessDescriptor.Length;
                ParserState state = ParserState.Idle;
                AccessDescriptorTokenType tokenType = AccessDescriptorTokenType.None;
                bool endOfToken = false;

                while (_pos < len && !endOfToken)
                {
                    char ch = _accessDescriptor[_pos];
                    switch (state)
                    {
                        case ParserState.Idle:
                            // The opening quote is consumed and not kept, so quoted values can
                            // contain spaces, '=' and separators.
                            if (ch == '\'')
                            {
                                state = ParserState.InSingleQuoteString;
                                tokenType = AccessDescriptorTokenType.String;
                            }
                            else if (ch == '"')
                            {
                                state = ParserState.InDoubleQuoteString;
                                tokenType = AccessDescriptorTokenType.String;
                            }
                            else if (ch == '=')
                            {
                                tokenType = AccessDescriptorTokenType.EqualSign;
                                endOfToken = true;
                            }
                            else if (char.IsNumber(ch))
                            {
                                state = ParserState.InNumber;
                                tokenType = AccessDescriptorTokenType.Number;
                                sb.Append(ch);
                            }
                            else if (!char.IsWhiteSpace(ch) && ch != ';' && ch != ',')
                            {
                                state = ParserState.InString;
                                tokenType = AccessDescriptorTokenType.String;
                                sb.Append(ch);
                            }
                            // Separators fall through to this increment with no token started,
                            // which is how they are skipped.
                            _pos++;
                            break;
                        case ParserState.InString:
                            if (char.IsWhiteSpace(ch) || ch == ';' || ch == ',')
                            {
                                endOfToken = true;
                                _pos++;
                            }
                            else if (ch == '=')
                            {
                                // The '=' is left unconsumed so that the next call returns it as
                                // an EqualSign token.
                                endOfToken = true;
                            }
                            else
                            {
                                sb.Append(ch);
                                _pos++;
                            }
                            break;
                        case ParserState.InSingleQuoteString:
                            if (ch == '\'')
                            {
                                // The closing quote is consumed. Two quotes with nothing between
                                // them give an empty string token.
                                endOfToken = true;
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                            _pos++;
                            break;
                        case ParserState.InDoubleQuoteString:
                            if (ch == '"')
                            {
                                endOfToken = true;
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                            _pos++;
                            break;
                        case ParserState.InNumber:
                            if (char.IsNumber(ch))
                            {
                                sb.Append(ch);
                                _pos++;
                            }
                            else
                            {
                                // The first non-digit ends the number without being consumed.
                                // "12abc" therefore gives Number 12, then String "abc".
                                endOfToken = true;
                            }
                            break;
                    }
                }

                // Reaching the end of the input completes a bare word or number, but leaves a
                // quoted string unterminated, and that throws.
                if (!endOfToken)
                {
                    if (state == ParserState.InString || state == ParserState.InNumber)
                    {
                        endOfToken = true;
                    }
                    else if (state == ParserState.InSingleQuoteString || state == ParserState.InDoubleQuoteString)
                    {
                        throw new ArgumentException(Messages.PatriotPrincipal_RoleStringInvalid);
                    }
                }

                if (endOfToken)
                {
                    if (tokenType == AccessDescriptorTokenType.String || tokenType == AccessDescriptorTokenType.Number)
                    {
                        return new AccessDescriptorToken(tokenType, sb.ToString());
                    }
                    else
                    {
                        return new AccessDescriptorToken(tokenType);
                    }
                }

                // Also reached when only separators remained.
                return new AccessDescriptorToken(AccessDescriptorTokenType.EndOfString);
            }
        }
    }
}
