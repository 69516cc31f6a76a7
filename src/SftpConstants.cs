using System;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    using IO = System.IO;

    [Guid("76E721F8-579D-45fd-8F2C-DD9E6EF6F40F")]
    [ComVisible(true)]
    public static class SftpConstants
    {
        public const string SETTINGS_FILENAME = "sftp_cfg.xml";

        public const string PRIVATE_KEY_FILENAME_RSA = "sftp.rsa";

        public const string PRIVATE_KEY_FILENAME_DSA = "sftp.dsa";

        public const string PRIVATE_KEY_FILENAME_ECDSA = "sftp.ecdsa";

        /// <summary>
        /// This is also the service name used by the controller, so changing it cuts off installed
        /// services.
        /// </summary>
        public static string SERVER_NAME
        {
            get { return "ValteMex SFTP Server"; }
            /*
             * WARNING
             * You must never change this name after you have released it. There are places in the code that 
             * then are required to remain unchanged. Not all should be; but its too much work to find out 
             * where, change them and test them working with the old names. So to save time and espcially quality assurance
             * just don't change this name. Its not a heinous label!  :)
             */
        }

        public const string SERVER_DISPLAY_NAME = "ValteMex SFTP/SCP Server";

        public const string SERVER_DESC = @"Provides SFTP and SCP services.";

        public const string SERVICE_EXE_NAME = "ValteMexSftpServer.exe";

        /// <summary>
        /// Ten fixed ports, 27042 to 27051.
        /// </summary>
        public static readonly ushort[] CHANNEL_NUMS = {27042, 27043, 27044, 27045, 27046,
                                                   27047, 27048, 27049, 27050, 27051};

        public static readonly TimeSpan WATCHDOG_INTERVAL = TimeSpan.FromSeconds(5);

        public static string GetFullPathToSettings()
        {
            // Resolves to the common application data folder plus ValteMex\sftp_cfg.xml, shared by
            // all users.
            return IO.Path.Combine(IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValteMex"), SETTINGS_FILENAME);
        }

        /// <summary>
        /// Milliseconds; the wrapper turns it into 10 seconds.
        /// </summary>
        public const double SETTINGS_RELOAD_WAIT = 10000;
    }
}
