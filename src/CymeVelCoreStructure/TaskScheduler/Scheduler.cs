using CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelRemoteActions.RSync.RemoteActions;
using RSyncLib.DataPackages;

namespace CymeVelCoreStructure.TaskScheduler
{
    /// <summary>
    /// Gives the schedules of the synchronization database and sends them to the storage server.
    /// </summary>
    public sealed class Scheduler : IScheduler, ISchedulesStore
    {
        private readonly ISynchronizationDatabase synchronizationDatabase;
        private readonly IRSyncConnector connector;
        private readonly global::Utils.ILoggedUserContext context;

        public Scheduler(ISynchronizationDatabase synchronizationDatabase, IRSyncConnector connector, global::Utils.ILoggedUserContext context)
        {
            this.synchronizationDatabase = synchronizationDatabase;
            this.connector = connector;
            this.context = context;
        }

        public ScheduleDescriptor GetSchedule(long scheduleId)
        {
            return new ScheduleDescriptor(synchronizationDatabase.GetScheduleName(scheduleId));
        }

        public void Persist(ScheduleDescriptor schedule)
        {
            using (var action = new PackageRemoteAction(context, new StringsRequestPackage(PackageType.PersistSchedule, schedule.Name), false))
            using (IActionSession session = connector.CreateSingleActionSession())
            {
                session.PerformAction(action);
            }
        }
    }
}
