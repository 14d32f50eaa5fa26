/*
 * Short error codes from -200 downward in three bands: NDBERR from -201, NAPERR from -231 and
 * NAPAPI from -251.
 */
namespace BrareLor
{
    public enum NAPERRORCODE : short
    {
        /// <summary>
        /// The base value -200 sits just above every code below, each of which is more negative.
        /// </summary>
        NAPERR_BASED = -200,
        /// <summary>
        /// Codes -201 to -219 are consecutive; -220 to -230 have no name, so casting them gives an
        /// unnamed value whose ToString is the number.
        /// </summary>
        NDBERR_MISSINGPARAM = -201,
        NDBERR_NDBNOTFOUND = -202,
        NDBERR_NDBNOTRESPONSE = -203,
        NDBERR_PARAMERROR = -204,
        NDBERR_RESOURCEFULL = -205,
        NDBERR_UNKNOWN = -206,
        NDBERR_HOSTCFGERR = -207,
        NDBERR_INTERNAL = -208,
        NDBERR_CONNBREAK = -209,
        NDBERR_EXPRESSIONERR = -210,
        NDBERR_APINOTSUPPORT = -211,
        NDBERR_NOTCONNECT = -212,
        NDBERR_CANTGETNAPLIST = -213,
        NDBERR_ALREADYDONE = -214,
        NDBERR_OUTOFRANGE = -215,
        NDBERR_NDBINTERNAL = -216,
        NDBERR_NOENTITLE = -217,
        NDBERR_NOMATCH = -218,
        NDBERR_RESYNC = -219,

        /// <summary>
        /// Codes -231 to -238 are consecutive, eight in all.
        /// </summary>
        NAPERR_MISSINGFIELD = -231,
        NAPERR_UNKNOWMSG = -232,
        NAPERR_LICEXPIRE = -233,
        NAPERR_ALREADYDONE = -234,
        NAPERR_CANTGETNAME = -235,
        NAPERR_OUTOFTIMERANGE = -236,
        NAPERR_PARAMERROR = -237,
        NAPERR_RESOURCEFULL = -238,

        // NAP API Error
        NAPAPI_INVALID_PROTOCOL = -251,
        /// <summary>
        /// API codes run consecutively from -251 to -264.
        /// </summary>
        NAPAPI_NOT_CONNECTED = -252,
        NAPAPI_ALREADY_CONNECTED = -253,
        NAPAPI_INPROGRESS = -254,
        NAPAPI_NOT_ENOUGH_MEMORY = -255,
        NAPAPI_INVALID_WINDOW_ID = -256,
        NAPAPI_INVALID_WINDOW_TYPE = -257,
        NAPAPI_TOO_MANY_WINDOWS = -258,
        NAPAPI_ALREADY_OPEN_WINDOW = -259,
        NAPAPI_INVALID_EXPRESSION = -260,
        NAPAPI_ALREADY_REGISTER = -261,
        NAPAPI_NOT_REGISTER = -262,
        NAPAPI_NOT_ATTACHED = -263,
        NAPAPI_INVALID_NAPCLASS = -264
    }

}
