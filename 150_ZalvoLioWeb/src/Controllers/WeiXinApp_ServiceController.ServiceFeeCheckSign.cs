/*
 * Serves a POST action that returns the service-process status options as JSON array text, and
 * fills ViewBag with the audit (审核) and countersign (会签) data for a service fee flow. The status
 * action reads the enum list for the current user and formats each entry as a value/text pair. The
 * private helper loads the flow's check and sign records for the current employee type. It splits
 * them into two lists, each entry carrying its annex info built from the fee's id, creator,
 * creation time and subject. It also sets a flag telling whether any record already holds an
 * opinion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Web.Models;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {

        /// <summary>
        /// 获取服务流程类的状态
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SelectServiceProecssState()
        {
            try
            {
                // With no logged-in user the action returns null, which MVC renders as an empty
                // response.
                if (!UserExists())
                    return null;
                var currentUserInfo = CurrentUserInfo;
                var resultList = new EnumManager(EnumType.EnumServiceProcessRealStatus, currentUserInfo).GetList().List;
                if (resultList != null && resultList.Count > 0)
                {
                    var dataControl = new List<string>();
                    foreach (var item in resultList)
                    {
                        // Each entry becomes a JavaScript-style object literal with unquoted keys;
                        // for example, ID 3 and Name "Done" give {value:"3",text:"Done"}.
                        dataControl.Add(
                        string.Format("{{value:\"{0}\",text:\"{1}\"}}", item.ID, item.Name));
                    }
                    // Entries are comma-joined inside brackets, and an empty or null list falls
                    // through to the literal "[]".
                    ViewBag.TreeHtml = "[" + string.Join(",", dataControl) + "]";
                }
                else
                    ViewBag.TreeHtml = "[]";
                return CrmJson(this.ViewBag.TreeHtml);

            }
            catch (Exception e)
            {

                // Any exception sends the user to the error page with the exception message.
                return RedirectToErrorPage(e.Message);
            }
        }


        //获取流程中的审核与会签信息
        private void GetServiceFeeRelationCheckSign(int serviceFeeId, ServiceFeeInfo model)
        {
            int checkId = 0;
            int signId = 0;
            // Besides the records, the manager returns the check and sign ids through out
            // parameters, which are exposed to the view.
            List<FlowCoEmployeeInfo> noteList = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFlow, base.CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(serviceFeeId.ToString(), CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            bool flowIsStart = false;
            foreach (var checkSign in noteList)
            {
                //审核
                if (checkSign.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkList.Add(new CheckSignModel()
                    {
                        TypeID = checkSign.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(checkSign, AppName, CrmBizObjectType.ServiceFlow,
                        model.Id.ToString(), model.CreatorName, model.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                //会签
                if (checkSign.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new CheckSignModel()
                    {
                        TypeID = checkSign.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(checkSign, AppName, CrmBizObjectType.ServiceFlow,
                        model.Id.ToString(), model.CreatorName, model.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                // Compares against the text "Null", not a null reference, so a record whose
                // Opinion is actually null also sets the flag.
                if (checkSign.Opinion != "Null")
                {
                    flowIsStart = true;
                }

            }

            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;

        }

    }
}
