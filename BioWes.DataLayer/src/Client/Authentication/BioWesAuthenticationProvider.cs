using draraLix.Configuration;
using draraLix.Data.Common;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
	/// <summary>
	/// Specifies BioWes authentication mode
	/// </summary>
	public sealed class BioWesAuthenticationProvider : IAuthenticationProvider, IParameterConfigurable
	{
		/// <summary>
		/// Built once from the database setup and used for every sign-in.
		/// </summary>
		private IdentityLoader _loader;

		/// <summary>
		/// Initializes new instance of the BioWes authentication provider
		/// </summary>
		/// <param name="database">Data layer description</param>
		public BioWesAuthenticationProvider(DatabaseSetup database)
		{
			_loader = new IdentityLoader(database);
		}

		private IAppFramework _appFramework;

		/// <summary>
		/// The framework creates the provider named in the security/authentication section through
		/// this constructor; its parameter "database" names the storage in the framework's database list.
		/// </summary>
		public BioWesAuthenticationProvider(IAppFramework appFramework)
		{
			_appFramework = appFramework;
		}

		public void SetParameter(string name, object value)
		{
			if (name == "database")
				_loader = new IdentityLoader(_appFramework.DatabaseList[(string)value]);
		}

		/// <summary>
		/// Authenticates user against BioWes data layer
		/// </summary>
		/// <param name="userName">User name</param>
		/// <param name="password">User password</param>
		public IFrameworkPrincipal AuthenticateUser(string userName, string password)
		{
			// A null identity means the credentials were rejected, and the caller gets null
			// instead of an exception.
			var identity = _loader.TryLoad(userName, password);
			if (identity == null)
				return null;

			return new BioWesPrincipal(identity);
		}
	}
}
