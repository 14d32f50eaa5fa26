using System;

namespace NORRORIX.Threading
{
    /// <summary>
    /// Use this enumerator in methods that queues a work item
    /// to indicate when the PostExecute delegate will be called 
    /// </summary>
    [Flags]
    public enum CallToPostExecute
    {
        /// <summary>
        /// Never call to the PostExecute delegate 
        /// </summary>
        Never = 0x00,

        /// <summary>
        /// Call to the PostExecute delegate when the work item 
        /// is canceled
        /// </summary>
        WhenWorkItemCanceled = 0x01,

        /// <summary>
        /// Call to the PostExecute delegate when the work item 
        /// completes and it wasn't canceled
        /// </summary>
        WhenWorkItemNotCanceled = 0x02,

        /// <summary>
        /// Always call to the PostExecute delegate, whether the work item 
        /// completes or is canceled
        /// </summary>
        Always = WhenWorkItemCanceled | WhenWorkItemNotCanceled 
    }
}
