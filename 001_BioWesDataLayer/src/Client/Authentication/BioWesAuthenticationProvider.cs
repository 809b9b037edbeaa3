using draraLix.Data.Common;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
	/// <summary>
	/// Specifies BioWes authentication mode
	/// </summary>
	public sealed class BioWesAuthenticationProvider : IAuthenticationProvider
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
