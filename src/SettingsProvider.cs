/*
 * Reads and writes the server settings as an XML file whose path comes from ISftpConstants.
 * ReadSettings starts from a default SftpServerSettings and overwrites each field whose element it
 * finds. It falls back to defaults when the file is missing or is not well-formed XML, but it
 * throws for a bad port or root directory. WriteSettings builds the same element layout, including
 * one Ops child per allowed operation, so its output reads back through ReadSettings. ReadBool and
 * ReadInt share one rule: absent, blank or unparseable text yields the caller's default.
 */
using System;
using System.IO;
using System.Xml;

namespace ValteMex.Sftp.Shared
{
    public sealed class SettingsProvider : ISettingsProvider
    {
        private readonly IScpServerLogger logger;
        private readonly ISftpConstants sftpConstants;

        public SettingsProvider(ISftpConstants sftpConstants, IScpServerLogger logger)
        {
            this.sftpConstants = sftpConstants ?? throw new ArgumentNullException(nameof(sftpConstants));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public SftpServerSettings ReadSettings()
        {
            // Starting from the constructor defaults means every early return, and every absent
            // element, leaves those values in place.
            var outputSettings = new SftpServerSettings();
            
            var filePath = sftpConstants.GetFullPathToSettings();
            logger.Info("Reading SCP settings from " + filePath);

            // A missing file is not an error: the caller gets the defaults, including AllowedOps
            // of All from the constructor.
            if (!System.IO.File.Exists(filePath))
            {
                logger.Info("The settings file '" + filePath + "' doesn't exist. Returning default model.");
                return outputSettings;
            }

            // A null XmlResolver stops the loader from resolving external DTDs or entities that
            // the file references.
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                // Only XmlException is caught here, so I/O errors such as a locked or unreadable
                // file reach the caller.
                doc.Load(filePath);
            }
            catch (XmlException exception)
            {
                logger.Error("Error reading the " + filePath + " settings file. Returning default model.", exception);
                return outputSettings;
            }

            XmlElement elem;

            // Read the BindingAddresses
            elem = doc.SelectSingleNode("Settings/BindingAddresses") as XmlElement;
            if (elem != null)
            {
                // Only the whole text is trimmed before splitting, so "a, b" yields "a" and " b";
                // the setter's validation trims each entry itself. An empty element gives one
                // empty entry, which validation skips, and an invalid address makes the setter
                // throw ArgumentOutOfRangeException.
                outputSettings.BindingAddresses = (elem.InnerText ?? String.Empty).Trim().Split(',');
            }

            // Read the BlockedAddresses
            elem = doc.SelectSingleNode("Settings/BlockedAddresses") as XmlElement;
            if (elem != null)
            {
                // Uses the same parsing as BindingAddresses, with the same validation in the
                // setter.
                outputSettings.BlockedAddresses = (elem.InnerText ?? String.Empty).Trim().Split(',');
            }

            // Read the PortNumber
            elem = doc.SelectSingleNode("Settings/PortNumber") as XmlElement;
            if (elem != null)
            {
                var input = (elem.InnerText ?? String.Empty).Trim();
                // The value must fit a ushort. "2222" is accepted, while "70000", "-1" or an empty
                // element throws, unlike the boolean fields, which fall back to defaults.
                if (UInt16.TryParse(input, out var tempPort))
                {
                    outputSettings.PortNumber = tempPort;
                }
                else
                {
                    throw new FormatException(string.Format("Unable to read port number from string \"{0}\".", elem.InnerText));
                }
            }

            // Read the RootDirectory
            elem = doc.SelectSingleNode("Settings/RootDirectory") as XmlElement;
            if (elem != null)
            {
                // Only an absolute path is accepted; a relative value such as "sftp" throws
                // FormatException.
                if (Path.IsPathRooted((elem.InnerText ?? String.Empty).Trim()))
                {
                    // DriveInfo is built from the path root, e.g. "D:\" for "D:\data", so a root
                    // directory on a mapped network drive is rejected.
                    var driveInfo = new DriveInfo(Path.GetPathRoot(elem.InnerText.Trim()));
                    if (driveInfo.DriveType == DriveType.Network)
                    {
                        throw new FormatException(string.Format("Specified {0} \"{1}\" is mapped network drive.", "RootDirectory", elem.InnerText.Trim()));
                    }
                    outputSettings.RootDirectory = elem.InnerText.Trim();
                }
                else
                {
                    throw new FormatException(string.Format("Specified {0} \"{1}\" is not an absolute path.", "RootDirectory", elem.InnerText.Trim()));
                }
            }

            // Read the AllowScp
            elem = doc.SelectSingleNode("Settings/AllowScp") as XmlElement;
            // ReadBool returns the default given here when the element is absent, blank, or
            // neither "true" nor "false", so these defaults also apply when the file exists.
            outputSettings.AllowScp = ReadBool(elem, true);

            // Read the AllowSftp
            elem = doc.SelectSingleNode("Settings/AllowSftp") as XmlElement;
            outputSettings.AllowSftp = ReadBool(elem, true);

            // Read the AllowFileOverwrite
            elem = doc.SelectSingleNode("Settings/AllowFileOverwrite") as XmlElement;
            outputSettings.AllowFileOverwrite = ReadBool(elem, true);

            // Read the AutoRenameOnOverwrite
            elem = doc.SelectSingleNode("Settings/AutoRenameOnOverwrite") as XmlElement;
            outputSettings.AutoRenameOnOverwrite = ReadBool(elem, true);

            // Read the ForceFipsMode
            elem = doc.SelectSingleNode("Settings/ForceFipsMode") as XmlElement;
            // ForceFipsMode and AllowAnonymousLogin are off unless the file turns them on.
            outputSettings.ForceFipsMode = ReadBool(elem, false);

            // Read the AllowAnonymousLogin
            elem = doc.SelectSingleNode("Settings/AllowAnonymousLogin") as XmlElement;
            outputSettings.AllowAnonymousLogin = ReadBool(elem, false);

            // Read the ClientAliveInterval
            elem = doc.SelectSingleNode("Settings/ClientAliveInterval") as XmlElement;
            // ClientAliveInterval falls back to 0 when the element is absent or not an integer.
            outputSettings.ClientAliveInterval = ReadInt(elem, 0);

            // Read the AllowDirectoryJunctions
            elem = doc.SelectSingleNode("Settings/AllowDirectoryJunctions") as XmlElement;
            outputSettings.AllowDirectoryJunctions = ReadBool(elem, false);

            // Read the AllowedOps
            var ops = AllowedOperationFlags.None;
            // Each operation is enabled only by its own element under Ops holding true. An absent
            // or false element leaves that flag out of the set being built.
            elem = doc.SelectSingleNode("Settings/Ops/UploadFile") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.UploadFile;
            }

            elem = doc.SelectSingleNode("Settings/Ops/DownloadFile") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.DownloadFile;
            }

            elem = doc.SelectSingleNode("Settings/Ops/RenameFile") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.RenameFile;
            }

            elem = doc.SelectSingleNode("Settings/Ops/ListDir") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.ListDir;
            }

            elem = doc.SelectSingleNode("Settings/Ops/DeleteFile") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.DeleteFile;
            }

            elem = doc.SelectSingleNode("Settings/Ops/CreateDir") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.CreateDir;
            }

            elem = doc.SelectSingleNode("Settings/Ops/RemoveDir") as XmlElement;
            if (ReadBool(elem, false))
            {
                ops |= AllowedOperationFlags.RemoveDir;
            }

            // Read the Users 
            elem = doc.SelectSingleNode("Settings/Users") as XmlElement;
            // Users keeps its constructor value unless a Users element exists; when one does, the
            // whole element goes to the SftpUsers constructor.
            if (elem != null)
            {
                outputSettings.Users = new SftpUsers(elem);
            }

            // When no operation is enabled, for example when every Ops child is false, only
            // download and listing are granted. This differs from the All default that applies
            // when the file is missing.
            if (ops == AllowedOperationFlags.None)
            {
                ops = AllowedOperationFlags.DownloadFile | AllowedOperationFlags.ListDir;
            }
            outputSettings.AllowedOps = ops;

            return outputSettings;
        }
        
        public void WriteSettings(SftpServerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Create a new document
            var doc = new XmlDocument { XmlResolver = null };
            // The root element must stay named Settings, because ReadSettings looks up every value
            // by a Settings/... path.
            doc.AppendChild(doc.CreateElement("Settings"));

            // Write the bindingAddresses
            var elem = doc.CreateElement("BindingAddresses");
            // A null array is written as an empty element, which ReadSettings turns back into a
            // single empty entry.
            elem.InnerText = string.Join(",", settings.BindingAddresses ?? new string[0]);
            doc.DocumentElement.AppendChild(elem);

            // Write the blockedAddresses
            elem = doc.CreateElement("BlockedAddresses");
            doc.DocumentElement.AppendChild(elem);
            elem.InnerText = string.Join(",", settings.BlockedAddresses ?? new string[0]);

            // Write the port number
            elem = doc.CreateElement("PortNumber");
            elem.InnerText = settings.PortNumber.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write the root directory
            elem = doc.CreateElement("RootDirectory");
            doc.DocumentElement.AppendChild(elem);
            elem.InnerText = settings.RootDirectory;

            // Write allow scp
            elem = doc.CreateElement("AllowScp");
            // bool.ToString writes "True" or "False", both of which bool.TryParse in ReadBool
            // accepts.
            elem.InnerText = settings.AllowScp.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write the client alive interval
            elem = doc.CreateElement("ClientAliveInterval");
            elem.InnerText = settings.ClientAliveInterval.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write allow sftp
            elem = doc.CreateElement("AllowSftp");
            elem.InnerText = settings.AllowSftp.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write allow file overwrite
            elem = doc.CreateElement("AllowFileOverwrite");
            elem.InnerText = settings.AllowFileOverwrite.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write allow anonymous login
            elem = doc.CreateElement("AllowAnonymousLogin");
            elem.InnerText = settings.AllowAnonymousLogin.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write auto rename on overwrite
            elem = doc.CreateElement("AutoRenameOnOverwrite");
            elem.InnerText = settings.AutoRenameOnOverwrite.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write FIPS mode
            elem = doc.CreateElement("ForceFipsMode");
            elem.InnerText = settings.ForceFipsMode.ToString();
            doc.DocumentElement.AppendChild(elem);

            // Write allow directory junctions
            elem = doc.CreateElement("AllowDirectoryJunctions");
            elem.InnerText = settings.AllowDirectoryJunctions.ToString();
            doc.DocumentElement.AppendChild(elem);

            // The Users element is written only when Users is set, matching ReadSettings, which
            // leaves Users untouched when the element is absent.
            if (settings.Users != null)
            {
                elem = doc.CreateElement("Users");
                doc.DocumentElement.AppendChild(elem);
                settings.Users.Serialize(elem);
            }

            // Always overwrite the file with the ops.
            var opsElem = doc.CreateElement("Ops");
            doc.DocumentElement.AppendChild(opsElem);

            var possibleOps = new[]
                              {
                                  AllowedOperationFlags.UploadFile,
                                  AllowedOperationFlags.DownloadFile,
                                  AllowedOperationFlags.RenameFile,
                                  AllowedOperationFlags.ListDir,
                                  AllowedOperationFlags.DeleteFile,
                                  AllowedOperationFlags.CreateDir,
                                  AllowedOperationFlags.RemoveDir,
                              };
            // Each operation in the set is written as an element named after its flag, e.g.
            // UploadFile, with the text True. Flags that are not set get no element, so AllowedOps
            // of None reads back as DownloadFile plus ListDir.
            foreach (var possibleOp in possibleOps)
            {
                if ((settings.AllowedOps & possibleOp) != 0)
                {
                    elem = doc.CreateElement(possibleOp.ToString());
                    elem.InnerText = true.ToString();
                    opsElem.AppendChild(elem);
                }
            }

            var filename = sftpConstants.GetFullPathToSettings();
            logger.Info("Saving SCP settings to " + filename);

            // Creates the settings folder if it does not exist yet; the writer then creates or
            // overwrites the file itself.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            // With a null encoding, XmlTextWriter writes UTF-8.
            using (var writer = new XmlTextWriter(filename, null))
            {
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;

                doc.WriteTo(writer);
            }
        }
        
        /// <summary>
        /// Returns defaultVal for a missing element, blank text, or text that bool.TryParse
        /// rejects. Parsing ignores case and surrounding spaces, so " TRUE " gives true, while "1"
        /// or "yes" gives the default.
        /// </summary>
        private static bool ReadBool(XmlElement elem, bool defaultVal)
        {
            if (elem == null)
            {
                return defaultVal;
            }
            
            if ((elem.InnerText ?? String.Empty).Trim().Length == 0)
            {
                return defaultVal;
            }

            if (bool.TryParse(elem.InnerText.Trim(), out var result))
            {
                return result;
            }

            return defaultVal;
        }
        
        /// <summary>
        /// Applies the same rules as ReadBool, but for Int32: "30" gives 30, while "abc" or a value
        /// beyond the Int32 range gives defaultVal.
        /// </summary>
        private static int ReadInt(XmlElement elem, int defaultVal)
        {
            if (elem == null)
            {
                return defaultVal;
            }
            
            if ((elem.InnerText ?? String.Empty).Trim().Length == 0)
            {
                return defaultVal;
            }

            if (int.TryParse(elem.InnerText.Trim(), out var result))
            {
                return result;
            }

            return defaultVal;
        }
    }
}
