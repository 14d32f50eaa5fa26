/*
 * Declares three sealed, serializable exception types that add no members, so callers can only
 * tell cancel, timeout and result failures apart by catching the specific type. Each forwards the
 * usual four constructors to Exception.
 */
namespace NORRORIX.Threading
{
    using System;
    using System.Runtime.Serialization;

    [Serializable()]
    public sealed class WorkItemCancelException : Exception
    {
        public WorkItemCancelException() : base() { }

        public WorkItemCancelException(string message) : base(message) { }

        public WorkItemCancelException(string message, Exception e) : base(message, e) { }

        /// <summary>
        /// Binary serialization calls this constructor to rebuild the exception from stored data.
        /// </summary>
        public WorkItemCancelException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
    }

    [Serializable()]
    public sealed class WorkItemTimeoutException : Exception
    {
        public WorkItemTimeoutException() : base() { }

        public WorkItemTimeoutException(string message) : base(message) { }

        public WorkItemTimeoutException(string message, Exception e) : base(message, e) { }

        /// <summary>
        /// Message and inner exception are the only data carried, as stored by the base class.
        /// </summary>
        public WorkItemTimeoutException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
    }

    [Serializable()]
    public sealed class WorkItemResultException : Exception
    {
        public WorkItemResultException() : base() { }

        public WorkItemResultException(string message) : base(message) { }

        public WorkItemResultException(string message, Exception e) : base(message, e) { }

        public WorkItemResultException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
    }
}
