/*
 * Replaces a file's access list with rules for the given well-known accounts. Apply builds a fresh
 * FileSecurity with one rule per SID type, cuts off inheritance and writes the result to the file.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace ValteMex.Sftp.Shared
{
    public class FileAccessControl : IFileAccessControl
    {
        public void Apply(string filePath, WellKnownSidType[] sidTypes, FileSystemRights rights, AccessControlType accessType)
        {
            var fileSecurity = new FileSecurity();
            foreach (var sidType in sidTypes)
            {
                fileSecurity.AddAccessRule(CreateAllowFileAccessRule(sidType, rights, accessType));
            }
            // Protecting the list and dropping inherited rules means that afterwards only the
            // rules added above govern the file.
            fileSecurity.SetAccessRuleProtection(true, false);
            System.IO.File.SetAccessControl(filePath, fileSecurity);
        }
        
        private FileSystemAccessRule CreateAllowFileAccessRule(WellKnownSidType sidType, FileSystemRights rights, AccessControlType accessType)
        {
            var securityIdentifier = new SecurityIdentifier(sidType, null);
            return new FileSystemAccessRule(securityIdentifier, rights, accessType);
        }
    }
}
