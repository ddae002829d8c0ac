/*
 * Tests uploading account balances from a workbook sheet into PTRFICOMPACCBALANCE for company C01,
 * fiscal year 2026 and a chosen period. The period must exist and be open in PTRACCCONTROL, and
 * rows are validated one by one. An existing balance is refused unless clearing first is
 * requested, and simulation stores nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Business.Upload;
using SoldeVex.PriveBex.Core.Application.Message;
using Xunit;

namespace SolreraER_Beta.Tests
{
    public class UploadBalanceTests : TestDatabase
    {
        private const string Header = "CompanyID,GlAccount,CostCenter,Amount";

        private UploadResult Upload(string file, string clearFirst = "0", bool simulate = false, string period = "01")
        {
            var message = new SolreraMessage();
            // The sheet carries the table's name, and clearFirst is passed as the text "0" or "1".
            return SoldeVex.PriveBex.Business.Upload.Upload.Instance.UploadBalance("PTRFICOMPACCBALANCE", file, Token, false, simulate, ref message, "C01", "2026", period, clearFirst);
        }

        private string Balances(params string[][] rows)
        {
            return Excel(("PTRFICOMPACCBALANCE", rows.Select(x => Row(Header, x)).ToList()));
        }

        public UploadBalanceTests()
        {
            // Opens period 01 of 2026 for C01; a test replaces this row to close the period.
            Insert("PTRACCCONTROL", ("CompanyID", "C01"), ("FiscalYear", "2026"), ("FiscalPeriod", "01"), ("Status", "O"));
        }

        [Fact]
        public void RowsLandAsBalancesOfTheRunPeriod()
        {
            var result = Upload(Balances(new[] { "C01", "1100", "CC1", "500" }, new[] { "C01", "2100", "CC1", "-500" }));

            Assert.Equal(2, result.totalSucces);
            // Successful rows are numbered from 1 in the result's RecordKe.
            Assert.Equal(new[] { "1", "2" }, Column(result.data, "RecordKe"));
            var rows = Rows("PTRFICOMPACCBALANCE").OrderBy(x => x["GlAccount"]).ToList();
            Assert.Equal(new[] { "500", "-500" }, rows.Select(x => x["Amount"]));
            Assert.All(rows, x =>
            {
                // Year and period come from the upload arguments, not from the sheet. StartDate is
                // the upload day and EndDate is 99991231.
                Assert.Equal("2026", x["FiscalYear"]);
                Assert.Equal("01", x["FiscalPeriod"]);
                Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), x["StartDate"]);
                Assert.Equal("99991231", x["EndDate"]);
            });
        }

        [Fact]
        public void UploadIsRefusedForAMissingOrClosedPeriodOrAnUnreadableFile()
        {
            var file = Balances(new[] { "C01", "1100", "CC1", "500" });
            // No PTRACCCONTROL row exists for period 02.
            var missing = Upload(file, period: "02");
            Assert.Equal("UPLOADSTATUSPERIOD", missing.message.id);
            Assert.Equal("Period not found: Can't insert data because there is not this period or this company id!", missing.message.text);

            // Re-inserting the same key replaces the open row with one of status C.
            Insert("PTRACCCONTROL", ("CompanyID", "C01"), ("FiscalYear", "2026"), ("FiscalPeriod", "01"), ("Status", "C"));
            var closed = Upload(file);
            Assert.Equal("UPLOADSTATUS", closed.message.id);

            // A file that doesn't exist is reported as message 000005, and nothing is stored.
            var unreadable = Upload(System.IO.Path.Combine(folder, "none.xlsx"));
            Assert.Equal("000005", unreadable.message.id);
            Assert.Empty(Rows("PTRFICOMPACCBALANCE"));
        }

        [Fact]
        public void InvalidRowsAreErrorsWhileTheOthersSave()
        {
            // The rows are an empty CostCenter, an unknown GlAccount 9999 and a valid row; only
            // the third is stored.
            var result = Upload(Balances(new[] { "C01", "1100", "", "500" }, new[] { "C01", "9999", "CC1", "500" }, new[] { "C01", "2100", "CC1", "500" }));

            Assert.Equal(new[] { "Error", "Error", "Success" }, Column(result.data, "STATUS"));
            Assert.Equal(new[] { "MDVAL23", "MDCKCOMBO", "" }, Column(result.data, "remarkMessageID"));
            Assert.Equal("Field CostCenter is required.", Column(result.data, "textError")[0]);
            Assert.Equal("2100", Assert.Single(Rows("PTRFICOMPACCBALANCE"))["GlAccount"]);
        }

        [Fact]
        public void ExistingBalanceIsAnErrorUnlessClearedFirstAndClearingTouchesOnlyThatKey()
        {
            Upload(Balances(new[] { "C01", "1100", "CC1", "500" }, new[] { "C01", "2100", "CC1", "700" }));

            // Inserting the same key a second time fails in SQLite and is reported on that row as
            // 000005 with the constraint text.
            var again = Upload(Balances(new[] { "C01", "1100", "CC1", "900" }));
            Assert.Equal("000005", Column(again.data, "remarkMessageID").Single());
            Assert.Contains("UNIQUE constraint failed", Column(again.data, "textError").Single());

            // With clearFirst "1", the 1100 balance is replaced by 900 while 2100 keeps its 700.
            var cleared = Upload(Balances(new[] { "C01", "1100", "CC1", "900" }), clearFirst: "1");
            Assert.Equal(1, cleared.totalSucces);
            Assert.Equal(new[] { "900", "700" }, Rows("PTRFICOMPACCBALANCE").OrderBy(x => x["GlAccount"]).Select(x => x["Amount"]));
        }

        [Fact]
        public void SimulateWritesNothingAndClearsNothing()
        {
            Upload(Balances(new[] { "C01", "1100", "CC1", "500" }));
            // Simulation reports both rows as successes, yet the stored 500 survives the clearing
            // and the 2100 row is never written.
            var result = Upload(Balances(new[] { "C01", "1100", "CC1", "900" }, new[] { "C01", "2100", "CC1", "700" }), clearFirst: "1", simulate: true);

            Assert.Equal(2, result.totalSucces);
            Assert.Equal("500", Assert.Single(Rows("PTRFICOMPACCBALANCE"))["Amount"]);
        }
    }
}
