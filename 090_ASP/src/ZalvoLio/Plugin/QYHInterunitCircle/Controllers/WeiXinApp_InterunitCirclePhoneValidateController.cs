/*
 * Serves the phone-number check page as a partial view, putting the inviter's employee id and the
 * previous phone number into ViewBag; it makes no user check and loads no data.
 */
using ZalvoLio.WeiXinWeb;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 外部人员手机号验证（微信应用）：注册前绑定手机号，或在帐户管理中更换手机号
    /// </summary>
    public class WeiXinApp_InterunitCirclePhoneValidateController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 手机号验证（验证码经 WeiXinApp_InterunitCircleOutSide/CheckPhoneValidateCode 校验）
        /// </summary>
        /// <param name="employeeId">邀请人（企业简报的邀请链接带来）</param>
        /// <param name="oldPhone">原手机号（帐户管理更换手机号时带来）</param>
        public ActionResult PhoneValidate(string employeeId, string oldPhone = "")
        {
            ViewBag.EmployeeID = employeeId;
            // Empty unless the caller passes the number being replaced.
            ViewBag.BeforePhone = oldPhone;

            return PartialView();
        }
    }
}
