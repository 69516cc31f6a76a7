/*
 * Drives the settings provider through the controller, using a temporary folder that is separate
 * for each test. It covers save-then-load round trips and the defaults given for a missing or
 * malformed file. It also covers the exceptions raised for well-formed files with bad values.
 * Files are either written by SetSettings or hand-built through WriteSettingsXml, which wraps a
 * fragment in a Settings root. The password tests check the stored hash format and that older
 * unsalted and single-pass hash entries still validate. Dispose removes the folder after each
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public sealed class SettingsProviderTests : IDisposable
    {
        private readonly TempSftpConstants constants = new TempSftpConstants();
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly SftpServerController controller;

        public SettingsProviderTests()
        {
            // The provider takes its file path from the temp constants, and every read and write
            // in these tests goes through this controller.
            this.controller = new SftpServerController(new SettingsProvider(this.constants, this.logger));
        }

        public void Dispose()
        {
            this.constants.Dispose();
        }

        [Fact]
        public void SavedSettingsLoadBackInAFolderThatDidNotExist()
        {
            // The root sits inside the temp folder, which does not exist yet, so SetSettings has
            // to create the folder before writing.
            var root = Path.Combine(this.constants.Folder, "root");
            var users = new SftpUsers();
            users.Add("alice", "secret");
            // The port, binding addresses, operations and users all differ from the defaults
            // asserted in the missing-file test, so those fields cannot pass just by falling back
            // to defaults.
            this.controller.SetSettings(new SftpServerSettings
            {
                BindingAddresses = new[] { "127.0.0.1", "::1" },
                BlockedAddresses = new[] { "10.0.0.0/8" },
                PortNumber = 2222,
                RootDirectory = root,
                AllowScp = false,
                AllowSftp = false,
                AllowFileOverwrite = false,
                AutoRenameOnOverwrite = false,
                ForceFipsMode = true,
                AllowAnonymousLogin = true,
                ClientAliveInterval = 30,
                AllowDirectoryJunctions = true,
                AllowedOps = AllowedOperationFlags.UploadFile | AllowedOperationFlags.RenameFile | AllowedOperationFlags.RemoveDir,
                Users = users,
            });

            var read = this.controller.GetSettings();

            Assert.Equal(new[] { "127.0.0.1", "::1" }, read.BindingAddresses);
            Assert.Equal(new[] { "10.0.0.0/8" }, read.BlockedAddresses);
            Assert.Equal(2222, read.PortNumber);
            Assert.Equal(root, read.RootDirectory);
            Assert.False(read.AllowScp);
            Assert.False(read.AllowSftp);
            Assert.False(read.AllowFileOverwrite);
            Assert.False(read.AutoRenameOnOverwrite);
            Assert.True(read.ForceFipsMode);
            Assert.True(read.AllowAnonymousLogin);
            Assert.Equal(30, read.ClientAliveInterval);
            Assert.True(read.AllowDirectoryJunctions);
            Assert.Equal(AllowedOperationFlags.UploadFile | AllowedOperationFlags.RenameFile | AllowedOperationFlags.RemoveDir, read.AllowedOps);
            Assert.Equal(new[] { "alice" }, read.Users.GetUsernames());
            Assert.True(read.Users.Validate("alice", "secret"));
        }

        [Fact]
        public void BoundAddressesComeFromTheSavedBindingAddresses()
        {
            this.controller.SetSettings(new SftpServerSettings
            {
                BindingAddresses = new[] { "127.0.0.1", "::1" },
                RootDirectory = this.constants.Folder,
            });

            // BoundAddressStrings reports exactly the saved binding list, in the saved order.
            Assert.Equal(new[] { "127.0.0.1", "::1" }, this.controller.BoundAddressStrings);
        }

        [Fact]
        public void MissingOrMalformedFileGivesTheDefaults()
        {
            // Read before anything is written, so the settings file does not exist at this point.
            var missing = this.controller.GetSettings();
            // An unclosed element, so the XML itself fails to parse.
            this.constants.WriteSettingsXml("<PortNumber>");
            var malformed = this.controller.GetSettings();

            foreach (var settings in new[] { missing, malformed })
            {
                Assert.Equal(22, settings.PortNumber);
                Assert.Equal(new[] { "0.0.0.0", "::" }, settings.BindingAddresses);
                Assert.Equal(AllowedOperationFlags.All, settings.AllowedOps);
                Assert.Null(settings.Users);
            }
            // Only the malformed read logs an error, an XmlException; a missing file gives
            // defaults without logging anything.
            Assert.IsType<System.Xml.XmlException>(Assert.Single(this.logger.Errors));
        }

        [Theory]
        [InlineData("<PortNumber>70000</PortNumber>")]
        [InlineData("<PortNumber></PortNumber>")]
        [InlineData("<RootDirectory>relative</RootDirectory>")]
        public void BadPortOrRelativeRootThrows(string xml)
        {
            // Each fragment is well-formed XML holding a bad value: a port above 65535, an empty
            // port, or a relative root. Unlike a parse failure, these surface as a FormatException
            // from GetSettings instead of falling back to defaults.
            this.constants.WriteSettingsXml(xml);

            Assert.Throws<FormatException>(() => this.controller.GetSettings());
        }

        [Fact]
        public void BadAddressThrows()
        {
            // The second entry has an octet of 300, so the whole list is rejected with the same
            // exception type the settings setters throw.
            this.constants.WriteSettingsXml("<BlockedAddresses>10.0.0.1,10.0.0.300</BlockedAddresses>");

            Assert.Throws<ArgumentOutOfRangeException>(() => this.controller.GetSettings());
        }

        [Fact]
        public void FileWithoutOpsAllowsDownloadAndList()
        {
            // Here the Ops element only sets UploadFile to False, and the loaded flags are just
            // DownloadFile and ListDir rather than All. The PortNumber that follows Ops is still
            // read.
            this.constants.WriteSettingsXml("<Ops><UploadFile>False</UploadFile></Ops><PortNumber>2022</PortNumber>");

            var settings = this.controller.GetSettings();

            Assert.Equal(AllowedOperationFlags.DownloadFile | AllowedOperationFlags.ListDir, settings.AllowedOps);
            Assert.Equal(2022, settings.PortNumber);
        }

        [Fact]
        public void UserWithoutSaltValidatesAgainstTheLegacyHash()
        {
            string hash;
            using (var sha1 = SHA1.Create())
            {
                // Legacy format: a SHA-1 of the UTF-8 password, Base64 encoded, stored with no
                // salt attribute.
                hash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes("old-password")));
            }
            // The spaces around the hash show that surrounding whitespace in the element text is
            // tolerated.
            this.constants.WriteSettingsXml("<Users><user username=\"bob\"> " + hash + " </user></Users>");

            var users = this.controller.GetSettings().Users;

            Assert.True(users.Validate("bob", "old-password"));
            Assert.False(users.Validate("bob", "other"));
        }

        [Fact]
        public void SaltedHashIsStretchedAndASinglePassHashStillValidates()
        {
            var users = new SftpUsers();
            users.Add("alice", "secret");
            this.controller.SetSettings(new SftpServerSettings { RootDirectory = this.constants.Folder, Users = users });
            var doc = new XmlDocument();
            doc.Load(this.constants.GetFullPathToSettings());
            var user = (XmlElement)doc.SelectSingleNode("Settings/Users/user");
            // The saved hash must be PBKDF2 with SHA-512, 210000 iterations and 64 output bytes.
            // It is salted with the UTF-8 bytes of the salt attribute text as stored.
            using (var pbkdf2 = new Rfc2898DeriveBytes("secret", Encoding.UTF8.GetBytes(user.GetAttribute("salt")), 210000, HashAlgorithmName.SHA512))
            {
                Assert.Equal(Convert.ToBase64String(pbkdf2.GetBytes(64)), user.InnerText.Trim());
            }

            string hash;
            using (var sha512 = SHA512.Create())
            {
                // Older salted format: one SHA-512 pass over the salt text followed directly by
                // the password.
                hash = Convert.ToBase64String(sha512.ComputeHash(Encoding.UTF8.GetBytes("c2FsdA==old-password")));
            }
            this.constants.WriteSettingsXml("<Users><user username=\"bob\" salt=\"c2FsdA==\">" + hash + "</user></Users>");

            users = this.controller.GetSettings().Users;

            Assert.True(users.Validate("bob", "old-password"));
            Assert.False(users.Validate("bob", "other"));
        }
    }
}
