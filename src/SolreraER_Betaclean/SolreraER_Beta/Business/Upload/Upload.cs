/*
 * Imports spreadsheet files into database tables for three kinds of data: account balances,
 * journal documents (a header sheet plus an item sheet), and initial payroll cumulation amounts.
 * Each upload method reads the file through GetData, goes through the rows, and collects one
 * anonymous result object per record together with error and success counts in an UploadResult.
 * The balance and journal paths first require a matching PTRACCCONTROL row, then check each record
 * against the table structure with CekStandardValidasiUploadJurnal, and write only when simulate
 * is false. Any exception inside an upload is caught, turned into a localized message, returned
 * through the ref message and stored in the result, so callers always get a result object back.
 */
using SoldeVex.PriveBex.Data.Access;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Core.Security;
using SoldeVex.PriveBex.Business.PY;

namespace SoldeVex.PriveBex.Business.Upload
{

    /// <summary>
    /// Holds no per-upload state of its own: every upload method opens its own database through
    /// DatabaseFactory.Create and disposes it when the method returns, and all counters and result
    /// lists are locals.
    /// </summary>
    public class Upload
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of the property.
        /// </summary>
        private static Upload instance = null;
        /// <summary>
        /// Shared accessor for the class; every caller that goes through it after the first read
        /// gets the same object.
        /// </summary>
        public static Upload Instance
        {
            get
            {
                // The object is created on the first read only; later reads return the stored
                // reference unchanged.
                if (instance == null)
                    instance = new Upload();

                return instance;
            }
        }
        /// <summary>
        /// Uploads balance rows from the first sheet into tableName for the run period given by
        /// FiscalYearRun and FiscalPeriodRun. With IsClearFirst "1" and simulate false, each row
        /// first deletes existing PTRFICOMPACCBALANCE rows that have the same company, period,
        /// year, GlAccount and CostCenter. With simulate true, nothing is deleted or inserted, but
        /// every row is still validated and reported. The ref message is read after each save and
        /// cleared after each failed row, so the value passed in by the caller can affect the first
        /// row.
        /// </summary>
        public SoldeVex.PriveBex.Core.Application.Message.UploadResult UploadBalance(string tableName, string tmpFilePath, string Token, bool forceAction, bool simulate, ref SoldeVex.PriveBex.Core.Application.Message.SolreraMessage message, string CompanyID, string FiscalYearRun, string FiscalPeriodRun, string IsClearFirst)
        {
            // Declared with using, so the connection is disposed when the method returns, after
            // the result object has been filled.
            using var db = DatabaseFactory.Create();
            // One entry per spreadsheet row, in sheet order; it becomes uploadResult.data.
            ArrayList arrTemp = new ArrayList();
            // upData and Udata are created once and passed to ExtractMDDataFromDataRow for every
            // row; upData is cleared after each extraction.
            var upData = new Dictionary<string, object>();
            var Udata = new Dictionary<string, object>();
            var errImport = string.Empty;
            string typeProcessError = string.Empty;
            var uploadResult = new UploadResult();
            // Today's date in the format DatetimeToDateStrDB8 produces; it is written as StartDate
            // on every uploaded row.
            var effDate = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Today);
            // 1-based position of the row being processed, reported as RecordKe.
            var rowNumber = 1;
            // The user looked up from the token supplies LangId for every localized message built
            // in this method.
            UserData UserData = UserData.GetByToken(Token);
            var totalRowError = 0;
            var totalRowComplete = 0;
            var totalRowWarning = 0;
            // err and typeErrorAction are filled only for the two period-control failures; the
            // catch block uses a non-empty err to pick typeErrorAction as the message id instead
            // of "000005".
            string err = "";
            string typeErrorAction = string.Empty;
            try
            {
                // A read failure comes back as text in errImport rather than as an exception. The
                // throw below sends it to the catch, which rebuilds message with "000005" and the
                // same text, because err is still empty.
                var excelData = SoldeVex.PriveBex.Data.Element.GetData.Instance.GetDataFromExcel(tmpFilePath, ref errImport);
                if (!string.IsNullOrWhiteSpace(errImport))
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, errImport);
                    throw (new Exception(errImport));
                }
                // A null table with no error text sets message but throws nothing, so the result
                // is returned with no rows and zero counts.
                if (excelData == null)
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, "Unexpected File Format or Template.");
                }
                else
                {
                    //cek perioda actived
                    var listFilter = new List<WhereClause>();
                    // Filters PTRACCCONTROL to the exact period, year and company passed in, not
                    // to the values found in the file.
                    listFilter.Clear();
                    listFilter.Add(new WhereClause() { FieldName = "FiscalPeriod", Operator = WhereClauseOperator.Equal, TargetValue = FiscalPeriodRun });
                    listFilter.Add(new WhereClause() { FieldName = "FiscalYear", Operator = WhereClauseOperator.Equal, TargetValue = FiscalYearRun });
                    listFilter.Add(new WhereClause() { FieldName = "CompanyID", Operator = WhereClauseOperator.Equal, TargetValue = CompanyID });
                    // Only the first row that GetData returns is inspected for its Status.
                    var dtControlPeriod = db.GetData("PTRACCCONTROL", listFilter).ToList();
                    if (dtControlPeriod.Count() > 0)
                    {
                        var statusPeriod = dtControlPeriod.FirstOrDefault()["Status"].ToString();
                        // Status "C" stops the whole upload before any row is processed; any other
                        // value, including an empty one, lets every row through.
                        if (statusPeriod != "C")
                        {
                            // Rows are handled one at a time: a failing row adds an Error entry
                            // and the loop moves on to the next row.
                            foreach (DataRow row in excelData.Rows)
                            {
                                // ExtractMDDataFromDataRow returns a list of dictionaries; only
                                // its first element is saved and validated below.
                                var upDataAll = GetData.Instance.ExtractMDDataFromDataRow(tableName, row, upData, Udata);

                                upData.Clear();
                                // Cleared so that the validation error of the previous row does
                                // not carry over into this one.
                                errImport = "";
                                // The table structure is read again for every row; coloumns is
                                // what the validation walks field by field.
                                var dt = new SolreraDataTable(db, tableName);
                                var coloumns = dt.FieldStructure = db.GetTableStructure(tableName).ToList();
                                var catalog = db.GetTableCatalog(tableName).FirstOrDefault();
                                var keys = db.GetTableKey(tableName).ToList();
                                var identities = db.GetTableIndentity(tableName).ToList();
                                var lists = new List<Dictionary<string, object>>();
                                // A row that yields an empty list makes upDataFirst null, and the
                                // indexer writes below would throw into the outer catch, ending
                                // the upload with the rows reported so far.
                                var upDataFirst = upDataAll.FirstOrDefault();
                                // The run period and a fixed validity range overwrite any values
                                // from the file; this happens before validation, so validation and
                                // the save both see the overwritten values.
                                upDataFirst["FiscalYear"] = FiscalYearRun;
                                upDataFirst["FiscalPeriod"] = FiscalPeriodRun;
                                upDataFirst["StartDate"] = effDate;
                                upDataFirst["EndDate"] = "99991231";

                                lists.Add(upDataFirst);

                                // WithAuth is false, so no EmployeeID authorization check is made
                                // and reference lookups use GetStore. On failure errImport holds
                                // the localized text and typeProcessError holds the message id.
                                CekStandardValidasiUploadJurnal(false, upDataFirst, coloumns, UserData, tableName, db, ref errImport,ref typeProcessError);

                                if (string.IsNullOrEmpty(errImport))
                                {
                                    // The clear step runs only for rows that passed validation and
                                    // only when not simulating, so a row that fails validation
                                    // never deletes existing balances.
                                    if (IsClearFirst == "1" && !simulate)
                                    {
                                        //delete data table
                                        var listFilter2 = new List<WhereClause>();
                                        listFilter2.Clear();
                                        // Dictionary indexers throw KeyNotFoundException when a
                                        // key is missing, so a row without CompanyID, GlAccount or
                                        // CostCenter ends the whole upload through the outer
                                        // catch.
                                        listFilter2.Add(new WhereClause() { FieldName = "CompanyID", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["CompanyID"].ToString() });
                                        listFilter2.Add(new WhereClause() { FieldName = "FiscalPeriod", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["FiscalPeriod"].ToString() });
                                        listFilter2.Add(new WhereClause() { FieldName = "FiscalYear", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["FiscalYear"].ToString() });
                                        listFilter2.Add(new WhereClause() { FieldName = "GlAccount", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["GlAccount"].ToString() });
                                        listFilter2.Add(new WhereClause() { FieldName = "CostCenter", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["CostCenter"].ToString() });
                                        // The rows to delete always come from PTRFICOMPACCBALANCE,
                                        // whatever tableName the new rows are inserted into.
                                        var dtBalance = db.GetData("PTRFICOMPACCBALANCE", listFilter2).ToList();
                                        var delTable = new SolreraDataTable(db, "PTRFICOMPACCBALANCE");
                                        delTable.FieldStructure = db.GetTableStructure("PTRFICOMPACCBALANCE").ToList();
                                        if (dtBalance.Count() > 0)
                                        {
                                            // Only matching rows are handed to the delete;
                                            // SaveNonCommit is called only when at least one
                                            // exists.
                                            delTable.DeleteDataRows = dtBalance.ToList();
                                            delTable.SaveNonCommit(Token);
                                        }
                                    }
                                    
                                    // With simulate true no insert happens, so the row is reported
                                    // by the message.text check below based on the message as it
                                    // stood before this row.
                                    if (!simulate)
                                    {

                                        // SaveTableData reports failure by setting text on the ref
                                        // message rather than by throwing.
                                        SoldeVex.PriveBex.Data.Element.InsertData.Instance.SaveTableData(tableName, lists, ActionSave.Save, forceAction, simulate, Token, ref message);
                                        
                                    }

                                    // Any text in message after the save marks the row as Error,
                                    // with the message id as remark.
                                    if (!string.IsNullOrWhiteSpace(message.text))
                                    {
                                        var resultRow = new
                                        {
                                            RecordKe = rowNumber,
                                            COLUM1_GL_ACCOUNT = upDataFirst["GlAccount"].ToString(),
                                            COLUM2_COST_CENTER = "",
                                            STATUS = "Error",
                                            remarkMessageID = message.id,
                                            textError = message.text
                                        };
                                        // Each row adds to exactly one of totalRowError and
                                        // totalRowComplete.
                                        totalRowError++;

                                        arrTemp.Add(resultRow);
                                        // message is shared across all rows, so it is emptied
                                        // here; without this every later row would also be
                                        // reported as Error.
                                        message.id = null;
                                        message.text = null;
                                    }
                                    else
                                    {
                                        var resultRow = new
                                        {
                                            RecordKe = rowNumber,
                                            COLUM1_GL_ACCOUNT = upDataFirst["GlAccount"].ToString(),
                                            COLUM2_COST_CENTER = "",
                                            STATUS = "Success",
                                            remarkMessageID = "",
                                            textError = ""
                                        };
                                        // Counts rows that passed validation and, when not
                                        // simulating, were saved without message text.
                                        totalRowComplete++;

                                        arrTemp.Add(resultRow);
                                    }

                                }
                                else
                                {

                                    // Validation failure: the message id from the validation
                                    // becomes remarkMessageID and its localized text becomes
                                    // textError; no delete or save was attempted for this row.
                                    var resultRow = new
                                    {
                                        RecordKe = rowNumber,
                                        COLUM1_GL_ACCOUNT = upDataFirst["GlAccount"].ToString(),
                                        COLUM2_COST_CENTER = "",
                                        STATUS = "Error",
                                        remarkMessageID = typeProcessError,
                                        textError = errImport
                                    };
                                    totalRowError++;

                                    arrTemp.Add(resultRow);
                                    message.id = null;
                                    message.text = null;
                                }

                                // Advances for every row whatever its outcome, so RecordKe always
                                // matches the row's position in the sheet.
                                rowNumber++;
                            }
                        }
                        else
                        {
                            // Setting err before throwing makes the catch build the message with
                            // id "UPLOADSTATUS" instead of the generic "000005".
                            err = "Can't insert data because period control is closing!";
                            typeErrorAction = "UPLOADSTATUS";
                            throw (new Exception(err));
                        }
                        
                    }
                    else
                    {
                        // Reached when no PTRACCCONTROL row matches the given period, year and
                        // company; the catch uses id "UPLOADSTATUSPERIOD".
                        err = "Can't insert data because there is not this period or this company id!";
                        typeErrorAction = "UPLOADSTATUSPERIOD";
                        throw (new Exception(err));
                    }

                }

            }
            catch (Exception ex)
            {
                // An empty err means the exception came from somewhere other than the two period
                // checks, for example the file read, the database or a missing key. Rows reported
                // before the exception stay in arrTemp and in the counts.
                if (err == "")
                {
                    err = ex.Message;
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, err);
                }
                else
                {
                    message = GetMessage.GetMessageWithParam(typeErrorAction, UserData.LangId, err);
                }
            }
            // The result is filled on every path, including after an exception; the same message
            // is also returned through the ref parameter.
            uploadResult.data = arrTemp;
            uploadResult.totalError = totalRowError;
            uploadResult.totalSucces = totalRowComplete;
            uploadResult.totalWarning = totalRowWarning;
            uploadResult.message = message;
            return uploadResult;

        }

        /// <summary>
        /// Uploads journal documents from two sheets: the first holds headers and the second holds
        /// items, joined by DocNo. For each number from 0 up to the highest header DocNo it gathers
        /// that number's items, validates them, checks that debit equals credit in both currencies,
        /// validates the header, checks period consistency and period control, and, when not
        /// simulating, saves header and items together through SysCore.SaveDocument. One result
        /// entry is produced per document number, with the number itself in COLUM1_GL_ACCOUNT.
        /// </summary>
        public SoldeVex.PriveBex.Core.Application.Message.UploadResult UploadJurnal(string tableName, string tmpFilePath, string Token, bool forceAction, bool simulate, ref SoldeVex.PriveBex.Core.Application.Message.SolreraMessage message, string CompanyID, string FiscalYearRun, string FiscalPeriodRun)
        {
            // Disposed when the method returns.
            using var db = DatabaseFactory.Create();
            ArrayList arrTemp = new ArrayList();
            var errImport = string.Empty;
            var uploadResult = new UploadResult();
            var rowNumber = 1;
            UserData UserData = UserData.GetByToken(Token);
            string err = "";
            var totalRowError = 0;
            var totalRowComplete = 0;
            var totalRowWarning = 0;
            // Holds the message id of the latest validation call and is reported as
            // remarkMessageID for every error entry.
            string msgid = "";
            string typeErrorAction = string.Empty;
            // errValidation receives each validation result. typeErrorProcessShow holds header
            // validation text and errDetail holds item validation text, each prefixed with a table
            // name for the report.
            var errValidation = string.Empty;
            var typeErrorProcessShow = string.Empty;
            var errDetail = string.Empty;
            try
            {
                // Returns every sheet of the workbook; index 0 is read as the header sheet and
                // index 1 as the item sheet.
                var excelSheets = GetData.Instance.GetAllDataFromExcel(tmpFilePath, ref errImport);
                if (!string.IsNullOrWhiteSpace(errImport))
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, errImport);
                    throw (new Exception(errImport));
                }
                if (excelSheets == null)
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, "Unexpected File Format or Template.");
                }
                else
                {
                    //cek perioda actived
                    var listFilter = new List<WhereClause>();
                    listFilter.Clear();
                    // Period and year are added to the filter only when FiscalPeriodRun is
                    // non-empty; otherwise any PTRACCCONTROL row for the company satisfies the
                    // check.
                    if (FiscalPeriodRun != "" && FiscalPeriodRun != "")
                    {
                        listFilter.Add(new WhereClause() { FieldName = "FiscalPeriod", Operator = WhereClauseOperator.Equal, TargetValue = FiscalPeriodRun });
                        listFilter.Add(new WhereClause() { FieldName = "FiscalYear", Operator = WhereClauseOperator.Equal, TargetValue = FiscalYearRun });
                    }
                    listFilter.Add(new WhereClause() { FieldName = "CompanyID", Operator = WhereClauseOperator.Equal, TargetValue = CompanyID });
                    var dtControlPeriod = db.GetData("PTRACCCONTROL", listFilter).ToList();
                    // Unlike the balance upload, the control Status is not checked here; it is
                    // checked per document later, and only when DocStatus is "9".
                    if (dtControlPeriod.Count() > 0)
                    {
                        // First pass over the header sheet: rowJurnalHeader counts every row,
                        // including rows with a blank DocNo, and lastDocNo ends at the highest
                        // DocNo.
                        var rowJurnalHeader = 0;
                        var lastDocNo = 0;
                        foreach (DataRow row in excelSheets[0].Rows)
                        {
                            if (row["DocNo"].ToString() != "")
                            {
                                // Convert.ToInt32 throws FormatException on a non-numeric DocNo,
                                // which ends the upload through the outer catch.
                                lastDocNo = Math.Max(lastDocNo, Convert.ToInt32(row["DocNo"].ToString()));
                            }
                            rowJurnalHeader = rowJurnalHeader + 1;
                        }
                        // Each limit is checked on its own: 10 headers numbered up to 300 are
                        // rejected because the highest DocNo is over 250, and so are 260 headers
                        // numbered up to 5. The catch reports errImport with id "000005".
                        if (rowJurnalHeader > 250 || lastDocNo > 250)
                        {
                            errImport = "Can't insert data because period control is closing!";
                            typeErrorAction = "UPLOADMAXROW";
                            throw (new Exception(errImport));
                        }
                        // Runs from 0 to lastDocNo inclusive: headers numbered 1, 2 and 3 give
                        // four passes, with i equal to 0, 1, 2 and 3, and four result entries.
                        for (var i = 0; i <= lastDocNo; i++)
                        {
                            // Per-document state is reset here, so errors and sums from one
                            // document never reach the next.
                            errImport = string.Empty;
                            err = string.Empty;
                            var errCompCurr = string.Empty;
                            errDetail = string.Empty;
                            var docNoRow = 0;
                            var docType = string.Empty;
                            var tableNameJurnalHeader = string.Empty;
                            var UploadDataItems = new List<Dictionary<string, object>>();
                            // The item table name is taken from the TableName of the second sheet,
                            // and the header table name later from the first sheet.
                            var tableNameJurnalItem = excelSheets[1].TableName;
                            decimal sumCredit = 0;
                            decimal sumDebet = 0;
                            decimal sumCreditCompCurr = 0;
                            decimal sumDebetCompCurr = 0;

                            // Every item row is scanned once for each document number, so the work
                            // grows with items times documents.
                            foreach (DataRow row in excelSheets[1].Rows)
                            {
                                if (row["DocNo"].ToString() != "")
                                {
                                    docNoRow = Convert.ToInt32(row["DocNo"].ToString());
                                    if (docNoRow == i)
                                    {
                                        // Fresh dictionaries for each item row, unlike the balance
                                        // upload, which shares them across rows.
                                        var upData = new Dictionary<string, object>();
                                        var Udata = new Dictionary<string, object>();
                                        var upDataAll = GetData.Instance.ExtractMDDataFromDataRow(tableNameJurnalItem, row, upData, Udata);
                                        upData.Clear();
                                        var dt = new SolreraDataTable(db, tableNameJurnalItem);
                                        var coloumns = dt.FieldStructure = db.GetTableStructure(tableNameJurnalItem).ToList();
                                        var catalog = db.GetTableCatalog(tableNameJurnalItem).FirstOrDefault();
                                        var keys = db.GetTableKey(tableNameJurnalItem).ToList();
                                        var identities = db.GetTableIndentity(tableNameJurnalItem).ToList();
                                        var upDataFirst = upDataAll.FirstOrDefault();
                                        // errValidation and msgid are overwritten by each call, so
                                        // after the loop they reflect the last item that was
                                        // validated.
                                        CekStandardValidasiUploadJurnal(false, upDataFirst, coloumns, UserData, tableNameJurnalItem, db, ref errValidation, ref msgid);

                                        //cek validasi upload item
                                        if (string.IsNullOrEmpty(errValidation))
                                        {
                                            // Each extracted item gets an empty DocNo and FlagCrud
                                            // "I", is wrapped in a dictionary keyed by the item
                                            // table name, and is collected for SaveDocument.
                                            foreach (var itemUpload in upDataAll)
                                            {
                                                itemUpload["DocNo"] = "";
                                                itemUpload["FlagCrud"] = "I";
                                                var objUploadData = new Dictionary<string, object>();
                                                objUploadData.Add(tableNameJurnalItem, itemUpload);
                                                UploadDataItems.Add(objUploadData);
                                                // The four amount columns go through
                                                // Convert.ToDecimal on their string form, which
                                                // throws FormatException on an empty or non-numeric
                                                // amount and ends the upload through the outer
                                                // catch. Items that failed validation are not
                                                // summed.
                                                sumCredit = sumCredit + Convert.ToDecimal(itemUpload["AmountCredit"].ToString());
                                                sumDebet = sumDebet + Convert.ToDecimal(itemUpload["AmountDebet"].ToString());
                                                sumCreditCompCurr = sumCreditCompCurr + Convert.ToDecimal(itemUpload["AmountCreditCompCurr"].ToString());
                                                sumDebetCompCurr = sumDebetCompCurr + Convert.ToDecimal(itemUpload["AmountDebetCompCurr"].ToString());

                                                tableNameJurnalHeader = excelSheets[0].TableName;
                                                // For every item, the headers with the same DocNo
                                                // are scanned to compare year plus period and
                                                // CompanyID; a header of 2015 and 05 against an item
                                                // of 2015 and 06 compares "201505" with "201506" and
                                                // sets err.
                                                foreach (DataRow row1 in excelSheets[0].Rows)
                                                {
                                                    if (row1["DocNo"].ToString() != "")
                                                    {
                                                        docNoRow = Convert.ToInt32(row1["DocNo"].ToString());
                                                        if (docNoRow == i)
                                                        {
                                                            if (row1["FiscalYear"].ToString() + row1["FiscalPeriod"].ToString() != itemUpload["FiscalYear"].ToString() + itemUpload["FiscalPeriod"].ToString())
                                                            {
                                                                err = "Field FicalPeriod - FiscalYear Header doesn't match with FicalPeriod - FiscalYear Item";
                                                            }
                                                            else if (row1["CompanyID"].ToString() != itemUpload["CompanyID"].ToString())
                                                            {
                                                                err = "Field CompanyID Header doesn't match with CompanyID Item";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An item validation failure sets errImport, which
                                            // skips the header step for this document. errImport
                                            // is reset only at the start of each document, so a
                                            // later item that passes does not clear it, while the
                                            // text kept is from the last failing item.
                                            errImport = errValidation;
                                            errDetail = tableNameJurnalItem + " - " + errValidation;
                                        }

                                    }
                                }
                            }
                            // The balance checks run after all items, and this assignment replaces
                            // any header or item mismatch text in err; debit 100 against credit 90
                            // gives the imbalance message.
                            if (sumDebet != sumCredit)
                            {
                                err = "Debet Amount and Credit Amount is not balance";
                            }
                            // The company-currency imbalance is kept in errCompCurr, separate from
                            // err, so both can be reported together.
                            if (sumDebetCompCurr != sumCreditCompCurr)
                            {
                                errCompCurr = "Debet Amount Company Currency and Credit Amount Company Currency is not balance";
                            }
                            // Headers are only looked at when every item of this document passed
                            // validation.
                            if (string.IsNullOrEmpty(errImport))
                            {
                                // Reset per document, so a header error from the previous document
                                // is not reported again here.
                                typeErrorProcessShow = string.Empty;
                                tableNameJurnalHeader = excelSheets[0].TableName;
                                foreach (DataRow row in excelSheets[0].Rows)
                                {
                                    if (row["DocNo"].ToString() != "")
                                    {
                                        docNoRow = Convert.ToInt32(row["DocNo"].ToString());
                                        // docType is read from each header row; at the time of the
                                        // save it holds the DocType of the matching header and is
                                        // passed to SaveDocument as the document type.
                                        docType = row["DocType"].ToString();
                                        if (docNoRow == i)
                                        {
                                            var upData = new Dictionary<string, object>();
                                            var Udata = new Dictionary<string, object>();
                                            var upDataAll = GetData.Instance.ExtractMDDataFromDataRow(tableNameJurnalHeader, row, upData, Udata);
                                            upData.Clear();
                                            var dt = new SolreraDataTable(db, tableNameJurnalHeader);
                                            var coloumns = dt.FieldStructure = db.GetTableStructure(tableNameJurnalHeader).ToList();
                                            var catalog = db.GetTableCatalog(tableNameJurnalHeader).FirstOrDefault();
                                            var keys = db.GetTableKey(tableNameJurnalHeader).ToList();
                                            var identities = db.GetTableIndentity(tableNameJurnalHeader).ToList();
                                            var upDataFirst = upDataAll.FirstOrDefault();
                                            // The header is validated against the structure of the
                                            // header table, without authorization, just as the
                                            // items are.
                                            CekStandardValidasiUploadJurnal(false, upDataFirst, coloumns, UserData, tableNameJurnalHeader, db, ref errValidation, ref msgid);
                                            // Consistency checks and saving happen only when the
                                            // header is valid and no imbalance or header-item
                                            // mismatch was found.
                                            if (string.IsNullOrEmpty(errValidation) && string.IsNullOrEmpty(err) && string.IsNullOrEmpty(errCompCurr))
                                            {
                                                //cek validasi validasi 201505
                                                if (upDataFirst["FiscalYear"].ToString() + upDataFirst["FiscalPeriod"].ToString() != upDataFirst["PostingDate"].ToString().Substring(0, 6))
                                                {
                                                    // Messages at this stage are prefixed with the
                                                    // tableName argument.
                                                    err = tableName + " - Field PostingDate doesn't match with field FiscalYear - FiscalPeriod";
                                                }
                                                else if (upDataFirst["FiscalPeriod"].ToString() + "-" + upDataFirst["FiscalYear"].ToString() != upDataFirst["FiscalPeriodYear"].ToString())
                                                {
                                                    err = tableName + " - Field FiscalPeriodYear doesn't match with field FiscalYear - FiscalPeriod";
                                                }
                                                else if (upDataFirst["PostingDate"].ToString().Substring(0, 6) != upDataFirst["FiscalPeriodYear"].ToString().Substring(3, 4) + upDataFirst["FiscalPeriodYear"].ToString().Substring(0, 2))
                                                {
                                                    // Rebuilds year plus period from FiscalPeriodYear:
                                                    // for "05-2015", characters 3 to 6 give "2015" and
                                                    // characters 0 to 1 give "05", so "201505".
                                                    err = tableName + " - Field PostingDate doesn't match with field FiscalPeriodYear";
                                                }
                                                else
                                                {
                                                    var listCompId = new List<WhereClause>();
                                                    listCompId.Clear();
                                                    listCompId.Add(new WhereClause() { FieldName = "FiscalPeriod", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["FiscalPeriod"].ToString() });
                                                    listCompId.Add(new WhereClause() { FieldName = "FiscalYear", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["FiscalYear"].ToString() });
                                                    listCompId.Add(new WhereClause() { FieldName = "CompanyID", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["CompanyID"].ToString() });
                                                    // Looks up the control row for the header's own
                                                    // period, year and company, not for the run
                                                    // parameters.
                                                    var dtControlPeriodCompId = db.GetData("PTRACCCONTROL", listCompId).ToList();
                                                    // DocStatus "9" requires a control row for that
                                                    // exact period whose Status is neither "C" nor "C1";
                                                    // other statuses take the company-wide comparison
                                                    // below.
                                                    if (upDataFirst["DocStatus"].ToString() == "9")
                                                    {
                                                        if (dtControlPeriodCompId.Count() > 0)
                                                        {
                                                            if (dtControlPeriodCompId.FirstOrDefault()["Status"].ToString() == "C")
                                                            {
                                                                err = tableName + " - Can't insert data because period control is Closing";
                                                            }
                                                            else if (dtControlPeriodCompId.FirstOrDefault()["Status"].ToString() == "C1")
                                                            {
                                                                err = tableName + " - Can't insert data because period control is Check";
                                                            }
                                                            else
                                                            {
                                                                if (!simulate)
                                                                {
                                                                    // The document is saved as module "FIN" with the
                                                                    // header list and the collected items; SaveDocument
                                                                    // reports failure through msg.text, which becomes
                                                                    // err.
                                                                    var sysCore = new SoldeVex.PriveBex.Business.Finance.SysCore();
                                                                    var msg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                                                                    string keyValue = "";
                                                                    sysCore.SaveDocument("FIN", docType, upDataAll, UploadDataItems, ActionSave.Save, false, false, Token, ref keyValue, ref msg,"WinSvc");
                                                                    if (!string.IsNullOrEmpty(msg.text))
                                                                        err = tableName + " - " + msg.text;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            err = tableName + " - Can't insert data because there isn't this period or this company id & document status is Post";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For other statuses, only the company filter is
                                                        // used, and the first row GetData returns supplies
                                                        // the control period.
                                                        var listCompId1 = new List<WhereClause>();
                                                        listCompId1.Clear();
                                                        listCompId1.Add(new WhereClause() { FieldName = "CompanyID", Operator = WhereClauseOperator.Equal, TargetValue = upDataFirst["CompanyID"].ToString() });
                                                        var dtControlPeriodCompId1 = db.GetData("PTRACCCONTROL", listCompId1).ToList();
                                                        if (dtControlPeriodCompId1.Count() > 0)
                                                        {
                                                            // Year and period are joined as text and converted
                                                            // to a number: control 2015 and "05" give 201505, so
                                                            // a header of 2015 and "04" (201504) is rejected
                                                            // while 2015 and "06" (201506) is allowed.
                                                            var oldPeriod = Convert.ToDecimal(dtControlPeriodCompId1.FirstOrDefault()["FiscalYear"].ToString() + dtControlPeriodCompId1.FirstOrDefault()["FiscalPeriod"].ToString());
                                                            var newPeriod = Convert.ToDecimal(upDataFirst["FiscalYear"].ToString() + upDataFirst["FiscalPeriod"].ToString());
                                                            // A period equal to the control period is accepted,
                                                            // as is any later one.
                                                            if (newPeriod >= oldPeriod)
                                                            {

                                                                if (!simulate)
                                                                {
                                                                    var sysCore = new SoldeVex.PriveBex.Business.Finance.SysCore();
                                                                    var msg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                                                                    string keyValue = "";
                                                                    sysCore.SaveDocument("FIN", docType, upDataAll, UploadDataItems, ActionSave.Save, false, false, Token, ref keyValue, ref msg, "WinSvc");
                                                                    if (!string.IsNullOrEmpty(msg.text))
                                                                        err = tableName + " - " + msg.text;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                err = tableName + " - Can't insert data because the data period can't be smaller than the control period";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            err = tableName + " - Can't insert data because there isn't this company id";
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the header failed validation, or when
                                                // err or errCompCurr was already set. In the second
                                                // case errValidation is empty, so errImport stays
                                                // empty and the document is reported by the err and
                                                // errCompCurr branches below.
                                                errImport = errValidation;
                                                typeErrorProcessShow = tableName + " - " + errValidation;
                                            }
                                        }
                                    }
                                }

                            }

                            // An empty errImport means items and header passed validation; the
                            // entry then depends only on err, from mismatches, period checks or
                            // the save, and on errCompCurr.
                            if (string.IsNullOrEmpty(errImport))
                            {
                                // err alone gives an Error entry with err as the text.
                                if (string.IsNullOrEmpty(errCompCurr) && err != "")
                                {
                                    var resultRow = new
                                    {
                                        RecordKe = rowNumber,
                                        COLUM1_GL_ACCOUNT = i,
                                        COLUM2_COST_CENTER = "",
                                        STATUS = "Error",
                                        remarkMessageID = msgid,
                                        textError = err
                                    };
                                    totalRowError++;

                                    arrTemp.Add(resultRow);
                                    // message is not written in this method's loop; clearing it
                                    // keeps the caller's message empty for the catch and the
                                    // result.
                                    message.id = null;
                                    message.text = null;
                                }
                                else if (string.IsNullOrEmpty(err) && errCompCurr != "")
                                {
                                    var resultRow = new
                                    {
                                        RecordKe = rowNumber,
                                        COLUM1_GL_ACCOUNT = i,
                                        COLUM2_COST_CENTER = "",
                                        STATUS = "Error",
                                        remarkMessageID = msgid,
                                        textError = errCompCurr
                                    };
                                    totalRowError++;

                                    arrTemp.Add(resultRow);
                                    message.id = null;
                                    message.text = null;
                                }
                                else if (errCompCurr != "" && err != "")
                                {
                                    var resultRow = new
                                    {
                                        RecordKe = rowNumber,
                                        COLUM1_GL_ACCOUNT = i,
                                        COLUM2_COST_CENTER = "",
                                        STATUS = "Error",
                                        remarkMessageID = msgid,
                                        textError = err + " & " + errCompCurr
                                    };
                                    totalRowError++;
                                    arrTemp.Add(resultRow);
                                    message.id = null;
                                    message.text = null;
                                }
                                else
                                {
                                    // No error text at all; when simulating, this means every
                                    // check passed without anything being saved.
                                    var resultRow = new
                                    {
                                        RecordKe = rowNumber,
                                        COLUM1_GL_ACCOUNT = i,
                                        COLUM2_COST_CENTER = "",
                                        STATUS = "Success",
                                        remarkMessageID = "",
                                        textError = ""
                                    };
                                    totalRowComplete++;
                                    arrTemp.Add(resultRow);
                                }
                            }
                            else
                            {
                                // errImport is set: the report text is built from item validation
                                // text (errDetail), header validation text (typeErrorProcessShow),
                                // and err and errCompCurr.
                                var typeErrorProcessER = string.Empty;
                                // Item failure only: the item table name and validation text are
                                // reported, since the header was never checked.
                                if (string.IsNullOrEmpty(typeErrorProcessShow) && errDetail != "")
                                {
                                    typeErrorProcessER = errDetail;
                                }
                                else if (string.IsNullOrEmpty(errDetail) && typeErrorProcessShow != "")
                                {
                                    // Header failure together with other errors joins them, for
                                    // example "T - text & Debet Amount and Credit Amount is not
                                    // balance".
                                    if (err != "" && errCompCurr != "")
                                    {
                                        typeErrorProcessER = typeErrorProcessShow + " & " + err + " & " + errCompCurr;
                                    }
                                    else if (string.IsNullOrEmpty(err) && errCompCurr != "")
                                    {
                                        typeErrorProcessER = typeErrorProcessShow + " & " + errCompCurr;
                                    }
                                    else if (string.IsNullOrEmpty(errCompCurr) && err != "")
                                    {
                                        typeErrorProcessER = typeErrorProcessShow + " & " + err;
                                    }
                                    else
                                    {
                                        typeErrorProcessER = typeErrorProcessShow;
                                    }
                                }
                                else
                                {
                                    // Both item and header texts present: joined with " & ".
                                    typeErrorProcessER = typeErrorProcessShow + " & " + errDetail;
                                }

                                var resultRow = new
                                {
                                    RecordKe = rowNumber,
                                    COLUM1_GL_ACCOUNT = i,
                                    COLUM2_COST_CENTER = "",
                                    STATUS = "Error",
                                    remarkMessageID = msgid,
                                    textError = typeErrorProcessER
                                };
                                totalRowError++;

                                arrTemp.Add(resultRow);
                                message.id = null;
                                message.text = null;
                            }
                            // Counts document numbers, not sheet rows, so RecordKe is i plus 1.
                            rowNumber++;
                        }
                    }
                    else
                    {
                        // No PTRACCCONTROL row for the company, and for the period when one is
                        // given: nothing is processed and the catch reports this text.
                        errImport = "Can't insert data because there is not this period or this company id!";
                        typeErrorAction = "UPLOADSTATUSPERIOD";
                        throw (new Exception(errImport));
                    }
                }

            }
            catch (Exception ex)
            {
                // Both branches use id "000005"; the text is errImport when it was set before the
                // exception and the exception message otherwise. Entries added before the
                // exception stay in the result.
                if (errImport == "")
                {
                    errImport = ex.Message;
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, errImport);
                }
                else
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, errImport);
                }
            }
            // Returned on every path, with the same message also passed back through the ref
            // parameter.
            uploadResult.data = arrTemp;
            uploadResult.totalError = totalRowError;
            uploadResult.totalSucces = totalRowComplete;
            uploadResult.totalWarning = totalRowWarning;
            uploadResult.message = message;
            return uploadResult;

        }
        /// <summary>
        /// Checks one record against the table structure, field by field in the order of coloumns,
        /// and stops at the first failure. Only fields present in DataUpload are checked. On
        /// failure err receives the localized text and msgid the message id; when everything passes
        /// both stay empty. With WithAuth true, EmployeeID values are checked against the
        /// authorization list and reference lookups use GetStoreAuth. An exception sets err to its
        /// message and leaves msgid as it was.
        /// </summary>
        public void CekStandardValidasiUploadJurnal(bool WithAuth, Dictionary<string, object> DataUpload, List<TableStructure> coloumns, UserData UserData, string TableName, IDatabase db, ref string err, ref string msgid)
        {
            // Set only by the required-field and fixed-value failures; every failure also breaks
            // out of the loop directly, so the loop ends either way.
            var isError = false;
            // Both outputs are reset at the start so a caller reusing its variables never sees a
            // result left from an earlier record.
            msgid = "";
            // Filled only by the EmployeeID authorization lookup and then used by GetStoreAuth for
            // later fields in the same call.
            string authObjectName = "";
            err = "";
            try
            {
                foreach (var item in coloumns)
                {

                    if (!isError)
                    {
                        // Columns without a key in DataUpload are skipped, so a partial record is
                        // checked only on the fields it has.
                        if (DataUpload.ContainsKey(item.FieldName))
                        {

                            // A null value here throws NullReferenceException, which the catch
                            // turns into err.
                            var valueFieldData = DataUpload[item.FieldName].ToString();
                            string formatRef = item.FormatRef;
                            // Primary-key, not-null and required fields must be non-empty, except
                            // for the four audit fields; an empty GlAccount, for example, gives
                            // MDVAL23 with the field name.
                            if (item.IsPrimaryKey || !item.AllowNull || item.IsRequired)
                            {
                                if (valueFieldData == "" && item.FieldName != "CreateBy" && item.FieldName != "CreateDate" && item.FieldName != "ChangeBy" && item.FieldName != "ChangeDate")
                                {
                                    msgid = "MDVAL23";
                                    var msgError = GetMessage.GetMessageWithParam("MDVAL23", UserData.LangId, item.FieldName);
                                    err = msgError.text;
                                    isError = true;
                                    break;
                                }
                            }
                            // A date must be exactly 8 characters and parse as a non-zero integer,
                            // with month at most 12 and day at most 31, and at most 29 in
                            // February. "2015-5-1" has 8 characters but does not parse, "20151301"
                            // fails on the month, and "20150230" fails the February rule.
                            if (formatRef == "date" && !string.IsNullOrEmpty(valueFieldData))
                            {
                                if (valueFieldData.Length != 8)
                                { //'MDDATE'
                                    var msgError = GetMessage.GetMessageWithParam("MDDATE", UserData.LangId, item.FieldName);
                                    err = msgError.text;
                                    msgid = "MDDATE";
                                    break;
                                }
                                else
                                {
                                    int isDecDate = 0;
                                    int.TryParse(valueFieldData, out isDecDate);
                                    if (isDecDate == 0)
                                    { //'MDDATE'
                                        var msgError = GetMessage.GetMessageWithParam("MDDATE", UserData.LangId, item.FieldName);
                                        err = msgError.text;
                                        msgid = "MDDATE";
                                        break;
                                    }
                                    else
                                    {
                                        int year = 0;
                                        // Characters 0 to 3 are the year, 4 to 5 the month and 6
                                        // to 7 the day; the year is parsed but not checked.
                                        int.TryParse(valueFieldData.Substring(0, 4), out year);
                                        int month = 0;
                                        int.TryParse(valueFieldData.Substring(4, 2), out month);
                                        if (month > 12)
                                        { //'MDDATE'
                                            var msgError = GetMessage.GetMessageWithParam("MDDATE", UserData.LangId, item.FieldName);
                                            err = msgError.text;
                                            msgid = "MDDATE";
                                            break;
                                        }
                                        else
                                        {
                                            int day = 0;
                                            int.TryParse(valueFieldData.Substring(6, 2), out day);
                                            if (day <= 31)
                                            {
                                                if (month == 2)
                                                {
                                                    if (day > 29)
                                                    { //'MDDATE'
                                                        var msgError = GetMessage.GetMessageWithParam("MDDATE", UserData.LangId, item.FieldName);
                                                        err = msgError.text;
                                                        msgid = "MDDATE";
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            { //'MDDATE'
                                                var msgError = GetMessage.GetMessageWithParam("MDDATE", UserData.LangId, item.FieldName);
                                                err = msgError.text;
                                                msgid = "MDDATE";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (formatRef == "amount" && !string.IsNullOrEmpty(valueFieldData))
                            {

                                // For amount fields only the length of the text is compared with
                                // the column length.
                                if (valueFieldData.Length > item.Length)
                                {//'MDCKLENGTH' ckecklengthcolom
                                    var msgError = GetMessage.GetMessageWithParam("MDCKLENGTH", UserData.LangId, item.FieldName + "$" + item.Length);
                                    err = msgError.text;
                                    break;
                                }
                            }
                            else if (formatRef == "amountencrypt" && !string.IsNullOrEmpty(valueFieldData))
                            {
                                // The value must parse as a float other than zero, so "0" and
                                // non-numeric text both fail with MDCKFORMAT; a parsed value still
                                // fails if its text is longer than the column.
                                float AmountCek = 0;
                                float.TryParse(valueFieldData, out AmountCek);
                                if (AmountCek == 0)
                                {//'MDCKFORMAT'
                                    var msgError = GetMessage.GetMessageWithParam("MDCKFORMAT", UserData.LangId, item.FieldName + "$ 2000");
                                    err = msgError.text;
                                    msgid = "MDCKFORMAT";
                                    break;
                                }
                                if (valueFieldData.Length > item.Length)
                                {//'MDCKLENGTH' ckecklengthcolom
                                    var msgError = GetMessage.GetMessageWithParam("MDCKLENGTH", UserData.LangId, item.FieldName + "$" + item.Length);
                                    err = msgError.text;
                                    msgid = "MDCKFORMAT";
                                    break;
                                }
                            }
                            else if (formatRef == "time" && !string.IsNullOrEmpty(valueFieldData))
                            {
                                // The value must parse as a non-zero integer: "0930" gives 930 and
                                // passes, while "0000" and "9:30" fail; then its length is
                                // compared with the column.
                                int TimeCek = 0;
                                int.TryParse(valueFieldData, out TimeCek);
                                if (TimeCek == 0)
                                {//'MDCKFORMAT'
                                    var msgError = GetMessage.GetMessageWithParam("MDCKFORMAT", UserData.LangId, item.FieldName + "$ 2359");
                                    err = msgError.text;
                                    msgid = "MDCKFORMAT";
                                    break;
                                }
                                if (valueFieldData.Length > item.Length)
                                {//'MDCKLENGTH' ckecklengthcolom
                                    var msgError = GetMessage.GetMessageWithParam("MDCKLENGTH", UserData.LangId, item.FieldName + "$" + item.Length);
                                    err = msgError.text;
                                    msgid = "MDCKLENGTH";
                                    break;
                                }
                            }
                            else
                            {
                                // Any other format only has its length checked, and an EmployeeID
                                // field may also get the authorization check.
                                if (valueFieldData.Length > item.Length)
                                {//'MDCKLENGTH' ckecklengthcolom
                                    var msgError = GetMessage.GetMessageWithParam("MDCKLENGTH", UserData.LangId, item.FieldName + "$" + item.Length);
                                    err = msgError.text;
                                    msgid = "MDCKLENGTH";
                                    break;
                                }
                                else if (item.FieldName == "EmployeeID" && WithAuth)
                                {
                                    // The module type comes from PCMEPMDLIST for this table, then
                                    // the authorization object name from Value1 of the
                                    // PCMEPGENPARAM row with parameter "PHRPA_IMPORT_MODULE" for
                                    // that module. FirstOrDefault followed by an indexer throws
                                    // when no PCMEPMDLIST row exists, and the catch reports it.
                                    string ModuleType = "";
                                    var listFilter = new List<WhereClause>();
                                    listFilter.Clear();
                                    listFilter.Add(new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = TableName });
                                    ModuleType = db.GetData("PCMEPMDLIST", listFilter).FirstOrDefault()["ModuleType"].ToString();
                                    listFilter.Clear();
                                    listFilter.Add(new WhereClause() { FieldName = "Parameter", Operator = WhereClauseOperator.Equal, TargetValue = "PHRPA_IMPORT_MODULE" });
                                    listFilter.Add(new WhereClause() { FieldName = "Module", Operator = WhereClauseOperator.Equal, TargetValue = ModuleType });
                                    var tbl = db.GetData("PCMEPGENPARAM", listFilter);
                                    if (tbl.Count() > 0)
                                    {
                                        authObjectName = tbl.FirstOrDefault()["Value1"].ToString();
                                    }

                                    // Without an authorization object name no EmployeeID check is
                                    // made.
                                    if (authObjectName != "")
                                    {
                                        var authObject = new SoldeVex.PriveBex.Business.AuthorizationObject.AuthObject();
                                        var listEmpAuth = authObject.ListEmpIDAuth(authObjectName, UserData.Token);
                                        // An empty authorization list applies no restriction.
                                        if (listEmpAuth.Count() == 0)
                                        {//CONTINUE
                                        }
                                        else
                                        {
                                            // Only the first row's EmployeeID is used, with spaces
                                            // removed, and the value passes if it occurs anywhere
                                            // in that text as a substring.
                                            var empID = listEmpAuth.FirstOrDefault()["EmployeeID"].ToString().Replace(" ", "");

                                            if (!empID.Contains(valueFieldData))
                                            {//'MDCKAUTHORIZATION'
                                                var msgError = GetMessage.GetMessageWithParam("MDCKAUTHORIZATION", UserData.LangId, item.FieldName + "$" + valueFieldData);
                                                err = msgError.text;
                                                msgid = "MDCKAUTHORIZATION";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Non-empty values also go through the fixed-value and reference-table
                            // checks, even after their format check passed.
                            if (valueFieldData != "")
                            {
                                var listFilter1 = new List<WhereClause>();
                                listFilter1.Add(new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = TableName });
                                listFilter1.Add(new WhereClause() { FieldName = "FieldName", Operator = WhereClauseOperator.Equal, TargetValue = item.FieldName });
                                var sDataTableField = db.GetData("SDATATABLEFIELD", listFilter1);
                                if (sDataTableField.Count() > 0)
                                {
                                    var cekFixedData = sDataTableField.FirstOrDefault();
                                    string FixedValue = cekFixedData["FixedValue"].ToString();
                                    if (!string.IsNullOrEmpty(FixedValue))
                                    {
                                        // The value passes when the FixedValue text contains the
                                        // value followed by "=": a FixedValue holding "1=Yes"
                                        // accepts "1" and rejects "2".
                                        if (!FixedValue.Contains(valueFieldData + "="))
                                        {
                                            var msgError = GetMessage.GetMessageWithParam("MDCKCOMBO", UserData.LangId, valueFieldData + " $" + item.FieldName);
                                            msgid = "MDCKCOMBO";
                                            err = msgError.text;
                                            isError = true;
                                            break;
                                        }
                                    }
                                }
                                // For a field with a reference table, the field flagged with
                                // ValueField "1" in that table's structure is the key to match;
                                // without such a field the check is skipped.
                                if (!string.IsNullOrEmpty(item.TableRef))
                                {
                                    var sDataTableStruc = db.GetTableStructure(item.TableRef).ToList();
                                    var valueFields = sDataTableStruc.Where(x => x.ValueField == "1").ToList();
                                    if (valueFields.Count() > 0)
                                    {
                                        var cek_key_of_data = valueFields.FirstOrDefault().FieldName;
                                        IEnumerable<Dictionary<string, string>> CheckValue = new List<Dictionary<string, string>>();
                                        var storeTable = item.TableRef;
                                        listFilter1.Clear();
                                        listFilter1.Add(new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = item.TableRef });
                                        var sDataTable = db.GetData("SDATATABLE", listFilter1).FirstOrDefault();
                                        // When the reference table's TableType is not "01", its
                                        // StoreTable is resolved through SDATASOURCE to another
                                        // table, and that table's value field becomes the key if
                                        // it has one.
                                        if (sDataTable["TableType"].ToString() != "01")
                                        {
                                            listFilter1.Clear();
                                            listFilter1.Add(new WhereClause() { FieldName = "DataSourceName", Operator = WhereClauseOperator.Equal, TargetValue = sDataTable["StoreTable"].ToString() });
                                            var sDataSource = db.GetData("SDATASOURCE", listFilter1);
                                            if (sDataSource.Count() > 0)
                                            {
                                                if (sDataSource.FirstOrDefault()["TableName"].ToString() != "")
                                                {
                                                    storeTable = sDataSource.FirstOrDefault()["TableName"].ToString();
                                                    sDataTableStruc = db.GetTableStructure(storeTable).ToList();
                                                    valueFields = sDataTableStruc.Where(x => x.ValueField == "1").ToList();
                                                    if (valueFields.Count() > 0)
                                                    {
                                                        cek_key_of_data = valueFields.FirstOrDefault().FieldName;
                                                    }
                                                }
                                            }
                                        }
                                        // With WithAuth, the rows are read through GetStoreAuth
                                        // using the authorization object name found earlier in
                                        // this call; otherwise through GetStore.
                                        if (WithAuth)
                                        {
                                            CheckValue = GetData.Instance.GetStoreAuth(storeTable, "", authObjectName, UserData.Token);
                                        }
                                        else
                                        {
                                            CheckValue = GetData.Instance.GetStore(storeTable, "", UserData.Token);
                                        }
                                        // The whole store is loaded and filtered in parallel for a
                                        // row whose key equals the value as text; no match gives
                                        // MDCKCOMBO with the value and the reference table name.
                                        var listHasil = CheckValue.AsParallel().Where(data => data[cek_key_of_data].ToString() == valueFieldData).ToList();
                                        if (listHasil.Count() == 0)
                                        {
                                            var msgError = GetMessage.GetMessageWithParam("MDCKCOMBO", UserData.LangId, valueFieldData + " $" + item.TableRef);
                                            err = msgError.text;
                                            msgid = "MDCKCOMBO";
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a missing lookup row, ends validation with its
                // message in err and msgid left as it was.
                err = ex.Message;
            }
        }
        /// <summary>
        /// Uploads initial payroll cumulation rows from the first sheet. It first requires every
        /// INITPAYCUM column to be present in the sheet, then requires eleven fields per row to be
        /// non-empty and LastPeriod to have six characters. For each valid row, when not
        /// simulating, existing PHRPYTR0301CUM rows for the employee and run period are deleted.
        /// Four amounts are then computed and each is saved into tableName as its own record with a
        /// wage type from the payroll parameters. No period-control check and no structure
        /// validation is made here.
        /// </summary>
        public SoldeVex.PriveBex.Core.Application.Message.UploadResult UploadInitPayCumm(string tableName, string tmpFilePath, string Token, bool forceAction, bool simulate, ref SoldeVex.PriveBex.Core.Application.Message.SolreraMessage message)
        {
            // Disposed when the method returns.
            using var db = DatabaseFactory.Create();
            ArrayList arrTemp = new ArrayList();
            // upData and Udata are shared across rows; Udata is also reused as the record
            // dictionary that is saved.
            var upData = new Dictionary<string, object>();
            var Udata = new Dictionary<string, object>();
            var upDatas = new List<Dictionary<string, object>>();
            var errImport = string.Empty;
            var uploadResult = new UploadResult();
            UserData UserData = UserData.GetByToken(Token);
            // Built from DateTime.Today, so its time part is midnight; it is used for both
            // CreateDate and ChangeDate.
            string createdat = DateConverter.Instance.DatetimeToDateStrDB14(DateTime.Today);
            // 1-based row position reported in RecordKe.
            var excelSeq = 1;
            var totalRowError = 0;
            var totalRowComplete = 0;
            var totalRowWarning = 0;
            try
            {
                // Used only to look up the four wage types.
                SoldeVex.PriveBex.Business.PY.PY py = new SoldeVex.PriveBex.Business.PY.PY();

                var excelData = SoldeVex.PriveBex.Data.Element.GetData.Instance.GetDataFromExcel(tmpFilePath, ref errImport);
                if (!string.IsNullOrWhiteSpace(errImport))
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, errImport);
                    throw (new Exception(errImport));
                }

                // The column check always uses the INITPAYCUM structure, whatever tableName is
                // given. A missing column throws with MDCKCOL text, and the catch replaces message
                // with id "000005" carrying that text.
                var coloumns = db.GetTableStructure("INITPAYCUM").ToList();
                foreach (TableStructure item in coloumns)
                {
                    // A null table skips the column check and reaches the null branch below, which
                    // only sets the message.
                    if (excelData != null && !excelData.Columns.Contains(item.FieldName))
                    {
                        message = GetMessage.GetMessageWithParam("MDCKCOL", UserData.LangId, item.FieldName);

                        uploadResult.message = message;

                        throw (new Exception(message.text));
                    }
                }


                if (excelData == null)
                {
                    message = GetMessage.GetMessageWithParam("000005", UserData.LangId, "Unexpected File Format or Template.");
                }
                else
                {
                    foreach (DataRow row in excelData.Rows)
                    {
                        // Extraction always uses the INITPAYCUM definition; only the first
                        // returned dictionary is read.
                        var upDataAll = GetData.Instance.ExtractMDDataFromDataRow("INITPAYCUM", row, upData, Udata);
                        var upDataFirst = upDataAll.FirstOrDefault();
                        upData.Clear();

                        // Every value is trimmed before use; a missing key throws
                        // KeyNotFoundException and ends the upload through the catch, keeping the
                        // rows reported so far.
                        var EmployeeID = upDataFirst["EmployeeID"].ToString().Trim();
                        var LastPeriod = upDataFirst["LastPeriod"].ToString().Trim();
                        var TotReg = upDataFirst["TotReg"].ToString().Trim();
                        var TotIrreg = upDataFirst["TotIrreg"].ToString().Trim();
                        var RegNonTax = upDataFirst["RegNonTax"].ToString().Trim();
                        var PreTaxDed = upDataFirst["PreTaxDed"].ToString().Trim();
                        var IrregNonTax = upDataFirst["IrregNonTax"].ToString().Trim();
                        var FuncCostReg = upDataFirst["FuncCostReg"].ToString().Trim();
                        var FuncCostIrreg = upDataFirst["FuncCostIrreg"].ToString().Trim();
                        var TaxReg = upDataFirst["TaxReg"].ToString().Trim();
                        var TaxIrreg = upDataFirst["TaxIrreg"].ToString().Trim();

                        // Cleared after extraction so the saved record holds only the fields added
                        // below.
                        Udata.Clear();
                        // Only rows with all eleven fields filled and a six-character LastPeriod
                        // are processed. With "201506", characters 0 to 3 give year "2015" and
                        // characters 4 to 5 give month "06"; any other row becomes an Error entry
                        // without any save.
                        if (!string.IsNullOrEmpty(EmployeeID) && !string.IsNullOrEmpty(LastPeriod) && LastPeriod.Length ==6 && !string.IsNullOrEmpty(TotReg) && !string.IsNullOrEmpty(TotIrreg) && !string.IsNullOrEmpty(RegNonTax) && !string.IsNullOrEmpty(PreTaxDed) && !string.IsNullOrEmpty(IrregNonTax) && !string.IsNullOrEmpty(FuncCostReg) && !string.IsNullOrEmpty(FuncCostIrreg) && !string.IsNullOrEmpty(TaxReg) && !string.IsNullOrEmpty(TaxIrreg))
                        {
                            // The delete happens before the amounts are parsed; when simulating
                            // nothing is deleted.
                            if (!simulate)
                            {
                                var listFilter = new List<WhereClause>();
                                listFilter.Clear();
                                listFilter.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
                                // Existing cumulation rows are matched on employee and the run
                                // month and year taken from LastPeriod.
                                listFilter.Add(new WhereClause() { FieldName = "RunPeriodMonth", Operator = WhereClauseOperator.Equal, TargetValue = LastPeriod.Substring(4,2) });
                                listFilter.Add(new WhereClause() { FieldName = "RunPeriodYear", Operator = WhereClauseOperator.Equal, TargetValue = LastPeriod.Substring(0, 4) });
                                var dtCumulation = db.GetData("PHRPYTR0301CUM", listFilter).ToList();
                                var delTable = new SolreraDataTable(db, "PHRPYTR0301CUM");
                                delTable.FieldStructure = db.GetTableStructure("PHRPYTR0301CUM").ToList();
                                if (dtCumulation.Count() > 0)
                                {
                                    delTable.DeleteDataRows = dtCumulation.ToList();
                                    delTable.SaveNonCommit(Token);
                                }
                            }

                            // Pay period and run period are both set from LastPeriod;
                            // SplitIndicator, Number, Currency and Flag are fixed values shared by
                            // all four records.
                            Udata.Add("EmployeeID", EmployeeID);
                            Udata.Add("PayPeriodMonth", LastPeriod.Substring(4, 2));
                            Udata.Add("PayPeriodYear", LastPeriod.Substring(0, 4));
                            Udata.Add("RunPeriodMonth", LastPeriod.Substring(4, 2));
                            Udata.Add("RunPeriodYear", LastPeriod.Substring(0, 4));
                            Udata.Add("SplitIndicator", "1");
                            Udata.Add("Number", "1");
                            Udata.Add("Currency", "IDR");
                            Udata.Add("Flag", "D");
                            Udata.Add("CreateBy", UserData.UserName);
                            Udata.Add("ChangeBy", UserData.UserName);
                            Udata.Add("CreateDate", createdat);
                            Udata.Add("ChangeDate", createdat);


                            //INSERT REGTAXABLEINCOME
                            var wageTypeReg = py.GetPayrollParam("","","REGTAXABLEINCOME");
                            //INSERT IRREGTAXABLEINCOME
                            var wageTypeIrReg = py.GetPayrollParam("","", "IRREGTAXABLEINCOME");
                            //INSERT MONTHREGTAX
                            var wageTypeTaxReg = py.GetPayrollParam("","", "MONTHREGTAX");
                            //INSERT MONTHIREGTAX 
                            var wageTypeTaxIrReg = py.GetPayrollParam("", "", "MONTHIREGTAX");

                            // Worked example: TotReg 10000000, RegNonTax 500000, PreTaxDed 200000
                            // and FuncCostReg 300000 give 9000000; TotIrreg 2000000, IrregNonTax 0
                            // and FuncCostIrreg 100000 give 1900000. decimal.Parse throws
                            // FormatException on non-numeric text and ends the upload through the
                            // catch.
                            var RegTaxableIncome = (decimal.Parse(TotReg) - decimal.Parse(RegNonTax) - decimal.Parse(PreTaxDed) - decimal.Parse(FuncCostReg));
                            var IregTaxableIncome = (decimal.Parse(TotIrreg) - decimal.Parse(IrregNonTax) - decimal.Parse(FuncCostIrreg));
                            // The two tax amounts are taken as given, without subtraction.
                            var MonthRegTax = decimal.Parse(TaxReg);
                            var MonthIrRegTax = decimal.Parse(TaxIrreg);
                            // Each decimal is turned into text and passed through SQLUtil.SEN; the
                            // same output is stored in both Rate and Amount.
                            var encryptReg = SQLUtil.SEN(RegTaxableIncome.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
                            var encryptIrReg = SQLUtil.SEN(IregTaxableIncome.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
                            var encryptTaxReg = SQLUtil.SEN(MonthRegTax.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
                            var encryptTaxIrReg = SQLUtil.SEN(MonthIrRegTax.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");

                            //REGTAXABLEINCOME
                            var msgReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                            // success starts as true and changes only after a real save, so when
                            // simulating the record counts as succeeded.
                            var resReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraResult();
                            resReg.message = msgReg;
                            resReg.success = true;

                            // Dictionary.Add throws ArgumentException on an existing key, so the
                            // three per-record keys are removed first; Remove on an absent key
                            // just returns false.
                            Udata.Remove("WageType");
                            Udata.Remove("Rate");
                            Udata.Remove("Amount");

                            Udata.Add("WageType", wageTypeReg);
                            Udata.Add("Rate", encryptReg);
                            Udata.Add("Amount", encryptReg);
                            // A new list holds the same Udata dictionary; each save is called
                            // while Udata holds that record's values, and later Remove and Add
                            // calls change that same dictionary object.
                            upDatas = new List<Dictionary<string, object>>();
                            upDatas.Add(Udata);
                            if (!simulate)
                            {
                                // Failure is read from the message text that SaveTableData leaves
                                // in msgReg.
                                SoldeVex.PriveBex.Data.Element.InsertData.Instance.SaveTableData(tableName, upDatas, ActionSave.Save, forceAction, simulate, Token, ref msgReg);
                                resReg.message = msgReg;
                                resReg.success = string.IsNullOrEmpty(msgReg.text);
                            }

                            //IREGTAXABLEINCOME
                            var msgIrReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                            // Same steps as the first record, for the irregular taxable income.
                            var resIrReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraResult();
                            resIrReg.message = msgIrReg;
                            resIrReg.success = true;

                            Udata.Remove("WageType");
                            Udata.Remove("Rate");
                            Udata.Remove("Amount");

                            Udata.Add("WageType", wageTypeIrReg);
                            Udata.Add("Rate", encryptIrReg);
                            Udata.Add("Amount", encryptIrReg);
                            upDatas = new List<Dictionary<string, object>>();
                            upDatas.Add(Udata);
                            if (!simulate)
                            {
                                // Saved into tableName with the irregular wage type; its own
                                // message decides resIrReg.success.
                                SoldeVex.PriveBex.Data.Element.InsertData.Instance.SaveTableData(tableName, upDatas, ActionSave.Save, forceAction, simulate, Token, ref msgIrReg);
                                resIrReg.message = msgIrReg;
                                resIrReg.success = string.IsNullOrEmpty(msgIrReg.text);
                            }
                            
                            //MONTHREGTAX
                            var msgTaxReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                            // Same steps for the regular monthly tax record.
                            var resTaxReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraResult();
                            resTaxReg.message = msgTaxReg;
                            resTaxReg.success = true;

                            Udata.Remove("WageType");
                            Udata.Remove("Rate");
                            Udata.Remove("Amount");

                            Udata.Add("WageType", wageTypeTaxReg);
                            Udata.Add("Rate", encryptTaxReg);
                            Udata.Add("Amount", encryptTaxReg);
                            upDatas = new List<Dictionary<string, object>>();
                            upDatas.Add(Udata);
                            if (!simulate)
                            {
                                SoldeVex.PriveBex.Data.Element.InsertData.Instance.SaveTableData(tableName, upDatas, ActionSave.Save, forceAction, simulate, Token, ref msgTaxReg);
                                resTaxReg.message = msgTaxReg;
                                resTaxReg.success = string.IsNullOrEmpty(msgTaxReg.text);
                            }

                            //MONTHIREGTAX
                            var msgTaxIrReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraMessage();
                            // Same steps for the irregular monthly tax record.
                            var resTaxIrReg = new SoldeVex.PriveBex.Core.Application.Message.SolreraResult();
                            resTaxIrReg.message = msgTaxIrReg;
                            resTaxIrReg.success = true;

                            Udata.Remove("WageType");
                            Udata.Remove("Rate");
                            Udata.Remove("Amount");

                            Udata.Add("WageType", wageTypeTaxIrReg);
                            Udata.Add("Rate", encryptTaxIrReg);
                            Udata.Add("Amount", encryptTaxIrReg);
                            upDatas = new List<Dictionary<string, object>>();
                            upDatas.Add(Udata);
                            if (!simulate)
                            {
                                SoldeVex.PriveBex.Data.Element.InsertData.Instance.SaveTableData(tableName, upDatas, ActionSave.Save, forceAction, simulate, Token, ref msgTaxIrReg);
                                resTaxIrReg.message = msgTaxIrReg;
                                resTaxIrReg.success = string.IsNullOrEmpty(msgTaxIrReg.text);
                            }

                            //Jika success ke 4
                            if (resReg.success && resIrReg.success && resTaxReg.success && resTaxIrReg.success)
                            {
                                // Success needs all four saves to succeed; the remark fields come
                                // from the outer message, which this loop never writes.
                                var resultRow = new
                                {
                                    RecordKe = excelSeq,
                                    COLUM1 = EmployeeID,
                                    STATUS = "Success",
                                    remarkMessageID = message.id,
                                    textError = message.text
                                };
                                // Each valid row counts once, as Success or as Error, whichever of
                                // its four saves failed.
                                totalRowComplete++;

                                arrTemp.Add(resultRow);
                            }
                            else
                            {
                                //Kalau terjadi error salah satunya (Pertama)
                                var resultRow = new
                                {
                                    RecordKe = excelSeq,
                                    COLUM1 = EmployeeID,
                                    STATUS = "Error",
                                    remarkMessageID = message.id,
                                    textError = resReg.message.text + " # " + resIrReg.message.text + " # " + resTaxReg.message.text + " # " + resTaxIrReg.message.text
                                };
                                // The error text joins the four save messages with " # ", in
                                // order, and saves that succeeded leave empty parts, for example "
                                // # text #  # ".
                                totalRowError++;

                                arrTemp.Add(resultRow);
                            }



                        }
                        // kondisi awal kalau not null emolyee dan lastperiod
                        else
                        {
                            // Incomplete rows produce a different entry shape: RecordKe is text,
                            // COLUM1 holds a fixed notice, and there are no remark fields.
                            var resultRow = new
                            {
                                RecordKe = "Record ke-" + excelSeq,
                                COLUM1 = "Few fields are empty.",
                                STATUS = "Error"
                            };
                            totalRowError++;

                            arrTemp.Add(resultRow);

                        }

                        // Advances for every row, valid or not.
                        excelSeq++;
                    }

                }

            }
            catch (Exception ex)
            {
                // Every exception is reported with id "000005" and its own message; entries added
                // before it stay in the result.
                message = GetMessage.GetMessageWithParam("000005", UserData.LangId, ex.Message);
            }
            // Filled on every path, with the same message also returned through the ref parameter.
            uploadResult.data = arrTemp;
            uploadResult.totalError = totalRowError;
            uploadResult.totalSucces = totalRowComplete;
            uploadResult.totalWarning = totalRowWarning;
            uploadResult.message = message;
            return uploadResult;

        }
    }
}
