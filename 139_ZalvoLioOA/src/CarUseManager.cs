/*
 * Manages car-use application bills: it validates and stores them through CarUseManageDAL, keeps
 * their check persons, sign persons and related units, and sends system messages to the people
 * involved. Add and Edit run the same chain in order: ValidateModel, DAL.InsertOrUpdate,
 * SaveCoObject, then SendCheckAndSignMsg, which reloads the saved bill to build its texts. As
 * IResourceCheck, IResourceSign and IComment, the class is called back by the check, sign and
 * comment modules with the bill id as a string; these callbacks parse it and notify the creator
 * and a distinct applicant. UpdateCheckState re-checks the car and its booked time before
 * recording a check result inside the caller's transaction. Every public method with a body except
 * Cancel rethrows CrmCustomException unchanged and turns any other exception into a logged
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Comment;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using IComment = ZalvoLio.Comment.IComment;
namespace ZalvoLio.OA
{
    /// <summary>
    /// 这个类负责用车申请的管理逻辑
    /// </summary>
    public class CarUseManager : IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// One DAL instance, created in the constructor, serves every method of this manager; all
        /// bill reads and writes go through it.
        /// </summary>
        CarUseManageDAL DAL;
        public CarUseManager()
        {
            this.DAL = new CarUseManageDAL();
        }
        #region Define
        /// <summary>
        /// 保存用车申请的主体信息后保存跟用车申请相关的会审签收与相关单位信息
        /// </summary>
        /// <param name="billid"></param>
        /// <param name="checkors"></param>
        /// <param name="signPersons"></param>
        /// <param name="interunits"></param>
        public void SaveCoObject(int billid, List<string> checkors, List<string> signPersons, List<string> interunits)
        {
            try
            {
                // Check and sign persons are stored under the bill type and the bill id as text,
                // so the bill must already have an id; Add calls this only after the insert for
                // that reason.
                CheckAndSignManager casm = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, billid.ToString());
                casm.Save(checkors, signPersons);
                ZalvoLio.DAL.BasicObjectManagerDAL bmDAL = new ZalvoLio.DAL.BasicObjectManagerDAL();
                // The inter-unit links are replaced, not appended: every existing
                // bill-to-InterUnit link is deleted first, so a null or empty interunits list
                // leaves the bill with no related units.
                bmDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.CarUseApplyBill, billid.ToString(), CrmBizObjectType.InterUnit, CoObjectDirection.AToB);
                if (interunits != null && interunits.Count > 0)
                {
                    foreach (var interunit in interunits)
                    {
                        // Each unit id gets its own AToB link with 0 and two empty strings as the
                        // remaining arguments; a repeated id in the list leads to a repeated
                        // insert call.
                        bmDAL.InsertCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.CarUseApplyBill, billid.ToString(), CrmBizObjectType.InterUnit, interunit, 0, "", "");
                    }
                }
            }
            catch (CrmCustomException e)
            {
                // Custom exceptions reach the caller unchanged; the same two-catch pattern is used
                // throughout this class.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else is logged with its full text, stack trace included, then replaced
                // by a ProgramException that carries only the message.
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #region Default
        /// <summary>
        /// 新增用车申请
        /// </summary>
        /// <param name="model">用车申请基本信息</param>
        /// <param name="operatorTypeID">操作人类型编号</param>
        /// <returns></returns>
        public int Add(CarUseApplyBill model, List<string> checkors, List<string> signPersons, List<string> interunits, string operatorTypeID, string operatorName)
        {
            try
            {
                //如果是试用公开版，则只能生成指定数量的单据，超出数量则提示用户
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer)
                {
                    // In the trial version, once 100 or more bills exist the add is refused with a
                    // business message, before any validation or write takes place.
                    if (this.DAL.SelectCarUseTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "用车申请", 100));
                    }
                }
                // Validation runs before the write; with model.ID null, ValidateModel applies the
                // new-bill rules (start not in the past, car free for the whole period).
                this.ValidateModel(model);
                this.DAL.InsertOrUpdate(model);
                // model.ID.Value is read right after InsertOrUpdate, so the insert must leave the
                // new id on the model; a null ID here throws InvalidOperationException, which the
                // generic catch turns into a ProgramException.
                SaveCoObject(model.ID.Value, checkors, signPersons, interunits);
                //新建车辆申请成功发送消息
                this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName);
                // The returned id is the one assigned on insert, read again after the relations
                // are saved and the messages are sent.
                return model.ID.Value;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 编辑用车申请
        /// </summary>
        /// <param name="model">用车申请基本信息</param>
        public void Edit(CarUseApplyBill model, List<string> checkors, List<string> signPersons, List<string> interunits, string operatorTypeID, string operatorName)
        {
            try
            {
                // Same chain as Add but without the trial cap; because model.ID is set,
                // ValidateModel compares the dates with the stored bill and re-checks availability
                // only when they changed.
                this.ValidateModel(model);
                this.DAL.InsertOrUpdate(model);
                //更新用车申请
                SaveCoObject(model.ID.Value, checkors, signPersons, interunits);
                //发送消息
                this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName);
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除用车申请
        /// </summary>
        /// <param name="billids">用车申请编号列表</param>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // Removal order: the bills, their comments, each bill's messages and co-object
                // relations, then all check-and-sign records. billids is enumerated several times,
                // so a lazily computed sequence is evaluated again on each pass.
                if (billids != null)
                {
                    //删除用车申请
                    this.DAL.Delete(billids);
                    //删除批注
                    new CommentManager().Remove(CrmBizObjectType.CarUseApplyBill, billids);
                    //删除提醒消息
                    MessageManager msgMgr = new MessageManager();
                    ZalvoLio.DAL.BasicObjectManagerDAL basicMgr = new ZalvoLio.DAL.BasicObjectManagerDAL();
                    // Messages and relations are removed one bill at a time, both keyed by the
                    // bill id as text.
                    foreach (var id in billids)
                    {
                        msgMgr.Remove(MessageSourceType.CarUseApplyBill, id.ToString());
                        // Called with only the direction, the bill type and the id, unlike the
                        // InterUnit-only delete in SaveCoObject.
                        basicMgr.DeleteBatchCoObjectRelation(CoObjectDirection.AToB,CrmBizObjectType.CarUseApplyBill, id.ToString());
                    }
                    //删除会签信息
                    CheckAndSignManager casMgr = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, "");
                    // The manager's own id is empty here; the ids to clear are passed to RemoveAll
                    // as strings.
                    casMgr.RemoveAll(billids.Select(id => id.ToString()));
                }
                else
                {
                    // ArgumentNullException is not a custom exception, so the generic catch logs
                    // it and the caller receives a ProgramException instead.
                    throw new ArgumentNullException("billids");
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 归还车辆
        /// </summary>
        /// <param name="billid">单据编号</param>
        /// <param name="ActualReturnDate">实际归还时间</param>
        /// <param name="ActualDistance">实际行驶公里数</param>
        public void ReturnBack(int billid, DateTime ActualReturnDate, decimal ActualDistance)
        {
            try
            {
                // A missing bill is a business error. The only rule checked is that the recorded
                // start of use is not in the future; for example, a bill starting tomorrow at
                // 10:00 cannot be returned today.
                DataRow row = this.DAL.SelectBill(billid);
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.CarUseApplyBill_NotFind);
                }

                CarUseApplyBill model = new CarUseApplyBill(row);
                // A bill with no start date skips the time rule, and ActualReturnDate and
                // ActualDistance go to the DAL without any check here.
                if (model.StartUseDate != null)
                {
                    if (model.StartUseDate.Value > DateTime.Now)
                    {
                        throw new BusinessException("还未到车辆使用时间，不能归还车辆。");
                    }
                }
                this.DAL.ReturnBack(billid, ActualReturnDate, ActualDistance);
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据指定数据区间和过滤条件获取用车申请列表
        /// </summary>
        /// <param name="range">数据区间</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>返回满足给定数据区间及过滤条件的用车申请</returns>
        public ListAndTotalCount<CarUseApplyBill> GetBillList(ListDataRange range, CarUseApplyBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                ListAndTotalCount<CarUseApplyBill> billList = new ListAndTotalCount<CarUseApplyBill>();
                DataTable dataTable = this.DAL.SelectBillList(range, filter, operatorTypeID);
                // The total comes from filter.TotalCount as it stands after SelectBillList runs,
                // not from the row count; a total of 0 returns an empty list even if the table
                // holds rows.
                billList.TotalCount = filter.TotalCount;
                if (billList.TotalCount > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Each row is mapped by the CarUseApplyBill(DataRow) constructor, the same
                        // mapping GetBillInfo and ReturnBack use.
                        CarUseApplyBill model = new CarUseApplyBill(row);
                        billList.List.Add(model);
                    }
                }
                return billList;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据指定编号获取用车申请详细
        /// </summary>
        /// <param name="billid">编号</param>
        /// <returns>返回用车申请</returns>
        public CarUseApplyBill GetBillInfo(int billid)
        {
            try
            {
                // Most other methods load bills through here; a missing row becomes a business
                // error, so callers never get null back.
                DataRow row = this.DAL.SelectBill(billid);
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.CarUseApplyBill_NotFind);
                }
                CarUseApplyBill model = new CarUseApplyBill(row);
                return model;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void Cancel(int billid, string remark)
        {
            // Passes straight to the DAL with no validation, no message and no try/catch, so DAL
            // exceptions reach the caller without the logging and wrapping used elsewhere.
            this.DAL.Cancel(billid, remark);

        }
        #endregion

        public void SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string operatorTypeID, string operatorName)
        {
            try
            {
                // Reloads the bill so the texts use the stored subject, creator and applicant;
                // earlier reminders for this bill are removed first, so an edit sends a fresh set
                // instead of adding to the old ones.
                CarUseApplyBill bill = this.GetBillInfo(billid);
                MessageManager msgMgr = new MessageManager();
                //删除原有提醒消息
                msgMgr.Remove(MessageSourceType.CarUseApplyBill, bill.ID.ToString());

                StringBuilder sendMsg = new StringBuilder();
                // One message object is reused for up to three sends; only Content changes between
                // them, and each send is made before the next overwrite.
                CrmImMessageInfo message = new CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = operatorName,
                    SenderTypeID = operatorTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.CarUseApplyBill,
                    SourceTypeID = bill.ID.ToString()
                };
                //审批消息提醒
                if (checkors != null && checkors.Count > 0)
                {
                    // The text holds the subject, the submitter and the current time as yyyy-MM-dd
                    // HH:mm:ss, followed by a RESLINK token carrying the bill id and the numeric
                    // bill type.
                    sendMsg.AppendFormat("请审批车辆申请：【申请主题】{0}", bill.Subject);
                    sendMsg.AppendFormat("【提交人】{0}", operatorName);
                    sendMsg.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sendMsg.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                    message.Content = sendMsg.ToString();
                    msgMgr.SendWithoutException(message, checkors, false,false);
                }

                //签收消息提醒
                if (signPersons != null && signPersons.Count > 0)
                {
                    // The builder is cleared so the sign text does not follow the check text; the
                    // check block runs first and starts from an empty builder.
                    sendMsg.Clear();
                    sendMsg.AppendFormat("请签收车辆申请：【申请主题】{0}", bill.Subject);
                    sendMsg.AppendFormat("【提交人】{0}", operatorName);
                    sendMsg.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sendMsg.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                    message.Content = sendMsg.ToString();
                    msgMgr.SendWithoutException(message, signPersons, false,false);
                }

                //消息通知申请人
                if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.CreatorTypeID != bill.ApplicantTypeID)
                {
                    // The applicant is told only when set and different from the creator, as when
                    // one employee files a bill for another; this text is built with
                    // string.Format, not the shared builder.
                    message.Content = string.Format("“{0}”将车辆申请单“{1}”的申请人指定为您。『[RESLINK:查看详情|{2}|{3}]』",
                        operatorName, bill.Subject, bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                    msgMgr.SendWithoutException(message, new List<string>() { bill.ApplicantTypeID },false,false);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region IComment 成员

        /// <summary>
        /// 发送提醒与消息
        /// </summary>
        /// <param name="cobjectId">对象编号</param>
        public void AfterAddComnentSendMsg(string cobjectId, string commentContent, string creatorTypeID, string creatorName)
        {
            try
            {
                int billId;
                // A cobjectId that is not an integer sends nothing and raises no error.
                if (int.TryParse(cobjectId, out billId))
                {
                    CarUseApplyBill bill = this.GetBillInfo(billId);
                    // The text names the commenter, the subject and the comment content, followed
                    // by the same RESLINK token used in the other messages.
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        SenderName = creatorName,
                        SenderTypeID = creatorTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = cobjectId,
                        Content = string.Format("{0}为主题为【{1}】的办车辆申请添加了新的批注【{2}】。『[RESLINK:查看详情|{3}|{4}]』",
                            creatorName.Replace(@"\r\n", "<br/>"), bill.Subject, commentContent, bill.ID, (int)CrmBizObjectType.CarUseApplyBill)
                    };
                    // Receivers start with the creator, then the applicant when set and different
                    // from the creator.
                    List<string> msgReceivers = new List<string>() { bill.CreatorTypeID };
                    if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        msgReceivers.Add(bill.ApplicantTypeID);
                    }
                    //添加审批人员，签收人员 对当前评论者可以看到，对操作人员则不显示
                    CheckAndSignManager casmManager = new CheckAndSignManager(CrmBizObjectType.CarUseApplyBill, billId.ToString());
                    // casList and either of its two lists may be null; those cases simply add no
                    // receivers.
                    CoCheckAndSignList casList = casmManager.GetEmployeeList();
                    if (casList != null)
                    {
                        if (casList.CoCheckList != null && casList.CoCheckList.Count > 0)
                        {
                            // Check and sign persons are added unless they are the creator or the
                            // applicant, which keeps those two from being listed twice.
                            msgReceivers.AddRange(
                                casList.CoCheckList.Where(
                                    item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(
                                        item => item.EmplyeeTypeID));
                        }

                        if (casList.CoSignList != null && casList.CoSignList.Count > 0)
                        {
                            msgReceivers.AddRange(
                                casList.CoSignList.Where(
                                    item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item=>item.EmplyeeTypeID));
                        }
                    }


                    MessageManager msgMgr = new MessageManager();
                    msgMgr.SendWithoutException(message, msgReceivers,false,false);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region IResourceCheck 成员
        /// <summary>
        /// 会审人员全部会审通过之后回调，在此事务中，当前usertypeid需要出具最终结论
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {

        }

        /// <summary>
        /// 会审批注完成后的消息提醒
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="currentUserTypeID"></param>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                // A blank typeID throws ArgumentNullException, which the generic catch logs and
                // turns into a ProgramException; a non-numeric id sends nothing.
                if (string.IsNullOrWhiteSpace(typeID) == false)
                {
                    int billId;
                    if (int.TryParse(typeID, out billId))
                    {
                        CarUseApplyBill bill = this.GetBillInfo(billId);
                        CrmImMessageInfo message = new CrmImMessageInfo
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarUseApplyBill,
                            SourceTypeID = typeID
                        };
                        StringBuilder msg = new StringBuilder(512);
                        // Every message starts with the actor's name. For Checking with an
                        // empty comment only the name and the link remain.
                        msg.Append(currentUserName);
                        //触发动作类型为同意审批、否决审批、添加批注
                        if (state == CheckActionType.Agree)
                        {
                            // With a non-blank comment the sentence gains a clause quoting it; a
                            // blank or whitespace comment drops the clause. Refuse below builds
                            // the same shape.
                            msg.AppendFormat("已同意主题为【{0}】的车辆申请{1}。",
                                bill.Subject,
                                string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Refuse)
                        {
                            msg.AppendFormat("已否决主题为【{0}】的车辆申请{1}。",
                        bill.Subject,
                        string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Checking)
                        {
                            if (string.IsNullOrWhiteSpace(comment) == false)
                            {
                                msg.AppendFormat("为主题为【{0}】的车辆申请添加了审批批注【{1}】。",
                              bill.Subject, comment);
                            }
                        }
                        // The link is appended for every state; a state other than the three
                        // handled above yields just the actor's name followed by the link.
                        msg.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                        message.Content = msg.ToString();

                        //消息提醒的接收者
                        List<string> msgReceivers = new List<string>() { bill.CreatorTypeID };
                        // Only the creator and a distinct, non-blank applicant are notified of
                        // check actions; check and sign persons are not added here.
                        if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            msgReceivers.Add(bill.ApplicantTypeID);
                        }
                        //发送消息
                        MessageManager messageMgr = new MessageManager();
                        messageMgr.SendWithoutException(message, msgReceivers, false, false);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 会审人员全部会审通过后的消息提醒
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        /// <param name="currentUserName"></param>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                // Same parsing rules as CheckAfterSendMsg: a blank id throws, a non-numeric id
                // sends nothing.
                if (string.IsNullOrWhiteSpace(typeID) == false)
                {
                    int billId;
                    if (int.TryParse(typeID, out billId))
                    {
                        CarUseApplyBill bill = this.GetBillInfo(billId);
                        // A fixed text reports that all checks passed; receivers are built the
                        // same way as in the other callbacks.
                        CrmImMessageInfo message = new CrmImMessageInfo
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarUseApplyBill,
                            SourceTypeID = typeID,
                            Content = string.Format("主题为【{0}】的车辆申请已全部审批通过。『[RESLINK:查看详情|{1}|{2}]』",
                            bill.Subject, bill.ID, (int)CrmBizObjectType.CarUseApplyBill)
                        };

                        //消息提醒的接收者
                        List<string> msgReceivers = new List<string>() { bill.CreatorTypeID };
                        if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            msgReceivers.Add(bill.ApplicantTypeID);
                        }
                        //发送消息
                        MessageManager messageMgr = new MessageManager();
                        messageMgr.SendWithoutException(message, msgReceivers, false, false);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新会审结果
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran,string typeID, CheckStateType state)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(typeID) == false)
                {
                    int billId;
                    if (int.TryParse(typeID, out billId))
                    {
                        // Before the state is written, the bill's car must still exist and be free
                        // for its start and predicted return times; these checks run for every
                        // state passed in, so a conflict blocks recording even a refusal.
                        CarUseApplyBill bill = this.GetBillInfo(billId);
                        string result = string.Empty;
                        CarManager carMgr = new CarManager();
                        if (!carMgr.IsExist(bill.CarID))
                        {
                            throw new BusinessException(UILang.OA.Car_CarInfoExists);
                        }

                        // Both dates must be set here, since .Value on a null date throws
                        // InvalidOperationException and the caller gets a ProgramException; on
                        // failure TryUseTime fills result with the reason used in the
                        // BusinessException.
                        if (!carMgr.TryUseTime(bill.CarID, bill.StartUseDate.Value, bill.PredictReturnDate.Value, out result))
                        {
                            throw new BusinessException(result);
                        }
                        // The state is written within the caller's transaction, so a rollback
                        // there discards it.
                        this.DAL.UpdateCheckState(tran, billId, state);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region IResourceSign 成员
        /// <summary>
        /// 签收人员全部签收通过之后回调，在此事务中，当前usertypeid需要出具最终结论
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {

        }

        /// <summary>
        /// 签收批注完成后的消息提醒
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="currentUserTypeID"></param>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int billId;
                // Unlike the check callbacks there is no blank test: a null, blank or non-numeric
                // typeID fails TryParse and nothing is sent.
                if (int.TryParse(typeID, out billId))
                {
                    CarUseApplyBill bill = this.GetBillInfo(billId);
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = typeID
                    };
                    StringBuilder msg = new StringBuilder();
                    msg.Append(currentUserName);
                    //触发动作类型为同意签收、添加批注
                    if (state == SignActionType.Signed)
                    {
                        // Signed gives the signed sentence, with the comment clause when the
                        // comment is not blank; any other state counts as a sign comment, and with
                        // a blank comment only the name and the link remain.
                        msg.AppendFormat("已签收了主题为【{0}】的车辆申请{1}。",
                            bill.Subject,
                            string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(comment) == false)
                        {
                            msg.AppendFormat("为主题为【{0}】的车辆申请添加了签收批注【{1}】。",
                          bill.Subject, comment);
                        }
                    }
                    msg.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarUseApplyBill);
                    message.Content = msg.ToString();

                    //消息提醒的接收者
                    List<string> msgReceivers = new List<string>() { bill.CreatorTypeID };
                    // As with check actions, only the creator and a distinct, non-blank applicant
                    // receive sign reminders.
                    if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        msgReceivers.Add(bill.ApplicantTypeID);
                    }
                    //发送消息
                    MessageManager messageMgr = new MessageManager();
                    messageMgr.SendWithoutException(message, msgReceivers,false,false);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 签收人员全部签收通过后的消息提醒
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        /// <param name="currentUserName"></param>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int billId;
                // A null or non-numeric typeID silently sends nothing; otherwise the creator and a
                // distinct applicant are told that every sign has passed.
                if (int.TryParse(typeID, out billId))
                {
                    CarUseApplyBill bill = this.GetBillInfo(billId);
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarUseApplyBill,
                        SourceTypeID = typeID,
                        Content = string.Format("主题为【{0}】的车辆申请已全部签收通过。『[RESLINK:查看详情|{1}|{2}]』",
                        bill.Subject, bill.ID, (int)CrmBizObjectType.CarUseApplyBill)
                    };
                    //消息提醒的接收者
                    List<string> msgReceivers = new List<string>() { bill.CreatorTypeID };
                    if (string.IsNullOrWhiteSpace(bill.ApplicantTypeID) == false && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        msgReceivers.Add(bill.ApplicantTypeID);
                    }
                    //发送消息
                    MessageManager messageMgr = new MessageManager();

                    messageMgr.SendWithoutException(message, msgReceivers,false,false);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion


        private void ValidateModel(CarUseApplyBill model)
        {
            // Shared by Add and Edit, and every failure throws before anything is written: a null
            // model gives ArgumentNullException, a blank subject or an unknown car gives a
            // business error.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (string.IsNullOrWhiteSpace(model.Subject))
            {
                throw new BusinessException(UILang.OA.CarUseApplyBill_SubjectIsEmpty);
            }

            //检查该车辆是否存在
            CarManager carMgr = new CarManager();
            if (carMgr.IsExist(model.CarID) == false)
            {
                throw new BusinessException(UILang.OA.Car_CarInfoExists);
            }

            //开始时间和结束时间不能相等
            if (model.StartUseDate == model.PredictReturnDate)
            {
                // The == comparison is on nullable dates, so two null dates also count as equal
                // and are refused here.
                throw new BusinessException( "车辆开始使用时间不能等于车辆结束使用时间。");
            }

            // result receives TryUseTime's reason text whenever the car is not free for the asked
            // period.
            string result = "";
            //新增申请
            if (model.ID == null)
            {
                //车辆开始时间小于当前时间
                if (model.StartUseDate.Value < DateTime.Now)
                {
                    throw new BusinessException("使用时间不能早于当前时间。");
                }
                // A new bill must start no earlier than now and must fit the car's free time as
                // decided by CarManager.TryUseTime.
                if (!carMgr.TryUseTime(model.CarID, model.StartUseDate.Value, model.PredictReturnDate.Value, out result))
                {
                    throw new BusinessException(result);
                }
            }
            else
            {
                //先根据编号取得用车
                CarUseApplyBill carmodel = GetBillInfo(model.ID.Value);
                //开始时间或结束时间发生变化
                if (!(model.StartUseDate == carmodel.StartUseDate && model.PredictReturnDate == carmodel.PredictReturnDate))
                {
                    //车辆开始时间小于当前时间
                    if (model.StartUseDate.Value < DateTime.Now)
                    {
                        throw new BusinessException("使用时间不能早于当前时间。");
                    }
                    // This branch is reached only when either date differs from the stored bill;
                    // an id with no stored bill already fails in GetBillInfo. For example, editing
                    // just the subject of a bill whose start has passed keeps both dates equal, so
                    // neither the past-start rule nor the availability check runs and the edit is
                    // accepted.
                    if (!carMgr.TryUseTime(model.CarID, model.StartUseDate.Value, model.PredictReturnDate.Value, out result))
                    {
                        throw new BusinessException(result);
                    }
                }
            }
        }
    }
}
