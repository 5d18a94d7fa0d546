/*
 * Exercises the user and role managers over the shared fixture database the way the admin pages
 * reach them. One test takes a user through create, case-insensitive lookup, password check,
 * update with lockout and rename, and delete. Another takes a group through membership add and
 * remove and then deletion. A third runs DeleteAllAsync on both stores. Each test starts from a
 * new fixture request and uses its own names, because the database is shared by the class's tests.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Xunit;

namespace Talbenor.Web.UI.Tests.Security
{
    /// <summary>
    /// Users and groups through their life, reached as the admin page methods reach them.
    /// </summary>
    public class UserAndGroupTests : IClassFixture<SecurityDatabaseFixture>
    {
        private readonly SecurityDatabaseFixture m_db;

        public UserAndGroupTests(SecurityDatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void UserIsCreatedFoundUpdatedLockedAndDeleted()
        {
            var manager = m_db.NewRequest().GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = new ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "Alice", Email = "Alice@Example.org", IsApproved = true, CreateDate = DateTime.Now };

            Assert.Same(IdentityResult.Success, manager.Create(user, "s3cret!"));
            // A second user whose name differs only in case is refused, so user names are unique
            // regardless of case.
            Assert.False(manager.Create(new ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "alice" }, "x").Succeeded);

            ApplicationUser found = manager.FindByName("ALICE");
            Assert.Equal(user.Id, found.Id);
            // The stored hash carries a PBKDF2$ prefix rather than the plain password.
            Assert.StartsWith("PBKDF2$", found.PasswordHash);
            Assert.NotNull(manager.Find("alice", "s3cret!"));
            Assert.Null(manager.Find("alice", "wrong"));

            found.Email = "a@example.org";
            found.IsLockedOut = true;
            // A rename sets both the name and its lowered form. Afterwards the old name no longer
            // finds the user.
            found.UserName = "Alicia";
            found.LoweredUserName = "alicia";
            Assert.True(manager.Update(found).Succeeded);
            ApplicationUser updated = manager.FindById(user.Id);
            Assert.Equal(new object[] { "Alicia", "a@example.org", true }, new object[] { updated.UserName, updated.Email, updated.IsLockedOut });
            Assert.Null(manager.FindByName("Alice"));

            Assert.True(manager.Delete(updated).Succeeded);
            Assert.Null(manager.FindById(user.Id));
        }

        [Fact]
        public async Task GroupHoldsItsMembersUntilRemovedOrDeleted()
        {
            var owin = m_db.NewRequest().GetOwinContext();
            var users = owin.GetUserManager<ApplicationUserManager>();
            var roles = owin.Get<ApplicationRoleManager>();
            var bob = new ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "bob" };
            Assert.True(users.Create(bob, "pw").Succeeded);
            Assert.True(roles.Create(new ApplicationRole { Id = Guid.NewGuid().ToString(), Name = "Editors", Description = "" }).Succeeded);
            // Role names are also unique regardless of case.
            Assert.False(roles.Create(new ApplicationRole { Id = Guid.NewGuid().ToString(), Name = "editors" }).Succeeded);

            Assert.True(users.AddToRole(bob.Id, "Editors").Succeeded);
            // Adding the same member twice fails, as does removing an absent member below.
            Assert.False(users.AddToRole(bob.Id, "Editors").Succeeded);
            // Users on a role holds member user names, reached here through a lowercase role
            // lookup.
            Assert.Equal(new[] { "bob" }, roles.FindByName("editors").Users);
            Assert.Contains("Editors", roles.Roles.Select(r => r.Name));

            Assert.True(users.RemoveFromRole(bob.Id, "Editors").Succeeded);
            Assert.False(users.RemoveFromRole(bob.Id, "Editors").Succeeded);
            Assert.Empty(roles.FindByName("Editors").Users);

            // The user is re-added before the delete, so deleting the role must also clear its
            // memberships.
            Assert.True(users.AddToRole(bob.Id, "Editors").Succeeded);
            Assert.True(roles.Delete(roles.FindByName("Editors")).Succeeded);
            Assert.Null(roles.FindByName("Editors"));
            Assert.Empty(await users.MyStore.GetRolesAsync(bob));
        }

        [Fact]
        public async Task DeleteAllEmptiesTheStores()
        {
            var owin = m_db.NewRequest().GetOwinContext();
            var users = owin.Get<ApplicationUserManager>();
            var roles = owin.Get<ApplicationRoleManager>();
            // These are created without an Id or a password and carry the federated marker texts.
            users.Create(new ApplicationUser { UserName = "fed1", PasswordHash = "Federated User" });
            roles.Create(new ApplicationRole { Name = "fedrole", Description = "Federated Role" });

            await users.MyStore.DeleteAllAsync();
            await roles.MyStore.DeleteAllAsync();

            // Emptiness covers every row in the store, including those left by other tests in this
            // class.
            Assert.Empty(users.Users);
            Assert.Empty(roles.Roles);
        }
    }
}
