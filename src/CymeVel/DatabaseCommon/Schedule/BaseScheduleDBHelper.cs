using System;
using System.Data.SQLite;

namespace CymeVel.DatabaseCommon.Schedule
{
    /// <summary>
    /// Reads schedules of one kind from the schedules table.
    /// </summary>
    public abstract class BaseScheduleDBHelper<T> where T : ScheduleData
    {
        public const string TableName = "schedules";
        public const string IdColumn = "ID";

        /// <summary>
        /// Reads the schedule at the reader's current row.
        /// </summary>
        public abstract T Read(SQLiteDataReader reader);

        /// <summary>
        /// Fills the data common to all schedules.
        /// </summary>
        protected void FillBaseScheduleData(SQLiteDataReader reader, T data)
        {
            data.ProfileId = CommonDBHelpers.ConvertDBValue<long>(reader[IdColumn]);
            data.Name = CommonDBHelpers.ConvertDBValue<string>(reader["NAME"]);
            data.StartTime = CommonDBHelpers.ConvertDBValue<DateTime>(reader["START_TIME"]);
        }
    }
}
