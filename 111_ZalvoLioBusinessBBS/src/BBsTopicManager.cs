/*
 * Business logic for bulletin-board topics and their replies. It loads, creates, edits, deletes
 * and flags topics, handles votes and star ratings, and sends approval and sign-off messages,
 * mostly by passing calls to BBsTopicManagerDAL and sibling managers. Reads turn DAL rows into
 * BbsTopicInfo objects and pass each through GetAbstractAndMobileDescption, which fills the
 * plain-text and mobile forms of the body on first use and saves them; most reads then turn
 * emotion codes into images. Add and Edit first normalize the topic with InitTopicInfo, write it,
 * then log, link co-workers, save form values, notify people and queue a background BBS task. Most
 * public methods pass CrmCustomException through unchanged, and log any other exception before
 * rethrowing it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Business.BBS
{
    /// <summary>
    /// BBS文章管理器
    /// </summary>
    public class BBsTopicManager : CrmBllBase
    {
        public const int TopicMaxLen = 600;
        /// <summary>
        /// Created once in the constructor and used by most methods. Several methods build their
        /// own BBsTopicManagerDAL instead, some through a local variable also named DAL that hides
        /// this field.
        /// </summary>
        private BBsTopicManagerDAL DAL;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">当前用户</param>
        public BBsTopicManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new BBsTopicManagerDAL();
        }

        /// <summary>
        /// 获取BBS文章编号
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            // The number is "OA-", the last five characters of the current user's TypeID, "-",
            // today's date as yyyy-MM-dd, and the ToString text of a fresh random double, cut to
            // 30 characters. The TypeID must have at least five characters and the joined text at
            // least 30, or Substring throws ArgumentOutOfRangeException.
            StringBuilder sb = new StringBuilder(512);
            sb.Append("OA-");
            sb.Append(base.CurrentUserInfo.TypeID.Substring(base.CurrentUserInfo.TypeID.Length - 5, 5));
            sb.Append("-");
            sb.Append(DateTime.Now.ToString("yyyy-MM-dd"));
            sb.Append(new Random().NextDouble().ToString());
            // The fixed part is 3 + 5 + 1 + 10 = 19 characters, so the cut at 30 keeps 11
            // characters of the random text: "0.1234567890123" contributes "0.123456789".
            return sb.ToString().Substring(0, 30); 
        }

        /// <summary>
        /// 获取摘要和手机格式内容
        /// </summary>
        /// <param name="topic"></param>
        public void GetAbstractAndMobileDescption(BbsTopicInfo topic)
        {
            // Rows not yet cleaned (DataCleaningOk null or 0) get their abstract and mobile body
            // built from the HTML Description and written back with the flag set to 1, so later
            // reads skip the HTML work. Rows already flagged only reload the three stored columns,
            // and only when the object came without an abstract. A null topic is ignored.
            if (topic == null)
                return;

            // Any value other than null or 0, for example 1 or 2, counts as already cleaned and
            // goes to the else branch.
            if (!topic.DataCleaningOk.HasValue || (topic.DataCleaningOk.HasValue && topic.DataCleaningOk.Value == 0))
            {
                var desc = topic.Description;
                if (string.IsNullOrEmpty(desc))
                {
                    // The row may have been loaded without its body, so the body is fetched by
                    // TypeID. With no stored row the method returns without setting the flag, and
                    // the next read tries again.
                    var topicdata = DAL.GetBBsTopicData(topic.TypeID);
                    if (topicdata != null && topicdata.Rows.Count > 0)
                        desc = Convert.ToString(topicdata.Rows[0]["Description"]);
                    else
                        return;
                } 
                // If the stored body is itself empty, the three assignments are skipped, but the
                // code still falls through, so the row is marked cleaned with its fields
                // unchanged.
                if (!string.IsNullOrEmpty(desc))
                {
                    topic.ClearHtmlAbstract = desc.ClearHtml();
                    topic.MobileDescription = desc.HtmlDataClearingForMobile();
                    topic.Description = desc;
                }
                // The flag is set before the update so the saved row carries it. InitTopicInfo
                // sets the same flag on new topics, so a freshly added topic goes to the else
                // branch on its first read.
                topic.DataCleaningOk = 1;
                DAL.UpdateAbstractAndMobileDescption(topic);
            }
            else
            {
                // Only null triggers the reload. An empty abstract is kept as it is and causes no
                // database read.
                if (topic.ClearHtmlAbstract == null)
                {
                    // The three columns are read back without writing anything. If no row is
                    // found, the object keeps its current values.
                    var topicdata = DAL.GetBBsTopicData(topic.TypeID);
                    if (topicdata != null && topicdata.Rows.Count > 0)
                    { 
                        topic.ClearHtmlAbstract = Convert.ToString(topicdata.Rows[0]["ClearHtmlAbstract"]);
                        topic.MobileDescription = Convert.ToString(topicdata.Rows[0]["MobileDescription"]);
                        topic.Description = Convert.ToString(topicdata.Rows[0]["Description"]);
                    } 
                }
            }
        }

        /// <summary>
        /// 获取文章列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicList(BbsSearchFilter filter)
        {
            try
            {
                List<BbsTopicInfo> list = new List<BbsTopicInfo>();
                // Rows are chosen by the current user's TypeID and admin flag plus the filter.
                // Cleaning must run before the emotion conversion, because it may replace
                // Description with the stored body. All three body fields then get emotion codes
                // turned into images.
                DataTable dt = DAL.SelectTopicList(base.CurrentUserInfo.TypeID, base.CurrentUserInfo.IsAdmin, filter);
                foreach (DataRow row in dt.Rows)
                {
                    var topic = new BbsTopicInfo(row);
                    GetAbstractAndMobileDescption(topic);
                    //解析emotion
                    topic.Description = EmotionResource.Txt2EmotionImg(topic.Description);
                    topic.MobileDescription = EmotionResource.Txt2EmotionImg(topic.MobileDescription);
                    topic.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(topic.ClearHtmlAbstract);
                    list.Add(topic);
                }
                // The total comes from the RecordCount column of the first row, not from the
                // number of rows. Example: 10 rows that each carry RecordCount 57 give TotalCount
                // 57. With no rows, or without that column, it is 0.
                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")) ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                // Exceptions of type CrmCustomException pass through untouched. The same pair of
                // catch blocks is repeated in most methods below.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is logged with its full text, including the stack trace, and
                // rethrown as ProgramException carrying only the message. The caller therefore
                // sees the trace only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取文章列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicList(int pageIndex, int pageSize)
        {
            try
            {
                int totalCount = 0;
                List<BbsTopicInfo> list = new List<BbsTopicInfo>();
                // Unlike the filter overload, the total comes from the DAL out parameter. Rows are
                // collected first, then cleaned and emotion-converted in a second pass.
                foreach (DataRow row in DAL.SelectTopicList(base.CurrentUserInfo.TypeID, pageIndex, pageSize, out totalCount).Rows)
                {
                    list.Add(new BbsTopicInfo(row));
                }
                list.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                    //解析emotion
                    item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                    item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                    item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                });

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = totalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 批量获取文章关联信息：栏目，编号
        /// </summary>
        /// <param name="typeIds"></param>
        /// <returns></returns>
        public DataTable GetTopicRelationInfo(string typeIds, string employeeID)
        {
            try
            {
                // The typeIds string and employeeID are passed to the DAL unchanged, and the raw
                // table is returned without mapping.
                return DAL.SelectTopicRelationInfo(typeIds, employeeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取文章详细信息
        /// </summary>
        /// <returns></returns>
        public BbsTopicInfo GetTopicInfo(string typeId)
        {
            try
            {
                int totalCount = 0;
                // Reads page 1 of size 20 from the main-topic query and keeps only the first row.
                // The result is never null: a missing topic throws BusinessException
                // ARTICLE_NOTFIND, so callers such as TopicRemove, SetStarLevel, Add and the
                // message senders stop there when the topic does not exist.
                DataTable dataTable = DAL.SelectTopicInfo(typeId, out totalCount, true, 1, 20);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    var item = new BbsTopicInfo(dataTable.Rows[0]);
                    GetAbstractAndMobileDescption(item);
                    //解析emotion
                    item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                    item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                    item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                    return item;
                }
                else
                    throw new BusinessException(UILang.CompanyPlatform.ARTICLE_NOTFIND);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除文章
        /// </summary>
        public void TopicRemove(string typeId, string parentTypeId, bool isReplay)
        {
            try
            {
                // The log text is built first through GetLogDescriptionBy, which reads the topic
                // with GetTopicInfo. If the topic is missing, the throw happens here, before any
                // annex or row is deleted.
                LogInfoManager.Singleton.AddLog(base.CurrentUserInfo, LogAction.Delete, CrmBizObjectType.Bbs, GetLogDescriptionBy(typeId));

                var annexMgr = new AnnexManager(base.CurrentUserInfo);
                // The topic's attachments are removed before the topic row itself.
                annexMgr.DelAll(CrmBizObjectType.Bbs, typeId);

                DAL.DeleteTopic(typeId, base.CurrentUserInfo.TypeID);

                // For a reply, the parent topic is queued as a waiting background BBS task with
                // ErrorCount 0. For a main topic, the entry is removed from the full-text index
                // and its BBS messages are removed instead.
                if (isReplay)
                {
                    var behindTaskMgr = new BehindTaskManager(base.CurrentUserInfo);
                    behindTaskMgr.Add(new BehindTaskInfo
                    {
                        CreatorTypeID = base.CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.BBS,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = parentTypeId,
                        ErrorCount = 0
                    });
                }
                else
                {
                    new FullIndexManager(base.CurrentUserInfo).Remove(CrmBizObjectType.Bbs, typeId);
                    MessageManager.Instance.Remove(MessageSourceType.BBS, typeId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 设置文章
        /// </summary>
        /// <param name="typeId">文章TypeId</param>
        /// <param name="isOp">设置状态</param>
        ///  <param name="type">设置类型</param>
        public void TopicSetting(string typeId, bool isOp, BbsTopicOperationType type)
        {
            try
            {
                // Favorite, Concern and Subscription each map isOp true to an insert and false to
                // a delete for that kind. Every other operation type goes to DAL.TopicSetting, and
                // Essence also adds or removes points.
                if (type == BbsTopicOperationType.Favorite && isOp)
                {
                    FavoriteManageDAL dal = new FavoriteManageDAL();
                    dal.InsertFavorite(CurrentUserInfo.TypeID, FavoriteType.Bbs, typeId);
                }
                else if (type == BbsTopicOperationType.Favorite && (!isOp))
                {
                    FavoriteManageDAL dal = new FavoriteManageDAL();
                    dal.DeleteBatchFavoriteByObject(CrmBizObjectType.Bbs, typeId);
                }
                else if (type == BbsTopicOperationType.Concern && isOp)
                {
                    BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
                    dal.InsertConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Bbs, typeId);
                }
                else if (type == BbsTopicOperationType.Concern && (!isOp))
                {
                    BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
                    dal.DeleteConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Bbs, typeId);
                }
                else if (type == BbsTopicOperationType.Subscription && isOp)
                {
                    DAL.InsertSubscribe(CurrentUserInfo.TypeID, typeId);
                }
                else if (type == BbsTopicOperationType.Subscription && (!isOp))
                {
                    DAL.DeleteSubscribe(CurrentUserInfo.TypeID, typeId);
                }
                else
                {
                    // The essence state is written before the topic is read back below, so that
                    // read sees the updated row.
                    DAL.TopicSetting(typeId, isOp, type);

                    //文章最佳类型加积分处理
                    if (type == BbsTopicOperationType.Essence)
                    {
                        IntegralAction integralAction = IntegralAction.BBS_SetTopicElite;
                        // The topic is read back to find its column and creator. Points go to the
                        // topic's creator, not to the user who sets essence, and only in columns
                        // whose category has isIntegral set. Setting essence adds the
                        // BBS_SetTopicElite amount; clearing it calls Reduce with the same action.
                        BbsTopicInfo newItem = GetTopicInfo(typeId);
                        if (new BBsCategoryManager(CurrentUserInfo).GetCategoryInfo(newItem.ColumnTypeID).isIntegral)
                        {
                            string employeeId = newItem.CreatorTypeID;
                            IntegralManager integralMgr = new IntegralManager(CurrentUserInfo);

                            if (isOp)
                            {
                                integralMgr.Increase(employeeId, integralAction);
                            }
                            else
                            {
                                integralMgr.Reduce(employeeId, integralAction);
                            }
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加文章信息
        /// </summary>
        /// <param name="newInfo">文章新信息</param>
        public BbsTopicInfo Add(BbsTopicInfo newInfo, BbsVotoInfo votoInfo, string reciverlist, RelationInfo relation, Dictionary<string, object> formValue = null, List<string> subtbXML = null)
        {
            try
            {
                // In a trial or expired installation, posting stops once SelectTopicCount reaches
                // 100. Example: with 100 stored, the next Add throws TrialVer_MAXData_INFO before
                // anything is written; with 99 stored, it goes ahead.
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    if (DAL.SelectTopicCount() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "文章", 100));
                    }
                }

                // Normalization comes first. It sets the creator, serial number, cleaned bodies
                // and NeedAudit from the column, and the lines below override or read these.
                this.InitTopicInfo(newInfo);

                // Every new topic starts as CheckBefore, whatever status the caller supplied.
                newInfo.Status = CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore);
                //初始化送审状态
                if (newInfo.SendType == null)
                    newInfo.SendType = SendStatusType.Nomal;
                //初始化流转状态
                if (newInfo.CircleType == null)
                    newInfo.CircleType = CircleStatusType.Initialization;
                //初始化仅申请状态
                if (newInfo.ApproveStatus == null)
                    newInfo.ApproveStatus = ApproveStatusType.Appried;
                // This must follow InitTopicInfo, which copied NeedAudit from the column. An Appry
                // send type clears it, so the topic takes the no-audit notification path below.
                if (newInfo.SendType == SendStatusType.Appry)
                    newInfo.NeedAudit = false;
                // DAL.Insert returns 0 on success. -101 means the serial number already exists,
                // and any other non-zero value is a general posting failure. Example: a
                // caller-supplied SerialNumber equal to a stored one gives -101 and
                // ARTICLE_SERIALNUMBER_EXIST.
                int flag = DAL.Insert(newInfo);
                if (flag != 0)
                {
                    if (flag == -101)
                    {
                        throw new BusinessException(UILang.CompanyPlatform.ARTICLE_SERIALNUMBER_EXIST);
                    }
                    else
                    {
                        throw new BusinessException(UILang.CompanyPlatform.ARTICLE_POSTEFAIL);
                    }
                }
                //日志记录
                LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                                                LogAction.New,
                                                CrmBizObjectType.Bbs,
                                                GetLogDescription(newInfo));
                //添加协同人
                var flowCoMgr=new FlowCoEmployeeManager(CrmBizObjectType.Bbs,CurrentUserInfo);
                // Co-workers are linked to newInfo.TypeID, so this step stays after the insert.
                flowCoMgr.RelationObject(relation, newInfo.TypeID);
                //表单处理
                if (newInfo.FormId!=null && newInfo.FormId!=0)
                {
                    // A topic with a form (FormId non-null and non-zero) must bring at least one
                    // value. This check runs after the insert, the log and the co-worker link, so
                    // the topic row already exists when it throws.
                    if (formValue == null || formValue.Keys.Count <= 0)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                    // A missing detail list becomes an empty one, so SetDetailValues always gets
                    // an array.
                    subtbXML = subtbXML ?? new List<string>();
                    var formValueMgr = new FormValueManager(base.CurrentUserInfo);
                    // SetValue returns the key of the saved main values. SetDetailValues needs
                    // that key, so the two calls must keep this order.
                    int formValueKey = formValueMgr.SetValue(newInfo.FormId.Value, newInfo.TypeID, FormDataType.BBS, formValue);
                    formValueMgr.SetDetailValues(newInfo.FormId.Value, formValueKey, newInfo.TypeID, FormDataType.BBS, subtbXML.ToArray());
                }
                List<string> lstReceiver = new List<string>();
                //处理通知到用户的信息
                if (!string.IsNullOrEmpty(reciverlist))
                {
                    // The list is split on commas with no trimming or removal of duplicates. "a,
                    // b," gives "a", " b" and an empty entry.
                    foreach (var item in reciverlist.Split(','))
                    {
                        lstReceiver.Add(item);
                    }
                    // The whole split list is stored as the topic's notice employees, whatever
                    // path the notification takes below.
                    DAL.insertNoticeEmployee(lstReceiver, newInfo.TypeID);
                }

                // A vote is added only when vote details are supplied, the topic asks for a vote
                // (IsVote) and none is recorded yet (HasVote false). ArticleID is set from the new
                // TypeID before the insert.
                if (votoInfo != null && !newInfo.HasVote && newInfo.IsVote)
                {
                    votoInfo.ArticleID = newInfo.TypeID;
                    this.AddVote(votoInfo);
                }

                //更新用户未读信息
                var configInfo = SystemConfigManager.Create<BbsConfigInfo>(true);
                // The summary sent with the unread update is the body with HTML and line breaks
                // removed, cut to 50 characters. A 120-character text keeps its first 50, and a
                // 30-character one is sent whole.
                string abstractClear = StringExt.ClearLine(StringExt.ClearHtml(newInfo.Description));
                if (abstractClear.Length > 50) abstractClear = abstractClear.Substring(0, 50); 
                // For a reply, ParentSubject calls GetTopicInfo on the parent. A parent that
                // cannot be read throws ARTICLE_NOTFIND here, after the reply has been inserted.
                this.DAL.UpdateAfterAddTopic(base.CurrentUserInfo.TypeID, base.CurrentUserInfo.Name, new BbsOpAfter()
                {
                    TypeID = newInfo.TypeID,
                    Subscribe = newInfo.Subscribe,
                    DataType = newInfo.DataType,
                    ParentTypeID = newInfo.ParentTypeID,
                    ColumnTypeID = newInfo.ColumnTypeID,
                    Subject = newInfo.Subject,
                    SelDepartment = newInfo.Department,
                    DescriptionLeft = abstractClear,
                    BBS_REPLY_EXP = configInfo.BBS_REPLY_EXP,
                    BBS_ADD_EXP = configInfo.BBS_ADD_EXP,
                    SelMes = 1,
                    GroupID = string.Empty,
                    ReceiveTypeID = string.Empty,
                    ParentSubject = string.IsNullOrWhiteSpace(newInfo.ParentTypeID) ? string.Empty : this.GetTopicInfo(newInfo.ParentTypeID).Subject,
                    IsSendReply = false,
                    IsSendPost = false
                });

                List<string> lstReceiverBbs = new List<string>();
                //处理重复数据
                var curcategory = new BBsCategoryManager(this.CurrentUserInfo).GetCategoryInfo(newInfo.ColumnTypeID);
                // InitTopicInfo sets DataType to 10 when it is null, so a caller that leaves it
                // empty takes this topic branch. Every other value goes to the reply branch
                // further down.
                if (newInfo.DataType == 1 || newInfo.DataType == 10) //文章或是留言才进行处理
                {
                    // Topics without audit send their notices now. Topics that need audit only
                    // store the receivers, in the else branch.
                    if (!newInfo.NeedAudit)
                    {
                        // Columns with IsAutoOrder or IsAutoAddNews notify every InnerObjectTypeID
                        // that SelectLoginUser returns for the current user. The caller's list and
                        // the column's forced receivers are then ignored.
                        if (curcategory.IsAutoOrder || curcategory.IsAutoAddNews)
                        {
                            var dtc = new ZalvoLio.Business.SystemManage.EmployeeManagerDAL().SelectLoginUser(this.CurrentUserInfo.TypeID);
                            if (dtc != null && dtc.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtc.Rows)
                                {
                                    lstReceiverBbs.Add(dr["InnerObjectTypeID"].ToString());
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the caller's entries are taken as they are, and the
                            // column's forced receivers are added unless already present or equal
                            // to the current user. Example: list "u1,u2" and forced u2, u3 and the
                            // poster give u1, u2, u3.
                            if (!string.IsNullOrEmpty(reciverlist))
                            {
                                foreach (var item in reciverlist.Split(','))
                                {
                                    lstReceiverBbs.Add(item);
                                }
                            }
                            //加入接收邮件通知的接收人
                            {
                                var lstTmp = GetReceiverAddBbs(newInfo.ColumnTypeID);
                                if (lstTmp.Count > 0)
                                {
                                    foreach (var item in lstTmp)
                                    {
                                        if (!lstReceiverBbs.Contains(item) && this.CurrentUserInfo.TypeID != item)
                                            lstReceiverBbs.Add(item);
                                    }
                                }
                            }
                        }
                        // Both sources are reduced to the employees that
                        // BatchValidateTopicReadRight returns for this topic, so receivers without
                        // read rights get no message. A null or empty result means nothing is
                        // sent.
                        lstReceiverBbs = BatchValidateTopicReadRight(lstReceiverBbs, newInfo.TypeID, this.CurrentUserInfo.TypeID);
                        if (lstReceiverBbs != null && lstReceiverBbs.Count > 0)
                        {
                            // The text is the poster's name, " 于 ", the current time, the column
                            // name in 【】 and the subject, followed by a RESLINK token. The token
                            // carries the topic TypeID and the numeric Bbs object type.
                            StringBuilder sb = new StringBuilder();
                            sb.Append(this.CurrentUserInfo.Name);
                            sb.Append(" 于 ");
                            sb.Append(DateTime.Now);
                            sb.Append(" 在【");
                            sb.Append(curcategory.Name);
                            sb.Append("】发表了文章：" + newInfo.Subject);
                            sb.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Bbs + "]』");
                            // Sent in the administrator's name with source type BBS and the new
                            // topic as source, to the filtered receivers only.
                            MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo()
                            {
                                MsgType = MessageType.Normal,
                                Content = sb.ToString(),
                                SenderName = "管理员",
                                SenderTypeID = ConstDefined.AdminTypeID,
                                BeginSendTime = DateTime.Now,
                                IsRead = false,
                                SourceType = MessageSourceType.BBS,
                                SourceTypeID = newInfo.TypeID,
                                Subject = newInfo.Subject
                            }, null, lstReceiverBbs, false, false);
                        }
                    }
                    else 
                    {
                        // For topics that need audit, no message goes out now. The caller's list
                        // is split again and stored through InsertNotifyTo on a fresh DAL, in
                        // addition to the earlier insertNoticeEmployee call.
                        lstReceiverBbs.Clear();
                        if (!string.IsNullOrEmpty(reciverlist))
                        {
                            foreach (var item in reciverlist.Split(','))
                            {
                                lstReceiverBbs.Add(item);
                            }
                            if (lstReceiverBbs.Count > 0)
                                new BBsTopicManagerDAL().InsertNotifyTo(newInfo.TypeID, lstReceiverBbs);
                        }
                    }
                }
                else
                {
                    // Replies: columns with IsAutoOrder or IsAutoReplayNews notify every row of
                    // SelectLoginUser. Other columns gather the parent's creator, earlier repliers
                    // and the column's forced reply receivers.
                    if (curcategory.IsAutoOrder || curcategory.IsAutoReplayNews)
                    {
                        var dtc = new ZalvoLio.Business.SystemManage.EmployeeManagerDAL().SelectLoginUser(this.CurrentUserInfo.TypeID);
                        if (dtc != null && dtc.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dtc.Rows)
                            {
                                lstReceiverBbs.Add(dr["InnerObjectTypeID"].ToString());
                            }
                        }
                    }
                    else
                    {
                        // The parent is read before the receivers are chosen, so a missing parent
                        // throws ARTICLE_NOTFIND here.
                        var parentInfo = GetTopicInfo(newInfo.ParentTypeID);
                        //如果订阅了回复，只发送给订阅者
                        if (IsSubscribe(newInfo.ParentTypeID))
                        {
                            if (parentInfo.CreatorTypeID != this.CurrentUserInfo.TypeID)
                                lstReceiverBbs.Add(parentInfo.CreatorTypeID);
                        }
                        else
                        {
                            //通知到主贴发布人
                            if (newInfo.IsSendPost)
                                if (parentInfo.CreatorTypeID != this.CurrentUserInfo.TypeID)
                                    lstReceiverBbs.Add(parentInfo.CreatorTypeID);
                        }
                        //通知发布主题的回复者
                        if (newInfo.IsSendReply)
                        {
                            // Earlier repliers come from SelectReply and are added without
                            // checking for duplicates, so the parent's creator can appear twice if
                            // they also replied.
                            DataTable dtc = new BBsTopicManagerDAL().SelectReply(newInfo.ParentTypeID, this.CurrentUserInfo.TypeID, newInfo.CreatorTypeID);
                            if (dtc != null && dtc.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtc.Rows)
                                {
                                    lstReceiverBbs.Add(dr["CreatorTypeID"].ToString());
                                }
                            }
                        }
                        //加入接收邮件通知的接收人
                        {
                            var lstTmp = GetReceiverAddReplay(newInfo.ColumnTypeID);
                            if (lstTmp.Count > 0)
                            {
                                foreach (var item in lstTmp)
                                {
                                    if (!lstReceiverBbs.Contains(item) && this.CurrentUserInfo.TypeID != item)
                                        lstReceiverBbs.Add(item);
                                }
                            }
                        }
                    }   
                    // Unlike the topic branch, the reply receivers are not passed through
                    // BatchValidateTopicReadRight before sending.
                    if (lstReceiverBbs != null && lstReceiverBbs.Count > 0)
                    {
                        // The quote is the HTML-free body, cut to its first 20 characters plus
                        // "..." when longer. A 25-character reply quotes 20 characters and the
                        // dots; a 20-character one is quoted whole.
                        string desc = StringExt.ClearHtml(newInfo.Description);
                        StringBuilder sb = new StringBuilder();
                        sb.Append(this.CurrentUserInfo.Name);
                        sb.Append(" 于{0}");
                        sb.Append("在【");
                        sb.Append(curcategory.Name);
                        sb.Append("】回复了文章：" + newInfo.Subject);
                        sb.Append("，内容引文：" + (desc.Length>20 ? desc.Substring(0, 20) +"..." : desc));
                        sb.Append("『[RESLINK:查看详情|" + newInfo.ParentTypeID + "|" + (int)CrmBizObjectType.Bbs + "]』");
                        string content = sb.ToString();
                        // Every space is removed from the joined text, including spaces in the
                        // user name, column name, subject and quote, so "Hello World" becomes
                        // "HelloWorld". The time is put in afterwards, so its own spaces survive.
                        // A subject that itself contains "{0}" also receives the time.
                        content = content.Replace(" ", "");
                        // The placeholder is replaced as plain text, so braces typed in the
                        // subject or reply text are kept as they are.
                        content = content.Replace("{0}", DateTime.Now.ToString());
                        // Source type is BBSReplay and the source is the reply's own TypeID. The
                        // RESLINK inside the text points to the parent topic.
                        MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo()
                        { 
                            MsgType = MessageType.Normal,
                            Content = content,
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.BBSReplay,
                            SourceTypeID = newInfo.TypeID,
                            Subject = newInfo.Subject
                        }, null, lstReceiverBbs, false, false);
                    } 
                }
                // Every successful Add ends by queuing a waiting background BBS task for the new
                // topic or reply. Any exception earlier in the method skips it.
                BehindTaskManager behindTaskMgr = new BehindTaskManager(CurrentUserInfo);
                behindTaskMgr.Add(new BehindTaskInfo()
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.BBS,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = newInfo.TypeID,
                    ErrorCount = 0
                });
                return newInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Normalizes a topic before it is written, for both Add and Edit. It fills defaults for
        /// nullable and blank fields, copies the finish and audit settings from the column, derives
        /// CheckType from OrderOfSign and precomputes the cleaned bodies with DataCleaningOk set to
        /// 1.
        /// </summary>
        private void InitTopicInfo(BbsTopicInfo newInfo)
        {
            // The column category is read once and supplies OptionFinish and NeedAudit below.
            var categoryinfo = new BBsCategoryManager(this.CurrentUserInfo).GetCategoryInfo(newInfo.ColumnTypeID);


            // Always the current user, so an Edit also sets CreatorTypeID to the editing user on
            // the object passed to DAL.Update.
            newInfo.CreatorTypeID = base.CurrentUserInfo.TypeID;

            // A missing DataType becomes 10, which Add treats as a topic and not a reply.
            newInfo.DataType = newInfo.DataType.HasValue?newInfo.DataType:10;
            // A serial number given by the caller is kept. A blank one gets a generated value from
            // GetSerialNumber.
            newInfo.SerialNumber = string.IsNullOrWhiteSpace(newInfo.SerialNumber) ? GetSerialNumber() : newInfo.SerialNumber;
            // An empty editor paragraph "<p></p>" counts as no body. Null or whitespace becomes
            // empty, so Description is never null from here on and its Length is safe to read.
            newInfo.Description = string.IsNullOrWhiteSpace(newInfo.Description) || newInfo.Description == "<p></p>" ? string.Empty : newInfo.Description;
            if (newInfo.MobilePostData.HasValue)
            {
                // For mobile posts (MobilePostData 1), line breaks are turned into BR tags before
                // the length is taken, so DescriptionLength counts the converted text.
                if (newInfo.MobilePostData.Value == 1)
                {
                    newInfo.Description = StringExt.LineToBR(newInfo.Description);
                }
            }
            newInfo.DescriptionLength = newInfo.Description.Length;
            newInfo.ParentTypeID = string.IsNullOrWhiteSpace(newInfo.ParentTypeID) ? string.Empty : newInfo.ParentTypeID;
            // The lock password is kept only when Locked is true and the password is not blank. An
            // unlocked topic always stores an empty password.
            newInfo.LockedPassword = (newInfo.Locked == true && !string.IsNullOrWhiteSpace(newInfo.LockedPassword)) ? newInfo.LockedPassword : string.Empty;
            newInfo.Classification1 = newInfo.Classification1.HasValue ? newInfo.Classification1 : 0;
            newInfo.Classification2 = newInfo.Classification2.HasValue ? newInfo.Classification2 : 0;
            newInfo.Classification3 = newInfo.Classification3.HasValue ? newInfo.Classification3 : 0;
            newInfo.OrderOfSign = string.IsNullOrWhiteSpace(newInfo.OrderOfSign) ? string.Empty : newInfo.OrderOfSign;
            newInfo.WayOfSendMessage = string.IsNullOrWhiteSpace(newInfo.WayOfSendMessage) ? string.Empty : newInfo.WayOfSendMessage;
            newInfo.Department = string.IsNullOrWhiteSpace(newInfo.Department) ? string.Empty : newInfo.Department;
            newInfo.DepartmentRange = newInfo.DepartmentRange.HasValue ? newInfo.DepartmentRange : 0;
            newInfo.EmotionIndex = newInfo.EmotionIndex.HasValue ? newInfo.EmotionIndex : 1;
            // IsFinish is the inverse of the column's OptionFinish: a column with the finish
            // option starts topics unfinished.
            newInfo.IsFinish = !categoryinfo.OptionFinish;
            // Any value from the caller is replaced by the column's setting. Add may then clear it
            // again for an Appry send type.
            newInfo.NeedAudit = categoryinfo.NeedAudit;
            newInfo.ReplyFormId = newInfo.ReplyFormId.HasValue ? newInfo.ReplyFormId : 0;
            // OrderOfSign holds the numeric value of a CheckMethodType. Blank means
            // Sequence. A non-numeric value throws FormatException, which callers see as
            // ProgramException.
            newInfo.CheckType = string.IsNullOrWhiteSpace(newInfo.OrderOfSign) ? CheckMethodType.Sequence : (CheckMethodType)(Convert.ToInt32(newInfo.OrderOfSign));
            // The cleaned forms are built with the same two StringExt routines that
            // GetAbstractAndMobileDescption uses. Setting the flag to 1 means reads of new or
            // edited topics skip that work.
            newInfo.ClearHtmlAbstract = StringExt.ClearHtml(newInfo.Description);
            newInfo.MobileDescription = StringExt.HtmlDataClearingForMobile(newInfo.Description);
            newInfo.DataCleaningOk = 1;
        }

        /// <summary>
        /// 编辑文章信息
        /// </summary>
        /// <param name="newInfo">文章新信息</param>
        public void Edit(BbsTopicInfo newInfo, BbsVotoInfo votoInfo, RelationInfo relation, Dictionary<string, object> formValue = null, List<string> sbtbXML = null, bool isReplyEdit=false)
        {
            try
            {
                // Edit follows Add's order without the trial limit, status defaults or insert
                // result codes: normalize, update, log, link co-workers, save form values, handle
                // the vote, notify and queue the background task.
                this.InitTopicInfo(newInfo);

                // After InitTopicInfo, ParentTypeID is either a value or empty. A main topic uses
                // its own TypeID as the parent when the repliers are looked up.
                string parentTypeId = !string.IsNullOrEmpty(newInfo.ParentTypeID) ? newInfo.ParentTypeID : newInfo.TypeID;

                DAL.Update(base.CurrentUserInfo.TypeID, newInfo);

                LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                                LogAction.Update,
                                CrmBizObjectType.Bbs,
                                GetLogDescription(newInfo));

                var flowCoMgr = new FlowCoEmployeeManager(CrmBizObjectType.Bbs, CurrentUserInfo);
                flowCoMgr.RelationObject(relation, newInfo.TypeID);

                sbtbXML = sbtbXML ?? new List<string>();

                // A reply edit saves against ReplyFormId and a topic edit against FormId. Both
                // require non-empty values when the form id is set, and both checks run after
                // DAL.Update, so the row has already changed when they throw.
                if (isReplyEdit) //编辑回复，走扩展表单
                {
                    if (newInfo.ReplyFormId != null && newInfo.ReplyFormId != 0)
                    {
                        if (formValue == null || formValue.Keys.Count <= 0)
                        {
                            throw new BusinessException(Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                        }

                        var formValueManager = new FormValueManager(base.CurrentUserInfo);
                        int formValueKey = formValueManager.SetValue(newInfo.ReplyFormId.Value, newInfo.TypeID, FormDataType.BBS, formValue);
                        formValueManager.SetDetailValues(newInfo.ReplyFormId.Value, formValueKey, newInfo.TypeID, FormDataType.BBS, sbtbXML.ToArray());
                    }
                }
                else //编辑文章
                {
                    if (newInfo.FormId != null && newInfo.FormId != 0)
                    {
                        if (formValue == null || formValue.Keys.Count <= 0)
                        {
                            throw new BusinessException(Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                        }

                        var formValueManager = new FormValueManager(base.CurrentUserInfo);
                        int formValueKey = formValueManager.SetValue(newInfo.FormId.Value, newInfo.TypeID, FormDataType.BBS, formValue);
                        formValueManager.SetDetailValues(newInfo.FormId.Value, formValueKey, newInfo.TypeID, FormDataType.BBS, sbtbXML.ToArray());
                    }
                }

                //投票选项编辑SQL集成
                if (votoInfo != null && newInfo.IsVote)
                {
                    // With no vote recorded yet, one is created for this topic. For an existing
                    // vote, only the flag that lets others see the results is updated; other vote
                    // details stay as stored.
                    if (!newInfo.HasVote)
                    {
                        votoInfo.ArticleID = newInfo.TypeID;
                        this.AddVote(votoInfo);
                    }
                    else
                    {
                        this.UpdateAllowViewVoteResultForOtherMan(votoInfo.AllowViewVoteResultForOtherMan, newInfo.TypeID);
                    }
                }
                List<string> lstReceiver = new List<string>();
                // The topic is read again and its stored creator is compared with
                // newInfo.CreatorTypeID, which InitTopicInfo set to the editing user. An author
                // editing their own topic is therefore not notified, and anyone else editing
                // notifies the author.
                if (newInfo.IsSendPost)
                {
                    var parentInfo = GetTopicInfo(newInfo.TypeID);
                    if (parentInfo.CreatorTypeID != newInfo.CreatorTypeID)
                        lstReceiver.Add(parentInfo.CreatorTypeID);
                }
                if (newInfo.IsSendReply)
                {
                    // Repliers of the parent, or of the topic itself when it is a main topic, are
                    // added without removing duplicates.
                    DataTable dtc = new BBsTopicManagerDAL().SelectReply(parentTypeId, this.CurrentUserInfo.TypeID, newInfo.CreatorTypeID);
                    if (dtc != null && dtc.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtc.Rows)
                        {
                            lstReceiver.Add(dr["CreatorTypeID"].ToString());
                        }
                    }
                }
                // The "修改了文章" message goes out only when someone was collected, sent as
                // administrator with no read-right filtering.
                if (lstReceiver != null && lstReceiver.Count > 0)
                {
                    var curcategory = new BBsCategoryManager(this.CurrentUserInfo).GetCategoryInfo(newInfo.ColumnTypeID);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(this.CurrentUserInfo.Name);
                    sb.Append(" 于");
                    sb.Append(DateTime.Now);
                    sb.Append("在【");
                    sb.Append(curcategory.Name);
                    sb.Append("】修改了文章：" + newInfo.Subject);
                    sb.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Bbs + "]』");
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Normal,
                        Content = sb.ToString(),
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.BBS,
                        SourceTypeID = newInfo.TypeID,
                        Subject = newInfo.Subject
                    }, null, lstReceiver, false, false);
                }


                // The background task is queued after every successful edit, whether or not a
                // message was sent.
                BehindTaskManager behindTaskMgr = new BehindTaskManager(CurrentUserInfo);
                behindTaskMgr.Add(new BehindTaskInfo()
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.BBS,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = newInfo.TypeID,
                    ErrorCount = 0
                });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取广播末端
        /// </summary>
        /// <param name="topicTypeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicInfo(string topicTypeId, bool onlyIncludeMainTopic = false, int pageIndex = 1, int pageSize = 20)
        {
            // Unlike GetTopicReplyInfo, an empty page throws ARTICLE_NOTFIND, including a
            // pageIndex past the last page. Every returned row is cleaned and emotion-converted.
            try
            {
                List<BbsTopicInfo> list = new List<BbsTopicInfo>();
                int totalCount = 0;
                // The total comes from the DAL out parameter and does not depend on how many rows
                // this page holds.
                var dt = DAL.SelectTopicInfo(topicTypeId, out totalCount, onlyIncludeMainTopic, pageIndex, pageSize);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new BbsTopicInfo(row));
                    }
                }
                else
                    throw new BusinessException(UILang.CompanyPlatform.ARTICLE_NOTFIND);
                list.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                    //解析emotion
                    item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                    item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                    item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                });

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = list,
                    TotalCount = totalCount
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取广播末端
        /// </summary>
        /// <param name="topicTypeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopicReplyInfo(string topicTypeId, int pageIndex = 1, int pageSize = 20, bool isFormatEmotion = true)
        {
            try
            {
                List<BbsTopicInfo> list = new List<BbsTopicInfo>();
                int totalCount = 0;
                // An empty page returns an empty list with the DAL total instead of throwing. With
                // isFormatEmotion false the rows are still cleaned, but emotion codes stay as
                // text.
                var dt = DAL.SelectTopicReplyInfo(topicTypeId, out totalCount, pageIndex, pageSize);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new BbsTopicInfo(row));
                    }
                }
                list.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                    if (isFormatEmotion)
                    {
                        //解析emotion
                        item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                        item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                        item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                    }
                });

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = list,
                    TotalCount = totalCount
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取文章追踪
        /// </summary>
        /// <returns></returns>
        public List<BbsSubscribeInfo> GetBbsSubscribeList(string typeId)
        {
            try
            {
                List<BbsSubscribeInfo> list = new List<BbsSubscribeInfo>();

                // Only the current user's subscriptions for this topic are listed.
                foreach (DataRow row in DAL.SelectSubscribeList(base.CurrentUserInfo.TypeID, typeId).Rows)
                {
                    list.Add(new BbsSubscribeInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否跟踪过
        /// </summary>
        /// <returns></returns>
        public bool IsSubscribe(string typeId)
        {
            try
            {
                // Any positive count means the current user follows the topic, and zero means not.
                return DAL.SelectSubscribeCount(base.CurrentUserInfo.TypeID, typeId) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 增加点击统计
        /// </summary>
        /// <param name="typeID"></param>
        public void UpdateClickCount(string typeID)
        {
            // These three counter updates have no try/catch, so DAL exceptions reach the caller
            // without being logged or wrapped.
            DAL.UpdateClickCount(typeID);
        }

        /// <summary>
        /// 增加附件统计
        /// </summary>
        /// <param name="typeID"></param>
        public void UpdateAnnexCount(string typeID)
        {
            DAL.UpdateAnnexCount(typeID);
        }

        /// <summary>
        /// 增加回复统计
        /// </summary>
        /// <param name="typeID"></param>
        public void UpdateReplayCount(string columnTypeID, string typeID)
        {
            // The column TypeID is passed along with the topic, as the DAL requires both.
            DAL.UpdateReplayCount(columnTypeID, typeID);
        }

        /// <summary>
        /// 获取文章相干单位列表
        /// </summary>
        /// <returns></returns>
        public List<InterunitInfo> GetTopicCoInterunitList(string topicTypeId)
        {
            try
            {
                List<InterunitInfo> list = new List<InterunitInfo>();

                BasicObjectManagerDAL interunitDAL = new BasicObjectManagerDAL();
                // Lists the Interunit objects linked to this topic for the current user. The
                // arguments 0 and true are passed through unchanged.
                foreach (DataRow row in interunitDAL.SelectCoObjectListByObject(base.CurrentUserInfo.TypeID, CrmBizObjectType.Bbs, topicTypeId, CrmBizObjectType.Interunit, 0, true).Rows)
                {
                    list.Add(new InterunitInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 设置文章相干单位
        /// </summary>
        /// <param name="topicTypeId">文章的TypeId</param>
        /// <param name="interunits">设置的列表</param>
        public void SetTopicCoInterunit(string topicTypeId, List<string> interunits)
        {
            try
            {
                // The whole interunit list goes to BatchSaveCoObject in a single call, keyed by
                // the current user, the Bbs type and the topic.
                new BasicObjectManagerDAL().BatchSaveCoObject(base.CurrentUserInfo.TypeID, CrmBizObjectType.Bbs, topicTypeId, CrmBizObjectType.Interunit, interunits);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        public void AddVote(BbsVotoInfo votoInfo)
        {
            try
            {
                // The caller must set ArticleID first, as Add and Edit do before calling this.
                DAL.InsertVoteInfo(votoInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 保存投票结果
        /// </summary>
        /// <param name="VoteId">voteID</param>
        /// <param name="list">选择的结果</param>
        /// <param name="employeeId">当前员工id</param>
        public void SaveVoteResult(int VoteId, List<string> list, string employeeId)
        {
            try
            {
                // An empty selection does nothing. A null list throws NullReferenceException,
                // which is rethrown as ProgramException. Each entry must parse as Int32: "3"
                // becomes 3, and "x" throws FormatException.
                if (list.Count > 0)
                {
                    List<int> mlist = new List<int>();
                    foreach (string item in list)
                    {
                        mlist.Add(Convert.ToInt32(item));
                    }

                    DAL.UpdateVoteResult(VoteId, mlist, employeeId);

                    // After the choices are saved, IsVoteEnd decides whether the vote is over. If
                    // it is, the topic's creator gets one message built from the first row that
                    // selectBBSByVoteId returns.
                    if (IsVoteEnd(VoteId))
                    {
                        DataTable dtc = DAL.selectBBSByVoteId(VoteId);
                        if (dtc != null && dtc.Rows.Count > 0)
                        {
                            List<string> lst = new List<string>();
                            lst.Add(dtc.Rows[0]["CreatorTypeID"].ToString());
                            StringBuilder sb = new StringBuilder();
                            sb.Append("你于");
                            // The creation date is inserted as the row value's ToString text, so
                            // its format follows the current culture.
                            sb.Append(dtc.Rows[0]["CreateDate"].ToString());
                            sb.Append("发表了文章【");
                            sb.Append(dtc.Rows[0]["Subject"].ToString());
                            sb.Append("】：投票已结束");
                            sb.Append("『[RESLINK:查看详情|" + dtc.Rows[0]["TypeID"].ToString() + "|" + (int)CrmBizObjectType.Bbs + "]』");
                            // SourceType is default(MessageSourceType), the enum's zero value, not
                            // BBS as in the other BBS messages.
                            MessageManager.Instance.SendWithoutException(base.CurrentUserInfo, new CrmImMessageInfo()
                            {
                                MsgType = MessageType.Normal,
                                Content = sb.ToString(),
                                SenderName = "管理员",
                                SenderTypeID = ConstDefined.AdminTypeID,
                                BeginSendTime = DateTime.Now,
                                IsRead = false,
                                SourceType = default(MessageSourceType),
                                SourceTypeID = dtc.Rows[0]["TypeID"].ToString(),
                                Subject = dtc.Rows[0]["Subject"].ToString()
                            }, null, lst, false, false);
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取文章的投票信息
        /// </summary>
        /// <param name="topicId">文章的TYPEID</param>
        /// <returns></returns>
        public BbsVotoInfo GetTopicVotoInfo(string topicId)
        {
            try
            {
                DataSet dataSet = DAL.SelectTopicVotoInfo(topicId);
                // If the first table has no rows, null is returned and callers must handle it.
                // Otherwise the whole DataSet, all its tables, goes to the BbsVotoInfo
                // constructor.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    return new BbsVotoInfo(dataSet);
                }
                else
                    return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新投票是否对其他人可见
        /// </summary>
        /// <param name="AllowViewVoteResultForOtherMan">投票是否对其他人可见</param>
        /// <param name="articleID">文章ID</param>
        public void UpdateAllowViewVoteResultForOtherMan(bool AllowViewVoteResultForOtherMan, string articleID)
        {
            try
            {
                DAL.UpdateAllowViewVoteResultForOtherMan(AllowViewVoteResultForOtherMan, articleID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否存在该文章的投票纪录，并且判断当前用户是否存在投票权利
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="employeeId"></param>
        /// <param name="hasVoteRight"></param>
        /// <returns></returns>
        public bool IsExistVoteRecordAndHasVoteRight(string topicId, string employeeId, ref bool hasVoteRight)
        {
            try
            {
                // The DAL returns a count, and any positive count means a vote record exists.
                // hasVoteRight is written by the DAL through ref, so the caller's starting value
                // matters only if the DAL leaves it alone.
                return DAL.IsExistVoteRecordAndHasVoteRight(topicId, employeeId, ref hasVoteRight) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 评分 
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="starNum"></param>
        public void SetStarLevel(string topicId, float starNum)
        {
            try
            {
                // The topic is read first; a missing topic throws ARTICLE_NOTFIND. Only columns
                // whose category has isIntegral set take ratings at all; elsewhere nothing is
                // stored and the star level stays as it is.
                var newItem = GetTopicInfo(topicId);

                if (new BBsCategoryManager(CurrentUserInfo).GetCategoryInfo(newItem.ColumnTypeID).isIntegral)
                {
                    IntegralManager integralMgr = new IntegralManager(CurrentUserInfo);
                    string employeeId = newItem.CreatorTypeID;

                    IntegralAction integralAction = IntegralAction.BBS_FourDotFiveToFiveStar;

                    // Exact float comparisons choose the points action, and the first matching
                    // test wins, overwriting the starting value. 3 and 3.5 give
                    // ThreeToThreeDotFive, 4 gives ThreeDotFiveToFour, 4.5 gives FourToFourDotFive
                    // and 5 gives FourDotFiveToFive. Any other value, such as 2.5 or 4.2, gives
                    // None.
                    if (starNum == 3 || starNum == 3.5f)
                    {
                        integralAction = IntegralAction.BBS_ThreeToThreeDotFiveStar;
                    }
                    else if (starNum == 3.5f || starNum == 4)
                    {
                        integralAction = IntegralAction.BBS_ThreeDotFiveToFourStar;
                    }
                    else if (starNum == 4 || starNum == 4.5f)
                    {
                        integralAction = IntegralAction.BBS_FourToFourDotFiveStar;
                    }
                    else if (starNum == 5)
                    {
                        integralAction = IntegralAction.BBS_FourDotFiveToFiveStar;
                    }
                    else
                    {
                        integralAction = IntegralAction.None;
                    }

                    if (integralAction != IntegralAction.None)
                    {
                        // The points go to the topic's creator, while the rating record below is
                        // stored under the rating user.
                        integralMgr.Increase(employeeId, integralAction);
                    }

                    // Every rating is stored under BBS_ThreeDotFiveToFourStar whatever star count was given.
                    // GetRateAverage reads the same key, so both must use the same action for the
                    // average to include it.
                    integralMgr.IntegralRecordAdd(base.CurrentUserInfo.TypeID, IntegralAction.BBS_ThreeDotFiveToFourStar, CrmBizObjectType.Bbs, topicId, starNum);
                    // The stored star level is the average that GetRateAverage returns after this
                    // rating is recorded, so the new rating is part of it.
                    DAL.SetStarLevel(topicId, integralMgr.GetRateAverage(IntegralAction.BBS_ThreeDotFiveToFourStar, CrmBizObjectType.Bbs, topicId));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 投票是否结束
        /// </summary>
        /// <param name="voteId"></param>
        /// <returns></returns>
        public bool IsVoteEnd(int voteId)
        {
            // The vote counts as ended when SelectResult returns null or no rows; any returned row
            // means it is still open. There is no try/catch, so DAL errors propagate unwrapped.
            DataTable dtc = DAL.SelectResult(voteId);
            if (dtc != null && dtc.Rows.Count > 0)
                return false;
            else
                return true;
        }

        private string GetLogDescription(BbsTopicInfo newInfo)
        {
            // Builds "TypeID:", "文章标题:" and "文章内容:" entries, each followed by the log separator,
            // with the full HTML body. Example: TypeID:X, Seg, 文章标题:Title, Seg, 文章内容:<p>text</p>,
            // Seg.
            StringBuilder sb = new StringBuilder();
            sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            sb.Append("文章标题:" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            sb.Append("文章内容:" + newInfo.Description + LogInfoManager.Singleton.Seg);
            return sb.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // GetTopicInfo is used, so a missing topic throws ARTICLE_NOTFIND instead of producing
            // an empty description.
            BbsTopicInfo newInfo = GetTopicInfo(typeId);
            return this.GetLogDescription(newInfo);
        }

        /// <summary>
        /// 获取全文检索搜索结果
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetBBSFastSeachResult(string employeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                int totalCount = 0;

                // The employee id, and any non-blank keywords, go through ReplaceSqlInjectChar
                // before the DAL call. filter.Keywords is rewritten on the caller's own object.
                employeeTypeID = StringExt.ReplaceSqlInjectChar(employeeTypeID);
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }

                BBsTopicManagerDAL DAL = new BBsTopicManagerDAL();
                DataTable dataTable = DAL.SelectBBSFastSeachResult(employeeTypeID, filter, out totalCount);

                // The total comes from the DAL out parameter. Each row is then cleaned and
                // emotion-converted like the main list.
                ListAndTotalCount<BbsTopicInfo> results = new ListAndTotalCount<BbsTopicInfo> { TotalCount = totalCount, List = new List<BbsTopicInfo>() };

                foreach (DataRow dr in dataTable.Rows)
                {
                    results.List.Add(new BbsTopicInfo(dr));
                }
                results.List.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                    //解析emotion
                    item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                    item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                    item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                });
                return results;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取未关联指定对象的文章列表
        /// </summary>
        public List<object> GetNoCoTopicList(CrmBizObjectType objectType, string objectTypeId, string viewEmployeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                BBsTopicManagerDAL DAL = new BBsTopicManagerDAL();
                // Returns topics not linked to the given object, as seen by viewEmployeeTypeID,
                // using a local DAL instance.
                DataTable dataTable = DAL.SelectNoCoTopicList(objectType, objectTypeId, viewEmployeeTypeID, filter);

                List<object> results = new List<object>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Each row becomes an anonymous object. CreateDate and ShowCreator are
                    // converted, so a DBNull in either throws InvalidCastException, which is
                    // rethrown as ProgramException.
                    results.Add(
                        new
                        {
                            TypeID = dr["TypeID"],
                            ColumnTypeID = dr["ColumnTypeID"],
                            Subject = dr["Subject"],
                            CreatorTypeID = dr["CreatorTypeID"],
                            CreateDate = Convert.ToDateTime(dr["CreateDate"]),
                            ColumnName = dr["ColumnName"],
                            CreatorName = dr["CreatorName"],
                            ShowCreator = Convert.ToBoolean(dr["ShowCreator"])
                        });
                }
                return results;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取图片新闻列表
        /// </summary>
        public ListAndTotalCount<object> GetNoPictureTopicList(string viewEmployeeTypeID, TopicFilter filter)
        {
            try
            {
                BBsTopicManagerDAL DAL = new BBsTopicManagerDAL();
                // The table comes from a local DAL. TotalCount is read from filter.TotalCount
                // after this call, so it holds whatever the DAL leaves there.
                DataTable dataTable = DAL.SelectNoPictureTopicList(viewEmployeeTypeID, filter);

                var result = new ListAndTotalCount<object>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    // The same shape as GetNoCoTopicList with the numeric ID added; the same
                    // DBNull rule holds for CreateDate and ShowCreator.
                    result.List.Add(
                        new
                        {
                            ID = dr["ID"],
                            TypeID = dr["TypeID"],
                            ColumnTypeID = dr["ColumnTypeID"],
                            Subject = dr["Subject"],
                            CreatorTypeID = dr["CreatorTypeID"],
                            CreateDate = Convert.ToDateTime(dr["CreateDate"]),
                            ColumnName = dr["ColumnName"],
                            CreatorName = dr["CreatorName"],
                            ShowCreator = Convert.ToBoolean(dr["ShowCreator"])
                        });
                }
                result.TotalCount = filter.TotalCount;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取文章栏目需要强制接受文章通知的人员
        /// </summary>
        /// <returns></returns>
        public List<string> GetReceiverAddBbs(string columnTypeID)
        {
            try
            {
                List<string> lst = new List<string>();
                // The first column of each row is taken as an employee id. Duplicates are kept;
                // Add removes them against its own list.
                var dt = new BBsTopicManagerDAL().SelectBbsNotifyAdd(columnTypeID);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(dr[0].ToString());
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取栏目需要强制接受回复通知的人员
        /// </summary>
        /// <returns></returns>
        public List<string> GetReceiverAddReplay(string columnTypeID)
        {
            try
            {
                List<string> lst = new List<string>();
                // The reply counterpart of GetReceiverAddBbs, reading the column's forced reply
                // receivers the same way.
                var dt = new BBsTopicManagerDAL().SelectBbsNotifyReplay(columnTypeID);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(dr[0].ToString());
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 批量验证员工是否有查看文章Topic的权利
        /// </summary> 
        /// <param name="employeelst"></param>
        /// <param name="topicID"></param>
        /// <param name="currEmployeeTypeID"></param>
        /// <returns></returns>
        public List<string> BatchValidateTopicReadRight(List<string> employeelst, string topicID, string currEmployeeTypeID)
        {
            try
            {
                // The candidates are joined with commas, so ["a","b"] becomes "a,b", and an empty
                // list sends an empty string. Only ids returned in the EmployeeTypeID column
                // survive, so the result can be shorter than the input and follows the table's
                // order.
                string strIDs = string.Join(",", employeelst);
                return new BBsTopicManagerDAL().BatchValidateTopicReadRight(strIDs, topicID, currEmployeeTypeID)
                                           .Rows
                                           .Cast<DataRow>()
                                           .Select(row => row["EmployeeTypeID"].ToString())
                                           .ToList();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 我负责的
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetListMine(BbsBaseFilter search)
        {
            try
            {
                // Keywords are trimmed and then cut to 50 characters: "  abc  " becomes "abc", and
                // a 70-character phrase keeps its first 50. Whitespace-only keywords skip both
                // steps and reach the DAL unchanged. GetListCheck, GetListSign and GetListAll
                // repeat these steps.
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }

                var dataTable = new BBsTopicManagerDAL().GetListMine(search);

                // Rows are mapped without cleaning or emotion conversion. TotalCount is read back
                // from search after the DAL call.
                List<BbsTopicInfo> list = dataTable.Rows.Cast<DataRow>().Select(row => new BbsTopicInfo(row)).ToList();

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = search.TotalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 需我审批
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetListCheck(BbsBaseFilter search)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }

                // Same keyword trimming and 50-character cut as GetListMine. Only the DAL query
                // differs, and TotalCount is again read from search.
                var dataTable = new BBsTopicManagerDAL().GetListCheck(search);

                List<BbsTopicInfo> list = dataTable.Rows.Cast<DataRow>().Select(row => new BbsTopicInfo(row)).ToList();

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = search.TotalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 需我签收
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetListSign(BbsBaseFilter search)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }

                // Same keyword handling and result shape as GetListMine, using the DAL's sign-off
                // query.
                var dataTable = new BBsTopicManagerDAL().GetListSign(search);

                List<BbsTopicInfo> list = dataTable.Rows.Cast<DataRow>().Select(row => new BbsTopicInfo(row)).ToList();

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = search.TotalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 所有文章列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetListAll(BbsBaseFilter search)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }

                // Same keyword handling and result shape as GetListMine, using the DAL's
                // all-topics query.
                var dataTable = new BBsTopicManagerDAL().GetListAll(search);

                List<BbsTopicInfo> list = dataTable.Rows.Cast<DataRow>().Select(row => new BbsTopicInfo(row)).ToList();

                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = search.TotalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 发送审批消息
        ///  微信功能加入
        /// </summary>
        public void BbsCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult,
            CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // Sends the messages that follow one decision, fe.Opinion, on topic fe.CoObjectID.
            // Opinions match case-sensitively: "Yes", "No", "Null" and "Cancel"; any other value
            // sends nothing. Send errors are gathered into msgResult.Errors, not thrown. A missing
            // topic throws from GetTopicInfo, so the null check after it never stops the method.
            var bbsInfo = GetTopicInfo(fe.CoObjectID);
            if (bbsInfo == null)
                return;
            // One message object serves every send below. The final all-passed notices change its
            // sender to the administrator in place.
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.Normal,
                SenderName = base.CurrentUserInfo.Name,
                SenderTypeID = base.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BBSAudit,
                SourceTypeID = fe.CoObjectID
            };
            List<string> lst = new List<string>(); 
            switch (fe.Opinion)
            { 
                case "Yes":
                    lst.Clear();
                    // In sequential approval, the next approver is the first row that
                    // SelectNextCheck returns. With no row, or with any other CheckType, no
                    // request goes out.
                    if (bbsInfo.CheckType == CheckMethodType.Sequence)
                    {
                        var nextCheck = new BBsTopicManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (nextCheck != null && nextCheck.Rows.Count > 0)
                        {
                            lst.Add(nextCheck.Rows[0]["EmployeeTypeID"].ToString());
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                // wxmessageinfo is reused: each send overwrites its content, title
                                // and receivers. toUser points at the same list lst, which is
                                // later cleared and refilled, so the caller's object ends up
                                // showing the last send's text and lst's final contents.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批文章【{1}】", CurrentUserInfo.Name, bbsInfo.Subject);
                                wxmessageinfo.Title = "文章审批";
                                wxmessageinfo.toUser = lst;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    lst.Clear();
                    lst.Add(bbsInfo.CreatorTypeID);
                    // The creator always gets the result of this single approval, whatever happens
                    // with the next approver.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已同意文章【{1}】", CurrentUserInfo.Name, bbsInfo.Subject);
                        wxmessageinfo.Title = "文章审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // CheckStatus is the stored status read when the topic was loaded at the
                    // start. The all-passed message goes out only if the stored status already
                    // reads CheckPass at that moment.
                    if (bbsInfo.CheckStatus == CheckStateType.CheckPass)
                    {
                        lst.Clear();
                        lst.Add(bbsInfo.CreatorTypeID);
                        msgInfo.SenderName = "管理员";
                        msgInfo.SenderTypeID = ConstDefined.AdminTypeID;
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("文章【{0}】已全部审批通过", bbsInfo.Subject);
                            wxmessageinfo.Title = "文章审批结果";
                            wxmessageinfo.toUser = lst;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    return;
                case "No":
                    // A rejection first tells the creator, then every co-employee except the
                    // current user, so the creator can get two messages if also a co-employee.
                    lst.Clear();
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已否决文章【{1}】", base.CurrentUserInfo.Name, bbsInfo.Subject);
                        wxmessageinfo.Title = "文章审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    lst.Clear();
                    // The Where clause removes the current user again, after
                    // GetAllCoEmployeeExSelf. If no one is left, no second message or WeChat send
                    // is made.
                    lst.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.Bbs,base.CurrentUserInfo).GetAllCoEmployeeExSelf(bbsInfo.TypeID).Where(s => {
                        return base.CurrentUserInfo.TypeID != s;
                    }));
                    if (lst.Count > 0)
                    {
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决文章【{1}】", base.CurrentUserInfo.Name, bbsInfo.Subject);
                            wxmessageinfo.Title = "文章审批结果";
                            wxmessageinfo.toUser = lst;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    } 
                    return;
                case "Null":
                    // A remark without a decision: nothing is sent unless the remark has text. It
                    // then goes in one message to all co-employees except the current user, plus
                    // the creator, who is appended even if already in the list.
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                        return;
                    lst.Clear();
                    lst.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.Bbs, base.CurrentUserInfo).GetAllCoEmployeeExSelf(bbsInfo.TypeID).Where(s =>
                    {
                        return base.CurrentUserInfo.TypeID != s;
                    }));
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject,fe.Opinion,false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为文章【{1}】写了以下审批批注：{2}", base.CurrentUserInfo.Name, bbsInfo.Subject, fe.Remark);
                        wxmessageinfo.Title = "文章审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    return;
                case "Cancel":
                    // Handled like "Yes": the next approver gets a request in sequential mode, the
                    // creator gets the opinion, and the all-passed notice follows when the status
                    // is CheckPass. That final notice passes lower-case "yes" as the opinion,
                    // where the "Yes" case passes fe.Opinion.
                    lst.Clear();
                    if (bbsInfo.CheckType == CheckMethodType.Sequence)
                    {
                        var nextCheck = new BBsTopicManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (nextCheck != null && nextCheck.Rows.Count > 0)
                        {
                            lst.Add(nextCheck.Rows[0]["EmployeeTypeID"].ToString());
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批文章【{1}】", CurrentUserInfo.Name, bbsInfo.Subject);
                                wxmessageinfo.Title = "文章审批";
                                wxmessageinfo.toUser = lst;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    lst.Clear();
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为文章【{1}】的审批意见是【忽略】{2}", base.CurrentUserInfo.Name, bbsInfo.Subject, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：");
                        wxmessageinfo.Title = "文章审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    if (bbsInfo.CheckStatus == CheckStateType.CheckPass)
                    {
                        lst.Clear();
                        lst.Add(bbsInfo.CreatorTypeID);
                        msgInfo.SenderName = "管理员";
                        msgInfo.SenderTypeID = ConstDefined.AdminTypeID;
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, "yes", true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("文章【{0}】已全部审批通过", bbsInfo.Subject);
                            wxmessageinfo.Title = "文章审批结果";
                            wxmessageinfo.toUser = lst;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// 发送签收消息
        /// 微信功能加入
        /// </summary>
        public void BbsSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult,
            CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The sign-off counterpart of BbsCheckSend, where every handled opinion notifies only
            // the creator. "Yes" and "Cancel" always send, and "Null" sends only with a remark.
            // "No" and other values send nothing. Errors are gathered into msgResult.Errors.
            var bbsInfo = GetTopicInfo(fe.CoObjectID);
            if (bbsInfo == null)
                return;
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            { 
                MsgType = MessageType.Normal,
                SenderName = base.CurrentUserInfo.Name,
                SenderTypeID = base.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BBSAudit,
                SourceTypeID = fe.CoObjectID
            };
            List<string> lst = new List<string>(); 
            switch (fe.Opinion)
            { 
                case "Yes":
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已签收文章【{1}】", base.CurrentUserInfo.Name, bbsInfo.Subject);
                        wxmessageinfo.Title = "文章签收结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    return;
                case "Null":
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                        return;
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为文章【{1}】写了以下签收批注：{2}", base.CurrentUserInfo.Name, bbsInfo.Subject, fe.Remark);
                        wxmessageinfo.Title = "文章签收结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    return;
                case "Cancel":
                    lst.Add(bbsInfo.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(base.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.Bbs, bbsInfo.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为文章【{1}】的签收意见是【忽略】{2}", base.CurrentUserInfo.Name, bbsInfo.Subject, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：");
                        wxmessageinfo.Title = "文章签收结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    return;
                default:
                    return;
            } 
        }

        /// <summary>
        /// 发送文章审批消息
        /// 微信功能加入
        /// </summary>
        public void AddBbsSendChk(List<string> lst, BbsTopicInfo info, ref CrmMsgSendResult msgResult,
            CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Sends an approval request to the given employees. With a null topic, a null list or
            // an empty list nothing is sent and msgResult is left unchanged. SourceTypeID is null
            // when info is null.
            CrmImMessageInfo imMessageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.Normal,
                SenderName = base.CurrentUserInfo.Name,
                SenderTypeID = base.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BBSAudit,
                SourceTypeID = info != null ? info.TypeID : null
            };
            if (info != null && lst != null && lst.Count > 0)
            {
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(base.CurrentUserInfo, imMessageInfo, lst, CrmBizObjectType.Bbs, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批文章【{1}】", CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "文章审批";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 发送文章签收消息
        /// 微信功能加入
        /// </summary>
        public void AddBbsSendSign(List<string> lst, BbsTopicInfo info, ref CrmMsgSendResult msgResult,
            CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Same guard and shape as AddBbsSendChk, but sends a sign-off request and the WeChat
            // text "请您签收文章".
            CrmImMessageInfo imMessageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.Normal,
                SenderName = base.CurrentUserInfo.Name,
                SenderTypeID = base.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BBSAudit,
                SourceTypeID = info != null ? info.TypeID : null
            };
            if (info != null && lst != null && lst.Count > 0)
            {
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(base.CurrentUserInfo, imMessageInfo, lst, CrmBizObjectType.Bbs, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收文章【{1}】", CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "文章签收";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }
        /// <summary>
        /// 获取当前用户是否是审核或者签收人。
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>

        public bool GetCurrentUserIsCheckOrSignUser(string typeId)
        {
            // Returns true when any entry from GetCoCheckAndSignInfoForEmployee has the current
            // user's TypeID; an empty list gives false. The two status outputs are read but not
            // used.
            int outcheckstatus = -1;
            int outsignstatus = -1; 
            var lstFlw = new FlowCoEmployeeManager(CrmBizObjectType.Bbs, base.CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, base.CurrentUserInfo.TypeID, out outcheckstatus, out outsignstatus);
            bool flag = false;

            foreach (FlowCoEmployeeInfo item in lstFlw)
            {
                if (item.EmployeeTypeID == base.CurrentUserInfo.TypeID)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// 获取回复清单
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<ReplyInfo> GetReply(string typeId, string department)
        {
            try
            {
                List<ReplyInfo> list = new List<ReplyInfo>();
                // Replies are listed for the topic, narrowed by the department argument as the DAL
                // applies it.
                foreach (DataRow row in DAL.SelectReplyEmployee(typeId, department).Rows)
                {
                    list.Add(new ReplyInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取可见清单
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<ObjectReadInfo> GetRead(string typeId)
        {
            // No try/catch here, so DAL errors reach the caller unwrapped, unlike GetReply and
            // GetVote.
            List<ObjectReadInfo> list = new List<ObjectReadInfo>();
            foreach (DataRow row in DAL.SelectViewEmployee(typeId).Rows)
            {
                list.Add(new ObjectReadInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 获取投票清单
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<ObjectReadInfo> GetVote(string typeId, string department)
        {
            List<ObjectReadInfo> list = new List<ObjectReadInfo>();
            try
            {
                // Voters are listed for the topic and department and mapped into ObjectReadInfo,
                // the same type GetRead uses.
                foreach (DataRow row in DAL.selectVoteEmployee(typeId, department).Rows)
                {
                    list.Add(new ObjectReadInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 

        /// <summary>
        /// 保存回复对象
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="typeId"></param>
        public void SaveReplyEmployee(List<string> lst, string typeId)
        {
            try
            {
                // Writes through the same insertNoticeEmployee call that Add uses for its receiver
                // list.
                DAL.insertNoticeEmployee(lst, typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取员工的回复文章的权限
        /// </summary>
        /// <param name="employeeTypeId">员工的TypeId</param>
        /// <param name="columnTypeId">文章栏目的TypeId</param>
        public ViewRightType GetBBSReplyView(string employeeTypeId, string columnTypeId)
        {
            try
            {
                // With no table or no rows the result is None. The cast unboxes the first cell, so
                // the cell must be boxed as the enum's underlying type; a cell boxed as another
                // type, such as Decimal, throws InvalidCastException, which is logged and rethrown
                // as ProgramException.
                DataTable dt = DAL.SelectReplyView(employeeTypeId, columnTypeId);
                if (dt == null || dt.Rows.Count == 0)
                    return ViewRightType.None;
                // The first cell must hold an integer value of ViewRightType. No rows means
                // None.
                return (ViewRightType)dt.Rows[0][0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        
        /// <summary>
        /// 获取头像信息
        /// </summary>
        /// <param name="items"></param>
        /// <param name="user"></param>
        public static void SetBbsTopicInfoHeadIcon(List<BbsTopicInfo> items, LoginUserInfo user)
        {
            // Static, so it works with the given user rather than an instance. It looks up each
            // distinct creator's photo annexes once and caches the path: five topics by two
            // creators make two GetList calls.
            AnnexManager annexMgr = new AnnexManager(user);
            AnnexFilter filter = new AnnexFilter();
            filter.CobjectType = CrmBizObjectType.EmployeePhoto;

            Dictionary<string, string> dicEmpFilePath = new Dictionary<string, string>();//员工附件路径字典表
            foreach (var item in items)
            {
                // A null CreatorTypeID makes this dictionary lookup throw ArgumentNullException;
                // the method has no catch.
                if (dicEmpFilePath.ContainsKey(item.CreatorTypeID))
                {
                    item.HeadPicture = dicEmpFilePath[item.CreatorTypeID];
                    continue;
                }
                // One filter object is reused for all lookups, and only CobjectTypeID changes per
                // creator.
                filter.CobjectTypeID = item.CreatorTypeID;
                var annexs = annexMgr.GetList(filter);
                // The first annex's FilePath is used when it is not blank; otherwise the default
                // head picture is used. Either choice is cached for the creator's later topics.
                item.HeadPicture = annexs != null && annexs.Count > 0 && !string.IsNullOrWhiteSpace(annexs[0].FilePath) ? annexs[0].FilePath : ConstDefined.EmployeeDefaultHeadPicture;
                dicEmpFilePath.Add(item.CreatorTypeID, item.HeadPicture);
            }

        }

        /// <summary>
        /// 获取置顶文章列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetTopTopicList(int columnStyleID, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // TotalCount is the number of rows returned, not a paging total. Rows are cleaned
                // but, unlike GetTopicList, emotion codes stay as text. GetNewTopicList,
                // GetNewReplyList and GetOrderTopicList have the same shape.
                DataTable data = DAL.SelectTopTopicList(base.CurrentUserInfo.TypeID, columnStyleID, tStartTime, tEndTime);
                ListAndTotalCount<BbsTopicInfo> result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = data != null ? data.Rows.Count : 0
                };
                foreach (DataRow dr in data.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                result.List.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取最新文章列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetNewTopicList(int columuStyleID, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // The column style and the optional time window go to the DAL as given, with the
                // current user's TypeID.
                DataTable data = DAL.SelectNewTopicList(base.CurrentUserInfo.TypeID, columuStyleID, tStartTime, tEndTime);
                ListAndTotalCount<BbsTopicInfo> result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = data != null ? data.Rows.Count : 0
                };
                foreach (DataRow dr in data.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                result.List.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取最新回复文章列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetNewReplyList(int diffDay, bool tLoadday = false, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // diffDay, tLoadday and the optional time window go to the DAL unchanged; the
                // result counts rows like GetTopTopicList.
                DataTable data = DAL.SelectNewReplyList(base.CurrentUserInfo.TypeID, diffDay, tLoadday, tStartTime, tEndTime);
                ListAndTotalCount<BbsTopicInfo> result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = data != null ? data.Rows.Count : 0
                };
                foreach (DataRow dr in data.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                result.List.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取排序文章列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetOrderTopicList(string columnTypeID, string columnRight, int flag)
        {
            try
            {
                // The column id and the column right go through ReplaceSqlInjectChar before being
                // passed to the DAL with flag and the current user.
                columnTypeID = StringExt.ReplaceSqlInjectChar(columnTypeID);
                columnRight = StringExt.ReplaceSqlInjectChar(columnRight);
                DataTable data = DAL.SelectOrderTopicList(columnTypeID, columnRight, base.CurrentUserInfo.TypeID, flag);
                ListAndTotalCount<BbsTopicInfo> result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = data != null ? data.Rows.Count : 0
                };
                foreach (DataRow dr in data.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                result.List.ForEach(item =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #region 微社区

        /// <summary>
        /// 获取文章栏目是否是微社区的
        /// </summary>
        /// <param name="typeId"></param>
        public bool GetIsCircleColumn(string typeId)
        {
            try
            {
                // Returns the DAL's answer for the column directly; errors follow the usual catch
                // pattern.
                return DAL.SelectIsCircleColumn(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取外网门户，是否有发贴权限 
        /// </summary>
        /// <param name="typeId"></param>
        public bool GetOutSideBbsRight(string typeId)
        {
            try
            {
                // Checks posting rights for the current user on the given column.
                return DAL.SelectOutSideBbsRight(typeId, base.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取微社区栏目列表
        /// </summary>
        /// <param name="includeReadOnly">建议是否显示只读</param>
        /// <returns></returns>
        public DataTable GetCommunityColumnList(bool includeReadOnly)
        {
            try
            {
                // includeReadOnly is passed through, and the raw table is returned without
                // mapping.
                return DAL.SelectCommunityColumnList(includeReadOnly);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取栏目信息
        /// </summary>
        /// <param name="columnTypeId"></param>
        /// <returns></returns>
        public DataTable GetCommunityColumnInfo(string columnTypeId)
        {
            try
            {
                return DAL.SelectCommunityColumnInfo(columnTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取员工的微社区分类集合
        /// </summary>
        public DataTable GetEmployeeStyle()
        {
            try
            {
                return DAL.SelectEmployeeStyle(base.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取员工关联的微社区的分类信息
        /// </summary>
        /// <param name="typeId"></param>
        public DataTable GetEmployeeStyleByBbsTypeId(string typeId)
        {
            try
            {
                return DAL.SelectEmployeeStyleByBbsTypeId(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 编辑微社区文章
        /// </summary>
        public void EditCircleNews(string typeId, ApproveStatusType ApproveStatus, CircleStatusType CircleType, string CircleStyleStr)
        {
            try
            {
                // A return value of 1 means the topic was already approved. The plain Exception
                // thrown then is not a CrmCustomException, so it is logged and rethrown as
                // ProgramException with the same message. Any other return value counts as
                // success.
                int returnValue = DAL.UpdateCircleNews(typeId, ApproveStatus, CircleType, CircleStyleStr);
                if (returnValue == 1)
                    throw new Exception("文章已审批通过，不能重复审批。");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取关联微社区号的员工信息
        /// </summary>
        /// <param name="typeId"></param>
        public DataTable GetEmployeeStyleUser(string typeId)
        {
            try
            {
                return DAL.SelectEmployeeStyleUser(typeId, base.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取栏目管理员的审批角色
        /// </summary>
        /// <param name="typeId"></param>
        public DataTable GetColumnMasterUser(string typeId)
        {
            try
            {
                return DAL.SelectColumnMasterUser(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取所有的微社区员工及分类数量
        /// </summary>
        public void GetAllEmployeeCountAndJoin(out int seeCount, out int totalCount, out string styleIdStr)
        {
            try
            {
                // The three out values come straight from the DAL for the current user. If the DAL
                // throws, the exception is wrapped and no value reaches the caller.
                DAL.SelectAllEmployeeCountAndJoin(base.CurrentUserInfo.TypeID, out seeCount, out totalCount, out styleIdStr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新微社区审批文章
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="approvalUser"></param>
        public void EditApprovalUser(string typeId, string approvalUser)
        {
            // No try/catch, so DAL errors reach the caller unwrapped.
            DAL.UpdateApprovalUser(typeId, approvalUser);
        }

        /// <summary>
        /// 获取文章审批列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetApprovalList(BbsBaseFilter search)
        {
            try
            {
                BBsTopicManagerDAL DAL = new BBsTopicManagerDAL();
                // A local DAL builds the list. TotalCount is read back from search after the call,
                // and rows are neither cleaned nor emotion-converted.
                var dataTable = DAL.SelectApprovalList(search);

                List<BbsTopicInfo> list = dataTable.Rows.Cast<DataRow>().Select(row => new BbsTopicInfo(row)).ToList();
                return new ListAndTotalCount<BbsTopicInfo>()
                {
                    TotalCount = search.TotalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region Mobile

        public ListAndTotalCount<BbsTopicInfo> GetCoBbsList(BbsSearchFilter filter)
        {
            try
            {
                var items = new List<BbsTopicInfo>();
                // Rows for the current user and filter are mapped as they are, with no cleaning or
                // emotion conversion. TotalCount is read from filter after the DAL call.
                DataTable dataTable = DAL.SelectCoBbsList(base.CurrentUserInfo.TypeID, filter);
                foreach (DataRow row in dataTable.Rows)
                {
                    items.Add(new BbsTopicInfo(row));
                }
                return new ListAndTotalCount<BbsTopicInfo>() { TotalCount = filter.TotalCount, List = items };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion
    }
}
