/*
 * Runs the business operations for work activities: paged list queries in four scopes, detail
 * lookups, saving with sign-off and approval notifications, removal, progress notes, comments and
 * export to DataTables. Each public method creates its own ActivityManagerDAL, converts the
 * DataTable it gets back into model objects, and reads the current user from the base class to
 * fill in creator, viewer or approver IDs. Every public method except GetColumnCHNName handles
 * errors the same way: CrmCustomException is rethrown unchanged, and any other exception is logged
 * and replaced by a ProgramException built from its message. Save, Remove, CommentAdd and
 * GetExportData load the activity through GetActivityDetail, directly or through
 * GetLogDescriptionBy, so an unknown ID stops them with the not-found BusinessException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Reflection;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 业务层：工作活动
    /// </summary>
    public class ActivityManager : CrmBllBase
    {
        #region 列表查询
        /// <summary>
        /// 我的工作活动列表
        /// </summary>
        /// <param name="search">查询条件</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <param name="returnAll">是否返回所有记录（0：仅返回pageIndex的数据，1：总是返回所有）</param>
        /// <returns>数据表</returns>
        public ListAndTotalCount<ActivityInfo> GetListMine(ActivitySearchMyFilter search, int pageIndex, int pageSize, int returnAll)
        {
            // Normalises the filter, lets the DAL run the paged query with pageIndex, pageSize and
            // returnAll passed through unchanged, and wraps each returned row as an ActivityInfo.
            try
            {
                // An empty department defaults to the code "001". A whitespace-only value is not
                // empty, so it reaches the DAL as it is.
                if (String.IsNullOrEmpty(search.ChvDepartment))
                    search.ChvDepartment = "001";

                // Keywords are trimmed only when they contain non-space text. So "  abc " becomes
                // "abc", while a whitespace-only value reaches the DAL untrimmed.
                if (!String.IsNullOrWhiteSpace(search.ChvKeywords))
                    search.ChvKeywords = search.ChvKeywords.Trim();

                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.GetListMine(search, pageIndex, pageSize, returnAll);
                List<ActivityInfo> lis = new List<ActivityInfo>();
                // Rows are mapped in the order the DAL returns them. An empty table gives an empty
                // list, not null.
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new ActivityInfo(dr));
                }

                // The total is read from the RecordCount column of the first row, not from the
                // number of rows returned, and is 0 when there are no rows. Example: a 10-row page
                // whose first row carries RecordCount 57 gives List.Count 10 and TotalCount 57.
                return new ListAndTotalCount<ActivityInfo>
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = lis
                };
            }
            catch (CrmCustomException)
            {
                // `throw;` rethrows the CRM's own exceptions with their stack trace kept, so they
                // are not logged or wrapped a second time by the catch below.
                throw;
            }
            catch (Exception exp)
            {
                // The full exception text, stack trace included, goes to the log under the generic
                // unknown-error label. Callers then receive a ProgramException built from
                // exp.Message.
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        
        /// <summary>
        /// 待签收的列表
        /// </summary>
        /// <param name="search">查询条件</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <param name="returnAll">是否返回所有记录（0：仅返回pageIndex的数据，1：总是返回所有）</param>
        /// <returns>数据表</returns>
        public ListAndTotalCount<ActivityInfo> GetListCheck(ActivityCheckFilter search, int pageIndex, int pageSize, int returnAll)
        {
            // Follows the same steps as GetListMine, with one extra default for the checker ID
            // before the DAL call.
            try
            {
                if (String.IsNullOrEmpty(search.ChvDepartment))
                    search.ChvDepartment = "001";

                if (!String.IsNullOrWhiteSpace(search.ChvKeywords))
                    search.ChvKeywords = search.ChvKeywords.Trim();

                // An empty CheckorTypeID is replaced by the current user's TypeID, so the query is
                // scoped to the caller unless another ID is given.
                if (String.IsNullOrEmpty(search.CheckorTypeID))
                {
                    search.CheckorTypeID = base.CurrentUserInfo.TypeID;
                }

                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.GetListCheck(search, pageIndex, pageSize, returnAll);
                List<ActivityInfo> lis = new List<ActivityInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new ActivityInfo(dr));
                }

                // The total follows the same RecordCount rule as GetListMine. It is set after the
                // list has been built.
                ListAndTotalCount<ActivityInfo> result = new ListAndTotalCount<ActivityInfo>();
                if (dt.Rows.Count > 0)
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                else
                    result.TotalCount = 0;

                result.List = lis;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 待领取的列表
        /// </summary>
        /// <param name="search">查询条件</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <param name="returnAll">是否返回所有记录（0：仅返回pageIndex的数据，1：总是返回所有）</param>
        /// <returns>数据表</returns>
        public ListAndTotalCount<ActivityInfo> GetListReceive(ActivityMineReceiveFilter search, int pageIndex, int pageSize, int returnAll)
        {
            // Follows the same steps as GetListMine, and also defaults the receiver ID to the
            // current user.
            try
            {
                if (String.IsNullOrEmpty(search.ChvDepartment))
                    search.ChvDepartment = "001";

                if (!String.IsNullOrWhiteSpace(search.ChvKeywords))
                    search.ChvKeywords = search.ChvKeywords.Trim();

                // An empty ReceiveTypeID becomes the current user's TypeID. A non-empty value
                // given by the caller is kept.
                if (String.IsNullOrEmpty(search.ReceiveTypeID))
                {
                    search.ReceiveTypeID = base.CurrentUserInfo.TypeID;
                }

                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.GetListReceive(search, pageIndex, pageSize, returnAll);
                List<ActivityInfo> lis = new List<ActivityInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new ActivityInfo(dr));
                }

                ListAndTotalCount<ActivityInfo> result = new ListAndTotalCount<ActivityInfo>();
                if (dt.Rows.Count > 0)
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                else
                    result.TotalCount = 0;

                result.List = lis;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 所有可见的列表，这个是考虑了活动的各种可见范围后的列表
        /// </summary>
        /// <param name="search">查询条件</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <param name="returnAll">是否返回所有记录（0：仅返回pageIndex的数据，1：总是返回所有）</param>
        /// <returns>数据表</returns>
        public ListAndTotalCount<ActivityInfo> GetListAll(ActivityAllFilter search, int pageIndex, int pageSize, int returnAll)
        {
            // Follows the same steps as GetListMine, and also defaults the employee ID that the
            // DAL uses to apply visibility.
            try
            {
                if (String.IsNullOrEmpty(search.ChvDepartment))
                    search.ChvDepartment = "001";

                if (!String.IsNullOrWhiteSpace(search.ChvKeywords))
                    search.ChvKeywords = search.ChvKeywords.Trim();

                // An empty EmployeeTypeID becomes the current user's TypeID, so the visible-range
                // query is evaluated for the caller.
                if (String.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = base.CurrentUserInfo.TypeID;
                }

                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.GetListAll(search, pageIndex, pageSize, returnAll);
                List<ActivityInfo> lis = new List<ActivityInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new ActivityInfo(dr));
                }

                // The list is set in the initializer and the total is added afterwards, using the
                // same first-row RecordCount rule.
                ListAndTotalCount<ActivityInfo> result = new ListAndTotalCount<ActivityInfo>{ List = lis };
                if (dt.Rows.Count > 0)
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                else
                    result.TotalCount = 0;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 列表查询

        #region 详细数据查询
        /// <summary>
        /// 取得活动详细
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <returns>数据表</returns>
        public ActivityDetail GetActivityDetail(string typeId)
        {
            // Many methods here depend on this lookup, because it never returns null: it either
            // gives a populated ActivityDetail or throws.
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.SelectActivityDetail(typeId);

                // Only the first row is used. An empty result means the ID is unknown and raises
                // the not-found BusinessException.
                if (dt.Rows.Count > 0)
                {
                    return new ActivityDetail(dt.Rows[0]) { };
                }
                else
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.ACTIVITY_NOTFOUND, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 我之前最后一次创建的活动记录
        /// </summary>
        /// <param name="currentTypeId">currentTypeId</param>
        /// <returns>数据表</returns>
        public ActivityDetail GetActivityDetailOfMyLast( string currentTypeId)
        {
            // Looks up the current user's most recent activity, for example to prefill a new one.
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.SelectActivityDetailOfMyLast(currentTypeId);

                // Unlike GetActivityDetail, a missing record gives null instead of throwing, so
                // callers must check for null.
                if (dt.Rows.Count > 0)
                {
                    return new ActivityDetail(dt.Rows[0]) { };
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得工作活动详细数据的数据表
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <returns></returns>
        public DataTable GetDataTableDetail(string typeId)
        {
            // Uses the same DAL query as GetActivityDetail but returns the raw table with no
            // not-found check. An unknown ID gives an empty table.
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                return dal.SelectActivityDetail(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得活动进展的列表
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <returns>列表</returns>
        public List<ProgressRecordInfo> GetProgress2(string typeId)
        {
            // Builds the progress list of one activity. An activity with no progress rows gives an
            // empty list.
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                DataTable dt = dal.GetProgressList(typeId);

                List<ProgressRecordInfo> lis = new List<ProgressRecordInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes an ActivityProgressRecordInfo held in a list of
                    // ProgressRecordInfo, so callers only see the base type.
                    lis.Add(new ActivityProgressRecordInfo(dr));
                }

                return lis;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 详细数据查询

        #region 保存删除
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="szCoObjectA">szCoObjectA</param>
        /// <param name="szCoObjectATypeID">szCoObjectATypeID</param>
        /// <param name="coObjectOP">coObjectOP</param>
        /// <param name="relation">relation</param>
        /// <param name="orignalTypeID">修正重提的原活动ID</param>
        /// <returns>TypeID</returns>
        public string Save(ActivityDetail model, CrmBizObjectType? szCoObjectA, string szCoObjectATypeID, string coObjectOP, RelationInfo relation, string orignalTypeID)
        {
            // boDal is shared by the update and create branches for writing object relations. The
            // message logic after the branches runs for both.
            try
            {
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();

                // Every save, new or edited, puts the record back into the CheckBefore state and
                // sets Classification3 to 0.
                model.CheckStatus = CheckStateType.CheckBefore;
                model.Classification3 = 0;

                // A null description becomes the empty string. DescriptionLen counts the
                // characters of the untrimmed text but is 0 for whitespace-only text. Example: "
                // ab " gives 5 and "   " gives 0.
                if (null == model.Description) model.Description = String.Empty;
                if (String.IsNullOrWhiteSpace(model.Description))
                {
                    model.DescriptionLen = 0;
                }
                else
                {
                    model.DescriptionLen = model.Description.Length;
                }

                // A non-blank TypeID means an update of an existing record. A blank or null TypeID
                // means a new record.
                if (!String.IsNullOrWhiteSpace(model.TypeID))
                {
                    #region 更新信息
                    // Loading the stored record throws if the ID is unknown. An edit is refused
                    // while the record is Checking, CheckPass or CheckFailure, and any other
                    // status can be saved.
                    ActivityDetail oldInfo = GetActivityDetail(model.TypeID);
                    if (oldInfo.CheckStatus == CheckStateType.Checking)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.ACTIVITY_SIGNING_NOT_EDIT, null, -1);
                    }
                    if (oldInfo.CheckStatus == CheckStateType.CheckPass)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.ACTIVITY_SIGNED_NOT_EDIT, null, -1);
                    }
                    if (oldInfo.CheckStatus == CheckStateType.CheckFailure)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.ACTIVITY_VETO_NOT_EDIT, null, -1);
                    }

                    ActivityManagerDAL dal = new ActivityManagerDAL();
                    // Update receives the model whose CheckStatus was already reset above, so the
                    // stored record returns to CheckBefore.
                    dal.Update(model);

                    //记录日志
                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Activity, this.GetLogDescriptionBy(model.TypeID));

                    // Removes the messages sourced from this activity before the new notifications
                    // are sent at the end of Save.
                    MessageManager msgManager = new MessageManager();
                    msgManager.Remove( MessageSourceType.Activity, model.TypeID );

                    // relation is dereferenced here and again for Interunit without a null check,
                    // so the update path needs a non-null relation.
                    FlowCoEmployeeManager coEmpMgr = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                    coEmpMgr.RelationObject(relation, model.TypeID);

                    // Deletes all existing links from this activity to BbsPost objects before the
                    // submitted list is added again, so the stored links end up matching
                    // relation.Interunit.
                    boDal.DeleteBatchCoObjectRelation(CrmBizObjectType.Activity, model.TypeID, CrmBizObjectType.BbsPost, CoObjectDirection.Const_B);

                    if (!string.IsNullOrWhiteSpace(relation.Interunit))
                    {
                        // The Interunit value is a comma-separated list of IDs. Empty entries are
                        // removed and each ID is trimmed. Example: "p1, p2,,p3" inserts p1, p2 and
                        // p3.
                        string[] str = relation.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string postTypeID in str)
                        {
                            boDal.InsertCoObjectRelation(CoObjectDirection.Const_B, CrmBizObjectType.Activity, model.TypeID, CrmBizObjectType.BbsPost, postTypeID.Trim(), 0, "", "");
                        }
                    }

                    #endregion
                }
                else
                {
                    #region 创建信息
                    // Creation path. The record gets its TypeID here and it is only filled in
                    // after the DAL insert.
                    ActivityManagerDAL dal = new ActivityManagerDAL();
                    // In trial mode, creation is refused once the stored activity count reaches
                    // 100. With 99 stored, one more is allowed; with 100 stored, the save fails.
                    if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer)
                    {
                        if (dal.SelectActivityTotal() >= 100)
                        {
                            throw new BusinessException(String.Format(ZalvoLio.Common.Resources.UILang.Base.TrialVer_MAXData_INFO, "工作活动", 100), null, -1);
                        }
                    }

                    // The creator is always the current user. Add returns the new ID, and it is
                    // written back so that the links, the log, the messages and the return value
                    // all use it.
                    model.CreatorTypeID = base.CurrentUserInfo.TypeID;
                    model.TypeID = dal.Add(model);

                    // The optional originating object is linked only when both its type and its ID
                    // are given and it is not a BbsPost. Posts are linked only through
                    // relation.Interunit below.
                    if (szCoObjectA != null && !String.IsNullOrWhiteSpace(szCoObjectATypeID) && szCoObjectA.Value != CrmBizObjectType.BbsPost)
                    {
                        boDal.InsertCoObjectRelation(CoObjectDirection.Const_B, CrmBizObjectType.Activity, model.TypeID, szCoObjectA.Value, szCoObjectATypeID, 0, "", coObjectOP);
                    }

                    //记录日志
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Activity, this.GetLogDescriptionBy(model.TypeID));

                    // Relations are set up in the same way as in the update path, now against the
                    // newly assigned TypeID.
                    FlowCoEmployeeManager coEmpMgr = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                    coEmpMgr.RelationObject(relation, model.TypeID);

                    if (!string.IsNullOrWhiteSpace(relation.Interunit))
                    {
                        string[] str = relation.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string postTypeID in str)
                        {
                            boDal.InsertCoObjectRelation(CoObjectDirection.Const_B, CrmBizObjectType.Activity, model.TypeID, CrmBizObjectType.BbsPost, postTypeID.Trim(), 0, "", "");
                        }
                    }

                    //修正重提带过来的关联对象和附件
                    if (!String.IsNullOrWhiteSpace(orignalTypeID))
                    {
                        // On a corrected resubmission, the original's object relations and
                        // attachments are copied to the new ID. The DAL is then called with the
                        // current user, the original ID and the new ID.
                        boDal.CopyCoObjectRelations(CrmBizObjectType.Activity, model.TypeID, orignalTypeID);
                        AnnexManager anMgr = new AnnexManager();
                        anMgr.Copy(CrmBizObjectType.Activity, orignalTypeID, CrmBizObjectType.Activity, model.TypeID);
                        dal.ActivityResubmit(base.CurrentUserInfo.TypeID, orignalTypeID, model.TypeID);
                    }
                    #endregion
                }

                // The notification settings are read once. Their two flags decide whether the
                // sign-off message and the approval message are sent.
                ActivityConfigInfo configModel = ConfigBuilder.Create<ActivityConfigInfo>(true);

                StringBuilder sb = new StringBuilder();
                // One message object is reused for both notifications. Only Content changes
                // between the two sends, and SourceTypeID already holds the final TypeID.
                CrmImMessageInfo imModel = new CrmImMessageInfo();
                imModel.MsgType = MessageType.Internal;
                imModel.SenderName = base.CurrentUserInfo.Name;
                imModel.SenderTypeID = base.CurrentUserInfo.TypeID;
                imModel.BeginSendTime = System.DateTime.Now;
                imModel.IsRead = false;
                imModel.SourceType = MessageSourceType.Activity;
                imModel.SourceTypeID = model.TypeID;

                // The recipient list is shared by both notifications. It is cleared before the
                // approval recipients are added.
                List<string> lisTypeID = new List<string>();

                //判断是否有需要签收的干系人
                if (configModel.ActivityMsgRecOP)
                {
                    //取得活动的签收所有干系人
                    bool isSigned = false;
                    // Sign-off recipients are notified when the sign type is Normal, or, for other
                    // sign types, when no auditor is given. Example: a non-Normal SignType with
                    // Auditor "u1" sends no sign-off message.
                    if (model.SignType == SignMethodType.Normal)
                    {
                        isSigned = true;
                    }
                    else if (relation != null && String.IsNullOrWhiteSpace(relation.Auditor))
                    {
                        isSigned = true;
                    }

                    if (isSigned)
                    {
                        // Signed is split on commas without removing empty entries or trimming,
                        // unlike Interunit. Example: "u1,u2" gives two recipients.
                        if (relation != null && !String.IsNullOrWhiteSpace(relation.Signed))
                        {
                            foreach (string id in relation.Signed.Split(','))
                            {
                                lisTypeID.Add(id);
                            }

                            if (lisTypeID != null && lisTypeID.Count > 0)
                            {
                                // The text carries the subject, the submitter, the current time
                                // and a RESLINK token built from the activity ID and the integer
                                // value of CrmBizObjectType.Activity.
                                sb.Append("请签收活动：【活动主题】" + model.Subject);
                                sb.Append("【提交人】" + this.CurrentUserInfo.Name);
                                sb.Append("【创建时间】" + System.DateTime.Now);
                                sb.Append("『[RESLINK:查看详情|" + model.TypeID + "|" + ((int)CrmBizObjectType.Activity) + "]』");
                                imModel.Content = sb.ToString();
                                MessageManager imManager = new MessageManager();
                                imManager.SendWithoutException(imModel, lisTypeID, false, false);
                            }
                        }
                    }
                }               

                //自动添加需要签批的干系人的消息提示
                if (configModel.ActivityMsgSignOP && relation != null && !String.IsNullOrWhiteSpace(relation.Auditor))
                {
                    // For simultaneous checking, every listed auditor is messaged. Otherwise only
                    // the first auditor is. Example: Auditor "u3,u4" goes to u3 and u4 under
                    // Simultaneity, and only to u3 otherwise.
                    lisTypeID.Clear();
                    if (model.CheckType == CheckMethodType.Simultaneity)
                    {
                        foreach (string id in relation.Auditor.Split(','))
                        {
                            lisTypeID.Add(id);
                        }
                    }
                    else
                    {
                        lisTypeID.Add(relation.Auditor.Split(',')[0]);
                    }

                    if (lisTypeID != null && lisTypeID.Count > 0)
                    {
                        // The builder is cleared so the approval text does not start with the
                        // sign-off text built above.
                        sb.Clear();
                        sb.Append("请审批活动：【活动主题】" + model.Subject);
                        sb.Append("【提交人】" + this.CurrentUserInfo.Name);
                        sb.Append("【创建时间】" + System.DateTime.Now);
                        sb.Append("『[RESLINK:查看详情|" + model.TypeID + "|" + ((int)CrmBizObjectType.Activity) + "]』"); ;
                        imModel.Content = sb.ToString();
                        MessageManager imManager = new MessageManager();
                        imManager.SendWithoutException(imModel, lisTypeID, false, false);
                    }
                }              

                // Returns the existing ID for an update, or the ID just assigned by Add for a new
                // record.
                return model.TypeID;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids">ids</param>
        /// <param name="mode">删除模式</param>
        public void Remove(List<string> ids, string mode)
        {
            // For each ID, the log entry is written before the delete, because building the log
            // description loads the stored record and throws if it is already gone.
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                AnnexManager anManager = new AnnexManager();
                foreach (string typeId in ids)
                {
                    //记录日志
                    LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Activity, this.GetLogDescriptionBy(typeId));
                    dal.Delete(typeId, mode);

                    // Mode is compared case-insensitively after trimming. Only "delete" also
                    // removes concerns, object relations and attachments. Example: "Delete "
                    // matches, while any other mode leaves them in place.
                    if (mode.ToLower().Trim() == "delete")
                    {
                        //删除关注
                        boDal.DeleteConcern(CrmBizObjectType.Activity, typeId);
                        //删除对象关系
                        boDal.DeleteBatchCoObjectRelation(CoObjectDirection.Const_B, CrmBizObjectType.Activity, typeId);
                        //删除附件
                        anManager.DelAll(CrmBizObjectType.Activity, typeId);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存活动进展
        /// </summary>
        /// <param name="model">model</param>
        public void SaveProgressNote(ActivityProgressRecordInfo model)
        {
            try
            {
                 // A null or whitespace-only description is stored as the empty string.
                 if (string.IsNullOrWhiteSpace(model.Description))
                {
                    model.Description = string.Empty;
                }

                // The note's creator is always set to the current user, overwriting any value the
                // caller supplied.
                model.CreatorTypeID = base.CurrentUserInfo.TypeID;

                ActivityManagerDAL dal = new ActivityManagerDAL();
                dal.AddUpdateProgressNote(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 保存删除

        #region 数据导出
        /// <summary>
        /// 取得所有数据后导出
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <param name="ColumnName">ColumnName</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <returns>返回结果集</returns>
        public DataTable GetAllExportData(FlowFilter filter, List<string> ColumnName, int pageIndex, int pageSize)
        {
            // Builds a sheet whose columns are the display labels of the requested fields and
            // whose rows are the activities matched by the JSON filter for the chosen flow.
            try
            {

                List<ActivityInfo> liResult = new List<ActivityInfo>();
                // With no JSON filter, or with an unhandled FlowType, liResult stays empty and the
                // table has header columns only.
                if (!String.IsNullOrWhiteSpace(filter.JSONFilter))
                {
                    // The JSON is deserialised into the filter class that matches FlowType. Every
                    // branch passes returnAll 1 to the list method.
                    Newtonsoft.Json.JsonSerializer jsonS = new Newtonsoft.Json.JsonSerializer();
                    switch (filter.FlowType)
                    {
                        case FlowType.Myself:
                            ActivitySearchMyFilter searchMine = jsonS.Deserialize<ActivitySearchMyFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter)));
                            // The Myself export always uses the current user as creator,
                            // overriding any value in the JSON.
                            searchMine.CreatorTypeID = base.CurrentUserInfo.TypeID;
                            liResult = this.GetListMine(searchMine, pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.Check:
                            ActivityCheckFilter searchNeedCheck = jsonS.Deserialize<ActivityCheckFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter)));
                            liResult = GetListCheck(searchNeedCheck, pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.NeedReceive:
                            ActivityMineReceiveFilter searchNeedReceive = jsonS.Deserialize<ActivityMineReceiveFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter)));
                            liResult = GetListReceive(searchNeedReceive, pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.All:
                            ActivityAllFilter searchAll = jsonS.Deserialize<ActivityAllFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter)));
                            liResult = GetListAll(searchAll, pageIndex, pageSize, 1).List;
                            break;
                        // Other uses the same filter class and the same query as All.
                        case FlowType.Other:
                            ActivityAllFilter searchOther = jsonS.Deserialize<ActivityAllFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter)));
                            liResult = GetListAll(searchOther, pageIndex, pageSize, 1).List;
                            break;
                        default:
                            break;
                    }
                }


                DataTable resultDT = new DataTable();

                // The label dictionary is built once and reused for the header and for every row.
                Hashtable ht = GetColumnCHNNameDict();

                string ChnName;
                // Keys that map to the same label produce a single column. Example: "Description"
                // and "description" both resolve to "描述", so only one column is added.
                foreach (string item in ColumnName)
                {
                    ChnName = GetColumnCHNName(item, ht);
                    if (!resultDT.Columns.Contains(ChnName))
                        resultDT.Columns.Add(ChnName, typeof(object));
                }

                foreach (ActivityInfo item in liResult)
                {
                    Type dt = item.GetType();
                    DataRow drTemp = resultDT.NewRow();
                    string propName;
                    foreach (string columnName in ColumnName)
                    {
                        ChnName = GetColumnCHNName(columnName, ht);
                        propName = columnName;
                        // The key "OrderOfSign" reads CheckTypeName and the lower-case
                        // "description" reads Description. Any other key must match a public
                        // property name exactly, because GetProperty is case-sensitive.
                        if (columnName == "OrderOfSign")
                            propName = "CheckTypeName";
                        else if (columnName == "description")
                            propName = "Description";

                        // When the property does not exist or the label has no column, the cell
                        // keeps the DataRow default (DBNull).
                        if (dt.GetProperty(propName) != null && resultDT.Columns.Contains(ChnName))
                        {
                            drTemp[ChnName] = dt.GetProperty(propName).GetValue(item, null);
                        }
                    }
                    resultDT.Rows.Add(drTemp);
                }
                // One log entry covers the whole export, whatever the number of rows.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Activity, "批量导出数据");
                return resultDT;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得要导出数据的结果集
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <param name="ColumnName">ColumnName</param>
        /// <returns>要导出数据的结果集</returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            // Exports one activity using the same header and property mapping as GetAllExportData.
            // An unknown ID throws the not-found BusinessException.
            try
            {
                ActivityDetail article = GetActivityDetail(typeId);

                Hashtable ht = GetColumnCHNNameDict();

                DataTable resultDT = new DataTable();
                string ChnName;
                foreach (string item in ColumnName)
                {
                    ChnName = GetColumnCHNName(item, ht);
                    if (!resultDT.Columns.Contains(ChnName))
                        resultDT.Columns.Add(ChnName, typeof(object));
                }

                Type dt = article.GetType();
                DataRow dr = resultDT.NewRow();
                string propName;
                foreach (string columnName in ColumnName)
                {
                    ChnName = GetColumnCHNName(columnName, ht);
                    propName = columnName;
                    if (columnName == "OrderOfSign")
                        propName = "CheckTypeName";
                    else if (columnName == "description")
                        propName = "Description";

                    if (dt.GetProperty(propName) != null && resultDT.Columns.Contains(ChnName))
                    {
                        dr[ChnName] = dt.GetProperty(propName).GetValue(article, null);
                    }
                }
                resultDT.Rows.Add(dr);
                // Unlike the bulk export, the log entry names the exported record by its subject.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Activity, "导出一条数据:" + article.Subject);
                return resultDT;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得列的中文名称
        /// </summary>
        /// <param name="htKey">htKey</param>
        /// <returns>列的中文名称</returns>
        public string GetColumnCHNName(string htKey, Hashtable dicts)
        {
            // A blank key or a missing dictionary gives the empty string. The key is lower-cased
            // for lookup, and a miss returns the key as passed. Example: "Subject" gives the label
            // stored under "subject", or "Subject" if none exists.
            if (string.IsNullOrWhiteSpace(htKey) || dicts == null)
                return string.Empty;
            string key = htKey.ToLower();
            if (dicts.ContainsKey(key))
            {
                return dicts[key].ToString();
            }
            else return htKey;
        }

        /// <summary>
        /// 获取对象字段字典
        /// </summary>
        /// <returns>获取对象字段字典</returns>
        private Hashtable GetColumnCHNNameDict()
        {
            // Keys are lower-cased field names from the Activity list template 1, limited to
            // text-box fields. When a field name repeats, the first label wins.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> lis = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Activity,
                FieldType = FieldTemplateFieldType.TextBox,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.ListUiUsed
            },
             null, null, null);
            string key;
            foreach (var item in lis)
            {
                key = item.CoTableField.ToLower();
                if (!ht.ContainsKey(key))
                    ht.Add(key, item.TagObjectValue);
            }
            // Fixed labels are added for description, OrderOfSign and CreatorName only when the
            // template does not already supply them, so template labels take priority.
            if (!ht.ContainsKey("description"))
            {
                ht.Add("Description".ToLower(), "描述");
            }
            if (!ht.ContainsKey("OrderOfSign".ToLower()))
            {
                ht.Add("OrderOfSign".ToLower(), "审批方式");
            }
            if (!ht.ContainsKey("CreatorName".ToLower()))
            {
                ht.Add("CreatorName".ToLower(), "创建人");
            }

            return ht;
        }

        /// <summary>
        /// 联系人关联的工作活动
        /// </summary>
        /// <param name="filter">insId</param>
        /// <param name="pageIndex">索引页（-1表示取所有）</param>
        /// <param name="pageSize">一页显示记录数（-1表示取所有）</param>
        /// <returns>数据表</returns>
        public ListAndTotalCount<ActivityInfo> GetCoActivityList(ActivityAllFilter filter, int pageIndex, int pageSize)
        {
            // A blank style or keyword becomes the empty string, and any other value is trimmed.
            try
            {
                filter.ChvStyle = String.IsNullOrWhiteSpace(filter.ChvStyle) ? String.Empty : filter.ChvStyle.Trim();
                filter.ChvKeywords = String.IsNullOrWhiteSpace(filter.ChvKeywords) ? String.Empty : filter.ChvKeywords.Trim();

                int total = 0;
                ActivityManagerDAL dal = new ActivityManagerDAL();
                // The total comes from the DAL's out parameter here, not from a RecordCount
                // column.
                DataTable dt = dal.SelectCoActivityList(filter, pageIndex, pageSize, out total);
                List<ActivityInfo> lis = new List<ActivityInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new ActivityInfo(dr));
                }
                ListAndTotalCount<ActivityInfo> result = new ListAndTotalCount<ActivityInfo>
                {
                    TotalCount = total,
                    List = lis
                };
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 数据导出

        #region 批注
        /// <summary>
        /// 添加批注
        /// </summary>
        /// <param name="commentInfo">commentInfo</param>
        public void CommentAdd(CommentInfo commentInfo)
        {
            // The comment is inserted before the activity is loaded. An unknown TypeID therefore
            // still stores the comment and then throws the not-found BusinessException.
            try
            {
                ActivityManagerDAL dalNo = new ActivityManagerDAL();
                dalNo.InsertComment(commentInfo);
                ActivityDetail modelTemp = GetActivityDetail(commentInfo.TypeID);
                List<string> ids = new List<string>();

                if (modelTemp != null)
                {
                    // Recipients are the creator plus every co-employee, excluding the current
                    // user and duplicates. Example: creator A, co-employees A, B and C, current
                    // user B gives A and C.
                    if (base.CurrentUserInfo.TypeID != modelTemp.CreatorTypeID && !string.IsNullOrEmpty(modelTemp.CreatorTypeID))
                        ids.Add(modelTemp.CreatorTypeID);

                    List<FlowCoEmployeeInfo> liInfo = new FlowCoEmployeeManager(CrmBizObjectType.Activity).GetList(modelTemp.TypeID, null);
                    if (liInfo != null && liInfo.Count > 0)
                    {
                        foreach (var item in liInfo)
                        {
                            if (item.EmployeeTypeID != base.CurrentUserInfo.TypeID && !ids.Contains(item.EmployeeTypeID))
                                ids.Add(item.EmployeeTypeID);
                        }
                    }
                    if (ids != null && ids.Count > 0)
                    {
                        MessageManager imManager = new MessageManager();
                        // Sent as a system message in the administrator's name, with the comment's
                        // TypeID as the message source.
                        imManager.SendWithoutException(new CrmImMessageInfo
                        {
                            MsgType = MessageType.SystemMgr,
                            Content = "活动【 " + modelTemp.Subject + " 】有了新的批注：" + commentInfo.Content + "『[RESLINK:查看详情|" + commentInfo.TypeID + "|" + ((int)CrmBizObjectType.Activity) + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID,
                            BeginSendTime = System.DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.ActivityComment,
                            SourceTypeID = commentInfo.TypeID
                        }, ids, false, false);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询批注数据
        /// </summary>
        /// <param name="typeID">对象ID</param>
        /// <returns>数据表</returns>
        public List<CommentInfo> GetCommentList(string typeID)
        {
            try
            {
                List<CommentInfo> lisReturn = new List<CommentInfo>();
                ActivityManagerDAL dal = new ActivityManagerDAL();
                // Each row becomes a CommentInfo through the builder, with Activity passed as the
                // object type.
                foreach (DataRow dr in dal.SelectCommentList(typeID).Rows)
                {
                    lisReturn.Add(CommentEntityBuilder.Create(CrmBizObjectType.Activity, dr));
                }
                return lisReturn;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除批注
        /// </summary>
        /// <param name="id">ID</param>
        public void CommentRemove(int id)
        {
            try
            {
                ActivityManagerDAL dal = new ActivityManagerDAL();
                // Deletes the comment by its numeric ID alone. The activity it belongs to is not
                // passed.
                dal.DeleteComment(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 批注

        #region 修改重提
        /// <summary>
        /// 查看是否已经修正重提过:如果已经修正过，返回true，否则为false
        /// </summary>
        /// <param name="szTypeID">szTypeID</param>
        /// <returns>是否已经修正过</returns>
        public bool HasHistory(string szTypeID)
        {
            try
            {
                ActivityManagerDAL dalNo = new ActivityManagerDAL();
                // Passes the Activity object type to the DAL check, so only resubmission history
                // recorded for activities is considered.
                return dalNo.HasHistory(szTypeID, CrmBizObjectType.Activity);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 修改重提

        #region 内部方法
        /// <summary>
        /// 取得日志记录的描述
        /// </summary>
        /// <param name="newInfo">newInfo</param>
        /// <returns>日志记录的描述</returns>
        private string GetLogDescription(ActivityDetail newInfo)
        {
            // Builds the log text as "label:value" pairs joined by the log separator. The labels
            // come from the same template fields that GetColumnCHNNameDict uses.
            List<ConstDefineCustomSettingInfo> lis = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Activity,
                FieldType = FieldTemplateFieldType.TextBox,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.ListUiUsed
            },
             null, null, null);

            StringBuilder sb = new StringBuilder();
            sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            // The SerialNumber and Subject labels are looked up without an Exists check, so the
            // template must contain both fields. Otherwise Find returns null and the call fails.
            sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "SerialNumber"; }).TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Subject"; }).TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);

            // Optional fields are written only when the template lists them. The names are
            // compared case-sensitively here, unlike the lower-cased dictionary keys.
            if (lis.Exists(item => item.CoTableField == "StyleName"))
            {
                sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "StyleName"; }).TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            }

            if (lis.Exists(item => item.CoTableField == "Classification1Name"))
            {
                sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Classification1Name"; }).TagObjectValue + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            }

            if (lis.Exists(item => item.CoTableField == "Classification2Name"))
            {
                sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Classification2Name"; }).TagObjectValue + ":" + newInfo.Classification2Name + LogInfoManager.Singleton.Seg);
            }

            if (lis.Exists(item => item.CoTableField == "Description"))
            {
                sb.Append(lis.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Description"; }).TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            }

            // The approval method, the sign-off method and the department always use fixed labels,
            // whatever the template contains.
            sb.Append("审批方式:" + newInfo.CheckTypeName + LogInfoManager.Singleton.Seg);
            sb.Append("签收方式:" + newInfo.SignTypeName + LogInfoManager.Singleton.Seg);
            sb.Append("归属部门:" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            return sb.ToString();
        }

        /// <summary>
        /// 取得日志记录的描述
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <returns>日志记录的描述</returns>
        private string GetLogDescriptionBy(string typeId)
        {
            // Loads the stored record first, so an unknown ID throws before any description is
            // built.
            return GetLogDescription(GetActivityDetail(typeId));
        }

        /// <summary>
        /// 判断是否有签收过的
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="t">当前对象类型</param>
        /// <returns></returns>
        public bool IsSignedSend(string typeId, CrmBizObjectType t)
        {
            // Returns true when the receiver query gives a null or empty table, and false as soon
            // as any receiver row exists for the object of type t.
            try
            {
                FlowCoEmployeeManagerDAL dal = new FlowCoEmployeeManagerDAL();
                DataTable dt = dal.SelectReceiver(typeId, t);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return false;
                }
                return true;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion 内部方法
    }
}
