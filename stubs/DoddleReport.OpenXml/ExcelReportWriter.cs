// Stand-in for DoddleReport.OpenXml's ExcelReportWriter, which no registry serves. Written from the
// project's callers: only the members they call. It writes the report as an .xlsx workbook with
// one worksheet: a bold header row with the field names, then one row per item. The workbook is
// made by EPPlus.
using System;
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;

namespace DoddleReport.OpenXml
{
    public class ExcelReportWriter
    {
        public void WriteReport(Report report, Stream destination)
        {
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Sheet1");
                IList<string> fields = report.Source.GetFields();
                for (int c = 0; c < fields.Count; c++)
                {
                    sheet.Cells[1, c + 1].Value = fields[c];
                    sheet.Cells[1, c + 1].Style.Font.Bold = true;
                }
                int r = 2;
                foreach (object[] item in report.Source.GetItems())
                {
                    for (int c = 0; c < item.Length && c < fields.Count; c++)
                    {
                        // A leading apostrophe marks a cell as text (the callers prefix string
                        // cells so that "007" stays "007"); it is not written into the cell.
                        string text = item[c] as string;
                        sheet.Cells[r, c + 1].Value = text != null && text.StartsWith("'") ? text.Substring(1) : item[c] == DBNull.Value ? null : item[c];
                    }
                    r++;
                }
                package.SaveAs(destination);
            }
        }
    }
}
