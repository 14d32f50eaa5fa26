using System;
using System.Globalization;
using System.IO;

namespace NORRORIX.Logger
{
    /// <summary> Log to file concrete implementation </summary>
    public class FileLogger : ILogger
    {
        private string _fileName = "";
        private int _fileExpireInDay;
        private string _suffixFormat = "yyyyMMdd_HHmmss";
        private string _currentFile = "";
        private DateTime _currentDate = DateTime.Now;
        private StreamWriter _writeFS;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public int FileExpireInDay
        {
            get { return _fileExpireInDay; }
            set { _fileExpireInDay = value; }
        }

        /// <summary> read/write the suffix date format for rotational logs. if those logfile have the same suffix format, this program will look into it for deleting them </summary>

        public string FileSuffixFormat
        {
            get { return _suffixFormat; }
            set { _suffixFormat = value; }
        }

        private FileLogger()
        {
        }

        /// <summary> Constructor with a specific filename and optional append flag </summary>
        public FileLogger(string fileName, bool append = false, string suffixFormat = "")
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            _fileName = Path.GetFullPath(fileName);
            if (suffixFormat != null && suffixFormat != "") _suffixFormat = suffixFormat;

            var dotsPos = _fileName.LastIndexOf(".");
            var strExt = "";
            try
            {
                // An empty suffix argument means no date suffix, even though _suffixFormat keeps
                // its default. An invalid format falls back to yyyyMMdd.
                if (suffixFormat != "") strExt = _currentDate.ToString(_suffixFormat);
            }
            catch (Exception)
            {
                strExt = _currentDate.ToString("yyyyMMdd");
            }
            if (strExt.Length > 0)
            {
                if (dotsPos >= 0)
                {
                    // The suffix goes before the extension; for example, "AppLog.txt" with
                    // yyyyMMdd becomes "AppLog_20240305.txt". A dot anywhere in the path counts,
                    // including one in a folder name.
                    _currentFile = _fileName.Insert(dotsPos, "_" + strExt);
                }
                else
                {
                    _currentFile = _fileName + "_" + strExt;
                }
            }
            else
            {
                _currentFile = _fileName;
            }
            // Open only creates or truncates the file and disposes the stream at once. Each write
            // reopens the file in append mode.
            Open(_currentFile, append);
        }

        /// <summary> Destructor </summary>
        ~FileLogger()
        {
            Close();
        }

        /// <summary> write a string to logfile </summary>
        public void WriteMessage(string message)
        {
            try
            {
                using (_writeFS = new StreamWriter(_currentFile, true))
                {
                    _writeFS.Write(message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> write a bytearray to logfile (no header, footer and tail) </summary>
        public void WriteMessage(byte[] msgByte)
        {
            try
            {
                using (var file = new FileStream(_currentFile, FileMode.Append))
                {
                    file.Write(msgByte, 0, msgByte.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> delete old file in directory by this log file (base on expire in day) </summary>
        public void DeleteFileExpireInDay()
        {
            if (_fileExpireInDay <= 0)return;
            try
            {
                var fnamePath = Path.GetFullPath(_fileName);
                var ext = Path.GetExtension(fnamePath);
                var onlyFname = Path.GetFileNameWithoutExtension(fnamePath);
                var onlyFnameOnly = Path.GetFileNameWithoutExtension(_currentFile); 
                var expDate = DateTime.Now.AddDays(-1 * _fileExpireInDay);
                DateTime fdtm = DateTime.MinValue;

                var searchPttn = String.Format("{0}*{1}", onlyFname, ext);
                var dir = Path.GetDirectoryName(fnamePath);
                var files = Directory.GetFiles(dir, searchPttn);

                foreach (var file in files)
                {
                    var onlyFRaw = Path.GetFileNameWithoutExtension(file);
                    
                    // Only names the same length as the current file are considered, so files with
                    // a different suffix pattern are never deleted.
                    if (onlyFnameOnly.Length != onlyFRaw.Length || onlyFRaw.Length <= _suffixFormat.Length) 
						continue;
                    
					// The trailing characters are parsed with the invariant culture; names whose
					// suffix does not match the format are skipped.
					var substrFormat = onlyFRaw.Substring(onlyFRaw.Length - _suffixFormat.Length, _suffixFormat.Length);
					if( DateTime.TryParseExact(substrFormat, _suffixFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out fdtm) &&
						fdtm < expDate )
					{
						File.Delete(file);
                    }			
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> find whether the current file is greater than 1 day interval or not </summary>
        public bool NeedBackup()
        {
            // Rotation is based on the calendar day, not on 24 hours elapsed.
            if (_currentDate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd")) return false;
            return true;
        }

        /// <summary> backup the current file without header, it does not compress yet </summary>
        public void BackupFile()
        {
            var thDateStr = _currentDate.ToString("yyyyMMdd");
            if (thDateStr == DateTime.Now.ToString("yyyyMMdd")) return; // backup must achieve at changed date
            Close(); // flush out remain data in the pipe
            _currentDate = DateTime.Now;
            var dotsPos = _fileName.LastIndexOf(".");
            try
            {
                // On an invalid format, thDateStr keeps the yyyyMMdd string of the previous day.
                thDateStr = _currentDate.ToString(_suffixFormat);
            }
            catch (Exception)
            {
            }
            string backfile;
            if (dotsPos >= 0)
            {
                backfile = _fileName.Insert(dotsPos, "_" + thDateStr); //put a date before extension file
            }
            else
            {
                backfile = _fileName + "_" + thDateStr; //put a date after file name
            }
            // The new file is created empty unless its name equals the current file, which is kept
            // and appended to; old files are pruned only after switching to it.
            Open(backfile, string.Equals(backfile, _currentFile, StringComparison.OrdinalIgnoreCase));
            _currentFile = backfile;
            DeleteFileExpireInDay();
        }

        public void Open(string file, bool append = false)
        {
            try
            {
                using (_writeFS = new StreamWriter(file, append))
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> flush all data to file and close the pipe </summary>
        public void Close()
        {
            try
            {
                if (_writeFS != null) _writeFS.Dispose();
            }
            catch (Exception)
            {
            }
            _writeFS = null;
        }
    }
}
