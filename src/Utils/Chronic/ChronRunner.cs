using System;
using System.Collections.Generic;
using System.Threading;

namespace Utils.Chronic
{
    /// <summary>
    /// Runs each servant on its own background thread at its first time and then every interval.
    /// </summary>
    public sealed class ChronRunner
    {
        private readonly ChronServant[] servants;
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);
        private readonly List<Thread> threads = new List<Thread>();

        public ChronRunner(params ChronServant[] servants)
        {
            this.servants = servants;
        }

        public void Start()
        {
            foreach (ChronServant servant in servants)
            {
                var thread = new Thread(() => Loop(servant)) { IsBackground = true, Name = servant.Name };
                threads.Add(thread);
                thread.Start();
            }
        }

        /// <summary>
        /// Stops the runner and waits for running servants to end.
        /// </summary>
        public void Stop()
        {
            stopped.Set();
            foreach (Thread thread in threads)
                thread.Join();
        }

        private void Loop(ChronServant servant)
        {
            TimeSpan delay = servant.FirstTime.ToUniversalTime() - DateTime.UtcNow;
            while (!stopped.WaitOne(delay < TimeSpan.Zero ? TimeSpan.Zero : delay))
            {
                servant.Run();
                delay = servant.Interval;
            }
        }
    }
}
