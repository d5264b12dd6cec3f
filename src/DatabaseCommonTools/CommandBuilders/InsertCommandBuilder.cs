using System.Collections.Generic;
using System.Linq;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// Builds an INSERT whose ExecuteScalar returns the new row id.
    /// </summary>
    public class InsertCommandBuilder : CommandBuilder
    {
        public InsertCommandBuilder(string tableName)
            : base(tableName)
        {
        }

        protected override string BuildText(IList<string> columnNames)
        {
            return "INSERT INTO " + TableName + " (" + string.Join(", ", columnNames) + ") VALUES ("
                + string.Join(", ", columnNames.Select(ParameterName)) + "); SELECT last_insert_rowid()";
        }
    }
}
