/*
 * Logging contract with two kinds of entry: errors that carry an exception, and plain
 * informational text.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    public interface IScpServerLogger
    {
        void Error(string msg, Exception exception);
        void Info(string msg);
    }
}
