using System;
using System.Security;
using draraLix.ApplicationFramework4.Patriot;
using Xunit;

namespace Patriot.Tests
{
    /// <summary>Logging on as a Patriot user through the framework, and the user's roles.</summary>
    [Collection("Patriot")]
    public class LogonTests
    {
        readonly PatriotProgram _program;
        public LogonTests(PatriotProgram program) { _program = program; }

        PatriotPrincipal LogOn(string name, string password)
        {
            _program.App.UserManager.Logoff();
            _program.App.UserManager.Logon(name, password);
            return (PatriotPrincipal)_program.App.UserManager.CurrentUser;
        }

        [Fact]
        public void UserLogsOnWithHerPasswordAndTheLogonIsRecorded()
        {
            var before = DateTime.Now.AddSeconds(-1);
            var anna = LogOn("anna", "secret");

            var identity = (PatriotIdentity)anna.Identity;
            Assert.Equal("anna", identity.Name);
            Assert.Equal(PatriotProgram.Anna, identity.Id);
            Assert.Equal("ANNA", identity.FirstName);
            Assert.True((DateTime)PatriotProgram.Sql(_program.Patriot, "SELECT USER_LAST_LOGIN FROM USERS WHERE ID_USER = @p0", PatriotProgram.Anna) >= before);
        }

        [Fact]
        public void WrongPasswordAndBlockedUserAreRefused()
        {
            Assert.Null(LogOn("anna", "Secret"));
            Assert.Null(LogOn("nobody", "secret"));

            var blocked = Assert.Throws<SecurityException>(() => LogOn("bob", "bob"));
            Assert.Contains("blocked", blocked.Message);
            Assert.Null(_program.App.UserManager.CurrentUser);
        }

        [Fact]
        public void RolesFollowTheUserTypeInEachModule()
        {
            var anna = LogOn("anna", "secret");

            Assert.True(anna.IsInRole("module=Stock role=Clerk"));
            Assert.False(anna.IsInRole("module=Stock role=Manager"));
            Assert.True(anna.IsInRole("module=Stock role=1"));
            // Lab's user types are in its MariaDB database.
            Assert.True(anna.IsInRole("module=Lab role=Analyst"));
            Assert.False(anna.IsInRole("module=Reports role=Reader"));
            Assert.False(anna.IsInRole("module=Nowhere role=Clerk"));
            Assert.False(anna.IsInRole("module=Stock role=Janitor"));
            // A number or a quoted value may be followed by a separator before the next key.
            Assert.True(anna.IsInRole("module=1; role='Clerk', form=PriceList r"));
        }

        [Fact]
        public void FormRightsComeFromTheUserTypeAndTheUserCanOnlyLoseThem()
        {
            var anna = LogOn("anna", "secret");

            // Clerks may read prices but not change them.
            Assert.True(anna.IsInRole("module=Stock form=PriceList r"));
            Assert.True(anna.IsInRole("module=Stock form=PriceList showinmenu"));
            Assert.False(anna.IsInRole("module=Stock form=PriceList w"));
            Assert.False(anna.IsInRole("module=Stock form=PriceList"));
            // Clerks may write the stock list, but Anna's own row takes writing away.
            Assert.True(anna.IsInRole("module=Stock form=StockList read"));
            Assert.False(anna.IsInRole("module=Stock form=StockList rw"));
            // A form no rule names is closed.
            Assert.False(anna.IsInRole("module=Stock form=Unknown r"));

            var carl = LogOn("carl", "carl");
            Assert.True(carl.IsInRole("module=Stock role=Manager form=PriceList rw"));
            Assert.False(carl.IsInRole("module=Stock form=StockList r"));
        }

        [Theory]
        [InlineData("form=PriceList r")]          // a form needs its module
        [InlineData("role=Clerk")]                // so does a role
        [InlineData("module=Stock w")]            // a right needs its form
        [InlineData("module=Stock action=Print")] // so does an action
        [InlineData("module=Stock role=0")]       // no user type has id 0
        [InlineData("module=Stock colour=red")]   // unknown key
        [InlineData("module=Stock r=1")]          // a right takes no value
        [InlineData("module=")]                   // a key without its value
        [InlineData("module='Stock")]             // unclosed quote
        public void MalformedRoleIsAnError(string role)
        {
            var anna = LogOn("anna", "secret");
            Assert.Throws<ArgumentException>(() => anna.IsInRole(role));
        }
    }
}
