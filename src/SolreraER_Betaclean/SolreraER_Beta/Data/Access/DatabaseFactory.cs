using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SoldeVex.PriveBex.Data.Access
{
    public static class DatabaseFactory
    {
        //SQLite database of the connection string in SOLRERA_DB, disposed by the caller; schema.sql is applied when the database lacks it
        public static IDatabase Create()
        {
            // Without SOLRERA_DB this falls back to solrera.db in the working directory.
            var connection = new SqliteConnection(Environment.GetEnvironmentVariable("SOLRERA_DB") ?? "Data Source=solrera.db");
            connection.Open();
            using var command = connection.CreateCommand();
            // SDATATABLE serves as the marker that schema.sql has run. A database without it gets
            // the whole script executed.
            command.CommandText = "SELECT count(*) FROM sqlite_master WHERE name = 'SDATATABLE'";
            if ((long)command.ExecuteScalar() == 0)
            {
                using (var schema = new StreamReader(typeof(DatabaseFactory).Assembly.GetManifestResourceStream("schema.sql")))
                {
                    command.CommandText = schema.ReadToEnd();
                    command.ExecuteNonQuery();
                }
            }
            // The open connection now belongs to SqliteDatabase and closes when it is disposed.
            return new SqliteDatabase(connection);
        }
    }
}
