/*
 * Locks down the settings file once per machine. If the registry flag says the policy is already
 * applied, Apply does nothing. Otherwise it grants full control only to the network service, local
 * system and administrators accounts, and then sets the flag. Any failure is logged and swallowed,
 * so callers never see an exception.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ValteMex.Sftp.Shared
{
    public sealed class SettingsPermissionApplier : ISettingsPermissionApplier
    {
        private readonly IScpServerLogger log;
        private readonly IRegistryHelper registryHelper;
        private readonly IFileAccessControl fileAccessControl;

        public SettingsPermissionApplier(IRegistryHelper registryHelper, IFileAccessControl fileAccessControl, IScpServerLogger log)
        {
            this.registryHelper = registryHelper ?? throw new ArgumentNullException(nameof(registryHelper));
            this.fileAccessControl = fileAccessControl ?? throw new ArgumentNullException(nameof(fileAccessControl));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void Apply(string filePath)
        {
            try
            {
                if (registryHelper.IsSecurityPolicyApplied())
                {
                    return;
                }

                fileAccessControl.Apply(filePath,
                                        new[] { WellKnownSidType.NetworkServiceSid, WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinAdministratorsSid },
                                        FileSystemRights.FullControl, AccessControlType.Allow);

                // The flag is set only after the access list is written, so a failed attempt
                // leaves it clear and the next call tries again.
                registryHelper.SetSecurityPolicyAppliedFlag();
            }
            catch (Exception exception)
            {
                log.Error("Error applying access restrictions on settings file", exception);
            }
        }
    }
}
