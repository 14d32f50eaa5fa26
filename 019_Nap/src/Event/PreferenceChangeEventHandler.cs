/*
 * Delegate signature for handlers of preference change events on a node.
 */
namespace Nap.Event
{
    public delegate void PreferenceChangeEventHandler(object sender, PreferenceChangeEventArgs args);
} //namespace Nap.Event
