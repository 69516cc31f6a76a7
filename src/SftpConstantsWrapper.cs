/*
 * Exposes the static SftpConstants values through the ISftpConstants interface. This lets classes
 * such as SettingsProvider take them as a dependency and be given other values instead. Every
 * member forwards to the static class on each call.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    public sealed class SftpConstantsWrapper : ISftpConstants
    {
        public string SettingsFilename => SftpConstants.SETTINGS_FILENAME;

        public string PrivateKeyFilenameRsa => SftpConstants.PRIVATE_KEY_FILENAME_RSA;

        public string PrivateKeyFilenameDsa => SftpConstants.PRIVATE_KEY_FILENAME_DSA;

        public string PrivateKeyFilenameEcdsa => SftpConstants.PRIVATE_KEY_FILENAME_ECDSA;

        public string ServerName => SftpConstants.SERVER_NAME;

        public string ServerDisplayName => SftpConstants.SERVER_DISPLAY_NAME;

        public string ServerExeName => SftpConstants.SERVICE_EXE_NAME;

        public string ServerDescription => SftpConstants.SERVER_DESC;

        /// <summary>
        /// Returns the shared static array itself on each call.
        /// </summary>
        public ushort[] ChannelNums => SftpConstants.CHANNEL_NUMS;

        public TimeSpan WatchdogInterval => SftpConstants.WATCHDOG_INTERVAL;

        /// <summary>
        /// The constant is in milliseconds, so 10000 becomes a ten-second TimeSpan.
        /// </summary>
        public TimeSpan SettingsReloadWait => TimeSpan.FromMilliseconds(SftpConstants.SETTINGS_RELOAD_WAIT);

        public string GetFullPathToSettings() => SftpConstants.GetFullPathToSettings();
    }
}
