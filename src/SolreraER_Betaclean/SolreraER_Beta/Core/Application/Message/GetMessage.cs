/*
 * Builds a user-facing message from its SMESSAGE template for the language. When no template
 * exists, the message id itself is used as the text.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Core.Application.Message
{
    public static class GetMessage
    {
        //template of (msgId, langId) from SMESSAGE; the parts of param split on '$' fill {0}, {1}, ...
        public static SolreraMessage GetMessageWithParam(string msgId, string langId, string param)
        {
            var listFilter = new List<WhereClause>();
            listFilter.Add(new WhereClause() { FieldName = "MessageID", Operator = WhereClauseOperator.Equal, TargetValue = msgId });
            listFilter.Add(new WhereClause() { FieldName = "LangID", Operator = WhereClauseOperator.Equal, TargetValue = langId });
            using var db = DatabaseFactory.Create();
            var template = db.GetData("SMESSAGE", listFilter).FirstOrDefault();
            var text = template == null ? msgId : template["MessageText"].ToString();
            // "A $ B" splits into "A " and " B", filling {0} with "A" and {1} with "B".
            // Placeholders without a matching part stay as written.
            var parts = param.Split('$');
            for (var i = 0; i < parts.Length; i++)
            {
                text = text.Replace("{" + i + "}", parts[i].Trim());
            }
            return new SolreraMessage() { id = msgId, text = text };
        }
    }
}
