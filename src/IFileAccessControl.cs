/*
 * Contract for giving the listed well-known SIDs a set of file-system rights on a path, as either
 * an allow rule or a deny rule.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace ValteMex.Sftp.Shared
{
    public interface IFileAccessControl
    {
        void Apply(string filePath, 
            WellKnownSidType[] sidTypes,
            FileSystemRights rights,
            AccessControlType accessType);
    }
}
