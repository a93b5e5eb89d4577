using System.Diagnostics;
using System.Threading;
using GalaSoft.MvvmLight.Threading;
using TFTPServer.Foundation.BaseObjects;
using Xunit;

namespace TFTPServer.Tests
{
    public class DispatcherInvokerTests
    {
        [Fact]
        public void DispatcherWhoseThreadRunsNoLoop_IsNotWaitedOnForever()
        {
            // Like mono-service's main thread: alive and running, but pumping no dispatcher loop.
            bool stop = false;
            var thread = new Thread(() =>
            {
                DispatcherHelper.Initialize();
                while (!Volatile.Read(ref stop)) { }
            });
            thread.Start();
            Assert.True(TestEnvironment.WaitFor(() => DispatcherHelper.UIDispatcher != null && DispatcherHelper.UIDispatcher.Thread == thread));

            var collection = new DispatcheredObservableCollection<int>();
            int raisedOn = -1, raised = 0;
            collection.CollectionChanged += (s, e) => { raisedOn = Thread.CurrentThread.ManagedThreadId; raised++; };
            var watch = Stopwatch.StartNew();
            collection.Add(1);
            collection.Add(2);
            Volatile.Write(ref stop, true);
            thread.Join();

            Assert.Equal(Thread.CurrentThread.ManagedThreadId, raisedOn);
            Assert.Equal(2, raised);
            Assert.True(watch.ElapsedMilliseconds < 1900);
        }
    }
}
