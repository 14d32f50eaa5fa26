/*
 * Runs one background thread with its own WPF dispatcher and message loop, reached through a
 * singleton that is created with the type, so work can be posted to that thread.
 */
using System.Windows.Threading;
using System.Threading;

namespace SelreVel
{
    public class ThreadManager
    {
        private ThreadManager()
        {
            Thread t = new System.Threading.Thread(delegate()
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(
                    new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                dispatcher = Dispatcher.CurrentDispatcher;
                Dispatcher.Run();
            });
            // Being a background thread, the running message loop does not keep the process alive.
            t.IsBackground = true;
            t.Start();
        }

        public Dispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }
        }
        
        public static readonly ThreadManager Instance = new ThreadManager();
        private static Dispatcher dispatcher;
    }
}
