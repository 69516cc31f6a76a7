using System;
using System.Security.Cryptography;
using System.Text;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class Sha512HashGenerator : IHashGenerator
    {
        public string CreateSalt()
        {
            RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
            byte[] saltBytes = new byte[16];
            rngCsp.GetBytes(saltBytes);
            return Convert.ToBase64String(saltBytes);
        }

        public string ComputeHash(string password, string salt)
        {
            SHA512Cng cngCsp = new SHA512Cng();
            byte[] passBytes = Encoding.UTF8.GetBytes(salt + password);
            return Convert.ToBase64String(cngCsp.ComputeHash(passBytes));
        }

        public bool Validate(string enteredData, string storedHash, string salt)
        {
            return ComputeHash(enteredData, salt).Equals(storedHash);
        }
    }
}
