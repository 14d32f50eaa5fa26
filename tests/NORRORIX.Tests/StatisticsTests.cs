using System;
using System.IO;
using System.Net;
using System.Threading;
using NORRORIX.Logger;
using NORRORIX.Monitor;
using Xunit;

namespace NORRORIX.Tests
{
    public class StatisticsTests
    {
        static string LoadFileStats(int msgLimit)
        {
            string folder = Path.Combine(Path.GetTempPath(), "norrorix-stat-" + Guid.NewGuid().ToString("N"));
            StatFactory.LoadStatParams(new StatParams
            {
                _mode = "File", _monitorEvent = "VERBOSE", _statInterval = 3600, _statMsgLimit = msgLimit,
                _folder = folder, _fileName = "AppStat.bin", _fileSuffixFormat = "", _statExpire = -1,
            });
            Thread.Sleep(300); // let the timers' first (empty) flush pass
            return Path.Combine(folder, "AppStat.bin");
        }

        static byte[] WaitForFile(string file)
        {
            for (int i = 0; i < 100 && new FileInfo(file).Length == 0; i++) Thread.Sleep(50);
            return File.ReadAllBytes(file);
        }

        [Fact]
        public void EventsAreBatchedAndWrittenToAFileAsALengthPrefixedBatch()
        {
            string file = LoadFileStats(2);
            StatFactory.GetLogStatHandler().WriteOnlyCustomUsageToFile = false;

            StatFactory.WriteStat(StatFactory.CreateSessionEvent(EventType.SESS_LOGIN, "s1", "alice", "app", "inst", "linux", "pc", "lan"));
            StatFactory.WriteStat(StatFactory.CreateDataEvent(EventType.MSG_TO_CLIENT, "Quote", "alice", "inst", "PTT", 120));
            Thread.Sleep(300);
            Assert.Equal(0, new FileInfo(file).Length); // under the limit: still queued

            StatFactory.WriteStat(StatFactory.CreateConnectionEvent(EventType.CONNECTION_UP, "alice", "inst", "srv", "127.0.0.1", 7000));
            byte[] bytes = WaitForFile(file);

            int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0));
            Assert.Equal(bytes.Length - 4, length);
            byte[] body = new byte[length];
            Buffer.BlockCopy(bytes, 4, body, 0, length);
            var batch = (EventMsgs)new SerializeHandler().Deserialize(body);
            Assert.Equal(3, batch.Count);
            Assert.Equal("alice", ((SessionEvent)batch[0]).user);
            Assert.Equal(120, ((DataEvent)batch[1]).size);
            Assert.Equal((short)EventType.CONNECTION_UP, batch[2].type);
            Assert.Equal((ushort)7000, ((ConnectionEvent)batch[2]).port);
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void ByDefaultTheFileGetsOnlyTheCustomUsageJson()
        {
            string file = LoadFileStats(1);
            StatFactory.GetLogStatHandler().WriteOnlyCustomUsageToFile = true;

            StatFactory.WriteStat(StatFactory.CreateDataEvent(EventType.MSG_FROM_CLIENT, "Heartbeat", "bob", "inst", "", 8));
            StatFactory.WriteStat(StatFactory.CreateCustomUsageEvent(EventType.APP_USAGE, "{\"StatType\":\"open\"}"));

            Assert.Equal("{\"StatType\":\"open\"}", System.Text.Encoding.UTF8.GetString(WaitForFile(file)));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void AWriterGivenALoggerFlushesItsEvents()
        {
            string file = Path.Combine(Path.GetTempPath(), "norrorix-stat-" + Guid.NewGuid().ToString("N") + ".bin");
            var writer = new StatWriter(new FileLogger(file)) { WriteOnlyCustomUsageToFile = false };
            writer.Send(StatFactory.CreateSessionEvent(EventType.SESS_LOGIN, "s1", "alice", "app", "inst", "linux", "pc", "lan"));
            writer.Flush();
            Assert.NotEmpty(WaitForFile(file));
            File.Delete(file);
        }

        [Fact]
        public void AnEventListedTwiceIsAccepted()
        {
            var handler = new LogStatHandler();
            handler.SetMonitoredEvents("LOGIN:LOGIN", ":");
            Assert.True(handler.IsEnabled());
        }

        [Fact]
        public void AMissingStatFolderIsTheCurrentDirectory()
        {
            StatParams param = StatFactory.ReadAppLogConfig("NoSuchModule");
            param._mode = "File";
            param._fileName = "norrorix-stat-" + Guid.NewGuid().ToString("N") + ".bin";
            param._fileSuffixFormat = "";
            StatFactory.LoadStatParams(param);
            string file = Path.Combine(param._folder, param._fileName);
            Assert.True(File.Exists(file));
            File.Delete(file);
        }
    }
}
