/*
 * Configuration section that adds a "theme" string attribute and an optional "enableFormSkins"
 * flag to FaceSection, both read-only accessors over the section's attribute values.
 */
namespace draraLix.ApplicationFramework4.Face.Dx
{
    using System.Configuration;
    using draraLix.ApplicationFramework4.Configuration;

    public class DxFaceSection : FaceSection
    {
        [ConfigurationProperty("theme")]
        public string SkinStyle
        {
            get { return (string) base["theme"]; }
        }

        [ConfigurationProperty("enableFormSkins")]
        public bool? EnableFormSkins
        {
            get { return (bool?) base["enableFormSkins"]; }
        }
    }
}
