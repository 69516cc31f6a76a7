/*
 * Unsalted scheme: the Base64 text of a SHA-1 hash over the UTF-8 password. Every salt argument is
 * ignored.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class LegacyHashGenerator : IHashGenerator
    {
        public string CreateSalt()
        {
            // Returning null signals that this scheme uses no salt.
            return null;
        }

        public string ComputeHash(string password, string salt)
        {
            using (SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider())
            {
                // A null password hashes the same as an empty string instead of throwing.
                byte[] passBytes = Encoding.UTF8.GetBytes(password ?? "");
                return Convert.ToBase64String(sha.ComputeHash(passBytes));
            }
        }

        public bool Validate(string enteredData, string storedHash, string salt)
        {
            // Compares the Base64 texts exactly, case-sensitively, and ordinally.
            return ComputeHash(enteredData, salt).Equals(storedHash);
        }
    }
}
