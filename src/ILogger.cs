using System;
using System.Runtime.CompilerServices;
using Lleap.Common.Logger.Models;

namespace Lleap.Common.Logger
{
    /// <summary>
    /// Writes one log entry per call; the compiler fills in the calling member's name. Dispose
    /// writes out every pending entry and closes the file.
    /// </summary>
    public interface ILogger : IDisposable
    {
        Configuration Config { get; }

        void Debug(string message, Exception exception = null, object data = null, [CallerMemberName] string callerName = "");
        void Info(string message, Exception exception = null, object data = null, [CallerMemberName] string callerName = "");
        void Warn(string message, Exception exception = null, object data = null, [CallerMemberName] string callerName = "");
        void Error(string message, Exception exception = null, object data = null, [CallerMemberName] string callerName = "");
    }
}
