using System;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;

namespace TFTPServer.Foundation.BaseObjects
{
    /// <summary>
    /// Runs an action on DispatcherHelper's UI dispatcher while that dispatcher's thread is
    /// running, and waits for it; else on the caller's thread. A dispatcher that leaves a queued
    /// action unrun for a second runs no loop (mono-service calls OnStart, and so
    /// DispatcherHelper.Initialize, on its main thread, which stays alive without one): it is not
    /// waited on again until it runs one.
    /// </summary>
    public static class DispatcherInvoker
    {
        private static Dispatcher _dispatcherWithoutLoop;

        public static void Invoke(Action action)
        {
            var dispatcher = DispatcherHelper.UIDispatcher;
            if (dispatcher == null || dispatcher == _dispatcherWithoutLoop || dispatcher.CheckAccess()
                || dispatcher.Thread.ThreadState != ThreadState.Running)
            {
                action();
                return;
            }

            // Whichever side claims the action first runs it: the dispatcher, or the caller after a
            // second; a dispatcher that runs it late does run a loop and is waited on again.
            var done = new ManualResetEvent(false);
            int claimed = 0;
            dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
            {
                _dispatcherWithoutLoop = null;
                if (Interlocked.Exchange(ref claimed, 1) == 0)
                {
                    action();
                    done.Set();
                }
            }));
            if (!done.WaitOne(1000) && Interlocked.Exchange(ref claimed, 1) == 0)
            {
                _dispatcherWithoutLoop = dispatcher;
                action();
            }
        }
    }
}
