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
        /// Held from Create to Delete: the file lies beside the dotnet host, so the test runs of
        /// every clone on the machine share it.
        /// </summary>
        private static FileStream _lock;

        /// <summary>
        /// The path DatabaseContext opens: the data folder of ApplicationDirectory plus "\db.sqlite";
        /// on Linux the backslashes are part of the file name.
        /// </summary>
        public static string Path => ApplicationDirectory.GetDataDirectory() + "\\db.sqlite";

        public static void Create()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (_lock == null)
            {
                try
                {
                    _lock = new FileStream(Path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (watch.Elapsed < System.TimeSpan.FromMinutes(5))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            SqliteConnection.ClearAllPools();
            File.Delete(Path);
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
            _lock?.Dispose();
            _lock = null;
        }
    }
}
