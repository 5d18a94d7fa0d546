using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Talbenor.Configuration.Security
{
    /// <summary>
    /// Encrypts the layer proxy passwords the configuration writer stores, and decrypts them for
    /// <c>Credential.GetDecryptedPassword()</c>. AES-256-CBC with an HMAC-SHA256 over salt, IV and
    /// cipher text; both keys are derived (PBKDF2, a fresh salt per value) from the pass phrase in
    /// the web.config appSetting named by <see cref="KeySetting"/>.
    /// </summary>
    public static class CredentialEncryption
    {
        /// <summary>
        /// The appSetting holding the pass phrase the stored passwords are encrypted with.
        /// </summary>
        public const string KeySetting = "Talbenor.Configuration.CredentialKey";

        private const int SaltSize = 16;
        private const int BlockSize = 16;
        private const int MacSize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// Encrypts a password with the pass phrase from the <see cref="KeySetting"/> appSetting.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            return Encrypt(plainText, GetPassPhrase());
        }

        /// <summary>
        /// Decrypts a password stored by <see cref="Encrypt(string)"/>.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            return Decrypt(cipherText, GetPassPhrase());
        }

        /// <summary>
        /// Encrypts text with a pass phrase; null stays null.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase)
        {
            if (plainText == null)
            {
                return null;
            }
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] encKey, macKey;
            DeriveKeys(passPhrase, salt, out encKey, out macKey);
            using (var aes = Aes.Create())
            {
                aes.Key = encKey;
                aes.GenerateIV();
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(plainText);
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                using (var stream = new MemoryStream())
                {
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    byte[] body = stream.ToArray();
                    using (var hmac = new HMACSHA256(macKey))
                    {
                        byte[] mac = hmac.ComputeHash(body);
                        stream.Write(mac, 0, mac.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts text made by <see cref="Encrypt(string, string)"/> with the same pass phrase;
        /// null stays null.
        /// </summary>
        /// <exception cref="CryptographicException">The text was not made with this pass phrase.</exception>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            if (cipherText == null)
            {
                return null;
            }
            byte[] all = Convert.FromBase64String(cipherText);
            if (all.Length < SaltSize + BlockSize + BlockSize + MacSize)
            {
                throw new CryptographicException("The stored password is not an encrypted value.");
            }
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(all, 0, salt, 0, SaltSize);
            byte[] encKey, macKey;
            DeriveKeys(passPhrase, salt, out encKey, out macKey);

            int bodyLength = all.Length - MacSize;
            using (var hmac = new HMACSHA256(macKey))
            {
                byte[] mac = hmac.ComputeHash(all, 0, bodyLength);
                int diff = 0;
                for (int i = 0; i < MacSize; i++)
                {
                    diff |= mac[i] ^ all[bodyLength + i];
                }
                if (diff != 0)
                {
                    throw new CryptographicException("The stored password was not encrypted with this key.");
                }
            }
            using (var aes = Aes.Create())
            {
                aes.Key = encKey;
                byte[] iv = new byte[BlockSize];
                Buffer.BlockCopy(all, SaltSize, iv, 0, BlockSize);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    int offset = SaltSize + BlockSize;
                    byte[] plain = decryptor.TransformFinalBlock(all, offset, bodyLength - offset);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static void DeriveKeys(string passPhrase, byte[] salt, out byte[] encKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                encKey = kdf.GetBytes(32);
                macKey = kdf.GetBytes(32);
            }
        }

        private static string GetPassPhrase()
        {
            string passPhrase = System.Configuration.ConfigurationManager.AppSettings[KeySetting];
            if (string.IsNullOrEmpty(passPhrase))
            {
                throw new ConfigurationErrorsException($"The appSetting {KeySetting} (the key layer proxy passwords are encrypted with) is not set.");
            }
            return passPhrase;
        }
    }
}
