/*
 * Holds one static DelegateQueue named StudyCache, at normal thread priority, that code in the
 * same assembly can reach.
 */
using SelreVel.Core.API.Util;
using System.Threading;

namespace SelreVel.Studies
{
    public class StudyCacheManager
    {
        private static readonly DelegateQueue studyDelegateQueue = new DelegateQueue("StudyCache", ThreadPriority.Normal);

        internal static DelegateQueue StudyDelegateQueue
        {
            get { return studyDelegateQueue; }
        }
    }
}
