using System;
using System.IO;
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
    }
}
