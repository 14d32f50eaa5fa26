namespace NORRORIX.Threading
{
	/// <summary>
	/// A delegate to call when a work items group becomes idle.
	/// </summary>
	/// <remarks>
	/// This method is called from the SmartThreadPool threads. Therefore it is best 
	/// to return as soon as possible.
	/// </remarks>
	/// <param name="workItemsGroup">The work items group that became idle</param>
	public delegate void WorkItemsGroupIdleHandler(IWorkItemsGroup workItemsGroup);
}
