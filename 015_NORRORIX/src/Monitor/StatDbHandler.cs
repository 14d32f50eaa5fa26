using System;
using System.Linq;

using System.Data.SqlClient;
using System.Collections.Generic;

using System.Web.Script.Serialization;

using NORRORIX.Database;

namespace NORRORIX.Monitor
{
    public class StatDbHandler : MSSqlCon
    {
        public StatDbHandler(DbParam param)
            : base(param)
        {
            this.OpenDb();
        }

        public string FindChrisYear(DateTime srcDT)
        {
            string year = srcDT.ToString("yyyy");

            try
            {
                int year_int = Int32.Parse(year);
                if (year_int > 2500)
                {
                    year_int = year_int - 543;

                    return (year_int.ToString());
                }
            }
            catch (Exception) { }

            return year;
        }

        private static bool IsSafeSqlName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;

            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_') return false;
            }

            return true;
        }

        public bool InsertProcessEvent(ProcessEvent eventMsg)
        {
            if (eventMsg.type == (int)EventType.PROCESS_INFO)
                return UpdateProcessEvent(eventMsg);

            if (eventMsg.type == (int)EventType.PROCESS_STOP)
                return UpdateEndProcessEvent(eventMsg);


            if (eventMsg.type == (int)EventType.PROCESS_START)
            {
                int id = InsertStatEvent(eventMsg);
                if (id < 0) return false;

                string sql = "INSERT INTO ProcessInfo (StartEventId, ProcessId) ";
                sql += "VALUES (" + id.ToString() + "," + eventMsg.processId.ToString() + ")";

                return Execute(sql);
            }

            return false;
        }

        private bool UpdateProcessEvent(ProcessEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@IP");
            paramValue.Add(eventMsg.ip);

            paramName.Add("@Port");
            paramValue.Add(eventMsg.port.ToString());

            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            string sql = "UPDATE ProcessInfo SET IP=@IP, Port=@Port FROM ProcessInfo p, AllStatEvent e ";
            sql += "WHERE p.StartEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        private bool UpdateEndProcessEvent(ProcessEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            string sql = "UPDATE ProcessInfo SET StopEventId=" + id.ToString() + " FROM ProcessInfo p, AllStatEvent e ";
            sql += "WHERE p.StartEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        public bool InsertConnectionEvent(ConnectionEvent eventMsg)
        {
            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            if (eventMsg.type == (int)EventType.CONNECTION_UP)
            {
                List<string> paramName = new List<string>();
                List<string> paramValue = new List<string>();

                paramName.Add("@User");
                paramValue.Add(eventMsg.user);

                paramName.Add("@Serv");
                paramValue.Add(eventMsg.servName);

                paramName.Add("@IP");
                paramValue.Add(eventMsg.ip);

                paramName.Add("@Port");
                paramValue.Add(eventMsg.port.ToString());

                string sql = "INSERT INTO ConnectionInfo (StartEventId, ServerName, ServerIP, ServerPort, UserName) ";
                sql += "VALUES (" + id.ToString() + ", @Serv, @IP, @Port, @User) ";

                return ExecuteParameter(sql, paramName, paramValue);
            }

            if (eventMsg.type == (int)EventType.CONNECTION_DOWN)
                return UpdateConnectionEvent(eventMsg);

            if (eventMsg.type == (int)EventType.SERVER_INFO)
                return UpdateServerInfoEvent(eventMsg);

            return false;
        }

        public bool UpdateConnectionEvent(ConnectionEvent eventMsg)
        {
            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            if (eventMsg.type == (int)EventType.CONNECTION_DOWN)
            {
                List<string> paramName = new List<string>();
                List<string> paramValue = new List<string>();

                paramName.Add("@User");
                paramValue.Add(eventMsg.user);

                paramName.Add("@Inst");
                paramValue.Add(eventMsg.instance);

                paramName.Add("@PID");
                paramValue.Add(eventMsg.processId.ToString());

                string sql = "UPDATE ConnectionInfo SET StopEventId=" + id.ToString() + " FROM ConnectionInfo c, AllStatEvent e ";
                sql += "WHERE c.StartEventId=e.EventId AND e.ProcessId=@PID AND c.UserName=@User AND e.InstanceName=@Inst ";

                return ExecuteParameter(sql, paramName, paramValue);
            }

            return false;
        }

        public bool UpdateServerInfoEvent(ConnectionEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@User");
            paramValue.Add(eventMsg.user);

            paramName.Add("@Serv");
            paramValue.Add(eventMsg.servName);

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            paramName.Add("@IP");
            paramValue.Add(eventMsg.ip);

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@Port");
            paramValue.Add(eventMsg.port.ToString());

            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            if (eventMsg.type == (int)EventType.SERVER_INFO)
            {
                string sql = "UPDATE ConnectionInfo SET ServerName=@Serv, ServerIP=@IP, ServerPort=@Port ";
                sql += " FROM ConnectionInfo c, AllStatEvent e ";
                sql += " WHERE c.StartEventId=e.EventId AND e.ProcessId=@PID AND c.UserName=@User AND e.InstanceName=@Inst ";

                return ExecuteParameter(sql, paramName, paramValue);
            }

            return false;
        }

        public bool InsertDataEvent(DataEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@LogIn");
            paramValue.Add(eventMsg.user);

            paramName.Add("@Msg");
            paramValue.Add(eventMsg.msgType);

            paramName.Add("@Sym");
            paramValue.Add(eventMsg.symbol);

            paramName.Add("@Size");
            paramValue.Add(eventMsg.size.ToString());

            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            string sql = "INSERT INTO DataInfo (EventId, UserName, MessageType, Symbol, Size) ";
            sql += "VALUES (" + id.ToString() + ", @LogIn, @Msg, @Sym, @Size)";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        public bool UpdateHBDataProcessInfoEvent(DataEvent eventMsg)
        {
            bool bret = true;

            //Update Connection_Info HB
            if (eventMsg.type == (int)EventType.MSG_FROM_SERVER)
            {
                if ((eventMsg.msgType.Contains("KeepAlive")) || (eventMsg.msgType.Contains("Heartbeat")))
                    bret = UpdateServerSessionHB(eventMsg);
            }

            //Update Session_Info HB
            if (eventMsg.type == (int)EventType.MSG_FROM_CLIENT)
            {
                if ((eventMsg.msgType.Contains("KeepAlive")) || (eventMsg.msgType.Contains("Heartbeat")))
                    bret = UpdateClientSessionHB(eventMsg);
            }

            return bret;
        }

        public bool UpdateDataProcessInfoEvent(DataEvent eventMsg)
        {
            string updateMsg = null;

            //Client In
            if (eventMsg.type == (int)EventType.MSG_FROM_CLIENT)
                updateMsg = "UPDATE ProcessInfo SET ClientInNumMsg=ClientInNumMsg+1, ClientInMsgSize=ClientInMsgSize+@MsgSize ";

            //Client Out
            else if (eventMsg.type == (int)EventType.MSG_TO_CLIENT)
                updateMsg = "UPDATE ProcessInfo SET ClientOutNumMsg=ClientOutNumMsg+1, ClientOutMsgSize=ClientOutMsgSize+@MsgSize ";

            //Server In
            else if (eventMsg.type == (int)EventType.MSG_FROM_SERVER)
                updateMsg = "UPDATE ProcessInfo SET ServerInNumMsg=ServerInNumMsg+1, ServerInMsgSize=ServerInMsgSize+@MsgSize ";

            //Server Out
            else if (eventMsg.type == (int)EventType.MSG_TO_SERVER)
                updateMsg = "UPDATE ProcessInfo SET ServerOutNumMsg=ServerOutNumMsg+1, ServerOutMsgSize=ServerOutMsgSize+@MsgSize ";


            if (updateMsg == null) return true;

            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@MsgSize");
            paramValue.Add(eventMsg.size.ToString());

            paramName.Add("@Time");
            paramValue.Add(FindChrisYear(eventMsg.timestamp) + "-" + eventMsg.timestamp.ToString("MM-dd HH:mm:ss.fff"));

            updateMsg += ", LastActiveTime=@Time ";
            updateMsg += " FROM ProcessInfo p, AllStatEvent e ";
            updateMsg += " WHERE p.StartEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";

            return ExecuteParameter(updateMsg, paramName, paramValue);
        }

        public bool UpdateClientSessionHB(DataEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            //Heartbeat time
            paramName.Add("@HB");
            paramValue.Add(FindChrisYear(eventMsg.timestamp) + "-" + eventMsg.timestamp.ToString("MM-dd HH:mm:ss.fff"));

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            //User login name
            paramName.Add("@LogIn");
            paramValue.Add(eventMsg.user);

            string updateMsg = "UPDATE SessionInfo SET HeartbeatTime=@HB FROM SessionInfo s, AllStatEvent e ";
            updateMsg += "WHERE s.LoginEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";
            updateMsg += " AND s.LoginName=@LogIn ";

            return ExecuteParameter(updateMsg, paramName, paramValue);
        }

        public bool UpdateServerSessionHB(DataEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            //Heartbeat time
            paramName.Add("@HB");
            paramValue.Add(FindChrisYear(eventMsg.timestamp) + "-" + eventMsg.timestamp.ToString("MM-dd HH:mm:ss.fff"));

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            //User login name
            paramName.Add("@LogIn");
            paramValue.Add(eventMsg.user);

            string updateMsg = "UPDATE ConnectionInfo SET HeartbeatTime=@HB FROM ConnectionInfo c, AllStatEvent e ";
            updateMsg += "WHERE c.StartEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";
            updateMsg += " AND c.UserName=@LogIn ";

            return ExecuteParameter(updateMsg, paramName, paramValue);
        }

        public bool InsertSessionEvent(SessionEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@LogIn");
            paramValue.Add(eventMsg.user);

            paramName.Add("@SessId");
            paramValue.Add(eventMsg.sessionId);

            paramName.Add("@Plat");
            paramValue.Add(eventMsg.platform);

            paramName.Add("@App");
            paramValue.Add(eventMsg.appName);

            paramName.Add("@Device");
            paramValue.Add(eventMsg.device);

            paramName.Add("@Con");
            paramValue.Add(eventMsg.connection);

            if (eventMsg.type == (int)EventType.SESS_LOGOUT)
                return UpdateSessionEvent(eventMsg);

            if (eventMsg.type == (int)EventType.SESS_LOGIN)
            {
                int id = InsertStatEvent(eventMsg);
                if (id < 0) return false;

                string sql = "INSERT INTO SessionInfo (LoginEventId, LoginName, SessionId, Platform, AppName, Device, Connection) ";
                sql += "VALUES (" + id.ToString() + ", @LogIn, @SessId, @Plat, @App, @Device, @Con)";

                return ExecuteParameter(sql, paramName, paramValue);
            }

            return false;
        }

        private bool UpdateSessionEvent(SessionEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@LogIn");
            paramValue.Add(eventMsg.user);

            paramName.Add("@SessId");
            paramValue.Add(eventMsg.sessionId);

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            int id = InsertStatEvent(eventMsg);
            if (id < 0) return false;

            string sql = "UPDATE SessionInfo SET LogoutEventId=" + id.ToString() + " FROM SessionInfo s, AllStatEvent e ";
            sql += "WHERE s.LoginEventId=e.EventId AND e.ProcessId=@PID ";
            sql += " AND s.SessionId = @SessId AND s.LoginName = @LogIn AND e.InstanceName=@Inst ";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        public bool InsertResourceEvent(ResourceEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            paramName.Add("@Time");
            paramValue.Add(FindChrisYear(eventMsg.timestamp) + "-" + eventMsg.timestamp.ToString("MM-dd HH:mm:ss.fff"));

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            string sql = "UPDATE ProcessInfo SET PercentCpu=" + eventMsg.percentCpu.ToString() + ", MemUsed=" + eventMsg.memUsed.ToString() + ", LastActiveTime=@Time FROM ProcessInfo p, AllStatEvent e ";
            sql += "WHERE p.StartEventId=e.EventId AND e.ProcessId=@PID AND e.InstanceName=@Inst ";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        public JSONStatObject ExtractCustomJSONStatMsg(string jsonMsg)
        {
            //Trim to remove leading and tail space
            try
            {
                jsonMsg = jsonMsg.Trim();

                JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                return json_serializer.Deserialize<JSONStatObject>(jsonMsg);
            }
            catch (Exception) { }

            return null;
        }

        public bool InsertCustomUsageEvent(CustomUsageEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            JSONStatObject objStat = ExtractCustomJSONStatMsg(eventMsg.jsonStr);

            if ((eventMsg.tableName == null) || (eventMsg.tableName.Length <= 0))
                eventMsg.tableName = "AspenMobileStat";

            string tableName = eventMsg.tableName + "_" + FindChrisYear(DateTime.Now);

            if (!IsSafeSqlName(tableName)) return false;

            string paramFields = "";
            string paramValues = "";

            try
            {
                foreach (KeyValuePair<string, string> pair in objStat.StatData)
                {
                    if (!IsSafeSqlName(pair.Key)) return false;

                    paramName.Add("@" + pair.Key.ToString());

                    paramFields += pair.Key.ToString() + ",";
                    paramValues += "@" + pair.Key.ToString() + ",";

                    //Try to detect MS JSON date format
                    //"MobileAppTerminationDateTime":"/Date(1388073596098+0700)\/","
                    if (pair.Value.Contains("/Date("))
                    {
                        try
                        {
                            string paramJsonMsg = pair.Value;
                            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                            paramJsonMsg = "[\"" + paramJsonMsg.Replace("/", "\\/") + "\"]";
                            DateTime[] dt_info = json_serializer.Deserialize<DateTime[]>(paramJsonMsg);
                            DateTime paramDT = dt_info[0];

                            paramValue.Add(FindChrisYear(paramDT) + "-" + paramDT.ToString("MM-dd HH:mm:ss.fff"));
                            continue;
                        }
                        catch (Exception) { paramValue.Add(pair.Value.ToString()); continue; }
                    }

                    paramValue.Add(pair.Value.ToString());
                }

                paramName.Add("@StatType");
                paramValue.Add(objStat.StatType);

                paramFields += "StatType";
                paramValues += "@StatType";
            }
            catch (Exception) { return false; }

            string sql = "INSERT INTO " + tableName + " ( ";
            sql += paramFields + ") VALUES ( " + paramValues + ")";

            return ExecuteParameter(sql, paramName, paramValue);
        }

        public int InsertStatEvent(BaseEvent eventMsg)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@Type");
            paramValue.Add(StatFactory.GetEventType((EventType)eventMsg.type));

            paramName.Add("@Time");
            paramValue.Add(FindChrisYear(eventMsg.timestamp) + "-" + eventMsg.timestamp.ToString("MM-dd HH:mm:ss.fff"));

            paramName.Add("@PID");
            paramValue.Add(eventMsg.processId.ToString());

            paramName.Add("@Inst");
            paramValue.Add(eventMsg.instance);

            string sql = "INSERT INTO AllStatEvent(EventType, Timestamp, InstanceName, ProcessId) OUTPUT INSERTED.EventId ";
            sql += "VALUES (@Type, @Time, @Inst, @PID) ";

            object id = ExecuteScalar(sql, paramName, paramValue);

            if (id == null) return -1;

            return Convert.ToInt32(id);
        }

        public bool CleanStat(DateTime expireDT, string tableName = "AllStatEvent", bool autoYearSuffix = false)
        {
            List<string> paramName = new List<string>();
            List<string> paramValue = new List<string>();

            paramName.Add("@ToCYear");
            paramValue.Add(FindChrisYear(expireDT) + "-" + expireDT.ToString("MM-dd HH:mm:ss.fff"));

            if (autoYearSuffix)
            {
                tableName = tableName + "_" + FindChrisYear(expireDT);
            }

            if (!IsSafeSqlName(tableName)) return false;

            string sql = "DELETE FROM " + tableName + " WHERE Timestamp < @ToCYear ";

            return ExecuteParameter(sql, paramName, paramValue);
        }
    }
}
