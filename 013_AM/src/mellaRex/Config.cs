using System.Collections.Generic;
using velritix;

namespace mellaRex
{
    /// <summary>Settings the server side reads from the program.</summary>
    public static class Config
    {
        /// <summary>
        /// The data server used when the page names none: the program's WSAServer setting (a list
        /// "host:port,host:port"; the first entry).
        /// </summary>
        public static string BeltaLia
        {
            get { return Form1._WSAServer.Split(',')[0].Trim(); }
        }

        /// <summary>Service and group of the desktop's push-notification subscription (TSNS defaults).</summary>
        public const int TWP_ServiceID = 0;
        public const int TWP_GroupID = 0;

        /// <summary>Blackbox service of the desktop's notification subscription.</summary>
        public const int BB_TSS_CODE = INumTypeOfBlackboxMessage.TSNSDesktopRequest;
    }

    /// <summary>Kinds of log line (ServerHandler.OnLog).</summary>
    public abstract class AbstractLog
    {
        public enum Type { Info, Error, Debug }
    }

    /// <summary>Dictionary dumps used by ANSI.</summary>
    public static class DictionaryExtensions
    {
        public static string ToStringLines<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (KeyValuePair<TKey, TValue> item in dictionary)
                sb.AppendLine(item.Key + "\t" + item.Value);
            return sb.ToString();
        }

        public static void WriteLine<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            System.Console.Write(dictionary.ToStringLines());
        }
    }
}

namespace mellaRex
{
    /// <summary>State of the session's news service (ThaiNews open/close).</summary>
    public enum NewsOpenServiceState { Closed, Opening, Opened }
}
