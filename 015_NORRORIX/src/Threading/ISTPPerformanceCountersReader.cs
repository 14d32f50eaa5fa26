/*
 * Read-only counters for threads in use, active threads, and work items queued and processed.
 */
namespace NORRORIX.Threading
{
    public interface ISTPPerformanceCountersReader
    {
        long InUseThreads { get; }
        long ActiveThreads { get; }
        long WorkItemsQueued { get; }
        long WorkItemsProcessed { get; }
    }
}
