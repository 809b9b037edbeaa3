/*
 * Adds logon and logoff callbacks and the last logon date and address to IPrincipal.
 */
using System;
using System.Security.Principal;

namespace draraLix.ApplicationFramework4.Security.Principal
{
	public interface IFrameworkPrincipal : IPrincipal
	{
		void		OnLogon();

		void		OnLogoff();
	
		DateTime	LastLogonDate{ get; }
	
		string	LastLogonAddress{ get; }
	}
}
