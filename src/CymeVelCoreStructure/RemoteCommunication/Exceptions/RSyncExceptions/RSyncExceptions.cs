using System;

namespace CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions
{
    /// <summary>
    /// The storage server knows no schedule of the given name.
    /// </summary>
    public class ScheduleNotFoundException : Exception
    {
        public ScheduleNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The storage server has no database backup record of the given id.
    /// </summary>
    public class DatabaseBackupInfoNotFoundException : Exception
    {
        public DatabaseBackupInfoNotFoundException(string message) : base(message)
        {
        }

        public DatabaseBackupInfoNotFoundException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }

    /// <summary>
    /// The file is locked on the storage server.
    /// </summary>
    public class FileLockedException : Exception
    {
        public FileLockedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The storage server failed to carry out a request.
    /// </summary>
    public class RSyncServerInternalException : Exception
    {
        public RSyncServerInternalException(string message) : base(message)
        {
        }

        public RSyncServerInternalException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
