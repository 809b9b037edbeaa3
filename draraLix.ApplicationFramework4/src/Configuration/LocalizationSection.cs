/*
 * Configuration section named by SectionName that exposes its optional culture attribute as an
 * unparsed string, leaving its interpretation to callers.
 */
using System.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class LocalizationSection : ConfigurationSection
    {
        public const string SectionName = "localization";        

        [ConfigurationProperty("culture")]        
        public string Culture
        {
            get
            {
                return (string)this["culture"];
            }
        }
}
}
