/*
 * Contract for creating a salted password hash and checking a password against one.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public interface IHashValidator
    {
        PasswordHash GenerateHash(string password);
        bool ValidatePassword(string password, PasswordHash passwordHash);
    }
}
