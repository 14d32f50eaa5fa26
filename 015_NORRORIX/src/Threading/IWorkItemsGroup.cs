namespace NORRORIX.Threading
{
    /// <summary>
    /// A group of work items that share a queue: with a concurrency of one its items
    /// run in the order they were queued, one at a time.
    /// </summary>
    public interface IWorkItemsGroup
    {
        /// <summary>
        /// Queue a work item
        /// </summary>
        /// <param name="callback">A callback to execute</param>
        /// <param name="state">The context object of the work item, passed to the callback</param>
        /// <returns>Returns a work item result</returns>
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state);
    }
}
