using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using SelreVel.Logging;
using Xunit;

namespace SelreVel.Logging.Tests
{
    public class LogManagerTests
    {
        static string ReadLogFile()
        {
            // The store that the default back end chose for "SelreVel.log".
            var store = (IsolatedStorageFile)typeof(LogManager).Assembly.GetType("SelreVel.Logging.AspenLog.IsolatedStorageLogger")
                .GetField("store", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (var fs = new IsolatedStorageFileStream("SelreVel.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite, store))
            using (var reader = new StreamReader(fs))
                return reader.ReadToEnd();
        }

        [Fact]
        public void DefaultBackEndWritesLinesAtOrAboveTheLevel()
        {
            string mark = Guid.NewGuid().ToString("N");
            ILog log = LogManager.GetLogger(typeof(LogManagerTests));
            LogManager.SetLogLevel(typeof(LogManagerTests).FullName, LogLevel.INFO);
            log.Debug("debug " + mark);
            log.Info("info " + mark);
            log.Error("error " + mark, new InvalidOperationException("boom " + mark));

            string text = ReadLogFile();
            Assert.DoesNotContain("debug " + mark, text);
            Assert.Contains("info " + mark, text);
            Assert.Contains("error " + mark, text);
            Assert.Contains("boom " + mark, text);
        }
    }
}
