/*
 * A stored credential: Base64 hash text plus its salt text, which is empty or null for legacy
 * entries.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class PasswordHash
    {
        public string Hash { get; set; }
        public string Salt { get; set; }
    }
}
