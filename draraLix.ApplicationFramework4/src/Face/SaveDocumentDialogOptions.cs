/*
 * Two option flags, MultipleDocuments and Hierarchy, both false by default.
 */
namespace draraLix.ApplicationFramework4.Face
{
        public class SaveDocumentDialogOptions
        {
                public bool MultipleDocuments { get; set; }
                public bool Hierarchy { get; set; }
        }
}
