using System;

namespace Syncfusion.Server.Base.Encryption
{
    /// <summary>
    /// Reversible encryption of the users' passwords (the token encryption with the default key).
    /// </summary>
    public class Cryptography
    {
        public byte[] Encryption(string value)
        {
            return Convert.FromBase64String(TokenCryptography.DoEncryption(value));
        }

        /// <summary>Decrypts the Base64 text of what <see cref="Encryption" /> gave.</summary>
        public string Decryption(string value)
        {
            return new TokenCryptography().Decrypt(value, EncryptionKeyLength.Default);
        }
    }
}
