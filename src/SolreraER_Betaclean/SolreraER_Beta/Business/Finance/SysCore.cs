/*
 * Numbers and saves a document. The PCMEPDOCTYPE row for the module and document type gives the
 * header table and the last number used. The next number is stamped as DocNo on every header and
 * item record, and the counter is written back, all in one transaction. On failure everything is
 * rolled back and the exception text becomes message 000005 in the user's language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Security;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Data.Element;

namespace SoldeVex.PriveBex.Business.Finance
{
    public class SysCore
    {
        //saves a document under the next number of its document type (keyValue): header, items ({ itemTable: record }) and the new last number in one transaction
        public void SaveDocument(string module, string docType, List<Dictionary<string, object>> header, List<Dictionary<string, object>> items, ActionSave action, bool forceAction, bool simulate, string token, ref string keyValue, ref SolreraMessage msg, string source)
        {
            using var db = DatabaseFactory.Create();
            // The transaction is opened before LastNumber is read, so the inserts and the counter
            // update are kept or discarded together.
            db.BeginTransaction();
            try
            {
                var listFilter = new List<WhereClause>();
                listFilter.Add(new WhereClause() { FieldName = "Module", Operator = WhereClauseOperator.Equal, TargetValue = module });
                listFilter.Add(new WhereClause() { FieldName = "DocType", Operator = WhereClauseOperator.Equal, TargetValue = docType });
                var docTypeRow = db.GetData("PCMEPDOCTYPE", listFilter).FirstOrDefault();
                if (docTypeRow == null)
                    throw (new Exception("Document type " + module + " " + docType + " doesn't exist"));

                // A LastNumber of 41 gives keyValue "42". If the value doesn't convert to a 64-bit
                // integer, the exception lands in the catch below.
                keyValue = (Convert.ToInt64(docTypeRow["LastNumber"]) + 1).ToString();
                foreach (var record in header)
                {
                    record["DocNo"] = keyValue;
                    db.Insert(docTypeRow["TableName"].ToString(), record, forceAction);
                }
                // Each dictionary in items maps a table name to a record. Flattening their entries
                // lets one document write items into several tables.
                foreach (var item in items.SelectMany(x => x))
                {
                    var record = (Dictionary<string, object>)item.Value;
                    record["DocNo"] = keyValue;
                    db.Insert(item.Key, record, forceAction);
                }
                docTypeRow["LastNumber"] = keyValue;
                // Replace mode overwrites the existing document type row with the new LastNumber.
                db.Insert("PCMEPDOCTYPE", docTypeRow, true);
                // Simulate still runs every insert, so constraint errors surface, but it keeps
                // none of them and leaves the counter unchanged.
                if (simulate)
                    db.Rollback();
                else
                    db.Commit();
            }
            catch (Exception ex)
            {
                db.Rollback();
                keyValue = "";
                msg = GetMessage.GetMessageWithParam("000005", UserData.GetByToken(token).LangId, ex.Message);
            }
        }
    }
}
