using System;

namespace SelreVel.Core.API.Util
{
    /// <summary>
    /// Exception class used to flag illegal parameter conditions.
    /// </summary>
    public class ArgException : ApplicationException
    {
        /// <summary>
        /// Derives from ApplicationException, so handlers catching ArgumentException do not catch
        /// it.
        /// </summary>
        public ArgException(String message) : base(message) { }

        public ArgException(String message, Exception inner) : base(message, inner) { }

    }
}
