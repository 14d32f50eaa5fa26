using System;

namespace BrareLor
{
    public class LoginResponse : BaseAspenMessage
    {
        public int ErrorCode;
        public string ErrorMessage; //this used if no valid ErrorCode and a message need to be send for display/etc
        public UInt32 FeatureBits;
        public string Profile;
    }
}
