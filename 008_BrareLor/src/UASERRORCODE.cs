/*
 * User authentication errors as shorts: 0 for none, and failures from -100 to -117.
 */
namespace BrareLor
{
    public enum UASERRORCODE : short
    {
        UASNOERROR = 0,
        /// <summary>
        /// Equal to UASEUNKNOWNUSER at -100, so those two names share one value.
        /// </summary>
        UASBASEERR = -100,
        // IUserAuthError
        UASEUNKNOWNUSER = -100,
        UASEBADPASSWD = -101,
        UASEMAXUSER = -102,
        UASEMAXLOGIN = -103,
        UASEEXPIRED = -104,
        UASEBUSY = -105,
        UASEUPDATEINFO = -106,
        UASECHKUSER = -107,
        UASENOBUFS = -108,
        UASEKILLED = -109,

        UASEMAXTIMEQUOTA = -110,
        /// <summary>
        /// Shares -110 with UASEMAXTIMEQUOTA; a cast cannot tell the two apart.
        /// </summary>
        UASENOTLOGIN = -110,
        UASEALREADYLOGIN = -111,
        UASEBADINFO = -112,

        UASEADDUSER = -113,
        UASEDELUSER = -114,
        UASEMODUSER = -115,
        UASEPERMISSION = -116,

        UASEFILE = -117,
    }
}
