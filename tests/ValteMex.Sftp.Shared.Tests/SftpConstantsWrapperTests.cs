/*
 * Pins the real constants: the settings file is in a ValteMex folder under the machine-wide common
 * application data folder, and the reload wait is ten seconds.
 */
using System;
using System.IO;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SftpConstantsWrapperTests
    {
        [Fact]
        public void SettingsLiveInTheCommonApplicationDataFolder()
        {
            var constants = new SftpConstantsWrapper();

            var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            Assert.Equal(Path.Combine(folder, "ValteMex", "sftp_cfg.xml"), constants.GetFullPathToSettings());
            Assert.Equal(TimeSpan.FromSeconds(10), constants.SettingsReloadWait);
        }
    }
}
