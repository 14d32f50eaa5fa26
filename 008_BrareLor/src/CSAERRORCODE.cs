/*
 * Error codes as short values: zero means no error, and each failure is negative, grouped into
 * ranges.
 */
namespace BrareLor
{
    //------------------------------------ CSA Error code --------------------------------------//
    public enum CSAERRORCODE : short
    {
        /// <summary>
        /// CSANOERROR and CSABASEERR share 0, so a value of 0 cast to this enum cannot tell them
        /// apart.
        /// </summary>
        CSANOERROR = 0,
        CSABASEERR = 0,

        // Socket & Connection based error code
        CSAEHALT = (-1),
        /// <summary>
        /// Connection failures run from -1 to -4.
        /// </summary>
        CSAEMAXCLIENT = (-2),
        CSAESERVICEDOWN = (-3),
        CSAESERVICENOTFOUND = (-4),

        // Port based error code
        CSAEMULTIPLEAPP = (-51),
        /// <summary>
        /// Port errors continue from -51 through -66 without a gap.
        /// </summary>
        CSAEINPROGRESS = (-52),
        CSAEISCONN = (-53),
        CSAENOTCONN = (-54),
        CSAENOBUFS = (-55),
        CSAESOCKET = (-56),
        CSAENOTINITIALISED = (-57), /* for Activate method */
        CSAEASYNCSELECT = (-58),    /* for Activate method */

        CSAEFAULT = (-59),
        CSAEINTR = (-60),
        CSAEHOSTNOTFOUND = (-61),
        CSAEREAD = (-62),
        CSAEWRITE = (-63),
        CSAESYSNOTREADY = (-64),
        CSAEINVALID = (-65),
        CSAECONN = (-66),

        // General error code
        CSAECOMMNOTFOUND = (-70),
        /// <summary>
        /// General errors span -70 to -79; -80 and -81 follow for open and close state.
        /// </summary>
        CSAEINVALIDCOMM = (-71),
        CSAEMAXCOMM = (-72),
        CSAEMAXSERVICE = (-73),
        CSAEBADSERVICE = (-74),
        CSAEBADARGS = (-75),
        CSAEBADSESSION = (-76),
        CSAECONNDOWN = (-77),

        CSAEVERSION = (-78),
        CSAEUNKNOWNCSA = (-79),

        /* Only for CSA_Open,CSA_Close,CSA_Addresses function */
        CSAEALREADYOPEN = (-80),
        CSAENOTOPEN = (-81),
    }
}
