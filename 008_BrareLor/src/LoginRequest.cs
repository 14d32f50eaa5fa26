using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BrareLor
{
    public class LoginRequest : BaseAspenMessage
    {
        // Login name of the user.
        public string LoginName;

        // User's password.
        public string Password;

        //New Password.
        public string NewPassword;

        public PlatformInfo Platform;

        //Url of Web Socket Appliance;
        public String WSA_Url;

        public String Server_Url;

        public Dictionary<string, string> MetaData = null;
    }
}
