/*
 * Serves the WeChat mobile pages for listing, viewing and adding sales tasks. SalesTaskDataList
 * loads one page of filtered tasks through SalesTaskManager, then marks each task as checkable or
 * signable by the current user from its check record's co-employee entries. SalesTaskAttention
 * only passes a detail URL to its view. AddSalesTask prefills a new task with the logged-in user
 * as executor and hands it to CommonSalesTask. Each action catches exceptions and redirects to the
 * error page with the exception message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinFWH;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.CodeRule;
using ZalvoLio.PubBusiness.ERP;
using System.Web.Mvc.Async;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {
        #region 日志行动安排
        [HttpPost]
        public ActionResult SalesTaskDataList(SalesTaskFilter filter,int pageIndex, int pageSize, bool LoadLastBeforeData=false)
        {
            try
            {
                // The view receives the paging values as requested, before the refresh branch
                // below changes the local values.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KHGC, CurrentUserInfo.TypeID);

                if (LoadLastBeforeData)//用于ajax点击刷新，显示所有的记录
                {
                    // A refresh reloads every row up to the current page in one request: page 3
                    // with size 10 becomes page 1 with size 30.
                    pageSize = pageIndex * pageSize;
                    pageIndex = 1;
                }
                var mgr = new SalesTaskManager(CurrentUserInfo);

                ListAndTotalCount<SalesTaskInfo> salesTasks = mgr.GetSalesTaskList(filter, pageIndex, pageSize, 0);
                
                //增加审核与签收人员判断
                if (salesTasks.List != null)
                {
                    int checkId, signId;
                    //检查与签字
                    FlowCoEmployeeManager empManager = new FlowCoEmployeeManager(CrmBizObjectType.SalesTask, CurrentUserInfo);
                   
                    foreach (SalesTaskInfo item in salesTasks.List)
                    {
                        // checkId and signId are shared across iterations, so both are reset for
                        // each task; tasks without a check record keep both flags false.
                        checkId = 0;
                        signId = 0;
                        item.AllowCheck = false;
                        item.AllowSign = false;

                        if (item.CheckRecordID != 0)
                        {
                            // The call returns the flow's co-employee entries and fills checkId
                            // and signId, which select the entries used for the two permission
                            // tests below.
                            var empList = empManager.GetCoCheckAndSignInfoForEmployee(item.CheckRecordID.ToString(), CurrentUserInfo.TypeID, out checkId, out signId);

                            //判断是否具有审核权限
                            FlowCoEmployeeInfo emp = empList.Find(c => c.ID == checkId);
                            // Checking is allowed only when the entry matching checkId exists and
                            // its Opinion maps to Checking.
                            item.AllowCheck =  (emp != null && CheckActionTypeDBMap.FromDBString(emp.Opinion) == CheckActionType.Checking);
                            //判断是否具有签收权限
                            FlowCoEmployeeInfo esign = empList.Find(s => s.ID == signId);
                            // Signing is allowed only when the entry matching signId exists and
                            // its Opinion maps to NotSigned.
                            item.AllowSign = (esign != null && SignActionTypeDBMap.FromDBString(esign.Opinion) == SignActionType.NotSigned);
                        }
                    }                     
                }

                return View(salesTasks);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 日志行动安排查看.
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskAttention()
        {
            try
            {
                // Returning null from an MVC action yields an empty response, so nothing is
                // rendered when the user does not exist.
                if (!this.UserExists()) return null;
                ViewBag.SalesTaskDetailUrl = GetWeiXinUrl("SalesTaskDetail");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 添加日志客户安排
        /// </summary>
        /// <param name="style">页面风格</param>
        [HttpGet]
        public ActionResult AddSalesTask(string style, CoObjectTypeInfo coObjectType)
        {
            try
            {
                if (!this.UserExists()) return null;

                LoginUserInfo loginUserInfo = CurrentUserInfo;

                SalesTaskManager mgr = new SalesTaskManager(loginUserInfo);

                // BackUrl stays empty unless a related object with a set ObjectType is passed in.
                ViewBag.BackUrl = "";
                if (coObjectType != null)
                {
                    if (coObjectType.ObjectType != null)
                    {
                        // A one-item option list is built from the related object's name and type
                        // id, to preselect it on the form.
                        List<ControlDataInfo> dataList = new List<ControlDataInfo>() { new ControlDataInfo { Text = coObjectType.Name, Value = coObjectType.TypeId } };
                        // Inter-unit contacts are passed as that option list, while any other
                        // related object type is passed to the view whole.
                        if (coObjectType.ObjectType.Value == CrmBizObjectType.COINTERUNITCONTACT)
                        {
                            ViewBag.CoInterunit = dataList;
                            ViewBag.BackUrl = coObjectType.Url;
                        }
                        else
                        {
                            ViewBag.OtherCoObject = coObjectType;
                            ViewBag.BackUrl = coObjectType.Url;
                        }
                    }
                }

                SalesTaskInfo model = new SalesTaskInfo();
                model.Style = style;
                model.Department = loginUserInfo.DepartmentTypeId;
                model.DepartmentName = loginUserInfo.DepartmentName;
                model.ExcutorTypeID = loginUserInfo.TypeID;
                model.ExcutorName = loginUserInfo.Name;
                // The planned end time defaults to one day after the current time.
                model.PlanEndTime = DateTime.Now.AddDays(1);
                // Rendering of the prefilled model is left to CommonSalesTask, which also receives
                // the manager created for this user.
                return CommonSalesTask(model, mgr);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
