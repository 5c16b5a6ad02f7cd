/*
 * Car-use application bills are handled here: they are validated and saved, deleted together with
 * their linked comments, attachments, messages and approval records, marked as returned, listed
 * and read, and announced through in-app and WeiXin app messages at each approval and sign-off
 * step. Edit is the main write path. It runs ValidateModel, writes the row through DAL, replaces
 * approvers, signers and department links in SaveCoObject, sends notices through
 * SendCheckAndSignMsg and queues a background task. The approval and sign callbacks receive the
 * bill ID as a string, parse it and reload the bill through GetBillInfo. Most public methods pass
 * CrmCustomException through unchanged and log any other exception before rethrowing it as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.PubBusiness.OpenXml;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车业务处理类
    /// </summary>
    public class CarUseManager : CrmBllBase, IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// Data-access object created in the constructor. Every bill read and write in this class
        /// goes through it, including the availability-sensitive state update in UpdateCheckState.
        /// </summary>
        private CarUseManageDAL DAL;

        /// <summary>
        /// The login info goes to the base class. CurrentUserInfo then supplies the TypeID stamped
        /// on inserts, returns and tasks, and it is handed to every helper manager created here.
        /// </summary>
        public CarUseManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            DAL = new CarUseManageDAL();
        }
        /// <summary>
        /// 验证实体类
        /// </summary>
        /// <param name="model"></param>
        private void ValidateModel(CarUseApplyBill model)
        {
            // A null model raises ArgumentNullException. That is a System exception, not a
            // CrmCustomException, so Edit logs it and rethrows it as ProgramException rather than
            // passing it through.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            // An empty or whitespace-only Subject is rejected before any database lookup is made.
            if (string.IsNullOrWhiteSpace(model.Subject))
            {
                throw new BusinessException(UILang.OA.CarUseApplyBill_SubjectIsEmpty);
            }

            // One CarManager serves both the existence check and the booking-overlap checks below.
            CarManager carmgr = new CarManager(this.CurrentUserInfo);
            // The bill is refused whenever IsExist returns false for the CarID, for new and
            // existing bills alike.
            if (!carmgr.IsExist(model.CarID))
            {
                throw new BusinessException(UILang.OA.Car_CarInfoExists);
            }

            // This compares nullable values, so two null dates count as equal and are refused
            // here. Only exact equality is tested in this step.
            if (model.StartUseDate == model.PredictReturnDate)
            {
                throw new BusinessException("车辆开始使用时间不能等于车辆结束使用时间。");
            }
            // A null ID marks a new bill. If StartUseDate is null at this point, .Value throws
            // InvalidOperationException, and the caller turns it into ProgramException.
            if (model.ID == null)
            {
                //添加时必须确保申请时间是大于等于当前时间的
                if (model.StartUseDate.Value < DateTime.Now)
                {
                    // The comparison uses local DateTime.Now with full precision, so a start time
                    // even one second in the past fails. For example, a start of 09:00 checked at
                    // 09:00:01 is rejected.
                    throw new BusinessException("使用时间不能早于当前时间。");
                }

                // TryUseTime reports through its out parameter why the period is unavailable. That
                // text becomes the business error message unchanged.
                string msg = string.Empty;
                //添加时判断指定时间段内指定车辆是否已经被预订(这时的方法不用考虑ID，因为添加时ID为空)
                if (!carmgr.TryUseTime(model.CarID, model.StartUseDate.Value, model.PredictReturnDate.Value, out msg))
                {
                    throw new BusinessException(msg);
                }
            }
            else
            {
                //修改状态
                //用车时间发生改变时才执行验证
                CarUseApplyBill DBModel = GetBillInfo(model.ID.Value);
                // The stored bill is loaded first. If it no longer exists, GetBillInfo throws its
                // not-found BusinessException. The past-time check and the booking check run again
                // only when one of the two dates changed. If only the CarID changes and the dates
                // stay the same, neither check runs.
                if (DBModel.StartUseDate != model.StartUseDate || DBModel.PredictReturnDate != model.PredictReturnDate)
                {
                    //修改时必须确保修改时间是大于等于当前时间的
                    if (model.StartUseDate.Value < DateTime.Now)
                    {
                        throw new BusinessException("使用时间不能早于当前时间。");
                    }

                    //判断指定时间段内指定车辆是否已经被预订
                    string msg = string.Empty;
                    // The same overlap test as for a new bill, applied to the edited period.
                    if (!carmgr.TryUseTime(model.CarID, model.StartUseDate.Value, model.PredictReturnDate.Value, out msg))
                    {
                        throw new BusinessException(msg);
                    }
                }
            }
        }
        /// <summary>
        /// 对实体类实体的业务处理类中的实现方法(IResourceCheck)
        /// </summary>
        /// <param name="billid">表ID</param>
        /// <param name="checkors">审批人列表</param>
        /// <param name="signPersons">签收人列表</param>
        /// <param name="interunits">Co互联单位列表</param>
        public void SaveCoObject(int billid, List<string> checkors, List<string> signPersons, List<string> interunits)
        {
            // Approvers and signers are saved first, then department links are rebuilt. Both steps
            // run for every call, including when the lists are null or empty.
            try
            {
                //处理审批人签收人
                CheckAndSignManager cs = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, billid.ToString(), CurrentUserInfo);
                cs.Save(checkors, signPersons);

                //处理Co互联                                                 
                BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
                // All existing A-to-B department links of this bill are deleted before
                // reinsertion. This makes the list a full replacement: passing null or an empty
                // list leaves the bill with no links.
                dal.DeleteBatchCoObjectRelation(CrmBizObjectType.CarUseApplyBill, billid.ToString(), CrmBizObjectType.部门, CoObjectDirection.AToB);
                if (interunits != null && interunits.Count > 0)
                {
                    foreach (string interunit in interunits)
                    {
                        // One relation row is inserted per entry, in list order, with the current
                        // user's TypeID as owner. A repeated entry is inserted again.
                        dal.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.CarUseApplyBill, billid.ToString(), CrmBizObjectType.部门, interunit, 0, "", "");
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Custom business exceptions reach the caller unchanged so their message can be
                // shown as is.
                throw;
            }
            catch (Exception ex)
            {
                // Only the message travels on in ProgramException. The full exception, stack trace
                // included, is kept only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 在数据层保存用车申请
        /// </summary>
        /// <param name="model">用车申请</param>
        /// <param name="checkors">审批人</param>
        /// <param name="signPersons">签收人</param>
        /// <param name="interunits">互联单位</param> 
        /// <param name="operatorTypeID">操作人类型ID</param>
        /// <param name="operatorName">操作人类姓名</param>
        public void Edit(CarUseApplyBill model, List<string> checkors, List<string> signPersons, List<string> interunits, string operatorTypeID, string operatorName, out CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // Validation runs before any write, so a rejected model leaves the database
                // untouched. The later steps are not wrapped in a transaction here, so a failure
                // after the insert leaves the saved row in place. The steps after the insert read
                // model.ID.Value, so InsertOrUpdate must leave ID set on the model; otherwise
                // .Value throws and the error becomes ProgramException.
                ValidateModel(model);

                //插入实体对象表记录
                DAL.InsertOrUpdate(CurrentUserInfo.TypeID, model);

                //处理多对象审批，Co互联
                SaveCoObject(model.ID.Value, checkors, signPersons, interunits);

                //发送消息                
                msgResult= SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName, wxmessageinfo);
                //插入审批超时检测记录
                BehindTaskManager taskMgr = new BehindTaskManager(this.CurrentUserInfo);
                // A waiting background task with zero errors is queued, keyed by the bill ID as a
                // string. This happens on every Edit, whether the bill was new or updated.
                taskMgr.Add(new BehindTaskInfo() { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.UseCarApply, TaskState = BehindTaskStateType.Wait, CobjectTypeId = model.ID.Value.ToString(), ErrorCount = 0 });
            
            
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除用车申请单
        /// </summary>
        /// <param name="billids">用车申请单ID列表</param>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // A null list throws ArgumentNullException inside the try, so the caller receives
                // ProgramException. An empty list runs every step with nothing to remove. billids
                // is enumerated several times below, so a lazily evaluated sequence is evaluated
                // again at each step.
                if (billids != null)
                {
                    //删除数据 
                    DAL.Delete(billids);

                    //删除用车网点评论,该方法不需要删除附件的
                    CommentManager.Instance.Remove(CrmBizObjectType.CarUseApplyBill, billids);
                    //删除附件
                    AnnexManager annexMgr = new AnnexManager(CurrentUserInfo);
                    // Attachments, messages and Co links are removed one bill at a time in the
                    // loop. Comments and approval records are removed in batch calls outside it.
                    BasicObjectManagerDAL objMgrDal = new BasicObjectManagerDAL();
                    foreach (int id in billids)
                    {
                        // All attachments of the bill go, keyed by object type and the ID as a
                        // string.
                        annexMgr.DelAll(CrmBizObjectType.CarUseApplyBill, id.ToString());

                        // In-app messages whose source is this bill are removed so that no notice
                        // points to a deleted bill.
                        MessageManager.Instance.Remove(MessageSourceType.CarUseApplyBill, id.ToString());

                        //删除和Co主体交叉表
                        objMgrDal.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.CarUseApplyBill, id.ToString());
                    }

                    //删除审批和签收[对象审批]
                    CheckAndSignManager cs = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, "", CurrentUserInfo);
                    // The manager is built with an empty object ID because RemoveAll receives the
                    // IDs itself, converted to strings.
                    cs.RemoveAll(billids.Select(id => id.ToString()));
                }
                else
                {
                    throw new ArgumentNullException("billids");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 车辆归还
        /// </summary>
        /// <param name="billid">用车申请单ID</param>
        /// <param name="ActualReturnDate">车辆实际归还日期</param>
        /// <param name="ActualDistance">车辆实际公里数</param>
        public void ReturnBack(int billid, DateTime ActualReturnDate, decimal ActualDistance)
        {
            try
            {
                // The raw row is read and a missing bill gives the not-found business error, just
                // as in GetBillInfo.
                DataRow row = DAL.SelectBill(billid);
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.CarUseApplyBill_NotFind);
                }
                CarUseApplyBill DBmodel = new CarUseApplyBill(row);
                // A bill without a start date skips the timing check and can be returned at any
                // time.
                if(DBmodel.StartUseDate.HasValue)
                {
                    // A return is refused while the start lies in the future. For example, a start
                    // of 14:00 blocks a return made at 13:59. The given ActualReturnDate is not
                    // compared with the start in this method.
                    if (DBmodel.StartUseDate.Value > DateTime.Now)
                    {
                        throw new BusinessException("还未到车辆使用时间，不能归还车辆。");
                    }
                }

                // The actual return date and distance are stored together with the current user's
                // TypeID.
                DAL.ReturnBack(billid, ActualReturnDate, ActualDistance, CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询用车申请单列表
        /// </summary>
        /// <param name="range">数据范围对象</param>
        /// <param name="filter">过滤条件</param>
        /// <param name="operatorTypeID">操作者类型ID</param>
        /// <returns>用车申请单列表(按ID倒叙)</returns>
        public ListAndTotalCount<CarUseApplyBill> GetBillList(ListDataRange range, CarUseApplyBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                ListAndTotalCount<CarUseApplyBill> lstAndTotal = new ListAndTotalCount<CarUseApplyBill>();
                // The DAL receives the filter object. The total is then read from
                // filter.TotalCount after the call, not counted from the returned rows. A null
                // filter ends in a NullReferenceException that is rethrown as ProgramException.
                DataTable dt = DAL.SelectBillList(range, filter, operatorTypeID);

                lstAndTotal.TotalCount = filter.TotalCount;
                // When the total is zero or less, any rows are ignored and an empty list is
                // returned together with that total.
                if (lstAndTotal.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        lstAndTotal.List.Add(new CarUseApplyBill(row));
                    }
                }
                return lstAndTotal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取用车申请单明细
        /// </summary>
        /// <param name="billid">用车申请单ID</param>
        /// <returns>用车申请单</returns>
        public CarUseApplyBill GetBillInfo(int billid)
        {
            try
            {
                // This is the shared loader for validation and for every message callback. A
                // deleted bill stops all of them with the not-found business error.
                DataRow row = DAL.SelectBill(billid);
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.CarUseApplyBill_NotFind);
                }
                return new CarUseApplyBill(row);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取消用车申请
        /// </summary>
        /// <param name="billid"></param>
        /// <param name="remark"></param>
        public void Cancel(int billid, string remark)
        {
            // Cancel runs no checks, sends no notice and has no exception wrapping, so DAL errors
            // reach the caller raw.
            DAL.Cancel(billid, remark);
        }
        /// <summary>
        /// 发送审批和签收消息
        /// </summary>        
        public CrmMsgSendResult SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string operatorTypeID, string operatorName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The result is created outside the try so that failures can be collected in it. A
            // non-custom exception adds its message to Errors and the partial result is returned.
            // A CrmCustomException, such as the not-found error, still propagates.
            CrmMsgSendResult msgResult = new CrmMsgSendResult();
            try
            {
                //取出用车申请数据
                CarUseApplyBill bill = GetBillInfo(billid);
                //在发送前先删除已经发的消息
                MessageManager.Instance.Remove(MessageSourceType.CarUseApplyBill, bill.ID.ToString());

                // Earlier messages for this bill were removed just above, so sending again after
                // an edit does not leave duplicate notices. AppMessageInit takes the WeiXin info
                // by ref, so the null checks below see whatever it leaves there.
                base.AppMessageInit(billid.ToString(), ref wxmessageinfo);

                //构建消息头
                CrmImMessageInfo msg = new CrmImMessageInfo()
                {
                    MsgType = MessageType.Remind,
                    SenderName = operatorName,
                    SenderTypeID = operatorTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.CarUseApplyBill,
                    SourceTypeID = bill.ID.ToString(),
                    Subject = bill.Subject,
                };

                //发送审批
                if (checkors != null && checkors.Count > 0)
                {
                    // Errors from the in-app approval request are merged into the result instead
                    // of being thrown.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, msg, checkors, CrmBizObjectType.CarUseApplyBill, bill.Subject).Errors);
                    //发送微信消息
                    if (wxmessageinfo != null)
                    {
                        // The same WeiXin object is reused for every send in this method. Each
                        // block overwrites the content, title and recipients before sending.
                        wxmessageinfo.messagecontent = string.Format("{0}请您审批车辆使用申请单【{1}】", operatorName, bill.Subject);
                        wxmessageinfo.Title = "车辆使用申请";
                        wxmessageinfo.toUser = checkors;
                        // WeiXin send errors are appended to the same error list as the in-app
                        // errors.
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }

                //发送签收
                if (signPersons != null && signPersons.Count > 0)
                {
                    // Signers get their request only when the list is non-empty. This is
                    // independent of whether approvers were present.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, msg, signPersons, CrmBizObjectType.CarUseApplyBill, bill.Subject).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收车辆使用申请单【{1}】", operatorName, bill.Subject);
                        wxmessageinfo.Title = "车辆使用申请";
                        wxmessageinfo.toUser = signPersons;
                        // toUser now points to the signers list, replacing the approvers set
                        // above.
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                }
                //发送申请人改变消息
                string resSubject = string.Format("“{0}”将车辆申请单“{1}”的申请人指定为您。", operatorName, bill.Subject);
                // The applicant is told only when an applicant is set and differs from the
                // creator. For example, creator "A" with applicant "B" notifies B, while applicant
                // "A" sends nothing. Because Edit calls this method every time, the notice is sent
                // again on each save.
                if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.CreatorTypeID != bill.ApplicantTypeID)
                {
                    // The shared msg object gets its Content only here, after the approval and
                    // sign requests have already been sent. The link text carries the bill ID and
                    // the integer value of the object type.
                    msg.Content = string.Format("{0}『[RESLINK:查看详情|{1}|{2}]』", resSubject, bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                    List<string> receivers = new List<string>() { bill.ApplicantTypeID };
                    
                    // The result of this send is also merged into Errors, so one result reports
                    // all three sends.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, msg, resSubject, receivers, false, false).Errors);
                    if (wxmessageinfo != null)
                    {
                        // The AppKey is switched for this last send and remains set on the
                        // caller's object afterwards.
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = string.Format("{0}将车辆使用申请单【{1}】的申请人指定为您", operatorName, bill.Subject);
                        wxmessageinfo.Title = "车辆使用申请";
                        wxmessageinfo.toUser = receivers;
                        // Here toUser is a one-element list holding only the applicant.
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unknown errors are logged and reported through Errors, not thrown, unlike the
                // other public methods.
                msgResult.Errors.Add(ex.Message);
            }
            // The result is returned even when the catch block above added an error.
            return msgResult;
        }
        #region ICommentUseVerify 成员
        /// <summary>
        /// 添加批注后发送消息
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // A CoObjectTypeId that is not an integer makes the whole method do nothing,
                // silently.
                int id = 0;
                string resSubject = "";
                if (int.TryParse(model.CoObjectTypeId, out id))
                {
                    CarUseApplyBill bill = GetBillInfo(id);
                    // The replaced text is the literal backslash sequence, not real line breaks.
                    // It is converted to <br/> in the commenter's name.
                    resSubject = string.Format("{0} 对车辆申请【{1}】有了新的批注：{2}。", this.CurrentUserInfo.Name.Replace("\\r\\n", "<br/>"), bill.Subject, model.Content);

                    // Comment notices are sent as the administrator with System type, not as the
                    // commenting user.
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = model.CoObjectTypeId,
                        Content = string.Format("{0}。『[RESLINK:查看详情|{1}|{2}]』", resSubject, bill.ID, (int)CrmBizObjectType.CarUseApplyBill),
                        Subject = bill.Subject,
                    };
                    // Receivers are the creator, the applicant when set and different from the
                    // creator, then approvers and signers other than the creator, the commenter
                    // and the applicant. The creator is added even when the creator wrote the
                    // comment. Someone who is both approver and signer is added twice.
                    List<string> receivers = new List<string>();
                    //给创建人发消息
                    receivers.Add(bill.CreatorTypeID);
                    //给申请人发消息
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        receivers.Add(bill.ApplicantTypeID);
                    }

                    //给所有的相关人发消息
                    CoCheckAndSignList via = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, id.ToString(), this.CurrentUserInfo).GetEmployeeList();
                    // Without a check-and-sign list only the creator and the applicant are
                    // notified.
                    if (via != null)
                    {
                        //审批
                        if (via.CoCheckList != null && via.CoCheckList.Count > 0)
                        {
                            receivers.AddRange(via.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != this.CurrentUserInfo.TypeID&& item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }
                        //签收
                        if (via.CoSignList != null && via.CoSignList.Count > 0)
                        {
                            receivers.AddRange(via.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != this.CurrentUserInfo.TypeID&& item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }
                    }

                    // The send result is discarded, so delivery errors are not reported to the
                    // caller.
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, msg, resSubject, receivers, false, false);
                    // The WeiXin info is prepared after the in-app send here, whereas the other
                    // methods prepare it before loading the bill.
                    base.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        // The same AppKey as the applicant notice is used, and the content is
                        // built by concatenation with the raw comment text.
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对车辆申请：【 " + bill.Subject +" 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "车辆申请批注";
                        wxmessageinfo.toUser = receivers;                       
                        // The WeiXin result is also ignored here.
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region ICheckorVerify Members

        /// <summary>
        /// 所有审批人全部审批通过后[在事务内执行的方法]
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {

        }
        /// <summary>
        /// 审批缺席后发送消息
        /// </summary>        
        public void AfterCancelSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        { 
                
        }
        /// <summary>
        /// 审批结果发送消息
        /// </summary>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // A blank typeID throws ArgumentNullException, which reaches the caller as
                // ProgramException. A non-numeric typeID sends nothing.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int dealBillID = 0;//用车申请单ID
                    if (int.TryParse(typeID, out dealBillID))
                    {
                         // The WeiXin info is prepared before the bill is loaded, so a missing
                         // bill stops the method before anything is sent.
                         base.AppMessageInit(dealBillID.ToString(), ref wxmessageinfo); 

                        //取出用车申请数据
                        CarUseApplyBill bill = GetBillInfo(dealBillID);

                        //基本信息
                        CrmImMessageInfo msg = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.Remind,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarUseApplyBill,
                            SourceTypeID = typeID,
                        };

                        string resSubject = "";//消息主题
                        // isPassed drives the result flag: Agree gives "Yes", Refuse gives
                        // "No", and Checking or any other action gives "".
                        bool? isPassed = null;
                        // The creator always receives the result. The applicant is added only when
                        // set and different from the creator.
                        List<string> receivers = new List<string>();//审批申请的接收人

                        //发送消息的接收人
                        receivers.Add(bill.CreatorTypeID);
                        if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            receivers.Add(bill.ApplicantTypeID);
                        }

                        //同意
                        if (state == CheckActionType.Agree)
                        {
                            // On approval only the creator and the applicant are notified.
                            resSubject = string.Format("{0}已同意车辆使用申请【{1}】", currentUserName, bill.Subject);
                            isPassed = true;
                        }
                        else
                        {
                            // Every non-Agree action also informs the other approvers and signers,
                            // apart from the creator, the applicant and the acting user.
                            CoCheckAndSignList via = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, dealBillID.ToString(), this.CurrentUserInfo).GetEmployeeList();
                            // Approvers are added first, then signers. Someone on both lists
                            // appears twice.
                            receivers.AddRange(via.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID && item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));
                            receivers.AddRange(via.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID && item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));
                            //不同意
                            if (state == CheckActionType.Refuse)
                            {
                                // A refusal sets the flag to false, which is sent below as "No".
                                resSubject = string.Format("{0}已否决车辆使用申请【{1}】", currentUserName, bill.Subject);
                                isPassed = false;
                            }
                            //批注
                            if (state == CheckActionType.Checking)
                            {
                                // For any action other than Agree, Refuse or Checking, resSubject
                                // stays empty and so does the chat text.
                                resSubject = string.Format("{0}为车辆使用申请【{1}】写了以下审批批注：", currentUserName, bill.Subject);
                            }
                        }

                        // The comment goes only to the in-app result message. The flag becomes
                        // "Yes", "No" or an empty string.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receivers, CrmBizObjectType.CarUseApplyBill, bill.Subject, isPassed.HasValue ? (isPassed.Value ? "Yes" : "No") : "", false, comment);
                        if (wxmessageinfo != null)
                        {
                            // The WeiXin text is only resSubject, so the approval comment itself
                            // is not part of it.
                            wxmessageinfo.messagecontent = resSubject;
                            wxmessageinfo.Title = "车辆使用审批结果";
                            wxmessageinfo.toUser = receivers;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 所有审批人全部审批通过后[发送消息]
        /// </summary>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // This runs once every approver has approved. A blank typeID throws and a
                // non-numeric one does nothing.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int dealBillID = 0;//用车申请单ID
                    if (int.TryParse(typeID, out dealBillID))
                    {
                        // The WeiXin info is prepared before the bill is loaded.
                        base.AppMessageInit(dealBillID.ToString(), ref wxmessageinfo);

                        //取出用车申请数据
                        CarUseApplyBill bill = GetBillInfo(dealBillID);
                        //发送给创建人、申请人
                        CrmImMessageInfo msg = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.Remind,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarUseApplyBill,
                            SourceTypeID = typeID,
                        };
                        //发送消息的接收人
                        List<string> receivers = new List<string>();
                        //创建人
                        receivers.Add(bill.CreatorTypeID);
                        //申请人
                        if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            receivers.Add(bill.ApplicantTypeID);
                        }

                        // The final result is fixed to "Yes" with no comment. The flag argument
                        // here is true, while the single-approval path passes false.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receivers, CrmBizObjectType.CarUseApplyBill, bill.Subject, "Yes", true, null);
                        if (wxmessageinfo != null)
                        {
                            // Only the creator and the applicant get this final notice. The other
                            // participants are not included.
                            wxmessageinfo.messagecontent = string.Format("主题为【{0}】的车辆申请已全部审批通过。", bill.Subject);
                            wxmessageinfo.Title = "车辆使用审批结果";
                            wxmessageinfo.toUser = receivers;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新实体
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            try
            {
                // A blank typeID throws. A non-numeric typeID skips the update without any error.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    // The bill is reloaded from the database, so the check uses stored dates, not
                    // caller values.
                    if (int.TryParse(typeID, out id))
                    {
                        // 判断车辆是否能被使用
                        CarUseApplyBill bill = GetBillInfo(id);
                        string msg = string.Empty;
                        // The car must still exist for every state change, termination included.
                        CarManager carmgr = new CarManager(this.CurrentUserInfo);
                        //首先判断车辆是否存在
                        if (!carmgr.IsExist(bill.CarID))
                        {
                            throw new BusinessException(UILang.OA.Car_CarInfoExists);
                        }
                        // Termination skips the availability check, so a bill can be aborted even when
                        // the car is booked for that period. The car's existence is checked for
                        // every state. A null start or planned return makes .Value throw, which
                        // becomes ProgramException.
                        if (state != CheckStateType.Termination)
                        {
                            //判断指定时间段内指定车辆是否已经被预订
                            if (!carmgr.TryUseTime(bill.CarID, bill.StartUseDate.Value, bill.PredictReturnDate.Value, out msg))
                            {
                                throw new BusinessException(msg);
                            }
                        }
                        // The caller's transaction is passed only to this update. The reads and
                        // availability checks above do not receive it.
                        DAL.UpdateCheckState(tran, id, state);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region ISignorVerify Members

        /// <summary>
        /// 所有签收人[签收通过后]
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {

        }

        /// <summary>
        /// 签收结果后发送消息
        /// </summary>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int dealBillID = 0;//用车申请单ID
                // There is no blank check here. int.TryParse returns false for null or non-numeric
                // text, so nothing is sent.
                if (int.TryParse(typeID, out dealBillID))
                {
                      // The WeiXin info is prepared before the bill is loaded, as in the approval
                      // callbacks.
                      base.AppMessageInit(dealBillID.ToString(), ref wxmessageinfo);

                    //取出用车申请数据
                    CarUseApplyBill bill = GetBillInfo(dealBillID);
                    //发送给理人
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Remind,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = typeID,
                    };
                    // A signature gives a fixed subject. Any other action gives a subject only
                    // when a comment was written.
                    string resSubject = "";//消息主题
                    //签收
                    if (state == SignActionType.Signed)
                    {
                        // Sign results go only to the creator and the applicant, unlike refusals
                        // in the approval path.
                        resSubject = string.Format("{0}已签收了主题为【{1}】的车辆申请", currentUserName, bill.Subject);
                    }
                    else
                    {
                        // For an action other than Signed with a blank comment, the chat text stays
                        // empty.
                        if (!string.IsNullOrWhiteSpace(comment))
                        {
                            resSubject = string.Format("{0}为车辆申请【{1}】写了以下签收批注：", currentUserName, bill.Subject);
                        }
                    }

                    //发送消息的接收人
                    List<string> receivers = new List<string>();
                    //创建人
                    receivers.Add(bill.CreatorTypeID);
                    //申请人
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        receivers.Add(bill.ApplicantTypeID);
                    }

                    // The result flag is the database string mapped from the sign action, and the
                    // comment is passed through.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receivers, CrmBizObjectType.CarUseApplyBill, bill.Subject, SignActionTypeDBMap.ToDBString(state), false, comment);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = resSubject;
                        wxmessageinfo.Title = "车辆使用签收结果";
                        wxmessageinfo.toUser = receivers;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 所有签收人[签收通过后发送消息]
        /// </summary>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int dealBillID = 0;//用车申请单ID
                if (int.TryParse(typeID, out dealBillID))
                {
                     // This runs after all signers have signed. A non-numeric typeID sends
                     // nothing.
                     base.AppMessageInit(dealBillID.ToString(), ref wxmessageinfo);

                    CarUseApplyBill bill = GetBillInfo(dealBillID);
                    // The final sign notice is sent as the administrator, whereas the final
                    // approval notice uses the acting user.
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Remind,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = typeID,
                    };

                    //发给创建人
                    List<string> lsReceiver = new List<string>();
                    //发送消息的接收人
                    lsReceiver.Add(bill.CreatorTypeID);
                    //申请人
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        lsReceiver.Add(bill.ApplicantTypeID);
                    }

                    // As in the approval path, the final result is fixed to "Yes" with the flag
                    // true and no comment.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, lsReceiver, CrmBizObjectType.CarUseApplyBill, bill.Subject, "Yes", true, null);
                    if (wxmessageinfo != null)
                    {
                        // The WeiXin text names only the subject and goes to the same creator and
                        // applicant list.
                        wxmessageinfo.messagecontent = string.Format("主题为【{0}】的车辆申请已全部签收通过。", bill.Subject);
                        wxmessageinfo.Title = "车辆使用签收结果";
                        wxmessageinfo.toUser = lsReceiver;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 审批前的操作
        /// </summary>        
        public bool CanCheck(string typeID, DateTime? lastModifyDate)
        {
            // A DAL result of exactly 1 refuses the approval with a business error. Any other
            // value allows it. The method never returns false, so the outcome is either true or an
            // exception.
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_CHECKFALSE);
            }
            return true;
        }

        /// <summary>
        /// 签收前的操作
        /// </summary>        
        public bool CanSign(string typeID, DateTime? lastModifyDate)
        {
            // This is the same rule as CanCheck on the same DAL query. Only the error text
            // differs: a result of 1 raises the signing error.
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_SIGNFALSE);
            }
            return true;
        }
    }
}
