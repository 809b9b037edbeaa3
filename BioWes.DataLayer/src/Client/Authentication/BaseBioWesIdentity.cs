/*
 * Provides the shared identity behind the framework and .NET interfaces: a name plus an integer
 * id, which is -1 when not given. The id is exposed through Id and both unique-id interfaces. By
 * default the identity is unauthenticated and has empty first and last names whose setters throw
 * NotSupportedException; subclasses override these. Equality looks only at Name.
 */
using System.Globalization;
using draraLix.ApplicationFramework4.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
	abstract class BaseBioWesIdentity : IFrameworkIdentity, System.Security.Principal.IIdentity, draraLix.ComponentModel.IUniqueId, draraLix.ComponentModel.IUniqueId<int>
	{
		private int _id;
		private string _name;

		public int Id
		{
			get { return _id; }
		}

		protected BaseBioWesIdentity(string name) : this(name, -1)
		{			
		}

		protected BaseBioWesIdentity(string name, int id)
		{
			_name = name;
			_id = id;
		}

		public virtual string FirstName
		{
			get { return string.Empty; }
			set { throw new System.NotSupportedException(); }
		}

		public virtual string LastName
		{
			get { return string.Empty; }
			set { throw new System.NotSupportedException(); }
		}

		public string AuthenticationType
		{
			get { return @"BioWes"; }
		}

		public virtual bool IsAuthenticated
		{
			get { return false; }
		}

		public string Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			// Falls back to the id when the name is null, so a null name with id 7 gives "7".
			return Name ?? _id.ToString(CultureInfo.InvariantCulture);
		}

		object draraLix.ComponentModel.IUniqueId.UniqueId
		{
			get { return _id; }
		}

		int draraLix.ComponentModel.IUniqueId<int>.UniqueId
		{
			get { return _id; }
		}

		public override bool Equals(object obj)
		{
			var identity = obj as System.Security.Principal.IIdentity;			
			if (identity != null)
			{
				// Compares against any IIdentity by name only, ignoring id and concrete type.
				if (identity.Name == Name)
					return true;
				return false;			
			}
			return false;
		}
	}
}
