/*
 * Writes a batch of rows into one table through the database layer. The rows are either kept or,
 * in simulation, only checked to see whether they would insert.
 */
using System;
using System.Collections.Generic;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Security;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Element
{
    public class InsertData
    {
        private static InsertData instance = null;
        public static InsertData Instance
        {
            get
            {
                if (instance == null)
                    instance = new InsertData();

                return instance;
            }
        }

        //inserts the rows in one transaction (forceAction replaces a row with the same key; simulate keeps nothing); a failure sets message
        public void SaveTableData(string tableName, List<Dictionary<string, object>> rows, ActionSave action, bool forceAction, bool simulate, string token, ref SolreraMessage message)
        {
            using var db = DatabaseFactory.Create();
            // One transaction covers all the rows, so a single failing row leaves none of them
            // stored.
            db.BeginTransaction();
            try
            {
                foreach (var row in rows)
                {
                    db.Insert(tableName, row, forceAction);
                }
                // Simulation still executes every insert, so key and constraint errors are
                // reported before the rows are discarded.
                if (simulate)
                    db.Rollback();
                else
                    db.Commit();
            }
            catch (Exception ex)
            {
                db.Rollback();
                // message is left untouched on success. On failure it holds message 000005 filled
                // with the exception text.
                message = GetMessage.GetMessageWithParam("000005", UserData.GetByToken(token).LangId, ex.Message);
            }
        }
    }
}
