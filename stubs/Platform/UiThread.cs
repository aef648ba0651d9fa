// Part of the phone platform stand-in: the app's one main thread, running posted work in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace HDWallpaper.Platform
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        /// <summary>
        /// Runs whenever the queue has been worked through, as a screen refresh would.
        /// </summary>
        public Action Idle { get; set; }

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        /// <summary>
        /// Runs the function on this thread and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                var action = queue.Take();
                try
                {
                    action();
                    if (queue.Count == 0)
                    {
                        Idle?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    // An app on the device would crash here; the stand-in reports it and goes on.
                    Console.Error.WriteLine("unhandled: " + ex);
                }
            }
        }
    }
}
