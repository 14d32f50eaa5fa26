/*
 * Request and response message contracts carried as JSON text. Every class here derives from
 * BaseFFLibraryMessage, the type that JSONTools serializes with embedded type names so
 * deserialization can rebuild the concrete message. Most responses pair an integer ErrorCode with
 * their payload.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace FFLibrary
{
    /// <summary>
    /// Has no members of its own; it is the common return type of JSONToObject, and its assembly is
    /// what FFLibraryTypeBinder admits.
    /// </summary>
    [Serializable, DataContract]
    public class BaseFFLibraryMessage
    {
       
    }
    /// <summary>
    /// Generic reply carrying an error code and its text.
    /// </summary>
    [DataContract]
    public class FFLibarySimpleResponse : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
        [DataMember]
        public string ErrorMessage;
    }
    /// <summary>
    /// Has no fields; the embedded type name alone identifies this request.
    /// </summary>
    [DataContract]
    public class GetALLFFPageRequest : BaseFFLibraryMessage
    {
    }
    [DataContract]
    public class GetALLFFPageResponse : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
        [DataMember]
        public List<FFProperty> FFProperties;
    }
    [DataContract]
    public class GetFFTreeRequestMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public string Username;
        [DataMember]
        public string PermissionPackageName;
    }
    /// <summary>
    /// FFTeeeNodes holds the top-level tree nodes, each of which nests its own children.
    /// </summary>
    [DataContract]
    public class GetFFTreeResponsetMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
        [DataMember]
        public List<FFTreeNode> FFTeeeNodes;
    }
    /// <summary>
    /// Query is the search text; Username and PermissionPackageName come with it as in the tree
    /// request.
    /// </summary>
    [DataContract]
    public class FFSearchRequestMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public string Username;
        [DataMember]
        public string PermissionPackageName;
        [DataMember]
        public string Query;
    }
    [DataContract]
    public class FFSearchResponseMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
        [DataMember]
        public List<FFProperty> FFProperties;
    }
    [DataContract]
    public class ReProcessFFSignalRequest : BaseFFLibraryMessage
    {
        [DataMember]
        public string Username;

    }
    [DataContract]
    public class ReProcessFFSignalResponse : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
    }

    [DataContract]
    public class FFStatRequestMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public string Username;
        [DataMember]
        public int PageID;
        [DataMember]
        public string PermissionPackageName;
        [DataMember]
        public string Action;
    }
    [DataContract]
    public class FFStatResponseMessage : BaseFFLibraryMessage
    {
        [DataMember]
        public int ErrorCode;
    }
    [DataContract]
    public class FFInfoRequest : BaseFFLibraryMessage
    {
    }

    /// <summary>
    /// Reports the service's identity, address and processing timestamps instead of an error code.
    /// </summary>
    [DataContract]
    public class FFInfoResponse : BaseFFLibraryMessage
    {
        [DataMember]
        public string Version;

        [DataMember]
        public string GetFFVersion;

        [DataMember]
        public string ServiceIPPort;
        [DataMember]
        public string ServiceName;
        [DataMember]
        public DateTime LastTimeProcessFFFromServer;
        [DataMember]
        public DateTime LastTimeProcessFFFromFile;
        [DataMember]
        public DateTime NextTimeToProeess;
        [DataMember]
        public DateTime ServiceStartTime;
    }
    [DataContract]
    public class GetFFPageListRequest : BaseFFLibraryMessage
    {
        [DataMember]
        public string PermissionPackageName;
    }
    [DataContract]
    public class GetFFPageListResponse : BaseFFLibraryMessage
    {
        /// <summary>
        /// A plain int array, which FFLibraryTypeBinder accepts because its element type is
        /// primitive.
        /// </summary>
        [DataMember]
        public int[] Pages;
    }

}
