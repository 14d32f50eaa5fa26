namespace NORRORIX.Threading
{
    /// <summary>
    /// This interface is used to get the result from the work item or from the 
    /// work items group.
    /// It is implemented in the WorkItemResult and in the WorkItemGroupResult classes.
    /// </summary>
    public interface IWaitableResult
    {
        /// <summary>
        /// Get the work item result
        /// </summary>
        /// <remarks>
        /// If the work item didn't complete yet then the result's thread will join 
        /// the caller thread.
        /// </remarks>
        /// <returns></returns>
        IWorkItemResult GetWorkItemResult();
 
        /// <summary>
        /// Get the work item result
        /// </summary>
        /// <remarks>
        /// If the work item didn't complete yet then the result's thread will join 
        /// the caller thread.
        /// </remarks>
        /// <returns></returns>
        IWorkItemResult<TResult> GetWorkItemResultT<TResult>();
   }
}
