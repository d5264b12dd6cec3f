using System;

namespace Utils.Chronic
{
    /// <summary>
    /// Background work that a <see cref="ChronRunner"/> runs at its first time and then every interval.
    /// </summary>
    public abstract class ChronServant
    {
        protected ChronServant(DateTime firstTime, TimeSpan interval, ChronType type, ServantRestDelayStrategy restDelayStrategy, string name)
        {
            FirstTime = firstTime;
            Interval = interval;
            Name = name;
        }

        public DateTime FirstTime { get; private set; }

        public TimeSpan Interval { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Does the work once.
        /// </summary>
        public abstract void Serve();

        /// <summary>
        /// Handles an exception thrown by <see cref="Serve"/>.
        /// </summary>
        protected virtual void HandleException(Exception e)
        {
            Logger.WriteException(e);
        }

        internal void Run()
        {
            try
            {
                Serve();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
    }
}
