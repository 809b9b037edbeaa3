/*
 * Configuration section named "face" with one required type attribute, returned as the raw type
 * name string; reading it resolves nothing.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class FaceSection : ConfigurationSection
    {
        public const string SectionName = "face";

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                return (string)this["type"];
            }
        }
    }
}
