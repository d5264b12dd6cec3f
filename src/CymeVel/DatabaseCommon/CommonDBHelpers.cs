using System;
using System.Globalization;

namespace CymeVel.DatabaseCommon
{
    /// <summary>
    /// Helpers to read values of database columns.
    /// </summary>
    public static class CommonDBHelpers
    {
        /// <summary>
        /// Converts a column value to the requested type; NULL gives the type's default.
        /// </summary>
        public static T ConvertDBValue<T>(object dbValue)
        {
            if (dbValue == null || dbValue is DBNull)
            {
                return default(T);
            }
            if (dbValue is T)
            {
                return (T)dbValue;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(dbValue, type, CultureInfo.InvariantCulture);
        }
    }
}
