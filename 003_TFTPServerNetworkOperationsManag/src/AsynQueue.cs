/*
 * Runs a callback for each queued item on a thread-pool thread, in FIFO order and one item at a
 * time. Enqueue adds under _enqueueLocker and schedules a drain worker only when the queue was
 * empty before the add. The worker dequeues under that lock but calls the delegate outside it, so
 * producers never wait for a callback. _locker keeps a second worker, scheduled while the first is
 * still inside a callback, from running the delegate at the same time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace TFTPServer.NetworkOperationsManager
{
    public class AsynQueue<T>
    {
        public delegate void DataDelegate(AsynQueue<T> sender, T data);
        private readonly Queue<T> _queue;
        private readonly DataDelegate _delegate;

        private readonly object _enqueueLocker = new object();
        private readonly object _locker = new object();

        public AsynQueue(DataDelegate dataDelegate)
        {
            _queue = new Queue<T>();
            _delegate = dataDelegate;
        }

        private void WaitCallback(object state)
        {

            lock (_locker)
            {
                var isEnd = false;
                var data = default(T);
                while (!isEnd)
                {
                    lock (_enqueueLocker)
                    {
                        // The loop ends only when the queue is empty, so items added while a
                        // callback runs are picked up by this same loop.
                        if (_queue.Count == 0)
                        {
                            isEnd = true;
                        }
                        else
                            data = _queue.Dequeue();
                    }
                    if (!isEnd)
                    {
                        try
                        {
                            _delegate(this, data);
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.Message);
                        }
                    }
                }
            }
        }

        public void Enqueue(T data)
        {
            var intLocked = false;
            lock (_enqueueLocker)
            {
                intLocked = _queue.Count == 0;
                _queue.Enqueue(data);
            }

            if (intLocked)
                ThreadPool.QueueUserWorkItem(WaitCallback);
        }
    }
}
