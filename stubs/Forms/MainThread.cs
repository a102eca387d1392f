// Stand-in for the Xamarin.Forms Android platform, which no one serves for this machine; no renderer.
// The main (UI) thread: one thread runs, in turn, what the app hands it (BeginInvokeOnMainThread,
// timers, taps) and, through its SynchronizationContext, what follows each await begun on it, as
// the Android looper does. A fault there is printed and the loop goes on.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Host
{
    static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Context context = new Context();
        static readonly Thread thread = new Thread(Loop) { IsBackground = true, Name = "main" };

        static MainThread() => thread.Start();

        public static bool IsMain => Thread.CurrentThread == thread;

        public static void Post(Action action) => queue.Add(action);

        // Runs f on the main thread and waits for it (at once when already there).
        public static T Run<T>(Func<T> f, int ms = Timeout.Infinite)
        {
            if (IsMain) return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (!done.Task.Wait(ms)) throw new TimeoutException("The main thread is busy.");
            return done.Task.GetAwaiter().GetResult();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.WriteLine("[main] " + e); }
            }
        }

        class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
