using System;

namespace CymeVel.SQLServerDatabaseBackup.Exceptions
{
    /// <summary>
    /// A failure of the SQL Server database backup feature.
    /// </summary>
    [Serializable]
    public class SQLServerBackupException : Exception
    {
        public SQLServerBackupException()
        {
        }

        public SQLServerBackupException(string message) : base(message)
        {
        }

        public SQLServerBackupException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A differential backup is not possible: the last full backup is not the one the task knows.
    /// </summary>
    [Serializable]
    public class DifferentialBackupFailedException : SQLServerBackupException
    {
        public DifferentialBackupFailedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The SQL server cannot be reached or refused the login.
    /// </summary>
    [Serializable]
    public class ServerConectionFailedException : SQLServerBackupException
    {
        public ServerConectionFailedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A database backup element was not found.
    /// </summary>
    [Serializable]
    public class ElementNotFoundException : CymeVel.DatabaseCommon.ElementNotFoundException
    {
        public ElementNotFoundException(string message) : base(message)
        {
        }
    }
}
