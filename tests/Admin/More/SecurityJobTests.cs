/*
 * Checks the security admin for each sign-in kind, against an identity store from a class fixture
 * and a throwaway configuration database. The constructor makes a claims-aware request current
 * with the fixture's identity managers and deletes all users and roles, so each test starts empty;
 * Request swaps in a new request for another sign-in kind. Dialogs are hosted through AdminHost
 * and their configs are read as JavaScript. AdminPage methods are called directly, and their
 * answers pass through AdminHost.Wire to show the JSON the browser gets.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Talbenor.Web.Security.ClaimsAware;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.Menu;
using Talbenor.Web.UI.Controls.Admin.Security;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Security;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// Security admin: the dialog shown for the site's sign-in kind,
    /// the page methods its control names, and the users, groups and permissions they change.
    /// Each test starts from an empty identity store.
    /// </summary>
    [Collection("Configuration database")]
    public class SecurityJobTests : IClassFixture<SecurityDatabaseFixture>, IDisposable
    {
        /// <summary>
        /// IClassFixture shares this store with every test of the class, so its contents outlive a
        /// single test. That is why the constructor clears users and roles.
        /// </summary>
        private readonly SecurityDatabaseFixture m_security;
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public SecurityJobTests(SecurityDatabaseFixture security)
        {
            m_security = security;
            m_db.AddMap("secure", true);
            Request(AuthenticationType.ClaimsAware);
            // The clearing runs after the request is made, because the page methods work through
            // the identity managers registered on that request.
            AdminPage.DeleteAllUsers();
            AdminPage.DeleteAllRoles();
        }

        public void Dispose()
        {
            m_db.Dispose();
            // App settings are reloaded so that directory settings written into the database by a
            // test are not left in effect.
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
        }

        private void Request(AuthenticationType type)
        {
            // Each call replaces HttpContext.Current. NewRequest without a fixture registers
            // nothing, so the managers are registered here with the requested sign-in kind.
            IdentityOwinModule.Register(AdminHost.NewRequest(), m_security.ConnectionString, type);
        }

        /// <summary>Each name a control's config hands the browser as a page method is one on AdminPage.</summary>
        private static void AssertPageMethods(string config, params string[] keys)
        {
            foreach (string key in keys)
            {
                // Reads a page method name from cfg.methods, then looks for a public static method
                // of that name on AdminPage that carries an attribute whose type is named
                // WebMethodAttribute.
                string name = AdminHost.Config(config, "cfg.methods." + key);
                MethodInfo method = typeof(AdminPage).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
                Assert.True(method != null && method.GetCustomAttributes().Any(a => a.GetType().Name == "WebMethodAttribute"), key + " names " + name);
            }
        }

        [Fact]
        public void LocalUserIsCreatedEditedAndRemoved()
        {
            CreateUserDialog dialog = AdminHost.Load(new CreateUserDialog { ID = "users" });
            // Falls back to searching the dialog's tree when AdminControl is null. IsType then
            // requires exactly CreateUserControl.
            Assert.Equal("create", AdminHost.Config(Assert.IsType<CreateUserControl>(dialog.AdminControl ?? AdminHost.Child<CreateUserControl>(dialog)).GetConfig(), "cfg.mode"));

            var created = AdminHost.Wire(AdminPage.CreateUser("dave", "Pa55word!", "dave@example.org"));
            Assert.True((bool)created["Result"]);
            // A second create with a name that differs only in case fails through Result false
            // rather than an exception.
            Assert.False((bool)AdminHost.Wire(AdminPage.CreateUser("Dave", "other", "d@example.org"))["Result"]);
            string id = (string)created["UserId"];

            AdminHost.Load(new ManageUsersDialog());
            Assert.Equal(new[] { "dave" }, AdminPage.GetAllUsers().Select(u => (string)AdminHost.Wire(u)["userName"]));
            // The third argument sets the lock flag, which is read back as isLocked.
            Assert.True((bool)AdminHost.Wire(AdminPage.UpdateUserData("david", "david@example.org", true, id))["Result"]);
            var info = AdminHost.Wire(AdminPage.GetUserInformation(id));
            Assert.Equal(new object[] { "david", "david@example.org", true }, new[] { info["userName"], info["email"], info["isLocked"] });
            // An unknown user id gives Result false rather than an exception.
            Assert.False((bool)AdminHost.Wire(AdminPage.UpdateUserData("x", "x@example.org", false, "no-such-id"))["Result"]);

            // Removal goes by user name, so it must use the name given in the update.
            Assert.True(AdminPage.RemoveUserData("david"));
            Assert.Empty(AdminPage.GetAllUsers());
        }

        [Fact]
        public void GroupsAndTheirMembersAreShownAndChanged()
        {
            AdminPage.CreateUser(@"TOWN\erin", "Pa55word!", "erin@example.org");
            Assert.True(AdminPage.AddGroup(@"TOWN\Planners"));
            // A group name that differs only in case from an existing group is refused.
            Assert.False(AdminPage.AddGroup(@"town\planners"));

            GroupsDialog dialog = AdminHost.Load(new GroupsDialog { ID = "groups" });
            string config = AdminHost.Child<GroupsControl>(dialog).GetConfig();
            // The user and group names are then read from the config itself, so the page methods
            // get exactly what the browser would send.
            Assert.Equal(@"TOWN\Planners|TOWN\erin", AdminHost.Config(config, "cfg.groups[0] + '|' + cfg.allUsers[0].userName"));

            string user = AdminHost.Config(config, "cfg.allUsers[0].userName");
            string group = AdminHost.Config(config, "cfg.groups[0]");
            // AddUserToGroup answers with the group's members after the change. Adding the same
            // member a second time throws.
            Assert.Equal(new[] { user }, AdminPage.AddUserToGroup(user, group));
            Assert.ThrowsAny<Exception>(() => AdminPage.AddUserToGroup(user, group));
            Assert.Equal(new[] { user }, AdminPage.GetUsersFromGroup(group));
            // RemoveUserFromGroup answers with the remaining members, here none.
            Assert.Empty(AdminPage.RemoveUserFromGroup(user, group));

            var removed = AdminHost.Wire(AdminPage.RemoveGroup(group));
            Assert.True((bool)removed["Result"]);
            // Groups holds the groups left after the removal; Wire turns that list into an
            // ArrayList.
            Assert.Empty((ArrayList)removed["Groups"]);
        }

        [Theory]
        [InlineData(SecurityDialog.PermissionType.Users)]
        [InlineData(SecurityDialog.PermissionType.Groups)]
        public void PermissionsAreListedForEveryMapAndStored(SecurityDialog.PermissionType type)
        {
            m_db.AddMap("parks");
            SecurityDialog dialog = AdminHost.Load(new SecurityDialog { ID = "permissions", TypeOfPermission = type });
            string config = ((PermissionBaseControl)dialog.AdminControl).GetConfig();
            // Every map is listed, including "secure" from the constructor. The names are sorted
            // in the script, so the config's order does not matter.
            Assert.Equal("parks,secure", AdminHost.Config(config, "cfg.maps.map(function (m) { return m.name; }).sort().join()"));
            // The id is read from the config, so the stored permission refers to the map by the id
            // the browser would send.
            int parks = int.Parse(AdminHost.Config(config, "cfg.maps.filter(function (m) { return m.name == 'parks'; })[0].mapId"));
            var maps = new[] { new ApplicationMap { MapId = parks, Name = "parks", Allowed = true } };

            string id;
            object stored;
            if (type == SecurityDialog.PermissionType.Users)
            {
                id = (string)AdminHost.Wire(AdminPage.CreateUser("fay", "Pa55word!", "fay@example.org"))["UserId"];
                Assert.True(AdminPage.UpdateUserPermissions(id, maps, new ApplicationAddIn[0]));
                // An unknown user id is refused with false.
                Assert.False(AdminPage.UpdateUserPermissions("no-such-id", maps, new ApplicationAddIn[0]));
                stored = AdminPage.GetUserPermissions(id);
            }
            else
            {
                AdminPage.AddGroup("Rangers");
                // The store was emptied in the constructor, so the new group is the only role and
                // Single finds it.
                id = (string)AdminHost.Wire(AdminPage.GetAllRoles().Single())["id"];
                Assert.True(AdminPage.UpdateGroupPermissions(id, maps, new ApplicationAddIn[0]));
                Assert.False(AdminPage.UpdateGroupPermissions("no-such-id", maps, new ApplicationAddIn[0]));
                stored = AdminPage.GetGroupPermissions(id);
            }
            // maps arrives as an ArrayList of dictionaries, and its first entry must be the map
            // just stored.
            var map = (System.Collections.Generic.Dictionary<string, object>)((ArrayList)AdminHost.Wire(stored)["maps"])[0];
            Assert.Equal(new object[] { parks, "parks", true }, new[] { map["MapId"], map["Name"], map["Allowed"] });
        }

        [Fact]
        public void DirectoryUsersAndGroupsAreHarvested()
        {
            // INSERT OR REPLACE overwrites any earlier values of these keys. The directory port
            // comes from TALBENOR_LDAP_PORT, defaulting to 3890, and is joined onto the host with
            // SQL string concatenation.
            m_db.Insert("INSERT OR REPLACE INTO AppSettings (Key, Value) VALUES ('Talbenor.Security.ADDomain', '127.0.0.1:' || @p0), ('Talbenor.Security.ADUserContainer', 'ou=Users,dc=talbenor,dc=test'), ('Talbenor.Security.ADGroupContainer', 'ou=Groups,dc=talbenor,dc=test')",
                Environment.GetEnvironmentVariable("TALBENOR_LDAP_PORT") ?? "3890");
            // Settings are reloaded before the new request is made, so the directory values are in
            // effect when it runs.
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
            Request(AuthenticationType.ActiveDirectory);
            // A local user who is not in the directory. The harvest below removes this user, which
            // gives NumberRemoved 1.
            AdminPage.CreateUser("leaver", "Pa55word!", "leaver@example.org");

            string users = AdminHost.Child<HarvestADPrincipalsControl>(AdminHost.Load(new CreateUserDialog { ID = "users" })).GetConfig();
            AssertPageMethods(users, "getAll", "removeAll", "removePrincipal", "harvestPrincipals", "removePrincipals");
            string roles = AdminHost.Child<HarvestADPrincipalsControl>(AdminHost.Load(new GroupsDialog { ID = "groups" })).GetConfig();
            // Roles use the same control type as users, but name HarvestADRoles as their harvest
            // method.
            Assert.Equal("HarvestADRoles", AdminHost.Config(roles, "cfg.methods.harvestPrincipals"));
            AssertPageMethods(roles, "getAll", "removeAll", "removePrincipal", "harvestPrincipals", "removePrincipals");

            var harvest = AdminHost.Wire(AdminPage.HarvestADUsers());
            // The harvest finds three users in the directory, adds all three and removes the one
            // local user.
            Assert.Equal(new object[] { 3, 3, 1 }, new[] { harvest["NumberFound"], harvest["NumberAdded"], harvest["NumberRemoved"] });
            Assert.Equal(new[] { "aarcher", "bbaker", "ccooper" }, AdminPage.GetAllUsers().Select(u => (string)AdminHost.Wire(u)["userName"]).OrderBy(n => n));
            // A second harvest adds nothing, so repeating a harvest creates no duplicates.
            Assert.Equal(0, AdminHost.Wire(AdminPage.HarvestADUsers())["NumberAdded"]);

            AdminHost.Wire(AdminPage.HarvestADRoles());
            Assert.Equal(new[] { "Map Administrators", "Map Editors", "Map Viewers" }, AdminPage.GetAllRoles().Select(r => (string)AdminHost.Wire(r)["roleName"]).OrderBy(n => n));
            AdminPage.RemoveRoles(new[] { "Map Viewers" });
            AdminPage.RemoveUsers(new[] { "bbaker" });
            // Removing one of three roles and one of three users leaves two of each.
            Assert.Equal(2, AdminPage.GetAllRoles().Length);
            Assert.Equal(2, AdminPage.GetAllUsers().Length);
        }

        [Fact]
        public void HarvestFromAnUnreachableDirectoryFails()
        {
            // Port 1 serves as an unreachable directory address, and no group container is set.
            m_db.Insert("INSERT OR REPLACE INTO AppSettings (Key, Value) VALUES ('Talbenor.Security.ADDomain', '127.0.0.1:1'), ('Talbenor.Security.ADUserContainer', 'ou=Users,dc=talbenor,dc=test')");
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
            // Throws<Exception> passes only for exactly System.Exception, not for a subclass.
            Assert.Throws<Exception>(() => AdminPage.HarvestADUsers());
        }

        [Fact]
        public void FederatedUsersAndRolesAreAddedByName()
        {
            Request(AuthenticationType.Federated);
            string users = AdminHost.Child<AddFederatedPrincipalControl>(AdminHost.Load(new CreateUserDialog { ID = "users" })).GetConfig();
            string roles = AdminHost.Child<AddFederatedPrincipalControl>(AdminHost.Load(new GroupsDialog { ID = "groups" })).GetConfig();
            // The two controls raise different events when a principal is chosen: userSelected for
            // users and roleSelected for roles.
            Assert.Equal("userSelected|roleSelected", AdminHost.Config(users, "cfg.events.principalSelected") + "|" + AdminHost.Config(roles, "cfg.events.principalSelected"));
            AssertPageMethods(users, "getAll", "removeAll", "removePrincipal", "addPrincipal");
            AssertPageMethods(roles, "getAll", "removeAll", "removePrincipal", "addPrincipal");

            Assert.True((bool)AdminHost.Wire(AdminPage.AddFederatedUser("gina@idp.example"))["result"]);
            // Federated users are added by name alone, and a name that differs only in case is
            // refused with result false.
            Assert.False((bool)AdminHost.Wire(AdminPage.AddFederatedUser("GINA@idp.example"))["result"]);
            Assert.True((bool)AdminHost.Wire(AdminPage.AddFederatedRole("idp-editors"))["result"]);
            Assert.Equal("gina@idp.example", AdminHost.Wire(AdminPage.GetAllUsers().Single())["userName"]);
            Assert.Equal("idp-editors", AdminHost.Wire(AdminPage.GetAllRoles().Single())["roleName"]);

            AdminPage.DeleteAllUsers();
            AdminPage.DeleteAllRoles();
            Assert.Empty(AdminPage.GetAllUsers());
            Assert.Empty(AdminPage.GetAllRoles());
        }

        [Theory]
        [InlineData(AuthenticationType.ClaimsAware, "users|groups|True")]
        [InlineData(AuthenticationType.ActiveDirectory, "harvest users|Harvest Roles|False")]
        [InlineData(AuthenticationType.Federated, "manage users|manage roles|False")]
        public void MenuItemsFollowTheSignInKind(AuthenticationType type, string expected)
        {
            // Each data row gives the users item's text, the roles item's text and whether the
            // manage-users item stays visible. Only the claims-aware row keeps the given texts and
            // shows the manage item.
            Request(type);
            UserMenuItem users = new UserMenuItem { Text = "users" };
            RoleMenuItem roles = new RoleMenuItem { Text = "groups" };
            ManageUsersMenuItem manage = new ManageUsersMenuItem();
            foreach (System.Web.UI.Control item in new System.Web.UI.Control[] { users, roles, manage })
            {
                AdminHost.Load(item);
                // OnLoad is protected, so it is invoked by reflection after hosting. This lets
                // each item apply the current request's sign-in kind before its text and
                // visibility are read.
                item.GetType().GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { EventArgs.Empty });
            }
            Assert.Equal(expected, users.Text + "|" + roles.Text + "|" + manage.Visible);
        }
    }
}
