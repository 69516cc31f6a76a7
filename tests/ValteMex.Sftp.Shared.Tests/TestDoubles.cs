/*
 * Supplies the fakes the test classes share: constants that point the settings file into a
 * throwaway folder, and a logger that keeps only the exceptions passed to Error.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValteMex.Sftp.Shared.Tests
{
    /// <summary>
    /// Points the settings file at a temp folder that does not exist yet.
    /// </summary>
    internal sealed class TempSftpConstants : ISftpConstants, IDisposable
    {
        public TempSftpConstants()
        {
            // A fresh GUID under the temp path gives each instance its own folder. The folder is
            // only created by WriteSettingsXml or by code that saves settings there.
            this.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        public string Folder { get; }

        public string SettingsFilename => SftpConstants.SETTINGS_FILENAME;
        /// <summary>
        /// Members the settings tests never need throw, so any code path that reaches them fails
        /// loudly instead of using an invented value.
        /// </summary>
        public string PrivateKeyFilenameRsa => throw new NotSupportedException();
        public string PrivateKeyFilenameDsa => throw new NotSupportedException();
        public string PrivateKeyFilenameEcdsa => throw new NotSupportedException();
        public string ServerName => throw new NotSupportedException();
        public string ServerDisplayName => throw new NotSupportedException();
        public string ServerExeName => throw new NotSupportedException();
        public string ServerDescription => throw new NotSupportedException();
        public ushort[] ChannelNums => throw new NotSupportedException();
        public TimeSpan WatchdogInterval => throw new NotSupportedException();
        public TimeSpan SettingsReloadWait => throw new NotSupportedException();

        public string GetFullPathToSettings() => Path.Combine(this.Folder, SettingsFilename);

        public void WriteSettingsXml(string xml)
        {
            Directory.CreateDirectory(this.Folder);
            // Tests pass only fragments; the Settings root is added here, and each call overwrites
            // the whole file.
            File.WriteAllText(GetFullPathToSettings(), "<Settings>" + xml + "</Settings>");
        }

        public void Dispose()
        {
            // Tests that never wrote a file leave no folder, so the folder's existence is checked
            // before the recursive delete.
            if (Directory.Exists(this.Folder))
            {
                Directory.Delete(this.Folder, true);
            }
        }
    }

    internal sealed class RecordingLogger : IScpServerLogger
    {
        /// <summary>
        /// Messages are dropped; tests assert only on the exceptions, which are kept in the order
        /// they were logged.
        /// </summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public void Error(string msg, Exception exception)
        {
            Errors.Add(exception);
        }

        public void Info(string msg)
        {
        }
    }
}
