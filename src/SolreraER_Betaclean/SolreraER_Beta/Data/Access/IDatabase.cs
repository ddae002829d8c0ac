/*
 * Data access contract used by the business code. Rows are column-name-to-value dictionaries,
 * table metadata comes back as TableStructure lists, and writes between BeginTransaction and
 * Commit or Rollback form one unit.
 */
using System;
using System.Collections.Generic;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Data.Access
{
    public interface IDatabase : IDisposable
    {
        IEnumerable<Dictionary<string, object>> GetData(string tableName, List<WhereClause> filter);
        IEnumerable<TableStructure> GetTableStructure(string tableName);
        IEnumerable<Dictionary<string, object>> GetTableCatalog(string tableName);
        IEnumerable<TableStructure> GetTableKey(string tableName);
        IEnumerable<TableStructure> GetTableIndentity(string tableName);
        void Insert(string tableName, Dictionary<string, object> record, bool replace);
        void Delete(string tableName, List<WhereClause> filter);
        void BeginTransaction();
        void Commit();
        void Rollback();
    }
}
