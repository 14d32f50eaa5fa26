/*
 * Plain public settings for a logger: level and component filters, timestamp and file-suffix
 * formats, folder, file name, mode, interval, limit and expiry counts, and UDP port and address.
 */
using NORRORIX.Monitor;
using NORRORIX.Logger;

namespace NORRORIX.Logger
{
    public class LogParams
    {
        public string _monitorLevel;
        public string _monitorComponent;
        public string _timestampFormat;
        public string _fileSuffixFormat;
        public string _folder;
        public string _fileName;
        public string _mode;
        public int _logInterval;
        public int _logLimit;
        public int _logExpire;
        public int _udpPort;
        public string _udpMAddr;
    }
}
