using System;
using Microsoft.AspNet.Identity;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// A user of the site, kept in the configuration database's Users table, with the maps and
    /// add-ins set for the user alone.
    /// </summary>
    public class ApplicationUser : IUser
    {
        /// <summary>
        /// The user's key (a GUID, or the directory object's GUID for harvested users).
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The sign-in name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The sign-in name in lower case, used for case-insensitive look-ups; filled from
        /// UserName on save when not set.
        /// </summary>
        public string LoweredUserName { get; set; }

        /// <summary>
        /// The e-mail address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The e-mail address in lower case; filled from Email on save when not set.
        /// </summary>
        public string LoweredEmail { get; set; }

        /// <summary>
        /// The PBKDF2 hash of a local user's password, or a marker ("Federated User", "AD User")
        /// for users who sign in elsewhere.
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// A random value that changes whenever the credentials change; it signs reset tokens.
        /// </summary>
        public string SecurityStamp { get; set; }

        /// <summary>
        /// Whether the account is approved.
        /// </summary>
        public bool IsApproved { get; set; }

        /// <summary>
        /// Whether the account is locked.
        /// </summary>
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// When the account was made.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// When the user was last active.
        /// </summary>
        public DateTime LastActivityDate { get; set; }

        /// <summary>
        /// When the password last changed.
        /// </summary>
        public DateTime LastPasswordChangeDate { get; set; }

        /// <summary>
        /// A note on where the account came from.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// The maps allowed or denied to this user; maps not listed are unset.
        /// </summary>
        public ApplicationMap[] Maps { get; set; }

        /// <summary>
        /// The add-ins allowed or denied to this user; add-ins not listed are unset.
        /// </summary>
        public ApplicationAddIn[] AddIns { get; set; }
    }
}
