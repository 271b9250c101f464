/*
 * Gathers logs from several sources into one temporary folder, deletes files that are too large,
 * zips the folder to a report path and then removes the temporary folders. A constructor sets the
 * destination, the size limit in megabytes, the extra source paths and the command line, and it
 * replaces the static Logger that the collectors also write through. CollectLogs builds the
 * collector dictionary with GetLogCollectors and runs each collector into a subfolder named after
 * its log type, either as parallel tasks or one after another. It then copies the extra paths and
 * the service's own log files, applies the size limit and zips the result. The logger is disposed
 * and both temporary directories are deleted only after zipping has been tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.LogCollector.LogCollectors;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector
{
  public class LogCollectorService : ILogCollectorService
  {
    /// <summary>
    /// Static and replaced by every constructor, so collectors calling LogCollectorService.Logger
    /// reach the most recently built service's logger; the OSInfo and ProcessInfo collectors call
    /// Warn on it without a null check.
    /// </summary>
    public static ILogger Logger;
    private readonly string destinationPath;
    private readonly long maxFileSize;
    private readonly string[] additionalPaths;
    private readonly ICommandLine commandLine;
    /// <summary>
    /// Starts as true; only the six-argument constructor can change it.
    /// </summary>
    private readonly bool openExplorerWhenDone = true;
    private IDictionary<LogType, ILogCollector> logCollectors;

    /// <summary>
    /// maxFileSize is in megabytes, because IgnoreFilesOnSize converts it with GET_BYTES_FROM_MB;
    /// the factory's first two overloads use this constructor.
    /// </summary>
    internal LogCollectorService(string destinationPath, long maxFileSize, ICommandLine commandLine, string[] pathsToCollectFrom)
    {
      // The report name carries a fresh GUID in braces, so two reports written to the same folder
      // never share a name, for example "report_{<guid>}.zip" under "Zalrevel Report Zipped".
      destinationPath = Path.Combine(Path.Combine(destinationPath, "Zalrevel Report Zipped"),
        $"report_{{{Guid.NewGuid().ToString()}}}.zip");

      this.destinationPath = destinationPath;
      this.maxFileSize = maxFileSize;
      additionalPaths = pathsToCollectFrom;
      this.commandLine = commandLine;

      // The last argument is TEMP_DIRECTORY_FOR_LOG_COLLECTOR, the same folder CollectLogs deletes
      // at the end.
      var configuration = new Configuration(GetType().Name, "", LoggingLevel.INFO, true, 100, true, 5, false, false, new HookType[] { },
        Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR);

      Logger = Lleap.Common.Logger.LoggerFactory.Logger(configuration);
    }

    internal LogCollectorService(string destinationFolder, string destinationFilename, long maxFileSize, bool openExplorerWhenDone, ICommandLine commandLine, string[] pathsToCollectFrom)
    {
      // Null arguments fall back to defaults; the generated name follows the other constructor's
      // GUID pattern but sits directly in the folder, with no "Zalrevel Report Zipped" subfolder.
      destinationFolder = destinationFolder ?? Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS;
      destinationFilename = destinationFilename ?? "report_{" + Guid.NewGuid().ToString() + "}.zip";

      this.destinationPath = Path.Combine(destinationFolder, destinationFilename);

      this.maxFileSize = maxFileSize;
      this.openExplorerWhenDone = openExplorerWhenDone;
      additionalPaths = pathsToCollectFrom;
      this.commandLine = commandLine;

      var configuration = new Configuration(GetType().Name, "", LoggingLevel.INFO, true, 100, true, 5, false, false, new HookType[] { },
        Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR);

      Logger = Lleap.Common.Logger.LoggerFactory.Logger(configuration);
    }

    public void CollectLogs(List<LogType> logTypes, bool collectAsynchronously = false)
    {
      Logger.Info("Getting the logs in progress. This process will take some time, Please wait...");
            
      // A local copy lets a "-out:" argument redirect this call's report without changing the
      // field.
      var destination = this.destinationPath;
      logCollectors = GetLogCollectors(logTypes);
      // The gathering folder has to exist before the collectors create their per-type subfolders
      // inside it.
      SystemUtils.CreateDirectory(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS, true);

      if (collectAsynchronously)
      {
        CollectLogsAsync(logTypes);
      }
      else
      {
        CollectLogsSync(logTypes);
      }

      // Extra paths and the service's own log files are copied to the root of the gathering
      // folder, beside the per-type subfolders.
      CollectLogsFromAdditionalPaths(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS, additionalPaths);

      Logger.Info("Zipping Logs...");
      try
      {
        // The whole command line is checked first, and then the first argument that starts with
        // "-out:" wins, trimmed; for example "-out:C:\Reports\r.zip" gives "C:\Reports\r.zip". If
        // the text appears only inside another argument, the destination does not change.
        if (commandLine.Cmd.Contains("-out:"))
        {
          foreach (var item in commandLine.GetCommandLineArgs())
          {
            if (item.StartsWith("-out:"))
            {
              destination = item.Substring("-out:".Length).Trim();
              break;
            }
          }
        }

        // Trimming runs before zipping so oversized files never reach the archive; an exception
        // from either step is only logged, and the cleanup below still runs.
        ReduceLogSize(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS, maxFileSize);
        SystemUtils.ZipDirectory(destination,
          Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS);
      }
      catch (Exception e)
      {
        Logger.Error($"Error zipping logs: {e}");
      }

      // The logger writes under TEMP_DIRECTORY_FOR_LOG_COLLECTOR, so it is disposed before that
      // folder is deleted.
      Logger.Dispose();
      SystemUtils.DeleteDirectory(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS);
      SystemUtils.DeleteDirectory(Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR);
      // Opens the folder of the final destination, including any "-out:" override.
      if (openExplorerWhenDone)
        SystemUtils.OpenFileExplorer(Path.GetDirectoryName(destination));
    }

    public void ReduceLogSize(string pathToLogs, long maxFileSize)
    {
      IgnoreFilesOnSize(pathToLogs, maxFileSize);
    }

    /// <summary>
    /// Maps each type to the collector from its LogCollector() extension. A repeated type keeps its
    /// first entry and a type with no collector is left out, so [CLIENT, CLIENT, EVENT] gives two
    /// entries.
    /// </summary>
    public IDictionary<LogType, ILogCollector> GetLogCollectors(List<LogType> logTypes)
    {
      var returnLogCollectors = new Dictionary<LogType, ILogCollector>();
      foreach (var logType in logTypes)
      {
        var logCollector = logType.LogCollector();
        if (returnLogCollectors.ContainsKey(logType) || logCollector == null)
          continue;

        returnLogCollectors.Add(logType, logCollector);
      }

      return returnLogCollectors;
    }

    private void CollectLogsAsync(List<LogType> logTypes)
    {
      var tasks = new List<Task>();
      // A type listed twice runs once, so parallel collectors never write into the same folder.
      foreach (var logType in logTypes.Distinct())
      {
        // Each type gets a subfolder named after the enum value.
        var logCollectorFolder = Path.Combine(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS, logType.ToString());
        SystemUtils.CreateDirectory(logCollectorFolder, false);

        // A log type that GetLogCollectors skipped is not in the dictionary, so this lookup throws
        // inside the task; the failure is logged once all tasks are done, and zipping goes on.
        var task = Task.Run(() => logCollectors[logType].CollectLogs(logCollectorFolder));

        tasks.Add(task);
      }

      try
      {
        // 180000 ms is three minutes; on timeout only a warning is logged and the method returns.
        // If any task faulted, WaitAll throws one AggregateException after all tasks end, and it
        // is logged below.
        if (!Task.WaitAll(tasks.ToArray(), 180000))
          Logger.Warn("Failed to complete tasks in 180000");
      }
      catch (AggregateException e)
      {
        Logger.Error($"Error Generating Logs: {e}");
      }
    }

    /// <summary>
    /// Runs in list order. A failing collector or a type missing from the dictionary is logged and
    /// the loop goes on, and a repeated type runs again into the same subfolder.
    /// </summary>
    private void CollectLogsSync(List<LogType> logTypes)
    {
      foreach (var logType in logTypes)
      {
        Logger.Info($"Getting {logType} Logs In Progress...");
        try
        {
          var logCollectorFolder = Path.Combine(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS, logType.ToString());
          SystemUtils.CreateDirectory(logCollectorFolder, false);
          logCollectors[logType].CollectLogs(logCollectorFolder);
        }
        catch (Exception e)
        {
          Logger.Error($"Error Generating Logs for {logType}: {e}");
        }

        Logger.Info($"{logType} Logs Collection Complete...");
      }
    }

    /// <summary>
    /// Recursively deletes every file whose size is at least the limit, because the check skips
    /// only sizes below it. The default of 2 never applies here, since ReduceLogSize always passes
    /// a value. An exception ends the scan, and files already deleted stay deleted.
    /// </summary>
    private void IgnoreFilesOnSize(string pathToLogs, long fileSizeInMBs = 2)
    {
      if (string.IsNullOrEmpty(pathToLogs) || !Directory.Exists(pathToLogs))
        return;

      try
      {
        var files = Directory.GetFiles(pathToLogs, "*.*", SearchOption.AllDirectories);
        foreach (var file in files)
        {
          // "3G" is matched anywhere in the full path, so the "3GClient_" and "3GUpdate_" tags
          // from ClientLogCollector keep those files from being deleted.
          if (file.EndsWith("Application.evtx") || file.EndsWith("msinfo.nfo") || file.Contains("3G"))
            continue;

          var fileInfo = new FileInfo(file);
          var currentFileSize = fileInfo.Length;
          var maxFileSizeInBytes = Constants.GET_BYTES_FROM_MB(fileSizeInMBs);
          if (currentFileSize < maxFileSizeInBytes) continue;

          File.Delete(file);
        }
      }
      catch (Exception e)
      {
        Logger.Error($"Failed to reduce filesize: {e}");
      }
    }

    /// <summary>
    /// The parameter hides the field of the same name; here it is the gathering folder, not the
    /// report path.
    /// </summary>
    private void CollectLogsFromAdditionalPaths(string destinationPath, string[] paths)
    {
      foreach (var path in paths)
      {
        Logger.Info("Getting Additional Logs from " + path + " In Progress...");
        SystemUtils.CopyFiles(destinationPath, path, "");
        Logger.Info("Getting Additional Logs from " + path + " Complete...");
      }

      // The service's own log files are tagged "LogCollector_" to keep them apart from the files
      // the collectors copied.
      SystemUtils.CopyFiles(destinationPath, Logger.Config.LoggingDirectory, "LogCollector_");
    }
  }
}
