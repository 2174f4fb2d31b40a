/*
 * Checks that EdsLoggers writes each level under the logger name it is given. An exception-only
 * call logs the exception's message. Start, End and a nameless InfoDebug write to the loggers the
 * assertions name.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EdsLoggersWriteEachLevelUnderTheNamedLogger()
        {
            var log = new LogReader();
            var ex = new InvalidOperationException("boom");

            EdsLoggers.Debug("JobLog", "d");
            EdsLoggers.Info("JobLog", "i");
            EdsLoggers.Warn("JobLog", "w", false);
            EdsLoggers.Warn("JobLog", "w2", ex, false);
            // Calls given only the exception log its Message, so ex appears as "boom".
            EdsLoggers.Warn("JobLog", ex, false);
            EdsLoggers.Error("JobLog", "e");
            EdsLoggers.Error("JobLog", "e2", ex);
            EdsLoggers.Error("JobLog", ex);
            EdsLoggers.Fatal("JobLog", "f", false);
            EdsLoggers.Fatal("JobLog", "f2", ex, false);
            EdsLoggers.Fatal("JobLog", ex, false);
            // InfoDebug writes key and value joined by a colon at DEBUG level, so 42 gives "DEBUG
            // key:42".
            EdsLoggers.InfoDebug("key", 42, "JobLog");
            // With true as the last argument, the entry still appears under OtherLog in the memory
            // appender.
            EdsLoggers.Error("OtherLog", "written to the system log too", true);

            Assert.Equal(new[] { "DEBUG d", "INFO i", "WARN w", "WARN w2", "WARN boom", "ERROR e", "ERROR e2", "ERROR boom",
                "FATAL f", "FATAL f2", "FATAL boom", "DEBUG key:42" }, log.Messages("JobLog"));
            Assert.Equal(new[] { "ERROR written to the system log too" }, log.Messages("OtherLog"));
        }

        [Fact]
        public void StartEndAndInfoDebugWithoutALogName()
        {
            var log = new LogReader();

            EdsLoggers.Start("JobLog", "import");
            EdsLoggers.End("JobLog", "import");
            EdsLoggers.InfoDebug("key", "value");

            var lines = log.Messages("JobLog");
            // Start and End give exactly two INFO lines, each beginning with the bracketed label.
            // Only the start of each line is compared because the test does not fix the rest.
            Assert.Equal(2, lines.Count);
            Assert.StartsWith("INFO 【import】开始：", lines[0]);
            Assert.StartsWith("INFO 【import】完成：", lines[1]);
            // Without a log name, InfoDebug writes under "EdsLogger".
            Assert.Equal(new[] { "DEBUG key:value" }, log.Messages("EdsLogger"));
        }
    }
}
