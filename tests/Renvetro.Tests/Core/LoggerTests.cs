using System;
using System.IO;
using System.Linq;
using ProAppsCore.Logging;
using SQLite;
using Xunit;

namespace Renvetro.Tests.Core;

public class LoggerTests : IDisposable
{
    readonly string dbPath = Path.Combine(Path.GetTempPath(), $"logger-{Guid.NewGuid():N}.db3");
    readonly SQLiteConnection db;
    readonly Logger logger;

    public LoggerTests()
    {
        db = new SQLiteConnection(dbPath);
        logger = new Logger(db);
    }

    public void Dispose()
    {
        db.Dispose();
        File.Delete(dbPath);
    }

    LogData[] Rows() => db.Query<LogData>($"select * from {LogData.TableName} order by ID").ToArray();

    [Fact]
    public void LevelsSwitchedOffWriteNothing()
    {
        logger.IsInfoLogged = false;
        logger.LogInfo("info");
        logger.LogError("kept error");
        logger.IsErrorLogged = false;
        logger.LogError("dropped error", new Exception("x"));

        var row = Assert.Single(Rows());
        Assert.Equal("kept error", row.Message);
        Assert.Equal(1, row.LogType);
    }

    [Fact]
    public void CallerMethodFileLineAndBodyAreStored()
    {
        logger.LogInfo("with body", "{\"a\":1}");
        logger.LogError("MP - PSTR", new InvalidOperationException("boom"), "", "ProcessStartTrainingRace");

        var rows = Rows();
        Assert.Equal(nameof(CallerMethodFileLineAndBodyAreStored), rows[0].Method);
        Assert.Equal("LoggerTests.cs", rows[0].FileName);
        Assert.True(rows[0].LineNumber > 0);
        Assert.Equal("{\"a\":1}", rows[0].Body);
        Assert.Equal(0, rows[0].LogType);
        Assert.False(rows[0].IsReported);
        Assert.Equal("ProcessStartTrainingRace", rows[1].Method);
        Assert.Contains("boom", rows[1].Exception);
    }

    [Fact]
    public void CleanupKeepsRecentRows()
    {
        logger.LogInfo("recent");
        db.Insert(new LogData { Date = DateTime.Now.AddDays(-10), Message = "old" });

        logger.Cleanup(7);

        Assert.Equal(new[] { "recent" }, Rows().Select(r => r.Message));
    }
}
