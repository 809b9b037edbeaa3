/*
 * Defines a fixed set of object kinds, each a shared instance holding a one-character code. The
 * private constructor keeps Protocol and ProtocolTemplate as the only two instances, so reference
 * comparison tells them apart.
 */
using System;

namespace BioWes.DataLayer.Client.Access
{
	class ObjectType
	{
		#region Constants

		private static readonly ObjectType _protocol = new ObjectType("P");
		private static readonly ObjectType _protocolTemplate = new ObjectType("D");

		#endregion
		#region Properties

		private string _char;
		public string Char { get { return _char; } }

		#endregion
		#region Constructors

		/// <summary>
		/// Private, so no code outside this class can create a third kind.
		/// </summary>
		private ObjectType(string character)
		{
			_char = character;
		}

		#endregion
		#region Methods

		public override string ToString()
		{
			return _char;
		}

		#endregion
		#region Static Properties

		public static ObjectType Protocol { get { return _protocol; } }
		public static ObjectType ProtocolTemplate { get { return _protocolTemplate; } }

		#endregion
	}
}
