/*
 * Checks WeChat and import business rules against throwaway .xlsx files and in-memory tables, with
 * no database behind them. Workbook and Save write a workbook to a uniquely named temp file and
 * hand back its path, and each test deletes that file in a finally block so a failed assertion
 * still removes it. The QR and scan tests parse text only. The import tests read a sheet back into
 * a DataTable and resolve mapped columns. The salary tests stop at the first step that would need
 * the database, or at the column checks made before any write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using OfficeOpenXml;
using Xunit;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.QRCode;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// WeChat business (010's sign-scan QR text), the spreadsheet import's column mapping (062 over
    /// 146's ExcelUtility) and the salary bill import rules (117).
    /// </summary>
    public class WeixinBusinessTests
    {
        /// <summary>
        /// Writes each inner array as one sheet row, row r into sheet row r + 1 and column c into
        /// column c + 1 because EPPlus cells are 1-based, so the first array becomes the header row
        /// that the import reads.
        /// </summary>
        private static string Workbook(params string[][] rows)
        {
            // A fresh GUID name keeps every call on its own file, so tests never read or delete
            // each other's workbooks.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var sheet = package.Workbook.Worksheets.Add("Sheet1");
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cells[r + 1, c + 1].Value = rows[r][c];
                package.Save();
            }
            return path;
        }

        [Fact]
        public void A_sign_QR_text_gives_the_object_kind_by_its_stored_name_the_id_and_the_make_time()
        {
            CrmBizObjectType type;
            string id;
            DateTime? made;

            // The text is pipe-separated: the stored kind name, then the id, then a make time
            // written as 14 digits from year to second; the kind name maps onto a CrmBizObjectType
            // value.
            QRCodeManager.GetQrCodeValue("Uploadfile|A0012|20260105093000", out type, out id, out made);
            Assert.Equal(CrmBizObjectType.Annex, type);
            Assert.Equal("A0012", id);
            Assert.Equal(new DateTime(2026, 1, 5, 9, 30, 0), made);

            // With only two parts the make time comes back null instead of the call failing.
            QRCodeManager.GetQrCodeValue("Customer|00007", out type, out id, out made);
            Assert.Equal(CrmBizObjectType.Customer, type);
            Assert.Null(made);
            // A third part not in the 14-digit form is refused with a BusinessException rather
            // than being read as no time.
            Assert.Throws<BusinessException>(() => QRCodeManager.GetQrCodeValue("Customer|00007|2026-01-05", out type, out id, out made));
        }

        [Fact]
        public void A_scanned_text_that_is_no_sign_code_is_not_saved_and_says_why()
        {
            var message = new WeiXinMenuScanCodeEventMessage
            {
                FromUserName = "00001",
                ScanCodeInfo = new WeiXinScanCodeInfo { ScanResult = "http://example.com/" }
            };
            string err;

            // A scan result that is not pipe-separated sign text returns false and puts the reason
            // in err instead of throwing.
            Assert.False(CRMWeixin.SaveSignScanCodeEventMessage(message, out err));
            Assert.Contains("不是签到二维码", err);
        }

        [Fact]
        public void The_import_reads_a_sheet_by_its_first_row_and_finds_each_field_through_its_mapped_column()
        {
            string path = Workbook(new[] { "客户名称", "编码" }, new[] { " 甲公司 ", "001" });
            try
            {
                // The first sheet row becomes the column names, so the single data row below it is
                // the table's only row.
                DataTable sheet = new DataImportManagerDAL().SelectListExcelData(path, "Sheet1");
                // Two entries share the name tag and one entry has an empty column, which shows
                // which mapping wins and how a blank column reads.
                var map = DataImportManagerDALHelper.ConvertDataMapInfoToDict(new List<CustomerMapInfo>
                {
                    new CustomerMapInfo { TagObjectName = "TAG_INTERUNIT_NAME", ExcelCol = "客户名称" },
                    new CustomerMapInfo { TagObjectName = "TAG_INTERUNIT_NAME", ExcelCol = "编码" },
                    new CustomerMapInfo { TagObjectName = "TAG_INTERUNIT_SERIALNUMBER", ExcelCol = "" }
                });

                Assert.Equal(1, sheet.Rows.Count);
                // The value comes from the first mapped header, trimmed of its surrounding spaces;
                // the second entry for the same tag does not replace it.
                Assert.Equal("甲公司", DataImportManagerDALHelper.ReadStringFromDataRow(map, "TAG_INTERUNIT_NAME", sheet.Rows[0]));
                // A tag mapped to an empty column reads as an empty string.
                Assert.Equal("", DataImportManagerDALHelper.ReadStringFromDataRow(map, "TAG_INTERUNIT_SERIALNUMBER", sheet.Rows[0]));
                // A tag that is absent from the map throws BusinessException.
                Assert.Throws<BusinessException>(() => DataImportManagerDALHelper.ReadStringFromDataRow(map, "TAG_INTERUNIT_TEL", sheet.Rows[0]));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void A_salary_import_reads_the_workbook_and_stops_at_the_template_fields_in_the_database()
        {
            string path = Workbook(new[] { "姓名", "基本工资" }, new[] { "张三", "3000" });
            try
            {
                int count, rows;
                var mgr = new SalaryBillManage(new LoginUserInfo("00001", "tester", false));
                // The workbook is read first; the call then needs template fields from the
                // database, which this host lacks, so it fails with ProgramException.
                Assert.Throws<ProgramException>(() => mgr.SaveSalaryBill(path, "Sheet1", "2026", "1", 1, out count, out rows));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void A_salary_bill_is_written_only_into_its_own_data_columns_and_needs_the_name_column()
        {
            var table = new DataTable();
            table.Columns.Add("姓名");
            table.Columns.Add("基本工资");
            table.Rows.Add("张三", "3000");
            var dal = new SalaryBillDAL();
            DataTable ids;
            int count;
            // Builds the two-column template snapshot and lets each case choose the data column
            // behind the second header.
            Func<string, List<TemplateSnapshot>> snaps = column => new List<TemplateSnapshot>
            {
                new TemplateSnapshot { TemplatID = "20260105093000000", ColuName = "姓名", ColuDataName = "EmployeeName" },
                new TemplateSnapshot { TemplatID = "20260105093000000", ColuName = "基本工资", ColuDataName = column }
            };

            // A data column name that carries more than a column name is refused before any write,
            // and the message names the header it came from.
            var badColumn = Assert.Throws<BusinessException>(() => dal.SaveSalaryBill(table, snaps("Number1;DROP TABLE CRM_SalaryBill"), "姓名", null, "00001", 1, new DateTime(2026, 1, 1), out ids, out count));
            // An empty name-column argument is refused too, and its message names the name header.
            var noName = Assert.Throws<BusinessException>(() => dal.SaveSalaryBill(table, snaps("Number31"), "", null, "00001", 1, new DateTime(2026, 1, 1), out ids, out count));

            Assert.Contains("基本工资", badColumn.Message);
            Assert.Contains("姓名", noName.Message);
        }
    }

    /// <summary>146's ExcelUtility: a sheet shown as HTML, an empty sheet read as a table and a report over two tables.</summary>
    public class OpenXmlExcelUtilityTests
    {
        /// <summary>
        /// Works like Workbook, but the caller fills the package, so a test can set widths,
        /// heights, merges and several sheets.
        /// </summary>
        private static string Save(Action<ExcelPackage> fill)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                fill(package);
                package.Save();
            }
            return path;
        }

        [Fact]
        public void A_merged_title_below_row_one_is_one_td_as_wide_as_its_columns_at_its_own_row_height()
        {
            string path = Save(p =>
            {
                var sheet = p.Workbook.Worksheets.Add("Sheet1");
                sheet.Column(1).Width = 10;
                sheet.Column(2).Width = 20;
                sheet.Column(3).Width = 30;
                sheet.Cells[2, 1].Value = "Title";
                sheet.Cells["A2:C2"].Merge = true;
                sheet.Row(2).Height = 30;
                sheet.Cells[3, 1].Value = "a";
                sheet.Cells[3, 2].Value = "b";
                sheet.Cells[3, 3].Value = "c";
            });
            try
            {
                string html = ZalvoLio.PubBusiness.OpenXml.ExcelUtility.ConvertExcel2Html(path);
                // The first <tr> must be the merged title, so the empty row 1 adds no table row
                // ahead of it.
                string title = html.Substring(html.IndexOf("<tr"), html.IndexOf("</tr>") - html.IndexOf("<tr"));

                // The row height in points times 0.3612 gives millimetres: 30 × 0.3612 = 10.836
                // mm.
                Assert.StartsWith(string.Format("<tr style=\"height:{0}mm\">", 30 * 0.3612), title);
                Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(title, "<td").Count);
                // The merged cell's width is the sum of its columns times 2.117: (10 + 20 + 30) ×
                // 2.117 = 127.02 mm.
                Assert.Contains(string.Format("width:{0}mm;", 60 * 2.117), title);
                Assert.Contains("colspan=3", title);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void An_empty_sheet_reads_as_an_empty_table()
        {
            string path = Save(p =>
            {
                // Only the first sheet gets a cell; the second sheet, read below, has none.
                p.Workbook.Worksheets.Add("Sheet1").Cells[1, 1].Value = "Name";
                p.Workbook.Worksheets.Add("Empty");
            });
            try
            {
                DataTable table = ZalvoLio.PubBusiness.OpenXml.ExcelUtility.WorksheetToDataTable(path, "Empty");

                // The table is named after the sheet even when it has no rows.
                Assert.Equal("Empty", table.TableName);
                Assert.Equal(0, table.Rows.Count);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void A_report_whose_header_names_a_column_twice_keeps_every_value()
        {
            // The first table lists display names, one per column of the second table; both of its
            // rows give the same name.
            var ds = new DataSet();
            ds.Tables.Add(new DataTable { Columns = { "DisplayName" } });
            ds.Tables[0].Rows.Add("Phone");
            ds.Tables[0].Rows.Add("Phone");
            ds.Tables.Add(new DataTable { Columns = { "Tel", "Mobile" } });
            ds.Tables[1].Rows.Add("010-1", "139");

            var report = ZalvoLio.PubBusiness.OpenXml.ExcelUtility.CreateReportFromDataSet(ds);

            // The single report item holds both values of the data row, so the repeated header
            // name neither drops nor merges a column.
            Assert.Equal(new object[] { "010-1", "139" }, System.Linq.Enumerable.Single(report.Source.GetItems()));
        }
    }
}
