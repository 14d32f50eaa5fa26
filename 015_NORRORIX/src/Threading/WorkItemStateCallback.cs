namespace NORRORIX.Threading
{
    /// <summary>
    /// A delegate raised when a work item changes state (started, completed).
    /// </summary>
    /// <param name="workItemResult">The result object of the work item</param>
    public delegate void WorkItemStateCallback(IWorkItemResult workItemResult);
}
