/*
 * Turns a to-do item request from the mobile app into a destination URL stored in linkPage, which
 * is public so the page can use it. Only the first load does any work. It checks uhash and
 * objectType, parses the object type, links the session to the user when the hash matches a live
 * online user, and then picks a target by type. Bad input leads to an error-page URL carrying a
 * URL-encoded message rather than an exception.
 */
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web.Controllers;
using System;
using System.Web;
using System.Web.UI;

namespace ZalvoLio.Web.Service
{
    public class ToDoDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Empty until Page_Load sets it. It stays empty on postbacks, and for a WorkPlan whose
        /// isContent is outside "0" to "3".
        /// </summary>
        public string linkPage = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string uhash = Request["uhash"];
                string objectType = Request["objectType"];
                string typeId = Request["typeId"];
                string isContent = Request["isContent"];
                string targetDate = Request["targetDate"];
                string createTypeId = Request["createTypeId"];
                // Overwritten by the parse below, or the method returns first, so this value never
                // reaches the switch.
                CrmBizObjectType objectTypeValue = CrmBizObjectType.SignIn;

                if (string.IsNullOrWhiteSpace(uhash))
                {
                    this.linkPage = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("当前用户已掉线。");
                    return;
                }
                if (string.IsNullOrWhiteSpace(objectType))
                {
                    this.linkPage = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("对象不能为空。");
                    return;
                }

                try
                {
                    // A failed parse sends the exception message on to the error page.
                    objectTypeValue = CrmBizObjectTypeDBMap.FromDBString(objectType);
                }
                catch (Exception ex)
                {
                    this.linkPage = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode(ex.Message);
                    return;
                }

                string hash = Request["uhash"];
                // The session is set only for a known online user; the link is built either way.
                if (!string.IsNullOrWhiteSpace(hash) && OnlineUserManager.Instance.Get(hash, false) != null)
                {
                    this.Session["CRM_USERINFO"] = hash;
                }

                // Appended to every internal mobile link, carrying the app flag and the user hash.
                string mobileQuery = "&isAppMobile=true&uhash=" + HttpUtility.UrlEncode(uhash);

                switch (objectTypeValue)
                {
                    case CrmBizObjectType.WorkPlan:
                        // For example, isContent "1" maps to PersonalTask with typeId as
                        // taskTypeID plus targetDate, createTypeId and isContent; "3" goes to the
                        // event detail instead.
                        if (isContent == "0" || isContent == "1" || isContent == "2")
                        {
                            this.linkPage = ResourceRef.Url("~/m/Task/PersonalTask/?taskTypeID=" + HttpUtility.UrlEncode(typeId)) + "&targetDate=" + HttpUtility.UrlEncode(targetDate) + "&createTypeId=" + HttpUtility.UrlEncode(createTypeId) + "&isContent=" + HttpUtility.UrlEncode(isContent) + mobileQuery;
                        }
                        else if (isContent == "3")
                        {
                            this.linkPage = ResourceRef.Url("~/m/Task/EventTaskDetail/?typeID=" + HttpUtility.UrlEncode(typeId)) + mobileQuery;
                        }
                        break;
                    case CrmBizObjectType.Meet:
                    case CrmBizObjectType.Schedule:
                        this.linkPage = ResourceRef.Url("~/m/Task/EventTaskDetail/?typeID=" + HttpUtility.UrlEncode(typeId)) + mobileQuery;
                        break;
                    default:
                        // Any other object type is handed to the WeiXin detail link builder,
                        // without mobileQuery.
                        this.linkPage = WeiXinApp_CommonController.GoWeiXinDetail(objectTypeValue, typeId, AppType.WeiXin);
                        break;
                }
            }
        }
    }
}
