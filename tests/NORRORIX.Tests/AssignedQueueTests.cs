using System.Collections.Generic;
using System.Threading;
using NORRORIX.Threading;
using Xunit;

namespace NORRORIX.Tests
{
    public class AssignedQueueTests
    {
        [Fact]
        public void WorkQueuedOnAnAssignedQueueRunsInOrderOneAtATime()
        {
            IWorkItemsGroup wig = TheThreadPool.GetAssignedQueue();
            var order = new List<int>();
            int inFlight = 0, maxInFlight = 0;
            WorkItemCallback work = state =>
            {
                int now = Interlocked.Increment(ref inFlight);
                if (now > maxInFlight) maxInFlight = now;
                Thread.Sleep(2);
                lock (order) order.Add((int)state);
                Interlocked.Decrement(ref inFlight);
                return (int)state * 10;
            };

            IWorkItemResult last = null;
            for (int i = 0; i < 50; i++)
                last = wig.QueueWorkItem(work, i);

            Assert.Equal(490, last.GetResult(5000, false));
            Assert.Equal(1, maxInFlight);
            var expected = new List<int>();
            for (int i = 0; i < 50; i++) expected.Add(i);
            Assert.Equal(expected, order);
        }
    }
}
