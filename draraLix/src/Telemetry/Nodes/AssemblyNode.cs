using System.Reflection;
using draraLix.Resources;

namespace draraLix.Telemetry.Nodes {

	/// <summary>
	/// An assembly node class. Represents assembly in the assemblies container.
	/// </summary>
	public class AssemblyNode : SimpleNode<string> {

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyNode"/> class,
		/// for the specified assembly and key.
		/// </summary>
		public AssemblyNode(Assembly assembly, string key)
			: base(Messages.AssemblyNode_Title, key, assembly.GetName().Name) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyNode"/> class,
		/// for the specified assembly.
		/// </summary>
		public AssemblyNode(Assembly assembly)
			: this(assembly, null) {
		}
	}
}
