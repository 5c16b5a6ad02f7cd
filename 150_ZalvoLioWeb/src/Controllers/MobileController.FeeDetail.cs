/*
 * Builds the mobile fee detail page. FeeDetail saves the navigation parameters, turns the current
 * user's right on the record into audit and sign flags, then calls GetRelationCheckSignInterunit
 * to put the co-check and co-sign employee lists and the internal co-unit data into ViewBag. It
 * then loads progress records, comments, the fee entity and its form data before it renders the
 * view. Apart from the FeeDetail model, everything reaches the view through ViewBag, and any
 * exception becomes a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.BLL;
using System.Web.Security;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System.Data;
using System.Web.Routing;
using ZalvoLio.Common.Resources;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Web.Models;


namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region 费用详情
        /// <summary>
        /// 获取费用详情
        /// </summary>
        [HttpGet]
        public ActionResult FeeDetail(string typeID, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

                #region 权限控制
                RightManager rightManager = new RightManager();
                int opRight;
                string creatorTypeId;
                // The right is looked up with the Leave object type and the Reimbursement module,
                // and opRight comes back as a bit mask of OperationRightType flags.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Leave, RightModuleOpType.Reimbursement, RightModuleViewType.Main, typeID, out opRight, out creatorTypeId);
                OperationRightType rightType = (OperationRightType)opRight;
                // Each flag is tested on its own bit, so a mask that holds both Audit and
                // SignPerson makes isCheck and isSign both true.
                ViewBag.isCheck = ((rightType & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((rightType & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                #endregion

                FeeManager manager = new FeeManager();

                // Passing false keeps the opinions already recorded, so flowIsStart can come out
                // true for this page.
                GetRelationCheckSignInterunit(typeID, false);
                ViewBag.FeeProgressRecordList = manager.GetFeeProgressRecord2(typeID);
                ViewBag.CommentList = manager.GetCommentList(typeID);

                //OAFeeUsed  and  changed 
                FeeDetail ef = manager.GetFeeDetails(typeID);
                List<MobileFormInfo> cfs = new List<MobileFormInfo>();
                DataTable ecfs = new DataTable();
                // The empty list and table created just above are replaced by the out values: cfs
                // holds the parent form fields and ecfs the child rows.
                GetFormData(ef.FormID, ef.TypeID, FormDataType.OAFeeUsedAndOAFeeChanged, out cfs, out ecfs);
                ViewBag.ChildForm = ecfs;
                ViewBag.ParentForm = cfs;
                
                return View(ef);
                
            }
            catch (Exception ex)
            {
                // Failures in the rights lookup, the managers or the form loading all end here,
                // and the view receives only the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Sorts the record's co-employees into check and sign lists for the view. With resubmit
        /// set, each one is shown as not yet handled.
        /// </summary>
        private void GetRelationCheckSignInterunit(string typeId, bool resubmit)
        {
            int checkId, signId;
            // checkId and signId describe the current user's own co-check and co-sign entries on
            // this record.
            new FlowCoEmployeeManager(CrmBizObjectType.Leave).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<FlowCoEmployeeInfo> coEMPlist = new FlowCoEmployeeManager(CrmBizObjectType.Leave).GetList(typeId);
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            bool flowIsStart = false;
            foreach (var emp in coEMPlist)
            {
                // Check and sign are tested in separate ifs, so an employee of any other type
                // lands in neither list but still counts toward flowIsStart.
                if (emp.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    if (!resubmit)
                        checkList.Add(new CheckSignModel { TypeID = emp.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(emp.EmployeeName, emp.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(emp) });
                    else
                    {
                        // The string "Null" marks a missing opinion. It is written onto emp before
                        // the display name is built, so the name shows no opinion.
                        emp.Opinion = "Null";
                        emp.Remark = "";
                        checkList.Add(new CheckSignModel { TypeID = emp.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(emp.EmployeeName, emp.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(emp) });
                    }
                }
                if (emp.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    if (!resubmit)
                        signList.Add(new CheckSignModel { TypeID = emp.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(emp.EmployeeName, emp.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(emp) });
                    else
                    {
                        emp.Opinion = "Null";
                        emp.Remark = "";
                        signList.Add(new CheckSignModel { TypeID = emp.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(emp.EmployeeName, emp.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(emp) });
                    }
                }
                if (emp.Opinion != "Null")
                    flowIsStart=true;
            }
            ViewBag.flowIsStart = flowIsStart&&(!resubmit);
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;

            #region 内部承办单位
            // Selects the Company objects linked to this Leave record as co-objects.
            var intraunitData = new BasicObjectManagerDAL().SelectCoObjectListByObject(CrmBizObjectType.Leave, typeId, CrmBizObjectType.Company);
            var intraunitList = new List<object>();
            foreach (DataRow dr in intraunitData.Rows)
            {
                intraunitList.Add(new { TypeID = dr["TypeID"], Name = dr["Name"] });
            }
            // Each row is reduced to its TypeID and Name and serialized, so the view gets a JSON
            // string rather than a list.
            ViewBag.interunitList = intraunitList.ToJsonString();
            #endregion
        }
        #endregion
    }
}
