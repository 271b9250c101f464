/*
 * Each collector writes its logs under a destination path and reports its category.
 */
using Lleap.Common.Logger.Enums;

namespace Lleap.Common.Logger.LogCollector.LogCollectors;

public interface ILogCollector
{
    public void CollectLogs(string destinationPath);
    public LogType LogType { get; }
}
