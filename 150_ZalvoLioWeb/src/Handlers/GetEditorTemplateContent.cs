/*
 * Serves one editor template's content as HTML: it reads the TempId request value, loads that
 * template through TemplateManager, runs its Content through ViewHelper.LocalImageDecode and
 * writes the result, logging any exception instead of responding.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System;
using System.Web;

namespace ZalvoLio.Web.Handlers
{
    public class GetEditorTemplateContent : IHttpHandler
    {
        /// <summary>
        /// 获取富文本编辑器的模板内容
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                HttpRequest request = context.Request;
                HttpResponse response = context.Response;

                response.ContentType = "text/html";

                // A missing TempId converts to 0, while non-numeric text throws and goes to the
                // catch block.
                int tempId = Convert.ToInt32(request["TempId"]);

                ContentTemplateDetail tempDetail = new TemplateManager().GetById(tempId);

                response.Write(ViewHelper.LocalImageDecode(tempDetail.Content));
                response.End();
            }
            catch (Exception e) {
                ViewHelper.WriteWebErrorToLogFile(context.Request, e);
            }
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
