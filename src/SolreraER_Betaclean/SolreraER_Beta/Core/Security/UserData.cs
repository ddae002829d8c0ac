using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Core.Security
{
    //Sign-in is not part of this code: the session table SUSERSESSION stands in for it, one row per signed-in user.
    public class UserData
    {
        public string Token { get; set; }
        public string UserName { get; set; }
        public string LangId { get; set; }

        /// <summary>
        /// Throws when no session row has this token. If the token repeats, the first row wins.
        /// </summary>
        public static UserData GetByToken(string token)
        {
            var listFilter = new List<WhereClause>();
            listFilter.Add(new WhereClause() { FieldName = "Token", Operator = WhereClauseOperator.Equal, TargetValue = token });
            using var db = DatabaseFactory.Create();
            var session = db.GetData("SUSERSESSION", listFilter).FirstOrDefault();
            if (session == null)
                throw (new Exception("No session for this token."));

            // A database NULL in UserName or LangId becomes "".
            return new UserData() { Token = token, UserName = session["UserName"].ToString(), LangId = session["LangId"].ToString() };
        }
    }
}
