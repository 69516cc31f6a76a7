/*
 * Keeps a flag under a fixed HKEY_LOCAL_MACHINE key that records whether the settings-file
 * security policy has been applied. The setter creates the key if needed, and the getter reads the
 * flag back.
 */
using System;
using Microsoft.Win32;

namespace ValteMex.Sftp.Shared
{
    public class RegistryHelper : IRegistryHelper
    {
        const string KeyPath = @"SOFTWARE\ValteMex.Net\SCP Server";
        const string SecurityPolicyValueName = "SecurityPolicyApplied";

        public void SetSecurityPolicyAppliedFlag()
        { 
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (key == null)
                {
                    return;
                }  
                // The bool is stored as the string "True", which Convert.ToBoolean in
                // IsSecurityPolicyApplied parses back.
                key.SetValue(SecurityPolicyValueName, true, RegistryValueKind.String);
            }
        }
        
        public bool IsSecurityPolicyApplied()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
            {
                if (key != null)
                {
                    // A missing value comes back as null, which Convert.ToBoolean turns into
                    // false.
                    return Convert.ToBoolean(key.GetValue(SecurityPolicyValueName));
                }  
            }
            return false;
        }
    }
}
