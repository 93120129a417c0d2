using System.IO;
using Microsoft.Data.Sqlite;
using QuataTix.Infrastructure;

namespace QuataTix.Tests
{
    /// <summary>
    /// Builds the program's database from the shipped data/InitDatabase.sql where DatabaseContext
    /// looks for it, as DatabaseInitializer does on a first start (which reads the script through
    /// WPF, not available here). Test classes that use it share the "Database" collection.
    /// </summary>
    internal static class ShippedDatabase
    {
        /// <summary>
        /// The path DatabaseContext opens: the data folder of ApplicationDirectory plus "\db.sqlite";
        /// on Linux the backslashes are part of the file name.
        /// </summary>
        public static string Path => ApplicationDirectory.GetDataDirectory() + "\\db.sqlite";

        public static void Create()
        {
            Delete();
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
            var script = File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "InitDatabase.sql"));
            using var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path, Pooling = false }.ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = script;
            command.ExecuteNonQuery();
        }

        public static void Delete()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(Path);
        }
    }
}
