/*
 * Builds the file and the redirect URLs for a data export: a DataTable becomes a report, the
 * report is written to a temp file, and the short temp name plus a display name are packed into a
 * success URL, or a message and a return URL into a failure URL. Each wrap method joins its values
 * as key=value pairs, passes the whole string through Base64Encode and appends it after a fixed
 * page path. UrlDataWrapout reverses this into a Hashtable. The short name that BuildReportFile
 * returns is the value SuccessUrlWrapin takes as tempFileName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using DoddleReport;
using DoddleReport.OpenXml;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web
{
    public static class DataExportHelper
    {
        /// <summary>
        /// tempFileName is inserted without URL encoding, so an '&amp;' or '=' in it would shift
        /// the pairs that UrlDataWrapout reads back.
        /// </summary>
        public static string SuccessUrlWrapin(string displayFileName, string tempFileName)
        {
            string args = string.Format("displayFileName={0}&tempFileName={1}", HttpUtility.UrlEncode(displayFileName), tempFileName);
            return ResourceRef.Url("~/Common/DataExportSuccess/?") + args.Base64Encode();
        }

        public static string FailedUrlWrapin(string message, string reUrl)
        {
            string args = string.Format("message={0}&url={1}", HttpUtility.UrlEncode(message), HttpUtility.UrlEncode(reUrl));
            return ResourceRef.Url("~/Common/DataExportFailed/?") + args.Base64Encode();
        }

        /// <summary>
        /// Reverses the wrap methods: it drops a leading '?', Base64-decodes the rest, splits it
        /// into pairs and URL-decodes each value but not the key. Null or empty input gives an
        /// empty table, and a repeated key makes Hashtable.Add throw.
        /// </summary>
        public static Hashtable UrlDataWrapout(string queryString)
        {
            Hashtable ht = new Hashtable();
            if (!string.IsNullOrEmpty(queryString))
            {
                if (queryString.StartsWith("?"))
                {
                    queryString = queryString.Substring(1);
                }

                string decStr = queryString.Base64Decode();
                // Splitting on both '&' and '=' yields alternating key and value items, so a value
                // holding '=' or '&' after decoding shifts the pairs; an empty value stays as an
                // empty item, and a trailing unpaired item is skipped.
                string[] array = decStr.Split(new char[] { '&', '=' }, StringSplitOptions.None);
                for (int i = 0, len = array.Length; i + 1 < len; i += 2)
                {
                    ht.Add(array[i], HttpUtility.UrlDecode(array[i + 1]));
                }
            }
            return ht;
        }

        /// <summary>
        /// Returns the short temp name, not the full path. For Excel, the folder is created first
        /// and then the report is written into a newly created file at the full path. An
        /// IOException is logged and rethrown as ProgramException with the report-failure text
        /// prefixed to its message; other exceptions pass through unchanged.
        /// </summary>
        public static string BuildReportFile(Report report, DataExportType exportType)
        {
            string tempFileName = IOHelper.GetTempFileName(GetFileExtName(exportType));
            string fileFullName = IOHelper.GetTempFileFullName(tempFileName);
            try
            {
                IOHelper.CreateFolderFormFilePath(fileFullName);
                if (exportType == DataExportType.Excel)
                {
                    using (FileStream fs = new FileStream(fileFullName, FileMode.Create))
                    {
                        new ExcelReportWriter().WriteReport(report, fs);
                    }
                }
            }
            catch (IOException ex)
            {
                string errMsg = CrmCommon.REPORT_CREATEFAILED + ex.Message;
                CrmLogger logger = new CrmLogger();
                logger.Write(errMsg);
                throw new ProgramException(errMsg, null, -1);
            }

            return tempFileName;
        }

        /// <summary>
        /// Any value other than Excel or Pdf yields an empty extension.
        /// </summary>
        public static string GetFileExtName(DataExportType exportType)
        {
            if (exportType == DataExportType.Excel)
            {
                return ".xlsx";
            }
            else if (exportType == DataExportType.Pdf)
            {
                return ".pdf";
            }
            return "";
        }

        /// <summary>
        /// Uses the server's local date. For example, the prefix "Orders" with Excel gives
        /// "Orders(yyyy-MM-dd).xlsx", with today's date filled in.
        /// </summary>
        public static string GetDownloadFileDisplayName(DataExportType exportType, string prefx)
        {
            return prefx + "(" + DateTime.Now.ToString("yyyy-MM-dd") + ")" + GetFileExtName(exportType);
        }

        /// <summary>
        /// Changes the passed table in place before wrapping it in a report. Every cell of each
        /// string column gets a leading apostrophe, and its control characters are replaced by
        /// spaces. For example, "007" becomes "'007", and a DBNull cell becomes "'". The type check
        /// compares the lowercased full type name.
        /// </summary>
        public static Report CreateReportFromDataTable(DataTable dt)
        {
            //---过滤开头是零的字段为字符集类型--------------------BEGIN
            var stringColumns = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (dt.Columns[i].DataType.FullName.ToLower() == "system.string")
                {
                    stringColumns.Add(dt.Columns[i].ColumnName);
                }
            }

            foreach (var field in stringColumns)
            {
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    dt.Rows[i][field] = "'" + reg.Replace(dt.Rows[i][field].ToString(), " ");
                }
            }
            //---------------------------------------------------END

            var report = new Report(new DoddleReport.ReportSources.DataTableReportSource(dt));
            return report;
        }

        public static DataTable RemoveHtmlFromDt(DataTable dt)
        {
            return dt;
        }

        /// <summary>
        /// Matches control characters except tab, line feed and carriage return, so those three
        /// survive the replacement in CreateReportFromDataTable.
        /// </summary>
        private static Regex reg = new Regex(@"[\x00-\x08\x0b-\x0c\x0e-\x1f]");
    }

    /// <summary>
    /// GetFileExtName maps these to ".xlsx" and ".pdf".
    /// </summary>
    public enum DataExportType
    {
        Excel = 0,
        Pdf = 1
    }

    public enum UIModuleType
    {
        Layout = 0,
        Tree = 1,
        Pager = 2,
        GridView = 3,
        GridView_Report = 4,
        DialogAndMessagebox = 5,
        Calendar = 6,
        Validate = 7,
        DropdownList = 8,
        Textbox = 9,
        Menu = 10,
        HtmlEditor = 11,
        RadioboxGroup = 12,
        CheckboxGroup = 13,
        Form = 14,
        HtmlDisplayField = 15,
        Uploader = 16,
        ListBox = 17,
        Detail = 18,
        Raty = 19
    }

    public enum EnumToDictKeyOption
    {
        EnumName,
        EnumValue
    }

    public struct NoDaySummaryUiStruct
    {
        public string Date;
        public int DateRowSpan;
        public string DeptName;
        public string DeptTypeID;
        public int DeptRowSpan;
        public string EmployeeName;
    }
}
