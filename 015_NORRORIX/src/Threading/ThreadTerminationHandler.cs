namespace NORRORIX.Threading
{
    /// <summary>
    /// A delegate to call when a thread is about to exit, after it
    /// is no longer required.
    /// </summary>
    public delegate void ThreadTerminationHandler();
}
