/*
 * Serves the WeChat app's detail pages for vehicle-use application bills and vehicle maintenance
 * bills. Before any action, the module check rejects users whose edition or user type does not
 * allow the office module. Each action loads the bill, then calls BuildCoObjects to put checker
 * and signer lists and the user's pending-reviewer flags on ViewBag. It then reads per-record
 * operation rights, combines both into isCheck and isSign, marks the related message as read and
 * renders the bill. Any exception becomes a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.OA;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Web.Models;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common.Web;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Model.WeiXin;
using ZalvoLio.PubBusiness.ERP;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;





namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 车辆管理
    /// </summary>
    public class WeiXinApp_CarController : CRMWeiXinBaseController
    {
        /// <summary>
        /// 过滤功能模块
        /// </summary>
        protected override void CheckHasMoudle()
        {
            // Base checks run first. This override then throws a BusinessException with code -1
            // when the installation is the essence CRM edition or the user's type lacks the
            // office-management module.
            base.CheckHasMoudle();
            var sysModuleValidate = ModuleValidateManager.Instance;
            if (sysModuleValidate.IsEssenceCRM
                || !sysModuleValidate.IsValid(SoftWareMoudle.OfficeManage, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledOAModule, null, -1);
            }
        }

        [HttpGet]
        public ActionResult CarUseApplyBillDetail(int typeId)
        {
            try
            {
                // If the user check fails, the action returns null instead of a view and nothing
                // below runs.
                if (!this.UserExists()) return null;

                // The bill supplies the creator, creation time and subject that BuildCoObjects
                // puts into each annex info. BuildCoObjects also sets ViewBag.IsCheckor and
                // IsSignPerson, which the isCheck and isSign lines read, so it must run before
                // them.
                CarUseApplyBill billInfo = new CarUseManager(this.CurrentUserInfo).GetBillInfo(typeId);
                //生成Co对象
                BuildCoObjects(CrmBizObjectType.CarUseApply, typeId, billInfo.CreatorName, billInfo.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"), billInfo.Subject);

                var enableModules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                // EnabledKH tells the view whether the KH module is among the modules the user's
                // type has rights to. Only the vehicle-use page sets it.
                ViewBag.EnabledKH = enableModules.Contains(SoftWareMoudle.KH);
                //操作权限
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                // GetSingleRecordRight fills moduleFlag with OperationRightType bits combined into
                // one integer. The cast below lets single bits be tested with a mask.
                int moduleFlag = 0;//权限标志，符号（权限聚合十进制数）
                string creatorTypeId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.CarUseApply
                    , RightModuleOpType.CarUseApply, RightModuleViewType.CarUseApplyDetail, typeId.ToString(), out moduleFlag, out creatorTypeId);
                OperationRightType operationRightType = (OperationRightType)moduleFlag;
                // isCheck needs all three conditions: the bill state is not WithoutCheck, the user
                // is a pending checker, and the Audit bit is set. For example, a flag that
                // includes Audit still gives false if the user's check entry has CheckState 1.
                // isSign mirrors this with SignPerson and a pending sign entry.
                ViewBag.isCheck = !billInfo.CheckState.Equals(CheckStateType.WithoutCheck) && base.ViewBag.IsCheckor && ((operationRightType & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = !billInfo.CheckState.Equals(CheckStateType.WithoutCheck) && base.ViewBag.IsSignPerson && ((operationRightType & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                //更新消息状态为已读
                this.UpdateMessageReadState(CrmBizObjectType.CarUseApply, typeId.ToString());
                return View(billInfo);
            }
            catch (Exception e)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(e.Message);
            }
        }

        [HttpGet]
        public ActionResult CarMaintainBillDetail(int typeId)
        {
            try
            {
                if (!this.UserExists()) return null;
                // Maintenance bills follow the same steps as vehicle-use bills, except that
                // EnabledKH is not set.
                CarMaintainBill billInfo = new CarMaintainManager(this.CurrentUserInfo).GetBillInfo(typeId);

                BuildCoObjects(CrmBizObjectType.CarMaintain, typeId, billInfo.CreatorName, billInfo.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"), billInfo.Subject);
                //操作权限
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                int moduleFlag = 0;//权限标志，符号（权限聚合十进制数）
                string creatorTypeId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.CarMaintain
                    , RightModuleOpType.CarMaintain, RightModuleViewType.CarMaintainDetail, typeId.ToString(), out moduleFlag, out creatorTypeId);
                OperationRightType operationRightType = (OperationRightType)moduleFlag;
                // These use the same three-part rule as the vehicle-use page, applied to the
                // maintenance bill's state and rights.
                ViewBag.isCheck = !billInfo.CheckState.Equals(CheckStateType.WithoutCheck) && base.ViewBag.IsCheckor && ((operationRightType & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = !billInfo.CheckState.Equals(CheckStateType.WithoutCheck) && base.ViewBag.IsSignPerson && ((operationRightType & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                //更新消息状态为已读
                this.UpdateMessageReadState(CrmBizObjectType.CarMaintain, typeId.ToString());
                return View(billInfo);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 生成Co对象
        /// </summary>
        private void BuildCoObjects(CrmBizObjectType billtype, int billid, string creatorName, string createDate, string subject)
        {
            // Both flags start false and stay false when the manager returns no employee list or
            // empty lists.
            ViewBag.IsCheckor = false;
            ViewBag.IsSignPerson = false;
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            // The manager is keyed by the bill type and the bill id as a string.
            var manager = new CheckAndSignManager(billtype, billid.ToString(), CurrentUserInfo);

            ViewBag.FlowIsStart = manager.FlowIsStart();
            var coUserList = manager.GetEmployeeList();
            if (null != coUserList)
            {
                if (null != coUserList.CoCheckList && coUserList.CoCheckList.Count > 0)
                {
                    foreach (var item in coUserList.CoCheckList)
                    {
                        // Each checker becomes a model holding the employee type id and annex info
                        // built from the bill's id, type, creator, date and subject.
                        checkList.Add(new CheckSignModel()
                        {
                            TypeID = item.EmplyeeTypeID,
                            AnnexInfo = ZalvoLio.Web.ViewHelper.GetCheckAnndxInfo(item, AppName, billtype,
                            billid.ToString(), creatorName, createDate, subject)
                        });
                    }
                    // The user counts as a pending checker only if some entry has their TypeID and
                    // a CheckState of null or 0. An entry with state 1 does not count.
                    ViewBag.IsCheckor = coUserList.CoCheckList.Find(item => item.EmplyeeTypeID == CurrentUserInfo.TypeID && (item.CheckState == null || item.CheckState == 0)) != null;
                }

                if (null != coUserList.CoSignList && coUserList.CoSignList.Count > 0)
                {
                    foreach (var item in coUserList.CoSignList)
                    {
                        signList.Add(new CheckSignModel()
                        {
                            TypeID = item.EmplyeeTypeID,
                            AnnexInfo = ZalvoLio.Web.ViewHelper.GetSignAnnexInfo(item, AppName, billtype, billid.ToString(), creatorName, createDate, subject)
                        });
                    }
                    // Signers follow the same rule, using SignState.
                    ViewBag.IsSignPerson = coUserList.CoSignList.Find(item => item.EmplyeeTypeID == CurrentUserInfo.TypeID && (item.SignState == null || item.SignState == 0)) != null;
                }
            }
            // Both lists are always assigned, possibly empty, so the view never receives null
            // here.
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
    }
}
