/*
 * Contract for gathering chosen log types, shrinking logs to a size cap, and resolving a collector
 * for each type.
 */
using Lleap.Common.Logger.LogCollector.LogCollectors;
using Lleap.Common.Logger.Enums;

namespace Lleap.Common.Logger.LogCollector;

public interface ILogCollectorService
{
    void CollectLogs(List<LogType> logTypes, bool collectAsynchronously = false);
    void ReduceLogSize(string pathToLogs, long maxFileSize);
    IDictionary<LogType, ILogCollector> GetLogCollectors(List<LogType> logTypes);
}
