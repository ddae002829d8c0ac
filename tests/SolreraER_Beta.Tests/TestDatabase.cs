/*
 * Base class for the tests. Each instance creates a temporary folder and points SOLRERA_DB at a
 * new database file in it, so DatabaseFactory builds the schema. It then seeds a session and
 * reference rows, and Dispose deletes everything. Because SOLRERA_DB is process-wide, test
 * parallelization is turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniExcelLibs;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolreraER_Beta.Tests
{
    //a fresh database per test (SOLRERA_DB) with a signed-in user "T1" and two GL accounts
    public abstract class TestDatabase : IDisposable
    {
        protected const string Token = "T1";
        protected readonly string folder = Directory.CreateTempSubdirectory("solrera").FullName;
        protected readonly IDatabase db;

        protected TestDatabase()
        {
            // This is set before Create, so this instance's connection and every connection the
            // code under test opens use the new file.
            Environment.SetEnvironmentVariable("SOLRERA_DB", "Data Source=" + Path.Combine(folder, "test.db"));
            db = DatabaseFactory.Create();
            // Lets UserData.GetByToken(Token) resolve to user tester with language EN.
            Insert("SUSERSESSION", ("Token", Token), ("UserName", "tester"), ("LangId", "EN"));
            Insert("PTRFIGLACCOUNT", ("GlAccount", "1100"));
            Insert("PTRFIGLACCOUNT", ("GlAccount", "2100"));
        }

        protected void Insert(string table, params (string field, object value)[] values)
        {
            // Uses replace mode, so inserting a row with an existing key overwrites it.
            db.Insert(table, values.ToDictionary(x => x.field, x => x.value), true);
        }

        protected List<Dictionary<string, object>> Rows(string table, params (string field, object value)[] filter)
        {
            return db.GetData(table, filter.Select(x => new WhereClause() { FieldName = x.field, Operator = WhereClauseOperator.Equal, TargetValue = x.value }).ToList()).ToList();
        }

        //an .xlsx with the given sheets, in order; each row a header-to-value dictionary
        protected string Excel(params (string sheet, List<Dictionary<string, object>> rows)[] sheets)
        {
            var path = Path.Combine(folder, Guid.NewGuid() + ".xlsx");
            var book = new Dictionary<string, object>();
            foreach (var sheet in sheets)
                book.Add(sheet.sheet, sheet.rows);
            MiniExcel.SaveAs(path, book);
            return path;
        }

        protected static Dictionary<string, object> Row(string header, params string[] values)
        {
            var fields = header.Split(',');
            // Values pair with header names by position: Row("A,B", "1", "2") gives { A: "1", B:
            // "2" }.
            return Enumerable.Range(0, fields.Length).ToDictionary(i => fields[i], i => (object)values[i]);
        }

        //the named member of each result row
        protected static List<string> Column(System.Collections.ArrayList data, string member)
        {
            // member must name a public property of each row; a null property value yields null.
            return data.Cast<object>().Select(x => x.GetType().GetProperty(member).GetValue(x)?.ToString()).ToList();
        }

        public void Dispose()
        {
            db.Dispose();
            // The database is disposed before the folder holding its file is deleted.
            Directory.Delete(folder, true);
        }
    }
}
