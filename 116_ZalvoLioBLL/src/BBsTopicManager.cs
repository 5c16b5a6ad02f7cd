/*
 * Business logic for forum topics and their replies: it reads topic lists, single topics,
 * subscriptions and votes through BBsTopicManagerDAL, and handles creating, editing, deleting,
 * flagging, voting and star rating. Most public methods share one error pattern: a
 * CrmCustomException is rethrown as is, and any other exception is written to Logger with
 * UILang.Base.UNKNOWN_ERROR and replaced by a ProgramException carrying the original message and
 * code -1. Add and Edit run in a fixed order: InitTopicInfo normalises the topic, then it is
 * written and logged, form values and votes are saved, recipients are collected and sent an IM
 * message, and a BehindTaskType.IndexCompany task is queued for the topic. CurrentUserInfo from
 * CrmBllBase is read throughout, for its TypeID, Name and IsAdmin, to scope queries, stamp the
 * creator, write integral records and keep the acting user out of default recipient lists.
 */
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 论坛主题的业务类
    /// </summary>
    public class BBsTopicManager : CrmBllBase
    {
        /// <summary>
        /// Shared data-access object, created once in the constructor and used by most methods;
        /// several methods create a fresh BBsTopicManagerDAL for a single call instead.
        /// </summary>
        private BBsTopicManagerDAL DAL;
        public BBsTopicManager()
        {
            // The DAL must exist before any other member is called, since most of them use this
            // field without a null check.
            this.DAL = new BBsTopicManagerDAL();
        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            // Builds the serial number in pieces; the 512 capacity only presizes the buffer,
            // because the result is cut to 30 characters at the end.
            StringBuilder serialNumber = new StringBuilder(512);
            serialNumber.Append("OA-");
            // Takes the last five characters of the current user's TypeID; a TypeID shorter than
            // five characters makes Substring throw ArgumentOutOfRangeException, which bubbles up
            // to the caller's error handling.
            serialNumber.Append(CurrentUserInfo.TypeID.Substring(CurrentUserInfo.TypeID.Length - 5, 5));
            serialNumber.Append("-");
            // The fixed prefix ends here at 19 characters: 'OA-' (3), five ID characters, '-' (1)
            // and the ten-character date.
            serialNumber.Append(DateTime.Now.ToString("yyyy-MM-dd"));
            // Appends the text of a fresh random double, e.g. '0.8264917153...', so that two
            // serials made on the same day by the same user differ.
            serialNumber.Append(new Random().NextDouble().ToString());
            // Keeps exactly 30 characters, which leaves 11 characters of the random text (e.g.
            // '0.826491715'); if the whole string were shorter than 30, Substring would throw.
            return serialNumber.ToString().Substring(0, 30);
        }

        #region 主题的查询

        /// <summary>
        /// 获取主题列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>BbsTopicInfoList</returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicList(BbsSearchFilter filter)
        {
            List<BbsTopicInfo> list;
            DataTable dt;
            try
            {
                list = new List<BbsTopicInfo>();
                // Passes the current user's TypeID and admin flag along with the filter, so the
                // DAL can decide which topics this user may see.
                dt = this.DAL.SelectTopicList(CurrentUserInfo.TypeID,CurrentUserInfo.IsAdmin,filter);

                // Each returned row becomes one BbsTopicInfo, in the order the DAL returned them.
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsTopicInfo(row));
                }

                // The total is read from the RecordCount column of the first row, which must
                // repeat the full match count on every paged row (e.g. 137 while the page holds
                // 20). It falls back to 0 when the table is empty or has no such column.
                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")) ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                // Custom exceptions already carry a user-facing message, so they are rethrown
                // without wrapping and keep their stack trace.
                throw;
            }
            catch (Exception ex)
            {
                // Logs the full exception, stack trace included, under the generic unknown-error
                // text before the detail is reduced to a message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Callers see only a ProgramException with the original message and code -1; the
                // inner exception is not attached.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取主题列表
        /// </summary>
        /// <param name="pageIndex">当前页号</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>BbsTopicInfoList</returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicList(Int32 pageIndex, Int32 pageSize)
        {
            Int64 recordCount;
            List<BbsTopicInfo> list;
            DataTable dt;
            try
            {
                recordCount = 0;
                list = new List<BbsTopicInfo>();
                // In this overload the DAL reports the total through an Int64 out parameter
                // instead of a RecordCount column, and no user or filter scoping is passed.
                dt = this.DAL.SelectTopicList(pageIndex, pageSize, out recordCount);

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsTopicInfo(row));
                }

                // The Int64 total is narrowed to int to fit ListAndTotalCount.TotalCount.
                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = (int)recordCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取主题的关系信息
        /// </summary>
        /// <param name="typeIds">主题的类型ID</param>
        /// <param name="employeeID">员工的类型ID</param>
        /// <returns>每个主体的关系情况</returns>
        public DataTable GetTopicRelationInfo(string typeIds, string employeeID)
        {
            try
            {
                // Returns the raw DataTable from the DAL without mapping it to a model, so callers
                // read its columns directly.
                return this.DAL.SelectTopicRelationInfo(typeIds, employeeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取单个主题的信息
        /// </summary>
        /// <param name="typeId">主题ID</param>
        /// <returns>BbsTopicInfo</returns>
        public BbsTopicInfo GetTopicInfo(string typeId)
        {
            try
            {
                Int32 recordCount = 0;
                // Asks for the main topic only, first page of 20, and uses just the first row. A
                // call with a single argument binds to this method rather than to the paged
                // overload, because C# prefers the candidate that needs no default arguments.
                DataTable dt = this.DAL.SelectTopicInfo(typeId, out recordCount, true, 1, 20);

                // A null table and an empty table are handled alike: both count as not found.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new BbsTopicInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing topic is raised as a BusinessException with the article-not-found
                    // text, so every caller that reloads a topic through here stops at that point.
                    throw new BusinessException(UILang.CompanyPlatform.ARTICLE_NOTFIND, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 主题的操作

        /// <summary>
        /// 帖子移除回收站
        /// </summary>
        /// <param name="typeId">要移除的帖子的</param>
        /// <param name="parentTypeId">父类的</param>
        /// <param name="isReplay">是否回帖</param>
        public void TopicRemove(string typeId,string parentTypeId,bool isReplay)
        {
            try
            {
                // The log entry is written before the delete because GetLogDescriptionBy reloads
                // the topic; once the row is gone, that reload would throw not-found and the
                // delete would never run.
                LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Bulletion, this.GetLogDescriptionBy(typeId));

                // Deletes the topic or reply itself; the clean-up below depends on whether it was
                // a reply.
                this.DAL.DeleteTopic(typeId);

                // For a reply, only the parent topic's search data is affected, so the parent is
                // queued for re-indexing. For a main topic, its own index entry and its messages
                // are removed instead.
                if (isReplay == true) //回帖	
                {
                    //增加后台搜索队列
                    BehindTaskInfo info = new BehindTaskInfo()
                    {
                        CreatorTypeID = this.CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.IndexCompany,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = parentTypeId,
                        ErrorCount = 0
                    };
                    // The queued task is picked up later by the background task runner; the delete
                    // does not wait for it.
                    BehindTaskManager btManager = new BehindTaskManager();
                    btManager.Add(info);
                }
                else
                {
                    //移除索引
                    FullIndexManager indexManager = new FullIndexManager();
                    // Removes the full-text index entry kept under the Bulletion object type for
                    // this topic.
                    indexManager.Remove(CrmBizObjectType.Bulletion, typeId);
                    MessageManager messageManager = new MessageManager();
                    // Removes the messages whose source is this topic, so notifications no longer
                    // point at a deleted post.
                    messageManager.Remove(MessageSourceType.Bulletion, typeId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 帖子的各种设置
        /// </summary>
        /// <param name="typeId">帖子的ID</param>
        /// <param name="isOp">标记符号</param>
        /// <param name="type">设置类型</param>
        public void TopicSetting(string typeId, bool isOp, BbsTopicOperationType type)
        {
            try
            {
                // The branches pair each operation type with isOp: true adds the flag and false
                // removes it. Favorite, concern and subscribe are stored as separate records,
                // while every other type falls through to the generic DAL.TopicSetting call.
                if (type == BbsTopicOperationType.Favorite && isOp == true)
                {
                    BasicObjectManagerDAL bman = new BasicObjectManagerDAL();
                    // Adding a favorite is keyed by FavoriteType.Bulletion, while removal below
                    // goes through DeleteBatchFavoriteByObject keyed by
                    // CrmBizObjectType.Bulletion.
                    bman.InsertFavorite(FavoriteType.Bulletion, typeId);
                }
                else if (type == BbsTopicOperationType.Favorite && isOp == false)
                {
                    BasicObjectManagerDAL bman = new BasicObjectManagerDAL();
                    bman.DeleteBatchFavoriteByObject(CrmBizObjectType.Bulletion, typeId);
                }
                else if (type == BbsTopicOperationType.IsCouncern && isOp == true)
                {
                    BasicObjectManagerDAL bman = new BasicObjectManagerDAL();
                    bman.InsertConcern(CrmBizObjectType.Bulletion, typeId);
                }
                else if (type == BbsTopicOperationType.IsCouncern && isOp == false)
                {
                    BasicObjectManagerDAL bman = new BasicObjectManagerDAL();
                    bman.DeleteConcern(CrmBizObjectType.Bulletion, typeId);
                }
                else if (type == BbsTopicOperationType.Subscribe && isOp == true)//订阅
                {
                    // Subscriptions go through this class's own DAL, unlike favorites and
                    // concerns, which use BasicObjectManagerDAL.
                    this.DAL.InsertSubscribe(typeId);
                }
                else if (type == BbsTopicOperationType.Subscribe && isOp == false)//取消订阅
                {
                    this.DAL.DeleteSubscribe(typeId);
                }
                else
                {
                    // Stores the flag itself for all remaining types; for Essence, the integral
                    // adjustment below runs only after this write has succeeded.
                    this.DAL.TopicSetting(typeId, isOp, type);

                    if (type == BbsTopicOperationType.Essence)
                    {
                        // The point value for an essence topic comes from a fresh
                        // IntegralConfigInfo on each call.
                        float EliteTopicIntegral = new IntegralConfigInfo().EliteTopicIntegral;
                        // Reloads the topic to learn its category and creator; a topic that does
                        // not exist throws not-found here, after the flag has already been
                        // written.
                        BbsTopicInfo info = this.GetTopicInfo(typeId);
                        // Points are granted or removed only when the topic's category has
                        // isIntegral set; otherwise the flag changes with no point effect.
                        if (new BBsCategoryManager().GetCategoryInfo(info.ColumnTypeID).isIntegral)//如果允许加积分
                        {
                            IntegralManager integralManager = new IntegralManager();

                            if (isOp == true)
                            {
                                // Points are granted only when no SetEssens record exists for the
                                // current user and this topic, so setting essence again by the
                                // same user does not pay the creator twice.
                                if (!integralManager.IsExistRecord(this.CurrentUserInfo.TypeID, IntegralAction.SetEssens, CrmBizObjectType.Bulletion, typeId))
                                {
                                    // The points go to the topic's creator, while the record below
                                    // is written under the acting user, with a rating of 0 and the
                                    // awarded amount.
                                    integralManager.Add(info.CreatorTypeId, EliteTopicIntegral);
                                    integralManager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.SetEssens, CrmBizObjectType.Bulletion, typeId, 0, EliteTopicIntegral);
                                }
                            }
                            else
                            {
                                // Unsetting deducts the configured amount from the creator with no
                                // existence check.
                                integralManager.Remove(info.CreatorTypeId, new IntegralConfigInfo().EliteTopicIntegral);
                                // This record has the same user, action and topic as the one
                                // checked before granting, with the same positive amount.
                                integralManager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.SetEssens, CrmBizObjectType.Bulletion, typeId, 0, EliteTopicIntegral);
                            }
                        }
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
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 发表贴子
        /// </summary>
        /// <param name="newInfo">主题信息</param>
        /// <param name="votoInfo">投票信息</param>
        /// <param name="reciverlist">接受人</param>
        /// <returns></returns>
        public BbsTopicInfo Add(BbsTopicInfo newInfo, BbsVotoInfo votoInfo, string reciverlist,Dictionary<string, object> formValue = null, string[] detailFields = null, string detailValueXML = "")
        {
            try
            {
                #region 数据校验

                // In the trial edition, the total topic count is checked before anything is
                // written: with 100 topics already stored, every further post is refused.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer && this.DAL.SelectTopicCount() >= 100)
                {
                    // The message is filled with the object name and the limit of 100.
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "文章", 100), null, -1);
                }
                //初始化
                this.InitTopicInfo(newInfo);

                // The DAL returns 0 on success. Any other value aborts before logging, forms,
                // votes, notifications or indexing.
                int afResult = this.DAL.Insert(newInfo);
                if (afResult != 0)
                {
                    switch (afResult)
                    {
                        // -101 is reported with the serial-number-exists message. Since
                        // InitTopicInfo only generates a serial when none was given, this can
                        // happen when the caller supplied an existing one.
                        case -101:
                            throw new BusinessException(UILang.CompanyPlatform.ARTICLE_SERIALNUMBER_EXIST, null, -1);
                        // Every other non-zero result is reported as a generic post failure.
                        default:
                            throw new BusinessException(UILang.CompanyPlatform.ARTICLE_POSTEFAIL, null, -1);
                    }
                }
                // The log is written only after a successful insert, so failed posts leave no add
                // log.
                LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Bulletion, this.GetLogDescription(newInfo));
                // A topic tied to a custom form (non-null, non-zero FormId) must come with field
                // values. The insert above has already run by the time this check throws.
                if (newInfo.FormId != null && newInfo.FormId != 0)
                {
                    // Both null and an empty dictionary count as missing form data.
                    if (formValue == null || formValue.Keys.Count <= 0)
                    {
                        throw new BusinessException(UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                    FormValueManager formValueManager = new FormValueManager();
                    // SetValue returns the ID of the saved value row, which SetDetailValues needs
                    // to attach the detail XML to it.
                    int ID = formValueManager.SetValue(newInfo.FormId.Value, newInfo.TypeID, FormDataType.Bulletion, formValue, true);
                    formValueManager.SetDetailValues(newInfo.FormId.Value, ID, newInfo.TypeID, FormDataType.Bulletion, detailValueXML);
                }
                ///新增投票信息
                if (null != votoInfo)
                {
                    // A vote is created only when the topic asks for one and does not have one
                    // yet; the vote is linked to the topic through ArticleID.
                    if (!newInfo.HasVote && newInfo.IsVote)
                    {
                        votoInfo.ArticleID = newInfo.TypeID;
                        this.AddVote(votoInfo);
                    }
                }
                // The forum configuration supplies the experience values for posting and replying
                // that are passed to the post-insert update.
                BbsConfigInfo innerInfo = ConfigBuilder.Create<BbsConfigInfo>();
                // The summary is the description with HTML and line breaks stripped, cut to 50
                // characters; e.g. 120 characters of text keep the first 50.
                string months = StringExt.ClearLine(StringExt.ClearHtml(newInfo.Description));
                if (months.Length > 50) months = months.Substring(0, 50);

                // A single DAL call applies the follow-up updates after an insert. ParentSubject
                // reloads the parent through GetTopicInfo, so a reply whose parent cannot be found
                // throws here.
                this.DAL.UpdateAfterAddTopic(new BbsOpAfter
                {
                    TypeID = newInfo.TypeID,
                    Subscribe = newInfo.Subscribe,
                    DataType = newInfo.DataType,
                    ParentTypeID = newInfo.ParentTypeID,
                    ColumnTypeID = newInfo.ColumnTypeID,
                    Subject = newInfo.Subject,
                    SelDepartment = newInfo.Department,
                    DescriptionLeft = months,
                    BBS_REPLY_EXP = innerInfo.BBS_REPLY_EXP,
                    BBS_ADD_EXP = innerInfo.BBS_ADD_EXP,
                    SelMes = 1,
                    GroupID = string.Empty,
                    ReceiveTypeID = string.Empty,
                    ParentSubject = string.IsNullOrWhiteSpace(newInfo.ParentTypeID) ? string.Empty : this.GetTopicInfo(newInfo.ParentTypeID).Subject,
                    IsSendReply = false,
                    IsSendPost = false
                });

                #endregion

                #region 论坛的消息

                // Collects recipient TypeIDs for this post; which rules fill it depends on
                // DataType and the category settings.
                List<string> receiverList = new List<string>();
                ///判断信息接收类型
                BbsCategoryInfo bblinfo = new BBsCategoryManager().GetCategoryInfo(newInfo.ColumnTypeID);
                //添加发贴通知的人员
                if (newInfo.DataType == 10 || newInfo.DataType == 1)
                {
                    // With automatic add notification on the category, the recipients are the rows
                    // returned by SelectLoginUser for the current user, and the explicit list and
                    // the category defaults are ignored.
                    if (bblinfo.IsAutoAddNews || bblinfo.IsAutoAddNews)
                    {
                        // Each returned row contributes its InnerObjectTypeID column as a
                        // recipient.
                        DataTable table = new EmployeeManagerDAL().SelectLoginUser(this.CurrentUserInfo.TypeID);

                        if (table != null && table.Rows.Count > 0)
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                receiverList.Add(row["InnerObjectTypeID"].ToString());
                            }
                        }
                    }
                    else
                    {
                        ///发贴直接通知
                        if (!String.IsNullOrEmpty(reciverlist))
                        {
                            // The caller's comma-separated list is taken as is: entries are not
                            // trimmed or de-duplicated, and an input such as 'a,,b' keeps an empty
                            // entry.
                            foreach (string receiverId in reciverlist.Split(','))
                            {

                                receiverList.Add(receiverId);
                            }
                        }
                        // Category default recipients for new topics are added after the explicit
                        // list, skipping ids already present and the current user.
                        List<string> lis = this.GetReceiverAddBbs(newInfo.ColumnTypeID);
                        if (lis.Count > 0)
                        {
                            foreach (string str in lis)
                            {
                                // The Contains check makes this merge O(n·m), which is fine for
                                // the small lists expected here.
                                if (!receiverList.Contains(str) && this.CurrentUserInfo.TypeID != str)
                                {
                                    receiverList.Add(str);
                                }
                            }
                        }
                    }
                    //发送贴子消息
                    if (receiverList != null && receiverList.Count > 0)
                    {
                        // The notice reads: poster name, current time, category name and subject,
                        // followed by a RESLINK token that carries the topic's TypeID and the
                        // numeric Bulletion object type so the client can open it.
                        StringBuilder sContentTopic = new StringBuilder();
                        sContentTopic.Append("新贴通知：");
                        sContentTopic.Append(this.CurrentUserInfo.Name);
                        sContentTopic.Append("于");
                        sContentTopic.Append(DateTime.Now);
                        sContentTopic.Append("在【");
                        sContentTopic.Append(bblinfo.Name);
                        sContentTopic.Append("】发表了文章：" + newInfo.Subject);
                        sContentTopic.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", newInfo.TypeID, (int)CrmBizObjectType.Bulletion));

                        CrmImMessageInfo mInfoTopic = new CrmImMessageInfo
                        {
                            MsgType = MessageType.UniqueToAll,
                            Content = sContentTopic.ToString(),
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.Bulletion,
                            SourceTypeID = newInfo.TypeID
                        };
                        // SendWithoutException is used so that a delivery failure does not undo a
                        // post that has already been saved.
                        new MessageManager().SendWithoutException(mInfoTopic, receiverList, false);
                    }
                }
                ///更新默认自动通知人列表
                else if (bblinfo.IsAutoOrder || bblinfo.IsAutoReplayNews)
                {
                    // For any DataType other than 10 or 1, when the category has IsAutoOrder or
                    // IsAutoReplayNews, recipients are the SelectLoginUser rows. They are sent the
                    // reply notice further down, because that send only checks DataType and the
                    // list.
                    DataTable dtone = new EmployeeManagerDAL().SelectLoginUser(this.CurrentUserInfo.TypeID);

                    if (dtone != null && dtone.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtone.Rows)
                        {
                            // Each row's InnerObjectTypeID is added without de-duplication.
                            receiverList.Add(row["InnerObjectTypeID"].ToString());
                        }
                    }
                }
                else
                {
                    // The reply branch reloads the parent topic, so the post must have an existing
                    // ParentTypeID or not-found is thrown.
                    BbsTopicInfo info = this.GetTopicInfo(newInfo.ParentTypeID);
                    //订阅
                    if (this.IsSubscribe(newInfo.ParentTypeID))
                    {
                        // When the parent has subscriptions, its creator is notified; the
                        // IsSendPost case below is skipped, and both would add the same id anyway.
                        // The current user is never added here.
                        if (info.CreatorTypeId != this.CurrentUserInfo.TypeID)
                            receiverList.Add(info.CreatorTypeId);
                    }
                    else if (newInfo.IsSendPost)
                    {
                        //主帖发表人
                        if (info.CreatorTypeId != this.CurrentUserInfo.TypeID)
                            receiverList.Add(info.CreatorTypeId);
                    }

                    //通知跟贴人
                    if (newInfo.IsSendReply)
                    {
                        //跟帖发表人
                        DataTable dt = new BBsTopicManagerDAL().SelectReply(newInfo.ParentTypeID, CurrentUserInfo.TypeID, newInfo.CreatorTypeId);

                        // SelectReply returns the earlier repliers of the parent, given the
                        // current user and the post's creator as filters; their ids are appended
                        // without checking for duplicates.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                receiverList.Add(row["CreatorTypeID"].ToString());
                            }
                        }
                    }
                    ///默认接收人
                    List<string> lis = this.GetReceiverAddReplay(newInfo.ColumnTypeID);
                    // Category default reply recipients are merged in while skipping ids already
                    // present and the current user, the same way as for new topics.
                    if (lis.Count > 0)
                    {
                        foreach (string str in lis)
                        {
                            if (!receiverList.Contains(str) && this.CurrentUserInfo.TypeID != str)
                            {
                                receiverList.Add(str);
                            }
                        }
                    }
                }

                //发送回帖消息
                if (newInfo.DataType != 10 && newInfo.DataType != 1 && receiverList != null && receiverList.Count > 0)
                {
                    // The quoted excerpt uses the text with HTML stripped; more than 20 characters
                    // are cut to 20 followed by '...', e.g. 35 characters become 20 plus '...'.
                    string HTMLString = StringExt.ClearHtml(newInfo.Description);
                    StringBuilder sContent = new StringBuilder();
                    sContent.Append("回复通知：");
                    sContent.Append(this.CurrentUserInfo.Name);
                    // The time goes right after "于". It is inserted only after spaces are
                    // stripped, so the space in the time string survives.
                    sContent.Append("于");
                    sContent.Append("在【");
                    sContent.Append(bblinfo.Name);
                    sContent.Append("】回复了文章：" + newInfo.Subject);
                    sContent.Append("，内容引文：" + (HTMLString.Length > 20 ? HTMLString.Substring(0, 20) + "..." : HTMLString));
                    // The link in a reply notice points at the parent topic, while SourceTypeID
                    // below stores the reply's own TypeID.
                    sContent.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", newInfo.ParentTypeID, (int)CrmBizObjectType.Bulletion));

                    String str = sContent.ToString();
                    // Every space in the assembled content is removed, including those inside the
                    // user name, the subject and the quoted excerpt.
                    str = str.Replace(" ", "");

                    // The time is inserted after "于", at its position once spaces are removed.
                    str = str.Insert(("回复通知：" + this.CurrentUserInfo.Name + "于").Replace(" ", "").Length, DateTime.Now.ToString());

                    // The message is sent under the fixed administrator sender rather than under
                    // the replying user.
                    CrmImMessageInfo info = new CrmImMessageInfo
                    {
                        MsgType = MessageType.UniqueToAll,
                        Content = str,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Bulletion,
                        SourceTypeID = newInfo.TypeID
                    };
                    // Delivery errors are swallowed here as well, so the index task below is still
                    // queued.
                    new MessageManager().SendWithoutException(info, receiverList, false);
                }

                #endregion

                //增加后台搜索队列
                BehindTaskInfo behindInfo = new BehindTaskInfo()
                {
                    CreatorTypeID = this.CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.IndexCompany,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = newInfo.TypeID,
                    ErrorCount = 0
                };
                // Every successful post, topic or reply, queues its own TypeID for background
                // indexing.
                BehindTaskManager btManager = new BehindTaskManager();
                btManager.Add(behindInfo);

                // Returns the same instance that was passed in, now carrying the values set by
                // InitTopicInfo and anything the DAL wrote onto it.
                return newInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private void InitTopicInfo(BbsTopicInfo newInfo)
        {
            // The category is loaded first only to decide IsFinish at the end; a missing category
            // would stop the normalisation there.
            BbsCategoryInfo bbscInfo = new BBsCategoryManager().GetCategoryInfo(newInfo.ColumnTypeID);

            // The creator is always overwritten with the current user, for both Add and Edit.
            newInfo.CreatorTypeId = this.CurrentUserInfo.TypeID;
            // Department ends up as an empty string whatever the caller passed: it is cleared
            // here, and the later blank check keeps that empty value.
            newInfo.Department = string.Empty;
            // A null DataType defaults to 10, which sends the post down Add's new-topic
            // notification path.
            newInfo.DataType = newInfo.DataType != null ? newInfo.DataType : 10;
            // A blank serial number is replaced by a newly generated one, so callers may omit it.
            newInfo.SerialNumber = string.IsNullOrWhiteSpace(newInfo.SerialNumber) ? this.GetSerialNumber() : newInfo.SerialNumber;
            // A blank Status becomes the literal 'Before receive'.
            newInfo.Status = string.IsNullOrWhiteSpace(newInfo.Status) ? "Before receive" : newInfo.Status;
            // An editor's empty paragraph '<p></p>' counts as no description, like null or
            // whitespace.
            newInfo.Description = (string.IsNullOrWhiteSpace(newInfo.Description) || newInfo.Description == "<p></p>") ? string.Empty : newInfo.Description;
            // The length counts the stored text, markup included: '<p>hi</p>' gives 9.
            newInfo.DescriptionLength = newInfo.Description.Length;
            newInfo.ParentTypeID = string.IsNullOrWhiteSpace(newInfo.ParentTypeID) ? string.Empty : newInfo.ParentTypeID;
            // A lock password is kept only when the topic is locked and the password is not blank;
            // otherwise it is stored empty.
            newInfo.LockedPassword = (newInfo.Locked && !string.IsNullOrWhiteSpace(newInfo.LockedPassword)) ? newInfo.LockedPassword : string.Empty;
            // The three classification values default to 0 when null.
            newInfo.Classification1 = newInfo.Classification1 != null ? newInfo.Classification1 : 0;
            newInfo.Classification2 = newInfo.Classification2 != null ? newInfo.Classification2 : 0;
            newInfo.Classification3 = newInfo.Classification3 != null ? newInfo.Classification3 : 0;
            newInfo.OrderOfSign = string.IsNullOrWhiteSpace(newInfo.OrderOfSign) ? string.Empty : newInfo.OrderOfSign;
            newInfo.WayOfSendMessage = string.IsNullOrWhiteSpace(newInfo.WayOfSendMessage) ? string.Empty : newInfo.WayOfSendMessage;
            newInfo.Department = string.IsNullOrWhiteSpace(newInfo.Department) ? string.Empty : newInfo.Department;
            newInfo.DepartmentRange = newInfo.DepartmentRange != null ? newInfo.DepartmentRange : 0;
            // A null EmotionIndex defaults to 1.
            newInfo.EmotionIndex = newInfo.EmotionIndex != null ? newInfo.EmotionIndex : 1;
            // IsFinish is the opposite of the category's OptionFinish: categories that offer a
            // finish option start their topics unfinished.
            newInfo.IsFinish = !bbscInfo.OptionFinish;
        }

        public void Edit(BbsTopicInfo newInfo, BbsVotoInfo votoInfo, Dictionary<string, object> formValue = null, string[] detailFields = null, string detailValueXML = "")
        {
            try
            {
                // The same normalisation as Add runs first, so after it CreatorTypeId holds the
                // editing user and a blank serial gets a fresh value.
                this.InitTopicInfo(newInfo);
                string TID = "";
                // Earlier repliers are looked up under the thread's main topic: the parent for a
                // reply, the item itself for a main topic.
                if (!string.IsNullOrEmpty(newInfo.ParentTypeID))
                {
                    TID = newInfo.ParentTypeID;
                }
                else
                {
                    TID = newInfo.TypeID;
                }

                // The update is written and logged before form and vote handling, so a form-data
                // error below leaves the edited row saved.
                this.DAL.Update(newInfo);
                LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Bulletion, this.GetLogDescription(newInfo));

                if (newInfo.FormId != null && newInfo.FormId != 0)
                {
                    // As in Add, a topic with a form must come with at least one field value.
                    if (formValue == null || formValue.Keys.Count <= 0)
                    {
                        throw new BusinessException(UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                    FormValueManager formValueManager = new FormValueManager();
                    int ID = formValueManager.SetValue(newInfo.FormId.Value, newInfo.TypeID, FormDataType.Bulletion, formValue, true);
                    formValueManager.SetDetailValues(newInfo.FormId.Value, ID, newInfo.TypeID, FormDataType.Bulletion, detailValueXML);
                }
                string months = newInfo.Description;
                if (months.Length > 50) months = months.Substring(0, 50);

                if (null != votoInfo)
                {
                    // Vote handling runs only when a vote is requested: a new vote is created when
                    // none exists, otherwise only its result-visibility flag is updated.
                    if (newInfo.IsVote)
                    {
                        if (!newInfo.HasVote)
                        {
                            votoInfo.ArticleID = newInfo.TypeID;
                            this.AddVote(votoInfo);
                        }
                        else
                        {
                            // Only the AllowViewVoteResultForOtherMan setting of an existing vote
                            // changes on edit; options and other vote data are left as they are.
                            this.UpdateAllowViewVoteResultForOtherMan(votoInfo.AllowViewVoteResultForOtherMan, newInfo.TypeID);
                        }
                    }
                }

                #region 发送消息

                //论坛的消息
                List<string> receiverList = new List<string>();
                //通知我发表的主题内容
                if (newInfo.IsSendPost)
                {
                    // Reloads the stored topic and notifies its creator unless it equals
                    // newInfo.CreatorTypeId, which InitTopicInfo has set to the editing user; the
                    // editor therefore never notifies themselves this way.
                    BbsTopicInfo info = this.GetTopicInfo(newInfo.TypeID);
                    if (info.CreatorTypeId != newInfo.CreatorTypeId)//自已发表的自已不收消息了
                        receiverList.Add(info.CreatorTypeId);
                }
                //通知跟贴人
                if (newInfo.IsSendReply)
                {
                    //跟帖发表人
                    DataTable dt = new BBsTopicManagerDAL().SelectReply(TID, CurrentUserInfo.TypeID, newInfo.CreatorTypeId);

                    // Earlier repliers in the thread are appended without de-duplication, even if
                    // one of them was already added above.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            receiverList.Add(row["CreatorTypeID"].ToString());
                        }
                    }
                }
                //发送贴子消息
                if (receiverList != null && receiverList.Count > 0)
                {
                    // The category is loaded only when there is someone to notify, since it is
                    // needed just for the message text.
                    BbsCategoryInfo bblinfo = new BBsCategoryManager().GetCategoryInfo(newInfo.ColumnTypeID);

                    StringBuilder sContentTopic = new StringBuilder();
                    sContentTopic.Append("贴子修改通知：");
                    sContentTopic.Append(this.CurrentUserInfo.Name);
                    sContentTopic.Append("于");
                    sContentTopic.Append(DateTime.Now);
                    sContentTopic.Append("在【");
                    sContentTopic.Append(bblinfo.Name);
                    sContentTopic.Append("】修改了文章：" + newInfo.Subject);
                    sContentTopic.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", newInfo.TypeID, (int)CrmBizObjectType.Bulletion));

                    CrmImMessageInfo mInfoTopic = new CrmImMessageInfo
                    {
                        MsgType = MessageType.UniqueToAll,
                        Content = sContentTopic.ToString(),
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Bulletion,
                        SourceTypeID = newInfo.TypeID
                    };
                    // Failures in sending are swallowed, so the index task is still queued.
                    new MessageManager().SendWithoutException(mInfoTopic, receiverList, false);
                }

                //增加后台搜索队列
                BehindTaskInfo behindTask = new BehindTaskInfo()
                {
                    CreatorTypeID = this.CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.IndexCompany,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = newInfo.TypeID,
                    ErrorCount = 0
                };
                // Each successful edit queues the item for re-indexing.
                BehindTaskManager btManager = new BehindTaskManager();
                btManager.Add(behindTask);
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 主题的订阅

        /// <summary>
        /// 获取主题及其回帖列表
        /// </summary>
        /// <param name="topicTypeId">主题TYPEID</param>
        /// <returns>ListAndTotalCount<BbsTopicInfo></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicInfo(string topicTypeId, bool onlyIncludeMainTopic = false, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                List<BbsTopicInfo> aList = new List<BbsTopicInfo>();
                Int32 recordCount;
                // Unlike the single-topic overload, this returns the page of rows the DAL selects
                // together with the total from its out parameter.
                DataTable dt = this.DAL.SelectTopicInfo(topicTypeId, out recordCount, onlyIncludeMainTopic, pageIndex, pageSize);
                // Any call that yields no rows throws not-found, whatever page was asked for.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        aList.Add(new BbsTopicInfo(row));
                    }
                }
                else
                {
                    throw new BusinessException(UILang.CompanyPlatform.ARTICLE_NOTFIND, null, -1);
                }

                // The total is the DAL's out count, not the number of rows on this page.
                return new ListAndTotalCount<BbsTopicInfo>() { List = aList, TotalCount = recordCount };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取所有订阅
        /// </summary>
        /// <param name="typeId">主体TYPEID</param>
        /// <returns>List<BbsSubscribeInfo></returns>
        public List<BbsSubscribeInfo> GetBbsSubscribeList(string typeId)
        {
            try
            {
                List<BbsSubscribeInfo> aList = new List<BbsSubscribeInfo>();
                // Each row maps to one BbsSubscribeInfo; an empty table yields an empty list.
                DataTable dt = this.DAL.SelectSubscribeList(typeId);

                foreach (DataRow row in dt.Rows)
                {
                    aList.Add(new BbsSubscribeInfo(row));
                }
                return aList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取主题是否有订阅
        /// </summary>
        /// <param name="typeId">主体TYPEID</param>
        /// <returns></returns>
        public bool IsSubscribe(string typeId)
        {
            try
            {
                // True when the DAL's subscription count for this topic is above zero; Add uses it
                // to decide whether the parent's creator is notified.
                return this.DAL.SelectSubscribeCount(typeId) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 主题的更新
        /// <summary>
        /// 更新点击个数
        /// </summary>
        /// <param name="typeID"></param>
        public void UpdateClickCount(string typeID)
        {
            // Has no try/catch, so any DAL exception reaches the caller unwrapped and unlogged.
            new BBsTopicManagerDAL().UpdateClickCount(typeID);
        }
        /// <summary>
        /// 更新回帖数
        /// </summary>
        /// <param name="columnTypeID">版块ID</param>
        /// <param name="typeID">主贴ID</param>
        public void UpdateReplayCount(String columnTypeID, String typeID)
        {
            // Also unwrapped; updates the reply count using both the category and the topic ids.
            new BBsTopicManagerDAL().UpdateReplayCount(columnTypeID, typeID);
        }

        #endregion

        #region 内部跟踪
        /// <summary>
        /// 获取主题的所有的配合单位
        /// </summary>
        /// <param name="topicTypeId">主题的对应的值</param>
        /// <returns>InterunitInfoList</returns>
        public List<InterunitInfo> GetTopicCoInterunitList(string topicTypeId)
        {
            try
            {
                List<InterunitInfo> list = new List<InterunitInfo>();
                // Reads the Company-type objects linked to this Bulletion topic and maps each row
                // to InterunitInfo.
                DataTable dt = new BasicObjectManagerDAL().SelectCoObjectListByObject(CrmBizObjectType.Bulletion, topicTypeId, CrmBizObjectType.Company);

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new InterunitInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 设置主题的内部跟踪单位
        /// </summary>
        /// <param name="topicTypeId">主题ID</param>
        /// <param name="interunits">单位列表</param>
        public void SetTopicCoInterunit(string topicTypeId, List<string> interunits)
        {
            try
            {
                // Saves the whole list of linked companies in a single batch call.
                new BasicObjectManagerDAL().BatchSaveCoObject(CrmBizObjectType.Bulletion, topicTypeId, CrmBizObjectType.Company, interunits);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 投票
        /// <summary>
        /// 插入投票信息
        /// </summary>
        /// <param name="votoInfo"></param>
        public void AddVote(BbsVotoInfo votoInfo)
        {
            try
            {
                // Used by Add and Edit once the vote's ArticleID has been set to the topic.
                this.DAL.InsertVoteInfo(votoInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 员工保存投票结果
        /// </summary>
        /// <param name="VoteId"></param>
        /// <param name="list"></param>
        public void SaveVoteResult(Int32 VoteId, List<string> list, string employeeId)
        {
            try
            {
                // An empty selection saves nothing and sends no notice.
                if (list.Count > 0)
                {
                    List<Int32> voteResultList = new List<int>();
                    foreach (string str in list)
                    {
                        // Every option is converted before anything is stored, so a non-numeric
                        // entry throws a FormatException, ends as a ProgramException and nothing
                        // is saved.
                        voteResultList.Add(Convert.ToInt32(str));
                    }
                    this.DAL.UpdateVoteResult(VoteId, voteResultList, employeeId);

                    #region 投票已结束   发消息提醒发起人
                    // The end check runs after this result is stored, so the vote that completes
                    // the poll is the one that triggers the notice.
                    if (IsVoteEnd(VoteId))
                    {
                        // Finds the topic that owns the vote; only its first row is used, and no
                        // notice is sent when none is found.
                        DataTable dt = DAL.selectBBSByVoteId(VoteId);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            List<string> receiverList = new List<string>();
                            // The only recipient is the topic's creator.
                            receiverList.Add(dt.Rows[0]["CreatorTypeID"].ToString());

                            StringBuilder sContentTopic = new StringBuilder();
                            sContentTopic.Append("投票结束通知：");
                            sContentTopic.Append("你于");
                            // The creation date is inserted using the row value's default string
                            // form.
                            sContentTopic.Append(dt.Rows[0]["CreateDate"].ToString());
                            sContentTopic.Append("发表了文章【");
                            sContentTopic.Append(dt.Rows[0]["Subject"].ToString());
                            sContentTopic.Append("】：投票已结束");
                            sContentTopic.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』",dt.Rows[0]["TypeID"].ToString(), (int)CrmBizObjectType.Bulletion));

                            CrmImMessageInfo mInfoTopic = new CrmImMessageInfo
                            {
                                MsgType = MessageType.UniqueToAll,
                                Content = sContentTopic.ToString(),
                                SenderName = "管理员",
                                SenderTypeID = ConstDefined.AdminTypeID,
                                BeginSendTime = DateTime.Now,
                                IsRead = false,
                                SourceType = MessageSourceType.Msg,
                                SourceTypeID = dt.Rows[0]["TypeID"].ToString()
                            };
                            // Delivery errors are swallowed so that saving the vote still
                            // succeeds.
                            new MessageManager().SendWithoutException(mInfoTopic, receiverList, false);
                        }
                    }
                    #endregion
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取文章对应的投票信息
        /// </summary>
        /// <param name="topicId"></param>
        /// <returns></returns>
        public BbsVotoInfo GetTopicVotoInfo(string topicId)
        {
            try
            {
                DataSet ds = this.DAL.SelectTopicVotoInfo(topicId);
                // Only the first table decides whether a vote exists; the whole DataSet is then
                // handed to BbsVotoInfo.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return new BbsVotoInfo(ds);
                }
                // Null means the topic has no vote, so callers must check for it.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 更改能否给除创建人和管理员以外的人看投票情况
        /// </summary>
        /// <param name="AllowViewVoteResultForOtherMan"></param>
        /// <param name="articleID"></param>
        public void UpdateAllowViewVoteResultForOtherMan(bool AllowViewVoteResultForOtherMan, string articleID)
        {
            try
            {
                // Toggles whether people other than the creator and administrators may see the
                // vote results.
                this.DAL.UpdateAllowViewVoteResultForOtherMan(AllowViewVoteResultForOtherMan, articleID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查看主题的时候,登陆人是否有投票的权限
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="employeeId"></param>
        /// <param name="hasVoteRight"></param>
        /// <returns></returns>
        public bool IsExistVoteRecordAndHasVoteRight(string topicId, string employeeId, ref bool hasVoteRight)
        {
            try
            {
                // The DAL fills hasVoteRight through the ref parameter, and the return value is
                // true when its count is positive, so one call answers both questions.
                return this.DAL.IsExistVoteRecordAndHasVoteRight(topicId, employeeId, ref hasVoteRight) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 星级评论
        /// <summary>
        /// 设置星级
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="starNum"></param>
        public void SetStarLevel(string topicId, float starNum)
        {
            try
            {
                // Reloads the topic for its category and creator; a missing topic throws
                // not-found.
                BbsTopicInfo info = this.GetTopicInfo(topicId);
                BbsCategoryInfo binfo = new BBsCategoryManager().GetCategoryInfo(info.ColumnTypeID);
                // Everything below, including the stored star level, happens only when the
                // category allows integral points; otherwise the rating has no effect at all.
                if (binfo.isIntegral)//如果允许加积分
                {
                    IntegralConfigInfo config = new IntegralConfigInfo();
                    IntegralManager iManager = new IntegralManager();
                    string creatorTypeId = info.CreatorTypeId;
                    float jValue = 0;
                    // The branches are tried in order: 3 and 3.5 match the first, so the second
                    // only catches 4, the third only catches 4.5, and 5 has its own branch; e.g. 4
                    // reads key '3.5-4' and 4.5 reads '4-4.5'.
                    if (starNum == 3 || starNum == 3.5f)
                    {
                        // The configured point value is parsed as a float from the object stored
                        // under the range key.
                        jValue = float.Parse(config.TopicGradeIntegral["3-3.5"].ToString());

                    }
                    else if (starNum == 3.5 || starNum == 4)
                    {
                        jValue = float.Parse(config.TopicGradeIntegral["3.5-4"].ToString());
                    }
                    else if (starNum == 4 || starNum == 4.5)
                    {
                        jValue = float.Parse(config.TopicGradeIntegral["4-4.5"].ToString());
                    }
                    else if (starNum == 5)
                    {
                        jValue = float.Parse(config.TopicGradeIntegral["4.5-5"].ToString());
                    }
                    // Any other rating, such as 2, leaves jValue at 0, and the add and record
                    // below still run with 0 points.
                    iManager.Add(creatorTypeId, jValue);
                    // The record stores the acting user, the star value and the points, which is
                    // what the average below is computed from.
                    iManager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.SetScoreLevel, CrmBizObjectType.Bulletion, topicId, starNum, jValue);
                    
                    // The star level saved on the topic is the average of all SetScoreLevel
                    // ratings for it, including the one just recorded.
                    DAL.SetStarLevel(topicId, iManager.GetRateAverage(IntegralAction.SetScoreLevel, CrmBizObjectType.Bulletion, topicId));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        public bool IsVoteEnd(int voteId)
        {
            // A vote counts as ended when SelectResult returns no rows; a null table is treated as
            // ended too. There is no try/catch here, so exceptions reach callers such as
            // SaveVoteResult directly.
            DataTable dt = DAL.SelectResult(voteId);
            if (dt != null && dt.Rows.Count > 0)
            {
                return false;
            }
            return true;
        }
        private string GetLogDescription(BbsTopicInfo newInfo)
        {
            // Builds the log text as TypeID, title and body, each followed by the log manager's
            // separator.
            StringBuilder sbr = new StringBuilder();
            sbr.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            sbr.Append("文章标题:" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            sbr.Append("文章内容:" + newInfo.Description + LogInfoManager.Singleton.Seg);
            return sbr.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // Uses the paged overload for the main topic only and takes its first row; a missing
            // topic throws not-found before anything is logged.
            return this.GetLogDescription(GetTopicInfo(typeId,true,1,20).List[0]);
        }

        public ListAndTotalCount<BbsTopicInfo> GetBBSFastSeachResult(string employeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                Int32 recordCount = 0;
                // The employee id and any non-blank keywords are passed through
                // ReplaceSqlInjectChar before reaching the DAL. The filter is changed in place, so
                // the caller's object keeps the altered keywords.
                employeeTypeID = StringExt.ReplaceSqlInjectChar(employeeTypeID);
                if (!string.IsNullOrWhiteSpace(filter.KeyWords))
                {
                    filter.KeyWords = StringExt.ReplaceSqlInjectChar(filter.KeyWords);
                }
                DataTable table = new BBsTopicManagerDAL().SelectBBSFastSeachResult(employeeTypeID,filter, out recordCount);
                // The total comes from the DAL's out parameter, and the list is filled row by row.
                var result = new ListAndTotalCount<BbsTopicInfo>() { TotalCount = recordCount, List = new List<BbsTopicInfo>() };
                foreach (DataRow row in table.Rows)
                {
                    result.List.Add(new BbsTopicInfo(row));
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
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public List<object> GetNoCoTopicList(CrmBizObjectType objectType, string objectTypeId, string viewEmployeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                // The viewer's id and the filter go to the DAL as given, without the character
                // replacement done in the fast search.
                DataTable dt = new BBsTopicManagerDAL().SelectNoCoTopicList(objectType, objectTypeId, viewEmployeeTypeID, filter);
                List<object> aList = new List<object>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes an anonymous object with raw column values, except
                    // CreateDate and ShowCreator, which are converted. A DBNull in either of those
                    // throws and ends up as a ProgramException.
                    aList.Add(new { TypeID = row["TypeID"], ColumnTypeID = row["ColumnTypeID"], Subject = row["Subject"], CreatorTypeID = row["CreatorTypeID"], CreateDate = Convert.ToDateTime(row["CreateDate"]), ColumnName = row["ColumnName"], CreatorName = row["CreatorName"], ShowCreator = Convert.ToBoolean(row["ShowCreator"]) });
                }
                return aList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public List<string> GetReceiverAddBbs(string columnTypeID)
        {
            try
            {
                List<string> lists = new List<string>();
                // Default recipients for new topics in this category are read from the first
                // column of each row; Add de-duplicates them and drops the current user.
                DataTable dtThree = new BBsTopicManagerDAL().SelectBbsNotifyAdd(columnTypeID);
                foreach (DataRow row in dtThree.Rows)
                {
                    lists.Add(row[0].ToString());
                }
                return lists;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public List<string> GetReceiverAddReplay(string columnTypeID)
        {
            try
            {
                List<string> lists = new List<string>();
                // The same as above but for replies, read through SelectBbsNotifyReplay; Add
                // merges them in the reply branch.
                DataTable dtThree = new BBsTopicManagerDAL().SelectBbsNotifyReplay(columnTypeID);
                foreach (DataRow row in dtThree.Rows)
                {
                    lists.Add(row[0].ToString());
                }
                return lists;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
