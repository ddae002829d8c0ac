/*
 * Deletes rows from one named table through an injected database, matching each row on its
 * primary-key values.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Core
{
    public class SolreraDataTable
    {
        private readonly IDatabase db;
        private readonly string tableName;

        public SolreraDataTable(IDatabase db, string tableName)
        {
            this.db = db;
            this.tableName = tableName;
        }

        public List<TableStructure> FieldStructure { get; set; }
        /// <summary>
        /// Each row maps field names to values.
        /// </summary>
        public List<Dictionary<string, object>> DeleteDataRows { get; set; }

        //deletes DeleteDataRows by the key fields of FieldStructure; commits only where the caller's transaction does
        public void SaveNonCommit(string token)
        {
            var keys = FieldStructure.Where(x => x.IsPrimaryKey).ToList();
            foreach (var row in DeleteDataRows)
            {
                // One Delete call per row, with one Equal clause per key field: keys ID and CODE
                // with row {ID=5, CODE=A} give ID=5 and CODE=A. A row that lacks a key name makes
                // the dictionary indexer throw.
                db.Delete(tableName, keys.Select(x => new WhereClause() { FieldName = x.FieldName, Operator = WhereClauseOperator.Equal, TargetValue = row[x.FieldName] }).ToList());
            }
        }
    }
}
