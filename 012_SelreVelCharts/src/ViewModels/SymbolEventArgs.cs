/*
 * Event data for a symbol: the symbol text, a message and an InstState value for the instrument's
 * state.
 */
using SelreVel.Core.API.Instruments;
using System;

namespace SelreVel.Charts.ViewModels
{
    public class SymbolEventArgs : EventArgs
    {
        #region Fields

        public string Symbol;
        public string Message;
        public InstState State;

        #endregion
    }
}
