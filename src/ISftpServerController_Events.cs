/*
 * COM event interface dispatched through IDispatch. Clients receive log messages and a notice with
 * the time each time settings are reloaded.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("90E725D9-07F6-4587-8695-6EECE225F81B")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISftpServerController_Events
    {
        /// <summary>
        /// COM clients bind to these fixed DispIds, so the numbers must stay the same.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        void LogMessage(LogMessageType msgType, SessionType sessionType, string message);

        [System.Runtime.InteropServices.DispId(1)]
        void SettingsReloaded(DateTime reloadTime);
    }
}
