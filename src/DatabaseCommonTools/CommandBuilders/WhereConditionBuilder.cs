using System.Data.SQLite;
using System.Linq;

namespace DatabaseCommonTools.CommandBuilders
{
    /// <summary>
    /// A where condition: components joined by an operator.
    /// </summary>
    public class WhereConditionBuilder
    {
        private readonly string _joiningOperator;
        private readonly WhereConditionComponent[] _components;

        public WhereConditionBuilder(string joiningOperator, WhereConditionComponent[] components)
        {
            _joiningOperator = joiningOperator;
            _components = components;
        }

        internal string Build(SQLiteCommand command)
        {
            return string.Join(" " + _joiningOperator + " ", _components.Select(c => "(" + c.Build(command) + ")"));
        }
    }
}
