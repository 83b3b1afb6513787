// Stand-in for the web framework's data layer (Welririx.Core.Data): the one shared SQLite
// connection, its current transaction, and helpers that run a parameterised command.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
    public static class Database
    {
        public static SqliteConnection Connection { get; private set; }

        public static SqliteTransaction Transaction { get; set; }

        /// <summary>Opens the database file; the application's schema.sql creates what is missing.</summary>
        public static void Open(string file)
        {
            if (Connection != null)
                Connection.Dispose();
            Transaction = null;
            Connection = new SqliteConnection("Data Source=" + file);
            Connection.Open();
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql");
            if (File.Exists(schema))
                Execute(File.ReadAllText(schema));
        }

        /// <summary>Runs a command whose values stand as ? in the SQL; answers the rows changed.</summary>
        public static int Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = NewCommand(sql, values))
                return command.ExecuteNonQuery();
        }

        /// <summary>Runs a query; each row's values in column order, DBNull as null.</summary>
        public static List<object[]> Query(string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand command = NewCommand(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static SqliteCommand NewCommand(string sql, object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, Connection, Transaction);
            foreach (object value in values)
                command.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
            return command;
        }
    }
}
