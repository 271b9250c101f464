/*
 * Builds a collector service from an output location and source paths. The longer overloads add a
 * megabyte cap, a file name and an explorer-open flag.
 */
namespace Lleap.Common.Logger.LogCollector;

public interface ILogCollectorServiceFactory
{
    public ILogCollectorService LogCollector(string outputPath, params string[] pathsToCollectFrom);
    public ILogCollectorService LogCollector(string outputPath, long maxFileSizeInMBs, params string[] pathsToCollectFrom);
    public ILogCollectorService LogCollector(string outputFolder, string outputFilename, long maxFileSizeInMBs, bool openExplorerWhenDone, params string[] pathsToCollectFrom);
}
