/*
 * Checks the settings-file permission step with in-memory fakes. The access-control fake records
 * the last arguments it received and counts its calls, and the registry fake holds the flag that
 * marks the step as done. One test shows that a successful run grants full control to three
 * accounts and sets the flag, and that a second run is then skipped. The other shows that a thrown
 * failure is logged and leaves the flag clear.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SettingsPermissionApplierTests
    {
        private sealed class FakeRegistry : IRegistryHelper
        {
            public bool Applied { get; set; }

            public void SetSecurityPolicyAppliedFlag() => Applied = true;

            public bool IsSecurityPolicyApplied() => Applied;
        }

        private sealed class FakeAccessControl : IFileAccessControl
        {
            public Exception Failure { get; set; }
            public int Calls { get; private set; }
            public string FilePath { get; private set; }
            public WellKnownSidType[] SidTypes { get; private set; }
            public FileSystemRights Rights { get; private set; }
            public AccessControlType AccessType { get; private set; }

            public void Apply(string filePath, WellKnownSidType[] sidTypes, FileSystemRights rights, AccessControlType accessType)
            {
                // Counted before the failure check, so a call that throws still counts.
                Calls++;
                if (Failure != null)
                {
                    // Thrown before any argument is recorded, so a failing call leaves FilePath,
                    // SidTypes and the rest at their defaults.
                    throw Failure;
                }
                FilePath = filePath;
                SidTypes = sidTypes;
                Rights = rights;
                AccessType = accessType;
            }
        }

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with a clear flag, zero calls
        /// and no logged errors.
        /// </summary>
        private readonly FakeRegistry registry = new FakeRegistry();
        private readonly FakeAccessControl accessControl = new FakeAccessControl();
        private readonly RecordingLogger logger = new RecordingLogger();

        private void Apply()
        {
            new SettingsPermissionApplier(this.registry, this.accessControl, this.logger).Apply("settings.xml");
        }

        [Fact]
        public void SystemAccountsAndAdministratorsGetFullControlOnce()
        {
            Apply();

            Assert.Equal("settings.xml", this.accessControl.FilePath);
            Assert.Equal(new[] { WellKnownSidType.NetworkServiceSid, WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinAdministratorsSid }, this.accessControl.SidTypes);
            Assert.Equal(FileSystemRights.FullControl, this.accessControl.Rights);
            Assert.Equal(AccessControlType.Allow, this.accessControl.AccessType);
            Assert.True(this.registry.Applied);

            // The flag is now set, so this second run must not reach the access-control fake;
            // Calls staying at 1 proves it.
            Apply();

            Assert.Equal(1, this.accessControl.Calls);
            Assert.Empty(this.logger.Errors);
        }

        [Fact]
        public void FailureIsLoggedAndLeavesTheFlagUnset()
        {
            var failure = new PlatformNotSupportedException();
            this.accessControl.Failure = failure;

            Apply();

            // Exactly one error is logged, and it is the thrown exception itself, not a wrapper
            // around it.
            Assert.Same(failure, Assert.Single(this.logger.Errors));
            Assert.False(this.registry.Applied);
        }
    }
}
