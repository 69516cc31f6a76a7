/*
 * A logger that discards every message and exception, for callers that need an IScpServerLogger
 * but keep no log.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    internal sealed class NoLog : IScpServerLogger
    {
        #region IScpServerLogger Members

        public void Error(string msg, Exception exception)
        {
        }

        public void Info(string msg)
        {
        }

        #endregion
    }
}
