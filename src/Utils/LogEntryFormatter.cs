using System.IO;
using Newtonsoft.Json;
using Serilog.Events;
using Serilog.Formatting;

namespace Lleap.Common.Logger.Utils
{
    /// <summary>
    /// Writes each event as one JSON line: its time, its level, its exception when there is one,
    /// then the fields of the LogEntry that the event carries.
    /// </summary>
    internal class LogEntryFormatter : ITextFormatter
    {
        public void Format(LogEvent logEvent, TextWriter output)
        {
            string entry = (string) ((ScalarValue) logEvent.Properties["LogEntry"]).Value;
            output.Write("{\"Timestamp\":" + JsonConvert.ToString(logEvent.Timestamp) + ",\"Level\":\"" + logEvent.Level + "\",");
            if (logEvent.Exception != null)
                output.Write("\"Exception\":" + JsonConvert.ToString(logEvent.Exception.ToString()) + ",");
            // The entry's own closing brace ends the line's object.
            output.WriteLine(entry.Substring(1));
        }
    }
}
