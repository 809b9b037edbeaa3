using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using draraLix.ApplicationFramework4.Patriot;
using draraLix.ApplicationFramework4.Security.Users;
using Xunit;

namespace Patriot.Tests
{
    /// <summary>A user manager administers the Patriot users through the API.</summary>
    [Collection("Patriot")]
    public class AdministrationTests
    {
        readonly PatriotProgram _program;
        public AdministrationTests(PatriotProgram program) { _program = program; }

        /// <summary>The administrator logs on; the framework's security context makes him the thread's principal.</summary>
        IDisposable AsAdministrator()
        {
            UserManager users = _program.App.UserManager;
            users.Logoff();
            users.Logon("admin", "admin");
            return users.CreateSecurityContext();
        }

        static UserType StockUserType(string name)
        {
            return PatriotSetup.Instance.GetModuleUserTypes("Stock").Single(t => t.Name == name);
        }

        [Fact]
        public void NewUserWithModuleAccessIsSavedListedAndLogsOn()
        {
            using (AsAdministrator())
            {
                var fred = PatriotIdentityLoader.CreateNewIdentity("fred", "fred's password");
                fred.FirstName = "Fred";
                fred.Email = "fred@example.org";
                fred.Save();
                Assert.True(fred.Id > 10, "The id comes from the generator GEN_USERS_ID.");
                fred.SetModuleAccess("Stock", StockUserType("Manager"));

                var listed = PatriotIdentityLoader.LoadIdentityList().Single(u => u.Name == "fred");
                Assert.Equal(fred.Id, listed.Id);
                Assert.Equal("fred@example.org", listed.Email);
                Assert.Equal("Manager", listed.GetModuleAccess("Stock").Name);
                Assert.Contains(PatriotIdentityLoader.LoadIdentityList(), u => u.Name == "admin");
            }

            _program.App.UserManager.Logon("fred", "fred's password");
            Assert.True(_program.App.UserManager.CurrentUser.IsInRole("module=Stock role=Manager"));
        }

        [Fact]
        public void SavingAgainUpdatesTheSameUserAndAForcedPasswordLogsOn()
        {
            using (AsAdministrator())
            {
                var gina = PatriotIdentityLoader.CreateNewIdentity("gina", "one");
                gina.Save();
                int id = gina.Id;
                gina.ForcePassword("two");
                gina.Blocked = true;
                gina.Save();
                Assert.Equal(id, gina.Id);
                var saved = PatriotIdentityLoader.LoadIdentityList().Where(u => u.Name == "gina").ToList();
                Assert.Equal(id, Assert.Single(saved).Id);
                Assert.True(saved[0].Blocked);
                Assert.Throws<System.Security.SecurityException>(() => _program.App.UserManager.Logon("gina", "two"));
            }
        }

        [Fact]
        public void ModuleAccessIsReplacedNotAdded()
        {
            using (AsAdministrator())
            {
                var hugo = PatriotIdentityLoader.CreateNewIdentity("hugo", "hugo");
                hugo.Save();
                hugo.SetModuleAccess(1, StockUserType("Clerk"));
                hugo.SetModuleAccess("Stock", StockUserType("Manager"));

                Assert.Equal(1, Convert.ToInt32(PatriotProgram.Sql(_program.Patriot, "SELECT COUNT(*) FROM MODULES_ACCESS WHERE ID_USER = @p0", hugo.Id)));
                var loaded = PatriotIdentityLoader.LoadIdentity(hugo.Id, PatriotIdentityLoadOptions.ThrowIfNotFound);
                Assert.Equal("Manager", loaded.GetModuleAccess(1).Name);
            }
        }

        [Fact]
        public void UserWhoseInsertFailsStaysUnsaved()
        {
            using (AsAdministrator())
            {
                var second = PatriotIdentityLoader.CreateNewIdentity("anna", "x");
                Assert.ThrowsAny<DbException>(() => second.Save());
                Assert.Equal(0, second.Id);
                Assert.Single(PatriotIdentityLoader.LoadIdentityList(), u => u.Name == "anna");
            }
        }

        [Fact]
        public void BadNamesModulesAndIdsAreRefused()
        {
            using (AsAdministrator())
            {
                Assert.Throws<ArgumentException>(() => PatriotIdentityLoader.CreateNewIdentity(" ", "x"));
                Assert.Throws<ArgumentNullException>(() => PatriotIdentityLoader.CreateNewIdentity("ivan", null));
                var ivan = PatriotIdentityLoader.CreateNewIdentity();
                ivan.AssignName("ivan");
                Assert.Throws<InvalidOperationException>(() => ivan.AssignName("ivo"));
                Assert.Throws<ArgumentException>(() => ivan.SetModuleAccess("Nowhere", StockUserType("Clerk")));
                Assert.Throws<ArgumentException>(() => PatriotSetup.Instance.GetModuleUserTypes("Nowhere"));
                Assert.Throws<ArgumentException>(() => PatriotIdentityLoader.LoadIdentity(0, PatriotIdentityLoadOptions.None));
            }
        }

        [Fact]
        public void MissingUserFollowsTheLoadOptions()
        {
            Assert.Null(PatriotIdentityLoader.LoadIdentity(999, PatriotIdentityLoadOptions.LogIfNotFound));
            Assert.Throws<KeyNotFoundException>(() => PatriotIdentityLoader.LoadIdentity("nobody", PatriotIdentityLoadOptions.ThrowIfNotFound));
            var substitute = PatriotIdentityLoader.LoadIdentity(999, PatriotIdentityLoadOptions.SubstituteIfNotFound);
            Assert.Equal(999, substitute.Id);
            Assert.Null(substitute.Name);
            // Always substituting skips the database, even for a user that is there.
            Assert.Null(PatriotIdentityLoader.LoadIdentity(PatriotProgram.Carl, PatriotIdentityLoadOptions.SubstituteAlways).Name);
        }
    }
}
