/*
 * Serilog file hook that wraps each opened log file stream in an EncryptionStream.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Serialization;
using Serilog.Debugging;
using Serilog.Sinks.File;

namespace Lleap.Common.Logger.Utils.Hooks
{
    public class StreamEncryptionHook : FileLifecycleHooks
    {
        public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
        {
            try
            {
                return new EncryptionStream(underlyingStream, true);
            }
            catch (Exception ex)
            {
                // If wrapping fails, the error goes to Serilog's SelfLog and is also written as
                // plain UTF-8 into the file, which then receives unwrapped log output.
                string logMessage = $"StreamEncryptionHook: Error Opening file stream for encryption: {ex}.";
                SelfLog.WriteLine(logMessage);
                byte[] bytes = Encoding.UTF8.GetBytes(logMessage);
                underlyingStream.Write(bytes, 0, bytes.Length);
                return underlyingStream;
            }
        }
    }
}
