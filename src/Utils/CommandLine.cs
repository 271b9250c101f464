using System;

namespace Lleap.Common.Logger.Utils
{
    /// <summary>
    /// The command line of the running process.
    /// </summary>
    public class CommandLine : ICommandLine
    {
        public string Cmd => Environment.CommandLine;

        public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();
    }
}
