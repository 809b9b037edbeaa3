using System.Configuration;
using draraLix.Security.Cryptography;

namespace draraLix.ApplicationFramework4.Configuration
{
    /// <summary>
    /// The users of the simple authentication provider: each user element holds the name and the
    /// password hash, written in the section's password format (Clear keeps the plain password).
    /// </summary>
    public sealed class UsersSection : ConfigurationSection
    {
        [ConfigurationProperty("passwordFormat", DefaultValue = HashAlgorithmType.Clear)]
        public HashAlgorithmType PasswordFormat
        {
            get
            {
                return (HashAlgorithmType)this["passwordFormat"];
            }
        }

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public UserElementCollection Users
        {
            get
            {
                return (UserElementCollection)base[""];
            }
        }
    }

    public sealed class UserElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string UserName
        {
            get
            {
                return (string)this["name"];
            }
        }

        [ConfigurationProperty("password", IsRequired = true)]
        public string PasswordHash
        {
            get
            {
                return (string)this["password"];
            }
        }
    }

    [ConfigurationCollection(typeof(UserElement), AddItemName = "user", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public sealed class UserElementCollection : ConfigurationElementCollection
    {
        protected override string ElementName
        {
            get { return "user"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new UserElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((UserElement)element).UserName;
        }
    }
}
