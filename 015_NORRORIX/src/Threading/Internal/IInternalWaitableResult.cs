/*
 * Internal contract for objects that can hand back their work item result.
 */
namespace NORRORIX.Threading.Internal
{
    internal interface IInternalWaitableResult
    {
        IWorkItemResult GetWorkItemResult();
    }
}
