/*
 * A structured log record whose text form is compact JSON with null properties left out. Two
 * records count as equal when SpecVersion, Source, Id and SessionId match, and GetHashCode
 * combines the same four fields so equal records hash alike.
 */
using System;
using Newtonsoft.Json;
using Serilog.Events;

namespace Lleap.Common.Logger.Models
{
    public class LogEntry
    {
        public string SpecVersion { get; set; }
        public string Source { get; set; }
        public string Subject { get; set; }
        public string Id { get; set; }
        public string DataContentType { get; set; }
        public string SessionId { get; set; }
        public string CallerName { get; set; }
        public object Data { get; set; }

        public override string ToString()
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            return JsonConvert.SerializeObject(this, Formatting.None, settings);
        }

        /// <summary>
        /// Subject, DataContentType, CallerName and Data are ignored here; any object that is not a
        /// LogEntry is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is LogEntry log)
            {
                return (this.SpecVersion.Equals(log.SpecVersion) && this.Source.Equals(log.Source)
                                                    && this.Id.Equals(log.Id) && this.SessionId.Equals(log.SessionId));
            }
            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SpecVersion, Source, Id, SessionId);
        }
    }
}
