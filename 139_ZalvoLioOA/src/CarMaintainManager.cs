/*
 * Handles car inspection and repair bills: it validates and saves them, deletes them along with
 * their approval, comment and message records, and lists and loads them. It also marks bills
 * complete or cancelled and reacts to approval and sign-off events. Add and Edit run
 * ValidateModel, write through the DAL, store the approver and signer lists through SaveCoObject,
 * and then call SendCheckAndSignMsg, which reloads the saved bill to build its notices. The
 * approval framework calls the interface methods with the bill ID as a string. Several of those
 * throw on a blank ID, and all of them skip their work when the ID is not an integer. Most public
 * methods pass CrmCustomException through unchanged, and they log any other exception before
 * rethrowing it as a ProgramException that carries only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZalvoLio.Comment;

using IComment = ZalvoLio.Comment.IComment;
namespace ZalvoLio.OA
{
    /// <summary>
    /// 车辆年检/维修业务类
    /// </summary>
    public class CarMaintainManager : CheckAndSign.IResourceCheck, CheckAndSign.IResourceSign, IComment
    {
        /// <summary>
        /// One data-access object per manager instance. It is created in the constructor and used
        /// by every method here that reads or writes bills.
        /// </summary>
        private CarMaintainManageDAL DAL;

        /// <summary>
        /// 构造
        /// </summary>
        public CarMaintainManager()
        {
            DAL = new CarMaintainManageDAL();
        }

        #region 私有方法

        /// <summary>
        /// 验证对象有效性，如果无效，抛出异常
        /// </summary>
        /// <param name="model">对象</param>
        /// <exception cref="System.ArgumentNullException">model为null</exception>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        private void ValidateModel(CarMaintainBill model, bool ischeck)
        {
            // ischeck selects the rule set. False is the save path used by Add and Edit, which
            // also rejects start dates in the past. True is the approval path used by
            // UpdateCheckState, which only checks again that the car's time slot can be used.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // A single CarManager serves both the existence check and the time-slot checks below.
            CarManager carManager = new CarManager();
            // An unknown CarID fails here, before any date rule is looked at.
            if (!carManager.IsExist(model.CarID))
            {
                throw new BusinessException(UILang.OA.Car_CarInfoExists);
            }

            // The dates are compared as nullable values, so two nulls count as equal and are
            // rejected as well. A start and end that match to the tick are refused, while a
            // one-minute span passes.
            if (model.MaintainStartDate == model.MaintainEndDate)
            {
                throw new BusinessException("维修开始时间不能等于维修结束时间。");
            }

            if (!ischeck)
            {
                string msg = "";
                // A null ID marks a bill not yet saved, which is the case Add relies on. A bill
                // that already has an ID goes to the else branch and is compared with its stored
                // copy.
                if (model.ID == null)
                {
                    //检查维修开始时间是否早于当前时间
                    if (model.MaintainStartDate < DateTime.Now)
                    {
                        if (model.MaintainType == CarMaintainType.Maintain)
                            throw new BusinessException("维修日期不能早于当前时间。");
                        else
                            throw new BusinessException("年检日期不能早于当前时间。");
                    }

                    // TryUseTime returns false with a reason in msg when the car cannot be booked
                    // for the span, and that reason becomes the error text. Both dates must hold
                    // values by this point, because .Value is read.
                    if (!carManager.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out msg))
                    {
                        throw new BusinessException(msg);
                    }
                }
                else
                {
                    //只有在日期变了的情况下才验证 维修开始时间
                    CarMaintainBill oldBill = GetBillInfo(model.ID.Value);

                    // The stored bill comes from GetBillInfo, which throws when the ID has no row.
                    // The past-date and time-slot rules run again only when either date differs
                    // from the stored one. A bill whose start has already passed can therefore
                    // still be edited, as long as its dates stay the same.
                    if (!(oldBill.MaintainStartDate == model.MaintainStartDate
                       && oldBill.MaintainEndDate == model.MaintainEndDate))
                    {
                        if (model.MaintainStartDate.Value < DateTime.Now)
                        {
                            if (model.MaintainType == CarMaintainType.Maintain)
                                throw new BusinessException("维修日期不能早于当前时间。");
                            else
                                throw new BusinessException("年检日期不能早于当前时间。");
                        }

                        if (!carManager.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out msg))
                        {
                            throw new BusinessException(msg);
                        }
                    }
                }
            }
            else
            {
                string checkMsg = "";
                // On the approval path the past-date rule is skipped. A bill approved after its
                // start time still passes, as long as the car's slot can be used.
                if (!carManager.TryUseTime(model.CarID, model.MaintainStartDate.Value, model.MaintainEndDate.Value, out checkMsg))
                {
                    throw new BusinessException(checkMsg);
                }
            }
        }
        #endregion

        #region IResourceEwordsCheck 成员

        /// <summary>
        /// 保存审批对象
        /// </summary>
        /// <param name="billid">单据ID</param>
        /// <param name="checkors">审批人列表,如果审批人是部门审批,为“Department\ ID”,如果审批人是角色审批,为“Role\ID”</param>
        /// <param name="signPersons">签收人列表,如果签收人是角色签收,为“Role\ID”</param>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        public void SaveCoObject(int billid, List<string> checkors, List<string> signPersons)
        {
            try
            {
                // The bill ID is passed in its string form as the object key, and both the
                // approver list and the signer list go to Save in one call.
                new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, billid.ToString()).Save(checkors, signPersons);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any exception outside the custom hierarchy is logged in full, including its
                // stack trace. It is then replaced by a ProgramException holding only its message,
                // so the trace survives only in the log. The same pattern repeats in most methods
                // below.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 车辆年检/维修申请单的增、删、改

        /// <summary>
        /// 新建车辆年检/维修申请单信息
        /// </summary>
        /// <param name="model">车辆年检/维修申请单信息对象</param>
        /// <param name="checkors">审批人列表</param>
        /// <param name="signPersons">签收人列表</param>
        /// <param name="operatorName">操作员姓名</param>
        /// <param name="operatorTypeID">操作员资源类型ID</param>
        /// <returns>返回申请单ID</returns>
        /// <exception cref="System.ArgumentNullException">model为null</exception>
        /// <exception cref="ZalvoLio.Common.Exception.CrmDBIntegrityException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        public int Add(CarMaintainBill model, List<string> checkors, List<string> signPersons, string operatorName, string operatorTypeID)
        {
            try
            {
                // In trial mode the count is checked before anything else. With 99 stored bills
                // one more may be added; at 100 the add is refused.
                if(ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer&&DAL.SelectCarMaintainTotal()>=100)//最大存储100条年检/维修信息
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "年检/维修", 100));
                }
                
                // Validation runs before any write, so a failing rule leaves the bill table, the
                // approver links and the messages untouched.
                ValidateModel(model, false);
                //保存
                DAL.InsertOrUpdate(model);
                //更新申请单与审批人、签收人的对应关系
                SaveCoObject(model.ID.Value, checkors, signPersons);
                //发送消息
                SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName);
                // The ID was null when the bill was validated and is read with .Value after
                // InsertOrUpdate, so this path depends on the insert filling the new ID into the
                // same model object.
                return model.ID.Value;
            }
            catch (CrmCustomException)
            {
                // The System.ArgumentNullException thrown for a null model cannot be a
                // CrmCustomException. It therefore reaches the general handler and leaves as a
                // ProgramException.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑车辆年检/维修申请单信息
        /// </summary>
        /// <param name="model">车辆年检/维修申请单信息对象</param>
        /// <param name="checkors">审批人列表</param>
        /// <param name="signPersons">签收人列表</param>
        /// <param name="operatorName">操作员姓名</param>
        /// <param name="operatorTypeID">操作员资源类型ID</param>
        /// <exception cref="System.ArgumentNullException">model为null</exception>
        /// <exception cref="ZalvoLio.Common.Exception.CrmDBIntegrityException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        public void Edit(CarMaintainBill model, List<string> checkors, List<string> signPersons, string operatorName, string operatorTypeID)
        {
            // The order matches Add but has no trial limit: validate, save, replace the approver
            // and signer links, then resend the notices. A model whose ID is still null is checked
            // by the new-bill rules.
            try
            {
                //验证对象是否合法
                ValidateModel(model, false);
                //保存
                DAL.InsertOrUpdate(model);
                //更改申请单与审批人、签收人的对应关系
                SaveCoObject(model.ID.Value, checkors, signPersons);
                //发送消息
                SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, operatorTypeID, operatorName);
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
        /// 删除申请单
        /// </summary>
        /// <param name="billids">申请单ID集合</param>
        /// <exception cref="System.ArgumentNullException">billids为null或集合中没有含有任何元素的情况。</exception>
        /// <exception cref="ZalvoLio.Common.Exception.CrmDBIntegrityException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // Count() enumerates billids once here, and Delete, the Select and the loop
                // enumerate it again, so a lazily built sequence runs several times.
                if (billids != null && billids.Count() > 0)
                {
                    // Bill rows are deleted first. Then the check-and-sign records for all IDs go
                    // in one call, and each bill's comments and messages are removed one ID at a
                    // time.
                    DAL.Delete(billids);
                    //删除审批人
                    new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, "").RemoveAll(billids.Select(id => id.ToString()));
                    MessageManager messageManager = new MessageManager();
                    CommentManager commentManager = new CommentManager();
                    foreach (int id in billids)
                    {
                        commentManager.Remove(CrmBizObjectType.CarMaintainBill, id.ToString());
                        //删除消息关系
                        messageManager.Remove(MessageSourceType.CarMaintainBill, id.ToString());
                    }
                }
                else
                {
                    // Null or empty input ends here. Being a System exception, it is logged and
                    // rethrown as a ProgramException by the general handler.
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
        #endregion


        #region

        /// <summary>
        /// 获取车辆年检/维修申请单信息列表
        /// </summary>
        /// <param name="range">范围</param>
        /// <param name="filter">车辆年检/维修申请单过滤器</param>
        /// <returns>申请单信息列表及总记录数</returns>
        /// <exception cref="System.ArgumentNullException">range为null的情况。</exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        public ListAndTotalCount<CarMaintainBill> GetBillList(ListDataRange range, CarMaintainBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                ListAndTotalCount<CarMaintainBill> result = new ListAndTotalCount<CarMaintainBill>();
                // The total is read from filter.TotalCount after the select rather than counted
                // from dt, so the select has to run first for the total to belong to this query.
                DataTable dt = DAL.SelectBillList(range, filter, operatorTypeID);
                result.TotalCount = filter.TotalCount;
                // When the total is zero, any rows in dt are ignored and an empty list is returned
                // with TotalCount 0.
                if (result.TotalCount > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.List.Add(new CarMaintainBill(dr));
                    }
                }
                return result;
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
        /// 获取车辆年检/维修申请单信息
        /// </summary>
        /// <param name="billid">车辆年检/维修申请单ID</param>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        /// <returns></returns>
        public CarMaintainBill GetBillInfo(int billid)
        {
            try
            {
                DataRow dr = DAL.SelectBill(billid);
                // A missing row is reported as a BusinessException instead of a null return, so
                // callers can use the result without checking for null.
                if (dr == null)
                {
                    throw new BusinessException(UILang.OA.CarMaintainBill_NotFind);
                }
                else return new CarMaintainBill(dr);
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
        /// 年检/维修设置完成
        /// </summary>
        /// <param name="billid">申请单ID</param>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException"></exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException"></exception>
        public void SetComplete(int billid, DateTime completeDate)
        {
            try
            {
                // The row is read directly rather than through GetBillInfo, but a missing bill is
                // reported with the same message.
                DataRow retRow = DAL.SelectBill(billid);
                if (retRow == null)
                {
                    throw new BusinessException(UILang.OA.CarMaintainBill_NotFind);
                }
                CarMaintainBill bill = new CarMaintainBill(retRow);
                // A bill with no start date skips the timing rule. Otherwise the start must not
                // lie in the future: a bill starting tomorrow is refused today, while one that
                // started an hour ago is accepted.
                if (bill.MaintainStartDate != null)
                {
                    if (bill.MaintainStartDate.Value > DateTime.Now)
                        throw new BusinessException("还未到" + bill.MaintainTypeName + "时间，不能设置完成。");
                }

                // completeDate is stored as given. It is not compared with the bill's dates or
                // with the current time.
                DAL.SetComplete(billid, completeDate);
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

        public void Cancel(int billid, string remark)
        {
            // Cancel goes straight to the DAL, with no existence check and no exception wrapping,
            // so DAL errors reach the caller as they were thrown.
            DAL.Cancel(billid, remark);
        }

        #endregion
        #region
        /// <summary>
        /// Rebuilds every notice for a bill. Earlier messages tied to the bill are removed, then up
        /// to three groups are sent using one message object whose Content is overwritten before
        /// each send. The bill is reloaded by ID, so the plate number, subject and hand person come
        /// from what was saved rather than from the caller's model.
        /// </summary>
        public void SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string operatorTypeID, string operatorName)
        {
            try
            {
                CarMaintainBill model = GetBillInfo(billid);
                MessageManager messageManager = new MessageManager();
                // Removing first means an edit replaces the earlier notices instead of adding more
                // beside them.
                messageManager.Remove(MessageSourceType.CarMaintainBill, model.ID.ToString());
                StringBuilder sb = new StringBuilder();
                // Sender, start time, read flag and source fields are set once and shared by every
                // send below.
                CrmImMessageInfo msg = new CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = operatorName,
                    SenderTypeID = operatorTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                    SourceTypeID = model.ID.ToString()//车辆年检/维修单ID
                };
                //审批消息
                if (checkors != null && checkors.Count > 0)
                {
                    
                    // The approval request goes out only when the approver list has entries. The
                    // closing link token carries the bill ID and the numeric object type.
                    sb.AppendFormat("请审批车辆年检/维修：【车辆】{0}", model.CarPlateNumber);
                    sb.AppendFormat("【提交人】{0}", operatorName);
                    sb.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", model.ID, (int)CrmBizObjectType.CarMaintainBill);
                    msg.Content = sb.ToString();
                    messageManager.SendWithoutException(msg, checkors, false);
                }
                //签收消息
                if (signPersons != null && signPersons.Count > 0)
                {
                    // The builder still holds the approval text, so clearing it keeps that text
                    // out of the sign-off request.
                    sb.Clear();

                    sb.AppendFormat("请签收车辆年检/维修：【车辆】{0}", model.CarPlateNumber);
                    sb.AppendFormat("【提交人】{0}", operatorName);
                    sb.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", model.ID, (int)CrmBizObjectType.CarMaintainBill);
                    msg.Content = sb.ToString();
                    messageManager.SendWithoutException(msg, signPersons, false);
                }

                //经手人
                if (!string.IsNullOrWhiteSpace(model.HandPersonTypeID) && model.CreatorTypeID != model.HandPersonTypeID)
                {
                    // The hand person is told only when one is set and differs from the creator.
                    // The sender shown is the operator, who need not be the creator.
                    msg.Content = string.Format("“{0}”将您指定为“{1}”的经手人。『[RESLINK:查看详情|{2}|{3}]』", operatorName, model.Subject, model.ID, (int)CrmBizObjectType.CarMaintainBill);
                    messageManager.SendWithoutException(msg, new List<string>() { model.HandPersonTypeID }, false);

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
        public void SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons)
        { }
        /// <summary>
        /// Parses the commented object's ID; a value that is not an integer means no message is
        /// sent. The bill is loaded for its plate number and the people to notify, so an ID with no
        /// bill throws before anything is sent. The Replace on creatorName swaps the literal four
        /// characters backslash, r, backslash, n for a line-break tag, while commentContent is
        /// inserted as given.
        /// </summary>
        public void AfterAddComnentSendMsg(string cobjectId, string commentContent, string creatorTypeID, string creatorName)
        {
            try
            {
                int id = 0;
                //验证ID格式
                if (int.TryParse(cobjectId, out id))
                {
                    CarMaintainBill bill = GetBillInfo(id);
                    //发送消息到创建人、签收人和审批人
                    CrmImMessageInfo model = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = creatorName, //消息发送者姓名
                        SenderTypeID = creatorTypeID,//消息发送者资源类型ID
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                        SourceTypeID = cobjectId,
                        Content = string.Format("{0}为车牌号为【{1}】的车辆年检/维修添加了新的批注【{2}】。『[RESLINK:查看详情|{3}|{4}]』", creatorName.Replace("\\r\\n", "<br/>"), bill.CarPlateNumber, commentContent, bill.ID, (int)CrmBizObjectType.CarMaintainBill),
                    };

                    //消息接收者

                    List<string> employees = new List<string>() { bill.CreatorTypeID };
                    // Recipients start with the creator, and the hand person is added only when
                    // set and different, so the creator is not listed twice for that reason.
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        employees.Add(bill.HandPersonTypeID);
                    }
                    // Approvers and then signers are appended, leaving out anyone equal to the
                    // creator or the hand person. No Distinct is applied, so a person on both
                    // lists is added once for each list. When HandPersonTypeID is null, the filter
                    // removes only matches with the creator.
                    CoCheckAndSignList extendInfo = new CheckAndSignManager(CrmBizObjectType.CarMaintainBill, id.ToString()).GetEmployeeList();
                    // The returned object may be null, and either of its lists may be null or
                    // empty. Each of these cases simply adds nobody.
                    if (extendInfo != null)
                    {
                        if (extendInfo.CoCheckList != null && extendInfo.CoCheckList.Count > 0)
                            employees.AddRange(extendInfo.CoCheckList.Where(item =>
                                item.EmplyeeTypeID != bill.CreatorTypeID
                                && item.EmplyeeTypeID != bill.HandPersonTypeID)
                                .Select(item => item.EmplyeeTypeID));
                        if (extendInfo.CoSignList != null && extendInfo.CoSignList.Count > 0)
                            employees.AddRange(extendInfo.CoSignList.Where(item =>
                                item.EmplyeeTypeID != bill.CreatorTypeID
                                && item.EmplyeeTypeID != bill.HandPersonTypeID)
                                .Select(item => item.EmplyeeTypeID));
                    }
                    new MessageManager().SendWithoutException(model, employees, false);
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
        /// Runs inside the approval framework's transaction. A blank typeID throws, a non-integer
        /// one is ignored, and for an integer one the car state is updated through tran, so that
        /// change commits or rolls back with the approval itself.
        /// </summary>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    //验证ID格式
                    if (int.TryParse(typeID, out id))
                    {
                        DAL.UpdateCarState(tran,id);
                    }
                }
                else
                {
                    // Being a System exception, this ends up as a ProgramException through the
                    // general handler.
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
        /// Notifies only the creator and, if different, the hand person about one approver's
        /// action; other approvers and signers are not told. A blank typeID throws, and a
        /// non-integer one sends nothing.
        /// </summary>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    //验证ID格式
                    if (int.TryParse(typeID, out id))
                    {
                        CarMaintainBill bill = GetBillInfo(id);
                        //发送消息到创建人和经手人
                        CrmImMessageInfo model = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName, //消息发送者姓名
                            SenderTypeID = currentUserTypeID,//消息发送者资源类型ID
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                            SourceTypeID = typeID,
                        };
                        // 512 is only the starting capacity; the builder grows when the plate
                        // number or comment is longer.
                        StringBuilder sb = new StringBuilder(512);
                        sb.Append(currentUserName);
                        // The text starts with the user name, then adds a clause only for Agree,
                        // Refuse, or Checking with a comment. Any other action sends just the
                        // name and the link.
                        if (state == CheckActionType.Agree)
                        {
                            // Example: Agree with a blank comment gives the name, the agreed
                            // clause ending in a full stop, and the link. With a comment, the
                            // comment clause is placed before that full stop.
                            sb.AppendFormat("已同意车牌号为【{0}】的车辆年检/维修{1}。", bill.CarPlateNumber, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Refuse)
                        {
                            sb.AppendFormat("已否决车牌号为【{0}】的车辆年检/维修{1}。", bill.CarPlateNumber, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Checking && !string.IsNullOrWhiteSpace(comment))
                        {
                            sb.AppendFormat("为车牌号为【{0}】的车辆年检/维修添加了审批批注【{1}】。", bill.CarPlateNumber, comment);
                        }
                        sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarMaintainBill);
                        model.Content = sb.ToString();

                        //消息接收者

                        List<string> employees = new List<string>() { bill.CreatorTypeID };
                        // The hand person is compared with the creator so the creator does not
                        // receive this message twice.
                        if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                        {
                            employees.Add(bill.HandPersonTypeID);
                        }

                        new MessageManager().SendWithoutException(model, employees, false);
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
        /// Sent once all approvals have passed, to the creator and the distinct hand person. It
        /// only sends a message; the car state change happens in AllCheckPassedAfter under the
        /// transaction.
        /// </summary>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    //验证ID格式
                    if (int.TryParse(typeID, out id))
                    {
                        CarMaintainBill bill = GetBillInfo(id);
                        //发送消息到创建人和经手人
                        CrmImMessageInfo model = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.System,
                            SenderName = currentUserName, //消息发送者姓名
                            SenderTypeID = currentUserTypeID,//消息发送者资源类型ID
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                            SourceTypeID = typeID,
                            Content = string.Format("车牌号为【{0}】的车辆年检/维修已全部审批通过。『[RESLINK:查看详情|{1}|{2}]』", bill.CarPlateNumber, bill.ID, (int)CrmBizObjectType.CarMaintainBill)
                        };
                        //消息接收者
                        List<string> employees = new List<string>() { bill.CreatorTypeID };
                        if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                        {
                            employees.Add(bill.HandPersonTypeID);
                        }
                        new MessageManager().SendWithoutException(model, employees, false);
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
        /// Writes the bill's approval state inside tran. Only for CheckPass is the bill first
        /// reloaded and validated again with ischeck true, so a car slot that cannot be used blocks
        /// the pass before the state is written. Any other state is written without checks.
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    //验证ID格式
                    if (int.TryParse(typeID, out id))
                    {
                        if (state == CheckStateType.CheckPass)
                        {
                            // The bill is read with GetBillInfo, which does not take tran, and a
                            // missing bill throws before any state is written.
                            CarMaintainBill model = GetBillInfo(id);
                            ValidateModel(model, true);
                        }

                        // For every integer ID the state is written here, after the pass check
                        // when that check applies.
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
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
        }
        /// <summary>
        /// Unlike the approval handlers, a blank typeID does not throw here: TryParse fails and
        /// nothing is sent.
        /// </summary>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int id = 0;
                //验证ID格式
                if (int.TryParse(typeID, out id))
                {
                    CarMaintainBill bill = GetBillInfo(id);
                    //发送消息到创建人和经手人
                    CrmImMessageInfo model = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = currentUserName, //消息发送者姓名
                        SenderTypeID = currentUserTypeID,//消息发送者资源类型ID
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                        SourceTypeID = typeID,
                    };
                    StringBuilder sb = new StringBuilder();
                    sb.Append(currentUserName);
                    // For any action other than Signed, text is added only when a comment is given.
                    // Otherwise the message holds just the name and the link.
                    if (state == SignActionType.Signed)
                    {
                        // Example: Signed with a comment puts the comment clause between the
                        // plate-number clause and the full stop. Any other action with a blank
                        // comment leaves only the name followed by the link.
                        sb.AppendFormat("已签收了车牌号为【{0}】的车辆年检/维修{1}。", bill.CarPlateNumber, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(comment))
                        {
                            sb.AppendFormat("为车牌号为【{0}】的车辆年检/维修添加了签收批注【{1}】。", bill.CarPlateNumber, comment);
                        }
                    }
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.CarMaintainBill);
                    model.Content = sb.ToString();

                    //消息接收者
                    List<string> employees = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        employees.Add(bill.HandPersonTypeID);
                    }

                    new MessageManager().SendWithoutException(model, employees, false);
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
        /// As in SignAfterSendMsg, a blank or non-integer typeID sends nothing. Otherwise a fixed
        /// text tells the creator and the distinct hand person that every signer has signed.
        /// </summary>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int id = 0;
                //验证ID格式
                if (int.TryParse(typeID, out id))
                {
                    CarMaintainBill bill = GetBillInfo(id);
                    //发送消息到创建人和经手人
                    CrmImMessageInfo model = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        SenderName = currentUserName, //消息发送者姓名
                        SenderTypeID = currentUserTypeID,//消息发送者资源类型ID
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.CarMaintainBill,//车辆年检/维修类型
                        SourceTypeID = typeID,
                        Content = string.Format("车牌号为【{0}】的车辆年检/维修已全部签收通过。『[RESLINK:查看详情|{1}|{2}]』", bill.CarPlateNumber, bill.ID, (int)CrmBizObjectType.CarMaintainBill)
                    };
                    //消息接收者
                    List<string> employees = new List<string>() { bill.CreatorTypeID };
                    // Same recipient rule as the other handlers: the creator, plus the hand person
                    // only when set and different.
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        employees.Add(bill.HandPersonTypeID);
                    }

                    new MessageManager().SendWithoutException(model, employees, false);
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
    }
}
