// The library's example: logs at each level to a JSON file with both hooks, then collects every
// LogType into a zip. Its arguments are paths to collect from; "-out:<zip path>" sends the zip there.
using System.Reflection;
using Lleap.Common.Logger;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.LogCollector;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;

SystemUtils.Assembly = Assembly.GetExecutingAssembly();

var configuration = new Configuration("Example", "1.0.0", hooks: new[] { HookType.HEADER_HOOK, HookType.ENCRYPTION_HOOK });
var logger = LoggerFactory.Logger(configuration);
var data = new { User = Environment.UserName, Count = args.Length };
logger.Debug("Debug message", data: data);
logger.Info("Info message", data: data);
logger.Warn("Warn message", data: data);
logger.Error("Error message", new InvalidOperationException("Example failure"), data);
logger.Dispose();

var outArgument = args.FirstOrDefault(arg => arg.StartsWith("-out:"));
var zipPath = outArgument?.Substring("-out:".Length).Trim()
    ?? Path.Combine(Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS, "report.zip");
var collector = new LogCollectorServiceFactory(new CommandLine()).LogCollector(
    Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS, "report.zip", 2, false, args.Where(arg => arg != outArgument).ToArray());
collector.CollectLogs(Enum.GetValues<LogType>().ToList());

Console.WriteLine($"Log file: {configuration.CompleteLoggingFilePath}");
Console.WriteLine($"Zip: {zipPath}");
