/*
 * Extends IIdentity with settable first and last name properties.
 */
using System.Security.Principal;

namespace draraLix.ApplicationFramework4.Security.Principal
{
	public interface IFrameworkIdentity : IIdentity
	{
		string	FirstName{ get; set; }

		string	LastName{ get; set; }
	}
}
