using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Business.PY
{
    public class PY
    {
        //the value (wage type) held for parameter in PCMEPGENPARAM, module PY; callers pass the first two arguments empty and they narrow nothing
        public string GetPayrollParam(string companyID, string employeeID, string parameter)
        {
            var listFilter = new List<WhereClause>();
            listFilter.Add(new WhereClause() { FieldName = "Module", Operator = WhereClauseOperator.Equal, TargetValue = "PY" });
            listFilter.Add(new WhereClause() { FieldName = "Parameter", Operator = WhereClauseOperator.Equal, TargetValue = parameter });
            using var db = DatabaseFactory.Create();
            // Returns null when no parameter row exists; with duplicates the first row wins, and
            // an empty Value1 comes back as "".
            return db.GetData("PCMEPGENPARAM", listFilter).FirstOrDefault()?["Value1"].ToString();
        }
    }
}
