/*
 * Defines a fixed set of client data sub type descriptors, each holding a name, a type number and
 * two payload flags. Each private constructor call registers the new instance in the static
 * typeMap under its number. The public static fields therefore fill the map while the class
 * initializes, and getClientDataMsgType looks them up later. A number with no entry maps to the
 * ERROR descriptor, number 127.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Logging;

namespace SelreVel.Core.Msg {
    /// <summary>
    /// Client Data OtherApp subType details.
    /// </summary>
    internal class ClientDataMsgType : IComparable {

        /// <summary>
        /// Logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Map for lookup.
        /// </summary>
        private static readonly Dictionary<int, ClientDataMsgType> typeMap = new Dictionary<int, ClientDataMsgType>(9);

        /// <summary>
        /// Static initializers run in textual order, so log and typeMap must stay above these
        /// fields; if they were moved below, the constructor would find typeMap still null.
        /// </summary>
        public static readonly ClientDataMsgType GET_FILE = new ClientDataMsgType("GetFile", 1, true);
        public static readonly ClientDataMsgType WRITE_FILE = new ClientDataMsgType("WriteFile", 2, false);
        public static readonly ClientDataMsgType DIR_LISTING = new ClientDataMsgType("DirListing", 3, true);
        public static readonly ClientDataMsgType DIR_LISTING_RECURSIVE = new ClientDataMsgType("DirListingRecursive", 4, true);
        public static readonly ClientDataMsgType RENAME = new ClientDataMsgType("Rename", 5, false);
        public static readonly ClientDataMsgType DELETE = new ClientDataMsgType("Delete", 6, false);
        /// <summary>
        /// The only descriptor built with hasFileInfo set.
        /// </summary>
        public static readonly ClientDataMsgType GET_FILE_INFO = new ClientDataMsgType("GetFileInfo", 7, false, true);
        public static readonly ClientDataMsgType CREATE_DIR = new ClientDataMsgType("CreateDir", 8, false);
        public static readonly ClientDataMsgType SYNCED_GET_FILE = new ClientDataMsgType("SynchedGetFile", 9, true);
        public static readonly ClientDataMsgType SYNCED_WRITE_FILE = new ClientDataMsgType("SynchedWriteFile", 10, false);

        public static readonly ClientDataMsgType CLIENTDATA_MSG_TYPE_ERROR = new ClientDataMsgType("ERROR", 127, false);

        /// <summary>
        /// Build from a msg type.
        /// </summary>
        public static ClientDataMsgType getClientDataMsgType(int type) {
            ClientDataMsgType ret;
            // Returns the ERROR descriptor rather than null, so callers can dereference the result
            // without a check.
            if(!typeMap.TryGetValue(type, out ret) || ret == null) {
                return CLIENTDATA_MSG_TYPE_ERROR;
            }
            return ret;
        }

        /// <summary>
        /// Friendly format msg.
        /// </summary>
        public string toString() {
            // This lowercase method does not override Object.ToString, so string concatenation and
            // formatting do not call it.
            return "ClientDataMsgType[ " + name + ":" + typeNum + " hasResp " + hasResponseData + "]";
        }

        /// <summary>
        /// Comparison.
        /// </summary>
        public int CompareTo(Object o) {
            // Orders by name only; an argument that is not a ClientDataMsgType throws
            // InvalidCastException, and null throws NullReferenceException.
            return this.name.CompareTo(((ClientDataMsgType)o).name);
        }

        private readonly string name;
        private readonly int typeNum;
        private readonly bool hasResponseData;
        private readonly bool hasFileInfo;

        private ClientDataMsgType(string name, int typeNum, bool hasResponseData) : this(name, typeNum, hasResponseData, false) {

        }

        private ClientDataMsgType(string name, int typeNum, bool hasResponseData, bool hasFileInfo) {
            this.name = name;
            this.typeNum = typeNum;
            this.hasResponseData = hasResponseData;
            this.hasFileInfo = hasFileInfo;

            // check for double defines
            ClientDataMsgType check;
            // A repeated type number is treated as fatal: it is logged and the process exits with
            // -1 before the second entry can be added.
            if(typeMap.TryGetValue(typeNum, out check)) {
                log.Error("Duplicate type num " + typeNum + " old val " + check.name + " new val " + name);
                Environment.Exit(-1);
            }

            // ok to add
            typeMap.Add(typeNum, this);
        }

        /// <summary>
        /// Get the type num.
        /// </summary>
        public int getTypeNum() {
            return typeNum;
        }

        /// <summary>
        /// Indicate if we have response data.
        /// </summary>
        public bool HasResponseData() {
            return hasResponseData;
        }

        /// <summary>
        /// Indicates if payload has a filesizedate portion to it that makes it extra long.
        /// </summary>
        public bool HasFileInfo() {
            return hasFileInfo;
        }
    }
}
