/*
 * Bit flags for permitted file operations, one bit per operation, so values combine with bitwise
 * OR. The enum is exposed to COM.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    [Flags]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("287FEC08-4C0C-463b-8121-7964B32BC68C")]
    public enum AllowedOperationFlags
    {
        None = 0,
        UploadFile =   1 << 0,
        DownloadFile = 1 << 1,
        RenameFile =   1 << 2,
        ListDir =      1 << 3,
        DeleteFile =   1 << 4,
        CreateDir =    1 << 5,
        RemoveDir =    1 << 6,
        /// <summary>
        /// All is the OR of all seven bits, which is 127, so it grants every operation at once.
        /// </summary>
        All = UploadFile | DownloadFile | RenameFile | ListDir | DeleteFile | CreateDir | RemoveDir,
    }
}
