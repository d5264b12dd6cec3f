/*
 * Periodically sweeps each configured database backup task's temporary directory and deletes
 * backup files found there. The base ChronServant is set up to first run at the current UTC time
 * and then repeat at the given retry interval. Serve reads every task from the backup
 * configuration and builds a name filter from the task's server and database. It then asks the
 * backup performer for queued files tied to a running task, and for the crash-recovery files.
 * DeleteSuspiciousFiles removes matching files only when nothing is queued. Errors for one task
 * are logged and posted to the interactive GUI, and the loop moves on to the next task.
 */
using System;
using System.Collections.Generic;
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVelCoreStructure.Configuration;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.HighLevelLogic.GUI;
using Utils;
using System.IO;
using Utils.Chronic;

namespace CymeVel.SQLServerDatabaseBackup
{
	public class DatabaseBackupChronServant : ChronServant
	{
		private readonly IDatabaseBackupConfiguration localDatabase;
		private readonly IDatabaseBackupPerformer backupPerformer;
		private readonly IGuiDispatcher guiProvider;
		private readonly ProfileConfiguration profileConfiguration;

		/// <summary>
		/// Every dependency except profileConfiguration is checked for null before any field is
		/// set. tasksManger and transferTasksFactory are only checked, not stored.
		/// </summary>
		public DatabaseBackupChronServant( ProfileConfiguration profileConfiguration, IDatabaseBackupConfiguration localDatabase,
		                                  ITransferTasksManager tasksManger, IDatabaseBackupTransferTasksFactory transferTasksFactory,
		                                  IGuiDispatcher guiProvider, TimeSpan intervalBetweenBackupRetries,
		                                  IDatabaseBackupPerformer backupPerformer )
		                  : base( DateTime.UtcNow, intervalBetweenBackupRetries, ChronType.Periodical, ServantRestDelayStrategy.Always,
		                          ResourceStringReader.LoadString( -329330895 ) )
		{
			if ( localDatabase == null ) throw new ArgumentNullException( "localDatabase" );
			if ( tasksManger == null ) throw new ArgumentNullException( "tasksManger" );
			if ( transferTasksFactory == null ) throw new ArgumentNullException( "transferTasksFactory" );
			if ( guiProvider == null ) throw new ArgumentNullException( "guiProvider" );
			if ( backupPerformer == null ) throw new ArgumentNullException( "backupPerformer" );

			this.profileConfiguration = profileConfiguration;
			this.localDatabase = localDatabase;
			this.guiProvider = guiProvider;
			this.backupPerformer = backupPerformer;
		}

		#region Overrides of ChronServant

		public override void Serve()
		{
			ICollection<IDatabaseBackupTask> backups = localDatabase.GetAllTasks();

			foreach ( IDatabaseBackupTask dbBackup in backups )
			{
				// The try sits inside the loop, so a failure for one task is reported and the
				// other tasks are still served.
				try
				{
					var nameFilter = new BackupFileNameFilter( dbBackup.Server, dbBackup.DatabaseName );
					ICollection<string> filesInQueueList = backupPerformer.GetFilesInQueueConnectedToRunningTask( dbBackup, nameFilter );
					// The temporary directory is touched only when no queued file is tied to a
					// running task for this database. If even one queued file exists, nothing is
					// deleted this round.
					if ( filesInQueueList.Count == 0 )
					{
						ICollection<string> filesFromCrashRecoveryList = backupPerformer.GetDBBackupFilesFromCrashRecovery( dbBackup );
						DeleteSuspiciousFiles( dbBackup, nameFilter, filesFromCrashRecoveryList );
					}
				}
				catch ( Exception e )
				{
					Logger.WriteException( e );
					guiProvider.GetGui( GuiProviderContext.InteractiveGui ).PostBackgroundMessage( e, CollectedError.Subsystem.Backup );
				}
			}
		}

		/// <summary>
		/// Files are matched by bare name: a path such as "tmp\x\db_1.bak" is reduced to
		/// "db_1.bak". That name is tested against the filter and against the crash-recovery list.
		/// </summary>
		private void DeleteSuspiciousFiles( IDatabaseBackupTask dbBackup, BackupFileNameFilter nameFilter,
		                                    ICollection<string> filesFromCrashRecoveryList )
		{
			// A missing directory raises DirectoryNotFoundException, which is an IOException, and
			// is ignored without logging. Access errors are ignored the same way, so the task is
			// just skipped until the next run.
			try
			{
				// If TemporaryLocalPath is rooted, Path.Combine returns it alone and ignores the
				// profile's temporary path.
				foreach ( string file in Directory.GetFiles( Path.Combine( profileConfiguration.TemporaryPath, dbBackup.TemporaryLocalPath ) ) )
				{
					string fileName = Path.GetFileName( file );
					if ( nameFilter.IsBackupFile( fileName ) )
					{
						if ( !filesFromCrashRecoveryList.Contains( fileName ) )
						{
							//Не удаляем файл из временной директории, если он используется в алгоритме crash recovery
							try
							{
								// A locked or protected file throws IOException or
								// UnauthorizedAccessException, which are swallowed. The file stays
								// and is tried again on the next periodic run. Other exceptions
								// are logged.
								File.Delete( file );
							}
							catch ( IOException ) { }
							catch ( UnauthorizedAccessException ) { }
							catch ( Exception e )
							{
								Logger.WriteException( e );
							}
						}
					}
				}
			}
			catch ( IOException ) { }
			catch ( UnauthorizedAccessException ) { }
			catch ( Exception e )
			{
				Logger.WriteException( e );
			}
		}

		/// <summary>
		/// Sends exceptions the base class handles to the same interactive GUI channel, under the
		/// Backup subsystem, that Serve uses for per-task errors.
		/// </summary>
		protected override void HandleException(Exception e)
		{
			base.HandleException(e);
			guiProvider.GetGui(GuiProviderContext.InteractiveGui).PostBackgroundMessage(e, CollectedError.Subsystem.Backup);
		}

		#endregion
	}
}
