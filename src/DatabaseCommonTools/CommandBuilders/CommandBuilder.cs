using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// Base of the builders of commands on one table. A column's parameter is named "@" + column.
    /// </summary>
    public abstract class CommandBuilder
    {
        private readonly List<KeyValuePair<string, DbType>> _columns = new List<KeyValuePair<string, DbType>>();
        private WhereConditionBuilder _whereCondition;

        protected CommandBuilder(string tableName)
        {
            TableName = tableName;
        }

        protected string TableName { get; private set; }

        /// <summary>
        /// Adds a column whose value the command sets.
        /// </summary>
        public void AddParameter(string columnName, DbType type)
        {
            _columns.Add(new KeyValuePair<string, DbType>(columnName, type));
        }

        public void AddWhereCondition(WhereConditionBuilder whereCondition)
        {
            _whereCondition = whereCondition;
        }

        /// <summary>
        /// Sets the text and the parameters of the command.
        /// </summary>
        public void BuildCommand(SQLiteCommand command)
        {
            command.Parameters.Clear();
            foreach (KeyValuePair<string, DbType> column in _columns)
            {
                command.Parameters.Add(ParameterName(column.Key), column.Value);
            }
            string text = BuildText(_columns.Select(c => c.Key).ToList());
            if (_whereCondition != null)
            {
                text += " WHERE " + _whereCondition.Build(command);
            }
            command.CommandText = text + ";";
        }

        protected abstract string BuildText(IList<string> columnNames);

        /// <summary>
        /// Gets the parameter of a column.
        /// </summary>
        public static SQLiteParameter GetParameter(SQLiteCommand command, string columnName)
        {
            return command.Parameters[ParameterName(columnName)];
        }

        /// <summary>
        /// Gets a parameter named explicitly in a where condition on the column.
        /// </summary>
        public static SQLiteParameter GetParameter(SQLiteCommand command, string columnName, string parameterName)
        {
            return command.Parameters[parameterName];
        }

        internal static string ParameterName(string columnName)
        {
            return "@" + columnName;
        }
    }
}
