/*
 * Snapshot of the host process and machine, taken when the header is built. Every property is
 * filled once in the constructor from SystemUtils and NetworkUtils, and nothing refreshes it
 * later. Values such as WorkingSet therefore reflect the moment of construction. The properties
 * stay settable for callers or serializers.
 */
using System;
using System.Collections.Generic;
using Lleap.Common.Logger.Utils;
using Serilog;
using Serilog.Configuration;
using Serilog.Sinks.File;
using Lleap.Common.Logger.Enums;
using Serilog.Formatting.Json;
using Lleap.Common.Logger.Utils.Hooks;
using Serilog.Debugging;
using Lleap.Common.Logger.Utils.Models;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Serilog.Sinks.Async;
using Serilog.Formatting;

namespace Lleap.Common.Logger.Models
{
    public class LogHeader
    {
        public DateTime TimeStamp { get; set; }
        public string AssemblyName { get; set; }
        public Version AssemblyVersion { get; set; }
        public string ApplicationVersion { get; set; }
        public long ProcessId { get; set; }
        public string DotnetVersion { get; set; }
        public string MachineName { get; set; }
        public int ProcessorCount { get; set; }
        public string OsVersion { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
        public bool Is64BitProcess { get; set; }
        public long WorkingSet { get; set; }
        public string CommandLine { get; set; }
        public string UserName { get; set; }
        public string UserDomainName { get; set; }
        public IList<NetworkInfo> LocalNetwork { get; set; }

        public LogHeader()
        {
            // UTC, unlike the local time used in Configuration's default file name.
            TimeStamp = DateTime.UtcNow;
            AssemblyName = SystemUtils.Namespace;
            // Null unless SystemUtils.Assembly was set before this header is built; in that case
            // AssemblyName also falls back to a namespace name.
            AssemblyVersion = SystemUtils.AssemblyVersion;
            ProcessId = SystemUtils.ProcessId;
            DotnetVersion = SystemUtils.DotnetVersion;
            MachineName = SystemUtils.MachineName;
            ProcessorCount = SystemUtils.ProcessorCount;
            OsVersion = SystemUtils.OsVersion;
            Is64BitOperatingSystem = SystemUtils.Is64BitOperatingSystem;
            Is64BitProcess = SystemUtils.Is64BitProcess;
            WorkingSet = SystemUtils.WorkingSet;
            CommandLine = SystemUtils.CommandLine;
            UserName = SystemUtils.UserName;
            UserDomainName = SystemUtils.UserDomainName;
            // Enumerates network adapters again on each construction; only active IPv4 adapters
            // with a non-loopback address appear.
            LocalNetwork = NetworkUtils.GetNetworkInformation();
        }
    }
}
