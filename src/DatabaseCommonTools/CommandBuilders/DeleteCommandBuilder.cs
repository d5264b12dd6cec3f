using System.Collections.Generic;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// Builds a DELETE.
    /// </summary>
    public class DeleteCommandBuilder : CommandBuilder
    {
        public DeleteCommandBuilder(string tableName)
            : base(tableName)
        {
        }

        protected override string BuildText(IList<string> columnNames)
        {
            return "DELETE FROM " + TableName;
        }
    }
}
