/*
 * Reads and writes the whole SftpServerSettings object as one unit.
 */
namespace ValteMex.Sftp.Shared
{
    public interface ISettingsProvider
    {
        SftpServerSettings ReadSettings();

        void WriteSettings(SftpServerSettings settings);
    }
}
