/*
 * Protocol of a session: Unknown (0), Scp (1) or Sftp (2), exposed to COM.
 */
namespace ValteMex.Sftp.Shared
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("BFCBEC1D-3FDF-4ca7-A191-F486F4A01904")]
    public enum SessionType
    {
        Unknown, Scp, Sftp
    }
}
