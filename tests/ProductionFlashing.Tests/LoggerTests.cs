/*
 * Checks the static logger's fixed-width category and timing line formats, that an Error level
 * filter drops category lines while errors still get through, and that an oversized log file is
 * trimmed down to its tail.
 */
using System;
using System.IO;
using GARTATRO.Common.Util.Logger;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LevelsCategoriesAndTimingLines()
        {
            string folder = Helpers.NewFolder();
            // The logger is static, so closing it first makes the next message open test.log in
            // the new folder; the finally block restores level ALL so later tests still log.
            Logger.CloseLog();
            Logger.LogFolder = folder;
            Logger.LogFileName = "test.log";
            try
            {
                Logger.LogCategory("attached", "PenAttached");
                Logger.LogTiming("flashed", "Timing", TimeSpan.FromMilliseconds(250));
                Logger.LogLevel = Logger.ELogLevel.Error;
                Logger.LogCategory("hidden", "PenAttached");
                Logger.LogError("broken");
            }
            finally
            {
                Logger.LogLevel = Logger.ELogLevel.ALL;
                Logger.CloseLog();
            }

            // The separator line comes once a process, before whichever message is first.
            string[] lines = Array.FindAll(File.ReadAllLines(Path.Combine(folder, "test.log")), l => !l.StartsWith("="));
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("] [PenAttached         ] attached", lines[0]);
            Assert.EndsWith("] [Timing              ] 250 Milliseconds. flashed", lines[1]);
            Assert.EndsWith("] *** broken", lines[2]);
        }

        [Fact]
        public void TheLogIsCutBackPastTwoMegabytes()
        {
            string file = Path.Combine(Helpers.NewFolder(), "big.log");
            File.WriteAllText(file, new string('a', 1024 * 1024) + new string('b', 1024 * 1024 + 10) + "end");

            Logger.ManageLogFile(file);

            string text = File.ReadAllText(file);
            // The file holds 1 MB of 'a', then 1 MB plus 10 of 'b', then "end"; exactly 1.75 MB is
            // expected to remain, ending in "bend", so the cut keeps the tail.
            Assert.Equal(2 * 1024 * 1024 - 256 * 1024, text.Length);
            Assert.EndsWith("bend", text);
        }
    }
}
