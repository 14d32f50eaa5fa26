using System;
using System.Collections.Generic;

namespace NORRORIX.Monitor
{
    /// <summary>
    /// Fields shared by every statistics event. Events are batched in EventMsgs and packed
    /// with the BinaryFormatter, so every event class is serializable.
    /// </summary>
    [Serializable]
    public class BaseEvent
    {
        public DateTime timestamp;
        /// <summary> The EventType of the event </summary>
        public short type;
        public string instance;
        public uint processId;
    }

    /// <summary> Process start, info and stop </summary>
    [Serializable]
    public class ProcessEvent : BaseEvent
    {
        public string ip;
        public ushort port;
    }

    /// <summary> Connection up/down and server info of a user </summary>
    [Serializable]
    public class ConnectionEvent : BaseEvent
    {
        public string user;
        public string servName;
        public string ip;
        public ushort port;
    }

    /// <summary> A message to or from a server or client </summary>
    [Serializable]
    public class DataEvent : BaseEvent
    {
        public string msgType;
        public string user;
        public string symbol;
        public int size;
    }

    /// <summary> Session login and logout </summary>
    [Serializable]
    public class SessionEvent : BaseEvent
    {
        public string sessionId;
        public string user;
        public string appName;
        public string platform;
        public string device;
        public string connection;
    }

    /// <summary> Memory and CPU use of the process </summary>
    [Serializable]
    public class ResourceEvent : BaseEvent
    {
        public float memUsed;
        public float percentCpu;
    }

    /// <summary> Application usage given as JSON, stored in the table named </summary>
    [Serializable]
    public class CustomUsageEvent : BaseEvent
    {
        public string jsonStr;
        public string tableName;
    }

    /// <summary> A batch of events, written out together </summary>
    [Serializable]
    public class EventMsgs : List<BaseEvent>
    {
    }

    /// <summary> The JSON of a custom usage event: its type and its named values </summary>
    public class JSONStatObject
    {
        public string StatType { get; set; }
        public Dictionary<string, string> StatData { get; set; }
    }
}
