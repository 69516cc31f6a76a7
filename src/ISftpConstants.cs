/*
 * Fixed values the server needs: settings and key file names, service names and description,
 * channel numbers, and watchdog and reload intervals.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    public interface ISftpConstants
    {
        string SettingsFilename { get; }

        string PrivateKeyFilenameRsa { get; }

        string PrivateKeyFilenameDsa { get; }

        string PrivateKeyFilenameEcdsa { get; }

        string ServerName { get; }

        string ServerDisplayName { get; }

        string ServerExeName { get; }

        string ServerDescription { get; }

        ushort[] ChannelNums { get; }

        TimeSpan WatchdogInterval { get; }

        TimeSpan SettingsReloadWait { get; }

        /// <summary>
        /// Unlike SettingsFilename, this returns a full path; the implementation decides the
        /// directory.
        /// </summary>
        string GetFullPathToSettings();
    }
}
