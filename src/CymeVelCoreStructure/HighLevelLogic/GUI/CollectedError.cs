using System;

namespace CymeVelCoreStructure.HighLevelLogic.GUI
{
    /// <summary>
    /// An error posted to the user interface.
    /// </summary>
    public class CollectedError
    {
        /// <summary>
        /// Part of the program where an error arose.
        /// </summary>
        public enum Subsystem
        {
            Backup
        }

        public CollectedError(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
