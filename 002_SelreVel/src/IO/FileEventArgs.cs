/*
 * Carries the outcome of a remote IO operation: a result, an error and a user state object, all
 * fixed at construction and read-only afterwards.
 */
using System;

namespace SelreVel.IO
{
    ///<summary>
    /// Event arguments for Remote IO operations
    ///</summary>
    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(object result, Exception error, object state)
        {
            Result = result;
            Error = error;
            UserState = state;
        }

        public Exception Error { get; private set; }

        public object Result { get; private set; }

        public object UserState { get; private set; }
    }

}
