using System;
using System.Data.SQLite;
using System.IO;
using DatabaseCommonTools;

namespace BackEnd.Tests
{
    /// <summary>
    /// Base of tests that keep their databases in a temporary folder.
    /// </summary>
    public abstract class TempFolderTests : IDisposable
    {
        protected readonly string Folder = Directory.CreateTempSubdirectory("backend-tests").FullName;

        protected static object Scalar(string path, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnectionProvider(path).CreateConnection())
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public virtual void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
