/*
 * Operating-system details of two kinds. The first seven properties are read-only and evaluated
 * again on every read. The rest are plain settable values that stay at their defaults until a
 * caller fills them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;

namespace Lleap.Common.Logger.Utils.Models
{
    [SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class OSInfo
    {
        public string OSPlatform => Environment.OSVersion.Platform.ToString();
        public string OSVersion => Environment.OSVersion.VersionString;
        /// <summary>
        /// StandardName shows the standard-time name even while daylight saving is in effect.
        /// </summary>
        public string OSTimeZone => TimeZoneInfo.Local.StandardName;
        /// <summary>
        /// Locale follows the current thread's culture, which code can change; OSLanguage is the
        /// system's installed UI culture.
        /// </summary>
        public string Locale => Thread.CurrentThread.CurrentCulture.ToString();
        public string OSLanguage => CultureInfo.InstalledUICulture.Name;
        public string SystemDrive => System.IO.Path.GetPathRoot(Environment.SystemDirectory);
        /// <summary>
        /// Comes from Constants, not from the Environment call one line up.
        /// </summary>
        public string SystemDirectory => Constants.SYSTEM_ROOT_PATH;
        public uint CountryCode { get; set; }
        public bool DataExecutionPrevention_Available { get; set; }
        public bool DataExecutionPrevention_32BitApplications { get; set; }
        public bool DataExecutionPrevention_Drivers { get; set; }
        public uint DataExecutionPrevention_SupportPolicy { get; set; }
        public bool Distributed { get; set; }
        public uint EncryptionLevel { get; set; }
        public uint FreePhysicalMemory { get; set; }
        public uint FreeSpaceInPagingFiles { get; set; }
        public uint FreeVirtualMemory { get; set; }
        public string InstallDate { get; set; }
        public string LocalDateTime { get; set; }
        public string MaxProcessMemorySize { get; set; }
        public uint MaxNumberOfProcesses { get; set; }
        public string Organization { get; set; }
        public uint TotalSwapSpaceSize { get; set; }
        public uint TotalVirtualMemorySize { get; set; }
        public uint TotalVisibleMemorySize { get; set; }
    }
}
