/*
 * Replaces the calling thread's principal with a given one and restores the earlier principal on
 * Dispose, so it suits a using block.
 */
using System;
using System.Security.Principal;
using System.Threading;

namespace draraLix.ApplicationFramework4.Security.Users
{
    public sealed class AppFrameworkSecurityContext: IDisposable
    {
        private IPrincipal _prevPrincipal;

        internal AppFrameworkSecurityContext(IPrincipal principal)
        {
            _prevPrincipal = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = principal;
        }

        public void Dispose()
        {
            Thread.CurrentPrincipal = _prevPrincipal;
        }
    }
}
