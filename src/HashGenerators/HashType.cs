/*
 * Selects the hashing scheme: Legacy uses unsalted SHA-1 and Sha512 uses a salt.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public enum HashType
    {
        Legacy = 0,
        Sha512 = 1
    }
}
