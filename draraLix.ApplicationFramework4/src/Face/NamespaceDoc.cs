/*
 * Declares an empty internal class with no members.
 */
namespace draraLix.ApplicationFramework4.Face
{
    class NamespaceDoc
    {
    }
}
