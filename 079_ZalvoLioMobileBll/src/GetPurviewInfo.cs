/*
 * Answers which add and edit actions the current user may take for one business object type. The
 * objectType parameter selects a single branch, so only that branch's flags are computed and every
 * other flag stays false. The optional parameters createTypeId, style and typeId feed the task,
 * BBS/customer and schedule checks. The answer is one PurviewInfo inside a successful FetchResult.
 * An exception outside the inner schedule try becomes a failed result with its message.
 */
using Newtonsoft.Json;
using ZalvoLio.Business.BBS;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    public class GetPurviewInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight light = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                string objectType = light.Parameters["objectType"] as string;
                string createTypeId = "";
                // An optional parameter is taken only when it is present and non-blank; otherwise
                // it stays an empty string.
                if (light.Parameters.ContainsKey("createTypeId") && !string.IsNullOrWhiteSpace(light.Parameters["createTypeId"].ToString()))
                {
                    createTypeId = light.Parameters["createTypeId"] as string;
                }
                string style = "";
                if (light.Parameters.ContainsKey("style") && !string.IsNullOrWhiteSpace(light.Parameters["style"].ToString()))
                {
                    style = light.Parameters["style"] as string;
                }
                string taskId = "";
                if (light.Parameters.ContainsKey("typeId") && !string.IsNullOrWhiteSpace(light.Parameters["typeId"].ToString()))
                {
                    taskId = light.Parameters["typeId"] as string;
                }

                #region 权限默认
                bool hasRightAddBbs = false;
                bool hasRightAddMyTask = false;
                bool hasRightAddSchedule = false;
                bool hasRightEditSchedule = false;
                bool hasRightCanEditSchedule = false;
                bool hasRightAddInterunit = false;
                bool hasRightAddLinkMan = false;
                bool hasRightAddActivity = false;
                bool hasRightAddFee = false;
                bool hasRightAddSalesTask = false;
                bool hasRightAddServiceProcess = false;
                #endregion

                // objectType is parsed as an integer and cast to CrmBizObjectType; a non-numeric
                // value throws and ends in the catch.
                CrmBizObjectType objType = (CrmBizObjectType)Convert.ToInt32(objectType);

                RightManager rightManager = new RightManager(this.CurrentUser);

                #region type
                if (objType == CrmBizObjectType.Bbs)
                {
                    BBsCategoryManager cateManager = new BBsCategoryManager(this.CurrentUser);
                    var cate = cateManager.GetCategoryInfo(style);
                    BbsRightType grantType = new RightManager(this.CurrentUser).GetBBSRight(style);
                    // The BBS right for the category in style is treated as a bit set. Adding is
                    // allowed for administrators, or when the Edit, CreateArticle or Add mask is
                    // fully set.
                    BitVector32 flag = new BitVector32((int)grantType);
                    hasRightAddBbs = (this.CurrentUser.IsAdmin || flag[(int)BbsRightType.Edit] || flag[(int)BbsRightType.CreateArticle] || flag[(int)BbsRightType.Add]);
                }
                else if (objType == CrmBizObjectType.MyTask)
                {
                    rightManager.CheckEmptyTaskRight(this.CurrentUser.TypeID, createTypeId);
                    // Adding a task needs the Add bit of the task operation right and a
                    // createTypeId equal to the current user's TypeID. For example, a request
                    // naming another employee as creator yields false even when the user has the
                    // Add right.
                    hasRightAddMyTask = ((rightManager.GetOperationRight(RightModuleOpType.MyTaskOper, "") & OperationRightType.Add) == OperationRightType.Add) && (createTypeId == this.CurrentUser.TypeID);
                }
                else if (objType == CrmBizObjectType.Schedule)
                {
                    // Adding a schedule needs the schedule module among the modules the user has
                    // rights to, and any schedule view right other than None.
                    hasRightAddSchedule = (PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUser.TypeID).Contains(ZalvoLio.Frame.Const.SoftWareMoudle.ScheduleManage) && rightManager.GetViewRight(RightModuleViewType.Schedule) != ViewRightType.None);

                    // The edit checks run only when a record id arrives in typeId.
                    if (!string.IsNullOrWhiteSpace(taskId))
                    {
                        #region 编辑权限
                        // This inner try keeps a failed edit-right lookup from failing the whole
                        // request; such a failure leaves hasRightEditSchedule false.
                        try
                        {
                            int rightValue = 0;
                            string recordCreatorTypeId = "";
                            rightManager.GetSingleRecordRight(CrmBizObjectType.Schedule, RightModuleOpType.ScheduleOper, RightModuleViewType.Schedule, taskId, out rightValue, out recordCreatorTypeId);
                            var taskTypeRight = (OperationRightType)rightValue;
                            // EditSelf applies only to records the user created; EditAll applies
                            // to any record.
                            hasRightEditSchedule = ((CurrentUser.TypeID == recordCreatorTypeId) && (taskTypeRight & (OperationRightType.EditSelf)) != 0)
                                || (taskTypeRight & (OperationRightType.EditAll)) != 0;
                            // Content editing also needs the unrestricted progress-modify special
                            // right.
                            var canModifyProgress = rightManager.GetSpecialRight(RightModuleSpecialType.ScheduleProgressModify) == SpecialRightType.NoLimit; //区分日程和项目任务权限
                            hasRightEditSchedule = hasRightEditSchedule && canModifyProgress;

                            // The schedule must also pass the manager's mobile edit check; the
                            // combined result is reported as IsModifyContent.
                            if ((new Business.MyTask.ScheduleManager(CurrentUser)).CheckScheduleMobileCanEdit(taskId) && hasRightEditSchedule)
                            {

                                hasRightEditSchedule = true;
                            }
                            else
                            {

                                hasRightEditSchedule = false;

                            }
                        }
                        catch (Exception)
                        {
                            hasRightEditSchedule = false;
                        }
                        #endregion

                        #region 可以编辑
                        // This part sits outside the inner try, so an error here reaches the outer
                        // catch and fails the whole request.
                        var mgr = new Business.MyTask.ScheduleManager(CurrentUser);
                        var coemployees = mgr.GetScheduleCoEmployeeList(taskId, ActionCoEmployeeType.ScheduleProgress);
                        var schedule = mgr.GetSchedule(taskId);

                        //判断是否日程的创建人
                        var isCreator = (CurrentUser.TypeID == schedule.CreatorTypeID);

                        //判断是否有协同人
                        var isCoEmployee = coemployees.Find(item => item.TypeID == CurrentUser.TypeID) != null;

                        // EditSchedule is true for the schedule's creator or for a progress
                        // co-employee, whatever the operation rights say. For example, a
                        // co-employee without EditAll gets EditSchedule true but IsModifyContent
                        // false.
                        hasRightCanEditSchedule = isCreator || isCoEmployee;

                        #endregion
                    }
                }
                else if (objType == CrmBizObjectType.Interunit)
                {
                    // For customers, the Add bit is checked against the category passed in style.
                    hasRightAddInterunit = (rightManager.GetOperationRight(RightModuleOpType.InterUnitOper, style) &
                          OperationRightType.Add) == OperationRightType.Add;
                }
                else if (objType == CrmBizObjectType.Linkman)
                {
                    hasRightAddLinkMan = (rightManager.GetOperationRight(RightModuleOpType.LinkManOper, "") & OperationRightType.Add) == OperationRightType.Add;
                }
                else if (objType == CrmBizObjectType.Activity)
                {
                    hasRightAddActivity = (rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "") & OperationRightType.Add) == OperationRightType.Add;
                }
                else if (objType == CrmBizObjectType.Fee)
                {
                    hasRightAddFee = (rightManager.GetOperationRight(RightModuleOpType.FeeManageOper, "") & OperationRightType.Add) == OperationRightType.Add;
                }
                else if (objType == CrmBizObjectType.Opportunity)
                {
                    hasRightAddSalesTask = (rightManager.GetOperationRight(RightModuleOpType.SalesTaskOper, "") & OperationRightType.Add) == OperationRightType.Add;
                }
                else if (objType == CrmBizObjectType.ServiceProcess)
                {
                    rightManager.GetOperationRight(RightModuleOpType.ServiceManageOper, "");
                    // Adding a service process depends only on the unrestricted
                    // ServiceProcessManger special right.
                    hasRightAddServiceProcess = rightManager.GetSpecialRight(RightModuleSpecialType.ServiceProcessManger) == SpecialRightType.NoLimit;
                }
                #endregion

                return (new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>() { 
                        new PurviewInfo(){
                             // EditSchedule carries the creator/co-employee result, while
                             // IsModifyContent carries the rights-based result.
                             AddBbs=hasRightAddBbs
                            ,AddMyTask=hasRightAddMyTask
                            ,AddSchedule=hasRightAddSchedule
                            ,EditSchedule=hasRightCanEditSchedule
                            ,IsModifyContent=hasRightEditSchedule
                            ,AddInterunit=hasRightAddInterunit
                            ,AddLinkMan=hasRightAddLinkMan
                            ,AddActivity=hasRightAddActivity
                            ,AddFee=hasRightAddFee
                            ,AddSalesTask=hasRightAddSalesTask
                            ,AddServiceProcess=hasRightAddServiceProcess
                    }
                    }
                });
            }
            catch (Exception e)
            {

                return (new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                });
            }
        }
    }
}
