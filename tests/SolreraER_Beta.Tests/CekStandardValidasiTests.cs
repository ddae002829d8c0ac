/*
 * Exercises the per-record upload validation against a table's field definitions. It covers
 * required fields, yyyyMMdd dates, field length and allowed values from a reference table. With
 * authorization on, it also covers the employees the test user may see.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Core.Security;
using Xunit;

namespace SolreraER_Beta.Tests
{
    public class CekStandardValidasiTests : TestDatabase
    {
        private string Validate(bool withAuth, string table, Dictionary<string, object> record)
        {
            // The result is msgid and err joined by a colon, so ":" means the record passed.
            string err = "", msgid = "";
            SoldeVex.PriveBex.Business.Upload.Upload.Instance.CekStandardValidasiUploadJurnal(withAuth, record, db.GetTableStructure(table).ToList(), UserData.GetByToken(Token), table, db, ref err, ref msgid);
            return msgid + ":" + err;
        }

        /// <summary>
        /// Month 13 and February 30 are both rejected as dates, and an eight-character
        /// FiscalPeriodYear exceeds the length of 7. DocStatus 5 is refused while 9 passes.
        /// </summary>
        [Theory]
        [InlineData("CompanyID", "", "MDVAL23:Field CompanyID is required.")]
        [InlineData("PostingDate", "20261301", "MDDATE:Field PostingDate is not a valid date (yyyyMMdd).")]
        [InlineData("PostingDate", "20260230", "MDDATE:Field PostingDate is not a valid date (yyyyMMdd).")]
        [InlineData("FiscalPeriodYear", "01-20266", "MDCKLENGTH:Field FiscalPeriodYear is longer than 7 characters.")]
        [InlineData("DocStatus", "5", "MDCKCOMBO:Value 5 is not valid for DocStatus.")]
        [InlineData("DocStatus", "9", ":")]
        public void HeaderFieldRules(string field, string value, string expected)
        {
            // A header record that passes; each case overrides a single field.
            var record = Row("DocNo,DocType,CompanyID,FiscalYear,FiscalPeriod,FiscalPeriodYear,PostingDate,DocStatus", "1", "JV", "C01", "2026", "01", "01-2026", "20260115", "0");
            record[field] = value;

            Assert.Equal(expected, Validate(false, "PTRFIJOURNALHDR", record));
        }

        [Fact]
        public void AValueMissingFromTheReferenceTableIsRefused()
        {
            // GL account 9999 is not among the accounts 1100 and 2100 the test database holds.
            var record = Row("DocNo,ItemNo,CompanyID,FiscalYear,FiscalPeriod,GlAccount,AmountDebet,AmountCredit,AmountDebetCompCurr,AmountCreditCompCurr", "1", "1", "C01", "2026", "01", "9999", "1", "0", "1", "0");

            Assert.Equal("MDCKCOMBO:Value 9999 is not valid for PTRFIGLACCOUNT.", Validate(false, "PTRFIJOURNALITEM", record));
        }

        [Fact]
        public void WithAuthAnEmployeeOutsideTheUsersAuthorizationIsRefused()
        {
            var record = Row("EmployeeID,PayPeriodYear,PayPeriodMonth,RunPeriodYear,RunPeriodMonth,SplitIndicator,Number,WageType", "E1", "2026", "01", "2026", "01", "1", "1", "3001");
            // With no SAUTHOBJECT rows for the user, the check applies no restriction.
            Assert.Equal(":", Validate(true, "PHRPYTR0301CUM", record));

            // Two rows give user tester the employees E2 and E3 under PYIMPORT, which leaves E1
            // outside.
            Insert("SAUTHOBJECT", ("AuthObject", "PYIMPORT"), ("UserName", "tester"), ("EmployeeID", "E2"));
            Insert("SAUTHOBJECT", ("AuthObject", "PYIMPORT"), ("UserName", "tester"), ("EmployeeID", "E3"));
            Assert.Equal("MDCKAUTHORIZATION:You are not authorized for EmployeeID E1.", Validate(true, "PHRPYTR0301CUM", record));

            record["EmployeeID"] = "E3";
            Assert.Equal(":", Validate(true, "PHRPYTR0301CUM", record));
        }
    }
}
