using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Класс инициализации базы данных.
    /// </summary>
    public static class DatabaseInitializer
    {
        /// <summary>
        /// Создание и заполнение пустой базы данных.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        public static async Task SeedEmptyDatabaseAsync(this DbConnection connection)
        {
            // The whole script is sent as one command text.
            var sqlScript = await GetInitialSqlScriptAsync();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sqlScript;
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Возвращает начальный SQL-скрипт.
        /// </summary>
        private static async Task<string> GetInitialSqlScriptAsync()
        {
            // Reads the script embedded in the application under data/InitDatabase.sql; a missing
            // resource gives a null stream.
            using var resourceStream =
                Application.GetResourceStream(new System.Uri("pack://application:,,,/data/InitDatabase.sql"))?.Stream;
            using var sr = new StreamReader(resourceStream!);
            // Awaited here, so the reader and stream are disposed only once the read has finished.
            return await sr.ReadToEndAsync();
        }
    }
}
