/*
 * Answers whether FIPS mode is in effect for the given server settings.
 */
namespace ValteMex.Sftp.Shared
{
    public interface IFipsHelper
    {
        bool IsFipsEnabled(SftpServerSettings settings);
    }
}
