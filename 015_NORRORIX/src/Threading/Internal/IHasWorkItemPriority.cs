namespace NORRORIX.Threading.Internal
{
    /// <summary>
    /// An item that carries a work item priority.
    /// </summary>
    public interface IHasWorkItemPriority
    {
        /// <summary>
        /// Returns the priority of the work item
        /// </summary>
        WorkItemPriority WorkItemPriority { get; }
    }
}
