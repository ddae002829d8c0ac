/*
 * Tests the journal upload from end to end. Each test seeds control rows and builds documents with
 * Doc, then calls Upload, which packs the collected header and item rows into a two-sheet Excel
 * file for UploadJurnal (company C01, period 01 of 2026, the period the constructor opens).
 * Assertions read the returned STATUS, RecordKe and textError columns, the saved tables and the JV
 * counter.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using Xunit;

namespace SolreraER_Beta.Tests
{
    public class UploadJurnalTests : TestDatabase
    {
        /// <summary>
        /// Doc passes each list to Row with exactly as many values, in the same order: eight for a
        /// header and ten for an item.
        /// </summary>
        private const string HeaderFields = "DocNo,DocType,CompanyID,FiscalYear,FiscalPeriod,FiscalPeriodYear,PostingDate,DocStatus";
        private const string ItemFields = "DocNo,ItemNo,CompanyID,FiscalYear,FiscalPeriod,GlAccount,AmountDebet,AmountCredit,AmountDebetCompCurr,AmountCreditCompCurr";
        /// <summary>
        /// Filled by Doc and read only by Upload, so every Doc call must come before Upload.
        /// </summary>
        private readonly List<Dictionary<string, object>> headers = new List<Dictionary<string, object>>();
        private readonly List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();

        public UploadJurnalTests()
        {
            Insert("PTRACCCONTROL", ("CompanyID", "C01"), ("FiscalYear", "2026"), ("FiscalPeriod", "01"), ("Status", "O"));
        }

        //one journal header (company C01) with a debit item on 1100 and a credit item on 2100
        private void Doc(string docNo, string yearPeriod, string postingDate, string status, string credit = "100", string itemCompany = "C01", string itemYearPeriod = null, string creditItemNo = "2")
        {
            // A yearPeriod of "202601" splits into year "2026" and period "01", so the header's
            // FiscalPeriodYear becomes "01-2026".
            string year = yearPeriod.Substring(0, 4), period = yearPeriod.Substring(4);
            // Items share the header's period unless itemYearPeriod is given, which creates a
            // header/item mismatch.
            itemYearPeriod = itemYearPeriod ?? yearPeriod;
            headers.Add(Row(HeaderFields, docNo, "JV", "C01", year, period, period + "-" + year, postingDate, status));
            items.Add(Row(ItemFields, docNo, "1", itemCompany, itemYearPeriod.Substring(0, 4), itemYearPeriod.Substring(4), "1100", "100", "0", "100", "0"));
            // The debit is fixed at 100, so a credit of any other amount unbalances the document;
            // a creditItemNo of "1" repeats the debit item's number.
            items.Add(Row(ItemFields, docNo, creditItemNo, itemCompany, itemYearPeriod.Substring(0, 4), itemYearPeriod.Substring(4), "2100", "0", credit, "0", credit));
        }

        private UploadResult Upload()
        {
            var message = new SolreraMessage();
            var file = Excel(("PTRFIJOURNALHDR", headers), ("PTRFIJOURNALITEM", items));
            return SoldeVex.PriveBex.Business.Upload.Upload.Instance.UploadJurnal("PTRFIJOURNALHDR", file, Token, false, false, ref message, "C01", "2026", "01");
        }

        [Fact]
        public void BalancedDocumentsAreSavedUnderNewNumbers()
        {
            // Numbering starts from 100, so the two documents should take 101 and 102 and leave
            // the counter at 102.
            Insert("PCMEPDOCTYPE", ("Module", "FIN"), ("DocType", "JV"), ("TableName", "PTRFIJOURNALHDR"), ("LastNumber", 100));
            // Added first but expected to be saved as 102 with status 0; its credit "100.00" must
            // still balance the debit of 100.
            Doc("2", "202602", "20260210", "0", credit: "100.00");
            Doc("1", "202601", "20260115", "9");

            var result = Upload();

            Assert.Equal(new[] { "Success", "Success", "Success" }, Column(result.data, "STATUS"));
            Assert.Equal(new[] { "1", "2", "3" }, Column(result.data, "RecordKe"));
            Assert.Equal(new[] { "101:01:9", "102:02:0" }, Rows("PTRFIJOURNALHDR").Select(x => x["DocNo"] + ":" + x["FiscalPeriod"] + ":" + x["DocStatus"]).OrderBy(x => x));
            Assert.Equal(new[] { "101:01", "101:01", "102:02", "102:02" }, Rows("PTRFIJOURNALITEM").Select(x => x["DocNo"] + ":" + x["FiscalPeriod"]).OrderBy(x => x));
            Assert.Equal(102L, Rows("PCMEPDOCTYPE", ("DocType", "JV")).Single()["LastNumber"]);
        }

        [Fact]
        public void DocumentsBreakingARuleAreErrorsAndNotSaved()
        {
            // Periods 03 and 04 are marked C and C1, which are expected to be reported as Closing
            // and Check.
            Insert("PTRACCCONTROL", ("CompanyID", "C01"), ("FiscalYear", "2026"), ("FiscalPeriod", "03"), ("Status", "C"));
            Insert("PTRACCCONTROL", ("CompanyID", "C01"), ("FiscalYear", "2026"), ("FiscalPeriod", "04"), ("Status", "C1"));
            // Each document breaks one rule, and textError at index n holds document n's error: an
            // unbalanced amount, a wrong item company, a wrong item period, a February date in
            // period 01, a closed period, a checked period, and a date before the 2026/01 control
            // period.
            Doc("1", "202601", "20260115", "9", credit: "90");
            Doc("2", "202601", "20260115", "9", itemCompany: "C02");
            Doc("3", "202601", "20260115", "9", itemYearPeriod: "202602");
            Doc("4", "202601", "20260215", "9");
            Doc("5", "202603", "20260315", "9");
            Doc("6", "202604", "20260415", "9");
            Doc("7", "202512", "20251215", "0");

            var texts = Column(Upload().data, "textError");

            Assert.Contains("Debet Amount and Credit Amount is not balance", texts[1]);
            Assert.Equal("Field CompanyID Header doesn't match with CompanyID Item", texts[2]);
            Assert.Equal("Field FicalPeriod - FiscalYear Header doesn't match with FicalPeriod - FiscalYear Item", texts[3]);
            Assert.Equal("PTRFIJOURNALHDR - Field PostingDate doesn't match with field FiscalYear - FiscalPeriod", texts[4]);
            Assert.Equal("PTRFIJOURNALHDR - Can't insert data because period control is Closing", texts[5]);
            Assert.Equal("PTRFIJOURNALHDR - Can't insert data because period control is Check", texts[6]);
            Assert.Equal("PTRFIJOURNALHDR - Can't insert data because the data period can't be smaller than the control period", texts[7]);
            Assert.Empty(Rows("PTRFIJOURNALHDR"));
        }

        [Fact]
        public void AFailedSaveLeavesNothing()
        {
            // Both items carry item number 1, so saving them hits the unique constraint, and
            // nothing is kept: no rows and an unchanged counter.
            Doc("1", "202601", "20260115", "9", creditItemNo: "1");

            var result = Upload();

            Assert.Contains("UNIQUE constraint failed", Column(result.data, "textError")[1]);
            Assert.Empty(Rows("PTRFIJOURNALHDR"));
            Assert.Empty(Rows("PTRFIJOURNALITEM"));
            Assert.Equal(0L, Rows("PCMEPDOCTYPE", ("DocType", "JV")).Single()["LastNumber"]);
        }

        [Fact]
        public void MoreThan250DocumentsAreRefused()
        {
            // The upload is expected to return no rows and only a message.
            Doc("251", "202601", "20260115", "9");

            var result = Upload();

            Assert.Empty(result.data);
            Assert.Equal("Can't insert data because period control is closing!", result.message.text);
        }
    }
}
