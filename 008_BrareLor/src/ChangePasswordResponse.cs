/*
 * Reply to a password change: an Int32 ErrorCode with its ErrorMessage text.
 */
using System;

namespace BrareLor
{
    public class ChangePasswordResponse : BaseAspenMessage
    {
        public Int32 ErrorCode;
        public String ErrorMessage;
    }
}
