/*
 * Keeps a shared registry of error descriptors, one per value that EnumHelper.GetValues returns
 * for AGErrorCode. Each descriptor pairs its code with an invariant-culture text and a text in the
 * user's interface culture, both read from resources keyed by the enum member name.
 * BuildLocalizedDescriptors fills the registry in two passes: BuildInvariantStrings creates and
 * registers each object, then BuildLocalizedStrings walks the list it filled and sets the
 * localized text. The list and dictionary are static, so GetErrorObj returns null until that build
 * has run, and missing resource entries are logged.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Util;
using SelreVel.Logging;
using System.Resources;

namespace SelreVel.Core.API.Main
{
    public sealed class AGError
    {
        /// <summary>
        /// Members fall in separate numeric ranges (0–16, 101–124, 256–275, 1000–1012), OK is an
        /// alias of OK_RETURN with value zero, and each member name doubles as the resource key for
        /// its text.
        /// </summary>
        [Flags]
        public enum AGErrorCode
        {
            OK_RETURN = 0,
            OK = OK_RETURN,
            RC_IRREGULAR = 1,
            RC_TRANSPORT_ERROR = 2,
            RC_INCOMPLETE = 3,
            RC_CANCELLED = 4,
            RC_PROTOCOL_NOT_SUPPORTED = 5,
            RC_SESSION_REJECTED = 6,
            RC_CONTEXT_ERROR = 7,
            RC_SERVICE_NOT_SUPPORTED = 8,
            RC_RESTRICTED = 9,
            RC_MEMORY_SHORTAGE = 10,
            RC_BAD_REQUEST = 11,
            RC_TRANSPORT_UNAVAILABLE = 12,
            RC_CHANNEL_UNAVAILABLE = 13,
            RC_CONNECTION_UNSUCCESSFUL = 14,
            RC_CLIENT_SERVER_MISMATCH = 15,
            RC_API_UNINITIALIZED = 16,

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
            /// <summary>No permission for a chart of this symbol; given nowhere, it takes the next service code.</summary>
            UNAUTHORIZED_CHART = 124,
            CREATE_NEW_CONNECTION = 256,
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
            LOGIN_OR_PASSWORD_CHANGED = 270,
            CONNECTION_CLOSED = 271,
            INVALIDATED_BY_APPLICATION = 272,
            VALIDATE_REQUEST_PENDING = 273,
            ASPEN_MSG_PARSING_ERROR = 274,
            CANT_OPEN_TCP_CONNECTION = 275,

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
            LAST_ERROR_ENTRY = 1012
        }


        /// <summary>
        /// The logger is named after AGError, taken by reflection from the declaring type of the
        /// running method.
        /// </summary>
        private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Holds every registered object in creation order; BuildLocalizedStrings iterates this
        /// list, so it must be filled first.
        /// </summary>
        private static List<AGError> allErrors = new List<AGError>();
        /// <summary>
        /// Backs GetErrorObj; AddAGError assigns through the indexer, so a later object with an
        /// equal code replaces the earlier one here while both stay in allErrors.
        /// </summary>
        private static IDictionary<AGError.AGErrorCode, AGError> agErrors = new Dictionary<AGError.AGErrorCode, AGError>();

        private AGErrorCode errorCode;
        private String invariantString;
        private String localizedString;

        /// <summary>
        /// Instances come only from AGErrorFactory, which also registers them; localizedString
        /// stays null until BuildLocalizedStrings runs.
        /// </summary>
        private AGError(AGErrorCode myErrorCode, String invariantString)        
        {
            this.errorCode = myErrorCode;
            this.invariantString = invariantString;
            localizedString = null;
        }

        private static AGError AGErrorFactory(AGErrorCode myErrorCode, String invariantString)
        {
            AGError agError = new AGError(myErrorCode, invariantString);
            AddAGError(agError);

            return agError;
        }

        /// <summary>
        /// The cast has no range check, so an undefined number simply misses the lookup: 258 yields
        /// the SERVER_CONNECT_FAILED entry, while 500 yields null.
        /// </summary>
        public static AGError GetErrorObj(int code)
        {
            return GetErrorObj((AGErrorCode)code);
        }

        public static AGError GetErrorObj(AGErrorCode code)
        {
            AGError retCode = null;
            // A null result covers both an unknown code and a registry that has not been built
            // yet.
            if (!agErrors.TryGetValue(code, out retCode))
            {
                return null;
            }
            return retCode;
        }

        private static void BuildInvariantStrings()
        {
            // Looks up resources named after the AGError type, in the invariant culture.
            ResourceManager rm = new ResourceManager(typeof(AGError));
            try
            {
                foreach (AGErrorCode ecd in EnumHelper.GetValues(typeof(AGErrorCode)))
                {
                    // The object is registered with an empty text before the lookup, so it exists
                    // even when the resource entry is missing; if GetString throws, the entries
                    // made so far keep the empty text and the finally block still releases the
                    // resource sets.
                    AGError agError = AGErrorFactory(ecd, "");

                    String str = rm.GetString(ecd.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    if (str == null)
                    {
                        AGError.log.Error("AGError: Can't Find invariantString for <" + ecd.ToString() + ">");
                        // The fallback keeps InvariantString readable, for example NO_SYMBOL
                        // instead of an empty text.
                        agError.invariantString = ecd.ToString();
                    }
                    else
                    {
                        agError.invariantString = str;
                    }
                }
            }
            finally
            {
                if (rm != null)
                {
                    rm.ReleaseAllResources();
                }
            }
        }

        private static void BuildLocalizedStrings()
        {
            ResourceManager rm = new ResourceManager(typeof(AGError));
            foreach (AGError agError in allErrors)
            {
                // Reads the same key as BuildInvariantStrings in the user's interface culture,
                // falling back to the member name when the entry is missing.
                String localizedStr = rm.GetString(agError.errorCode.ToString(), UberMgr.Instance.UICultureInfo);
                if (localizedStr == null)
                {
                    // The entry is named by its invariant text, which by now holds either the
                    // resource text or the member name.
                    AGError.log.Error("AGError: Can't Find Localized String for <" + agError.invariantString + ">");
                    agError.localizedString = agError.errorCode.ToString();
                }
                else
                {
                    agError.localizedString = localizedStr;
                }
            }

            rm.ReleaseAllResources();
        }


        /// <summary>
        /// Order matters: BuildLocalizedStrings reads allErrors, which only BuildInvariantStrings
        /// fills, so reversing these calls would leave every LocalizedString null. Each call
        /// creates and registers fresh objects, so allErrors grows on every call.
        /// </summary>
        internal static void BuildLocalizedDescriptors()
        {
            AGError.BuildInvariantStrings();
            AGError.BuildLocalizedStrings();
        }
        

        public AGErrorCode ErrorCode
        {
            get
            {
                return errorCode;
            }
        }
        
        public String InvariantString
        {
            get
            {
                return invariantString;
            }
        }

        public String LocalizedString
        {
            get
            {
                return localizedString;
            }
        }

        private static void AddAGError(AGError agError)
        {
            allErrors.Add(agError);
            agErrors[agError.ErrorCode] = agError;
        }
    

        public override String  ToString()
        {
         	// String concatenation renders a null localizedString as empty text, so this works
         	// before BuildLocalizedStrings has run.
         	return "[AGErrorCode:" + errorCode.ToString() + ", InvString:" + invariantString + ", LocalizedString:" + localizedString + "]"; 
        }
    }
}
