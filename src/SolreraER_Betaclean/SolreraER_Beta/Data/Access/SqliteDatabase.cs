/*
 * Runs IDatabase over one open SQLite connection. Every statement is built by Command with
 * positional parameters @p0, @p1, ... and tied to the current transaction. Table metadata is read
 * from the SDATATABLE and SDATATABLEFIELD tables. Names pass through Quote, values only through
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Data.Access
{
    public class SqliteDatabase : IDatabase
    {
        private readonly SqliteConnection connection;
        /// <summary>
        /// Null outside a transaction. BeginTransaction sets it, and Commit and Rollback clear it.
        /// </summary>
        private SqliteTransaction transaction;

        public SqliteDatabase(SqliteConnection connection)
        {
            this.connection = connection;
        }

        public IEnumerable<Dictionary<string, object>> GetData(string tableName, List<WhereClause> filter)
        {
            // Parameter values are added in filter order, matching the @p index that Where gives
            // each clause.
            using var command = Command("SELECT * FROM " + Quote(tableName) + Where(filter), filter.Select(x => x.TargetValue));
            var rows = new List<Dictionary<string, object>>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (var i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.GetValue(i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        public IEnumerable<TableStructure> GetTableStructure(string tableName)
        {
            return Fields(tableName, null);
        }

        public IEnumerable<Dictionary<string, object>> GetTableCatalog(string tableName)
        {
            return GetData("SDATATABLE", new List<WhereClause>() { new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = tableName } });
        }

        public IEnumerable<TableStructure> GetTableKey(string tableName)
        {
            return Fields(tableName, "IsPrimaryKey");
        }

        public IEnumerable<TableStructure> GetTableIndentity(string tableName)
        {
            return Fields(tableName, "IsIdentity");
        }

        //inserts the record's values for the table's columns; replace overwrites a row with the same key
        public void Insert(string tableName, Dictionary<string, object> record, bool replace)
        {
            var columns = GetData("pragma_table_info", new List<WhereClause>() { new WhereClause() { FieldName = "arg", Operator = WhereClauseOperator.Equal, TargetValue = tableName } }).Select(x => x["name"].ToString());
            // Record keys that aren't columns are dropped without notice. Column order follows the
            // record's key order.
            var fields = record.Keys.Where(columns.Contains).ToList();
            // Without replace, a key conflict raises an error (UNIQUE constraint failed). With
            // replace, SQLite deletes the conflicting row and inserts the new one.
            var sql = (replace ? "INSERT OR REPLACE INTO " : "INSERT INTO ") + Quote(tableName) + " (" + string.Join(", ", fields.Select(Quote)) + ") VALUES (" + string.Join(", ", fields.Select((x, i) => "@p" + i)) + ")";
            using var command = Command(sql, fields.Select(x => record[x]));
            command.ExecuteNonQuery();
        }

        public void Delete(string tableName, List<WhereClause> filter)
        {
            using var command = Command("DELETE FROM " + Quote(tableName) + Where(filter), filter.Select(x => x.TargetValue));
            command.ExecuteNonQuery();
        }

        public void BeginTransaction()
        {
            transaction = connection.BeginTransaction();
        }

        public void Commit()
        {
            transaction.Commit();
            // Clearing the field lets later commands run without a transaction.
            transaction = null;
        }

        public void Rollback()
        {
            transaction.Rollback();
            transaction = null;
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private IEnumerable<TableStructure> Fields(string tableName, string flag)
        {
            var listFilter = new List<WhereClause>();
            listFilter.Add(new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = tableName });
            if (flag != null)
                listFilter.Add(new WhereClause() { FieldName = flag, Operator = WhereClauseOperator.Equal, TargetValue = "1" });

            // Flags are stored as the text "1". Rows are ordered by FieldOrder and materialized
            // into a list.
            return GetData("SDATATABLEFIELD", listFilter).OrderBy(x => Convert.ToInt32(x["FieldOrder"])).Select(x => new TableStructure()
            {
                FieldName = x["FieldName"].ToString(),
                FormatRef = x["FormatRef"].ToString(),
                IsPrimaryKey = x["IsPrimaryKey"].ToString() == "1",
                AllowNull = x["AllowNull"].ToString() == "1",
                IsRequired = x["IsRequired"].ToString() == "1",
                Length = Convert.ToInt32(x["Length"]),
                TableRef = x["TableRef"].ToString(),
                ValueField = x["ValueField"].ToString()
            }).ToList();
        }

        private SqliteCommand Command(string sql, IEnumerable<object> values)
        {
            var command = connection.CreateCommand();
            // Microsoft.Data.Sqlite won't run a command on a connection with an open transaction
            // unless the command is assigned to that transaction.
            command.Transaction = transaction;
            command.CommandText = sql;
            foreach (var value in values)
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, value ?? DBNull.Value);
            return command;
        }

        private static string Where(List<WhereClause> filter)
        {
            // Every clause becomes an equality test joined by AND, whatever its Operator. Two
            // clauses give WHERE "Module" = @p0 AND "DocType" = @p1, and an empty filter matches
            // every row.
            return filter.Count == 0 ? "" : " WHERE " + string.Join(" AND ", filter.Select((x, i) => Quote(x.FieldName) + " = @p" + i));
        }

        private static string Quote(string name)
        {
            // Embedded double quotes are doubled, so a"b becomes "a""b".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
