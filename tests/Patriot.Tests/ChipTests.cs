using System.Collections.Generic;
using draraLix.ApplicationFramework4.Patriot;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.Configuration;
using Xunit;

namespace Patriot.Tests
{
    /// <summary>Logging on with a chip card, looked up in the chip-card access database.</summary>
    [Collection("Patriot")]
    public class ChipTests
    {
        readonly PatriotProgram _program;
        public ChipTests(PatriotProgram program) { _program = program; }

        /// <summary>The provider as the framework makes it from an &lt;authentication&gt; section and its parameters.</summary>
        PatriotChipAuthenticationProvider Provider(string transforms)
        {
            var provider = new PatriotChipAuthenticationProvider(_program.App);
            ConfigurationHelper.Configure(provider, new Dictionary<string, object> { { "AccessDatabase", "DB_ACCESS" }, { "ChipCodeTransforms", transforms } });
            return provider;
        }

        static string UserOf(IAuthenticationProvider provider, string chipCode)
        {
            var principal = provider.AuthenticateUser(chipCode, null);
            return principal == null ? null : principal.Identity.Name;
        }

        [Fact]
        public void CardReaderCodeLogsItsOwnerOn()
        {
            var users = _program.App.UserManager;
            users.Logoff();
            users.RegisterAuthenticationProvider(Provider("Zware,Nibble"));
            try
            {
                users.Logon("0112345678", "");
                Assert.Equal("anna", users.CurrentUser.Identity.Name);
            }
            finally
            {
                users.Logoff();
                users.RegisterAuthenticationProvider(new PatriotAuthenticationProvider(_program.App));
            }
        }

        [Fact]
        public void EachTransformGivesACandidateCode()
        {
            // Zware takes only five-byte codes; Nibble takes any, in either letter case.
            Assert.Equal("carl", UserOf(Provider("Zware,Nibble"), "0a0b0c0d"));
            Assert.Null(UserOf(Provider("Identity"), "0A0B0C0D"));
        }

        [Fact]
        public void CodeIsLookedUpAsTypedWithoutTransformsOrWhenItIsNoHex()
        {
            Assert.Equal("carl", UserOf(Provider("Identity"), "XY12"));
            Assert.Equal("anna", UserOf(Provider("Nibble"), "ABC"));
            Assert.Equal("carl", UserOf(Provider("Nibble"), "XY12"));
        }

        [Fact]
        public void CodeNoTransformTakesIsRefused()
        {
            // Zware yields nothing for a four-byte code: there is nothing to look up.
            Assert.Null(UserOf(Provider("Zware"), "0A0B0C0D"));
        }

        [Fact]
        public void CardOfAPersonWithoutAUserIsRefused()
        {
            Assert.Null(UserOf(Provider("Nibble"), "C0FFEE"));
        }
    }
}
