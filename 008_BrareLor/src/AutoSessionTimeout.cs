using System;

namespace BrareLor
{
    /// <summary>
    /// Session timeout settings; the Timeout value is read only when IsAuto is false.
    /// </summary>
    public class AutoSessionTimeout : BaseAspenMessage      //CSAMsgAutoSessionTimeout
    {
        //CSAMsgAutoSessionTimeout.IsAuto	Boolean  (True = Auto, False = Fix)
        public Boolean IsAuto;
        //CSAMsgAutoSessionTimeout.Timeout  Int32   (Based on Minute and Auto is always False)
        public Int32 Timeout;
        //CSAMsgAutoSessionTimeout.IsExpire Boolean (Default is True)
        public Boolean isExpire;
    }
}
