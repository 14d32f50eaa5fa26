using System;

namespace SelreVel.Core.API.Util
{
    /// <summary>
    /// A disposable core object that can be asked whether it is already disposed. DelegateQueue
    /// skips the work queued for a sender once this is true.
    /// </summary>
    public interface IAspenDisposable : IDisposable
    {
        bool IsDisposed { get; }
    }
}
