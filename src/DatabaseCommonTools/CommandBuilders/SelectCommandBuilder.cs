using System.Collections.Generic;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// Builds a SELECT of all columns.
    /// </summary>
    public class SelectCommandBuilder : CommandBuilder
    {
        public SelectCommandBuilder(string tableName)
            : base(tableName)
        {
        }

        protected override string BuildText(IList<string> columnNames)
        {
            return "SELECT * FROM " + TableName;
        }
    }
}
