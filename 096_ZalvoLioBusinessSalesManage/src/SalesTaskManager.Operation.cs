/*
 * Creates, edits, reads and removes sales tasks, and lists and saves sales targets.
 * SalesTaskOperation validates a task and writes it along with its custom form values, log entry,
 * first stage record, links to other objects, product lines and assistants. It then notifies the
 * executor and the assistants by in-app message and, when set up, by WeChat app message, and
 * queues a background weekly check. Removal deletes each task's relations, attachments and
 * products, and comment notifications go to everyone tied to the task. Every public method logs
 * any exception that is not a CrmCustomException and rethrows it as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.GatherManager;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售跟单管理类
    /// </summary>
    public partial class SalesTaskManager : CrmBllBase, IComment
    {
        /// <summary>
        /// 对销售任务进行操作
        /// </summary>
        /// <param name="opaction">操作类型</param>
        /// <param name="salesTask">销售任务实体</param>
        /// <param name="selProducts">产品列表</param>
        /// <param name="crmObjectA">和销售任务关联的A对象</param>
        /// <param name="strObjectATypeId">和销售任务的A对象ID</param>
        /// <param name="typeId">返回销售任务ID</param>
        /// <returns>返回结果</returns>
        public bool SalesTaskOperation(string opaction, SalesTaskInfo salesTask, List<BillDetailProductInfo> selProducts, CrmBizObjectType? crmObjectA, string strObjectATypeId, string coObjectOP, List<string> SalesTaskAssist, out string typeId, out int recordID, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            ///试用版没有分类数据控制
            if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer || ZalvoLio.Frame.Configuration.Configuration.Instance.Expired)
            {
                // In a trial or expired install, saving stops once 100 sales tasks exist, for
                // edits as well as adds: 99 stored tasks still allow a save, 100 throws.
                if (DAL.SelectSalesTaskTotal() >= 100)
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "跟单", 100));
            }

            // isSend stays true for an add; for an edit it is true only when the incoming stage
            // differs from the stored one, which costs one extra read of the task.
            bool isSend = true;
            if (opaction == "edit")
            {
                isSend = GetSalesTaskDetail(salesTask.TypeID).StatusID.Value != salesTask.StatusID.Value;
            }
            // The alert stage set for this task's main category; at 178 it decides whether the
            // interunit's allocation is released.
            int _statusID = new SaleTaskLevelManageDAL().SelectSaleTaskLevelOfAlert(salesTask.Style);
            // The out values start empty or zero, so an action other than "add" or "edit" still
            // returns them in a defined state.
            typeId = string.Empty;
            recordID = 0;
            // A missing LastMoney becomes 0 before it is stored, and on add it also becomes the
            // Sum of the first detail record.
            salesTask.LastMoney = salesTask.LastMoney.HasValue ? salesTask.LastMoney.Value : 0;
            // A blank department falls back to "001", the same default the sales target queries
            // use.
            salesTask.Department = !string.IsNullOrEmpty(salesTask.Department) ? salesTask.Department : "001";

            // CrmCustomException passes through unchanged; any other failure is logged in full and
            // rethrown as ProgramException with only its message.
            try
            {
                #region 检查项：1.状态是否为空; 2.预计成交日期; 3.预计销售额;
                // These required fields are checked before the add or edit branch, so a failed
                // check writes nothing.
                if (!salesTask.Classification1.HasValue)
                    throw new Common.Exception.BusinessException("跟单状态不能为空。");

                if (!salesTask.PlanEndTime.HasValue)
                    throw new Common.Exception.BusinessException("预计完成时间不能为空。");

                if (string.IsNullOrWhiteSpace(salesTask.Style))
                    throw new Common.Exception.BusinessException("跟单主分类不能为空。");

                if (!salesTask.StatusID.HasValue)
                    throw new Common.Exception.BusinessException("跟单主阶段不能为空。");
                #endregion

                if (opaction == "add")
                {
                    salesTask.CreatorTypeID = CurrentUserInfo.TypeID;
                    // InsertSalesTask returns the new id through typeId, and every later step in
                    // the add branch keys on that id.
                    DAL.InsertSalesTask(salesTask, out typeId);
                    // The dynamic form values are stored under the default sales task template,
                    // the same template GetSalesTaskDetail reads them back with.
                    int templetID = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.SalesTask).TempletID;
                    new FormValueManager(CurrentUserInfo).SetValue(FormFieldType.FlyForm, templetID, typeId, FormDataType.SalesTask,
                        ((EntityBase)salesTask).DynamicPropertys);//模版内容
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Insert
                        , CrmBizObjectType.SalesTask, this.GetLogDescriptionBy(typeId));

                    SaleTaskLevelManager taskLevelManager = new SaleTaskLevelManager(CurrentUserInfo);
                    // The stage settings for this status within the task's category decide whether
                    // entry needs an evaluation form.
                    SaleTaskLevelInfo level = taskLevelManager.GetSalesStatusInfo(salesTask.StatusID.Value, salesTask.Style);
                    #region 是否填写阶段评估表
                    SalesTaskProcessNoteInfo processNote = new SalesTaskProcessNoteInfo();
                    // When the stage needs check-and-sign, a process note waiting for review is
                    // added and its ID is returned through recordID; otherwise recordID stays 0.
                    if (level.CheckAndSign.HasValue && level.CheckAndSign.Value)
                    {
                        processNote.SaleTaskID = salesTask.TypeID;
                        processNote.SaleTaskLevel = salesTask.StatusID.Value;
                        processNote.SaleTaskLevelModifDate = DateTime.Today;
                        processNote.CheckStatus = CheckStateType.CheckBefore;
                        processNote.FormID = level.FormID;
                        processNote.LastMoney = 0;
                        SalesTaskProcessNoteAdd(processNote, salesTask.StatusID.Value, null, true);
                        recordID = processNote.ID.Value;
                    }
                    else
                    {
                        // Without check-and-sign, a detail row of type 0 records the starting
                        // stage and amount instead.
                        SalesTaskDetailInfo model = new SalesTaskDetailInfo();
                        model.SalesTaskTypeID = typeId;
                        model.Date = DateTime.Now;
                        model.StatusID = salesTask.StatusID;
                        model.Sum = salesTask.LastMoney;
                        model.Type = 0;
                        model.CreatorTypeID = CurrentUserInfo.TypeID;
                        model.Description = string.Empty;
                        DAL.InsertSalesTaskDetail(model);
                    }
                    #endregion
                    // A link to the interunit is made only when the task names one.
                    if (!string.IsNullOrEmpty(salesTask.InterunitTypeID))
                    {
                        new BasicObjectManagerDAL().InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, CrmBizObjectType.Interunit,
                                    salesTask.InterunitTypeID, CrmBizObjectType.SalesTask, typeId);
                    }

                    // An A object of type Interunit is not linked here, because interunit links
                    // come only from InterunitTypeID.
                    if (crmObjectA.HasValue && !string.IsNullOrEmpty(strObjectATypeId)
                        && crmObjectA.Value != CrmBizObjectType.Interunit)
                    {
                        new BasicObjectManagerDAL().InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, crmObjectA.Value,
                                    strObjectATypeId, CrmBizObjectType.SalesTask, typeId, 0, string.Empty, coObjectOP);
                    }

                    if (selProducts != null && selProducts.Count > 0) //产品不为空
                    {
                        InsertSalesTaskProduct(typeId, selProducts);
                    }

                    // With a null action, SalesTaskAssistHandle first clears every assistant of
                    // the task and then inserts the given ones.
                    SalesTaskAssistHandle(SalesTaskAssist, typeId, null);
                }
                else if (opaction == "edit")
                {
                    // The stored interunit is read before the update so that a change can be
                    // detected at 153.
                    string opInterunit = DAL.getSalesTaskInterunit(salesTask.TypeID);
                    salesTask.ModifyTypeID = CurrentUserInfo.TypeID;
                    // When the caller gives no creator, the stored creator is kept, which costs
                    // another read of the task.
                    salesTask.CreatorTypeID = !string.IsNullOrWhiteSpace(salesTask.CreatorTypeID) ? salesTask.CreatorTypeID : GetSalesTaskDetail(salesTask.TypeID).CreatorTypeID;
                    DAL.UpdateSalesTask(salesTask);
                    int templetID = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.SalesTask).TempletID;
                    new FormValueManager(CurrentUserInfo).SetValue(FormFieldType.FlyForm, templetID, salesTask.TypeID, FormDataType.SalesTask,
                        ((EntityBase)salesTask).DynamicPropertys);//模版内容
                    LogInfoManager.Singleton.AddLog(
                               this.CurrentUserInfo,
                               LogAction.Update,
                               CrmBizObjectType.SalesTask,
                               this.GetLogDescriptionBy(salesTask.TypeID));

                    // When the interunit changed, the old link is removed and a new one is added
                    // only if the new value is not empty.
                    if (opInterunit != salesTask.InterunitTypeID)
                    {
                        BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                        //删除关联的往来单位
                        basicObjectManagerDAL.DeleteSingleCoObjectRelation(CrmBizObjectType.SalesTask, salesTask.TypeID, CrmBizObjectType.Interunit, opInterunit, CoObjectDirection.Me);
                        if (!string.IsNullOrEmpty(salesTask.InterunitTypeID))
                        {
                            basicObjectManagerDAL.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, CrmBizObjectType.Interunit,
                                        salesTask.InterunitTypeID, CrmBizObjectType.SalesTask, salesTask.TypeID);
                        }
                    }

                    // Products are replaced as a whole: all are deleted, then the given list is
                    // inserted, so a null or empty list leaves the task with none.
                    new ProductManagerDAL().DeleteProduct(salesTask.TypeID, CrmBizObjectType.SalesTask);
                    if (selProducts != null && selProducts.Count > 0) //产品不为空
                    {
                        InsertSalesTaskProduct(salesTask.TypeID, selProducts);
                    }

                    //外协人员处理
                    SalesTaskAssistHandle(SalesTaskAssist, salesTask.TypeID, null);

                    // On edit typeId is set only here, after every write, and the messages and
                    // background task below use it.
                    typeId = salesTask.TypeID;
                    // Messages earlier raised for this task are removed before the new ones are
                    // sent.
                    MessageManager.Instance.Remove(MessageSourceType.SaleTask, typeId);//修改此跟单产生的消息删除
                }

                // This is true only when the stage is new or changed and equals the alert stage.
                // With alert stage 5, an edit from 3 to 5 gives true, but an edit that keeps 5
                // gives false. The result is also the method's return value.
                bool isRemoveAllocation = isSend && _statusID == salesTask.StatusID.Value;
                if (isRemoveAllocation)
                {
                    new InterunitManager(CurrentUserInfo).RemoveAllocationInterunit(CurrentUserInfo.TypeID, salesTask.InterunitTypeID, CrmBizObjectType.SalesTask);
                }

                // AppMessageInit may fill or leave wxmessageinfo; if it stays null, every WeChat
                // send below is skipped.
                base.AppMessageInit(typeId.ToString(), ref wxmessageinfo);
                if (wxmessageinfo != null)
                    wxmessageinfo.AppKey = "WeiXinApp_SalesTask";
                CrmImMessageInfo message = null;
                List<string> to = null;
                // A single message object is built when there is an executor or an assistant list,
                // and both sends below reuse it, each overwriting Content.
                if (!string.IsNullOrEmpty(salesTask.ExcutorTypeID) || SalesTaskAssist != null)
                {
                    to = new List<string>();
                    message = new CrmImMessageInfo();
                    message.MsgType = MessageType.Notification;
                    message.SenderName = "管理员";
                    message.SenderTypeID = "0000000000";
                    message.BeginSendTime = DateTime.Now;
                    message.IsRead = false;
                    message.SourceType = MessageSourceType.SaleTask;
                    message.SourceTypeID = typeId;
                    message.Subject = salesTask.Subject;//信息内容增加跟单主题
                }
                if (!string.IsNullOrEmpty(salesTask.ExcutorTypeID))
                {
                    // The current user is never notified about their own assignment.
                    if (CurrentUserInfo.TypeID != salesTask.ExcutorTypeID)
                    {
                        to.Add(salesTask.ExcutorTypeID);
                    }
                    if (to != null && to.Count > 0)
                    {

                        StringBuilder srglink = new StringBuilder();
                        // The prefix reads 修改了 for an edit and 新增 otherwise, and the content ends
                        // with a RESLINK token carrying the task id and the numeric SalesTask
                        // type.
                        srglink.Append(String.Format("系统{0}销售跟单 ：【", opaction == "edit" ? "修改了" : "新增"));

                        srglink.Append(salesTask.Subject);
                        srglink.Append("】指定你为跟单人");
                        message.Content = srglink + "『[RESLINK:查看详情|" + typeId + "|" + ((int)CrmBizObjectType.SalesTask).ToString() + "]』";
                        // Send errors are collected into msgResult rather than thrown, so the
                        // caller must pass a msgResult whose Errors list exists.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message,
                            null, to, false, false).Errors);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = String.Format("系统{0}销售跟单 ：【" + salesTask.Subject +
                                                                         "】指定你为跟单人。",opaction == "edit" ? "修改了" : "新增");
                            wxmessageinfo.Title = "有新的销售跟单";
                            wxmessageinfo.toUser = to;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }

                    }
                }
                // The recipient list built for the executor is cleared and reused. It was created
                // at 191 because SalesTaskAssist is not null.
                if (SalesTaskAssist != null)
                {
                    to.Clear();
                    foreach (string item in SalesTaskAssist)
                    {
                        if (CurrentUserInfo.TypeID != item)
                        {
                            to.Add(item);
                        }
                    }
                    if (to != null && to.Count > 0)
                    {
                        StringBuilder srglink = new StringBuilder();
                        srglink.Append(String.Format("系统{0}销售跟单 ：【", opaction == "edit" ? "修改了" : "新增"));
                        srglink.Append(salesTask.Subject);
                        srglink.Append("】指定你为跟单协助人");
                        message.Content = srglink + "『[RESLINK:查看详情|" + typeId + "|" + ((int)CrmBizObjectType.SalesTask).ToString() + "]』";
                        msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message,
                            null, to, false, false).Errors);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = String.Format("系统{0}销售跟单 ：【" + salesTask.Subject +"】指定你为跟单协助人。",
                                                                         opaction == "edit" ? "修改了" : "新增");
                            wxmessageinfo.Title = "有新的销售跟单";
                            wxmessageinfo.toUser = to;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }

                    }
                }

                // Each successful run queues a weekly-check background task in Wait state for this
                // sales task id.
                new BehindTaskManager(CurrentUserInfo).Add(new BehindTaskInfo()
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.WeeklyCheck,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = typeId,
                    ErrorCount = 0,
                });

                return isRemoveAllocation;

            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入销售产品
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="selProducts"></param>
        private void InsertSalesTaskProduct(string typeId, List<BillDetailProductInfo> selProducts)
        {
            // Blank numeric fields are filled in a set order before each insert, and the caller's
            // objects are changed in place.
            ProductManagerDAL eRPManagerDAL = new ProductManagerDAL();
            foreach (BillDetailProductInfo info in selProducts)
            {
                info.Qty = info.Qty.HasValue ? info.Qty.Value : 0;
                info.Price = info.Price.HasValue ? info.Price.Value : 0;
                info.Total = info.Total.HasValue ? info.Total.Value : 0;
                info.Discount = info.Discount.HasValue ? info.Discount.Value : 1;
                // DiscountPrice falls back to Price, which was defaulted just above, so Price 10
                // with nothing else set gives DiscountPrice 10.
                info.DiscountPrice = info.DiscountPrice.HasValue ? info.DiscountPrice.Value : info.Price.Value;
                // DiscountTotal falls back to Total and TaxTotal falls back to DiscountTotal at
                // 304, so Total 30 alone gives DiscountTotal 30 and TaxTotal 30.
                info.DiscountTotal = info.DiscountTotal.HasValue ? info.DiscountTotal.Value : info.Total.Value;
                info.TaxRate = info.TaxRate.HasValue ? info.TaxRate.Value : 0;
                // TaxPrice defaults to 1 rather than to a price.
                info.TaxPrice = info.TaxPrice.HasValue ? info.TaxPrice.Value : 1;
                info.TaxTotal = info.TaxTotal.HasValue ? info.TaxTotal.Value : info.DiscountTotal.Value;
                info.Tax = info.Tax.HasValue ? info.Tax.Value : 0;
                eRPManagerDAL.InsertProduct(typeId, info, CrmBizObjectType.SalesTask);
            }
        }

        /// <summary>
        /// 跟单协助人处理
        /// </summary>
        /// <param name="SalesTaskAssist"></param>
        /// <param name="salestasktypeId"></param>
        /// <param name="opaction"></param>
        private void SalesTaskAssistHandle(List<string> SalesTaskAssist, string salestasktypeId, string opaction)
        {
            // A null or empty action replaces the whole set: every assistant link is removed
            // before the list is inserted. "del" removes only the listed ids, and any other action
            // inserts without clearing.
            if (string.IsNullOrEmpty(opaction))
            {
                new SalesTaskManagerDAL().DeleteSalesTaskRelationEmployee(salestasktypeId);
            }
            if (SalesTaskAssist != null)
            {
                foreach (var item in SalesTaskAssist)
                {
                    // Blank ids are skipped for both insert and delete.
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        if (opaction == "del")
                        {
                            new SalesTaskManagerDAL().DeleteSalesTaskRelationEmployee(salestasktypeId, item);
                        }
                        else
                        {
                            new SalesTaskManagerDAL().InsertSalesTaskRelationEmployee(salestasktypeId, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获得销售任务明细
        /// </summary>
        public SalesTaskInfo GetSalesTaskDetail(string salesTaskTypeId)
        {
            try
            {
                // Only the first row is used, and when no row is found a BusinessException reports
                // that the task does not exist.
                DataTable dt = new SalesTaskManagerDAL().SelectSalesTaskDetail(salesTaskTypeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    SalesTaskInfo salesTask = new SalesTaskInfo(dt.Rows[0], null);
                    int templetID = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.SalesTask).TempletID;
                    // Dynamic properties are loaded with the same default template that
                    // SalesTaskOperation saves them under.
                    salesTask.DynamicPropertys = new FormValueManager(CurrentUserInfo).GetValue(FormFieldType.FlyForm, templetID, salesTaskTypeId, FormDataType.SalesTask);
                    return salesTask;
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTASK_ISNOTEXIST);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得销售任务建议内容
        /// </summary>
        /// <param name="subject">销售任务主题</param>
        /// <returns>销售任务内容集合</returns>
        public List<SalesTaskInfo> GetSalesTaskSuggestBoxData(string subject)
        {
            try
            {
                DataTable dt = new SalesTaskManagerDAL().SelectSalesTaskSuggestBoxData(subject);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Each row becomes a SalesTaskInfo; when no row matches, an empty list is
                    // returned, never null.
                    return dt.Rows.Cast<DataRow>().Select(row =>
                    {
                        return new SalesTaskInfo(row, null);
                    }).ToList<SalesTaskInfo>();
                }

                return new List<SalesTaskInfo>();
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取跟单协助人
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public DataTable GetSalesTaskAssistor(string salesTaskTypeId)
        {
            try
            {
                // The assistor table is returned as the DAL gives it, with only the shared error
                // wrapping added.
                return DAL.SelectSalesTaskAssistor(salesTaskTypeId);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除销售任务
        /// </summary>
        public void SalesTaskRemove(List<string> typeIds)
        {
            try
            {
                AnnexManager annexManager = new AnnexManager(CurrentUserInfo);
                BasicObjectManagerDAL basicObjectManager = new BasicObjectManagerDAL();
                ProductManagerDAL eRPManagerDAL = new ProductManagerDAL();
                // Ids are handled one at a time in list order, and an exception stops the loop
                // with earlier ids already removed.
                foreach (string em in typeIds)
                {
                    // The log entry is written before the delete, while the task record still
                    // exists.
                    LogInfoManager.Singleton.AddLog(
                              this.CurrentUserInfo,
                              LogAction.Delete,
                              CrmBizObjectType.SalesTask,
                              this.GetLogDescriptionBy(em));
                    DAL.DeleteSalesTask(em);
                    // Only the current user's concern on the task is removed here. Relations,
                    // attachments and products go for all users.
                    basicObjectManager.DeleteConcern(CurrentUserInfo.TypeID, CrmBizObjectType.SalesTask, em);
                    basicObjectManager.DeleteBatchCoObjectRelation(CoObjectDirection.Me, CrmBizObjectType.SalesTask, em);
                    annexManager.DelAll(CrmBizObjectType.SalesTask, em);
                    eRPManagerDAL.DeleteProduct(em, CrmBizObjectType.SalesTask);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                //获取跟单相关责任人
                SalesTaskInfo salestask = GetSalesTaskDetail(model.CoObjectTypeId);
                // Recipients are the executor, each assistor and the creator, each skipped if it
                // is the current user. Someone who holds two roles is added once per role.
                List<string> to = new List<string>();
                if (CurrentUserInfo.TypeID != salestask.ExcutorTypeID)
                {
                    to.Add(salestask.ExcutorTypeID);
                }
                foreach (var assistor in DAL.SelectSalesTaskAssistor(model.CoObjectTypeId).Rows.Cast<DataRow>())
                {
                    // DataRow column lookup ignores case when there is no exact match, so "TypeID"
                    // and "TypeId" read the same column.
                    if (assistor["TypeID"].ToString() != this.CurrentUserInfo.TypeID)
                    {
                        to.Add(assistor["TypeId"].ToString());
                    }
                }
                if (CurrentUserInfo.TypeID != salestask.CreatorTypeID)
                {
                    to.Add(salestask.CreatorTypeID);
                }
                if (to != null && to.Count > 0)
                {
                    // The send result is not checked here, so delivery errors do not reach the
                    // caller.
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, new CrmImMessageInfo
                    {
                        MsgType = MessageType.Notification,
                        Content = this.CurrentUserInfo.Name + " 对跟单【 " + salestask.Subject + " 】有了新的批注：" + model.Content
                        + "『[RESLINK:查看详情|" + model.CoObjectTypeId + "|" + ((int)CrmBizObjectType.SalesTask).ToString() + "]』",
                        SenderName = "管理员",
                        SenderTypeID = "0000000000",
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.SalesTaskComment,
                        SourceTypeID = model.CoObjectTypeId,
                        Subject = salestask.Subject  //信息内容增加跟单主题
                    }, null, to, false, false);

                    // The WeChat app message is set up only when there are recipients, and it is
                    // sent only if AppMessageInit provides an object.
                    base.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_SalesTask";
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对跟单【 " + salestask.Subject + " 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "跟单批注";
                        wxmessageinfo.toUser = to;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// The filter is changed in place: the query always runs for the current user, and the
        /// department and creator defaults are filled before the DAL call.
        /// </summary>
        public ListAndTotalCount<SalesTargetInfo> GetSalesTargetList(SalesTargetFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = !String.IsNullOrEmpty(filter.Department) ? filter.Department : "001";
                filter.CreatorTypeID = !String.IsNullOrEmpty(filter.CreatorTypeID) ? filter.CreatorTypeID : String.Empty;
                DataTable dt = DAL.SelectSalesTargetList(filter);
                List<SalesTargetInfo> list = new List<SalesTargetInfo>();
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new SalesTargetInfo(item));
                }
                // TotalCount is read from filter.TotalCount after SelectSalesTargetList has run,
                // not from the number of rows returned.
                return new ListAndTotalCount<SalesTargetInfo>()
                    {
                        TotalCount = filter.TotalCount,
                        List = list
                    };
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Same defaults as GetSalesTargetList, but TotalCount here is just the number of rows
        /// returned.
        /// </summary>
        public ListAndTotalCount<SalesTargetInfo> GetSalesTargetAdjustList(SalesTargetFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = !String.IsNullOrEmpty(filter.Department) ? filter.Department : "001";
                filter.CreatorTypeID = !String.IsNullOrEmpty(filter.CreatorTypeID) ? filter.CreatorTypeID : String.Empty;
                DataTable dt = DAL.SelectSalesTargetAdjustList(filter);
                List<SalesTargetInfo> list = new List<SalesTargetInfo>();
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new SalesTargetInfo(item));
                }
                return new ListAndTotalCount<SalesTargetInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = list
                };
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public string SalesTargetOperation(string opaction, List<SalesTargetInfo> salesTarget, int flag, RelationInfo relation, string emplist, out string errorEmp)
        {
            try
            {
                DataTable dt = new DataTable();
                string typeid = string.Empty;
                // Every target is initialised before any write, for both add and edit.
                foreach (SalesTargetInfo item in salesTarget)
                {
                    InitSalesTarget(item);
                }
                if (opaction == "add")
                {
                    dt = DAL.InsertSalesTarget(salesTarget, flag);
                }
                else if (opaction == "edit")
                {
                    // An edit deletes the targets stored under the first item's TypeID, then
                    // inserts the whole list again.
                    DAL.DeleteSalesTarget(salesTarget[0].TypeID);
                    dt = DAL.InsertSalesTarget(salesTarget, flag);
                }
                // When no rows come back, including for any action other than "add" or "edit",
                // nothing is sent or linked and an empty id is returned.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The first cell of the first returned row is the new id. It is written onto
                    // the first target, which the messages then describe.
                    typeid = dt.Rows[0][0].ToString();
                    List<string> to = new List<string>();
                    CrmMsgSendResult msgResult = new CrmMsgSendResult();
                    SalesTargetInfo item = salesTarget[0];
                    item.TypeID = typeid;
                    // Auditor and Signed are comma-separated employee ids. Auditors get the check
                    // message and signers get the sign message, using one list that is cleared
                    // between the two.
                    if (!String.IsNullOrEmpty(relation.Auditor))
                    {
                        to.AddRange(relation.Auditor.Split(','));
                        if (to.Count > 0)
                        {
                            AddTargetSendChk(to, item, ref msgResult);
                        }
                    }
                    if (!String.IsNullOrEmpty(relation.Signed))
                    {
                        to.Clear();
                        to.AddRange(relation.Signed.Split(','));
                        if (to.Count > 0)
                        {
                            AddTargetSendSign(to, item, ref msgResult);
                        }
                    }
                    // The flow relation is recorded against the new id after the messages go out.
                    // Send errors stay in the local msgResult and are not returned.
                    FlowCoEmployeeManager flowManager = new FlowCoEmployeeManager(CrmBizObjectType.SalesTarget, CurrentUserInfo);
                    flowManager.RelationObject(relation, typeid);
                }
                errorEmp = string.Empty;
                return typeid;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }

}
