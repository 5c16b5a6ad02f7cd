/*
 * Two GET actions for activity pages: one loads an activity's detail by id, optionally overrides
 * its style, and hands it to the shared ActivityCommon view builder; the other builds a bracketed
 * list of activity types for the style-selection view. Both return null when UserExists fails and
 * send any exception message to the error page.
 */
using ZalvoLio.Business.Flow;
using ZalvoLio.Common;
using ZalvoLio.Common.GenericsEnumManager;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 活动管理相关访问
    /// </summary>
    public partial class WeiXinApp_ActivityController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 进入编辑活动页面
        /// </summary>
		[System.Web.Mvc.HttpGet]
        public ActionResult ModifyActivity(string typeId, string style = "")
        {
            try
            {
                if (!base.UserExists())
                {
                    return null;
                }
                ZalvoLio.BLL.ActivityManager activityManager = new ZalvoLio.BLL.ActivityManager();
                ActivityDetail activityDetail = activityManager.GetActivityDetail(typeId);

                // isChange stays false unless a style was passed in, so the view can tell an
                // overridden style from the stored one.
                this.ViewBag.isChange = false;
                if (!string.IsNullOrEmpty(style))
                {
                    // The non-empty style replaces the loaded StyleID before ActivityCommon
                    // renders it.
                    activityDetail.StyleID = style;
                    this.ViewBag.isChange = true;
                }

                return this.ActivityCommon(activityDetail);
            }
            catch (Exception ex)
            {
                return base.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Orders settings by ascending SortOrder; both SortOrder values must be set, because
        /// .Value on a null one throws InvalidOperationException.
        /// </summary>
        private int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// 进入选择样式列表
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public ActionResult SelectActivityStyle()
        {
            try
            {
                if (!base.UserExists())
                {
                    return null;

                }
                this.ViewBag.AddActivityUrl = base.GetWeiXinUrl("AddActivity", null);
                LoginUserInfo login = CurrentUserInfo;

                var enumManager = new EnumManager(EnumType.ActivityType, login);
                var enumItemInfoList = enumManager.GetList().List;

                var typeManager = new TypeTemplateManager(login);

                // A null or empty enum list takes the else branch and yields "[]", so the view
                // always gets a bracketed list.
                if (enumItemInfoList != null && enumItemInfoList.Count > 0)
                {
                    List<string> tree = new List<string>();
                    foreach (var item in enumItemInfoList)
                    {
                        typeManager.GetTypeTemplateDetails(item.ID, TypeTemplate.ActivityCopyTempleate);
                        // Doubled braces emit literal braces; an item with ID 3 and Name Sale
                        // becomes {value:"3",text:"Sale"}.
                        tree.Add(string.Format("{{value:\"{0}\",text:\"{1}\"}}", item.ID, item.Name));
                    }
                    // Items are comma-joined inside brackets, for example
                    // [{value:"3",text:"Sale"},{value:"4",text:"Club"}].
                    this.ViewBag.TreeHtml = "[" + string.Join(",", tree) + "]";
                }
                else
                {
                    this.ViewBag.TreeHtml = "[]";
                }

                return View();
            }
            catch (Exception ex)
            {
                return base.RedirectToErrorPage(ex.Message);
            }
        }
    }
}
