/*
 * Per-process memory and identity figures as plain settable values; nothing here reads them from a
 * process, so each stays zero or null until a caller fills it in.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lleap.Common.Logger.Utils.Models
{
    [SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ProcInfo
    {
        public string Process { get; set; }
        public string Description { get; set; }
        public string ExecPath { get; set; }
        public long AllocatedPagedMemory { get; set; }
        public long AllocatedNonPagedMemory { get; set; }
        public long AllocatedPhysicalMemory { get; set; }
        public long PeakPhysicalMemory { get; set; }
        public long PeakUsedMemory { get; set; }
    }
}
