/*
 * Defines the messages and replies of a push-notification service, the JSON helpers that move them
 * as text, and the WCF contract `ITSNS` that receives them. Most classes derive from
 * `BaseNotificationMessage`, so a single string entry point such as `PutCommand` can carry any of
 * them. `JSONTools.ObjectToJSON` writes a message with Json.NET type names (`$type`).
 * `JSONToObject` reads it back through `MembaseJsonSerializer`, which sends every `$type` through
 * `NotificationTypeBinder`. The binder only lets through types from this assembly, generic
 * collections, enums and a few basic .NET types. Request types (`Get…`, `Update…`, `Delete…`) pair
 * with list or response types, and those replies report status in their `ErrorCode` fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;

namespace TSNS
{
    /// <summary>
    /// Each member is its own power of two, so several can be OR-ed into one int and tested with a
    /// bitwise AND. For example, `LoginName | OSName` is 2 + 16 = 18, and 18 &amp; `TokenID` (8)
    /// gives 0, so token IDs are not selected.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum SendTypeFlag
    {
        // must multiple by 2
        ServiceGroup = 1,
        LoginName = 2,
        ProfileName = 4,
        TokenID = 8,
        OSName = 16
    }

    #region TSNS message contract for push notification

    /* record user info */
    [Serializable]
    [DataContract]
    public class UserToken : BaseNotificationMessage
    {
        [DataMember] public string TokenID;
        [DataMember] public string Username;
        [DataMember] public string BrokerName;
        [DataMember] public string PackageName;
        [DataMember] public int ServiceID;
        [DataMember] public string ServiceName;
        [DataMember] public string DeviceName;
        [DataMember] public string OS;
        [DataMember] public string OSVersion;
        [DataMember] public string AppName;
        [DataMember] public string AppVersion;
        [DataMember] public string AGChartVersion;
        [DataMember] public string DeviceType;
        [DataMember] public string ScreenResolution;
        [DataMember] public System.DateTime UpdateTime;
    }

    [Serializable]
    [DataContract]
    public class ListOfUserToken : BaseNotificationMessage
    {
        [DataMember] public UserToken[] UserTokens;
    }

    /// <summary>
    /// Root of the message hierarchy. The `KnownType` entries let `DataContractSerializer` accept a
    /// `PushNotifcationMessage` or `BroadcastMessage` wherever a `BaseNotificationMessage` is
    /// declared, as in `PutCommandListMessage`.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(BroadcastMessage))]
    [KnownType(typeof(PushNotifcationMessage))]
    public class BaseNotificationMessage
    {
        /// <summary>
        /// Inherited by every message and reply derived from this class, which gives each one a
        /// free-form string slot next to its own fields.
        /// </summary>
        [DataMember] public string MetaData;
    }

    [Serializable]
    [DataContract]
    public class GetTSNSNotificationSetting : BaseNotificationMessage
    {
        [DataMember] public string Username;
    }

    [Serializable]
    [DataContract]
    public class ListOfNotificationSettings : BaseNotificationMessage
    {
        [DataMember] public TSNSNotificationSetting[] NotificationSettings;
    }

    [Serializable]
    [DataContract]
    public class UpdateTSNSNotificationSetting : BaseNotificationMessage
    {
        [DataMember] public string Username;
        /// <summary>
        /// The initializer runs when the object is built in code or by Json.NET.
        /// `DataContractSerializer` runs no constructors or field initializers, so a message
        /// received over WCF without this member has a null `KeyValue`.
        /// </summary>
        [DataMember] public Dictionary<string, string> KeyValue = new Dictionary<string, string>();
    }

    [Serializable]
    [DataContract]
    public class DeleteNotificationSetting : BaseNotificationMessage
    {
        /// <summary>
        /// Login names whose settings are removed. This matches the list taken by
        /// `ITSNS.DeleteNotificationSetting`.
        /// </summary>
        [DataMember] public List<String> lstOfUsername;
    }

    [Serializable]
    [DataContract]
    public class TSNSNotificationSetting : BaseNotificationMessage
    {
        /// <summary>
        /// Status of the lookup that produced this setting, returned alongside the data.
        /// </summary>
        [DataMember] public int ErrorCode;
        [DataMember] public string Username;
        /// <summary>
        /// A newly built setting starts with badge 0 and every `Send…` flag true, so all message
        /// categories are on until one is turned off.
        /// </summary>
        [DataMember] public int BadgeNumber = 0;
        [DataMember] public System.DateTime UpdateTime;
        [DataMember] public bool SendTradingMessage = true;
        [DataMember] public bool SendBroadcastMessage = true;
        [DataMember] public bool SendMarketWatch = true;
        [DataMember] public bool SendSETSummary = true;
        [DataMember] public bool SendTFEXSummary = true;
        [DataMember] public bool SendBreakingNews = true;
        [DataMember] public bool SendDWExpiringList = true;
        [DataMember] public bool SendNVDRRanking = true;
    }

    [Serializable]
    [DataContract]
    public class GetBadgeNumber : BaseNotificationMessage
    {
        [DataMember] public string Username;
    }

    [Serializable]
    [DataContract]
    public class BadgeNumber : BaseNotificationMessage
    {
        [DataMember] public int ErrorCode;
        [DataMember] public string Username;
        /// <summary>
        /// Badge count reported for `Username`, with `ErrorCode` holding the status of the lookup.
        /// </summary>
        [DataMember] public int Number;
    }

    /* record device token */
    [Serializable]
    [DataContract]
    public class SubscribeMessage : BaseNotificationMessage
    {
        [DataMember] public string DeviceTokenID;
        [DataMember] public string OSName;
        [DataMember] public string OSVersion;
        /// <summary>
        /// Group and service default to 0 here. `PushNotifcationMessage` and `ServiceGroup` default
        /// their service to `INVALID_SERVICE_ID` (-1) instead, so an unset service reads
        /// differently in each.
        /// </summary>
        [DataMember] public int GroupID = 0;
        [DataMember] public int ServiceID = 0;
        [DataMember] public string Username;
        [DataMember] public string ServerName;
        [DataMember] public string DeviceName;
        [DataMember] public bool ProductionFlag = false;
    }

    [Serializable]
    [DataContract]
    public class UnsubscribeMessage : BaseNotificationMessage
    {
        [DataMember] public string DeviceTokenID;
    }

    /// <summary>
    /// Targets one device by its token. `GetBadgeNumber` identifies a user by name instead.
    /// </summary>
    [DataContract]
    public class SetBadgeNumber : BaseNotificationMessage
    {
        [DataMember] public string DeviceTokenID;
        [DataMember] public int BadgeNumber = 0;
    }

    /* instance of response */
    [DataContract]
    public class TSNSSimpleResponse : BaseNotificationMessage
    {
        /// <summary>
        /// Generic reply carrying a status code and its text, for commands that return no data.
        /// </summary>
        [DataMember] public int ErrorCode;
        [DataMember] public string ErrorMessage;
    }

    [Serializable]
    [DataContract]
    public class PushNotifcationMessage : BaseNotificationMessage
    {
        [DataMember] public string MessageID;
        [DataMember] public string Content;
        [DataMember] public bool IsProduction;
        [DataMember] public string Sound;
        [DataMember] public string Category;
        /// <summary>
        /// Starts at `INVALID_SERVICE_ID` (-1), so a message whose service was never set carries
        /// -1.
        /// </summary>
        [DataMember] public int ServiceID = ITSNS_CONSTANTS.INVALID_SERVICE_ID;
        /// <summary>
        /// All target lists and `CustomData` start empty rather than null, so callers can add
        /// entries straight away when building a message in code.
        /// </summary>
        [DataMember] public List<string> ListOfLoginName = new List<string>();
        [DataMember] public List<string> ListOfServerName = new List<string>();
        [DataMember] public List<int> ListOfGroupID = new List<int>();
        [DataMember] public List<string> ListOfDeviceTokenID = new List<string>();
        [DataMember] public List<string> ListOfOSName = new List<string>();
        [DataMember] public Dictionary<string, string> CustomData = new Dictionary<string, string>();
        /// <summary>
        /// Local clock time at construction. A message read by `DataContractSerializer` without
        /// this member keeps `DateTime.MinValue`, because the initializer does not run there.
        /// </summary>
        [DataMember] public DateTime UpdateTime = DateTime.Now;
    }

    /// <summary>
    /// A push message marked as a broadcast only through its `CustomData`; it adds no fields of its
    /// own.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BroadcastMessage : PushNotifcationMessage
    {
        // message flag to broadcast message
        public BroadcastMessage()
        {
            // The dictionary is empty when the constructor runs, so `Add` cannot hit a duplicate
            // key. `DataContractSerializer` skips constructors, so a broadcast received over WCF
            // holds only the `CustomData` sent in the message.
            CustomData.Add("Type", "BROADCAST");
        }
    }

    [Serializable]
    [DataContract]
    public class ServiceGroup
    {
        /// <summary>
        /// One service and the groups chosen inside it. The defaults are -1 and an empty list.
        /// </summary>
        [DataMember] public int ServiceID = ITSNS_CONSTANTS.INVALID_SERVICE_ID;
        [DataMember] public List<int> ListOfGroupID = new List<int>();
    }

    #endregion TSNS message contract for push notification

    #region TSNS contracts

    [DataContract]
    public class DeviceProperties
    {
        /// <summary>
        /// This class does not derive from `BaseNotificationMessage`, so it cannot be passed to
        /// `JSONTools.ObjectToJSON`.
        /// </summary>
        [DataMember] public string DeviceTokenID;
        [DataMember] public string OSName;
        [DataMember] public int BadgeNumber = 0;
    }

    [DataContract]
    public class ServiceProperties : BaseNotificationMessage
    {
        [DataMember] public int ServiceID;
        [DataMember] public string ServiceName;
    }

    [DataContract]
    public class ListOfServiceProperties : BaseNotificationMessage
    {
        /// <summary>
        /// Holds one `ServiceProperties` entry per service.
        /// </summary>
        [DataMember] public ServiceProperties[] ServerProps;
    }

    [Serializable]
    [DataContract]
    public class PushNotificationConfigs : BaseNotificationMessage
    {
        /// <summary>
        /// `XmlElement` on the array makes `XmlSerializer` write each item as a repeated
        /// `PushNotificationConfig` element directly under the parent, with no wrapping container
        /// element.
        /// </summary>
        [DataMember][XmlElement] public PushNotificationConfig[] PushNotificationConfig;
    }

    [Serializable]
    [DataContract]
    public class PushNotificationConfig : BaseNotificationMessage
    {
        /// <summary>
        /// A string here, while `ServiceProperties.ServiceID` is an int. `LicenseProperties` copies
        /// this string form unchanged.
        /// </summary>
        [DataMember] public string ServiceID;
        [DataMember] public string OSName;
        [DataMember] public bool IsProduction;
        [DataMember] public string CertificateFilename;
        [DataMember] public string CertificatePassword;
        [DataMember] public string Description;

        // for APN/2
        [DataMember] public string BundleID;
        [DataMember] public string KeyID;
        [DataMember] public string TeamID;
    }

    [Serializable]
    [DataContract]
    public class LicenseProperties : PushNotificationConfig
    {
        public LicenseProperties()
        {
        }

        /// <summary>
        /// Copies eight fields from the config: service, OS, production flag, certificate file
        /// name, description, bundle, team and key IDs. `CertificatePassword` and `MetaData` are
        /// not copied and stay null. A null `config` throws `NullReferenceException`.
        /// </summary>
        public LicenseProperties(PushNotificationConfig config)
        {
            CertificateFilename = config.CertificateFilename;
            Description = config.Description;
            IsProduction = config.IsProduction;
            OSName = config.OSName;
            ServiceID = config.ServiceID;
            BundleID = config.BundleID;
            TeamID = config.TeamID;
            KeyID = config.KeyID;
        }

        /// <summary>
        /// The subject, issuer and expiry fields stay at their defaults after the copy constructor
        /// and are filled separately.
        /// </summary>
        [DataMember] public string SubjectName;
        [DataMember] public string IssueName;
        [DataMember] public DateTime ExpiredDate;
    }

    [Serializable]
    [DataContract]
    public class ListOfLicenseProperties : BaseNotificationMessage
    {
        [DataMember] public LicenseProperties[] LicenseProperties;
    }

    /// <summary>
    /// Carries no fields besides `MetaData`. When sent through `ObjectToJSON`, the `$type` alone
    /// identifies the request.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetADSession : BaseNotificationMessage
    {
    }

    [Serializable]
    [DataContract]
    public class ADSessionResponse : BaseNotificationMessage
    {
        /// <summary>
        /// One entry per connected session, answering `GetADSession`.
        /// </summary>
        [DataMember] public List<ADSession> ADSessions;
    }
    
    [Serializable]
    [DataContract]
    public class ADSession : BaseNotificationMessage
    {
        [DataMember] public string SocketID;
        [DataMember] public string ClientSessionID;
        [DataMember] public string ClientName;
        [DataMember] public DateTime SubscribeTime;
        [DataMember] public string WSAName;
    }

    [Serializable]
    [DataContract]
    public class SendMessageToADSession : BaseNotificationMessage
    {
        /// <summary>
        /// Pairs a target session with the push message to deliver to it.
        /// </summary>
        [DataMember] public ADSession Session;
        [DataMember] public PushNotifcationMessage Message;
    }

    [Serializable]
    [DataContract]
    public class GetBroadcastMessageLog : BaseNotificationMessage
    {
        [DataMember] public string PackageName;
        [DataMember] public string BrokerName;
        /// <summary>
        /// How many days back the broadcast log is read.
        /// </summary>
        [DataMember] public int GetBackDay;
    }

    [Serializable]
    [DataContract]
    public class GetSpecificedMethodName : BaseNotificationMessage
    {
        [DataMember] public string MethodName;
        /// <summary>
        /// Free-form string parameters for the named method. The dictionary starts empty, so
        /// callers can add to it directly.
        /// </summary>
        [DataMember] public Dictionary<string, string> Params = new Dictionary<string, string>();
    }

    [Serializable]
    [DataContract]
    public class BroadcastMessageLogs : BaseNotificationMessage
    {
        [DataMember] public int ErrorCode;
        /// <summary>
        /// Starts empty, so a reply with no matches carries an empty list rather than null.
        /// </summary>
        [DataMember] public List<BroadcastMessageLog> Logs = new List<BroadcastMessageLog>();
    }
    
    [Serializable]
    [DataContract]
    public class BroadcastMessageLog : BaseNotificationMessage
    {
        [DataMember] public string MessageID;
        [DataMember] public string Message;
        [DataMember] public string PackageName;
        [DataMember] public string BrokerName;
        [DataMember] public DateTime SentTime;
    }

    [Serializable]
    [DataContract]
    public class GetNotificationMessageLog : BaseNotificationMessage
    {
        [DataMember] public string LoginName;
        /// <summary>
        /// Chooses the order of the returned log entries by sent time.
        /// </summary>
        [DataMember] public bool IsSortByTimeDecending;

        /*Normal : normal message from TPSNS server
        Event : message "SomeoneTriedtoLogin"
        Trading : for stock trading
        PrivateMessage : message from MelriLin
        ActivityMessage : activity from request information
        BreakingNews : message from MelriLin*/
        [DataMember] public int GetBackDay; // 1 mean 1 day ago
        [DataMember] public System.Collections.Generic.Dictionary<string, String[]> MessageType;   // if is null : will get all type of notification
        [DataMember] public int AmountOfNotification = -1; // if not enter value : get all notification
    }

    [Serializable]
    [DataContract]
    public class SendAllNotificationMessageType : BaseNotificationMessage
    {
        /// <summary>
        /// Device token whose notification types are sent.
        /// </summary>
        [DataMember] public string TokenID;
    }

    /// <summary>
    /// Requests one logged message by `MessageID` for `LoginName`; `NotificationMessageByID` is the
    /// reply.
    /// </summary>
    public class GetNotificationMessageByID : BaseNotificationMessage
    {
        [DataMember] public string MessageID;
        [DataMember] public string LoginName;
    }

    [Serializable]
    [DataContract]
    public class NotificationMessageLogs : BaseNotificationMessage
    {
        [DataMember] public int ErrorCode;
        [DataMember] public List<TSNS.NotificationMessageLog> Logs = new List<NotificationMessageLog>();
    }

    public class NotificationMessageByID : BaseNotificationMessage
    {
        [DataMember] public int ErrorCode;
        /// <summary>
        /// The single log entry found, with `ErrorCode` holding the lookup status.
        /// </summary>
        [DataMember] public TSNS.NotificationMessageLog Log;
    }

    [Serializable]
    [DataContract]
    public class NotificationMessageLog : BaseNotificationMessage
    {
        [DataMember] public string MessageID;
        [DataMember] public string Message;
        [DataMember] public string Type;
        [DataMember] public string SubType;
        /// <summary>
        /// Stored here as one string, unlike the dictionary carried by `PushNotifcationMessage`.
        /// </summary>
        [DataMember] public string CustomData;
        [DataMember] public System.DateTime SentTime;
    }

    [Serializable]
    [DataContract]
    public class RestartPushNotificationService : BaseNotificationMessage
    {
        [DataMember] public string Name2Sent;
    }

    [Serializable]
    [DataContract]
    public class NotificationMessageType : BaseNotificationMessage
    {
        // type, subtype, stamp background
        [DataMember] public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> notificationType;
    }


    [Serializable]
    [DataContract]
    public class ListOfMonitorJob : BaseNotificationMessage
    {
        /// <summary>
        /// Array of scheduled jobs, returned as one reply.
        /// </summary>
        [DataMember] public MonitorJob[] MonitorJobs;
    }

    [Serializable]
    [DataContract]
    public class MonitorJob : BaseNotificationMessage
    {
        [DataMember] public string JobID;
        [DataMember] public string JobName;
        [DataMember] public string MessageType;
        [DataMember] public string MessageSubType;
        /// <summary>
        /// A `List&lt;DayOfWeek&gt;` passes `NotificationTypeBinder`, because it is a generic
        /// collection of an enum.
        /// </summary>
        [DataMember] public List<DayOfWeek> DayOfWeek;
        [DataMember] public TimeSpan StartTime;
        [DataMember] public TimeSpan EndTime;
    }
    
    /* json serializer and deserializer */
    public class JSONTools
    {
        /// <summary>
        /// Serializes any message to indented JSON and reports failure through `strError` instead
        /// of throwing.
        /// </summary>
        public static string ObjectToJSON(TSNS.BaseNotificationMessage msg, ref string strError)
        {
            try
            {
                var json = new Newtonsoft.Json.JsonSerializer();
                json.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
                json.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                // `TypeNameHandling.All` writes a `$type` with the concrete class for every object
                // and collection. `JSONToObject` needs these to rebuild the right subclass.
                return Newtonsoft.Json.JsonConvert.SerializeObject(msg, Newtonsoft.Json.Formatting.Indented,new Newtonsoft.Json.JsonSerializerSettings{TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All });
            }
            catch (System.Exception err)
            {
                // On failure the full exception text goes into `strError` and null is returned. On
                // success `strError` is left as passed in.
                strError = err.ToString(); 
            }
            return null;
        }

        /// <summary>
        /// Turns JSON from `ObjectToJSON` back into a message. Any error is caught and reported
        /// through `strError`.
        /// </summary>
        public static TSNS.BaseNotificationMessage JSONToObject(string json, ref string strError)
        {
            MembaseJsonSerializer<BaseNotificationMessage> ser = new MembaseJsonSerializer<BaseNotificationMessage>(new DynamicContractResolver());
            try
            {
                var jsonSer = new Newtonsoft.Json.JsonSerializer();
                jsonSer.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
                jsonSer.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                // JSON without a root `$type` comes back as a `JObject`. A `$type` that resolves
                // to a non-message class such as `ServiceGroup` does the same kind of thing: both
                // fail the cast to `BaseNotificationMessage`, and the catch returns null.
                return ser.FromJson<BaseNotificationMessage>(json);
            }
            catch (System.Exception err)
            {
                // Error text is prefixed with the method name so callers can tell where the
                // failure came from.
                strError = String.Format( "JSONToObject: {0}", err.ToString());
            }
            return null;
        }

        /// <summary>
        /// Serializes any object to compact JSON without `$type` entries, so the output cannot be
        /// read back by `JSONToObject`.
        /// </summary>
        public static string SerializeNotHandlingType(System.Object obj)
        {
            Newtonsoft.Json.JsonSerializerSettings set = new Newtonsoft.Json.JsonSerializerSettings();
            set.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None;
            // A null result therefore means either null input or a serialization failure; the
            // caller cannot tell which.
            if (obj == null) return null;
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(obj, set);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Every member is static, so an instance has no use beyond construction.
        /// </summary>
        public JSONTools()
        {
        }
    }

    //ref http://couchbase.com/communities/q-and-a/typenamehandling-could-not-be-set-because-an-object-of-a-different-type-has-already-been-

    public class MembaseJsonSerializer<T>
    {
        /// <summary>
        /// A single resolver is used for both reading and writing with this instance.
        /// </summary>
        private Newtonsoft.Json.Serialization.IContractResolver resolver;

        public MembaseJsonSerializer(Newtonsoft.Json.Serialization.IContractResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// `R` must be `T` or a subclass of it, otherwise `NotImplementedException` is thrown
        /// before any parsing. `json` is turned into text with `ToString`, so a null argument
        /// throws `NullReferenceException`.
        /// </summary>
        public R FromJson<R>(System.Object json)
        {
            if (typeof(T).IsAssignableFrom(typeof(R)))
            {
                // Each `$type` found while reading goes through `NotificationTypeBinder`, and the
                // untyped result is then cast to `R`.
                return (R)((System.Object)Newtonsoft.Json.JsonConvert.DeserializeObject(json.ToString(), new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = resolver, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All, Binder = new NotificationTypeBinder() }));
            }
            throw new System.NotImplementedException("Type is not assignable.");
        }

        /// <summary>
        /// Writes compact JSON with `$type` entries, but only for objects assignable to `T`. A null
        /// `obj` throws `NullReferenceException`.
        /// </summary>
        public string ToJson(System.Object obj)
        {
            //check whether type is assignable or not.
            if (typeof(T).IsAssignableFrom(obj.GetType()))
            {

                return (Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = resolver, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All }));
            }
            throw new System.NotImplementedException("Type is not assignable.");
        }
    }

    /* only message contracts, collections and simple values may be created from type names in json */
    public class NotificationTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
    {
        /// <summary>
        /// The base binder resolves the name first; the result is then checked. A rejection throws
        /// `JsonSerializationException`, which `JSONToObject` catches and turns into null.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            System.Type type = base.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new Newtonsoft.Json.JsonSerializationException(String.Format("Type {0} is not allowed.", typeName));
            return type;
        }

        /// <summary>
        /// Allows types from the message assembly, primitives, enums, string, `DateTime`,
        /// `TimeSpan` and `decimal`. Arrays and generics are checked through their element or type
        /// arguments.
        /// </summary>
        private static bool IsAllowed(System.Type type)
        {
            if (type == null) return false;
            // For example, `UserToken[]` is checked as `UserToken`, which lives in the message
            // assembly and passes.
            if (type.IsArray) return IsAllowed(type.GetElementType());
            // Only `System.Collections.Generic` types and `Nullable<T>` pass, and only when every
            // type argument passes too. For example, `Dictionary<string, string[]>` passes, and so
            // does the nested dictionary in `NotificationMessageType`.
            if (type.IsGenericType)
                return (type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    && type.GetGenericArguments().All(IsAllowed);
            return type.Assembly == typeof(BaseNotificationMessage).Assembly || type.IsPrimitive || type.IsEnum
                || type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal);
        }
    }

    public class DynamicContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        #region Ctor

        public DynamicContractResolver()
        {
        }

        #endregion Ctor

        #region Methods
        /* ref https://github.com/couchbase/couchbase-net-client/blob/master/Src/Couchbase/Serializers/MembaseJsonSerializer.cs */
        protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            // Returns the base result unchanged, so member selection follows Json.NET's default
            // contract resolver.
            return base.CreateProperties(type, memberSerialization);
        }

        #endregion Methods
    }

    #endregion

    /// <summary>
    /// WCF contract of the service. Message types travel either as JSON strings or as typed
    /// `BaseNotificationMessage` lists.
    /// </summary>
    [ServiceContract]
    public interface ITSNS
    {
        /// <summary>
        /// With the wrapped body style, the JSON string arrives inside a body member named
        /// `jSONReq`, and the reply is returned as JSON.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        String PutCommand(String jSONReq);

        [OperationContract]
        List<String> PutCommandList(List<String> lstOfMsg);

        /// <summary>
        /// Accepts typed messages. The `KnownType` entries on `BaseNotificationMessage` let push
        /// and broadcast messages arrive in this list.
        /// </summary>
        [OperationContract]
        void PutCommandListMessage(List<TSNS.BaseNotificationMessage> lstOfMsg);

        /// <summary>
        /// `strSearchText` is optional and defaults to null, as in `GetNotificationSetting`.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        List<TSNS.UserToken> GetToken(string strSearchText = null);
        
        [OperationContract]
        void DeleteByTokenID(string strTokenID);
        
        [OperationContract]
        List<TSNS.ServiceProperties> GetServiceProperties(int nServiceID);
        
        [OperationContract]
        List<TSNS.LicenseProperties> GetLicenseProperties();

        [OperationContract]
        List<TSNS.TSNSNotificationSetting> GetNotificationSetting(string strSearchText = null);

        [OperationContract]
        void DeleteNotificationSetting(List<string> lstOfUsername);
    }
}
