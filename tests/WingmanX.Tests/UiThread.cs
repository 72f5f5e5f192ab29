/*
 * Gives tests a single UI thread: a background thread installs this object as its
 * SynchronizationContext and runs queued actions one at a time, in order. Work posted by the code
 * under test, Invoke calls from other threads and the test's own Run calls all share that queue.
 * The constructor calls ResetApp to clear static app state, and Dispose stops the queue. The
 * assembly attribute keeps tests serial because that state is static.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using BluetoothLE.Simulation;
using WingmanX.Models;
using WingmanX.Models.CLink.Packets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WingmanX.Tests
{
    /// <summary>
    /// A UI thread for tests of the shared layer: one thread with a queue and its SynchronizationContext,
    /// as the app has on Android. The test's code runs on it through Run and WaitFor.
    /// </summary>
    sealed class UiThread : SynchronizationContext, IUIActionInvoker, IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        /// <summary>
        /// Holds the first exception thrown by a posted action. It is never cleared, so once it is
        /// set every later Run throws it.
        /// </summary>
        private Exception failure;

        public UiThread()
        {
            ResetApp();
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                // Blocks while the queue is empty, and ends once CompleteAdding has been called
                // and the queue is drained.
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { failure = failure ?? e; }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        // the app's singletons and the recorders in range start anew for every test
        public static void ResetApp()
        {
            RecorderRange.Clear();
            RecorderRange.BluetoothEnabled = true;
            // Sets the static backing field of the Instance property to null through reflection,
            // so no instance from the previous test remains.
            typeof(AppState).GetField("<Instance>k__BackingField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(DeviceConnection).GetField("<Instance>k__BackingField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(CLinkPacket).GetField("ChannelLinkingChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public void Invoke(Action action)
        {
            // On the UI thread the action runs at once. From any other thread it is queued, and
            // the caller does not wait for it.
            if (Thread.CurrentThread == thread) action();
            else Enqueue(action);
        }

        // after the test, what is still running (timers, the adapter) posts into nothing
        private void Enqueue(Action action)
        {
            try { queue.Add(action); }
            catch (InvalidOperationException) { }
        }

        public T Run<T>(Func<T> func)
        {
            var result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                // Run must be called from another thread: on the UI thread, this Wait would block
                // the only thread that could run the action.
                done.Wait();
            }
            if (error != null) throw new Exception("on the UI thread", error);
            // The action's own exception is reported first. Otherwise, failure reports an error
            // from posted work that ran earlier.
            if (failure != null) throw new Exception("on the UI thread", failure);
        }

        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                // Each check runs on the UI thread. With the default 10000 ms and 20 ms sleeps,
                // that is at most about 500 checks before returning false.
                if (Run(condition)) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        public void Dispose()
        {
            // Lets the thread finish what is already queued and exit. Later Enqueue calls are
            // dropped, but Run would throw from queue.Add.
            queue.CompleteAdding();
            RecorderRange.Clear();
        }
    }
}
