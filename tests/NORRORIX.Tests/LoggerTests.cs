using System;
using System.IO;
using System.Reflection;
using System.Text;
using NORRORIX.Logger;
using Xunit;

namespace NORRORIX.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ConsoleAndFileLoggersWriteWhatLogHandlerIsGiven()
        {
            string folder = Path.Combine(Path.GetTempPath(), "norrorix-log-" + Guid.NewGuid().ToString("N"));
            var handler = new LogHandler();
            LoggerFactory.LoadLogParams(new LogParams
            {
                _mode = "Console:File", _monitorLevel = "INFO:ERROR", _logInterval = 3600,
                _folder = folder, _fileName = "AppLog.txt", _fileSuffixFormat = "", _logExpire = -1,
            }, handler);

            var console = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(console);
            try
            {
                handler.WriteInfo("info-line");
                handler.WriteDebug("debug-line");
                handler.WriteError("error {0}", 42);
                Assert.True(handler.Flush(5000));
            }
            finally
            {
                Console.SetOut(saved);
            }

            foreach (string text in new[] { File.ReadAllText(Path.Combine(folder, "AppLog.txt")), console.ToString() })
            {
                Assert.Contains("[INFO]  info-line", text);
                Assert.Contains("[ERROR]  error 42", text);
                Assert.DoesNotContain("debug-line", text);
            }
            Directory.Delete(folder, true);
        }

        static StreamLogger OpenStream(MemoryStream stream)
        {
            var log = new StreamLogger();
            log.Open(stream, autoFlush: true);
            return log;
        }

        [Fact]
        public void AHandlerGivenOneLoggerFlushesWhatIsSent()
        {
            var stream = new MemoryStream();
            var handler = new MessageHandler(OpenStream(stream));
            handler.Send("line-a");
            Assert.True(handler.Flush(5000));
            Assert.Contains("line-a", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void ASecondModuleWithTheSameLevelsGetsThem()
        {
            var first = new LogHandler();
            var second = new LogHandler();
            foreach (var handler in new[] { first, second })
                LoggerFactory.LoadLogParams(new LogParams { _mode = "", _monitorLevel = "WARNING", _logInterval = 3600 }, handler);
            Assert.True(second.IsWarn);
        }

        [Fact]
        public void AMissingLogFolderIsTheCurrentDirectory()
        {
            LogParams param = LoggerFactory.ReadAppLogConfig("NoSuchModule");
            param._mode = "File";
            param._fileName = "norrorix-log-" + Guid.NewGuid().ToString("N") + ".txt";
            param._fileSuffixFormat = "";
            LoggerFactory.LoadLogParams(param, new LogHandler());
            string file = Path.Combine(param._folder, param._fileName);
            Assert.True(File.Exists(file));
            File.Delete(file);
        }

        [Fact]
        public void AComponentListedTwiceIsAccepted()
        {
            var stream = new MemoryStream();
            var handler = new LogHandler(OpenStream(stream));
            handler.SetMonitoredLevels("INFO", ":");
            handler.SetMonitoredComponents("Db:Db", ":");
            handler.SetTimer(0);
            handler.WriteInfo("db-line", "Db");
            Assert.Contains("db-line", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void RotatingIntoTheSameMonthlyFileKeepsItsLines()
        {
            string name = Path.Combine(Path.GetTempPath(), "norrorix-rot-" + Guid.NewGuid().ToString("N") + ".txt");
            var log = new FileLogger(name, false, "yyyyMM");
            log.WriteMessage("kept\r\n");
            DateTime now = DateTime.Now;
            typeof(FileLogger).GetField("_currentDate", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(log, now.Day == 1 ? now.AddDays(1) : now.AddDays(-1)); // the day changed
            log.BackupFile();
            log.WriteMessage("next\r\n");

            string file = name.Insert(name.LastIndexOf('.'), "_" + now.ToString("yyyyMM"));
            Assert.Equal("kept\r\nnext\r\n", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}
