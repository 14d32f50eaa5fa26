/*
 * Delegate signature for handlers of child node added or removed events.
 */
namespace Nap.Event
{
    public delegate void ChildNodeEventHandler(object sender, ChildNodeEventArgs args);
} //namespace Nap.Event
