/*
 * Business-layer wrapper over CommunityManageDAL for refuse reasons, registration records,
 * community columns, community topics, area rights and CRM contacts. Nearly every public method
 * makes one DAL call inside the same guard. A CrmCustomException passes through unchanged. Any
 * other exception is logged and rethrown as a ProgramException that carries only the original
 * message. List methods copy the DAL rows into a ListAndTotalCount whose count is read from the
 * filter. Single-record lookups take the first row, and when nothing matches they return a default
 * object or null, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Business.BBS;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;

namespace ZalvoLio.Plugin.QYHInterunitCircleCommunity
{
    /// <summary>
    /// Takes the logged-in user through CrmBllBase and uses the inherited CurrentUserInfo and
    /// Logger members; GetCommunityList is the only method here that reads CurrentUserInfo.
    /// </summary>
    public class CommunityManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created once per manager in the constructor and shared by every
        /// method, so each manager instance issues all its queries through this one object.
        /// </summary>
        private CommunityManageDAL DAL;

        #region Construct

        /// <summary>
        /// The user is handed to the base class; GetCommunityList later reads CurrentUserInfo to
        /// decide author visibility and reply rights, so build a manager per logged-in user rather
        /// than sharing one.
        /// </summary>
        public CommunityManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new CommunityManageDAL();
        }

        #endregion

        #region 拒绝原因

        /// <summary>
        /// 获取拒绝原因记录
        /// </summary>
        public ListAndTotalCount<RefuseReasonInfo> GetRefuseReasonList(RefuseReasonFilter filter)
        {
            try
            {
                // The filter object goes to the DAL as is; paging and matching are decided there.
                var colls = DAL.SelectRefuseReasonList(filter);
                ListAndTotalCount<RefuseReasonInfo> collsModel = new ListAndTotalCount<RefuseReasonInfo>();
                // TotalCount is read from the filter only after the select has run, so any total
                // the select stores on the filter is picked up; moving this line above the select
                // would lose it.
                collsModel.TotalCount = filter.TotalCount;
                // List is assigned only when there is at least one row; with no rows it keeps
                // whatever the ListAndTotalCount constructor gives it, while TotalCount is still
                // set.
                if (colls != null && colls.Count() > 0)
                {
                    collsModel.List = new List<RefuseReasonInfo>();
                    foreach (var coll in colls)
                    {
                        collsModel.List.Add(coll);
                    }
                }
                return collsModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are written to the log with the Base.UNKNOWN_ERROR text, a line
                // break and the full exception text; the rethrown ProgramException keeps only
                // ex.Message, so the stack trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加拒绝原因
        /// </summary>
        public int AddRefuseReason(RefuseReasonInfo reason)
        {
            try
            {
                // Returns the integer the DAL insert gives back, unchanged.
                return DAL.InsertRefuseReason(reason);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除拒绝原因
        /// </summary>
        public void RemoveRefuseReason(string ids)
        {
            try
            {
                // Null, empty or whitespace-only input skips the loop, so nothing is deleted and
                // no error is raised.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    // The ids form a comma-separated list, e.g. "3,7,12" yields three deletes for
                    // 3, 7 and 12 in that order; there is no trimming or removal of empty entries.
                    var idsArr = ids.Split(new char[] { ',' });
                    foreach (var typeId in idsArr)
                    {
                        // Each entry goes through int.Parse, so an entry such as "" in "3,,7" or
                        // "a" throws FormatException, which the general catch wraps as
                        // ProgramException; deletes issued for earlier entries are not undone
                        // here.
                        DAL.DeleteRefuseReason(int.Parse(typeId));
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region （移除报名）

        /// <summary>
        /// 移除报名
        /// </summary>
        public void RemoveRegister(string employeeTypeId)
        {
            try
            {
                // The employee type id string is forwarded without checks; matching and deletion
                // happen in the DAL.
                DAL.DeleteRegister(employeeTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        #endregion

        #region （社区栏目）

        /// <summary>
        /// 获取社区栏目
        /// </summary>
        public List<CommunityColumnInfo> GetCommunityColumnList(bool includeReadOnly)
        {
            try
            {
                // includeReadOnly is passed straight through, so the DAL decides whether read-only
                // columns are included.
                var colls = DAL.SelectCommunityColumnList(includeReadOnly);
                // Unlike the ListAndTotalCount methods, this always returns a list object, which
                // is empty when the DAL returns null or no rows.
                List<CommunityColumnInfo> collsModel = new List<CommunityColumnInfo>();
                if (colls != null && colls.Count() > 0)
                {
                    foreach (var coll in colls)
                    {
                        collsModel.Add(coll);
                    }
                }
                return collsModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置只读
        /// </summary>
        public void ModifyCommunityColumn(string bbsTypeIdStr, string readOnlyStr)
        {
            try
            {
                // Both the column id and the read-only value stay strings here; any parsing or
                // validation happens in the DAL.
                DAL.UpdateCommunityColumn(bbsTypeIdStr, readOnlyStr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region （社区）

        /// <summary>
        /// 获取（社区）
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetCommunityList(CommunityFilter filter)
        {
            try
            {
                IEnumerable<BbsTopicInfo> colls = null;
                // A non-blank Keywords value chooses the search query; otherwise the plain list
                // query runs with the same filter.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    colls = DAL.SelectSearchCommunityList(filter);
                }
                else
                {
                    colls = DAL.SelectCommunityList(filter);
                }

                ListAndTotalCount<BbsTopicInfo> collsModel = new ListAndTotalCount<BbsTopicInfo>();
                // As in the other list methods, the total comes from the filter after whichever
                // select ran.
                collsModel.TotalCount = filter.TotalCount;
                if (colls != null && colls.Count() > 0)
                {
                    collsModel.List = new List<BbsTopicInfo>();
                    foreach (var coll in colls)
                    {
                        collsModel.List.Add(coll);
                    }
                }

                // One topic manager with the current user serves the whole page instead of one per
                // item.
                BBsTopicManager bbsmanager = new BBsTopicManager(CurrentUserInfo);
                collsModel.List.ForEach(item =>
                {
                   // Each topic first gets its abstract and mobile description filled in, and only
                   // then are both descriptions converted by Txt2EmotionImg, so the conversion
                   // applies to the filled-in text.
                   bbsmanager.GetAbstractAndMobileDescption(item);
                   item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                   item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                });
                foreach (BbsTopicInfo r in collsModel.List)
                {
                    // Right is read as a string of flags by position: index 11 enables replies by
                    // type and index 2 enables showing replies. For Right "001000000000", index 2
                    // is '1' and index 11 is '0', so showReply is true and enableReplyByTypeID is
                    // false. A null or blank Right leaves both false.
                    bool enableReplyByTypeID = (!string.IsNullOrWhiteSpace(r.Right) && r.Right.Substring(11, 1) == "1");
                    bool showReply = (!string.IsNullOrWhiteSpace(r.Right) && r.Right.Substring(2, 1) == "1");

                    // The author is shown when the topic's IsShowAuthor is 1 or the current user
                    // created it, so creators always see their own name.
                    r.ShowAuthor = (r.IsShowAuthor == 1 || r.CreatorTypeID == CurrentUserInfo.TypeID);
                    // Replying is enabled if any one of four conditions holds: the flag at index
                    // 11, an admin user, the current user being the column master, or the flag at
                    // index 2. In the example above, showReply alone makes EnableReply true.
                    r.EnableReply = (enableReplyByTypeID || CurrentUserInfo.IsAdmin || r.ColumnMaster == CurrentUserInfo.TypeID) || showReply;
                }

                return collsModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region （报名登记）

        /// <summary>
        /// 获取（报名登记）
        /// </summary>
        public ListAndTotalCount<CommunityInterunitRegisterInfo> GetCommunityRegisterList(CommunityRegisterFilter filter)
        {
            try
            {
                // Same copy pattern as the refuse-reason list: rows are copied into List only when
                // present, and the total is taken from the filter afterwards.
                var colls = DAL.SelectCommunityRegisterList(filter);
                ListAndTotalCount<CommunityInterunitRegisterInfo> collsModel = new ListAndTotalCount<CommunityInterunitRegisterInfo>();
                collsModel.TotalCount = filter.TotalCount;
                if (colls != null && colls.Count() > 0)
                {
                    collsModel.List = new List<CommunityInterunitRegisterInfo>();
                    foreach (var coll in colls)
                    {
                        collsModel.List.Add(coll);
                    }
                }
                return collsModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据手机号查询（报名登记）
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByPhone(CommunityRegisterFilter filter)
        {
            try
            {
                // Lookup by the phone carried in the filter; the DAL's result is returned as is.
                return DAL.SelectCommunityRegisterByPhone(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据手机号查询（报名登记以及联系人）
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterCheckPhone(CommunityRegisterFilter filter)
        {
            try
            {
                // Same phone lookup, but through the DAL query that also covers contacts; the
                // result is returned unchanged.
                return DAL.SelectCommunityRegisterCheckPhone(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据员工typeId查询（报名登记）
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByEmployeeTypeId(CommunityRegisterFilter filter)
        {
            try
            {
                // Lookup by the employee type id in the filter; the DAL result is returned
                // unchanged.
                return DAL.SelectCommunityRegisterByEmployeeTypeId(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联系人是否在CRM存在
        /// </summary>
        public bool CheckCrmLink(string linkManTypeId)
        {
            try
            {
                // The DAL returns a count. Any positive value means the contact exists, e.g. 0
                // gives false and 2 gives true.
                return DAL.CheckCrmLink(linkManTypeId) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据ID查询（报名登记）
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByID(CommunityRegisterFilter filter)
        {
            try
            {
                // Lookup by the id in the filter, returned exactly as the DAL gives it.
                return DAL.SelectCommunityRegisterByID(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据联系人获取社区报名
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByLinkmanTypeID(string linkmantypeid)
        {
            try
            {
                // Lookup by contact type id, passed through without checks.
                return DAL.SelectCommunityRegisterByLinkmanTypeID(linkmantypeid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据typeId查询（报名登记）
        /// </summary>
        public CommunityInterunitRegisterInfo GetCommunityRegisterCheckd(string typeId)
        {
            try
            {
                // Forwards the type id to SelectCommunityRegisterChecked; this method only adds
                // the error-handling guard.
                return DAL.SelectCommunityRegisterChecked(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加（报名登记）
        /// </summary>
        public int InsertCommunityInterunitRegister(CommunityInterunitRegisterInfo registerInfo)
        {
            try
            {
                // Returns the DAL's integer result for the inserted registration unchanged.
                return DAL.InsertCommunityInterunitRegister(registerInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改（报名管理）
        /// </summary>
        public void UpdateCommunityInterunitRegister(CommunityInterunitRegisterInfo registerInfo)
        {
            try
            {
                // The whole record is handed to the DAL; which fields are written is decided
                // there.
                DAL.UpdateCommunityInterunitRegister(registerInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改（报名管理：联系人和员工对应）
        /// </summary>
        public void UpdateCommunityInterunitRegisterCoLinkManAndEmp(string interunitTypeId, string linkManTypeId, string EmpTypeId, CheckedStatusType check, int id)
        {
            try
            {
                // Forwards the unit, contact and employee type ids, the check status and the
                // record id in the same order the DAL expects; only the method name differs.
                DAL.UpdateCommunityInterunitRegisterCoLinkMan(interunitTypeId, linkManTypeId, EmpTypeId, check, id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改（员工互联）
        /// </summary>
        public void UpdateOutEmployee(string employeeTypeId, string interunitTypeId, string linkManTypeId, CheckedStatusType check, int id, int styleId)
        {
            try
            {
                // Calls the transactional DAL variant with all six values in order; styleId is
                // passed only here.
                DAL.UpdateOutEmployeeTrans(employeeTypeId, interunitTypeId, linkManTypeId, check, id, styleId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 审核（报名管理）
        /// </summary>
        public void UpdateCommunityInterunitRegisterCheckStatus(CheckedStatusType status, int id, string checkMessage = "")
        {
            try
            {
                // checkMessage defaults to an empty string, so a status change without a message
                // still sends a value to the DAL.
                DAL.UpdateCommunityInterunitRegisterCheckStatus(status, id, checkMessage);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取（报名管理信息）
        /// </summary>
        public CommunityInterunitRegisterInfo GetCommunityRegisterByLinkManTypeId(string typeId)
        {
            try
            {
                // Looks up a registration by contact type id through a DAL method distinct from
                // the one used by SelectCommunityRegisterByLinkmanTypeID.
                return DAL.SelectCommunityRegisterByLinkManTypeId(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据手机号和微信号查询是否有对应的EmployeeTypeID
        /// </summary>
        /// <param name="mobilePhone">手机号</param>
        /// <param name="weixin">微信号</param>
        public int GetEmployeeByMobilePhoneOrWeiXin(string mobilePhone, string weixin)
        {
            try
            {
                // Returns the DAL's integer result directly; what a no-match value looks like is
                // decided by the DAL.
                return DAL.SelectEmployeeByMobilePhoneOrWeiXin(mobilePhone, weixin);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取绑定的员工信息
        /// </summary>
        public ListAndTotalCount<EmployeeInfo> GetEmployeeInfo(string currUserTypeId, int pageIndex, int pageSize, string keywords, string deptment)
        {
            // This method has no try/catch, so any DAL exception reaches the caller unlogged and
            // unwrapped, unlike every other method here.
            ListAndTotalCount<EmployeeInfo> info = new ListAndTotalCount<EmployeeInfo>();

            int count = 0;
            // The total row count comes back through the out parameter rather than through a
            // filter object.
            IEnumerable<EmployeeInfo> result = DAL.SelectEmployeeInfo(currUserTypeId, pageIndex, pageSize, keywords, deptment, out count);

            // With a null result the returned object keeps its constructor defaults, and the count
            // from the DAL is discarded.
            if (result == null) { return info; }

            // ToList materializes the rows here, so they are read once before the method returns.
            info.List = result.ToList();
            info.TotalCount = count;
            return info;
        }

        #endregion

        #region （报名区域权限）

        /// <summary>
        /// 权限添加或修改
        /// </summary>
        public void AddOrEditRight(CommunityInterunitRightInfo info)
        {
            try
            {
                // Whether the record is inserted or updated is decided inside the DAL.
                DAL.InsertOrUpdateRight(info);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 读取权限
        /// </summary>
        public CommunityInterunitRightInfo GetManagerRight(string objectTypeID, InterunitCircleRightObjectType rightType)
        {
            try
            {
                // Queries rights for one object id and right type.
                var colls = DAL.SelectManagerRight(objectTypeID, rightType);
                if (colls != null && colls.Count() > 0)
                {
                    // Take(1).Single() returns the first row; if several rows match, the rest are
                    // ignored.
                    return colls.Take(1).Single();
                }
                else
                {
                    // With no stored right, a default with every permission false is returned. It
                    // still carries the requested ObjectTypeID and RightType, so callers can tell
                    // whom it describes and save it back through AddOrEditRight.
                    return new CommunityInterunitRightInfo()
                           {
                               ObjectTypeID = objectTypeID,
                               AttentionManager = false,
                               Add = false,
                               EditSelf = false,
                               EditAll = false,
                               DeleteSelf = false,
                               DeleteAll = false,
                               RightType = rightType
                           };
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///  读取权限
        /// </summary>
        public CommunityInterunitRightInfo GetRight(string currUserTypeId, bool isAdmin)
        {
            try
            {
                // isAdmin is passed to the DAL along with the user id; how it changes the query is
                // decided there.
                var colls = DAL.SelectRight(currUserTypeId, isAdmin);
                if (colls != null && colls.Count() > 0)
                {
                    // Only the first matching row is used.
                    return colls.Take(1).Single();
                }
                else
                {
                    // The fallback here sets only the permission flags to false; ObjectTypeID and
                    // RightType keep their defaults, unlike GetManagerRight.
                    return new CommunityInterunitRightInfo()
                           {
                               AttentionManager = false,
                               Add = false,
                               EditSelf = false,
                               EditAll = false,
                               DeleteSelf = false,
                               DeleteAll = false
                           };
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region （CRM联系人与互联信息）

        /// <summary>
        /// 读取CRM联系人与互联信息
        /// </summary>
        public IEnumerable<CommunityCoLinkMan> GetCrmLinkManAndInterunit(string linkManTypeIdStr)
        {
            try
            {
                // The DAL's sequence is returned without being copied, so callers receive exactly
                // what the DAL produced.
                return DAL.GetCrmLinkManAndInterunit(linkManTypeIdStr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 读取联系人对应ID
        /// </summary>
        public CommunityCoLinkMan GetCrmLinkManAndInterunitByTypeID(string linkManTypeId)
        {
            try
            {
                // Looks up a single contact by type id.
                var colls = DAL.GetCrmLinkManAndInterunitByTypeID(linkManTypeId);
                if (colls != null && colls.Count() > 0)
                {
                    // Returns the first row when there is at least one.
                    return colls.Take(1).Single();
                }
                else
                {
                    // No match yields an empty CommunityCoLinkMan instead of null, so callers must
                    // inspect its fields to detect absence.
                    return new CommunityCoLinkMan();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region （CRM联系人与互联信息（联系人））

        /// <summary>
        /// 根据手机号获取联系人
        /// </summary>
        public CommunityCoLinkMan GetCrmLinkManByPhone(string phone)
        {
            try
            {
                // Looks up contacts by phone number.
                var colls = DAL.SelectCrmLinkManByPhone(phone);
                if (colls != null && colls.Count() > 0)
                {
                    return colls.Take(1).Single();
                }
                // Unlike GetCrmLinkManAndInterunitByTypeID, no match returns null here, so callers
                // must null-check before using the result.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
