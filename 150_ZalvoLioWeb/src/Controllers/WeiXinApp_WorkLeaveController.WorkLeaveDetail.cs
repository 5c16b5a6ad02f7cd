/*
 * Serves the detail page of one leave record on GET. It loads the record and decides which action
 * buttons the view shows. If the record has a workflow instance, the buttons come from that
 * instance's state and node permissions; if not, they come from the user's rights on that single
 * record. It then loads the default WorkLeave template's fields, splits them into master and
 * detail lists, and builds a property-name-to-value dictionary with days and times preformatted.
 * Finally it marks related messages as read and renders the record; any exception is turned into a
 * redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;


using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Business.Flow;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.RightManage;
namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController: CRMWeiXinAppBaseController
    {    
         /// <summary>
         /// The same typeId drives the record load, the rights check, the relation/sign lookup and
         /// the message read update.
         /// </summary>
         [HttpGet]
        public ActionResult WorkLeaveDetail(string typeId)
        {
            try
            {
                // Without a current user the action returns before anything is loaded or written
                // to ViewBag.
                if (!UserExists())
                {
                    return null;
                }

                WorkLeaveManager bm = new WorkLeaveManager(CurrentUserInfo);
                // The loaded record is reused by the flow branch, the value dictionary, the
                // relation call and as the view model.
                WorkLeaveInfo data = bm.GetWorkLeaveDetail(typeId);

                // Only the flow branch can set this to true, so records without a workflow always
                // reach the view with IsEnd false.
                bool isFlowEnd = false;

                //流程信息 --获取按钮是否可以显示 
                if (!string.IsNullOrEmpty(data.WFInstanceTypeId))
                {
                    //生成单据时，就已经自动发起流程（业务自动启动流程）
                    WorkFlowManager wfm = new WorkFlowManager(CurrentUserInfo);
                    // NodeID is cast to int here and again in the two calls below, which take the
                    // node as an int.
                    WorkFlowInstanceInfo wflowInstance = wfm.GetWorkFlowInstanceByTypeId(data.WFInstanceTypeId);
                    // Finished, force-ended and draft instances let the whole form be edited;
                    // every other state leaves isFlowEnd false, which reaches the view as
                    // ViewBag.IsEnd.
                    if (wflowInstance.IsEnd == FlowStatusType.End || wflowInstance.IsEnd == FlowStatusType.EnforceEnd || wflowInstance.IsEnd == FlowStatusType.Draft)
                    {
                        //审核通过|强制终止|暂时保存 时可编辑全部内容
                        isFlowEnd = true;
                    }

                    // These zeros are overwritten by the out arguments of CheckModify.
                    int canDelete = 0;
                    int canEdit = 0;
                    int canWrite = 0;
                    // The out arguments come back in the order canEdit, canDelete, canWrite, not
                    // the order the locals are declared in. Keep that order in mind when remapping
                    // the buttons.
                    new WorkFlowManageDAL().CheckModify(CurrentUserInfo.TypeID, (int)wflowInstance.NodeID, wflowInstance.TypeID, out canEdit, out canDelete, out canWrite);
                    int CurrentNodeStatus;     
                    int ActionType;
                    int WFSignId;
                    int canReceive;
                    int receiveId;
                    // Of these outputs, CurrentNodeStatus drives the audit button and ActionType
                    // and WFSignId are handed to the view.
                    wfm.GetWorkFlowProcessInfo(wflowInstance.TypeID, (int)wflowInstance.NodeID, out CurrentNodeStatus, out canReceive, out ActionType, out WFSignId, out receiveId);
                    
                    // An administrator always gets canDelete = 1, whatever the flow node allows.
                    canDelete = (canDelete == 1 || CurrentUserInfo.IsAdmin) ? 1 : 0;
                    
                    ViewBag.HasFlow = true;
                    // A node status of exactly 1 enables auditing; any other value hides it.
                    ViewBag.Audit = (CurrentNodeStatus == 1);
                    ViewBag.Edit = (canEdit == 1);
                    // The delete button is driven by canDelete, so after the line above an
                    // administrator always sees it on flow records.
                    ViewBag.Delete = (canDelete == 1);
                    // For example, an administrator who did not create the record gets Delete true
                    // but Return false, because the creator id differs from the current user's id.
                    ViewBag.Return = ((ViewBag.Delete) && (data.CreateTypeId == CurrentUserInfo.TypeID));//草稿时个人可以删除
                    ViewBag.WFSignId = WFSignId;
                    ViewBag.Action = ActionType;
                    ViewBag.FlowID = wflowInstance.FlowID;
                    ViewBag.NodeID = wflowInstance.NodeID;
                    ViewBag.WFTypeID = wflowInstance.TypeID;
                    ViewBag.FlowStatus = wflowInstance.IsEnd;
                }
                else
                {
                     // This branch runs when the record carries no workflow instance id, so
                     // per-record rights decide the buttons.
                     int rightValue = 0;
                     string ownerTypeId = "";
                    RightManager rightManager = new RightManager(CurrentUserInfo);
                    rightManager.GetSingleRecordRight(CrmBizObjectType.WorkLeave, RightModuleOpType.Access, RightModuleViewType.WorkLeaveDetail, typeId, out rightValue, out ownerTypeId);
                    // The rights come back as an int and are read as bit flags; each ViewBag entry
                    // below masks one flag set and compares it whole.
                    OperationRightType right = (OperationRightType)rightValue;
              
                    // As written, Edit is true exactly when every EditAll bit is present, whoever
                    // owns the record; Delete below follows the same pattern with DelAll.
                    ViewBag.Edit = ((right & OperationRightType.EditAll) == OperationRightType.EditAll) || ((right & OperationRightType.EditAll) == OperationRightType.EditAll && ownerTypeId == CurrentUserInfo.TypeID);
                    ViewBag.Delete = ((right & OperationRightType.DelAll) == OperationRightType.DelAll) || ((right & OperationRightType.DelAll) == OperationRightType.DelAll && ownerTypeId == CurrentUserInfo.TypeID);
                    ViewBag.isCheck = ((right & OperationRightType.Audit) == OperationRightType.Audit);
                    ViewBag.isSign = ((right & OperationRightType.SignPerson) == OperationRightType.SignPerson);   
                    // The flow-related keys get neutral values so the view finds the same entries
                    // it gets in the flow branch.
                    ViewBag.HasFlow = false;
                    ViewBag.Audit  = false;
                    ViewBag.Return = false;
                    ViewBag.WFSignId = 0;
                    ViewBag.Action = 0;
                    ViewBag.FlowID = 0;
                    ViewBag.NodeID = 0;
                    ViewBag.WFTypeID = "";
                    ViewBag.FlowStatus = FlowStatusType.NotStart;
                }
                // Set after both branches so the key always exists.
                ViewBag.IsEnd = isFlowEnd;

                //模块字段处理----------------------- start
                //是否启用自定义表单
                CRMSystemTemplateManager templteManage = new CRMSystemTemplateManager(CurrentUserInfo);
                // The default WorkLeave template supplies the TempletID that filters the field
                // list.
                CRMSystemTemplateInfo template = templteManage.GetDefaultTemplate(CrmBizObjectType.WorkLeave, null);
                ViewBag.Template = template;
                ViewBag.EnabledForm = false;
                int TempletID = template.TempletID;
                TemplateFieldManager tfModule = new TemplateFieldManager(CurrentUserInfo);    
                    
                    FieldTemplateListQueryFilter queryFilter = new FieldTemplateListQueryFilter();
                    queryFilter.CobjectType = CrmBizObjectType.WorkLeave;
                //根据系统模板获取详细字段
                queryFilter.TemplateUsedType = FieldTemplateUsedType.WorkLeave;
         
                // Fields are filtered by object type, template usage type and this template id
                // together.
                queryFilter.TemplateId = TempletID;
                //获取可用的字段列表
                var fields = tfModule.GetFieldList(queryFilter, null, null);
                //编辑执行人不按考勤节次显示
                fields.RemoveAll(item => item.TagObjectName == "TAG_WorkLeave_Excutor" || item.TagObjectName == "TAG_WorkLeave_Receiver");
                //编辑面板
                ViewBag.MasterFields = fields.FindAll(item => 
                    item.TagObjectName != "TAG_WorkLeave_Transfer_WorkAll" || item.IsDetail == 1);
                // Transfer fields always go to the detail list; those with IsDetail == 1 are also
                // kept in the master list, so they appear in both.
                ViewBag.DetailFields = fields.FindAll(item => item.TagObjectName == "TAG_WorkLeave_Transfer_WorkAll");
                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Every public instance property of WorkLeaveInfo gets one entry, keyed by its
                // name, for the view to look up per field.
                foreach (PropertyInfo propertyInfo in typeof(WorkLeaveInfo).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {

                    if (propertyInfo.Name == "WorkLeaveDay")
                    {
                        // "N2" gives two decimals with culture group separators, e.g. 1.5 becomes
                        // "1.50"; a null day count becomes an empty string.
                        dict.Add(propertyInfo.Name, data.WorkLeaveDay != null ? data.WorkLeaveDay.Value.ToString("N2") : "");
                    }
                    else if (propertyInfo.Name == "WorkLeaveStartTime")
                    {
                        // Times are cut to minutes; a missing start time becomes an empty string
                        // rather than null.
                        dict.Add(propertyInfo.Name, data.WorkLeaveStartTime != null ? data.WorkLeaveStartTime.Value.ToString("yyyy-MM-dd HH:mm") : "");
                    }
                    else if (propertyInfo.Name == "WorkLeaveEndTime")
                    {
                        dict.Add(propertyInfo.Name, data.WorkLeaveEndTime != null ? data.WorkLeaveEndTime.Value.ToString("yyyy-MM-dd  HH:mm") : "");
                    }
                    else if (propertyInfo.Name == "SickLeaveDate") 
                    {
                        dict.Add(propertyInfo.Name, data.SickLeaveDate != null ? data.SickLeaveDate.Value.ToString("yyyy-MM-dd  HH:mm") : "");
                    }
                    else
                    {
                        // All other properties are stored unformatted, including null values.
                        dict.Add(propertyInfo.Name, propertyInfo.GetValue(data, null));
                    }
                }
                ViewBag.ValueDicts = dict;

                // Receives the already loaded record along with its id.
                GetWorkLeaveRelationCheckSign(typeId, data);

                //模块字段处理----------------------- end

                base.UpdateMessageReadState(CrmBizObjectType.WorkLeave, typeId);
                // Read state is updated only after every earlier step succeeded, since an
                // exception skips it.
                return View(data);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on; the exception itself is not rethrown.
                return RedirectToErrorPage(ex.Message);                
            }
        }

    }
}
