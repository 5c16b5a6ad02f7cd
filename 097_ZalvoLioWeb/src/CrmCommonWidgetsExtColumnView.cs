/*
 * Builds a button's HTML and registers a script that opens the extended-data preview dialog on
 * click, passing a title, the resource type as a number and the template id.
 */
using ZalvoLio.Model;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Web
{
    public static class CrmCommonWidgetsExtColumnView
    {
        public static string ExtColumnView(System.Web.Mvc.WebViewPage page, string btnId, string btnText, CrmBizObjectType resourceType, int templateId)
        {
            string buttonHtml = string.Format("<input type=\"button\" id=\"{0}\" class=\"bt95\" value=\"{1}\" />", btnId, btnText);

            string title = string.Empty;
            // Only Product gets its own title; every other type shares the generic one.
            if (resourceType == CrmBizObjectType.Product)
            {
                title = "产品扩展资料预览";
            }
            else
            {
                title = "扩展资料预览";
            }

            // Doubled braces produce the literal braces of the JavaScript function.
            string script = string.Format(@"
                    $('#{0}').click(function () {{crm.ExtColumnView.openViewDiag('{1}', '{2}', {3})}});", btnId, title, (int)resourceType, templateId);

            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(page, script);

            return buttonHtml;
        }
    }
}
