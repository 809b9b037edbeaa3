/*
 * Authenticates a user name and password, returning a framework principal.
 */
using draraLix.ApplicationFramework4.Security.Principal;

namespace draraLix.ApplicationFramework4.Security.Users
{
	public interface IAuthenticationProvider
	{
		IFrameworkPrincipal	AuthenticateUser( string userName, string password );
	}
}
