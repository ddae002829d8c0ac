/*
 * Reads which employees a user may see under an authorization object. The user comes from the
 * session of the token, and the matching SAUTHOBJECT rows are folded into one comma-joined list.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Core.Security;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Business.AuthorizationObject
{
    public class AuthObject
    {
        //no rows when the user has no authorization rows for authObject (no restriction); else one row whose EmployeeID lists the allowed employees
        public IEnumerable<Dictionary<string, object>> ListEmpIDAuth(string authObject, string token)
        {
            var listFilter = new List<WhereClause>();
            listFilter.Add(new WhereClause() { FieldName = "AuthObject", Operator = WhereClauseOperator.Equal, TargetValue = authObject });
            // GetByToken throws when no session matches the token, so the query never runs without
            // a user name.
            listFilter.Add(new WhereClause() { FieldName = "UserName", Operator = WhereClauseOperator.Equal, TargetValue = UserData.GetByToken(token).UserName });
            using var db = DatabaseFactory.Create();
            var auths = db.GetData("SAUTHOBJECT", listFilter).ToList();
            if (auths.Count() == 0)
                return auths;

            // Two rows holding E2 and E3 become one row with EmployeeID "E2,E3". GetStoreAuth
            // splits this back on the commas.
            return new List<Dictionary<string, object>>() { new Dictionary<string, object>() { { "EmployeeID", string.Join(",", auths.Select(x => x["EmployeeID"])) } } };
        }
    }
}
