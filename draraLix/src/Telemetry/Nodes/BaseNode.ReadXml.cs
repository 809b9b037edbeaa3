using System;
using System.Xml;

namespace draraLix.Telemetry.Nodes {
	public abstract partial class BaseNode {

		/// <summary>
		/// The tree is only written, never read back.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			throw new NotSupportedException();
		}
	}
}
