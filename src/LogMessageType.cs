/*
 * Kinds of log message, mostly each operation paired with its failure variant. Values are
 * implicit, counting up from General at 0.
 */
namespace ValteMex.Sftp.Shared
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("013051A5-928B-4eec-95C9-FD4C3C1B6784")]
    public enum LogMessageType
    {
        /// <summary>
        /// Inserting or reordering members changes the numbers that COM clients receive.
        /// </summary>
        General, 
        Logon,
        LogonFail,
        FileUpload, 
        FileUploadFail,
        FileDownload, 
        FileDownloadFail,
        FileDelete, 
        FileDeleteFail,
        FileRename,
        FileRenameFail,
        DirectoryListing, 
        DirectoryListingFail,
        DirectoryCreate, 
        DirectoryCreateFail,
        DirectoryDelete, 
        DirectoryDeleteFail,
    }
}
