/*
 * Declares an enum with two export formats, Excel and Pdf.
 */
using DoddleReport;
using System.Linq.Expressions;

using DoddleReport.OpenXml;
using OfficeOpenXml;
using OfficeOpenXml.Style;

using ZalvoLio.Model;



namespace ZalvoLio.PubBusiness.OpenXml
{
    public enum DataExportType
    {
        Excel,
        Pdf
    }
}
