/*
 * Keeps a process-wide registry of error descriptors, one AGError per AGErrorCode, so that a
 * numeric result or event code can be turned into an object carrying the code and readable text.
 * Instances are created only through the private factory, which appends each one to a static list
 * and stores it in a static dictionary keyed by code. BuildInvariantStrings fills that registry by
 * walking the enum values and reading an en-US resource string named after each value, falling
 * back to the value's name. GetErrorObj finds only codes that have been registered, so a lookup
 * made before the registry is filled returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORBEDOR.SelreVel.Core.API.Util;
using System.Resources;
using System.Globalization;

namespace TORBEDOR.SelreVel.Core.API.Main {
    public sealed class AGError {
        /// <summary>
        /// The values fall into bands: request results 0 to 16, chart server results from 101,
        /// circuit events from 256 with disconnect codes at 270 to 275, and connection events from
        /// 1000; LAST_ERROR_ENTRY sits one past the highest.
        /// </summary>
        [Flags]
        public enum AGErrorCode {
            //Request error codes
            OK_RETURN = 0x0000,
            RC_IRREGULAR = 0x0001,
            RC_TRANSPORT_ERROR = 0x0002,
            RC_INCOMPLETE = 0x0003,
            RC_CANCELLED = 0x0004,
            RC_PROTOCOL_NOT_SUPPORTED = 0x0005,
            RC_SESSION_REJECTED = 0x0006,
            RC_CONTEXT_ERROR = 0x0007,
            RC_SERVICE_NOT_SUPPORTED = 0x0008,
            RC_RESTRICTED = 0x0009,
            RC_MEMORY_SHORTAGE = 0x000A,
            RC_BAD_REQUEST = 0x000B,
            RC_TRANSPORT_UNAVAILABLE = 0x000C,
            RC_CHANNEL_UNAVAILABLE = 0x000D,
            RC_CONNECTION_UNSUCCESSFUL = 0x000E,
            RC_CLIENT_SERVER_MISMATCH = 0x000F,
            RC_API_UNINITIALIZED = 0x0010,


            //Chart Server REsults
            UNAUTHORIZED = 101,
            SERVER_AT_CAPACITY = 102,
            PRIVILEGES_NA = 103,
            ALREADY_LOGGED_IN = 104,
            NO_HOLIDAY_LIST = 105,
            MEMORY_SHORTAGE = 106,
            NO_CONTRACT = 107,
            NO_SYMBOL = 108,
            EXCESSIVE_REQUEST = 109,
            NEWS_INDEX_ERROR = 110,
            NEWS_INDEX_EMPTY = 111,
            NO_STORY = 112,
            TZ_FILE_MISSING = 113,
            NO_FF_PAGE = 114,
            INTERNAL_DB_ERROR = 115,
            NO_OPT_XLAT_LIST = 116,
            INVALID_PASSWORD = 117,
            CONTRACT_ALREADY_EXISTS = 118,
            NO_VENDOR = 119,
            PROSPECTING_UNDERWAY = 120,
            PARSER_WATCHLIST_FULL = 121,
            EXCHANGES_NOT_SET = 122,
            NO_FUND = 123,

            //Circuit Events
            CREATE_NEW_CONNECTION = 256, // Disconnect happened, but don't know why...
            CANT_READ_STREAM = 257,
            SERVER_CONNECT_FAILED = 258,
            RECEIVING_DATA = 259,
            SETUP_RECEIVE_DATA_FAILED = 260,
            CANT_BEGIN_READ_ON_STREAM = 261,
            CLIENT_DISCONNECTED = 262,
            ERROR_DURING_RECEIVE = 263,
            GOT_CLOSURE_NOTICE = 264,
            RECEIVED_SSL_CLOSE = 265,
            RECEIVED_SOCKET_CLOSE = 266,
            SEND_MESSAGE_FAILED_ON_TRY = 267,
            CLOSED_BECAUSE_SERVER_CHANGED = 268,
            CLOSED_BY_APPLICATION = 269,
            //Important Connection disconnect codes
            LOGIN_OR_PASSWORD_CHANGED = 270,
            CONNECTION_CLOSED = 271,
            INVALIDATED_BY_APPLICATION = 272,
            VALIDATE_REQUEST_PENDING = 273,
            ASPEN_MSG_PARSING_ERROR = 274,
            CANT_OPEN_TCP_CONNECTION = 275,
            //Connect-ness events
            ALERT_NOTICE = 1000,
            CLOSURE_NOTICE = 1001,
            FAILED_GET_SERVER_INFO = 1002,
            FAILED_GET_SERVER_TIME = 1003,
            FAILED_GET_SERVER_TIMEZONE = 1004,
            FAILED_GET_SERVER_VERSION = 1005,
            FAILED_GET_SERVER_EXCH_INFO = 1006,
            FAILED_GET_SERVER_HOLIDAYS = 1007,
            VALIDATED = 1008,
            SYM_NOT_FOUND = 1009,
            CONNECTION_LOST = 1010,
            NO_ERROR_CODE = 1011,
            //Make delta between valid wire xmit values and aggregated/non aggregated events
            //and other utility types        
            LAST_ERROR_ENTRY = 1012
        }
        private AGErrorCode errorCode;
        private string invariantString;
        private string localizedString;
        /// <summary>
        /// Keeps registration order; a code registered twice appears twice here, while the
        /// dictionary keeps only the later entry.
        /// </summary>
        private static List<AGError> allErrors = new List<AGError>();
        /// <summary>
        /// This is the keyed lookup used by GetErrorObj; the indexer assignment in AddAGError
        /// replaces an entry on a repeated code rather than throwing.
        /// </summary>
        private static IDictionary<AGErrorCode, AGError> agErrors = new Dictionary<AGErrorCode, AGError>();

        private AGError(AGErrorCode myErrorCode, string invariantString) {
            this.errorCode = myErrorCode;
            this.invariantString = invariantString;
            this.localizedString = null;
        }
        /// <summary>
        /// This is the only shown path that creates an AGError, so every instance is registered as
        /// a side effect of its construction.
        /// </summary>
        private static AGError AGErrorFactory(AGErrorCode myErrorCode, string invariantString) {
            AGError obj = new AGError(myErrorCode, invariantString);
            AddAGError(obj);
            return obj;
        }
        public static AGError GetErrorObj(int code) {
            // The cast does not check that the number is a defined member; an undefined value such
            // as 99, which falls between bands, misses the dictionary and yields null.
            return GetErrorObj((AGErrorCode)code);
        }
        public static AGError GetErrorObj(AGErrorCode code) {
            // Returns null rather than throwing when the code has no registered entry.
            if (agErrors.ContainsKey(code)) {
                return agErrors[code];
            }
            return null;
        }
        private static void BuildInvariantStrings() {
            // Looks up the resources tied to the AGError type by that type's full name and
            // assembly.
            ResourceManager rscMgr = new ResourceManager(typeof(AGError));
            try {
                foreach (AGErrorCode code in EnumHelper.GetValues(typeof(AGErrorCode))) {
                    // The entry is registered with an empty string first and overwritten below, so
                    // it exists even if the resource lookup throws partway through.
                    AGError e = AGErrorFactory(code, "");
                    // The resource key is the enum member name, such as "NO_SYMBOL", and en-US is
                    // requested explicitly so the text does not depend on the current thread
                    // culture.
                    string errString = rscMgr.GetString(code.ToString(), new CultureInfo("en-US"));
                    if (errString == null) {
                        // When there is no resource, the member name itself becomes the text.
                        e.invariantString = code.ToString();
                    } else {
                        e.invariantString = errString;
                    }
                }
            } finally {
                if (rscMgr != null) {
                    // Releases the resource sets opened for the lookups, whether or not the loop
                    // completed.
                    rscMgr.ReleaseAllResources();
                }
            }
        }
        private static void BuildLocalizedStrings() {
        }

        internal static void BuildLocalizedDescriptors() {

        }

        public AGErrorCode ErrorCode {
            get { return errorCode; }
        }
        public string InvariantString {
            get { return invariantString; }
        }
        public string LocalizedString {
            get { return localizedString; }
        }

        private static void AddAGError(AGError agError) {
            allErrors.Add(agError);
            agErrors[agError.ErrorCode] = agError;
        }

        public override string ToString() {
            // A null localizedString appears as empty text in the concatenation.
            return "[AGErrorCode:" + errorCode.ToString() + ", InvString:" + invariantString + ", LocalizedString:" + localizedString;
        }
    }
}
