/*
 * Salted scheme: PBKDF2 with HMAC-SHA512 over the UTF-8 password and salt text, returned as
 * Base64. Validation also accepts the older single-pass SHA-512 form, so stored hashes of either
 * kind still match.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class Sha512HashGenerator : IHashGenerator
    {
        /// <summary>
        /// PBKDF2 round count. Changing it changes every new hash, and stored hashes made with the
        /// old count would no longer validate.
        /// </summary>
        private const int Iterations = 210000;

        public string CreateSalt()
        {
            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
            {
                // 16 random bytes encode to a 24-character Base64 salt string.
                byte[] saltBytes = new byte[16];
                rngCsp.GetBytes(saltBytes);
                return Convert.ToBase64String(saltBytes);
            }
        }

        public string ComputeHash(string password, string salt)
        {
            // The salt's Base64 text, not its decoded bytes, is used as the PBKDF2 salt. A null
            // salt makes Encoding.GetBytes throw.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password ?? "", Encoding.UTF8.GetBytes(salt), Iterations, HashAlgorithmName.SHA512))
            {
                // 64 bytes equals the SHA-512 output size and encodes to an 88-character Base64
                // hash.
                return Convert.ToBase64String(pbkdf2.GetBytes(64));
            }
        }

        public bool Validate(string enteredData, string storedHash, string salt)
        {
            // Hashes saved before key stretching are one SHA-512 pass over salt and password.
            return ComputeSinglePassHash(enteredData, salt).Equals(storedHash) || ComputeHash(enteredData, salt).Equals(storedHash);
        }

        private static string ComputeSinglePassHash(string password, string salt)
        {
            using (SHA512Cng sha512 = new SHA512Cng())
            {
                // The salt text goes in front of the password, so stored single-pass hashes only
                // match with the same order.
                byte[] passBytes = Encoding.UTF8.GetBytes(salt + password);
                return Convert.ToBase64String(sha512.ComputeHash(passBytes));
            }
        }
    }
}
