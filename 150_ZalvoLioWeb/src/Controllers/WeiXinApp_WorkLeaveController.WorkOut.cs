/*
 * Serves the WeChat mobile pages for leave and work-out records, passing data to views mostly
 * through ViewBag and scoping queries and rights to CurrentUserInfo. GetWorkLeaveRelationCheckSign
 * splits a leave record's co-employees into approver and countersigner lists. WorkOutList and
 * AddWorkOut set the navigation URLs between the list, add and detail pages. WorkOutDataList
 * returns one page of the current user's work-out records, and WorkOutDetail loads one record with
 * edit, delete, audit and sign flags taken from the user's right bitmask for that record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoLio.Web.Models;
using System.Drawing.Imaging;
using System.Web.Mvc;
using System.Web.DynamicData;
using ZalvoLio.Business.UserHome;
using System.Data.SqlClient;
using ZalvoLio.Model;
using System.Security.Cryptography;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Business.MyTask;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using System.Web.Routing;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Common;
using System.Data.Common;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Business.OA;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.Frame.Fingerprint;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Sets ViewBag.checkId, signId, checkList and signList; CreateDate must have a value
        /// whenever any employee is Agree or Allow, because its .Value is read to build the annex
        /// text.
        /// </summary>
        private void GetWorkLeaveRelationCheckSign(string typeId, ZalvoLio.Plugin.WorkAttendance.WorkLeaveInfo model)
        {

            List<CheckSignModel> CheckList = new List<CheckSignModel>();
            List<CheckSignModel> SignList = new List<CheckSignModel>();

            var checkId = 0;
            var signId = 0;
            // checkId and signId come back as out values together with the co-employee list and
            // are exposed unchanged to the view.
            List<FlowCoEmployeeInfo> CurrentempInfos = new FlowCoEmployeeManager(CrmBizObjectType.WorkLeave, this.CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            // Joins the start time, "到", the end time and "的请假"; a missing time leaves its slot
            // empty, so with neither time set the text is just "到的请假".
            string content = (model.WorkLeaveStartTime.HasValue ? model.WorkLeaveStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : String.Empty) + "到" +
                (model.WorkLeaveEndTime.HasValue ? model.WorkLeaveEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : String.Empty) + "的请假";
           
            // An employee whose type is neither Agree nor Allow is added to neither list.
            foreach (var item in CurrentempInfos)
            {

                // Agree employees get check annex info, which differs from the sign annex info
                // built for Allow employees below.
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Agree)
                {
                    CheckList.Add(new CheckSignModel()
                    {
                        TypeID = item.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(item, AppName, CrmBizObjectType.WorkLeave, model.TypeId, model.CreateName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), content)
                    });

                }
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Allow)
                {
                    SignList.Add(new CheckSignModel()
                    {
                        TypeID = item.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(item, AppName, CrmBizObjectType.WorkLeave, model.TypeId, model.CreateName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), content)
                    });

                }

            }

            ViewBag.checkList = CheckList;
            ViewBag.signList = SignList;

        }

        

        [HttpGet]
        public ActionResult WorkOutList()
        {
            try
            {
                // When the user is not found the action returns null, which MVC turns into an
                // empty response instead of a view.
                if (!UserExists())
                {
                    return null;
                }

                // Passing null route values yields the bare URLs; the view is left to append a
                // record id for the detail link.
                ViewBag.WorkOutAddUrl = GetWeiXinUrl("AddWorkOut", null);

                ViewBag.WorkOutDetailUrl = GetWeiXinUrl("WorkOutDetail", null);
               

                return View();
            }
            catch (Exception ex)
            {

                // Any failure while building the page becomes a redirect to the error page
                // carrying the exception message.
                return RedirectToErrorPage(ex.Message);
            }

            

        }

        [HttpPost]
        public ActionResult WorkOutDataList(WorkOutFileter filter)
        {
            try
            {

                // Paging values are copied to ViewBag before the query so the view can render
                // paging controls.
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;

                // FlowType and CreateTypeID are overwritten after binding, so a posted filter
                // cannot widen the result beyond the current user's own records in the normal
                // flow.
                filter.FlowType = FlowType.Normal;   //审批中和审批通过   

                filter.CreateTypeID = CurrentUserInfo.TypeID; //当前申请人

                

                List<WorkOutInfo> list = new WorkOutManager(CurrentUserInfo).GetListData(filter).List;

               

                return View(list);

            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }

        }
       

        [HttpGet]
        public ActionResult AddWorkOut()
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                WorkOutManager manager = new WorkOutManager(this.CurrentUserInfo);
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                rightManager.HasOperationRight(RightModuleOpType.WorkLeave, OperationRightType.Add);

                // EnabledKH tells the view whether the BeHappy module is enabled for this user.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.BeHappy, this.CurrentUserInfo.TypeID);

                ViewBag.WorkOutListUrl = GetWeiXinUrl("WorkOutList", null);

                ViewBag.WorkOutDetailUrl = GetWeiXinUrl("WorkOutDetail", null);

                ViewBag.WorkOutFields = GetWorkOutFileds();


                // A new record is prefilled with the current user as the work-out person and with
                // their department.
                WorkOutInfo Info = new WorkOutInfo()
                {
                    WorkOutUser = CurrentUserInfo.TypeID,
                    WorkOutUserName = CurrentUserInfo.Name,
                    Department = CurrentUserInfo.DepartmentTypeId,
                    DepartmentName = CurrentUserInfo.DepartmentName
                };
                return View(Info);

            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
           
        }

        [HttpGet]
        public ActionResult WorkOutDetail(string typeId)
        {
            try
            {

                if (!UserExists())
                {
                    return null;
                }

                WorkOutManager manager = new WorkOutManager(CurrentUserInfo);

                WorkOutInfo Info = manager.GetWorkOutDetail(typeId);

                // The user's full module set is fetched once and checked for BeHappy, giving the
                // same flag AddWorkOut gets through IsValid.
                HashSet<ZalvoLio.Frame.Const.SoftWareMoudle> moduleSet = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = moduleSet.Contains(SoftWareMoudle.BeHappy);



                //---编辑，删除权限
                int rightValue = 0; string rightResourceOwner = "";
                // Returns the user's right bitmask for this record and the record's owner id
                // through out parameters.
                new RightManager(this.CurrentUserInfo).GetSingleRecordRight(CrmBizObjectType.WorkOut, RightModuleOpType.WorkLeave, RightModuleViewType.WorkLeave, typeId, out rightValue, out rightResourceOwner);
                OperationRightType rightType = (OperationRightType)rightValue;

                // Edit is allowed by the EditAll bit alone, or by EditSelf only when the owner is
                // the current user; a mask holding only EditSelf on another user's record yields
                // false, and Delete follows the same rule with DelAll and DelSelf.
                ViewBag.Edit = ((rightType & OperationRightType.EditAll) == OperationRightType.EditAll || ((rightType & OperationRightType.EditSelf) == OperationRightType.EditSelf && rightResourceOwner == this.CurrentUserInfo.TypeID));
                ViewBag.Delete = ((rightType & OperationRightType.DelAll) == OperationRightType.DelAll || ((rightType & OperationRightType.DelSelf) == OperationRightType.DelSelf && rightResourceOwner == this.CurrentUserInfo.TypeID));
                // Audit and sign flags depend only on their bits, without any ownership check.
                ViewBag.isCheck = ((rightType & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((rightType & OperationRightType.SignPerson) == OperationRightType.SignPerson);

                GetWorkOutRelationCheckSign(typeId, Info);

                 ViewBag.MasterFields = GetWorkOutFileds();

                 // Messages for the record are marked read only after loading and rights succeed,
                 // so an earlier exception leaves them unread.
                 UpdateMessageReadState(ZalvoLio.Model.CrmBizObjectType.WorkOut, typeId);

                return View(Info);
            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
            

           
           
        }

        

       
    }
}
