// Stands in for the phone's UI thread (Android's main looper): one thread that runs posted work in
// order under its own SynchronizationContext, and tells when the app has gone quiet.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PelmeLin.Phone
{
    public sealed class Loop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Run, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread;
        private int pending, operations;
        internal int Http;

        /// <summary>Called on the loop with what a work item threw.</summary>
        public Action<Exception> Crashed;

        /// <summary>Called on the loop after each work item.</summary>
        public Action AfterEach;

        public Loop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool OnLoop => Thread.CurrentThread == thread;

        /// <summary>Queued or running work, async-void operations not yet finished, requests in flight.</summary>
        public bool Busy(bool dialogShown) => Volatile.Read(ref pending) > 0 || Volatile.Read(ref Http) > 0 || (Volatile.Read(ref operations) > 0 && !dialogShown);

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            try { queue.Add((d, state)); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref pending); } // stopped
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OnLoop) d(state);
            else Invoke(() => d(state), Timeout.InfiniteTimeSpan);
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs action on the loop and waits for it; false when the loop did not get to it in time.</summary>
        public bool Invoke(Action action, TimeSpan timeout)
        {
            if (OnLoop) { action(); return true; }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { action(); } finally { done.Set(); } }, null);
            return done.Wait(timeout);
        }

        public void Stop()
        {
            queue.CompleteAdding();
            if (!OnLoop) thread.Join(2000);
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (run, state) in queue.GetConsumingEnumerable())
            {
                try { run(state); AfterEach?.Invoke(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                Interlocked.Decrement(ref pending);
            }
        }
    }

    /// <summary>Counts the HTTP requests in flight of each phone's loop (HttpClient's diagnostic events).</summary>
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly ConcurrentDictionary<object, Loop> inFlight = new ConcurrentDictionary<object, Loop>();
        private static int installed;

        public static void Install()
        {
            if (Interlocked.Exchange(ref installed, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            var request = e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value);
            if (request == null)
                return;
            if (e.Key == "System.Net.Http.HttpRequestOut.Start" && Phone.Current?.Loop is Loop loop && inFlight.TryAdd(request, loop))
                Interlocked.Increment(ref loop.Http);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop" && inFlight.TryRemove(request, out var owner))
                Interlocked.Decrement(ref owner.Http);
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
