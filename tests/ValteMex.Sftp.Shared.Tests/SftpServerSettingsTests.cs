/*
 * Checks address-list validation, the settings setters that rely on it, and the FIPS switch.
 */
using System;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SftpServerSettingsTests
    {
        /// <summary>
        /// Each case is split on commas before validation, so entries may carry spaces and blank
        /// entries are skipped. A prefix must follow a literal address after a single slash, be
        /// numeric and not negative, and be at most 32 for IPv4 or 128 for IPv6.
        /// </summary>
        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("fe80::1", true)]
        [InlineData("127.0.0.1, ::1", true)]
        [InlineData(" 10.0.0.0/8 ", true)]
        [InlineData("10.0.0.0/32", true)]
        [InlineData("10.0.0.0/33", false)]
        [InlineData("10.0.0.0/-1", false)]
        [InlineData("2001:db8::/128", true)]
        [InlineData("2001:db8::/129", false)]
        [InlineData("10.0.0.0/8/8", false)]
        [InlineData("10.0.0.0/x", false)]
        [InlineData("host.example/8", false)]
        [InlineData("not-an-address", false)]
        [InlineData("10.0.0.1,, ,10.0.0.2", true)]
        public void ValidateAddressesChecksEachEntry(string list, bool valid)
        {
            Assert.Equal(valid, SftpServerSettings.ValidateAddresses(list.Split(',')));
        }

        [Fact]
        public void SettersRefuseABadListAndKeepTheOldOne()
        {
            var settings = new SftpServerSettings();

            // The setters validate before storing, so a rejected list leaves the defaults asserted
            // below in place.
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.BindingAddresses = new[] { "::1", "bad" });
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.BlockedAddresses = new[] { "10.0.0.0/40" });

            Assert.Equal(new[] { "0.0.0.0", "::" }, settings.BindingAddresses);
            Assert.Empty(settings.BlockedAddresses);
        }

        [Fact]
        public void ForceFipsModeTurnsFipsOn()
        {
            var settings = new SftpServerSettings { ForceFipsMode = true };

            // Setting ForceFipsMode alone is enough for IsFipsEnabled to return true.
            Assert.True(new FIPSHelper().IsFipsEnabled(settings));
        }
    }
}
