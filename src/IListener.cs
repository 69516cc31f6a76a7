/*
 * A disposable listener that can take new settings and reload its private key.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    public interface IListener : IDisposable
    {
        void Reconfigure(SftpServerSettings settings);
        void ReloadPrivateKey();
    }
}
