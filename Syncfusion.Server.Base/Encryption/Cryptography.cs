using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Syncfusion.Server.Base.Encryption
{
    /// <summary>
    /// Reversible encryption of the users' passwords (AES; the IV leads the cipher text).
    /// </summary>
    public class Cryptography
    {
        private static readonly byte[] Key;

        static Cryptography()
        {
            using (var derive = new Rfc2898DeriveBytes("Dashboards.Cryptography", Encoding.UTF8.GetBytes("Syncfusion.Server.Base"), 1000))
            {
                Key = derive.GetBytes(32);
            }
        }

        public byte[] Encryption(string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    var plain = Encoding.UTF8.GetBytes(value);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>Decrypts the Base64 text of what <see cref="Encryption" /> gave.</summary>
        public string Decryption(string value)
        {
            var data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
