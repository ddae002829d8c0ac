using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using MiniExcelLibs;
using SoldeVex.PriveBex.Business.AuthorizationObject;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Data.Element
{
    public class GetData
    {
        private static GetData instance = null;
        public static GetData Instance
        {
            get
            {
                // Created on first use; the class holds no state of its own.
                if (instance == null)
                    instance = new GetData();

                return instance;
            }
        }

        //first sheet of the file: header row = column names, TableName = sheet name; null and err set when it can't be read
        public DataTable GetDataFromExcel(string path, ref string err)
        {
            var sheets = GetAllDataFromExcel(path, ref err);
            // An empty workbook or a read failure both yield null.
            return sheets?.FirstOrDefault();
        }

        //every sheet of the file, in order
        public List<DataTable> GetAllDataFromExcel(string path, ref string err)
        {
            try
            {
                // One DataTable per sheet, in workbook order, with the header row supplying the
                // column names.
                return MiniExcel.GetSheetNames(path).Select(sheetName =>
                {
                    var dt = MiniExcel.QueryAsDataTable(path, useHeaderRow: true, sheetName: sheetName);
                    dt.TableName = sheetName;
                    return dt;
                }).ToList();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a bad format, returns null with the
                // reason in err instead of throwing.
                err = ex.Message;
                return null;
            }
        }

        //fills upData with the row's cells for the table's fields ("" for an empty or absent cell) and returns a copy of it
        public List<Dictionary<string, object>> ExtractMDDataFromDataRow(string tableName, DataRow row, Dictionary<string, object> upData, Dictionary<string, object> Udata)
        {
            using var db = DatabaseFactory.Create();
            foreach (var field in db.GetTableStructure(tableName))
            {
                // Uses the invariant culture so 1.5 stays "1.5" on any server. A DBNull cell
                // becomes "".
                upData[field.FieldName] = row.Table.Columns.Contains(field.FieldName) ? Convert.ToString(row[field.FieldName], CultureInfo.InvariantCulture) ?? "" : "";
            }
            // Returns a copy, so later changes to upData leave the result as it was.
            return new List<Dictionary<string, object>>() { new Dictionary<string, object>(upData) };
        }

        public IEnumerable<Dictionary<string, string>> GetStore(string storeName, string filter, string token)
        {
            using var db = DatabaseFactory.Create();
            // Every value is turned into a string; database NULL becomes "".
            return db.GetData(storeName, new List<WhereClause>()).Select(x => x.ToDictionary(f => f.Key, f => f.Value.ToString())).ToList();
        }

        //the store's rows, narrowed to the employees that authObject allows the user where the store has EmployeeID
        public IEnumerable<Dictionary<string, string>> GetStoreAuth(string storeName, string filter, string authObject, string token)
        {
            var rows = GetStore(storeName, filter, token);
            var listEmpAuth = new AuthObject().ListEmpIDAuth(authObject, token);
            // No authorization rows means every row is returned.
            if (listEmpAuth.Count() == 0)
                return rows;

            // Spaces are stripped before splitting, so "E2, E3" gives E2 and E3.
            var empIDs = listEmpAuth.FirstOrDefault()["EmployeeID"].ToString().Replace(" ", "").Split(',');
            // Rows without an EmployeeID key pass through; the others need an exact string match.
            return rows.Where(x => !x.ContainsKey("EmployeeID") || empIDs.Contains(x["EmployeeID"])).ToList();
        }
    }
}
