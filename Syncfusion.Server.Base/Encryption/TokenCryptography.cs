using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Syncfusion.Server.Base.Encryption
{
    /// <summary>
    /// AES encryption of tokens and settings. The result is Base64 of the random IV followed by the
    /// cipher text; the key is derived from a passphrase (the product's own one, or the key given to
    /// <see cref="Encrypt" />) with the requested key length.
    /// </summary>
    public class TokenCryptography
    {
        private const string Passphrase = "Dashboards.TokenCryptography";

        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Syncfusion.Server.Base");

        /// <summary>
        /// Encrypts a value with the product's key.
        /// </summary>
        /// <param name="value">The plain text.</param>
        /// <param name="keyLength">The key length.</param>
        /// <returns>The encrypted text.</returns>
        public static string DoEncryption(string value, EncryptionKeyLength keyLength = EncryptionKeyLength.Default)
        {
            return Encrypt(value, DeriveKey(Passphrase, keyLength));
        }

        /// <summary>
        /// Decrypts a value encrypted by <see cref="DoEncryption" /> with the same key length.
        /// </summary>
        /// <param name="value">The encrypted text.</param>
        /// <param name="keyLength">The key length it was encrypted with.</param>
        /// <returns>The plain text.</returns>
        public string Decrypt(string value, EncryptionKeyLength keyLength)
        {
            byte[] data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(Passphrase, keyLength);
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// Encrypts a value bound to a key text (the client's address at sign-in): Decrypt with the
        /// default length gives "value;key".
        /// </summary>
        /// <param name="value">The plain text.</param>
        /// <param name="key">The key text.</param>
        /// <returns>The encrypted text.</returns>
        public string Encrypt(string value, string key)
        {
            return DoEncryption(value + ";" + key);
        }

        private static string Encrypt(string value, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    byte[] plain = Encoding.UTF8.GetBytes(value);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        private static byte[] DeriveKey(string passphrase, EncryptionKeyLength keyLength)
        {
            int bits = keyLength == EncryptionKeyLength.Default ? 256 : (int)keyLength;
            using (var derive = new Rfc2898DeriveBytes(passphrase, Salt, 1000))
            {
                return derive.GetBytes(bits / 8);
            }
        }
    }
}
