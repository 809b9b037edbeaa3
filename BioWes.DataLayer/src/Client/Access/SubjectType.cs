/*
 * Defines a fixed set of subject kinds, each a shared instance holding a one-character code. The
 * private constructor keeps User and UserGroup as the only two instances, so reference comparison
 * tells them apart.
 */
using System;

namespace BioWes.DataLayer.Client.Access
{
	class SubjectType
	{
		#region Constants

		private static readonly SubjectType _user = new SubjectType("U");
		private static readonly SubjectType _userGroup = new SubjectType("G");

		#endregion
		#region Properties

		private string _char;
		public string Char { get { return _char; } }

		#endregion
		#region Constructors

		/// <summary>
		/// Private, so no code outside this class can create a third kind.
		/// </summary>
		private SubjectType(string character)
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

		public static SubjectType User { get { return _user; } }
		public static SubjectType UserGroup { get { return _userGroup; } }

		#endregion
	}
}
