/*
 * Uses the shared SQLite security database to check two things the admin and login code rely on.
 * First, map and add-in permissions stored on a group and on a user must turn into claims on the
 * user's identity. Second, a password-reset token must validate only for its own purpose and user,
 * and only until a reset has used it. Each test takes its managers from the OWIN context of a
 * fresh request made by the fixture.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.Security.ClaimsAware;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Xunit;

namespace Talbenor.Web.UI.Tests.Security
{
    /// <summary>
    /// Map and add-in permissions read back as claims, and the password-reset token.
    /// </summary>
    public class PermissionAndTokenTests : IClassFixture<SecurityDatabaseFixture>
    {
        private readonly SecurityDatabaseFixture m_db;

        public PermissionAndTokenTests(SecurityDatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void PermissionsBecomeTheClaimsTheMapListAndAddInLoaderMatch()
        {
            // A new request registers the user and role managers over the fixture's database.
            var owin = m_db.NewRequest().GetOwinContext();
            var users = owin.GetUserManager<ApplicationUserManager>();
            var roles = owin.GetUserManager<ApplicationRoleManager>();
            var carol = new ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "carol" };
            users.Create(carol, "pw");
            var group = new ApplicationRole { Id = Guid.NewGuid().ToString(), Name = "Planners" };
            roles.Create(group);
            users.AddToRole(carol.Id, "Planners");

            // As UpdateGroupPermissions / UpdateUserPermissions store them.
            group = roles.FindById(group.Id);
            // The group is read back from the store first, so Update works on the stored row.
            group.Maps = new[] { new ApplicationMap { MapId = 1, Name = "Roads", Allowed = true }, new ApplicationMap { MapId = 2, Name = "Parks", Allowed = true } };
            group.AddIns = new[] { new ApplicationAddIn { AddInId = 7, Name = "Print", Allowed = true } };
            Assert.True(roles.Update(group).Succeeded);
            ApplicationUser user = users.FindById(carol.Id);
            // The user denies map 2, which the group allows, and adds map 3.
            user.Maps = new[] { new ApplicationMap { MapId = 2, Name = "Parks", Allowed = false }, new ApplicationMap { MapId = 3, Name = "Schools", Allowed = true } };
            user.AddIns = new ApplicationAddIn[0];
            Assert.True(users.Update(user).Succeeded);

            // The stored lists come back in MapId order, holding exactly what was saved.
            Assert.Equal(new[] { 2, 3 }, users.FindById(carol.Id).Maps.Select(m => m.MapId));
            Assert.Equal(new[] { 7 }, roles.FindById(group.Id).AddIns.Select(a => a.AddInId));

            // The expected map claims are Roads and Schools. Roads comes from the group's map 1,
            // and Schools from the user's map 3. Parks drops out because the user's Allowed=false
            // for map 2 overrides the group's Allowed=true.
            var principal = new ClaimsPrincipal(users.CreateIdentity(users.FindById(carol.Id), "Forms"));
            // SelectMapControl and AddinLoader read these claim types literally.
            Assert.Equal(new[] { "Roads", "Schools" }, principal.Claims.Where(x => x.Type == "Talbenor.Web.Security.User.Map").Select(x => x.Value).OrderBy(x => x));
            // The add-in claim's value is the group's AddInId as a string. The user's empty list
            // removes nothing.
            Assert.Equal(new[] { "7" }, principal.Claims.Where(c => c.Type == "Talbenor.Web.Security.User.AddIn").Select(c => c.Value));
            Assert.True(principal.IsInRole("Planners"));
            Assert.Equal("carol", principal.Identity.Name);
        }

        [Fact]
        public async Task ResetTokenIsAcceptedOnceAndWrongTokensAreRefused()
        {
            var owin = m_db.NewRequest().GetOwinContext();
            var users = owin.Get<ApplicationUserManager>();
            // This confirms that the fixture's registration chose the ClaimsAware mode.
            Assert.Equal(AuthenticationType.ClaimsAware, owin.Get<IAuthenticationType>().Type);
            var dave = new ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "dave", SecurityStamp = Guid.NewGuid().ToString() };
            users.Create(dave, "old");
            string token = users.GeneratePasswordResetToken(dave.Id);

            // As ResetPasswordControl checks the link.
            Assert.True(await users.UserTokenProvider.ValidateAsync("ResetPassword", token, users, users.FindById(dave.Id)));
            // A token with its first character cut, a different purpose, or a null user must each
            // fail validation.
            Assert.False(await users.UserTokenProvider.ValidateAsync("ResetPassword", token.Substring(1), users, users.FindById(dave.Id)));
            Assert.False(await users.UserTokenProvider.ValidateAsync("ConfirmEmail", token, users, users.FindById(dave.Id)));
            Assert.False(await users.UserTokenProvider.ValidateAsync("ResetPassword", token, users, null));

            // The reset succeeds with the fresh token, and the new password then signs in.
            Assert.True(users.ResetPassword(dave.Id, token, "new").Succeeded);
            Assert.NotNull(users.Find("dave", "new"));
            // After use, the same token is refused both by direct validation and by a second
            // reset.
            Assert.False(await users.UserTokenProvider.ValidateAsync("ResetPassword", token, users, users.FindById(dave.Id)));
            Assert.False(users.ResetPassword(dave.Id, token, "again").Succeeded);
        }
    }
}
