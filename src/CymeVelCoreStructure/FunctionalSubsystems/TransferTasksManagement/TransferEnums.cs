namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// State of a transfer task.
    /// </summary>
    public enum TransferStatus
    {
        Waiting,
        Running,
        Finished,
        FINISHED = Finished,
        FailedTransferred,
        CANCELED
    }

    /// <summary>
    /// Where a transfer task sends its file.
    /// </summary>
    public enum TransferAction
    {
        Disk,
        ToSelectedRA
    }

    /// <summary>
    /// Severity of a transfer group log event.
    /// </summary>
    public enum LogEventType
    {
        WARNING,
        Warning = WARNING,
        ERROR
    }

    /// <summary>
    /// Kinds of transfer group log events.
    /// </summary>
    public enum TransferEventIds
    {
        EngineHasZIPTroubles,
        TransferOmitted
    }
}
