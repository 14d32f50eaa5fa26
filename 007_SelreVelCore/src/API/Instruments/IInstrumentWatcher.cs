using System.Collections;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// Told of an instrument's changes (InstrumentHandler, Continuation): BaseInst queues
    /// InstrumentChangedDelegate on OwnQueue, or on the core queue when OwnQueue is null.
    /// </summary>
    internal interface IInstrumentWatcher
    {
        DQDelegate InstrumentChangedDelegate { get; }
        DelegateQueue OwnQueue { get; }
        BitArray GetInstFieldsBitArray(int instId);
    }

    /// <summary>The instrument handler as a QMacro sees it.</summary>
    internal interface InstrumentHandlerI
    {
        DQDelegate QMacroChangedDelegate { get; }
        bool PresumeRealTime();
    }

    public delegate void InstEventHandler(object sender, InstEventArgs e);

    public delegate void QMacroEventHandler(object sender, QMacroEventArgs e);
}
