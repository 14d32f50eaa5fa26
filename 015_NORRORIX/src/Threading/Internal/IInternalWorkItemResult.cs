/*
 * Internal events for work item start and completion, typed as WorkItemStateCallback.
 */
namespace NORRORIX.Threading.Internal
{
    internal interface IInternalWorkItemResult
    {
        event WorkItemStateCallback OnWorkItemStarted;
        event WorkItemStateCallback OnWorkItemCompleted;
    }
}
