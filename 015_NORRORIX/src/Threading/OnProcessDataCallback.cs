/*
 * Callback that receives one untyped object and returns nothing.
 */
namespace NORRORIX.Threading
{
    public delegate void OnProcessDataCallback(object obj);
}
