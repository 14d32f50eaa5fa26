/*
 * Stores text log messages as rows of a LogMsg table. DbLogger takes a timestamp from the message
 * and hands it to LogDbHandler, which opens its connection on construction through its MSSqlCon
 * base and sends parameterized INSERT and DELETE statements. Timestamps are passed as text with a
 * Gregorian year, so inserted rows and the CleanLog cutoff are formatted the same way.
 */
using System;
using System.Collections.Generic;
using NORRORIX.Database;

namespace NORRORIX.Logger
{
    /// <summary> Log to database concrete implementation </summary>
    public class DbLogger : ILogger
    {
        private LogDbHandler _dbHandler;

        /// <summary>
        /// Constructing the logger opens the database at once, because the LogDbHandler constructor
        /// calls OpenDb.
        /// </summary>
        public DbLogger(DbParam param)
        {
            _dbHandler = new LogDbHandler(param);
        }

        /// <summary> binary messages are not stored in database </summary>
        public void WriteMessage(byte[] msgByte)
        {
        }

        /// <summary> write a string to log table, timestamp is taken from the bracketed part when present </summary>
        public void WriteMessage(string message)
        {
            var logTime = DateTime.Now;
            var openPos = message.IndexOf("[");
            var closePos = message.IndexOf("]");
            var strTime = "";
            // The bracketed time is used only when '[' is past the first character and the
            // bracketed text is at least 10 characters long; otherwise, or when parsing fails,
            // DateTime.Now is kept.
            if (openPos > 0 && closePos - openPos > 10)
            {
                strTime = message.Substring(openPos + 1, closePos - openPos - 1);
                try
                {
                    logTime = DateTime.Parse(strTime);
                }
                catch (Exception)
                {
                }
            }
            _dbHandler.InsertLog(logTime, message);
        }
    }

    public class LogDbHandler : MSSqlCon
    {
        public LogDbHandler(DbParam param)
            : base(param)
        {
            OpenDb();
        }

        /// <summary> return a string year and any Thai year will be resolved to</summary>
        public string FindChrisYear(DateTime srcDT)
        {
            var strYear = srcDT.ToString("yyyy");
            try
            {
                var iyr = Int32.Parse(strYear);
                // A culture using the Thai Buddhist calendar formats years 543 above the Gregorian
                // one, so 2600 becomes 2057; a year of 2500 or less, or a failed parse, returns
                // the string unchanged.
                if (iyr > 2500)
                {
                    iyr -= 543;
                    return iyr.ToString();
                }
            }
            catch (Exception)
            {
            }
            return strYear;
        }

        public bool InsertLog(DateTime timestamp, string message)
        {
            const string strSql = "INSERT INTO LogMsg (Timestamp, Message) VALUES (@Time, @Msg)";
            var parms = new List<string>();
            var sVals = new List<string>();
            parms.Add("@Time");
            // The value becomes a yyyy-MM-dd HH:mm:ss.fff string, and CleanLog builds its cutoff
            // in the same layout.
            sVals.Add(FindChrisYear(timestamp) + "-" + timestamp.ToString("MM-dd HH:mm:ss.fff"));
            parms.Add("@Msg");
            sVals.Add(message);
            return ExecuteParameter(strSql, parms, sVals);
        }

        public bool CleanLog(DateTime expireDT)
        {
            var parms = new List<string>();
            var sVals = new List<string>();
            parms.Add("@ToCYear");
            sVals.Add(FindChrisYear(expireDT) + "-" + expireDT.ToString("MM-dd HH:mm:ss.fff"));
            const string strSql = "DELETE FROM LogMsg WHERE Timestamp < @ToCYear ";
            return ExecuteParameter(strSql, parms, sVals);
        }
    }
}
