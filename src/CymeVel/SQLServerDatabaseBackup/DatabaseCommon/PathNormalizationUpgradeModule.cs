/*
 * Strips directory prefixes from segment values. Every Segments row is read, and where its ninth
 * column contains a backslash, the text after the last backslash is stored against the row's
 * first-column integer. That text is then written to Name for that ID.
 */
using System.Collections.Generic;
using System.Linq;
using DatabaseCommonTools;
using System.Data.SQLite;

internal sealed class PathNormalizationUpgradeModule : IDatabaseUpgradeModule
{
    public void RunUpgrade(SQLiteConnection connection)
    {
        var segments = new Dictionary<int, string>();

        using (SQLiteCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT * FROM Segments;";

            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (reader.GetString(8).Contains(@"\"))
                    {
                        // A value such as A\B\seg1 keeps only seg1; a repeated ID would make Add
                        // throw.
                        segments.Add(reader.GetInt32(0), reader.GetString(8).Split(new[] { '\\' }).Last());
                    }
                }
            }
        }
        // Updates start only after the reader is disposed, with one parameterised command per
        // collected ID.
        foreach (var segmentid in segments.Keys)
        {
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE Segments SET Name = @name WHERE ID = @id;";
                command.Parameters.AddWithValue("@name", segments[segmentid]);
                command.Parameters.AddWithValue("@id", segmentid);
                command.ExecuteNonQuery();
            }
        }
    }
}
