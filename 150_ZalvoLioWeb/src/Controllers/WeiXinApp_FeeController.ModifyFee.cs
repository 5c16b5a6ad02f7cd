/*
 * Builds two views for WeChat fee reimbursement. One helper copies a template's checker and signer
 * employees into two option lists. ModifyFee loads a fee detail by its type id, sets ViewBag flags
 * for the code rule and for a style change, and renders it through FeeCommon. SelectFeeStyle
 * prepares the style-selection page. Both actions return null when UserExists fails, and on any
 * exception they redirect to the error page with its message.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Model;
using ZalvoLio.Business.Flow;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 费用报销
    /// </summary>
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 获取校验人，确认人员信息
        /// </summary>
        private static void GetCheckSinger(List<ControlDataInfo> checkDefaultList, List<ControlDataInfo> signDefaultList, TypeTemplateInfo tempInfo)
        {
            #region 将数组信息放入字典数据
            // Both keys are always added, with a null or empty template list replaced by an empty
            // list, so the loops below never meet null and simply add nothing for that role.
            Dictionary<string, List<EmployeeInfo>> dicList = new Dictionary<string, List<EmployeeInfo>>();
            List<EmployeeInfo> emptyList = new List<EmployeeInfo>();
            dicList.Add("Checker", tempInfo.Checker != null && tempInfo.Checker.Count > 0 ? tempInfo.Checker : emptyList);
            dicList.Add("Signer", tempInfo.Signer != null && tempInfo.Signer.Count > 0 ? tempInfo.Signer : emptyList);
            #endregion
            #region 将数据表数据设置为校验人，确认人员信息
            foreach (var type in dicList.Keys)
            {
                foreach (var emp in dicList[type])
                {
                    // Each employee becomes one option, with Value set to its TypeID and Text to
                    // its Name. For example, two checkers and one signer append two entries to
                    // checkDefaultList and one to signDefaultList. The caller's lists are appended
                    // to, not cleared.
                    ControlDataInfo data = new ControlDataInfo
                    {
                        Value = emp.TypeID,
                        Text = emp.Name,
                    };
                    if (type == "Checker")
                    {
                        checkDefaultList.Add(data);
                    }
                    else if (type == "Signer")
                    {
                        signDefaultList.Add(data);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 修改费用
        /// </summary>
        /// <param name="typeId">科目编号</param>
        /// <param name="style">变更后的样式编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ModifyFee(string typeId, string style = "")
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                FeeManager manager = new FeeManager(this.CurrentUserInfo);
                FeeDetail info = manager.GetFeeDetails(typeId);
                // The code rule is enabled only when the loaded fee already has a non-blank serial
                // number.
                if (string.IsNullOrWhiteSpace(info.SerialNumber))
                {
                    ViewBag.EnableCodeRule = false;
                }
                else
                {
                    ViewBag.EnableCodeRule = true;
                }
                // A non-empty style replaces the loaded StyleID before rendering, and ChangeStyle
                // tells the view that this override happened.
                if (!string.IsNullOrEmpty(style))
                {
                    info.StyleID = style;
                    ViewBag.ChangeStyle = true;
                }
                else
                {
                    ViewBag.ChangeStyle = false;
                }

                return FeeCommon(info, "");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 微信中现实费用报销样式
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SelectFeeStyle()
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                // The AddFee URL goes into ViewBag so the page can link on to adding a fee.
                // GetFeeSubject runs before View() so its data is ready when the page renders.
                ViewBag.AddFeeUrl = GetWeiXinUrl("AddFee", null);

                GetFeeSubject();

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
