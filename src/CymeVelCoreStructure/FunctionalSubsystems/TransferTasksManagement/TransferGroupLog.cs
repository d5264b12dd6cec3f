using System;
using CymeVelCommon.Paths;
using Utils;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// The event log of a transfer group; it writes to the program's log.
    /// </summary>
    public sealed class TransferGroupLog
    {
        /// <summary>
        /// Logs an event with a message.
        /// </summary>
        public void Log(LogEventType type, TransferEventIds eventId, string message)
        {
            Logger.WriteText("{0} {1}: {2}", type, eventId, message);
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        public void Log(LogEventType type, Exception exception)
        {
            Logger.WriteText("{0}: {1}", type, exception);
        }

        /// <summary>
        /// Logs an event about a local file.
        /// </summary>
        public void Log(LogEventType type, CymeVelLocalPath path, TransferEventIds eventId, int code)
        {
            Logger.WriteText("{0} {1}: {2} ({3})", type, eventId, path.FullPath, code);
        }
    }
}
