using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelRemoteActions;
using Utils;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// The transfer queue: one worker thread runs the queued tasks in order.
    /// </summary>
    public sealed class TransferTasksManager : ITransferTasksManager
    {
        private readonly ICrashRecoveryManager _crashRecoveryManager;
        private readonly IRSyncConnector _connector;
        private readonly IActionsAbstractFactory _actionsFactory;
        private readonly BlockingCollection<KeyValuePair<ITransferTask, ICrashRecoveryInfoHandle>> _queue =
            new BlockingCollection<KeyValuePair<ITransferTask, ICrashRecoveryInfoHandle>>();
        private readonly List<ITransferTask> _active = new List<ITransferTask>();

        public TransferTasksManager(ICrashRecoveryManager crashRecoveryManager, IRSyncConnector connector, IActionsAbstractFactory actionsFactory)
        {
            _crashRecoveryManager = crashRecoveryManager;
            _connector = connector;
            _actionsFactory = actionsFactory;
            Thread worker = new Thread(Work);
            worker.IsBackground = true;
            worker.Start();
        }

        public ITransferToken GetUploadToken()
        {
            return new TransferToken();
        }

        public bool AddToQueue(ITransferTask task)
        {
            ICrashRecoveryInfoHandle handle = _crashRecoveryManager.Register(task.CreateNewRecoveryInfo());
            if (AddToQueue(task, null, handle))
            {
                return true;
            }
            handle.Remove();
            return false;
        }

        public bool AddToQueue(ITransferTask task, ICrashRecoveryInfo info, ICrashRecoveryInfoHandle handle)
        {
            lock (_active)
            {
                if (_active.Exists(t => t.LocalPath.FullPath == task.LocalPath.FullPath))
                {
                    return false;
                }
                _active.Add(task);
            }
            _queue.Add(new KeyValuePair<ITransferTask, ICrashRecoveryInfoHandle>(task, handle));
            return true;
        }

        /// <summary>
        /// Blocks until every queued task has ended.
        /// </summary>
        public void WaitUntilEmpty()
        {
            lock (_active)
            {
                while (_active.Count > 0)
                {
                    Monitor.Wait(_active);
                }
            }
        }

        private void Work()
        {
            foreach (KeyValuePair<ITransferTask, ICrashRecoveryInfoHandle> entry in _queue.GetConsumingEnumerable())
            {
                lock (_crashRecoveryManager)
                {
                    try
                    {
                        ICrashRecoveryInfo retryInfo = entry.Key.Run(_connector, _actionsFactory);
                        if (retryInfo != null)
                        {
                            _crashRecoveryManager.Register(retryInfo);
                        }
                        entry.Value.Remove();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteException(ex);
                    }
                }
                lock (_active)
                {
                    _active.Remove(entry.Key);
                    Monitor.PulseAll(_active);
                }
            }
        }

        /// <summary>
        /// An upload token; holding it has no effect on the queue.
        /// </summary>
        private sealed class TransferToken : ITransferToken
        {
            public void Dispose()
            {
            }
        }
    }
}
