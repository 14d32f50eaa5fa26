/*
 * Event data carrying one message text, which is null until set.
 */
using System;

namespace SelreVel.Charts.ViewModels
{
    public class AlertMessageBoxArgs : EventArgs
    {
        #region Fields

        public string Message;

        #endregion
    }
}
