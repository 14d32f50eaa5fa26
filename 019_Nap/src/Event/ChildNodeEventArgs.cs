/*
 * Event data carrying the single child node that was added or removed. The node is fixed at
 * construction and exposed read-only.
 */
using System;


namespace Nap.Event
{
    public class ChildNodeEventArgs : EventArgs
    {
        private readonly IPreferencesNode childNode;

        public IPreferencesNode ChildNode
        {
            get { return childNode; }
        }


        public ChildNodeEventArgs(IPreferencesNode changedChildNode)
        {
            this.childNode = changedChildNode;
        }
    }
}
