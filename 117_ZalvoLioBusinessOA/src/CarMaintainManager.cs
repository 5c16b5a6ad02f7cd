/*
 * Manages car annual-inspection and repair bills: it checks their dates and the car's free time,
 * stores them through CarMaintainManageDAL, and ties each bill into the approval (check) and
 * sign-off workflow. Add and Edit run ValidateModel, then InsertOrUpdate, then SaveCoObject to
 * store approvers and signers, then SendCheckAndSignMsg to notify them in-app and, when an
 * enterprise-chat payload is available, through the WeiXin app. The workflow callbacks receive the
 * bill id as a string, parse it, reload the bill with GetBillInfo and build recipient lists from
 * the creator, the handler and the co-workers. Most public methods rethrow CrmCustomException
 * unchanged and log any other exception before wrapping its message in a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// Each instance works for one logged-in user given to the base class; CurrentUserInfo supplies
    /// that user's TypeID for saves and for sender and exclusion checks in notifications.
    /// </summary>
    public class CarMaintainManager : CrmBllBase, IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// 数据库操作DAL层
        /// </summary>
        private CarMaintainManageDAL DAL;

        public CarMaintainManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            // Each manager creates its own DAL instance, and all data access in this class goes
            // through it.
            this.DAL = new CarMaintainManageDAL();
        }

        /// <summary>
        /// Throws on the first rule the bill breaks and returns normally otherwise. With ischeck
        /// false (Add and Edit), a new bill, or an edited bill whose start or end changed, must not
        /// start before now and must pass CarManager.TryUseTime; an edit that keeps both dates
        /// skips both checks. With ischeck true (approval passing) only TryUseTime is checked.
        /// </summary>
        private void ValidateModel(CarMaintainBill model, bool ischeck)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            CarManager cm = new CarManager(this.CurrentUserInfo);
            if (!cm.IsExist(model.CarID))
            {
                // Raised when IsExist returns false for model.CarID, before any date rule runs.
                throw new BusinessException(UILang.OA.Car_CarInfoExists);
            }

            //开始时间不能等于结束时间
            if (model.MaintainStartDate == model.MaintainEndDate)
            {
                // Nullable equality treats two nulls as equal, so a bill with neither date set
                // stops here and never reaches the .Value calls below.
                throw new BusinessException("维修开始时间不能等于维修结束时间。");
            }

            if (ischeck == false)
            {
                if (model.ID == null)
                {
                    // A null start compares false with DateTime.Now and passes this test; the
                    // .Value calls below then throw InvalidOperationException, which every caller
                    // of this method wraps as ProgramException.
                    if (model.MaintainStartDate < DateTime.Now)
                    {
                        // Only the error text depends on the type: Maintain gives the repair
                        // message, any other type the annual-inspection message.
                        if (model.MaintainType == CarMaintainType.Maintain)
                        {
                            throw new BusinessException("维修日期不能早于当前时间。");
                        }
                        else
                        {
                            throw new BusinessException("年检日期不能早于当前时间。");
                        }
                    }

                    string msg = "";
                    // When TryUseTime returns false, the text it writes to msg becomes the
                    // exception message.
                    if (!cm.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out msg))
                    {
                        throw new BusinessException(msg);
                    }
                }
                else
                {
                    // The stored bill is the baseline for detecting date changes; GetBillInfo
                    // throws BusinessException if it no longer exists.
                    CarMaintainBill oldModel = this.GetBillInfo(model.ID.Value);

                    // Example: an edit that only changes remarks keeps both dates equal to the
                    // stored ones, so neither the past-date rule nor TryUseTime runs and a bill
                    // that has already started can still be edited.
                    if ((oldModel.MaintainStartDate != model.MaintainStartDate) || (oldModel.MaintainEndDate != model.MaintainEndDate))
                    {
                        if (model.MaintainStartDate < DateTime.Now)
                        {
                            if (model.MaintainType == CarMaintainType.Maintain)
                            {
                                throw new BusinessException("维修日期不能早于当前时间。");
                            }
                            else
                            {
                                throw new BusinessException("年检日期不能早于当前时间。");
                            }
                        }

                        string msg = "";
                        if (!cm.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out msg))
                        {
                            throw new BusinessException(msg);
                        }
                    }
                }
            }
            else
            {
                string msg = "";
                // The past-date rule is not applied at approval time, but the car's time slot is
                // checked again, as other bookings may have changed since the bill was saved.
                if (!cm.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out msg))
                {
                    throw new BusinessException(msg);
                }

            }
        }

        /// <summary>
        /// Stores the approver and signer lists for one bill through CheckAndSignManager, keyed by
        /// the bill id as a string; Add and Edit call it only after the bill is written, because
        /// they need model.ID.
        /// </summary>
        public void SaveCoObject(int billid, List<string> checkors, List<string> signPersons)
        {
            try
            {
                //保存协同办公
                new ZalvoLio.PubBusiness.CheckAndSign.CheckAndSignManager(CrmBizObjectType.CarMaintainBill, billid.ToString(), this.CurrentUserInfo).Save(checkors, signPersons);
            }
            catch (CrmCustomException ex)
            {
                // Custom business errors pass up unchanged so their message reaches the caller;
                // the same catch pattern repeats in the methods below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text and replaced by a
                // ProgramException that carries only the message.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Returns the new bill id. The steps run in a fixed order: trial limit, validation,
        /// insert, co-object save, then notifications, whose send errors come back in msgResult
        /// rather than as exceptions.
        /// </summary>
        public int Add(CarMaintainBill model, List<string> checkors, List<string> signPersons, string operatorName, string operatorTypeID, out CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                //试用版限制
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    // A trial or expired install allows at most 100 bills: with 99 stored the add
                    // proceeds, with 100 it throws.
                    if (DAL.SelectCarMaintainTotal() >= 100) throw new BusinessException(String.Format(UILang.Base.TrialVer_MAXData_INFO, "年检/维修", 100));
                }

                // Validation runs before any write, so a bill that fails it stores nothing.
                this.ValidateModel(model, false);


                //当始终日期都为null时，暂不考虑，总在业务层给提示
                this.DAL.InsertOrUpdate(this.CurrentUserInfo.TypeID, model);
                // model.ID.Value is read right after InsertOrUpdate, so that call must leave the
                // new id on model; otherwise .Value throws and the add ends as a ProgramException.
                this.SaveCoObject(model.ID.Value, checkors, signPersons);
                msgResult = this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName, wxmessageinfo);
                return model.ID.Value;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Follows the same sequence as Add without the trial limit; ValidateModel sees a non-null
        /// ID and compares against the stored dates. The approver and signer lists are saved again
        /// and the notifications are sent again.
        /// </summary>
        public void Edit(CarMaintainBill model, List<string> checkors, List<string> signPersons, string operatorName, string operatorTypeID, out CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                this.ValidateModel(model, false);

                //当始终日期都为null时，暂不考虑，总在业务层给提示
                this.DAL.InsertOrUpdate(this.CurrentUserInfo.TypeID, model);
                SaveCoObject(model.ID.Value, checkors, signPersons);

                // SendCheckAndSignMsg removes the bill's existing messages before sending, so an
                // edit replaces the pending notices rather than adding to them.
                msgResult = this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName, wxmessageinfo);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Deletes bills and what is attached to them: the rows, then the co-object records for all
        /// ids in one call, then the annexes, comments and messages of each id.
        /// </summary>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // Null or empty input is refused. ArgumentNullException is not a
                // CrmCustomException, so it reaches the general catch and surfaces as
                // ProgramException.
                if (billids != null && billids.Count() > 0)
                {
                    // One AnnexManager serves the whole loop below.
                    AnnexManager am = new AnnexManager(this.CurrentUserInfo);

                    this.DAL.Delete(billids);
                    // RemoveAll takes string keys, so the int ids are converted; the constructor
                    // gets an empty bill key and the ids go to RemoveAll instead.
                    new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, "", this.CurrentUserInfo).RemoveAll(billids.Select(id => id.ToString()));

                    // billids is enumerated again here after Count and Select, so it must yield
                    // the same ids each time.
                    foreach (var id in billids)
                    {
                        am.DelAll(CrmBizObjectType.CarMaintainBill, id.ToString());

                        CommentManager.Instance.Remove(CrmBizObjectType.CarMaintainBill, id.ToString());
                        MessageManager.Instance.Remove(MessageSourceType.CarMaintainBill, id.ToString());
                    }
                }
                else
                {
                    throw new ArgumentNullException("billids");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of bills for a list view. TotalCount is read from filter after
        /// SelectBillList runs, not counted from dt. Rows become bills only when that total is
        /// above zero, so a zero total gives an empty list even if dt has rows.
        /// </summary>
        public ListAndTotalCount<CarMaintainBill> GetBillList(ListDataRange range, CarMaintainBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                ListAndTotalCount<CarMaintainBill> listResultArg = new ListAndTotalCount<CarMaintainBill>();
                DataTable dt = this.DAL.SelectBillList(range, filter,operatorTypeID);
                listResultArg.TotalCount = filter.TotalCount;

                if (listResultArg.TotalCount > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        listResultArg.List.Add(new CarMaintainBill(dr));
                    }
                }
                return listResultArg;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads one bill by id. A missing row throws BusinessException instead of returning null,
        /// so every caller in this class uses the result without a null check.
        /// </summary>
        public CarMaintainBill GetBillInfo(int billid)
        {
            try
            {
                DataRow dr = this.DAL.SelectBill(billid);
                if (dr == null)
                {
                    throw new BusinessException(UILang.OA.CarMaintainBill_NotFind);
                }

                CarMaintainBill mc = new CarMaintainBill(dr);
                return mc;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Marks a bill complete once its start has arrived. Example: a start of tomorrow throws
        /// the not-yet-time error, while a start in the past or a null start lets DAL.SetComplete
        /// run. completeDate itself is not checked.
        /// </summary>
        public void SetComplete(int billid, DateTime completeDate)
        {
            try
            {
                DataRow dr = this.DAL.SelectBill(billid);
                if (dr == null)
                {
                    throw new BusinessException(UILang.OA.CarMaintainBill_NotFind);
                }

                CarMaintainBill mc = new CarMaintainBill(dr);
                if (mc.MaintainStartDate != null)
                {
                    if (mc.MaintainStartDate.Value > DateTime.Now)
                    {
                        // MaintainTypeName is placed in the message, so the text names repair or
                        // inspection to match the bill.
                        throw new BusinessException("还未到" + mc.MaintainTypeName + "时间，不能设置完成。");
                    }
                }


                this.DAL.SetComplete(billid, completeDate);

            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Passes straight to the DAL with no existence or state check and no try/catch, so any DAL
        /// exception reaches the caller unwrapped and unlogged.
        /// </summary>
        public void Cancel(int billid, string remark)
        {

            this.DAL.Cancel(billid, remark);


        }

        /// <summary>
        /// Notifies approvers, signers and the handler about a bill and returns the send errors
        /// instead of throwing them. A CrmCustomException still propagates; any other exception is
        /// logged and added to result.Errors.
        /// </summary>
        public CrmMsgSendResult SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string operatorTypeID, string operatorName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            CrmMsgSendResult result = new CrmMsgSendResult();
            try
            {
                CarMaintainBill model = this.GetBillInfo(billid);
                // Earlier messages for this bill are removed first, so sending again after an edit
                // does not leave stale requests.
                MessageManager.Instance.Remove(MessageSourceType.CarMaintainBill, model.ID.ToString());

                // AppMessageInit may fill or replace wxmessageinfo through ref; each
                // enterprise-chat send below runs only if it is non-null afterward.
                this.AppMessageInit(billid.ToString(), ref wxmessageinfo);
                //发送提醒消息
                #region 发送提醒消息

                CrmImMessageInfo msgInfo = new CrmImMessageInfo()
                {
                    MsgType = MessageType.System,
                    SenderName = operatorName,
                    SenderTypeID = operatorTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.CarMaintainBill,
                    SourceTypeID = model.ID.ToString(),
                    Subject = model.CarPlateNumber
                };

                // Each group is skipped when its list is null or empty. The same msgInfo and
                // wxmessageinfo objects are reused, with content, title and recipients overwritten
                // before each send.
                if (checkors != null && checkors.Count > 0)
                {
                    result.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, msgInfo, checkors, CrmBizObjectType.CarMaintainBill, model.CarPlateNumber, "车辆年检/维修").Errors);

                    //企业号
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您审批车辆【{1}】的年检/维修申请", operatorName, model.CarPlateNumber);
                        wxmessageinfo.Title = "车辆年检/维修申请";
                        wxmessageinfo.toUser = checkors;
                        result.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }

                if (signPersons != null && signPersons.Count > 0)
                {
                    result.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, msgInfo, signPersons, CrmBizObjectType.CarMaintainBill, model.CarPlateNumber, "车辆年检/维修").Errors);

                    //企业号
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收车辆【{1}】的年检/维修申请", operatorName, model.CarPlateNumber);
                        wxmessageinfo.Title = "车辆年检/维修申请";
                        wxmessageinfo.toUser = signPersons;
                        result.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }

                // Example: with creator A and handler B, B gets a handler notice; a handler equal
                // to A, or an empty handler, sends nothing here.
                if (!string.IsNullOrWhiteSpace(model.HandPersonTypeID) && model.CreatorTypeID != model.HandPersonTypeID)//经手人和创建人不同且经手人不为空
                {
                    string content = string.Format("“{0}”将您指定为“{1}”的经手人。", operatorName, model.Subject);
                    var recipients = new List<string> { model.HandPersonTypeID };
                    // Only this branch sets msgInfo.Content, adding a RESLINK token built from the
                    // bill id and the numeric object type.
                    msgInfo.Content = string.Format("{0}『[RESLINK:查看详情|{1}|{2}]』", content, model.ID, (int)CrmBizObjectType.CarMaintainBill);
                    result.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, msgInfo, content, recipients, false).Errors);

                    if (wxmessageinfo != null)
                    {
                        // AppKey is switched for this notice and stays set on the shared
                        // wxmessageinfo after the method returns.
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = string.Format("{0}将车辆【{1}】的年检/维修申请经手人指定为您", operatorName, model.CarPlateNumber);
                        wxmessageinfo.Title = "车辆年检/维修申请";
                        wxmessageinfo.toUser = recipients;
                        result.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                #endregion
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                // Unlike the other methods, an unexpected error here is reported through result
                // instead of being rethrown, so Add and Edit still return after a failed send.
                result.Errors.Add(ex.Message);
            }

            return result;
        }

        public void SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons)
        {

        }

        #region 批注
        /// <summary>
        /// Notifies everyone on the bill about a new comment, with the administrator as sender. A
        /// CoObjectTypeId that is not an integer makes the method do nothing.
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int id = 0;
                if (int.TryParse(model.CoObjectTypeId, out id))
                {
                    CarMaintainBill bill = this.GetBillInfo(id);

                    // The literal backslash-r-backslash-n text in the user's name, not real line
                    // breaks, is replaced with <br/> for display.
                    string fullMsg = string.Format("{0} 对车辆年检/维修【{1}】有了新的批注：{2}。", base.CurrentUserInfo.Name.Replace("\\r\\n", "<br/>"), bill.CarPlateNumber, model.Content);

                    var msgInfo = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Notification,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,
                        SourceTypeID = model.CoObjectTypeId,
                        Content = string.Format("{0} 『[RESLINK:查看详情|{1}|{2}]』", fullMsg, bill.ID, (int)CrmBizObjectType.CarMaintainBill),
                        Subject = bill.Subject
                    };

                    // Recipients are the creator, the handler when set and different, then
                    // approvers and signers other than the creator, the handler and the commenting
                    // user. Example: creator A, handler B, current user C and approvers [A, C, D]
                    // give [A, B, D]. The creator stays on the list even when the creator wrote
                    // the comment.
                    var recipients = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        recipients.Add(bill.HandPersonTypeID);
                    }

                    var coObject = new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, id.ToString(), this.CurrentUserInfo).GetEmployeeList();

                    // If GetEmployeeList returns null or both lists are empty, only the creator
                    // and the handler are notified.
                    if (coObject != null)
                    {
                        if (coObject.CoCheckList != null && coObject.CoCheckList.Count > 0)
                        {
                            recipients.AddRange(coObject.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != base.CurrentUserInfo.TypeID && item.EmplyeeTypeID != bill.HandPersonTypeID).Select(item => item.EmplyeeTypeID));
                        }
                        if (coObject.CoSignList != null && coObject.CoSignList.Count > 0)
                        {
                            recipients.AddRange(coObject.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != base.CurrentUserInfo.TypeID && item.EmplyeeTypeID != bill.HandPersonTypeID).Select(item => item.EmplyeeTypeID));
                        }
                    }

                    // The send result is not checked.
                    MessageManager.Instance.SendWithoutException(base.CurrentUserInfo, msgInfo, fullMsg, recipients);

                    //企业号
                    this.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = base.CurrentUserInfo.Name + " 对车辆年检/维修：【 " + bill.Subject + " 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "车辆年检/维修批注";
                        wxmessageinfo.toUser = recipients;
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
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 审批
        /// <summary>
        /// 全部审批通过后执行，实现接口IResourceCheck
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (int.TryParse(typeID, out id))
                    {
                        // Runs inside the caller's transaction. A typeID that is not an integer
                        // skips the update without error, while a blank one throws
                        // ArgumentNullException, which surfaces as ProgramException.
                        DAL.UpdateCarState(tran, id);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Reports one approval action. Agree notifies only the creator and handler. Any other
        /// action also notifies the other approvers and signers, excluding the creator, handler and
        /// acting user.
        /// </summary>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (int.TryParse(typeID, out id))
                    {
                        this.AppMessageInit(id.ToString(), ref wxmessageinfo);
                        CarMaintainBill bill = this.GetBillInfo(id);
                        //发送消息
                        #region 发送消息
                        var msgInfo = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarMaintainBill,
                            SourceTypeID = typeID
                        };

                        var msgContent = string.Empty;
                        // Null means neither approved nor rejected. It maps to an empty result
                        // string below and also covers any state other than Agree, Refuse or
                        // Checking, which leaves msgContent empty.
                        bool? isPassed = null;

                        var recipients = new List<string>() { bill.CreatorTypeID };
                        if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)//经手人存在且不等于创建人
                        {
                            recipients.Add(bill.HandPersonTypeID);
                        }

                        if (state == CheckActionType.Agree)
                        {
                            msgContent = string.Format("{0}已同意车辆【{1}】的年检/维修申请", currentUserName, bill.CarPlateNumber);
                            isPassed = true;
                        }
                        else
                        {
                            // The co-worker lists are loaded only for actions other than Agree, so
                            // an approval notice reaches just the creator and the handler.
                            var coObject = new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, id.ToString(), this.CurrentUserInfo).GetEmployeeList();//协同办公人员名单

                            recipients.AddRange(coObject.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.HandPersonTypeID && item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));
                            recipients.AddRange(coObject.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.HandPersonTypeID && item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));


                            if (state == CheckActionType.Refuse)
                            {
                                msgContent = string.Format("{0}已否决车辆【{1}】的年检/维修申请", currentUserName, bill.CarPlateNumber);
                                isPassed = false;
                            }
                            else if (state == CheckActionType.Checking)
                            {
                                // Checking is an approval comment with no decision; the text ends
                                // with a colon, and the comment itself is passed to
                                // SendAuditResultMsg separately.
                                msgContent = string.Format("{0}为车辆【{1}】的年检/维修申请写了以下审批批注：", currentUserName, bill.CarPlateNumber);
                                isPassed = null;
                            }
                        }

                        // The result maps true to "Yes", false to "No" and null to an empty
                        // string. The flag after it is false here and true in
                        // AllCheckPassedAfterSendMsg.
                        MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, msgInfo,
                            recipients, CrmBizObjectType.CarMaintainBill, bill.Subject,
                            isPassed == true ? "Yes" : isPassed == false ? "No" : "",
                            false, comment, null);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = msgContent;
                            wxmessageinfo.Title = "车辆年检/维修审批结果";
                            wxmessageinfo.toUser = recipients;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                        #endregion
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Announces final approval to the creator and the handler only, with result "Yes" and no
        /// comment; the other co-workers are not notified.
        /// </summary>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (int.TryParse(typeID, out id))
                    {
                        this.AppMessageInit(id.ToString(), ref wxmessageinfo);
                        CarMaintainBill bill = this.GetBillInfo(id);
                        //发送消息
                        #region 发送消息
                        var msgInfo = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarMaintainBill,
                            SourceTypeID = typeID
                        };

                        var recipients = new List<string>() { bill.CreatorTypeID };
                        if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)//经手人不为空且不等于创建人
                        {
                            recipients.Add(bill.HandPersonTypeID);
                        }

                        MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, msgInfo, recipients,
                            CrmBizObjectType.CarMaintainBill, bill.Subject,
                            "Yes", true, null, null);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("车辆【{0}】的年检/维修申请已全部审批通过。", bill.CarPlateNumber);
                            wxmessageinfo.Title = "车辆年检/维修审批结果";
                            wxmessageinfo.toUser = recipients;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                        #endregion
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新审批状态前执行，实现接口IResourceCheck
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (int.TryParse(typeID, out id))
                    {

                        // Only a transition to CheckPass (approval passed) re-validates the bill's time slot. A
                        // conflict throws before the DAL update, so the state is not written and
                        // the caller's transaction can roll back.
                        if (state == CheckStateType.CheckPass)
                        {
                            //验证是否可以审批通过
                            CarMaintainBill model = this.GetBillInfo(id);
                            // With ischeck true the past-date rule is skipped, so a bill whose
                            // start has already passed can still be approved, but its time slot
                            // must still be free.
                            this.ValidateModel(model, true);
                        }

                        // A non-numeric typeID skips both the validation and this update without
                        // error.
                        DAL.UpdateCheckState(tran, id, state);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 签收
        /// <summary>
        /// 全部签收通过后执行，实现接口IResourceSign
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
        }
        /// <summary>
        /// Reports one sign action to the creator and the handler. typeID is not tested for blank
        /// here; a blank or non-numeric value sends nothing.
        /// </summary>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int id = 0;
                if (int.TryParse(typeID, out id))
                {
                    this.AppMessageInit(id.ToString(), ref wxmessageinfo);

                    CarMaintainBill bill = this.GetBillInfo(id);

                    //发送消息
                    #region 发送消息
                    var msgInfo = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,
                        SourceTypeID = typeID
                    };

                    var msgContent = string.Empty;

                    // For actions other than Signed with no comment, msgContent stays empty and the
                    // enterprise-chat notice goes out with empty content.
                    if (state == SignActionType.Signed)
                    {
                        msgContent = string.Format("{0}已签收了车辆【{1}】的年检/维修申请", currentUserName, bill.CarPlateNumber);
                    }
                    else if (!string.IsNullOrWhiteSpace(comment))
                    {
                        msgContent = string.Format("{0}为车辆【{1}】的年检/维修申请写了以下签收批注：", currentUserName, bill.CarPlateNumber);
                    }

                    var recipients = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        recipients.Add(bill.HandPersonTypeID);
                    }

                    // The action is passed as its database string from SignActionTypeDBMap,
                    // together with the raw comment.
                    MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, msgInfo, recipients,
                           CrmBizObjectType.CarMaintainBill, bill.Subject, SignActionTypeDBMap.ToDBString(state),
                           false, comment, null);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = msgContent;
                        wxmessageinfo.Title = "车辆年检/维修签收结果";
                        wxmessageinfo.toUser = recipients;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }

                    #endregion
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Announces that signing is complete, to the creator and the handler, with the
        /// administrator as sender instead of the acting user.
        /// </summary>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int id = 0;
                if (int.TryParse(typeID, out id))
                {
                    this.AppMessageInit(id.ToString(), ref wxmessageinfo);

                    CarMaintainBill bill = this.GetBillInfo(id);
                    //发送消息
                    #region 发送消息
                    var msgInfo = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,
                        SourceTypeID = typeID
                    };

                    var recipients = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        recipients.Add(bill.HandPersonTypeID);
                    }

                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msgInfo, recipients,
                           CrmBizObjectType.CarMaintainBill, bill.Subject, "Yes",
                           true, null, null);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("车辆【{0}】的年检/维修申请已全部签收通过。", bill.CarPlateNumber);
                        wxmessageinfo.Title = "车辆年检/维修签收结果";
                        wxmessageinfo.toUser = recipients;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }

                    #endregion
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 审批签收权限
        /// <summary>
        /// Returns true or throws, and never returns false. A CanCheckOrSign result of 1 throws the
        /// approval-refused business error; any other value, such as 0, allows the action.
        /// lastModifyDate is passed to the DAL along with typeID.
        /// </summary>
        public bool CanCheck(string typeID, DateTime? lastModifyDate)
        {
            int operationState = this.DAL.CanCheckOrSign(typeID, lastModifyDate);
            if (operationState == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_CHECKFALSE);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the same DAL test as CanCheck; only the error text, which refers to signing,
        /// differs.
        /// </summary>
        public bool CanSign(string typeID, DateTime? lastModifyDate)
        {
            int operationState = this.DAL.CanCheckOrSign(typeID, lastModifyDate);
            if (operationState == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_SIGNFALSE);
            }
            else
            {
                return true;
            }
        }
        #endregion
    }
}
