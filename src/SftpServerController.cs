/*
 * Gives COM and .NET callers one object for managing the server. Settings are read and written
 * through an ISettingsProvider. Install, uninstall, start, stop and the status queries drive the
 * Windows service named by SftpConstants.SERVER_NAME, opening a fresh ServiceController each time.
 * The installation methods run the service executable found beside this assembly through
 * AssemblyInstaller. Start, Stop, Install and Uninstall check IsInstalled first and report the
 * outcome as a bool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace ValteMex.Sftp.Shared
{
    [Guid("00D515CD-C0E0-4499-B424-CB98C22575E2")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ISftpServerController_Events))]
    public sealed class SftpServerController
    {
        private readonly ISettingsProvider settingsProvider;

        public SftpServerController(ISettingsProvider settingsProvider)
        {
            this.settingsProvider = settingsProvider ?? throw new ArgumentNullException(nameof(settingsProvider));
        }

        /// <summary>
        /// This parameterless constructor, usable by COM activation, wires up a SettingsProvider
        /// with a logger that discards every message.
        /// </summary>
        [Obsolete("It is better to use the DI ctor instead.")]
        public SftpServerController() : this(new SettingsProvider(new SftpConstantsWrapper(), new NoLog()))
        {
        }

        /// <summary>
        /// Writes straight to the settings file; any exception from the provider, such as
        /// ArgumentNullException for null settings, reaches the caller.
        /// </summary>
        public void SetSettings(SftpServerSettings settings)
        {
            settingsProvider.WriteSettings(settings);
        }

        /// <summary>
        /// Reads the file anew on every call; nothing is cached here.
        /// </summary>
        public SftpServerSettings GetSettings()
        {
            return settingsProvider.ReadSettings();
        }

        // Convenience method
        [ComVisible(false)]
        public List<IPAddress> BoundAddresses
        {
            get
            {
                var retVal = new List<IPAddress>();

                // The settings are read from disk on each access. Entries that IPAddress.TryParse
                // rejects, including blank ones, are skipped rather than reported, and a
                // FormatException from reading the settings propagates.
                foreach (var address in GetSettings().BindingAddresses ?? new string[0])
                {
                    if (IPAddress.TryParse((address ?? String.Empty).Trim(), out var ipAddr))
                    {
                        retVal.Add(ipAddr);
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Gives the string form of BoundAddresses for COM clients, since that property is hidden
        /// from COM.
        /// </summary>
        public String[] BoundAddressStrings
        {
            get
            {
                var retVal = new List<String>();

                var ipAddrs = BoundAddresses;
                if ( ipAddrs != null )
                {
                    foreach( var ipAddr in ipAddrs )
                    {
                        retVal.Add(ipAddr.ToString());
                    }
                }

                return retVal.ToArray();
            }
        }

        public bool IsInstalled
        {
            get
            {
                using (var serviceController = new ServiceController(SftpConstants.SERVER_NAME))
                {
                    try
                    {
                        // An InvalidOperationException from the service lookup is taken to mean
                        // that no service of that name exists.
                        return !string.IsNullOrEmpty(serviceController.ServiceName);
                    }
                    catch (InvalidOperationException)
                    {
                        return false;
                    }
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                // Any exception while checking installation or status yields false.
                try
                {
                    using (var serviceController = new ServiceController(SftpConstants.SERVER_NAME))
                    {
                        if (!IsInstalled)
                        {
                            return false;
                        }
                        return serviceController.Status == ServiceControllerStatus.Running;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public bool Start()
        {
            using (var serviceController = new ServiceController(SftpConstants.SERVER_NAME))
            {
                if (!IsInstalled)
                {
                    return false;
                }

                // Only a stopped service is started. ServiceController.Start returns once the
                // request is sent, without waiting for the Running state.
                if (serviceController.Status == ServiceControllerStatus.Stopped)
                {
                    serviceController.Start();
                    return true;
                }

                // A start already in progress also counts as success; running, stopping and paused
                // states all return false.
                if (serviceController.Status == ServiceControllerStatus.StartPending)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Stop()
        {
            using (var serviceController = new ServiceController(SftpConstants.SERVER_NAME))
            {
                if (!IsInstalled)
                {
                    return false;
                }

                // Only a running service is stopped; stop-pending, paused and stopped states
                // return false.
                if (serviceController.Status == ServiceControllerStatus.Running)
                {
                    serviceController.Stop();
                    return true;
                }
            }

            return false;
        }

        public bool Install()
        {
            if (IsInstalled)
            {
                return false;
            }

            // The service executable is expected in the same folder as this assembly.
            var executablePath = GetType().Assembly.Location;
            executablePath = Path.GetDirectoryName(executablePath);
            executablePath = Path.Combine(executablePath, SftpConstants.SERVICE_EXE_NAME);
            if (!File.Exists(executablePath))
            {
                return false;
            }

            // An empty logfile argument and logtoconsole=false go into the installer context,
            // which UseNewContext creates fresh for this run.
            var installer = new AssemblyInstaller(executablePath, new [] { "/logfile=", "/logtoconsole=false" })
            {
                UseNewContext = true
            };
            // Install, Commit and Rollback must share the same state dictionary, so that Rollback
            // can undo what Install recorded.
            IDictionary savedState = new Hashtable();

            try
            {
                installer.Install(savedState);
                installer.Commit(savedState);
            }
            catch (Exception)
            {
                // A partial install is undone before false is returned.
                try
                {
                    // Errors from the rollback itself are ignored, so the caller only ever sees
                    // false.
                    installer.Rollback(savedState);
                }
                catch (Exception)
                {
                }
                return false;
            }

            return true;
        }

        public bool Uninstall()
        {
            if (!IsInstalled)
            {
                return false;
            }

            var executablePath = GetType().Assembly.Location;
            executablePath = Path.GetDirectoryName(executablePath);
            executablePath = Path.Combine(executablePath, SftpConstants.SERVICE_EXE_NAME);
            if (!File.Exists(executablePath))
            {
                return false;
            }

            // A running service is asked to stop first, but the uninstall begins without waiting
            // for it to reach the Stopped state.
            if (IsRunning)
            {
                Stop();
            }

            var installer = new AssemblyInstaller(executablePath, new[] { "/logfile=", "/logtoconsole=false" })
            {
                UseNewContext = true
            };

            try
            {
                // Uninstall is given no saved state, and any failure is reported as false.
                installer.Uninstall(null);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
