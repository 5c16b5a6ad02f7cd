/*
 * Prepares ViewBag data for the fee-claim views: the claim's check and sign participants, its
 * linked projects, the list of claim subjects, and the field permissions that come from the
 * claim's workflow. GetRelationCheckSignInterunit and GetCheckSignInterunit both read the
 * co-employee records of one claim. Each splits them by FlowCoEmployeeType into a check list and a
 * sign list, and sets flowIsStart from their opinions. GetCheckSignInterunit then fills the linked
 * project list through GetInterunitObj. WorkFolwConsole fills the caller's three field lists, and
 * for an ended flow it adds more read-only fields through FullReadOnlyFiled. Every method builds
 * its managers fresh from CurrentUserInfo, so nothing is shared between calls except the ViewBag
 * entries.
 */
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web.Models;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {
        #region 获取与本用户有关系的会签及审批
        /// <summary>
        /// For the detail view, builds CheckSignModel lists for the claim identified by typeId.
        /// Each entry gets annex info built from the claim's TypeID, creator name, creation time
        /// and subject. model.CreateDate must have a value, because its Value is read for every
        /// check or sign entry.
        /// </summary>
        private void GetRelationCheckSignInterunit(string typeId, FeeDetail model)
        {
            int checkId = 0, signId = 0;
            FlowCoEmployeeManager coEmployeeMgr = new FlowCoEmployeeManager(CrmBizObjectType.EmployeeFee, CurrentUserInfo);
            // The same call returns the participant list and, through the out parameters, the
            // check and sign ids for the current user; both ids go to ViewBag unchanged.
            List<FlowCoEmployeeInfo> coList = coEmployeeMgr.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            bool flowIsStart = false;
            foreach (FlowCoEmployeeInfo info in coList)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkList.Add(new CheckSignModel()
                    {
                        TypeID = info.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(info, AppName, CrmBizObjectType.EmployeeFee, model.TypeID, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new CheckSignModel()
                    {
                        TypeID = info.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(info, AppName, CrmBizObjectType.EmployeeFee, model.TypeID, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                // Any entry whose Opinion is not the literal text "Null" marks the flow as
                // started, whatever its type. An entry of neither type is left out of both lists
                // but is still tested here.
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }

            }
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }

        /// <summary>
        /// Returns true only when the claim uses form input, has at least one item, and the type
        /// template of the first item's FeeType has fields allowed for modification in the Handle
        /// task. Otherwise it returns false without any lookup.
        /// </summary>
        private bool GetHasModifyFields(FeeDetail model)
        {
            bool hasModifyRights = false;
            //表单模式并且至少有一项费用
            if (model.EditMethod == FeeInputFormat.Form && model.Items.Count > 0)
            {
                //获取报销类型下的费用类型
                TypeTemplateManager typeTmpMgr = new TypeTemplateManager(CurrentUserInfo);
                // Only Items[0] is read, so the fee types of the other items do not affect the
                // result.
                TypeTemplateInfo typeTmpInfo = typeTmpMgr.GetTypeTemplateDetails(model.Items[0].FeeType, TypeTemplate.ExpenseTypeOnEdit);
                AllowModifyFieldManager allowMgr = new AllowModifyFieldManager(CurrentUserInfo);
                //获取费用类型下的允许修改的字段
                hasModifyRights = allowMgr.ExistsModifyFields(CrmBizObjectType.EmployeeFee, typeTmpInfo.ID.ToString(), 0, TaskType.Handle);
            }
            return hasModifyRights;
        }

        /// <summary>
        /// Writes ViewBag.TreeHtml as a script-style array text of the fee subjects. For example,
        /// subjects with ID 3 and Name "Travel" and ID 5 and Name "Meals" give
        /// [{value:"3",text:"Travel"},{value:"5",text:"Meals"}]. A null or empty list gives "[]".
        /// </summary>
        private void GetFeeSubject()
        {
            //获取报销类型
            ZalvoLio.Model.LoginUserInfo sysInfo = CurrentUserInfo;
            EnumManager enumMgr = new EnumManager(EnumType.FeeSubjectList, sysInfo);
            List<EnumItemInfo<EnumType>> subjectList = enumMgr.GetList().List;
            TypeTemplateManager typeMgr = new TypeTemplateManager(sysInfo);
            if (subjectList != null && subjectList.Count > 0)
            {
                List<string> treeList = new List<string>();
                foreach (EnumItemInfo<EnumType> enumInfo in subjectList)
                {
                    typeMgr.GetTypeTemplateDetails(enumInfo.ID, TypeTemplate.ExpenseTypeOnEdit);
                    // The doubled braces in the format string produce literal braces. ID and Name
                    // are inserted as they are, between double quotes.
                    treeList.Add(string.Format("{{value:\"{0}\",text:\"{1}\"}}", enumInfo.ID, enumInfo.Name));
                }
                ViewBag.TreeHtml = "[" + string.Join(",", treeList) + "]";
            }
            else
            {
                ViewBag.TreeHtml = "[]";
            }
        }

        #endregion
        #region 编辑界面工作流处理

        /// <summary>
        /// For the edit view, fills ViewBag.CheckDefaultList and SignDefaultList with value/text
        /// pairs for the claim's participants, then fills the linked project list. With resubmit
        /// true, every check and sign entry is shown as if no opinion had been given, and
        /// flowIsStart is reported as false.
        /// </summary>
        private void GetCheckSignInterunit(string typeId, bool resubmit)
        {
            List<ControlDataInfo> checkList = new List<ControlDataInfo>();
            List<ControlDataInfo> signList = new List<ControlDataInfo>();
            int checkId = 0, signId = 0;
            FlowCoEmployeeManager coEmployeeMgr = new FlowCoEmployeeManager(CrmBizObjectType.EmployeeFee, CurrentUserInfo);
            // This call is made only for its check and sign ids. Its returned list is ignored, and
            // the entries come from GetList below instead.
            coEmployeeMgr.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            //签收和审批 可删除列表
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<FlowCoEmployeeInfo> coList = coEmployeeMgr.GetList(typeId, null);
            //是否有会签审批启动
            bool flowIsStart = false;
            foreach (FlowCoEmployeeInfo info in coList)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    if (resubmit == false)
                    {
                        checkList.Add(new ControlDataInfo() { Value = info.EmployeeTypeID, Text = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion) });
                    }
                    else
                    {
                        // Opinion and Remark are cleared on the listed object before the display
                        // text is built, so the name string shows no earlier opinion.
                        info.Opinion = "Null";
                        info.Remark = "";
                        checkList.Add(new ControlDataInfo() { Value = info.EmployeeTypeID, Text = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion) });
                    }
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    if (resubmit == false)
                    {
                        signList.Add(new ControlDataInfo() { Value = info.EmployeeTypeID, Text = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion) });
                    }
                    else
                    {
                        info.Opinion = "Null";
                        info.Remark = "";
                        signList.Add(new ControlDataInfo() { Value = info.EmployeeTypeID, Text = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion) });
                    }
                }
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }

            }
            // On resubmit the flag is forced to false, even if an entry of another type kept its
            // opinion and set flowIsStart above.
            ViewBag.flowIsStart = resubmit ?false : flowIsStart;
            ViewBag.CheckDefaultList = checkList;
            ViewBag.SignDefaultList = signList;
            //获取已经添加关联项目
            GetInterunitObj(typeId);
        }

        /// <summary>
        /// Lists the projects linked to the claim as ViewBag.interunitList. Value comes from each
        /// row's TypeID column and Text from its Name column, and an empty table gives an empty
        /// list.
        /// </summary>
        private void GetInterunitObj(string typeId)
        {
            BasicObjectManagerDAL boMgrDAL = new BasicObjectManagerDAL();
            DataTable dt = boMgrDAL.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.EmployeeFee, 
                typeId, CrmBizObjectType.Project, 0, true);
            List<ControlDataInfo> interList = new List<ControlDataInfo>();
            foreach (DataRow row in dt.Rows)
            {
                interList.Add(new ControlDataInfo() { Value = row["TypeID"].ToString(), Text = row["Name"].ToString() });
            }
            ViewBag.interunitList = interList;
        }



        #endregion

        #region 新增费用单设权限
        /// <summary>
        /// Sets instance.IsEdit from the current user's modify rights on the instance's node, fills
        /// the three field lists, and returns the current node status. The status stays 1 unless
        /// the node is editable. The ref lists are passed on as out arguments, so whatever the
        /// caller put in them is replaced by the lists from GetFieldLimitBySysObject.
        /// instance.NodeID must have a value, and so must instance.FlowID when the node is
        /// editable.
        /// </summary>
        private int WorkFolwConsole(int templateId, int nodeId, ref List<string> cantViewFields, ref List<string> readonlyFields, ref List<string> normalFields, FeeDetail model, WorkFlowManager wfMgr, WorkFlowInstanceInfo instance)
        {
            int canEdit = 0;
            int canDelete = 0;
            int canWrite = 0;
            // Only canEdit is kept. It is copied onto instance.IsEdit, which the branch below
            // tests and later readers of instance see.
            new WorkFlowManageDAL().CheckModify(CurrentUserInfo.TypeID, instance.NodeID.Value, instance.TypeID, out canEdit, out canDelete, out canWrite);
            instance.IsEdit = canEdit;
            int isEnd = 1;
            // The status stays at this default when the node is not editable, so a non-editable
            // node returns 1.
            int curNodeStatus = 1;
            int isTransactInvalid = 0;
            int canReceive = 0;
            int action = 0;
            int signId = 0;
            int canAudit = 0;
            //获取当前节点是否可编辑
            if (instance.IsEdit == 1)
            {
                // Only this branch can change curNodeStatus, which is the method's return value;
                // the transacting branch reads node states that are discarded here.
                wfMgr.GetStatusOfInstance(instance.TypeID, instance.FlowID.Value, out isTransactInvalid, out curNodeStatus, out isEnd);
            }
            else if (instance.IsEnd == FlowStatusType.Handling)
            {
                //获取流程下节点的状态 
                wfMgr.GetWorkFlowProcessInfo(instance.TypeID, nodeId, out canAudit, out canReceive, out action, out signId, out isTransactInvalid);
            }

            //获取字段的 编辑权限
            wfMgr.GetFieldLimitBySysObject(CrmBizObjectType.EmployeeFee, instance.TypeID, templateId.ToString(), out cantViewFields, out readonlyFields, out normalFields);

            //如果流程 已经结束则全部只读
            if (instance.IsEnd == FlowStatusType.End)
            {
                // Fields are appended to readonlyFields after GetFieldLimitBySysObject has filled
                // it, so this step must come after that call.
                FullReadOnlyFiled(readonlyFields, model);
            }
            return curNodeStatus;
        }

        /// <summary>
        /// Appends to readonlyFields each normal field of the default fee template used in the
        /// new/edit UI that the first item's type template does not allow to be modified. Style is
        /// appended in every case. For example, template fields Subject, Amount and Style with
        /// allowed fields Amount and Style append Subject and Style.
        /// </summary>
        private void FullReadOnlyFiled(List<string> readonlyFields, FeeDetail model)
        {
            CRMSystemTemplateManager sysMgr = new CRMSystemTemplateManager(CurrentUserInfo);
            // tempInfo.TempletID selects the field list, so a default template must exist for this
            // to work.
            CRMSystemTemplateInfo tempInfo = sysMgr.GetDefaultTemplate(CrmBizObjectType.EmployeeFee, "");
            //获取当前报销类型对应的 允许显示的字段
            TemplateFieldManager tmpFieldMgr = new TemplateFieldManager(CurrentUserInfo);
            List<ConstDefineCustomSettingInfo> fieldList = tmpFieldMgr.GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.EmployeeFee,
                FieldType = FieldTemplateFieldType.Normal,
                TemplateId = tempInfo.TempletID,
                TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
            }, null, null);
            //获取允许修改的字段
            TypeTemplateManager tmpMgr = new TypeTemplateManager(CurrentUserInfo);
            // The allowed fields come from the first expense item's type only; with no items,
            // no field is allowed.
            TypeTemplateInfo typeTmp = model.Items.Count > 0 ? tmpMgr.GetTypeTemplateDetails(model.Items[0].FeeType, TypeTemplate.ExpenseTypeOnEdit) : null;
            AllowModifyFieldManager modifyMgr = new AllowModifyFieldManager(CurrentUserInfo);
            List<string> fieldArr = typeTmp == null ? new List<string>() : modifyMgr.GetFieldList(0, TaskType.Handle, CrmBizObjectType.EmployeeFee, typeTmp.ID.ToString()).Select(f=>f.FieldName).ToList();
            foreach (ConstDefineCustomSettingInfo field in fieldList)
            {
                if (fieldArr.Contains(field.CoTableField) == false ||
                    field.CoTableField == "Style" //附件只能通过增加删除控制
                    )
                {
                    // Fields are appended to whatever the list already holds, without checking for
                    // entries already present.
                    readonlyFields.Add(field.CoTableField);
                }
            }
        }
        #endregion
    }
}
