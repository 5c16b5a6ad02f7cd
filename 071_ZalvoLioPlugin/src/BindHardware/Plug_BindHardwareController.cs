/*
 * MVC endpoints for editing one employee type's login restriction, each building a LimitManager
 * for the current user. The GET LimitSetting renders the stored rule or a blank one, the POST
 * saves it together with the MAC list, and ClearLimit deletes it. POST actions answer with
 * CrmJson, true on success or the exception on failure, while page actions redirect to the error
 * page with the message.
 */
using ZalvoLio.Common.Web;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.BindHardware
{
    /// <summary>
    /// 绑定硬件插件控制器。
    /// </summary>
    public class Plug_BindHardwareController : CrmBaseController
    {
        /// <summary>
        /// 清空。
        /// </summary>
        [HttpPost]
        public ActionResult ClearLimit(string employeeTypeID)
        {
            try
            {
                LimitManager ftm = new LimitManager(this.CurrentUserInfo);
                ftm.Remove(employeeTypeID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 限制设置界面。
        /// </summary>
        [HttpGet]
        public ActionResult LimitSetting(string employeeTypeID)
        {
            try
            {
                var limit = new LimitManager(this.CurrentUserInfo).GetLimit(employeeTypeID);
                // With no stored rule the view still gets a model, one that has only the type ID
                // set, so the form posts back for the right type with AllowMobile starting true.
                if (limit == null)
                {
                    return View(new LimitInfo(){EmployeeTypeID =employeeTypeID});
                }
                else
                    return View(limit);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 限制设置。
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult LimitSetting(LimitInfo limit,string macXML)
        {
            // ValidateInput(false) switches off ASP.NET request validation for this action, so a
            // macXML value containing markup characters is not rejected before it reaches
            // SetLimit.
            try
            {
                LimitManager ftm = new LimitManager(this.CurrentUserInfo);
                ftm.SetLimit(limit, macXML);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 操作mac列表
        /// </summary>
        public ActionResult MACOperation()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
