/*
 * Tests the log collector end to end by planting files in the real folders the collectors read,
 * collecting, and reading the resulting zip back. Every planted name carries a per-instance id, so
 * assertions and clean-up touch only this run's files even in shared folders. The expected entry
 * names show how each LogType files and renames what it gathers.
 */
using System.IO.Compression;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.LogCollector;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.Tests;

/// <summary>
/// Plants files where the collectors look on this machine; the tests of this class share the fixed
/// gathering folder, so xunit runs them one at a time.
/// </summary>
public class LogCollectorTests : IDisposable
{
    /// <summary>
    /// Replaces the process command line, so a test can pass a -out: argument without touching the
    /// real one.
    /// </summary>
    private class TestCommandLine(params string[] args) : ICommandLine
    {
        public string Cmd => string.Join(" ", args);
        public string[] GetCommandLineArgs() => args;
    }

    private static readonly string Temp = Path.GetTempPath();
    private static readonly string SimulationLogs = Path.Combine(Temp, "Zalrevel Simulation", "Logs");
    private static readonly string NetworkLogs = Path.Combine(Constants.APP_DATA_PATH, "Zalrevel Network Configuration", "Logs");
    private readonly string id = Guid.NewGuid().ToString("N");
    private readonly string output = Path.Combine(Temp, "LogCollectorTests", Guid.NewGuid().ToString());
    private readonly List<string> planted = new();

    public void Dispose()
    {
        foreach (var path in planted)
        {
            File.Delete(path);
            // Only folders made for this run, such as sub_ or wer_ ones, are removed; shared
            // folders like the logs folder stay even when left empty.
            if (Path.GetDirectoryName(path).Contains(id))
                Directory.Delete(Path.GetDirectoryName(path));
        }
        SystemUtils.DeleteDirectory(output);
    }

    private void Plant(string path, string content = "log")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
        planted.Add(path);
    }

    private static Dictionary<string, string> ZipContent(string zipPath)
    {
        using var zip = ZipFile.OpenRead(zipPath);
        // Zero-length entries, which include directory entries, are skipped. ToDictionary throws
        // if two entries share a name, so a duplicate in the zip also fails the test.
        return zip.Entries.Where(entry => entry.Length > 0)
            .ToDictionary(entry => entry.FullName, entry => new StreamReader(entry.Open()).ReadToEnd());
    }

    [Fact]
    public void CollectLogsGathersEachTypeWithTheExtraPathsAndItsOwnLog()
    {
        Plant(Path.Combine(SimulationLogs, $"top_{id}.log"), "server log");
        Plant(Path.Combine(SimulationLogs, $"sub_{id}", "nested.log"));
        Plant(Path.Combine(SimulationLogs, "EventLogs", $"ev_{id}.log"));
        Plant(Path.Combine(NetworkLogs, $"net_{id}.log"));
        Plant(Path.Combine(Temp, $"{id}BLEQcprLog_1.txt"));
        Plant(Path.Combine(Temp, $"{id}Install.txt"));
        Plant(Path.Combine(Constants.LOCAL_APP_DATA_PATH, "Microsoft", "Windows", "WER", $"wer_{id}", "report.wer"));
        Plant(Path.Combine(Constants.COMMON_APP_DATA_PATH, "Zalrevel Medical", "SimSW", "Errors", $"license_{id}.txt"));
        var extra = Path.Combine(output, "extra");
        Plant(Path.Combine(extra, $"extra_{id}.txt"));

        new LogCollectorServiceFactory(new TestCommandLine()).LogCollector(output, extra)
            .CollectLogs(Enum.GetValues<LogType>().ToList());

        // The zip's name is not fixed here, so the test takes the single file in the zipped-report
        // subfolder of the output.
        var content = ZipContent(Directory.GetFiles(Path.Combine(output, "Zalrevel Report Zipped")).Single());
        Assert.Contains($"CLIENT/top_{id}.log", content.Keys);
        Assert.Contains($"CLIENT/sub_{id}/nested.log", content.Keys);
        Assert.Contains($"CLIENT/3GClient_net_{id}.log", content.Keys);
        Assert.Contains($"CLIENT/{id}BLEQcprLog_1.txt", content.Keys);
        // A top-level server log is renamed with its folder name and folder prefix. The next
        // assertion shows that a nested file does not reach SERVER.
        Assert.Equal("server log", content[$"SERVER/Zalrevel Simulation_ServerLogstop_{id}.log"]);
        Assert.DoesNotContain($"SERVER/Zalrevel Simulation_ServerLogsnested.log", content.Keys);
        Assert.Contains($"INSTALLATION/Installation_{id}Install.txt", content.Keys);
        Assert.Contains($"EVENT/EVENTS_E_ev_{id}.log", content.Keys);
        Assert.Contains($"EVENT/WER2_wer_{id}/report.wer", content.Keys);
        Assert.Contains($"LICENSE/license_{id}.txt", content.Keys);
        Assert.Contains($"extra_{id}.txt", content.Keys);
        var collectorLog = content.Single(entry => entry.Key.StartsWith("LogCollector_")).Value;
        Assert.Contains("LICENSE Logs Collection Complete", collectorLog);
        // The expected count of three assumes the tests run off Windows, where three collectors
        // log that message.
        Assert.Equal(3, collectorLog.Split("Platform is not windows").Length - 1);
        Assert.False(Directory.Exists(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS));
        Assert.False(Directory.Exists(Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR));
    }

    [Fact]
    public void CollectLogsAsynchronouslyDropsLargeFilesAndZipsToTheOutArgumentDespiteAFailingType()
    {
        var megabyte = new string('x', 1024 * 1024);
        Plant(Path.Combine(SimulationLogs, $"small_{id}.log"));
        // Writing 1024 × 1024 ASCII characters gives 1,048,576 bytes, exactly GET_BYTES_FROM_MB(1)
        // for the limit 1 given below. The test expects this size dropped from CLIENT and SERVER
        // but kept under the network folder.
        Plant(Path.Combine(SimulationLogs, $"large_{id}.log"), megabyte);
        Plant(Path.Combine(NetworkLogs, $"large_{id}.log"), megabyte);
        var zipPath = Path.Combine(output, "out", "report.zip");
        // An unrelated file beside the zip target must survive the zip being written there.
        Plant(Path.Combine(output, "out", "other.txt"));

        new LogCollectorServiceFactory(new TestCommandLine("example", $"-out:{zipPath}")).LogCollector(output, 1)
            .CollectLogs(new List<LogType> { LogType.CLIENT, LogType.SERVER, (LogType)99 }, true);

        Assert.True(File.Exists(Path.Combine(output, "out", "other.txt")));
        Assert.False(Directory.Exists(Constants.TEMP_DIRECTORY_FOR_GATHERING_LOGS));
        var content = ZipContent(zipPath);
        Assert.Contains($"CLIENT/small_{id}.log", content.Keys);
        Assert.Contains($"SERVER/Zalrevel Simulation_ServerLogssmall_{id}.log", content.Keys);
        Assert.DoesNotContain($"CLIENT/large_{id}.log", content.Keys);
        Assert.DoesNotContain($"SERVER/Zalrevel Simulation_ServerLogslarge_{id}.log", content.Keys);
        Assert.Contains($"CLIENT/3GClient_large_{id}.log", content.Keys);
    }

    [Fact]
    public void ATypeAskedTwiceIsCollectedOnceIntoTheDefaultOutput()
    {
        // The default output is shared between runs, so it is emptied first for the single-file
        // lookup below to hold.
        SystemUtils.DeleteDirectory(Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS);
        Plant(Path.Combine(Temp, $"{id}Install.txt"));
        var types = new List<LogType> { LogType.INSTALLATION, LogType.INSTALLATION };
        // Null output and paths make the collector use the default output folder, which the lookup
        // below reads.
        var service = new LogCollectorServiceFactory(new TestCommandLine()).LogCollector(null, null, 2, false);

        Assert.Single(service.GetLogCollectors(types));
        service.CollectLogs(types);

        // The default zip name has an extra part between braces after report_, matched here by the
        // wildcard.
        var zipPath = Directory.GetFiles(Constants.DEFAULT_OUTPUT_FOR_COLLECTED_LOGS, "report_{*}.zip").Single();
        Assert.Contains($"INSTALLATION/Installation_{id}Install.txt", ZipContent(zipPath).Keys);
    }
}
