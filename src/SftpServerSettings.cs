/*
 * Holds one set of server settings, created with defaults and filled in by SettingsProvider from
 * the XML file. The two address-list setters run ValidateAddresses and reject malformed addresses
 * or CIDR ranges, although they accept null. The obsolete static ReadSettings and WriteSettings
 * create a SettingsProvider on each call and forward to it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    /// <remarks>
    /// All settings access should be through the SettingsProvider
    /// </remarks>
    [Guid("DE70E0FA-17D6-4b11-8828-AEF399904EF4")]
    [ComVisible(true)]
    public sealed class SftpServerSettings
    {
        private string[] _bindingAddresses;
        private string[] _blockedAddresses;

        public SftpServerSettings()
        {
            // The defaults bind to every IPv4 and IPv6 interface, block nobody, listen on port 22
            // and allow every operation. Users, ClientAliveInterval and ForceFipsMode stay at
            // null, 0 and false.
            _bindingAddresses = new[] { "0.0.0.0", "::" };
            _blockedAddresses = new string[0];
            PortNumber = 22;
            RootDirectory = @"C:\SFTP_Root";
            AllowScp = AllowSftp = true;
            AllowFileOverwrite = true;
            AutoRenameOnOverwrite = true;
            AllowedOps = AllowedOperationFlags.All;
            AllowAnonymousLogin = false;
            AllowDirectoryJunctions = false;
        }

        public string[] BindingAddresses
        {
            get => _bindingAddresses;
            set
            {
                // Validation runs before assignment, so a rejected value leaves the previous list
                // in place. A null list passes validation and is stored as null.
                if (!ValidateAddresses(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(BindingAddresses), $"One or more IP addresses were improperly formatted:{Environment.NewLine}{String.Join(",", value)}");
                }
                _bindingAddresses = value;
            }
        }

        public string[] BlockedAddresses
        {
            get => _blockedAddresses;
            set
            {
                if (!ValidateAddresses(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(BlockedAddresses), $"One or more IP addresses were improperly formatted.{Environment.NewLine}{String.Join(",", value)}");
                }
                _blockedAddresses = value;
            }
        }
        
        public ushort PortNumber { get; set; }
        
        public string RootDirectory { get; set; }
        
        public bool AllowScp { get; set; }
        
        public bool AllowSftp { get; set; }
        
        public AllowedOperationFlags AllowedOps { get; set; }
        
        public bool AllowFileOverwrite { get; set; }

        public bool AllowAnonymousLogin { get; set; }

        public bool AutoRenameOnOverwrite { get; set; }

        public SftpUsers Users { get; set; }

        public int ClientAliveInterval { get; set; }

        public bool ForceFipsMode { get; set; }

        public bool AllowDirectoryJunctions { get; set; }

        public static bool ValidateAddresses(string[] addresses)
        {
            if (addresses == null)
            {
                return true;
            }

            foreach (var address in addresses)
            {
                // Blank or whitespace-only entries are skipped, so an array such as {""} is valid.
                if (String.IsNullOrEmpty(address) || String.IsNullOrEmpty(address.Trim()))
                {
                    continue;
                }

                if (address.Contains("/"))
                {
                    // CIDR address
                    var parts = address.Trim().Split('/');
                    if (parts.Length != 2)
                    {
                        return false;
                    }

                    if (!IPAddress.TryParse(parts[0].Trim(), out var subnet))
                    {
                        return false;
                    }

                    if (!int.TryParse(parts[1].Trim(), out var bits))
                    {
                        return false;
                    }

                    if (bits < 0)
                    {
                        return false;
                    }

                    // Each continue moves on to the next address in the foreach loop, so entries
                    // with a slash never reach the plain-address check below. The prefix limit is
                    // 32 bits for IPv4 and 128 bits for IPv6, and any other address family fails.
                    switch (subnet.AddressFamily)
                    {
                        case AddressFamily.InterNetwork when bits <= 32:
                            continue;
                        case AddressFamily.InterNetwork:
                            return false;
                        case AddressFamily.InterNetworkV6 when bits <= 128:
                            continue;
                        case AddressFamily.InterNetworkV6:
                            return false;
                        default:
                            return false;
                    }
                }
                
                // An entry without a slash must parse as a single IP address.
                if (!IPAddress.TryParse(address.Trim(), out _))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Please use the SettingsProvider instead.
        /// </summary>
        [Obsolete("Please use the SettingsProvider instead.")]
        public static SftpServerSettings ReadSettings()
        {
            // A new provider with a discarding logger is created on each call, so reading uses the
            // same file and rules as SettingsProvider.
            var settingsProvider = new SettingsProvider(new SftpConstantsWrapper(), new NoLog());
            return settingsProvider.ReadSettings();
        }

        /// <summary>
        /// Please use the SettingsProvider instead.
        /// </summary>
        [Obsolete("Please use the SettingsProvider instead.")]
        public static void WriteSettings(SftpServerSettings settings)
        {
            var settingsProvider = new SettingsProvider(new SftpConstantsWrapper(), new NoLog());
            settingsProvider.WriteSettings(settings);
        }
    }
}
