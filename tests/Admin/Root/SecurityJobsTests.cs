using System;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Security;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// Jobs 23-27 of the admin page: local users, groups, permissions, the directory harvest (the
    /// shared slapd of site/services.sh) and federated principals, through AdminPage's page methods
    /// on a request whose OWIN context holds the Identity managers.
    /// </summary>
    [Collection("Configuration database")]
    public class SecurityJobsTests : IDisposable
    {
        private readonly ConfigDatabase m_config = new ConfigDatabase();
        private readonly SecurityDatabaseFixture m_security = new SecurityDatabaseFixture();

        public SecurityJobsTests()
        {
            ConfigurationManager.RefreshAppSettings();
            m_security.NewRequest();
        }

        public void Dispose()
        {
            m_security.Dispose();
            m_config.Dispose();
        }

        private static string[] UserNames()
        {
            return AdminPage.GetAllUsers().Select(u => AdminKit.Get<string>(u, "userName")).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Job23_CreatesUpdatesAndRemovesLocalUsers()
        {
            object created = AdminPage.CreateUser("ann", "Passw0rd!", "ann@talbenor.test");
            Assert.True(AdminKit.Get<bool>(created, "Result"));
            string id = AdminKit.Get<string>(created, "UserId");
            Assert.False(AdminKit.Get<bool>(AdminPage.CreateUser("ann", "Passw0rd!", "other@talbenor.test"), "Result"));

            Assert.True(AdminKit.Get<bool>(AdminPage.UpdateUserData("anne", "anne@talbenor.test", true, id), "Result"));
            object info = AdminPage.GetUserInformation(id);
            Assert.Equal("anne@talbenor.test", AdminKit.Get<string>(info, "email"));
            Assert.True(AdminKit.Get<bool>(info, "isLocked"));

            AdminPage.CreateUser("bob", "Passw0rd!", "bob@talbenor.test");
            AdminPage.CreateUser("cy", "Passw0rd!", "cy@talbenor.test");
            Assert.Equal(new[] { "anne", "bob", "cy" }, UserNames());
            Assert.True(AdminPage.RemoveUserData("anne"));
            AdminPage.RemoveUsers(new[] { "bob" });
            Assert.Equal(new[] { "cy" }, UserNames());
            AdminPage.DeleteAllUsers();
            Assert.Empty(UserNames());
        }

        [Fact]
        public void Job24_ManagesGroupsAndTheirMembers()
        {
            AdminPage.CreateUser("ann", "Passw0rd!", "ann@talbenor.test");
            Assert.True(AdminPage.AddGroup("Planners"));
            Assert.True(AdminPage.AddGroup("Viewers"));
            Assert.False(AdminPage.AddGroup("Planners"));

            Assert.Equal(new[] { "ann" }, AdminPage.AddUserToGroup("ann", "Planners"));
            Assert.Equal(new[] { "ann" }, AdminPage.GetUsersFromGroup("Planners"));
            Assert.Empty(AdminPage.RemoveUserFromGroup("ann", "Planners"));

            object removed = AdminPage.RemoveGroup("Planners");
            Assert.True(AdminKit.Get<bool>(removed, "Result"));
            Assert.Equal(new[] { "Viewers" }, AdminKit.Get<string[]>(removed, "Groups"));
            AdminPage.AddGroup("Editors");
            AdminPage.RemoveRoles(new[] { "Viewers" });
            Assert.Equal(new[] { "Editors" }, AdminPage.GetAllRoles().Select(r => AdminKit.Get<string>(r, "roleName")));
            AdminPage.DeleteAllRoles();
            Assert.Empty(AdminPage.GetAllRoles());
        }

        [Fact]
        public void Job25_SetsMapAndAddInPermissionsForAUserAndAGroup()
        {
            string userId = AdminKit.Get<string>(AdminPage.CreateUser("ann", "Passw0rd!", "ann@talbenor.test"), "UserId");
            AdminPage.AddGroup("Planners");
            string roleId = AdminKit.Get<string>(AdminPage.GetAllRoles().Single(), "id");
            var maps = new[] { new ApplicationMap { MapId = 1, Name = "Town", Allowed = true } };
            var addIns = new[] { new ApplicationAddIn { AddInId = 2, Name = "Print", Allowed = false } };

            Assert.True(AdminPage.UpdateUserPermissions(userId, maps, addIns));
            Assert.True(AdminPage.UpdateGroupPermissions(roleId, maps, new ApplicationAddIn[0]));

            object user = AdminPage.GetUserPermissions(userId);
            Assert.Equal("Town", AdminKit.Get<ApplicationMap[]>(user, "maps").Single().Name);
            Assert.False(AdminKit.Get<ApplicationAddIn[]>(user, "addins").Single().Allowed);
            Assert.True(AdminKit.Get<ApplicationMap[]>(AdminPage.GetGroupPermissions(roleId), "maps").Single().Allowed);
            Assert.False(AdminPage.UpdateUserPermissions("no such user", maps, addIns));
        }

        [Fact]
        public void Job26_HarvestsUsersAndGroupsFromTheDirectory()
        {
            m_config.Insert("UPDATE AppSettings SET Value = '127.0.0.1:3890' WHERE Key = 'Talbenor.Security.ADDomain'");
            m_config.Insert("UPDATE AppSettings SET Value = 'ou=Users,dc=talbenor,dc=test' WHERE Key = 'Talbenor.Security.ADUserContainer'");
            m_config.Insert("UPDATE AppSettings SET Value = 'ou=Groups,dc=talbenor,dc=test' WHERE Key = 'Talbenor.Security.ADGroupContainer'");
            AdminPage.CreateUser("local", "Passw0rd!", "local@talbenor.test");

            object users = AdminPage.HarvestADUsers();
            object roles = AdminPage.HarvestADRoles();

            Assert.Equal(new[] { 3, 3, 1 }, new[] { "NumberFound", "NumberAdded", "NumberRemoved" }.Select(n => AdminKit.Get<int>(users, n)));
            Assert.Contains("aarcher", UserNames());
            Assert.DoesNotContain("local", UserNames());
            Assert.Equal(3, AdminKit.Get<int>(roles, "NumberAdded"));
            Assert.Contains(AdminPage.GetAllRoles(), r => AdminKit.Get<string>(r, "roleName") == "Map Editors");
            Assert.Equal(0, AdminKit.Get<int>(AdminPage.HarvestADUsers(), "NumberAdded"));
        }

        [Fact]
        public void Job27_RegistersFederatedUsersAndRoles()
        {
            object user = AdminPage.AddFederatedUser("ann@idp.test");
            object role = AdminPage.AddFederatedRole("idp-planners");

            Assert.True(AdminKit.Get<bool>(user, "result"));
            Assert.True(AdminKit.Get<bool>(role, "result"));
            Assert.Equal("ann@idp.test", AdminKit.Get<string>(AdminPage.GetUserInformation(AdminKit.Get<string>(user, "principalId")), "userName"));
            Assert.False(AdminKit.Get<bool>(AdminPage.AddFederatedRole("idp-planners"), "result"));
        }
    }
}
