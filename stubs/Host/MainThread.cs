// Stand-in for the phone's UI thread: one thread that runs the queued work in order; awaits that
// start on it continue on it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Jalvalia.Stubs;

namespace Jalvalia.Host
{
    public sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state) => Invoke(() => callback(state));

        public void Post(Action action) => queue.Add(action);

        /// <summary>
        /// Runs the function on this thread and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var result = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Prompt.Show("[crash] " + e); }
            }
        }
    }
}
