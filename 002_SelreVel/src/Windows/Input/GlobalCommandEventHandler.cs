/*
 * Signature for handlers that receive a sender and GlobalCommandEventArgs.
 */
namespace SelreVel.Windows.Input
{
    public delegate void GlobalCommandEventHandler(object sender, GlobalCommandEventArgs e);
}
