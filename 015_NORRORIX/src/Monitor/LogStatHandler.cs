using System;
using System.Linq;

using System.Threading;

using System.Net.Sockets;

using System.IO.Compression;


using System.Runtime.Serialization.Formatters.Binary;

using System.Collections;

namespace NORRORIX.Monitor
{
    public class LogStatHandler : StatWriter
    {
        Hashtable _eventHash = new Hashtable();
        bool _event_verbose = true;
        bool _stat_enabled = true;


        public bool IsEnabled()
        {
            return _stat_enabled;
        }

        public void SetMonitoredEvents(string events, string delimeter)
        {
            if ((events == null) || (events.Trim() == "")) return;

            _event_verbose = false;
            _stat_enabled = false;
            _eventHash.Clear();

            if (events.Trim().ToUpper() == "NONE") return;

            if (events.Trim().ToUpper() == "VERBOSE")
            {
                _stat_enabled = true;
                _event_verbose = true;
                return;
            }

            int pos = events.IndexOf(delimeter);

            while (true)
            {
                string val = (pos > 0) ? events.Substring(0, pos).Trim() : events.Substring(0).Trim();
                if (val.Length <= 0) break;

                switch (val)
                {
                    case "LOGIN":
                        _eventHash[EventType.SESS_LOGIN] = "";
                        break;

                    case "LOGOUT":
                        _eventHash[EventType.SESS_LOGOUT] = "";
                        break;

                    case "APPSTART":
                        _eventHash[EventType.APP_START] = "";
                        break;

                    case "APPINFO":
                        _eventHash[EventType.APP_INFO] = "";
                        break;

                    case "APPSTOP":
                        _eventHash[EventType.APP_STOP] = "";
                        break;

                    case "APPUSAGE":
                        _eventHash[EventType.APP_USAGE] = "";
                        break;

                    case "SERVER_INFO":
                        _eventHash[EventType.SERVER_INFO] = "";
                        break;

                    case "CLIENT_PERM_INFO":
                        _eventHash[EventType.CLIENT_PERM_INFO] = "";
                        break;

                    case "CONNECTION_UP":
                        _eventHash[EventType.CONNECTION_UP] = "";
                        break;

                    case "CONNECTION_DOWN":
                        _eventHash[EventType.CONNECTION_DOWN] = "";
                        break;

                    case "SERVER_IN":
                        _eventHash[EventType.MSG_FROM_SERVER] = "";
                        break;

                    case "SERVER_OUT":
                        _eventHash[EventType.MSG_TO_SERVER] = "";
                        break;

                    case "CLIENT_IN":
                        _eventHash[EventType.MSG_FROM_CLIENT] = "";
                        break;

                    case "CLIENT_OUT":
                        _eventHash[EventType.MSG_TO_CLIENT] = "";
                        break;
                }

                if (pos <= 0) break;

                events = events.Substring(pos + 1);
                pos = events.IndexOf(delimeter);
            }

            if (_eventHash.Count > 0)
                _stat_enabled = true;

        }

        bool isFilteredOut(EventType type)
        {
            if (_event_verbose) return false;

            if (!_stat_enabled) return true;

            //If stat hash is set and the type is not found in hash, filter it out
            if ((_eventHash.Count > 0) && (!_eventHash.Contains(type))) return true;

            return false;
        }


        public void WriteStat(EventType type, BaseEvent eventMsg)
        {
            if (isFilteredOut(type)) return;

            Send(eventMsg);
        }

    } //End class LogStatHandler
}
