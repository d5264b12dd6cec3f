/*
 * Maps rows from the backup schedule table into DBBackupScheduleData objects. Shared schedule
 * columns are filled by the base helper; the extra minimum-interval column is read here. A static
 * dictionary, built once, links each schedule-specific attribute to its column name and DbType.
 * The attribute iteration and parameter lookups both go through that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using CymeVel.DatabaseCommon.Schedule;
using System.Data;
using DatabaseCommonTools;
using CymeVel.SQLServerDatabaseBackup.BackupConfiguration;
using DatabaseCommonTools.CommandBuilders;

internal sealed class DatabaseBackupScheduleDBHelper : BaseScheduleDBHelper<DBBackupScheduleData>
{
    #region schedule
    public override DBBackupScheduleData Read(SQLiteDataReader reader)
    {
        // The object is created with -1 and then filled from the current reader row by the base
        // helper.
        DBBackupScheduleData data = new DBBackupScheduleData(-1);
        

        FillBaseScheduleData(reader, data);

        // The column value is unboxed straight to Int64, so a NULL in MIN_INTERVAL_BETWEEN_BACKUPS
        // causes an InvalidCastException. Int64ToInterval turns the stored number into the
        // interval type.
        data.MinimumIntervalBetweenBackups = DBBackupScheduleData.Int64ToInterval((Int64)reader[m_DBBackupScheduleAttributesDictionary[DBBackupScheduleAttribute.MinInterval].Name]);

        return data;
    }

    /// <summary>
    /// The static constructor runs once before first use, so the dictionary is filled before any
    /// Read call.
    /// </summary>
    static DatabaseBackupScheduleDBHelper()
    {
        m_DBBackupScheduleAttributesDictionary = new Dictionary<DBBackupScheduleAttribute, TableAttributeData>();
        
        
        m_DBBackupScheduleAttributesDictionary.Add(DBBackupScheduleAttribute.MinInterval, new TableAttributeData("MIN_INTERVAL_BETWEEN_BACKUPS", DbType.Int64));


    }

    private enum DBBackupScheduleAttribute
    {
        MinInterval
    }
    
    /// <summary>
    /// Iterates all values of enumeration <see cref="DBBackupScheduleAttribute"/> and call conversion method for each one of them
    /// </summary>
    /// <param name="action">Conversion method</param>
    private void IterateAttribute(Action<TableAttributeData> action)
    {
        // Every enum value needs an entry in the dictionary; a value without one causes a
        // KeyNotFoundException here.
        foreach (DBBackupScheduleAttribute enumAttr in Enum.GetValues(typeof(DBBackupScheduleAttribute)))
        {
            TableAttributeData tableAttribute = m_DBBackupScheduleAttributesDictionary[enumAttr];
            action(tableAttribute);
        }
    }

    /// <summary>
    /// Fetch sqlite parameter from command, that correspopnds to enum
    /// </summary>
    /// <param name="cmd">Command</param>
    /// <param name="scope">Enum, for which we want the parameter</param>
    /// <returns></returns>
    private SQLiteParameter GetParameter(SQLiteCommand cmd,DBBackupScheduleAttribute scope)
    {
        // The parameter is found by the column name mapped to the attribute in the dictionary.
        return CommandBuilder.GetParameter(cmd, m_DBBackupScheduleAttributesDictionary[scope].Name);
    }


    private static IDictionary<DBBackupScheduleAttribute, TableAttributeData> m_DBBackupScheduleAttributesDictionary;

    #endregion
}
