namespace NORRORIX.Threading
{
    /// <summary>
    /// Priority of the work item
    /// </summary>
    public enum WorkItemPriority
    {
        /// <summary>
        /// Declared from lowest to highest, so a larger underlying value means a higher priority.
        /// </summary>
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest,
    }
}
