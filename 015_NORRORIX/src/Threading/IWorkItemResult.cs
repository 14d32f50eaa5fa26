using System;
using System.Threading;

namespace NORRORIX.Threading
{
    /// <summary>
    /// The work item result with an object return value, as returned by
    /// IWorkItemsGroup.QueueWorkItem(WorkItemCallback, object).
    /// </summary>
    public interface IWorkItemResult : IWorkItemResult<object>
    {
    }

    /// <summary>
    /// IWorkItemResult interface is a part of the SmartThreadPool library.
    /// The IWorkItemResult interface is used for the caller thread to get the 
    /// return value of the work item, to check its state and to wait for the 
    /// completion of the work item.
    /// </summary>
    /// <typeparam name="TResult">The type of the return value of the work item</typeparam>
    public interface IWorkItemResult<TResult> : IWaitableResult
    {
        /// <summary>
        /// Get the result of the work item. 
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <returns>The result of the work item</returns>
        TResult GetResult();

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(int millisecondsTimeout, bool exitContext);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="timeout">Timeout in TimeSpan.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(TimeSpan timeout, bool exitContext);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="cancelWaitHandle">A cancel wait handle to interrupt the blocking if it still didn't run.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="timeout">Timeout in TimeSpan.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="cancelWaitHandle">A cancel wait handle to interrupt the blocking if it still didn't run.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle);

        /// <summary>
        /// Get the result of the work item. 
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="e">A reference to an exception. Its value is set if the work items 
        /// throws an uncought exception.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(out Exception e);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="e">A reference to an exception. Its value is set if the work items 
        /// throws an uncought exception.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(int millisecondsTimeout, bool exitContext, out Exception e);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="timeout">Timeout in TimeSpan.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="e">A reference to an exception. Its value is set if the work items 
        /// throws an uncought exception.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(TimeSpan timeout, bool exitContext, out Exception e);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="cancelWaitHandle">A cancel wait handle to interrupt the blocking if it still didn't run.</param>
        /// <param name="e">A reference to an exception. Its value is set if the work items 
        /// throws an uncought exception.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);

        /// <summary>
        /// Get the result of the work item.
        /// If the work item didn't run yet then the caller waits for the result in a blocking 
        /// mode.
        /// </summary>
        /// <param name="timeout">Timeout in TimeSpan.</param>
        /// <param name="exitContext">Exit synchronization domain for the context before the wait (if in a synchronized context).</param>
        /// <param name="cancelWaitHandle">A cancel wait handle to interrupt the blocking if it still didn't run.</param>
        /// <param name="e">A reference to an exception. Its value is set if the work items 
        /// throws an uncought exception.</param>
        /// <returns>The result of the work item</returns>
        TResult GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);

        /// <summary>
        /// Returns true when the work item has completed or canceled
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// Returns true when the work item has canceled
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// Returns the user state
        /// </summary>
        Object State { get; }

		/// <summary>
		/// Cancel the work item execution.
		/// If the work item is in the queue then it won't execute.
		/// If the work item was completed (or canceled) already then nothing happens and the method returns false.
		/// If the work item is in progress then it won't stop its execution.
		/// </summary>
		/// <returns>Returns true if the work item execution was stooped, otherwise false.</returns>
		bool Cancel();

        /// <summary>
        /// Cancel the work item execution.
        /// If the work item is in the queue then it won't execute.
        /// If the work item was completed (or canceled) already then nothing happens and the method returns false.
        /// If the work item is in progress then it will be aborted by Thread.Abort() to stop it's execution.
        /// </summary>
        /// <param name="abortExecution">If the execution is in progress then stop it by calling Thread.Abort.</param>
        /// <returns>Returns true if the work item execution was stooped, otherwise false.</returns>
        bool Cancel(bool abortExecution);

        /// <summary>
        /// Gets the work item priority
        /// </summary>
        WorkItemPriority WorkItemPriority { get; }

        /// <summary>
        /// Gets the work item result.
        /// If the work item didn't run yet then accessing this property might cause
        /// the current thread to be suspended until the result will be available.
        /// </summary>
        TResult Result { get; }

        /// <summary>
        /// Gets an exception if the work item caught one
        /// </summary>
        Object Exception { get; }
    }
}
