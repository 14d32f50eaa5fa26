using System;

namespace BrareLor
{
    /// <summary>
    /// Each string is sent with a one-byte length prefix, so none can exceed 255 characters.
    /// </summary>
    public class ChangePasswordRequest : BaseAspenMessage
    {
        public String LoginName;    //1byte = (char) len + String
        public String Password;     //1byte = (char) len + String
        public String NewPassword;  //1byte = (char) len + String
    }
}
