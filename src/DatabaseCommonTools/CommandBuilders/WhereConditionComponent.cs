using System.Data;
using System.Data.SQLite;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// One comparison of a where condition, or a raw SQL condition.
    /// </summary>
    public class WhereConditionComponent
    {
        /// <summary>
        /// Comparison operators.
        /// </summary>
        public enum ComparsionType
        {
            Equal
        }

        private readonly string _condition;
        private readonly string _parameterName;
        private readonly DbType _type;

        /// <summary>
        /// The column equals its parameter.
        /// </summary>
        public WhereConditionComponent(string columnName, DbType type)
            : this(columnName, type, ComparsionType.Equal, CommandBuilder.ParameterName(columnName))
        {
        }

        /// <summary>
        /// The column compared with a parameter of the given name.
        /// </summary>
        public WhereConditionComponent(string columnName, DbType type, ComparsionType comparsion, string parameterName)
        {
            _condition = columnName + " = " + parameterName;
            _parameterName = parameterName;
            _type = type;
        }

        /// <summary>
        /// A raw SQL condition without parameters.
        /// </summary>
        public WhereConditionComponent(string condition)
        {
            _condition = condition;
        }

        internal string Build(SQLiteCommand command)
        {
            if (_parameterName != null && !command.Parameters.Contains(_parameterName))
            {
                command.Parameters.Add(_parameterName, _type);
            }
            return _condition;
        }
    }
}
