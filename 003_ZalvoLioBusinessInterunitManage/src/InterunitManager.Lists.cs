/*
 * Business-layer operations that list, filter and configure customer records for the signed-in
 * user, whose TypeID is passed into most data-access queries. Most read methods call one DAL
 * query, turn each DataRow into an info object and wrap the rows in a ListAndTotalCount. The total
 * comes either from the filter after the query, from a RecordCount column, or from an out
 * parameter. Every method with a try block rethrows CrmCustomException unchanged and logs any
 * other exception before wrapping it in a ProgramException with code -1. MarkRemove chains a
 * rights check, the delete flag, a log entry and per-customer notifications. GetDetailSetting
 * trims the detail layout to the modules the user is licensed for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManager : CrmBllBase, IComment
    {
        #region 跨单位查重的相关方法


        #region 客户管理

        #region 标记删除
        /// <summary>
        /// 标记删除
        /// </summary>
        /// <param name="typeIds"></param>
        /// <param name="cantRemoveNames"></param>
        public void MarkRemove(List<string> typeIds, out List<string> cantRemoveNames)
        {
            // When the list is empty, nothing is queried and the else branch sets cantRemoveNames
            // to an empty list, because an out parameter must be assigned on every path.
            if (typeIds.Count > 0)
            {
                // The requested ids are replaced by only those the user may remove, and the names
                // of the rest come back through cantRemoveNames. For example, three ids where the
                // user has rights on two leave typeIds with two entries and one name in
                // cantRemoveNames.
                typeIds = new RightManager(CurrentUserInfo).GetHasRemoveRightObjects(CrmBizObjectType.Interunit, typeIds, out  cantRemoveNames);
                // If the rights check rejects every id, no record is flagged, no log is written
                // and no message is sent. cantRemoveNames still holds what the rights call
                // returned.
                if (typeIds.Count > 0)
                {
                    // The ToDel flag and the operator's TypeID go to the delete call for all
                    // permitted ids at once. The log entry and the notifications below run only
                    // after this call returns without throwing.
                    DAL.Delete(InterunitDelFlagType.ToDel, typeIds, CurrentUserInfo.TypeID);
                    // The log text joins a fixed prefix, the logger's segment separator and the
                    // names of the flagged customers, looked up from the filtered id list.
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.MarkRemove, CrmBizObjectType.Interunit, "将以下客户标记为删除" + LogInfoManager.Singleton.Seg + GetInterunitNamesByTypeIds(typeIds));
                    // A single recipient list is reused for every customer and cleared at the top
                    // of each pass, so recipients from one customer never carry over to the next.
                    List<string> userTypeIds = new List<string>();
                    foreach (string typeId in typeIds)
                    {
                        // Each customer is read again after it has been flagged. Its manager and
                        // the two user fields, when not blank, become the message recipients. The
                        // same user appearing in two of these fields is added twice.
                        InterunitInfo info = GetInterunitInfo(typeId, true);
                        userTypeIds.Clear();
                        if (!string.IsNullOrWhiteSpace(info.ManagerTypeID)) userTypeIds.Add(info.ManagerTypeID);
                        if (!string.IsNullOrWhiteSpace(info.UserTypeID1)) userTypeIds.Add(info.UserTypeID1);
                        if (!string.IsNullOrWhiteSpace(info.UserTypeID2)) userTypeIds.Add(info.UserTypeID2);
                        // A customer with all three recipient fields blank produces no message.
                        if (userTypeIds.Count > 0)
                        {
                            // The message text combines the operator's name, the local time
                            // formatted as yyyy-MM-dd HH:mm:ss and the customer name. SourceTypeID
                            // ties the message back to the customer's TypeID.
                            MessageManager.Instance.SendWithoutException(CurrentUserInfo,
                                                     new CrmImMessageInfo()
                                                     {
                                                         MsgType = MessageType.System,
                                                         Content = CurrentUserInfo.Name + " 于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 删除客户【" + info.Name + "】。",
                                                         SenderName = "管理员",
                                                         SenderTypeID = "0000000000",
                                                         BeginSendTime = DateTime.Now,
                                                         IsRead = false,
                                                         SourceType = MessageSourceType.Intervenor,
                                                         SourceTypeID = info.TypeID,
                                                         Subject = "删除客户消息"
                                                     }, null, userTypeIds, false, false);
                        }
                    }
                }
            }
            else
            {
                // Required so the out parameter is assigned when no ids were passed in.
                cantRemoveNames = new List<string>();
            }
        }
        #endregion
        #region 获取客户列表
        /// <summary>
        /// 获取客户列表
        /// </summary>
        /// <param name="filter">筛选条件类</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoInterunitList(InterunitSearchFilter filter)
        {
            // TotalCount is read from filter.TotalCount after the query call, not taken from the
            // row count. A paged query can therefore report a total larger than the number of
            // items in List.
            try
            {
                DataTable dt = DAL.SelectCoInterunitList(CurrentUserInfo.TypeID, filter);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.TotalCount = filter.TotalCount;
                returnValue.List = new List<InterunitInfo>();
                // An empty table yields an empty list rather than null, because List is created
                // before the row check.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        returnValue.List.Add(new InterunitInfo(row));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged, with their type and stack trace
                // intact, so callers can still handle them specifically.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is written to the log as the unknown-error text followed by
                // the full exception. It is then replaced by a ProgramException that carries only
                // the message and code -1, so the original stack trace survives only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// Runs the same query as GetMargeInterunitList, but with page index 0, page size 0 and an
        /// empty sort string. It returns the raw DataTable without mapping it.
        /// </summary>
        public DataTable GetMargeInterunitGroup(InterunitMergeFilter filter)
        {
            try
            {
                return DAL.SelectMargeInterunitList(CurrentUserInfo.TypeID, filter, 0, 0, string.Empty);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        public ListAndTotalCount<InterunitInfo> GetMargeInterunitList(InterunitMergeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                DataTable dt = DAL.SelectMargeInterunitList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    // The total comes from the RecordCount column of the first row. The (int)
                    // unboxing cast throws InvalidCastException unless that column holds an Int32,
                    // and the catch below wraps that error as a ProgramException. With no rows,
                    // TotalCount keeps its default value.
                    returnValue.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows are mapped with the two-argument InterunitInfo constructor, passing
                        // null, unlike the other list methods in this file.
                        returnValue.List.Add(new InterunitInfo(row, null));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// returnAll defaults to 0 and goes straight to SelectInterunitList2. The total is read
        /// from the filter after the call, the same way as in GetCoInterunitList.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetInterunitList(InterunitSearchFilter filter, int returnAll = 0)
        {
            try
            {
                DataTable dt = DAL.SelectInterunitList2(CurrentUserInfo.TypeID, filter, returnAll);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.TotalCount = filter.TotalCount;
                returnValue.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        InterunitInfo info = new InterunitInfo(row);
                        returnValue.List.Add(info);
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取客户列表（分开返回2个datatable）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public Dictionary<CrmBizObjectType,object> GetInterunitDataTable(InterunitSearchFilter filter)
        {
            // Returns the unmapped table under the Interunit key and the boxed filter.TotalCount
            // under the Count key. Callers must cast both values back. returnAll is fixed at 0.
            try
            {
                Dictionary<CrmBizObjectType, object> returnValue = new Dictionary<CrmBizObjectType, object>();
                DataTable dt = DAL.SelectInterunitList2(CurrentUserInfo.TypeID, filter, 0);
                returnValue.Add(CrmBizObjectType.Interunit, dt);
                returnValue.Add(CrmBizObjectType.Count, filter.TotalCount);
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// The quick-query overload uses SelectInterunitList rather than SelectInterunitList2, and
        /// takes its total from the quick filter after the call.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetInterunitList(InterunitQuickQueryFilter filter)
        {
            try
            {
                DataTable dt = DAL.SelectInterunitList(CurrentUserInfo.TypeID, filter);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.TotalCount = filter.TotalCount;
                returnValue.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        returnValue.List.Add(new InterunitInfo(row));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        /// <summary> 获取关键字管理列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitKeyInfo> GetInterunitKeyList(InterunitKeyQueryFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Overwrites filter.User with the current user's TypeID before the query, which
                // changes the caller's filter object.
                filter.User = CurrentUserInfo.TypeID;
                int totalCount = 0;
                DataTable dt = DAL.SelectInterunitKey(filter, pageIndex, pageSize, out totalCount);
                ListAndTotalCount<InterunitKeyInfo> returnValue = new ListAndTotalCount<InterunitKeyInfo>();
                returnValue.List = new List<InterunitKeyInfo>();
                if (dt.Rows.Count > 0)
                {
                    // The out total is copied only when the page has rows. A page past the last
                    // row, or an empty result, leaves TotalCount at its default even if totalCount
                    // was set.
                    returnValue.TotalCount = totalCount;
                    foreach (DataRow row in dt.Rows)
                    {
                        returnValue.List.Add(new InterunitKeyInfo(row));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        public List<InterunitInfo> GetNameMatchInterunits(string name)
        {
            try
            {
                // Returns an empty list, without querying, when the name is null or whitespace or
                // when the InterunitAutoCheck setting is 0 or less. The configuration is read
                // again on each call. A non-blank name is passed on untrimmed.
                if (!string.IsNullOrWhiteSpace(name) && SystemConfigManager.Create<CustomerConfigInfo>(true).InterunitAutoCheck > 0)
                {
                    return DAL.SelectNameMatchInterunits(CurrentUserInfo.TypeID, name).Rows.Cast<DataRow>().Select(row => new InterunitInfo(row)).ToList();
                }
                return new List<InterunitInfo>();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// Same mapping as the other list methods, but against the deleted-records query. The total
        /// is read from the filter after the call.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetDetetedInterunitList(InterunitSearchFilter filter, int returnAll)
        {
            try
            {
                DataTable dt = DAL.SelectDetetedInterunitList(CurrentUserInfo.TypeID, filter, returnAll);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.TotalCount = filter.TotalCount;
                returnValue.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        returnValue.List.Add(new InterunitInfo(row));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 获取客户公海的公共列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="returnAll">值为1返回全部</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetInterunitCommonList(InterunitSearchFilter filter, int returnAll)
        {
            try
            {
                // returnAll passes through unchanged. The total again comes from filter.TotalCount
                // after the query rather than from the row count.
                DataTable dt = DAL.SelectInterunitCommonList(CurrentUserInfo.TypeID, filter, returnAll);
                ListAndTotalCount<InterunitInfo> returnValue = new ListAndTotalCount<InterunitInfo>();
                returnValue.TotalCount = filter.TotalCount;
                returnValue.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        returnValue.List.Add(new InterunitInfo(row));
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取客户类型的转让的列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortfield"></param>
        /// <returns></returns>
        public string GetInterunitTransferTypeIDS(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortfield)
        {
            try
            {
                // Writes the paging and sort arguments into the caller's filter, then runs the
                // common-list query with returnAll fixed at 1.
                filter.PageIndex = pageIndex;
                filter.PageSize = pageSize;
                filter.SortColumn = sortfield;
                DataTable dt = DAL.SelectInterunitCommonList(CurrentUserInfo.TypeID, filter, 1);
                StringBuilder typeids = new StringBuilder();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A comma goes before every id except the first, so rows A, B and C give
                        // "A,B,C". A single row gives "A", and no rows give an empty string.
                        if (typeids.Length > 0)
                        {
                            typeids.Append(",");
                            typeids.Append(row["typeid"].ToString());
                        }
                        else
                        {
                            typeids.Append(row["typeid"].ToString());
                        }
                    }
                }
                return typeids.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region 详细页面
        #region 从数据库中获取类型明细的设置
        /// <summary>
        /// 从数据库中获取类型明细的设置
        /// </summary>
        /// <param name="styleTypeId"></param>
        /// <param name="colName"></param>
        /// <returns></returns>
        public List<InterunitDetailLyaoutInfo> GetDetailSetting(string styleTypeId, string colName, bool checkeRight = true)
        {
            try
            {
                // Module rights are read once, before the loop, and each licensed module becomes a
                // boolean that gates one or more layout entry types. Entry types not named in any
                // check below are always kept.
                bool isEssenceCrm = ModuleValidateManager.Instance.IsEssenceCRM;
                HashSet<SoftWareMoudle> sets = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                bool hasKnowledge = sets.Contains(SoftWareMoudle.MenuKnowledgeQa);
                bool hasCommunity = sets.Contains(SoftWareMoudle.MenuType2Community);
                bool hasTask = sets.Contains(SoftWareMoudle.MenuSchedule);
                bool hasContract = sets.Contains(SoftWareMoudle.MenuContract);
                bool hasOrder = sets.Contains(SoftWareMoudle.MenuOperationOrder);
                bool hasWeb = sets.Contains(SoftWareMoudle.MenuConnYou);
                bool hasCallCenter = sets.Contains(SoftWareMoudle.LinkCallCenter);
                bool hasPosition = sets.Contains(SoftWareMoudle.MenuPosition);
                bool hasTogether = sets.Contains(SoftWareMoudle.MenuTogether);
                bool hasProject = sets.Contains(SoftWareMoudle.MenuProject);
                bool hasExpense = sets.Contains(SoftWareMoudle.MenuExpense);
                List<InterunitDetailLyaoutInfo> returnValue = new List<InterunitDetailLyaoutInfo>();
                // checkeRight defaults to true and is passed to the DAL along with the user, style
                // id and column name.
                DataTable dt = DAL.SelectDetailSetting(CurrentUserInfo.TypeID, styleTypeId, colName, checkeRight);
                foreach (DataRow row in dt.Rows)
                {
                    InterunitDetailLyaoutInfo info = new InterunitDetailLyaoutInfo(row);

                    // In the Essence edition, entries of these seven types are dropped whatever
                    // the user's rights, but only when ModuleName is not blank. For example, a
                    // Knowledge entry with a ModuleName is removed even for a user with
                    // MenuKnowledgeQa. With a blank ModuleName, the entry falls through to the
                    // hasKnowledge check below.
                    if (!string.IsNullOrWhiteSpace(info.ModuleName) && isEssenceCrm && (info.ModuleType == InterunitDetailObjectType.Knowledge
                        || info.ModuleType == InterunitDetailObjectType.Community || info.ModuleType == InterunitDetailObjectType.OtherProject
                        || info.ModuleType == InterunitDetailObjectType.Together_System || info.ModuleType == InterunitDetailObjectType.Together_Comm
                        || info.ModuleType == InterunitDetailObjectType.Together_Project || info.ModuleType == InterunitDetailObjectType.OperationOrder))
                    {
                        continue;
                    }
                    // Each check below removes one entry type, or a group of types, when the
                    // matching module is missing from the user's rights set. The loop then moves
                    // on to the next row.
                    if (!hasKnowledge && info.ModuleType == InterunitDetailObjectType.Knowledge)
                    {
                        continue;
                    }
                    if (!hasCommunity && info.ModuleType == InterunitDetailObjectType.Community)
                    {
                        continue;
                    }
                    if (!hasOrder && info.ModuleType == InterunitDetailObjectType.OperationOrder)
                    {
                        continue;
                    }
                    if (!hasTask && info.ModuleType == InterunitDetailObjectType.Task)
                    {
                        continue;
                    }
                    if (!hasContract && info.ModuleType == InterunitDetailObjectType.Contract)
                    {
                        continue;
                    }
                    if (!hasProject && info.ModuleType == InterunitDetailObjectType.OtherProject)
                    {
                        continue;
                    }
                    // Together and Together_System both depend on MenuTogether. Together_Comm and
                    // Together_Project are not tested here; they are only dropped by the Essence
                    // rule above.
                    if (!hasTogether && (info.ModuleType == InterunitDetailObjectType.Together || info.ModuleType == InterunitDetailObjectType.Together_System))
                    {
                        continue;
                    }
                    // The five web-related entry types all depend on the MenuConnYou module.
                    if (!hasWeb && (info.ModuleType == InterunitDetailObjectType.WebLink || info.ModuleType == InterunitDetailObjectType.Manage_WIP 
                        || info.ModuleType == InterunitDetailObjectType.App_WIP
                        || info.ModuleType == InterunitDetailObjectType.WEB_Comm_ReceiveAndSend || info.ModuleType == InterunitDetailObjectType.WEB_Comm_Receive))
                    {
                        continue;
                    }
                    if (!hasCallCenter && info.ModuleType == InterunitDetailObjectType.CallCenter)
                    {
                        continue;
                    }
                    if (!hasPosition && info.ModuleType == InterunitDetailObjectType.CustomerGPSTrack)
                    {
                        continue;
                    }
                    if (!hasExpense && info.ModuleType == InterunitDetailObjectType.Expense)
                    {
                        continue;
                    }
                    // Entries that pass every check keep their order from the query.
                    returnValue.Add(info);
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public InterunitListCoObjectType GetListSetting(string styleTypeId)
        {
            try
            {
                // The DAL value is cast straight to the enum without checking that it is a defined
                // member.
                return (InterunitListCoObjectType)DAL.SelectListSetting(styleTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 统计显示
        /// </summary>
        public List<int> GetListCobjectSum(string styleTypeId, out string monthrange)
        {
            try
            {
                // monthrange is set to empty first, so it still has a value if neither table
                // supplies one.
                monthrange = "";
                List<int> coObjectSumTypes = new List<int>();
                DataSet ds = DAL.SelectListCobjectSum(styleTypeId);
                // The first table holds the sum types, one per row, read from the value column. A
                // DBNull in that column makes Convert.ToInt32 throw, and the catch wraps that as a
                // ProgramException.
                DataTable dat = ds.Tables[0];

                if (dat != null)
                {
                    foreach (DataRow dr in dat.Rows)
                    {
                        coObjectSumTypes.Add(Convert.ToInt32(dr["value"]));
                    }
                }

                // The second table is indexed without a null check. If the DataSet has fewer than
                // two tables this throws, and the catch wraps it. Only the first row's value is
                // used as the month range.
                dat = ds.Tables[1];
                if (dat.Rows.Count > 0)
                {
                    monthrange = dat.Rows[0]["value"].ToString();
                }

                return coObjectSumTypes;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        /// <summary>
        /// 编辑类型明细设置
        /// </summary>
        /// <param name="styleTypeId"></param>
        /// <param name="leftObjects"></param>
        public void ChangeDetailSetting(string styleTypeId, List<InterunitDetailLyaoutInfo> leftObjects, InterunitListCoObjectType listObjectFlag, List<CrmBizObjectType> coobjectsum, string monthrange)
        {
            // Has no try/catch, so DAL errors reach the caller unwrapped. The log entry is written
            // only after the update returns.
            DAL.UpdateDetailSetting(styleTypeId, leftObjects, listObjectFlag, coobjectsum, monthrange);
            LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Update, CrmBizObjectType.Interunit, "客户主分类明细配置");

        }
        #endregion

        /// <summary>
        /// 更改客户属性
        /// </summary>
        /// <param name="interunitTypeId"></param>
        public void InterunitChange(string interunitTypeId)
        {
            try
            {
                // Passes the customer TypeID straight to the DAL. Errors follow the same
                // rethrow-or-wrap pattern.
                DAL.InterunitChange(interunitTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取联系人的列表定制字段
        /// </summary>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetLinkManCustomerFieldList()
        {
            try
            {
                List<ConstDefineCustomSettingInfo> returnValue = new List<ConstDefineCustomSettingInfo>();
                // One custom-setting entry is built per row, in query order. The query takes no
                // user or template argument.
                foreach (DataRow row in DAL.SelectLinkManCustomerFieldList().Rows)
                {
                    returnValue.Add(new ConstDefineCustomSettingInfo(row));
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 获取关键字查询的定制字段
        /// </summary>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetKeyWordsColumnList(int templateId = 1)
        {
            try
            {
                List<ConstDefineCustomSettingInfo> returnValue = new List<ConstDefineCustomSettingInfo>();
                // templateId defaults to 1 and selects which template's keyword columns are
                // returned.
                foreach (DataRow row in DAL.SelectKeyWordsColumnList(templateId).Rows)
                {
                    returnValue.Add(new ConstDefineCustomSettingInfo(row));
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取更多编辑的定制字段
        /// </summary>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetMoreRowModifyColumnList(int templateId = 1, bool isColumnShow = false)
        {
            try
            {
                // Loads the template's comma-separated list of fields that carry validation
                // requirements.
                string validatorFields = new InterunitTemplateManager(CurrentUserInfo).GetTemplate(templateId).HasValidateRequirementFields;
                if (!string.IsNullOrWhiteSpace(validatorFields))
                {
                    // Splitting and rejoining drops empty entries, so ",a,,b," becomes "a,b" and
                    // ",," becomes an empty string. Entries are not trimmed, so ", ," keeps a
                    // single space. Null or whitespace input skips this block and is passed on
                    // unchanged.
                    List<string> filteredfielArray = validatorFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (filteredfielArray != null && filteredfielArray.Count > 0)
                    {
                        validatorFields = string.Join(",", filteredfielArray);
                    }
                    else
                    {
                        validatorFields = string.Empty;
                    }
                }

                List<ConstDefineCustomSettingInfo> returnValue = new List<ConstDefineCustomSettingInfo>();
                // The cleaned field list and isColumnShow go to the DAL together with the template
                // id. Each returned row becomes one custom-setting entry.
                foreach (DataRow row in DAL.SelectMoreRowModifyColumnList(templateId, isColumnShow, validatorFields).Rows)
                {
                    returnValue.Add(new ConstDefineCustomSettingInfo(row));
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        #endregion
        #endregion

    }
}
