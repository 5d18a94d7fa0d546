// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// The token provider contract and a provider that signs tokens with the user's security stamp
// (own design, written for this product).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Makes and checks one-use tokens for a purpose such as "ResetPassword".
    /// </summary>
    public interface IUserTokenProvider<TUser> where TUser : class, IUser
    {
        /// <summary>A token for this user and purpose.</summary>
        Task<string> GenerateAsync(string purpose, UserManager<TUser> manager, TUser user);

        /// <summary>True when the token was made for this user and purpose and still holds.</summary>
        Task<bool> ValidateAsync(string purpose, string token, UserManager<TUser> manager, TUser user);
    }

    /// <summary>
    /// Tokens signed with HMAC-SHA256 keyed by the user's current security stamp. A token names its
    /// creation time, user and purpose; it is refused once it is older than TokenLifespan or the
    /// stamp has changed (as it does when the token is used to reset the password).
    /// </summary>
    public class SecurityStampTokenProvider<TUser> : IUserTokenProvider<TUser> where TUser : class, IUser
    {
        /// <summary>
        /// A provider whose tokens hold for one day.
        /// </summary>
        public SecurityStampTokenProvider()
        {
            TokenLifespan = TimeSpan.FromDays(1);
        }

        /// <summary>
        /// How long a token holds after it is made.
        /// </summary>
        public TimeSpan TokenLifespan { get; set; }

        /// <summary>
        /// A token for this user and purpose. The user must have a security stamp.
        /// </summary>
        public async Task<string> GenerateAsync(string purpose, UserManager<TUser> manager, TUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            string stamp = await manager.GetSecurityStampAsync(user.Id).ConfigureAwait(false);
            if (string.IsNullOrEmpty(stamp))
            {
                throw new InvalidOperationException("The user has no security stamp.");
            }

            long created = DateTime.UtcNow.Ticks;
            byte[] mac = Sign(stamp, created, user.Id, purpose);
            byte[] token = new byte[8 + mac.Length];
            BitConverter.GetBytes(created).CopyTo(token, 0);
            mac.CopyTo(token, 8);
            return Convert.ToBase64String(token).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// True when the token was made for this user and purpose with the user's current stamp and
        /// is within its lifespan. False for a missing user or a malformed token.
        /// </summary>
        public async Task<bool> ValidateAsync(string purpose, string token, UserManager<TUser> manager, TUser user)
        {
            if (user == null || string.IsNullOrEmpty(token))
            {
                return false;
            }

            byte[] raw;
            try
            {
                string b64 = token.Replace('-', '+').Replace('_', '/');
                raw = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
            }
            catch (FormatException)
            {
                return false;
            }

            if (raw.Length != 8 + 32)
            {
                return false;
            }

            long created = BitConverter.ToInt64(raw, 0);
            if (created < 0 || created > DateTime.MaxValue.Ticks)
            {
                return false;
            }
            DateTime createdUtc = new DateTime(created, DateTimeKind.Utc);
            if (createdUtc > DateTime.UtcNow.AddMinutes(5) || createdUtc + TokenLifespan < DateTime.UtcNow)
            {
                return false;
            }

            string stamp = await manager.GetSecurityStampAsync(user.Id).ConfigureAwait(false);
            if (string.IsNullOrEmpty(stamp))
            {
                return false;
            }

            byte[] expected = Sign(stamp, created, user.Id, purpose);
            int diff = 0;
            for (int i = 0; i < expected.Length; i++)
            {
                diff |= expected[i] ^ raw[8 + i];
            }
            return diff == 0;
        }

        private static byte[] Sign(string stamp, long created, string userId, string purpose)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(stamp)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(created + "\n" + userId + "\n" + purpose));
            }
        }
    }
}
