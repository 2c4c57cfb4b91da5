/*
 * Posts work to the UI thread's dispatcher queue, which App hands over at launch and forgets at exit.
 * Without a queue the work runs at once on the calling thread.
 */
using Microsoft.UI.Dispatching;
using System;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class UIHelper
    {
        private static DispatcherQueue _dispatcherQueue;

        public static void SetDispatcherQueue(DispatcherQueue dispatcherQueue)
        {
            _dispatcherQueue = dispatcherQueue;
        }

        public static void BeginInvokeOnUI(Action action)
        {
            var dispatcherQueue = _dispatcherQueue;
            if (dispatcherQueue == null)
            {
                action();
                return;
            }
            dispatcherQueue.TryEnqueue(() => action());
        }

        public static void ShutdownDispatcherQueue()
        {
            _dispatcherQueue = null;
        }
    }
}
