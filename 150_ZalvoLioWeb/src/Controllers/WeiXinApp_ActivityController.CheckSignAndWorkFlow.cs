/*
 * Builds the ViewBag data that the activity detail and edit pages need about approval, audit and
 * workflow. Both GetActivityRelationCheckSign overloads fetch the approver and auditor links for
 * one activity, sort them into an approve list (checkList) and an audit list (signList), and set
 * flowIsStart when any link holds an opinion. WorkFlowConsole fills the caller's cantView,
 * readonly and normal field lists. Those lists come from the workflow instance's node when the
 * activity has one, and otherwise from the check status. getReadonlyFields computes the template
 * fields outside the allow-modify list, and GetHasModifyFields reports whether the activity's form
 * template has any modifiable fields at all.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.Flow;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Web.Models;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ActivityController : CRMWeiXinAppBaseController
    {
        #region 活动·电话详情-审核审批回调反馈数据

        /// <summary>
        /// Detail-page overload: it turns each link into a CheckSignModel with annex info.
        /// model.CreateDate must have a value, because .Value is read for every approve or audit
        /// entry.
        /// </summary>
        private void GetActivityRelationCheckSign(string typeId, ActivityDetail model)
        {
            //解析获得审核审批连线的数据
            int checkId = 0, signId = 0;
            PubBusiness.CoObject.FlowCoEmployeeManager flowCoEmployeeManager = new PubBusiness.CoObject.FlowCoEmployeeManager(CrmBizObjectType.Activity, CurrentUserInfo);
            // Returns every co-employee link for the activity as seen by the current company, and
            // passes out the check and sign ids that the view receives next.
            List<FlowCoEmployeeInfo> coEmployeelst = flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            List<CheckSignModel> checkList = new List<CheckSignModel>();//审批人员信息集合
            List<CheckSignModel> signList = new List<CheckSignModel>();//审核人员信息集合
            bool flowIsStart = false;
            // An entry whose type is neither Approve nor Audit goes into no list, but its opinion
            // still counts towards flowIsStart.
            foreach (FlowCoEmployeeInfo coInfo in coEmployeelst)
            {
                //判断连线类型，初始化操作（审批：checkList 审核：signList）
                if (coInfo.FlowCoEmployeeType == FlowCoEmployeeType.Approve)
                {
                    checkList.Add(new CheckSignModel()
                    {
                        TypeID = coInfo.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(coInfo, AppName, CrmBizObjectType.Activity, model.TypeID,
                                                                    model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                // This is a separate if rather than else-if, but an entry has one type, so it
                // lands in at most one list.
                if (coInfo.FlowCoEmployeeType == FlowCoEmployeeType.Audit)
                {
                    signList.Add(new CheckSignModel()
                    {
                        TypeID = coInfo.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(coInfo, AppName, CrmBizObjectType.Activity, model.TypeID,
                                                                        model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }

                //通过意见是否是非空 判断流程是否已启动                
                if (coInfo.Opinion != "Null")
                {
                    // The literal string "Null" marks "no opinion yet", so any other Opinion
                    // value, a C# null included, counts as a started flow.
                    flowIsStart = true;
                }
            }
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }

        #endregion

        #region 活动·电话详情-审核审批回调反馈数据

        /// <param name="typeId"></param>
        /// <param name="resubmit">是否是重新提交射日 重新编辑保存的时候则是true</param>
        private void GetActivityRelationCheckSign(string typeId, bool resubmit)
        {
            // The id is stripped of SQL-injection characters before it reaches the manager call
            // and the DAL query below.
            typeId = typeId.ReplaceSqlInjectChar();
            //解析获得审核审批连线的数据
            int checkId = 0, signId = 0;
            PubBusiness.CoObject.FlowCoEmployeeManager flowCoEmployeeManager = new PubBusiness.CoObject.FlowCoEmployeeManager(CrmBizObjectType.Activity, CurrentUserInfo);
            List<FlowCoEmployeeInfo> coEmployeelst = flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            bool flowIsStart = false;
            List<ControlDataInfo> checkList = new List<ControlDataInfo>();//审批人员信息集合
            List<ControlDataInfo> signList = new List<ControlDataInfo>();//审核人员信息集合
            foreach (FlowCoEmployeeInfo coInfo in coEmployeelst)
            {
                //判断连线类型，初始化操作（审批：checkList 审核：signList）
                if (coInfo.FlowCoEmployeeType == FlowCoEmployeeType.Approve)
                {
                    // Normal view: each approver is shown with the opinion already recorded,
                    // formatted together with the name by GetCoEmployeeNameString.
                    if (resubmit == false)
                    {
                        checkList.Add(new ControlDataInfo()
                        {
                            Value = coInfo.EmployeeTypeID,
                            Text = ViewHelper.GetCoEmployeeNameString(coInfo.EmployeeName, coInfo.Opinion)
                        });
                    }
                    else
                    {
                        // On resubmit the in-memory entry is reset to the "Null" opinion with an
                        // empty remark, so the name renders without the earlier verdict and this
                        // entry cannot set flowIsStart.
                        coInfo.Opinion = "Null";
                        coInfo.Remark = "";
                        checkList.Add(new ControlDataInfo()
                        {
                            Value = coInfo.EmployeeTypeID,
                            Text = ViewHelper.GetCoEmployeeNameString(coInfo.EmployeeName, coInfo.Opinion)
                        });
                    }
                }
                // Audit entries follow the same resubmit rule as approve entries above.
                if (coInfo.FlowCoEmployeeType == FlowCoEmployeeType.Audit)
                {
                    if (resubmit == false)
                    {
                        signList.Add(new ControlDataInfo()
                        {
                            Value = coInfo.EmployeeTypeID,
                            Text = ViewHelper.GetCoEmployeeNameString(coInfo.EmployeeName, coInfo.Opinion)
                        });
                    }
                    else
                    {
                        coInfo.Opinion = "Null";
                        coInfo.Remark = "";
                        signList.Add(new ControlDataInfo()
                        {
                            Value = coInfo.EmployeeTypeID,
                            Text = ViewHelper.GetCoEmployeeNameString(coInfo.EmployeeName, coInfo.Opinion)
                        });
                    }
                }

                //通过意见是否是非空 判断流程是否已启动                
                if (coInfo.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            // On resubmit the flag is forced false. Links of other types are not reset in the loop
            // and may still have set flowIsStart, so this mask is needed. Example: resubmit true
            // with a third-type entry holding "Agree" leaves flowIsStart true, yet the ViewBag
            // gets false.
            ViewBag.flowIsStart = flowIsStart && resubmit == false;
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;

            // Loads the related-company objects linked to this activity for the current company.
            DataTable dataTable = new PubBusiness.CoObject.BasicObjectManagerDAL().SelectCoObjectListByObject(base.CurrentUserInfo.TypeID, CrmBizObjectType.Activity, typeId, CrmBizObjectType.RelCompany, 0, true);
            // The view gets null, not an empty list, when the query yields no table or no rows;
            // otherwise it gets one TypeID/Name pair per row.
            ViewBag.interunitList = dataTable != null && dataTable.Rows.Count > 0 ? dataTable.Rows.Cast<DataRow>().Select(row => new ControlDataInfo
            {
                Value = row["TypeID"].ToString(),
                Text = row["Name"].ToString()
            }).ToList() : null;
        }

        #endregion

        #region 隐藏工作流字段只读

        /// <summary>
        /// 处理是否存在工作流的情况，获得相应的权限数据
        /// </summary>
        /// <param name="typeId">活动ID</param>
        /// <param name="rmr">权限管理者对象</param>
        /// <param name="model"></param>
        /// <param name="nodeId">返回当前节点ID</param>
        /// <param name="cantViewFields">无权限查看的字段</param>
        /// <param name="readonlyFields">只可以的字段</param>
        /// <param name="normalFields">可编辑的字段</param>
        private void WorkFlowConsole(string typeId, RightManager rmr, ActivityDetail model, int templateId, ref int nodeId, ref List<string> cantViewFields, ref List<string> readonlyFields, ref List<string> normalFields)
        {
            // An activity bound to a workflow instance takes its field rights from the current
            // node; otherwise the record's check status decides.
            if (!string.IsNullOrEmpty(model.WFInstanceTypeId))
            {
                ViewBag.EnabledFlow = true;
                WorkFlowManager wfm = new WorkFlowManager(CurrentUserInfo);
                WorkFlowInstanceInfo workFlowInstanceInfo = wfm.GetWorkFlowInstanceByTypeId(model.WFInstanceTypeId);
                // FlowID and NodeID are read with .Value, so the instance found must have both
                // set.
                ViewBag.FlowID = workFlowInstanceInfo.FlowID.Value;
                ViewBag.WFInstanceId = workFlowInstanceInfo.TypeID;
                nodeId = workFlowInstanceInfo.NodeID.Value;
                int isModifyField = 0, canDel = 0, canWrite = 0;
                // CheckModify reports, for the current company and node, whether fields may be
                // modified; that result is stored as the instance's IsEdit.
                new WorkFlowManageDAL().CheckModify(CurrentUserInfo.TypeID, workFlowInstanceInfo.NodeID.Value, workFlowInstanceInfo.TypeID,
                    out isModifyField, out canDel, out canWrite);
                workFlowInstanceInfo.IsEdit = isModifyField;

                // These defaults stand when neither branch below runs; of the status values, only
                // curNodeStatus reaches the view.
                int isNodeHandled = 1, curNodeStatus = 1, isEnd = 0;
                int signId = 0, canReceive = 0, receiveId = 0, action = 0, canAudit = 0;
                // Node status is queried only when the node allows field edits; otherwise process
                // info is read, and only for a finished (Success) instance.
                if (workFlowInstanceInfo.IsEdit == 1)
                {
                    wfm.GetStatusOfInstance(workFlowInstanceInfo.TypeID, workFlowInstanceInfo.FlowID.Value,
                       out isNodeHandled, out curNodeStatus, out isEnd);
                }
                else if (workFlowInstanceInfo.IsEnd == FlowStatusType.Success)
                {
                    wfm.GetWorkFlowProcessInfo(workFlowInstanceInfo.TypeID, nodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
                }
                wfm.GetWorkFlowItem(workFlowInstanceInfo.FlowID.Value);
                //权限控制相关
                wfm.GetFieldLimitBySysObject(CrmBizObjectType.Activity, workFlowInstanceInfo.TypeID, "1",
                    out cantViewFields, out readonlyFields, out normalFields);
                // While the flow is still Handling, the node's readonly list is swapped for the
                // template-based one; cantView and normal stay as the node gave them.
                if (workFlowInstanceInfo.IsEnd == FlowStatusType.Handling)
                {
                    readonlyFields = getReadonlyFields(model, templateId.ToString());
                }
                ViewBag.CurNodeStatus = curNodeStatus;
                // IsEnd is passed as its integer value so the view can compare it with plain
                // numbers.
                ViewBag.IsEnd = (int)workFlowInstanceInfo.IsEnd;
            }
            else
            {
                //权限控制相关
                rmr.HasSingleRecordEditRight(CrmBizObjectType.Activity, RightModuleOpType.Edit, RightModuleViewType.Personal, typeId);

                // Without a workflow, fields lock only after approval; a record with no check
                // status is not approved.
                if (model.CheckStatus == CheckStateType.CheckPass)
                {
                    // In this branch cantView and normal keep whatever the caller passed; only
                    // readonly may change.
                    readonlyFields = getReadonlyFields(model, templateId.ToString());
                }
            }
        }

        /// <summary>
        /// Readonly means a field on the activity edit layout that is absent from the allow-modify
        /// list for templateId; StyleName is always readonly.
        /// </summary>
        private List<string> getReadonlyFields(ActivityDetail model, string templateId)
        {
            List<string> readonlyFields = new List<string>();
            //需要过滤自定义布局
            List<ConstDefineCustomSettingInfo> lst = new PubBusiness.Template.TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.Activity,
                FieldType = FieldTemplateFieldType.All,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
            });
            // The layout fields are taken from template 1, while the allowed fields use the
            // templateId passed in, so the two lists can come from different templates.
            List<string> allowModifyFields = new PubBusiness.CommonBusiness.AllowModifyFieldManager(CurrentUserInfo).GetFieldList(0, TaskType.None, CrmBizObjectType.Activity, templateId).Select(f => f.FieldName).ToList();
            foreach (ConstDefineCustomSettingInfo f in lst)
            {
                // Example: layout {Subject, StyleName, Remark} with allowed {Subject, StyleName}
                // gives readonly {StyleName, Remark}. List.Contains compares exactly, so a name
                // that differs only in case counts as not allowed.
                if (!allowModifyFields.Contains(f.CoTableField) || f.CoTableField == "StyleName")
                {
                    readonlyFields.Add(f.CoTableField);
                }
            }
            return readonlyFields;
        }

        #endregion

        #region 是否存在可修改字段控制

        /// <summary>
        /// Finds the form template for the activity's StyleID and asks whether any allow-modify
        /// fields exist for that template's ID.
        /// </summary>
        private bool GetHasModifyFields(ActivityDetail model)
        {
            //先找到是否开启可修改
            var templateModel = new PubBusiness.Template.TypeTemplateManager(CurrentUserInfo).GetTypeTemplateDetails(model.StyleID, TypeTemplate.Form);
            return new PubBusiness.CommonBusiness.AllowModifyFieldManager(CurrentUserInfo).ExistsModifyFields(CrmBizObjectType.Activity, templateModel.ID.ToString(), 0, TaskType.None);
        }

        #endregion
    }
}
