namespace draraLix.ApplicationFramework4 {
	/// <exclude />
	internal class NamespaceDoc {}
}
