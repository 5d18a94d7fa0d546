// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// The password hasher: salted PBKDF2 (own format, written for this product, not the library's).
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// The result of checking a password against a stored hash.
    /// </summary>
    public enum PasswordVerificationResult
    {
        /// <summary>The password does not match, or the stored value is no hash.</summary>
        Failed = 0,

        /// <summary>The password matches.</summary>
        Success = 1
    }

    /// <summary>
    /// Hashes and checks passwords.
    /// </summary>
    public interface IPasswordHasher
    {
        /// <summary>A new salted hash of the password.</summary>
        string HashPassword(string password);

        /// <summary>Checks a password against a hash made by HashPassword.</summary>
        PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword);
    }

    /// <summary>
    /// PBKDF2 (HMAC-SHA1) with a random 16-byte salt. The stored form is
    /// "PBKDF2$iterations$base64(salt)$base64(subkey)".
    /// </summary>
    public class PasswordHasher : IPasswordHasher
    {
        private const string Prefix = "PBKDF2";
        private const int SaltSize = 16;
        private const int SubkeySize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// A new salted hash of the password.
        /// </summary>
        public virtual string HashPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                byte[] salt = pbkdf2.Salt;
                byte[] subkey = pbkdf2.GetBytes(SubkeySize);
                return string.Join("$", Prefix, Iterations.ToString(), Convert.ToBase64String(salt), Convert.ToBase64String(subkey));
            }
        }

        /// <summary>
        /// Checks a password against a hash made by HashPassword. A value in any other form
        /// (for example the marker that federated users carry) never matches.
        /// </summary>
        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            if (hashedPassword == null || providedPassword == null)
            {
                return PasswordVerificationResult.Failed;
            }

            string[] parts = hashedPassword.Split('$');
            int iterations;
            if (parts.Length != 4 || parts[0] != Prefix || !int.TryParse(parts[1], out iterations) || iterations < 1)
            {
                return PasswordVerificationResult.Failed;
            }

            byte[] salt;
            byte[] expected;
            try
            {
                salt = Convert.FromBase64String(parts[2]);
                expected = Convert.FromBase64String(parts[3]);
            }
            catch (FormatException)
            {
                return PasswordVerificationResult.Failed;
            }

            byte[] actual;
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, salt, iterations))
            {
                actual = pbkdf2.GetBytes(expected.Length);
            }

            return FixedTimeEquals(expected, actual) ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
        }

        private static bool FixedTimeEquals(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }

            int diff = 0;
            for (int i = 0; i < a.Length; i++)
            {
                diff |= a[i] ^ b[i];
            }
            return diff == 0;
        }
    }
}
