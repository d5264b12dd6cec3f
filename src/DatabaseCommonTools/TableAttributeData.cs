using System.Data;

namespace DatabaseCommonTools
{
    /// <summary>
    /// A column of a table: its name and type.
    /// </summary>
    public class TableAttributeData
    {
        public TableAttributeData(string name, DbType databaseType)
        {
            Name = name;
            DatabaseType = databaseType;
        }

        public string Name { get; private set; }

        public DbType DatabaseType { get; private set; }
    }
}
