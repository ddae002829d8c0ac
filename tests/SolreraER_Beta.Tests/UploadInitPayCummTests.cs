/*
 * Tests the upload of initial payroll accumulations. Each employee row of the INITPAYCUM sheet
 * becomes four rows in the target table, one per wage type, with the amounts stored encrypted. A
 * second upload replaces an employee's rows, rows with empty fields are refused, and a missing
 * template column stops the whole upload.
 */
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Util;
using Xunit;

namespace SolreraER_Beta.Tests
{
    public class UploadInitPayCummTests : TestDatabase
    {
        /// <summary>
        /// The columns the upload requires; a file lacking one is refused.
        /// </summary>
        private const string Template = "EmployeeID,LastPeriod,TotReg,TotIrreg,RegNonTax,PreTaxDed,IrregNonTax,FuncCostReg,FuncCostIrreg,TaxReg,TaxIrreg";

        private UploadResult Upload(string header, params string[][] rows)
        {
            return Upload("PHRPYTR0301CUM", header, rows);
        }

        private UploadResult Upload(string table, string header, params string[][] rows)
        {
            var message = new SolreraMessage();
            var file = Excel(("INITPAYCUM", rows.Select(x => Row(header, x)).ToList()));
            return SoldeVex.PriveBex.Business.Upload.Upload.Instance.UploadInitPayCumm(table, file, Token, false, false, ref message);
        }

        [Fact]
        public void EachEmployeeGetsFourEncryptedWageTypesAndAReuploadReplacesThem()
        {
            var e1 = new[] { "E1", "202601", "1000", "500", "100", "50", "20", "30", "10", "40", "15" };
            var e2 = new[] { "E2", "202601", "2000", "0", "0", "0", "0", "0", "0", "100", "0" };
            Upload(Template, e1, e2);
            var result = Upload(Template, e1, e2);

            Assert.Equal(new[] { "Success", "Success" }, Column(result.data, "STATUS"));
            // Two employees times four wage types: the second upload replaced the rows rather than
            // adding to them.
            Assert.Equal(8, Rows("PHRPYTR0301CUM").Count);
            var rows = Rows("PHRPYTR0301CUM", ("EmployeeID", "E1")).ToDictionary(x => x["WageType"], x => x["Amount"]);
            // SEN gives the same text for the same value and key, so the ciphertexts compare
            // directly. The amounts agree with TotReg minus RegNonTax, PreTaxDed and FuncCostReg
            // (1000-100-50-30 = 820) and TotIrreg minus IrregNonTax and FuncCostIrreg (500-20-10 =
            // 470). TaxReg and TaxIrreg give 40 and 15.
            Assert.Equal(SQLUtil.SEN("820", "ENCRYPTION_KEY_PLACEHOLDER"), rows["3001"]);
            Assert.Equal(SQLUtil.SEN("470", "ENCRYPTION_KEY_PLACEHOLDER"), rows["3002"]);
            Assert.Equal(SQLUtil.SEN("40", "ENCRYPTION_KEY_PLACEHOLDER"), rows["4001"]);
            Assert.Equal(SQLUtil.SEN("15", "ENCRYPTION_KEY_PLACEHOLDER"), rows["4002"]);
            Assert.All(Rows("PHRPYTR0301CUM"), x => Assert.Equal("tester:01:2026", x["CreateBy"] + ":" + x["RunPeriodMonth"] + ":" + x["RunPeriodYear"]));
        }

        [Fact]
        public void EmptyFieldsMissingTemplateColumnsAndFailedSavesAreErrorsAndKeepTheOldRows()
        {
            Upload(Template, new[] { "E1", "202601", "1000", "500", "100", "50", "20", "30", "10", "40", "15" });
            // The first row lacks TaxIrreg and the second has a four-character LastPeriod; both
            // are expected to be refused.
            var result = Upload(Template, new[] { "E1", "202601", "1000", "500", "100", "50", "20", "30", "10", "40", "" }, new[] { "E2", "2026", "1000", "500", "100", "50", "20", "30", "10", "40", "15" });
            Assert.Equal(new[] { "Few fields are empty.", "Few fields are empty." }, Column(result.data, "COLUM1"));

            var missing = Upload(Template.Replace(",TaxIrreg", ""), new[] { "E1", "202601", "1000", "500", "100", "50", "20", "30", "10", "40" });
            Assert.Equal("Column TaxIrreg is missing in the file.", missing.message.text);
            // The four rows of the first upload are still there.
            Assert.Equal(4, Rows("PHRPYTR0301CUM").Count);

            // Passing INITPAYCUM as the target table makes the save fail.
            var failed = Upload("INITPAYCUM", Template, new[] { "E2", "202601", "1000", "500", "100", "50", "20", "30", "10", "40", "15" });
            Assert.Equal("Error", Column(failed.data, "STATUS").Single());
        }
    }
}
