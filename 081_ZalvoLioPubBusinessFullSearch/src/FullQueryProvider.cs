/*
 * Runs full-text searches through FullQueryProviderDAL and decides, row by row, what the current
 * user may do with each hit. It also loads forum topic lists for a search home page. Both search
 * methods fetch a page of hits with a total count, then create one RightManager and one
 * MeetManager per call and switch on each row's object type. Forum topics are re-read and tested
 * against the user's forum right bits and the topic's creator, visibility and sharing. Meetings
 * are checked through MeetManager, and other types through general record rights; the web method
 * also handles schedules on their own. Hits whose topic or schedule can no longer be read are
 * dropped, so the list can be shorter than the page while the count stays the same.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// 全文搜索查询
    /// </summary>
    public class FullQueryProvider : CrmBllBase
    {
        /// <summary>
        /// 论坛权限位：访问
        /// </summary>
        private const int BbsRightVisit = 1;
        /// <summary>
        /// 论坛权限位：置顶
        /// </summary>
        private const int BbsAdminRightTop = 2;
        /// <summary>
        /// 论坛权限位：查看
        /// </summary>
        private const int BbsRightSee = 8;
        /// <summary>
        /// 论坛权限位：推荐
        /// </summary>
        private const int BbsAdminRightPromote = 16384;
        /// <summary>
        /// 论坛权限位：管理删除
        /// </summary>
        private const int BbsAdminRightDel = 32768;

        /// <summary>
        /// One DAL instance is created with the provider and used by every query made through it.
        /// </summary>
        private FullQueryProviderDAL DAL;
        public FullQueryProvider(LoginUserInfo m_LoginUserInfo)
            :base(m_LoginUserInfo)
        {
            this.DAL = new FullQueryProviderDAL();
        }


        /// <summary>
        /// 查询首页全文搜索列表
        /// </summary>
        public ListAndTotalCount<FullSearchResultInfo> QueryAllResourceList(FullSearchFilter filter)
        {
            try
            {
                // The result starts empty with a zero count, which is what a filter with no
                // keywords, or a search with no rows, returns.
                ListAndTotalCount<FullSearchResultInfo> rst =
                    new ListAndTotalCount<FullSearchResultInfo>() { TotalCount = 0, List = new List<FullSearchResultInfo>() };

                // filter.KeyWords must not be null; a null list throws here and surfaces as a
                // ProgramException.
                if (filter.KeyWords.Count == 0) return rst;

                int TotalCount = 0;
                DataTable dtResult = DAL.QueryAllResourceList(filter, out TotalCount);
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    // The count is copied only when rows came back; an empty page reports 0 even
                    // if the DAL's out value is larger.
                    rst.TotalCount = TotalCount;

                    PubBusiness.RightManage.RightManager m_RightMgr = new PubBusiness.RightManage.RightManager(this.CurrentUserInfo);
                    m_RightMgr.HasSpecialRight(RightModuleSpecialType.BBSManager);
                    m_RightMgr.HasSpecialRight(RightModuleSpecialType.ScheduleManager);
                    Business.OA.MeetManager m_MeetMgr = new Business.OA.MeetManager(this.CurrentUserInfo);

                    foreach (DataRow row in dtResult.Rows)
                    {
                        // Rows with an empty CobjectType are skipped entirely and appear nowhere
                        // in the list.
                        if (row["CobjectType"].ToString() != String.Empty)
                        {
                            #region Parse CobjectType

                            CrmBizObjectType tempCType = CrmBizObjectTypeDBMap.FromDBString(row["CobjectType"].ToString());
                            switch (tempCType)
                            {
                                case CrmBizObjectType.BbsTopic:
                                    #region 论坛
                                    DataRow drTopic = DAL.SelectTopic(row["CobjectId"].ToString());
                                    // break leaves the switch without adding anything, so the hit
                                    // for a topic that can't be read is dropped.
                                    if (drTopic == null) { break; }//帖子不存在
                                    bool tempCanIndex = true;//普通用户是否允许访问搜索项
                                    bool tempAdminIndex = true;//管理用户是否允许访问搜索项
                                    // The forum rights for the topic's Style are treated as a bit
                                    // set. The indexer tests a mask, so bbsRight[8] is true only
                                    // when the value has bit 8 set; a value of 9 sets both visit
                                    // (1) and see (8).
                                    BitVector32 bbsRight = new BitVector32((int)m_RightMgr.GetBBSRight(drTopic["Style"].ToString()));
                                    // The restrictions below apply only to a non-admin who did not
                                    // create the topic, when IsVisit is false and the topic is not
                                    // shared with them. Meeting any one of these conditions lifts
                                    // them.
                                    if (!this.CurrentUserInfo.IsAdmin
                                        && drTopic["CreatorTypeID"].ToString() != this.CurrentUserInfo.TypeID
                                        && !Convert.ToBoolean(drTopic["IsVisit"])
                                        && !m_RightMgr.ObjectIsShare(CrmBizObjectType.BbsTopic, row["CobjectId"].ToString(), this.CurrentUserInfo.TypeID))
                                    {
                                        // Top or delete admin rights override the check; otherwise
                                        // both the visit and see bits are needed. Example: rights
                                        // 1 has visit but not see, so tempCanIndex becomes false;
                                        // rights 9 keeps it true.
                                        if (!bbsRight[BbsAdminRightTop]
                                            && !bbsRight[BbsAdminRightDel])
                                        {
                                            if (!bbsRight[BbsRightVisit]
                                                || !bbsRight[BbsRightSee])
                                            {
                                                tempCanIndex = false;
                                            }
                                        }
                                        // Locked is compared as the text "1", and it clears
                                        // tempAdminIndex only inside the restricted case above;
                                        // for admins and creators it has no effect.
                                        if (drTopic["Locked"].ToString() == "1")
                                            tempAdminIndex = false;
                                    }

                                    bool topicSee = false;//是否允许浏览帖子
                                    // topicSee does not depend on ownership, IsVisit or sharing.
                                    // Only admin status or the top, delete or promote bits set it.
                                    if (this.CurrentUserInfo.IsAdmin
                                        || bbsRight[BbsAdminRightTop]
                                        || bbsRight[BbsAdminRightDel]
                                        || bbsRight[BbsAdminRightPromote])
                                    {
                                        topicSee = true;
                                    }

                                    rst.List.Add(new FullSearchResultInfo(row, tempCanIndex, topicSee, tempAdminIndex));
                                    #endregion
                                    break;

                                case CrmBizObjectType.Schedule:
                                    #region 日程
                                    DataRow drSchedule = DAL.SelectSchedule(row["CobjectId"].ToString());
                                    if (drSchedule == null) { break; }
                                    bool scheduleCanIndex = m_RightMgr.CanSeeRecord(tempCType, row["CobjectId"].ToString());//日程用户是否允许访问搜索项
                                    bool isScheduleAdminIndex = true;
                                    // A schedule whose Style is "0" gets false for the last flag,
                                    // whatever the user's rights are.
                                    if (drSchedule["Style"].ToString() == "0")
                                        isScheduleAdminIndex = false;
                                    rst.List.Add(new FullSearchResultInfo(row, scheduleCanIndex, true, isScheduleAdminIndex));
                                    #endregion
                                    break;

                                default:
                                    #region 其他 normal
                                    // The id is parsed as an int for MeetManager. A non-numeric
                                    // CobjectId throws and fails the whole search, not just this
                                    // row.
                                    if (tempCType == CrmBizObjectType.Meet)
                                    {
                                        rst.List.Add(
                                            new FullSearchResultInfo(row, m_MeetMgr.HasRightNoThrow(CurrentUserInfo.TypeID, Convert.ToInt32(row["CobjectId"].ToString())), true, true)
                                            );
                                    }
                                    else
                                    {
                                        rst.List.Add(
                                                new FullSearchResultInfo(row, m_RightMgr.CanSeeRecord(tempCType, row["CobjectId"].ToString()), true, true)
                                                );
                                    }
                                    #endregion
                                    break;
                            }

                            #endregion
                        }
                    }

                }

                return rst;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询Android全文搜索列表
        /// </summary>
        public System.Tuple<List<MobileFullSearchResultInfo>, int> MobileQueryAllResourceList(FullSearchFilter filter)
        {
            try
            {
                // Unlike the web method, no keywords return null instead of an empty result.
                if (filter.KeyWords.Count == 0)
                    return null;

                // A keyword containing any whitespace is wrapped in double quotes in place, so the
                // caller's filter list is changed: new york becomes "new york".
                for (var i = 0; i < filter.KeyWords.Count; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(filter.KeyWords[i], @"\s"))
                    {
                        filter.KeyWords[i] = "\"" + filter.KeyWords[i] + "\"";
                    }
                }
                int totalCount = 0;
                DataTable dtResult = DAL.QueryAllResourceList(filter, out totalCount);
                // A zero total returns a tuple with a null list and 0, not an empty list.
                if (totalCount == 0)
                {
                    return new System.Tuple<List<MobileFullSearchResultInfo>, int>(null, 0);
                }
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    var result = new List<MobileFullSearchResultInfo>();
                    var _rightMgr = new PubBusiness.RightManage.RightManager(this.CurrentUserInfo);
                    _rightMgr.HasSpecialRight(RightModuleSpecialType.BBSManager);
                    _rightMgr.HasSpecialRight(RightModuleSpecialType.ScheduleManager);
                    Business.OA.MeetManager _meetMgr = new Business.OA.MeetManager(this.CurrentUserInfo);

                    foreach (DataRow row in dtResult.Rows)
                    {
                        if (row["CobjectType"].ToString() != String.Empty)
                        {
                            CrmBizObjectType tempCType = CrmBizObjectTypeDBMap.FromDBString(row["CobjectType"].ToString());
                            switch (tempCType)
                            {
                                #region 论坛
                                case CrmBizObjectType.BbsTopic:
                                    var drTopic = DAL.SelectTopic(row["CobjectId"].ToString());
                                    // continue moves to the next row without adding this one, so
                                    // the hit for a topic that can't be read is dropped.
                                    if (drTopic == null) { continue; }//帖子不存在
                                    bool tempSeeFlg = true;//普通用户是否允许访问搜索项
                                    var bbsRight = new BitVector32((int)_rightMgr.GetBBSRight(drTopic["Style"].ToString()));
                                    // This is the same visibility test as the web method, but with
                                    // no Locked check, and the mobile result carries only two
                                    // flags.
                                    if (!this.CurrentUserInfo.IsAdmin
                                        && drTopic["CreatorTypeID"].ToString() != this.CurrentUserInfo.TypeID
                                        && !Convert.ToBoolean(drTopic["IsVisit"])
                                        && !_rightMgr.ObjectIsShare(CrmBizObjectType.BbsTopic, row["CobjectId"].ToString(), this.CurrentUserInfo.TypeID))
                                    {
                                        if (!bbsRight[BbsAdminRightTop]
                                                && !bbsRight[BbsAdminRightDel])
                                        {
                                            if (!bbsRight[BbsRightVisit]
                                                || !bbsRight[BbsRightSee])
                                            {
                                                tempSeeFlg = false;
                                            }
                                        }
                                    }

                                    // tempEditFlg follows the same rule as topicSee in the web
                                    // method: admin, or the top, delete or promote bit.
                                    bool tempEditFlg = false;//是否允许浏览帖子
                                    if (this.CurrentUserInfo.IsAdmin
                                        || bbsRight[BbsAdminRightTop]
                                        || bbsRight[BbsAdminRightDel]
                                        || bbsRight[BbsAdminRightPromote])
                                    {
                                        tempEditFlg = true;
                                    }

                                    result.Add(new MobileFullSearchResultInfo(row, tempSeeFlg, tempEditFlg));
                                    break;
                                #endregion
                                #region 会议
                                case CrmBizObjectType.Meet:
                                    result.Add(new MobileFullSearchResultInfo(
                                        row, _meetMgr.HasRightNoThrow(
                                        CurrentUserInfo.TypeID,
                                        Convert.ToInt32(row["CobjectId"].ToString())), true));
                                    break;
                                #endregion
                                // Schedules also land here. They are checked only with
                                // CanSeeRecord, with no Style test.
                                default:
                                    result.Add(new MobileFullSearchResultInfo(row, _rightMgr.CanSeeRecord(tempCType, row["CobjectId"].ToString()), true));
                                    break;
                            }
                        }
                    }
                    return new Tuple<List<MobileFullSearchResultInfo>, int>(result, totalCount);
                }
                // Reached when the DAL reports a non-zero count but returns a null or empty table;
                // the exception is logged below and rethrown as ProgramException.
                throw new System.Exception("全文索引搜索错误！");
            }
            catch (CrmCustomException) { throw; }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        public FullSearchIndexRssInfo QuerySearchIndexRssInfo(string userTypeId)
        {
            try
            {
                // The result must hold at least four tables, read by position into top, new, elite
                // and attention lists. Fewer tables make the indexing below throw.
                var dsResult = DAL.QuerySearchIndexRssInfo(userTypeId);
                var topList = new List<BbsTopicSampleInfo>();
                var newList = new List<BbsTopicSampleInfo>();
                var eliteList = new List<BbsTopicSampleInfo>();
                var attentionList = new List<BbsTopicSampleInfo>();

                if (dsResult.Tables[0] != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[0].Rows)
                    {
                        topList.Add(new BbsTopicSampleInfo(row) { });
                    }
                }

                if (dsResult.Tables[1] != null && dsResult.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[1].Rows)
                    {
                        newList.Add(new BbsTopicSampleInfo(row) { });
                    }
                }

                if (dsResult.Tables[2] != null && dsResult.Tables[2].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[2].Rows)
                    {
                        eliteList.Add(new BbsTopicSampleInfo(row) { });
                    }
                }

                if (dsResult.Tables[3] != null && dsResult.Tables[3].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[3].Rows)
                    {
                        attentionList.Add(new BbsTopicSampleInfo(row) { });
                    }
                }

                // A table with no rows leaves its list empty, never null.
                var rtn = new FullSearchIndexRssInfo
                {
                    TopList = topList,
                    NewList = newList,
                    EliteList = eliteList,
                    AttentionList = attentionList
                };

                return rtn;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
    
    }

}
