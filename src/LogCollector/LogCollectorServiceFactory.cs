/*
 * Creates LogCollectorService instances that share the factory's command line, which the service
 * later scans for a "-out:" override. The first overload fixes the size limit at 2 MB. The first
 * two overloads replace a null output path with DEFAULT_OUTPUT_FOR_COLLECTED_LOGS, while the third
 * passes nulls on to the service's own defaults.
 */
using Lleap.Common.Logger.LogCollector.LogCollectors;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector
{
  public class LogCollectorServiceFactory : ILogCollectorServiceFactory
  {
    private readonly ICommandLine commandLine;

    public LogCollectorServiceFactory(ICommandLine commandLine)
    {
      this.commandLine = commandLine;
    }

    /// <summary>
    /// The report is written to a "Zalrevel Report Zipped" subfolder of the output path, with a
    /// GUID in its name.
    /// </summary>
    public ILogCollectorService LogCollector(string outputPath, params string[] pathsToCollectFrom)
    {
      var destinationPath = outputPath ?? Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS;

      return new LogCollectorService(destinationPath, 2L, commandLine, pathsToCollectFrom);
    }

    public ILogCollectorService LogCollector(string outputPath, long maxFileSizeInMBs, params string[] pathsToCollectFrom)
    {
      var destinationPath = outputPath ?? Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS;

      return new LogCollectorService(destinationPath, maxFileSizeInMBs, commandLine, pathsToCollectFrom);
    }

    public ILogCollectorService LogCollector(string outputFolder, string outputFilename, 
      long maxFileSizeInMBs, bool openExplorerWhenDone, params string[] pathsToCollectFrom)
    {
      return new LogCollectorService(outputFolder, outputFilename, maxFileSizeInMBs, openExplorerWhenDone, commandLine, pathsToCollectFrom);
    }
  }
}
