using System;
using System.IO;
using System.Linq;
using CrashRecovery;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.Configuration;
using CymeVelCoreStructure.CrashRecovery;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelCoreStructure.TaskScheduler;
using CymeVelRemoteActions;
using CymeVelRemoteActions.Utils;
using DatabaseCommonTools;
using Utils;
using Utils.Chronic;

namespace CymeVel.SQLServerDatabaseBackup
{
    /// <summary>
    /// The start of the back end: creates the parts of a profile, sets them going and takes typed commands.
    /// </summary>
    public sealed class Program : IDisposable
    {
        private static readonly TimeSpan RetryInterval = TimeSpan.FromMinutes(1);
        private readonly TransferTasksManager tasksManager;
        private readonly ChronRunner chronRunner;

        /// <summary>
        /// Creates every part of the profile, hands them to the feature and starts the background servants.
        /// </summary>
        public Program(string profileFolder, string storageHost, int storagePort, string sid)
        {
            string temporaryPath = Path.Combine(profileFolder, "Temp");
            Directory.CreateDirectory(temporaryPath);
            Logger.Init(Path.Combine(profileFolder, "backend.log"));
            var profile = new ProfileConfiguration(temporaryPath, "/SQL Server Backups");
            var userContext = new LoggedUserContext(sid);
            var gui = new ConsoleGuiDispatcher();
            var connector = new RSyncConnector(storageHost, storagePort);
            var decorators = new StreamDecoratorProviderFactory(Path.Combine(profileFolder, "profile.key"));
            var compression = new PackageCompressionFeature();
            var actionsFactory = new ActionsAbstractFactory(userContext, decorators, compression);
            CrashRecoveryManager = new CrashRecoveryManager(Path.Combine(profileFolder, "CrashRecovery"));
            tasksManager = new TransferTasksManager(CrashRecoveryManager, connector, actionsFactory);
            RetryManager = new InternetConnectionChronServant(CrashRecoveryManager, RetryInterval);
            var synchronizationDatabase = new SynchronizationDatabase(Path.Combine(profileFolder, "synchronization.db"));
            var statistics = new UploadTasksStatistics();
            var accessManager = new LocalSourceAccessManager();
            var smoWrapperFactory = new SmoWrapperFactory();
            string configurationPath = Path.Combine(profileFolder, "databasebackup.db");
            Feature = new SQLServerBackupFeature(true);
            Feature.Initialize(new LocalDatabaseCreationHandle(configurationPath, DatabaseBackupSchema.CreationScript), new SQLiteConnectionProvider(configurationPath),
                new LocalDatabaseCreationHandle(Path.Combine(profileFolder, "legacy.db"), null), tasksManager, actionsFactory, RetryManager,
                new UserQueriesFacade(connector, userContext), synchronizationDatabase, decorators, synchronizationDatabase, gui, connector,
                CrashRecoveryManager, compression, new Scheduler(synchronizationDatabase, connector, userContext), profile, sid, statistics,
                accessManager, new CredentialsStore(Path.Combine(profileFolder, "credentials.db")), smoWrapperFactory, userContext);
            smoWrapperFactory.Initialize();
            new SQLServerBackupMigration(Feature.BackupConfiguration, profile, synchronizationDatabase).Migrate();
            CrashRecoveryManager.Initialize(Feature, tasksManager, statistics, accessManager, new UploadOverwriteDecisionProvider(gui));
            CrashRecoveryManager.RunRecoveryCycle(CrashRecoveryCycleType.KindOfUserAction | CrashRecoveryCycleType.DatabaseBackups);
            WaitForUploads();
            chronRunner = new ChronRunner(Feature.BackgroundTask, RetryManager);
            chronRunner.Start();
        }

        /// <summary>
        /// The feature that every command calls.
        /// </summary>
        public SQLServerBackupFeature Feature { get; private set; }

        internal CrashRecoveryManager CrashRecoveryManager { get; private set; }

        internal InternetConnectionChronServant RetryManager { get; private set; }

        /// <summary>
        /// Waits for the transfer queue to empty.
        /// </summary>
        public void WaitForUploads()
        {
            tasksManager.WaitUntilEmpty();
        }

        public void Dispose()
        {
            chronRunner.Stop();
            Feature.Dispose();
        }

        public static int Main(string[] args)
        {
            string profile = Environment.GetEnvironmentVariable("CYMEVEL_PROFILE");
            string host = Environment.GetEnvironmentVariable("CYMEVEL_STORAGE_HOST");
            string port = Environment.GetEnvironmentVariable("CYMEVEL_STORAGE_PORT");
            string sid = Environment.GetEnvironmentVariable("CYMEVEL_SID");
            if (profile == null || host == null || port == null || sid == null)
            {
                Console.Error.WriteLine("Set CYMEVEL_PROFILE, CYMEVEL_STORAGE_HOST, CYMEVEL_STORAGE_PORT and CYMEVEL_SID.");
                return 1;
            }
            Logger.Echo = Console.Out;
            using (var program = new Program(profile, host, int.Parse(port), sid))
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    try
                    {
                        program.Execute(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), Console.Out);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }
                program.WaitForUploads();
            }
            return 0;
        }

        /// <summary>
        /// Runs one typed command: its name, then its arguments.
        /// </summary>
        public void Execute(string[] words, TextWriter output)
        {
            if (words.Length == 0)
                return;
            GuiProviderContext guiCtx = GuiProviderContext.InteractiveGui;
            switch (words[0])
            {
                case "servers":
                    foreach (string server in Feature.SQLServerInfo.GetServers())
                        output.WriteLine(server);
                    break;
                case "databases":
                    var databases = words.Length > 3 ? Feature.SQLServerInfo.GetDatabases(words[1], words[2], words[3]) : Feature.SQLServerInfo.GetDatabases(words[1]);
                    foreach (DatabaseEntry database in databases)
                        output.WriteLine(database.DatabaseName);
                    break;
                case "add":
                    bool sqlLogin = words.Length > 9;
                    Feature.AddNewDatabaseBackupTask(words[2], new NewDBBackupParams(words[1], uint.Parse(words[4]),
                        sqlLogin ? AuthenticationType.SQLAuthentication : AuthenticationType.WindowsIntegrated, sqlLogin ? words[8] : null, sqlLogin ? words[9] : null,
                        CymeVelVisualRemotePath.Wrap(words[3]), 0, uint.Parse(words[5]), words[6] == "1", words[7] == "1", null), guiCtx);
                    break;
                case "add-all":
                    GetServerTask(words[1]);
                    Feature.AddNewDatabasesBackups(words[1], new WildcardFileFilter(0, words[2]), guiCtx);
                    break;
                case "edit":
                    Feature.UpdateDatabaseBackupTask(GetTask(words), uint.Parse(words[3]));
                    break;
                case "remove":
                    Feature.RemoveDatabaseBackupTask(GetTask(words));
                    break;
                case "server":
                    var serverTask = GetServerTask(words[1]);
                    serverTask.MaxBackupsOnServer = uint.Parse(words[2]);
                    serverTask.MaxIncrementalBackupsAmount = uint.Parse(words[3]);
                    serverTask.Compression = words[4] == "1";
                    serverTask.Encrypted = words[5] == "1" ? 1 : 0;
                    Feature.UpdateServerBackupLocally(serverTask);
                    break;
                case "backup":
                    var options = new DBBackupOptions();
                    if (words.Length > 3 && words[3] == "full")
                        options.Type = DBBackupOptions.DBBackupType.FULL;
                    else if (words.Length > 3 && words[3] == "diff")
                        options.Type = DBBackupOptions.DBBackupType.DIFFERENTIAL;
                    Feature.SynchronizeNow(words[1], words[2], options, null, guiCtx);
                    break;
                case "tasks":
                    foreach (IDatabaseBackupTask task in Feature.BackupConfiguration.GetAllTasks())
                        output.WriteLine("task {0} {1}: id on server {2}, schedule {3}, folder {4}, temporary {5}, force full {6}, incrementals {7}/{8}, compression {9}, encrypted {10}, credentials {11}, last backup {12}, last LSN {13}",
                            task.Server, task.DatabaseName, task.BackupInfoIdOnServer, task.ScheduleId, task.TargetRemotePath, task.TemporaryLocalPath, task.ForceFullBackup,
                            task.IncrementalBackupsAmountSinceLastFull, task.MaxIncrementalBackupsAmount, task.Compression, task.Encrypted, task.CredentialsId, task.LastBackupTime, task.LastCheckpointLSN);
                    foreach (IDatabaseServerTask task in Feature.BackupConfiguration.GetAllServerTasks())
                        output.WriteLine("server {0}: authentication {1}, folder {2}, backups kept {3}, incrementals {4}, compression {5}, encrypted {6}, schedule {7}, credentials {8}",
                            task.Server, task.AuthenticationType, task.TargetRemotePath, task.MaxBackupsOnServer, task.MaxIncrementalBackupsAmount, task.Compression, task.Encrypted, task.ScheduleId, task.CredentialsId);
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    return;
            }
            output.WriteLine("ok");
        }

        private ServerBackupTask GetServerTask(string server)
        {
            var serverTask = (ServerBackupTask)Feature.BackupConfiguration.GetServerTask(server);
            if (serverTask == null)
                throw new ArgumentException("No server task for " + server);
            return serverTask;
        }

        private IDatabaseBackupTask GetTask(string[] words)
        {
            IDatabaseBackupTask task = Feature.BackupConfiguration.GetTaskFromServer(words[1], words[2]);
            if (task == null)
                throw new ArgumentException(string.Format("No task for {0}:{1}", words[1], words[2]));
            return task;
        }
    }
}
