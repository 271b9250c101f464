/*
 * Machine name, manufacturer, model and SKU as plain settable strings, all null until a caller
 * assigns them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lleap.Common.Logger.Utils.Models
{
    [SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class SystemInfo
    {
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string SKU { get; set; }
    }
}
