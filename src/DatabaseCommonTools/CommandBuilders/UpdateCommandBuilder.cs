using System.Collections.Generic;
using System.Linq;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// Builds an UPDATE of the added columns.
    /// </summary>
    public class UpdateCommandBuilder : CommandBuilder
    {
        public UpdateCommandBuilder(string tableName)
            : base(tableName)
        {
        }

        protected override string BuildText(IList<string> columnNames)
        {
            return "UPDATE " + TableName + " SET " + string.Join(", ", columnNames.Select(c => c + " = " + ParameterName(c)));
        }
    }
}
