using System;
using System.Threading;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace CymeVel.DatabaseCommon
{
    /// <summary>
    /// A local database whose write operations run one at a time under its write lock.
    /// </summary>
    public class LockableDatabase
    {
        private readonly object _writeLock = new object();

        /// <summary>
        /// Gets a write lock of the database, taken now or at the first operation performed with it.
        /// </summary>
        public IDatabaseLock GetDatabaseWriteLock(bool lockImmediately)
        {
            DatabaseLock databaseLock = new DatabaseLock(_writeLock);
            if (lockImmediately)
            {
                databaseLock.Acquire();
            }
            return databaseLock;
        }

        /// <summary>
        /// Performs a write operation under the given lock, or under the write lock if none is given.
        /// </summary>
        public T PerformDBWriteOperation<T>(IDatabaseLock databaseLock, Func<T> operation)
        {
            if (databaseLock != null)
            {
                ((DatabaseLock)databaseLock).Acquire();
                return operation();
            }
            lock (_writeLock)
            {
                return operation();
            }
        }

        /// <summary>
        /// Performs a write operation under the given lock, or under the write lock if none is given.
        /// </summary>
        public void PerformDBWriteOperation(IDatabaseLock databaseLock, Action operation)
        {
            PerformDBWriteOperation<object>(databaseLock, () =>
            {
                operation();
                return null;
            });
        }

        private sealed class DatabaseLock : IDatabaseLock
        {
            private readonly object _writeLock;
            private bool _held;

            public DatabaseLock(object writeLock)
            {
                _writeLock = writeLock;
            }

            public void Acquire()
            {
                if (!_held)
                {
                    Monitor.Enter(_writeLock);
                    _held = true;
                }
            }

            public void Release()
            {
                if (_held)
                {
                    _held = false;
                    Monitor.Exit(_writeLock);
                }
            }
        }
    }
}
