namespace Talbenor.Configuration.Security
{
    public partial class Credential
    {
        /// <summary>
        /// Decrypts the password the configuration writer stored (see <see cref="CredentialEncryption"/>).
        /// </summary>
        partial void OnDecryptPassword(ref string password)
        {
            password = CredentialEncryption.Decrypt(password);
        }
    }
}
