using System;

namespace BioWes.DataLayer.Client.Access
{
	/// <summary>
	/// Represents access level given to the requested object
	/// </summary>
	public class AccessLevel
	{
		/// <summary>
		/// Name used for the access level given to the creator of an object.
		/// </summary>
		internal const string InnerCreatorAccessLevelName = "Owner";

		private int _level;
		private Permission _permission;
		private string _name;

		/// <summary>
		/// Permission given to the requested object
		/// </summary>
		public Permission Permission
		{
			get { return _permission; }
		}

		/// <summary>
		/// Name of the access level
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		internal AccessLevel(int level, string name)
		{
			_level = level;
			// The numeric level is cast straight to Permission, so database level values must
			// match the Permission enum values.
			_permission = (Permission)level;
			_name = name;
		}

		/// <summary>
		/// Returns string representation of the object
		/// </summary>
		/// <returns>String representation of the object</returns>
		public override string ToString()
		{
			return _name;
		}
	}
}
