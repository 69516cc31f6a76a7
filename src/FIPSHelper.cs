/*
 * Decides whether FIPS mode applies. It does when the machine-wide CryptoConfig FIPS-only policy
 * is on, or when the settings force it.
 */
using System.Security.Cryptography;

namespace ValteMex.Sftp.Shared
{
    public sealed class FIPSHelper : IFipsHelper
    {
        #region IFipsHelper Members

        public bool FIPSRestrictionEnabled => CryptoConfig.AllowOnlyFipsAlgorithms;

        public bool IsFipsEnabled(SftpServerSettings settings)
        {
            return FIPSRestrictionEnabled || settings.ForceFipsMode;
        }

        #endregion
    }
}
