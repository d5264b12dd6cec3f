using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CymeVel.SQLServerDatabaseBackup;
using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Factories;
using CymeVel.SQLServerDatabaseBackup.CrashRecovery.Infos;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using Utils;

namespace CrashRecovery
{
    /// <summary>
    /// Keeps each crash-recovery record as a BinaryFormatter file "id.cri" in a folder of the profile.
    /// </summary>
    public class CrashRecoveryManager : ICrashRecoveryManager
    {
        private const string Extension = ".cri";
        private readonly string folder;
        private readonly object registerLock = new object();
        private long lastId;
        private SQLServerBackupFeature feature;
        private ITransferTasksManager tasksManager;
        private IUploadTasksStatistics statistics;
        private ISourceAccessManager accessManager;
        private IUploadOverwriteDecisionProvider decisionProvider;

        /// <summary>
        /// Opens (or creates) the folder of the records.
        /// </summary>
        public CrashRecoveryManager(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            lastId = GetIds().DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Gives the parts the records need before they recover; call it after the feature's Initialize.
        /// </summary>
        public void Initialize(SQLServerBackupFeature feature, ITransferTasksManager tasksManager, IUploadTasksStatistics statistics,
            ISourceAccessManager accessManager, IUploadOverwriteDecisionProvider decisionProvider)
        {
            this.feature = feature;
            this.tasksManager = tasksManager;
            this.statistics = statistics;
            this.accessManager = accessManager;
            this.decisionProvider = decisionProvider;
        }

        /// <summary>
        /// Persists the record; the handle's Remove deletes it.
        /// </summary>
        public ICrashRecoveryInfoHandle Register(ICrashRecoveryInfo info)
        {
            lock (registerLock)
            {
                long id = ++lastId;
                string temporaryPath = Path.Combine(folder, id + ".tmp");
                using (FileStream stream = File.Create(temporaryPath))
                {
                    new BinaryFormatter().Serialize(stream, info);
                }
                File.Move(temporaryPath, GetPath(id));
                return new InfoHandle(GetPath(id));
            }
        }

        /// <summary>
        /// Lists the registered records with their ids, oldest first.
        /// </summary>
        public IEnumerable<Pair<ICrashRecoveryInfo, long>> GetInfoCollection()
        {
            var infos = new List<Pair<ICrashRecoveryInfo, long>>();
            foreach (long id in GetIds().OrderBy(x => x))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(GetPath(id)))
                    {
                        infos.Add(new Pair<ICrashRecoveryInfo, long>((ICrashRecoveryInfo)new BinaryFormatter().Deserialize(stream), id));
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (Exception e)
                {
                    Logger.WriteException(e);
                }
            }
            return infos;
        }

        /// <summary>
        /// Initializes and recovers every record of the given cycles; a record whose recovery throws stays for the next cycle.
        /// </summary>
        public void RunRecoveryCycle(CrashRecoveryCycleType cycleTypes)
        {
            // The transfer worker holds the same lock while a task runs, until its record is removed.
            lock (this)
            {
                foreach (Pair<ICrashRecoveryInfo, long> entry in GetInfoCollection())
                {
                    var attribute = (CrashRecoveryCycleAttribute)Attribute.GetCustomAttribute(entry.Key.GetType(), typeof(CrashRecoveryCycleAttribute));
                    if (attribute == null || (attribute.RecoveryCycleTypes & cycleTypes) == 0 || !File.Exists(GetPath(entry.Value)))
                        continue;
                    ITransferToken token = null;
                    try
                    {
                        var operationInfo = entry.Key as ISQLBackupOperationInfo;
                        if (operationInfo != null)
                            operationInfo.InitializeInfo(feature);
                        var uploadInfo = entry.Key as DatabaseBackupUploadTransferTaskRecoveryInfo;
                        if (uploadInfo != null)
                        {
                            token = tasksManager.GetUploadToken();
                            uploadInfo.Initialize(accessManager, feature.TasksFactory, tasksManager, decisionProvider, token, feature.BackupPerformer, feature, statistics);
                        }
                        ICrashRecoveryInfoHandle handle = new InfoHandle(GetPath(entry.Value));
                        if (entry.Key.Recover(handle) == BehaviourAfterRecovery.DestroyRecoveryInfo)
                            handle.Remove();
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                    }
                    finally
                    {
                        if (token != null)
                            token.Dispose();
                    }
                }
            }
        }

        private IEnumerable<long> GetIds()
        {
            return Directory.GetFiles(folder, "*" + Extension).Select(file => long.Parse(Path.GetFileNameWithoutExtension(file)));
        }

        private string GetPath(long id)
        {
            return Path.Combine(folder, id + Extension);
        }

        /// <summary>
        /// Handle of one record file.
        /// </summary>
        private sealed class InfoHandle : ICrashRecoveryInfoHandle
        {
            private readonly string path;

            public InfoHandle(string path)
            {
                this.path = path;
            }

            public void Remove()
            {
                File.Delete(path);
            }
        }
    }
}
