using System;
using System.IO;
using System.Text;
using Lleap.Common.Logger.Models;
using Serilog.Sinks.File;

namespace Lleap.Common.Logger.Utils.Hooks
{
    /// <summary>
    /// Writes one header entry, whose Data is a LogHeader, at the start of each new file. An inner
    /// hook, such as StreamEncryptionHook, opens the stream first, so the header goes through it.
    /// </summary>
    internal class HeaderHook : FileLifecycleHooks
    {
        private readonly Configuration configuration;
        private readonly FileLifecycleHooks innerHook;

        public HeaderHook(Configuration configuration, FileLifecycleHooks innerHook = null)
        {
            this.configuration = configuration;
            this.innerHook = innerHook;
        }

        public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
        {
            // Judged before the inner hook runs, as that hook may write to the file itself.
            bool isNewFile = underlyingStream.Length == 0;
            Stream stream = innerHook?.OnFileOpened(underlyingStream, encoding) ?? underlyingStream;
            if (isNewFile)
            {
                var header = new LogHeader { ApplicationVersion = configuration.ApplicationVersion };
                byte[] bytes = encoding.GetBytes(FileLogger.NewEntry(configuration, "LOG.HEADER", null, header) + Environment.NewLine);
                stream.Write(bytes, 0, bytes.Length);
            }
            return stream;
        }
    }
}
