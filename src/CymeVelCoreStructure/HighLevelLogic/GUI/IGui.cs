using System;

namespace CymeVelCoreStructure.HighLevelLogic.GUI
{
    /// <summary>
    /// User interface that collects the errors of background work.
    /// </summary>
    public interface IGui
    {
        /// <summary>
        /// Shows an error of background work.
        /// </summary>
        void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem);

        /// <summary>
        /// Clears the shown errors of the given exception type: the operation succeeded since.
        /// </summary>
        void PostExceptionNotRaised(Type exceptionType);
    }
}
