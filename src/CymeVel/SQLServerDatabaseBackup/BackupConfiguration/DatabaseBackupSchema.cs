namespace CymeVel.SQLServerDatabaseBackup.BackupConfiguration
{
    /// <summary>
    /// Schema of the configuration database, created when the profile has none.
    /// </summary>
    public static class DatabaseBackupSchema
    {
        /// <summary>
        /// Creates the tables of database tasks and server tasks.
        /// </summary>
        public const string CreationScript =
            "CREATE TABLE databasebackup (id INTEGER PRIMARY KEY AUTOINCREMENT, scheduleid INTEGER, server TEXT, userloginauthorization BOOLEAN, "
            + "login TEXT, password TEXT, databasename TEXT, targetpathonCymevel TEXT, temporarylocalpath TEXT, forcefullbackup BOOLEAN, "
            + "lastbackuptime DATETIME, incrementalbackupsamountsincelastfull INTEGER, maxincrementalbackupsamount INTEGER, idonserver INTEGER, "
            + "compression INTEGER NOT NULL DEFAULT 0, lastbackupstarttime DATETIME, encryption INTEGER NOT NULL DEFAULT 0, credentialsid INTEGER, "
            + "lastcheckpointlsn TEXT);"
            + "CREATE TABLE backup_remote_authentication (taskid INTEGER PRIMARY KEY AUTOINCREMENT, scheduleid INTEGER, server TEXT, "
            + "authenticationType BOOLEAN, username TEXT, password TEXT, targetremotepath TEXT, schedulegranularity INTEGER, "
            + "comp INTEGER NOT NULL DEFAULT 0, encr INTEGER NOT NULL DEFAULT 0, ad BOOLEAN, sched INTEGER, filt INTEGER, "
            + "maxbackuponserver INTEGER, credid INTEGER);";
    }
}
