/*
 * Tests the file logger end to end. Each test builds a Configuration rooted in a fresh temporary
 * folder, logs through LoggerFactory, and disposes the logger so every entry reaches disk. It then
 * reads the file back as JSON lines. The tests cover level filtering and entry fields, both hooks,
 * overwrite, rolling by size, retention across runs, async delivery, and settings read from a
 * name-value collection.
 */
using System.Collections.Specialized;
using System.Text;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;
using Newtonsoft.Json.Linq;

namespace Lleap.Common.Logger.Tests;

public class LoggerTests : IDisposable
{
    private readonly string logLocation = Path.Combine(Path.GetTempPath(), "LoggerTests", Guid.NewGuid().ToString());

    public void Dispose() => SystemUtils.DeleteDirectory(logLocation);

    /// <summary>
    /// The 1 after the rolling flag is the size the rolling test depends on: 1100 entries of over
    /// 1000 bytes each pass 1 MB once.
    /// </summary>
    private Configuration Config(string fileName = "test.json", LoggingLevel level = LoggingLevel.DEBUG, int retention = 100,
        bool rolling = false, bool async = false, bool overwrite = false, params HookType[] hooks) =>
        new("App", "2.1", level, true, retention, rolling, 1, async, overwrite, hooks, logLocation, "session-1", fileName);

    private static string[] Log(Configuration configuration, Action<ILogger> write)
    {
        // Reading only after Dispose matters, since async logging or a hook can hold entries until
        // then.
        using (var logger = LoggerFactory.Logger(configuration))
            write(logger);
        return File.ReadAllLines(configuration.CompleteLoggingFilePath);
    }

    [Fact]
    public void WritesOneJsonLinePerEntryAtOrAboveTheLevel()
    {
        var lines = Log(Config(level: LoggingLevel.INFO), logger =>
        {
            logger.Debug("hidden");
            logger.Info("started", data: new { Answer = 42 });
            logger.Error("failed", new InvalidOperationException("boom"));
        });

        // The Debug entry falls below INFO, leaving two lines.
        Assert.Equal(2, lines.Length);
        var info = JObject.Parse(lines[0]);
        var error = JObject.Parse(lines[1]);
        Assert.Equal("Information", (string)info["Level"]);
        Assert.Equal("started", (string)info["Subject"]);
        Assert.Equal("App", (string)info["Source"]);
        Assert.Equal("session-1", (string)info["SessionId"]);
        // CallerName comes from CallerMemberName on ILogger, so it is this test method's name.
        Assert.Equal(nameof(WritesOneJsonLinePerEntryAtOrAboveTheLevel), (string)info["CallerName"]);
        Assert.Equal(42, (int)info["Data"]["Answer"]);
        Assert.NotNull(info["Timestamp"]);
        Assert.Null(info["Exception"]);
        Assert.Equal("Error", (string)error["Level"]);
        Assert.Contains("boom", (string)error["Exception"]);
        Assert.NotEqual((string)info["Id"], (string)error["Id"]);
    }

    [Fact]
    public void HeaderHookWritesTheHeaderOnlyAtTheTopOfANewFile()
    {
        var configuration = Config(hooks: HookType.HEADER_HOOK);
        Log(configuration, logger => logger.Info("first"));
        // The second run opens a non-empty file, so no header is added; the three lines are
        // header, first, second.
        var lines = Log(configuration, logger => logger.Info("second"));

        Assert.Equal(3, lines.Length);
        var header = JObject.Parse(lines[0]);
        Assert.Equal("2.1", (string)header["Data"]["ApplicationVersion"]);
        Assert.Equal("session-1", (string)header["SessionId"]);
        Assert.Equal("second", (string)JObject.Parse(lines[2])["Subject"]);
    }

    [Fact]
    public void EncryptionHookOffWindowsWritesTheErrorThenPlainLines()
    {
        // The test expects an error text first and then the entry in plain text, as on a platform
        // where the key step throws.
        var text = string.Join("\n", Log(Config(hooks: HookType.ENCRYPTION_HOOK), logger => logger.Info("plain")));

        Assert.StartsWith("StreamEncryptionHook: Error Opening file stream for encryption", text);
        Assert.Contains("\"Subject\":\"plain\"", text);
    }

    [Fact]
    public void EncryptionStreamReadsAPlainFileUnchanged()
    {
        Directory.CreateDirectory(logLocation);
        var path = Path.Combine(logLocation, "plain.log");
        byte[] content = Encoding.UTF8.GetBytes("line one\nline two\n");
        File.WriteAllBytes(path, content);

        // In reading mode the constructor loads the whole file; content without the marker comes
        // back unchanged and needs no key.
        using var stream = new EncryptionStream(File.OpenRead(path), false);
        var bytes = new byte[stream.Length];
        stream.ReadExactly(bytes);

        Assert.Equal(content, bytes);
    }

    [Fact]
    public void OverwriteLogReplacesAnExistingFile()
    {
        var configuration = Config(overwrite: true);
        Directory.CreateDirectory(configuration.LoggingDirectory);
        // OverwriteLog deletes the file before the sink opens it, so this line must be gone.
        File.WriteAllText(configuration.CompleteLoggingFilePath, "old line\n");

        var lines = Log(configuration, logger => logger.Info("new"));

        Assert.Single(lines);
        Assert.Contains("\"Subject\":\"new\"", lines[0]);
    }

    [Fact]
    public void RollingBySizeStartsANewFileAtTheLimit()
    {
        var configuration = Config(fileName: "WMI_test", rolling: true);
        Log(configuration, logger =>
        {
            for (int i = 0; i < 1100; i++)
                logger.Info("entry", data: new string('x', 1000));
        });

        var files = Directory.GetFiles(configuration.LoggingDirectory).Select(Path.GetFileName).Order().ToArray();
        // With no rolling interval, the first file keeps its name exactly; the file rolled at the
        // limit gets _001 appended.
        Assert.Equal(new[] { "WMI_test", "WMI_test_001" }, files);
    }

    [Fact]
    public void AutoCleanUpKeepsTheNewestFilesAcrossRuns()
    {
        // CleanUp keeps FileRetentionCount − 1 other files beside the current one. On the third
        // run the others, newest first, are run2 and run1; Skip(1) deletes run1.
        foreach (var name in new[] { "run1.json", "run2.json", "run3.json" })
            Log(Config(fileName: name, retention: 2), logger => logger.Info(name));

        var files = Directory.GetFiles(Config().LoggingDirectory).Select(Path.GetFileName).Order();
        Assert.Equal(new[] { "run2.json", "run3.json" }, files);
    }

    [Fact]
    public void AsyncLoggingWritesEveryEntryByDispose()
    {
        var lines = Log(Config(async: true), logger =>
        {
            // More entries than a small queue holds; blockWhenFull makes the writer wait rather
            // than drop any.
            for (int i = 0; i < 12000; i++)
                logger.Info("entry " + i);
        });

        Assert.Equal(12000, lines.Length);
        Assert.Contains("\"Subject\":\"entry 11999\"", lines[^1]);
    }

    [Fact]
    public void ConfigurationFromAppSettings()
    {
        var configuration = new Configuration(new NameValueCollection
        {
            ["Logger:ApplicationName"] = "Settings",
            ["Logger:Level"] = "warn",
            ["Logger:FileRetentionCount"] = "many",
            ["Logger:EnableRollingLogsBySize"] = "false",
            ["Logger:Hooks"] = "HEADER_HOOK,ENCRYPTION_HOOK",
        });

        Assert.Equal("Settings", configuration.ApplicationName);
        // No version setting is given, so the default Unknown is expected.
        Assert.Equal("Unknown", configuration.ApplicationVersion);
        Assert.Equal(LoggingLevel.WARN, configuration.Level);
        // "many" is not a number, so the retention falls back to 100.
        Assert.Equal(100, configuration.FileRetentionCount);
        Assert.False(configuration.EnableRollingLogsBySize);
        Assert.Equal(new[] { HookType.HEADER_HOOK, HookType.ENCRYPTION_HOOK }, configuration.Hooks);
        // With no directory setting, the folder sits under the temp path in a Logs folder named
        // after the application.
        Assert.Equal(Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs", "Settings"), configuration.LoggingDirectory);
    }
}
