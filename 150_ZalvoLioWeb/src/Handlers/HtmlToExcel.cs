/*
 * Turns posted HTML into a download. The reportHtml form field is HTML-decoded and written back
 * unchanged as UTF-8 under the Excel content type. The file is named by the current short date
 * with an .xls extension, so the browser saves the HTML table as a spreadsheet file.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace ZalvoLio.Web.Handlers
{
    public class HtmlToExcel : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;

            HttpResponse response = context.Response;

            string content = context.Server.HtmlDecode(request.Form["reportHtml"].ToString());   

            response.Clear();
            response.Buffer = true;

            #region 导出excel
            // The file name is the short date in the server's culture plus .xls. Clear and Buffer
            // above ensure that only this content follows the headers.
            response.AppendHeader("Content-Disposition", "attachment;filename=" + System.DateTime.Now.ToShortDateString() + ".xls;filetype=excel");       

            response.ContentEncoding = System.Text.Encoding.UTF8;
            response.ContentType = "application/vnd.ms-excel";

            response.Write(content);
            response.Flush();
            response.End(); 
            #endregion

        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
