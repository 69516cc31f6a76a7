/*
 * Runs the settings round trip from the command line against the real library. It edits the loaded
 * settings with the root directory and one user taken from the arguments, then saves them through
 * the controller. It restricts access to the file at the path the constants report, reloads, and
 * prints the reloaded values. Because the constants object is shared, the permission step and the
 * provider point at the same settings file.
 */
using System;
using ValteMex.Sftp.Shared;

namespace SettingsExample
{
    /// <summary>
    /// Does with the library what the settings program does: read, change, save, lock down, read back.
    /// </summary>
    internal static class Program
    {
        private sealed class ConsoleLogger : IScpServerLogger
        {
            public void Error(string msg, Exception exception)
            {
                Console.Error.WriteLine("ERROR " + msg + ": " + exception.Message);
            }

            public void Info(string msg)
            {
                Console.WriteLine("INFO " + msg);
            }
        }

        private static int Main(string[] args)
        {
            // The three arguments are the root directory, the user name and the password, in that
            // order; any other count prints usage and returns 1.
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: SettingsExample.exe <root directory> <user name> <password>");
                return 1;
            }

            var logger = new ConsoleLogger();
            var constants = new SftpConstantsWrapper();
            var controller = new SftpServerController(new SettingsProvider(constants, logger));

            var settings = controller.GetSettings();
            settings.RootDirectory = args[0];
            // A missing or unreadable settings file yields settings with no user list, so one is
            // created here; calling Add on a null list would throw.
            if (settings.Users == null)
            {
                settings.Users = new SftpUsers();
            }
            settings.Users.Add(args[1], args[2]);
            controller.SetSettings(settings);

            // Runs after SetSettings, so the file being locked down is the one just written.
            new SettingsPermissionApplier(new RegistryHelper(), new FileAccessControl(), logger).Apply(constants.GetFullPathToSettings());

            // Reloaded rather than reusing the edited object, so the printout shows what actually
            // came back from the file.
            settings = controller.GetSettings();
            Console.WriteLine("Settings file: " + constants.GetFullPathToSettings());
            Console.WriteLine("RootDirectory: " + settings.RootDirectory);
            Console.WriteLine("Users: " + string.Join(", ", settings.Users.GetUsernames()));
            Console.WriteLine("Password valid: " + settings.Users.Validate(args[1], args[2]));
            Console.WriteLine("Bound addresses: " + string.Join(", ", controller.BoundAddressStrings));
            Console.WriteLine("FIPS enabled: " + new FIPSHelper().IsFipsEnabled(settings));
            Console.WriteLine("Service running: " + controller.IsRunning);
            return 0;
        }
    }
}
