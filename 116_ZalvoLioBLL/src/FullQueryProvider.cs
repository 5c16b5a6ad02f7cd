/*
 * Runs keyword searches across business objects and builds the topic lists for the search index
 * page. Both public methods call FullQueryProviderDAL and turn its DataTable or DataSet rows into
 * model objects. Each search row gets a visibility flag. Forum topic rows get an extra per-user
 * check that combines topic settings, sharing and forum column rights from RightManager. Both
 * methods use the same error handling: CrmCustomException passes through unchanged, and any other
 * exception is logged with the generic unknown-error text and rethrown as ProgramException
 * carrying only the message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 全文检索查询提供器
    /// </summary>
    public class FullQueryProvider : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used by both query methods of this instance.
        /// </summary>
        private FullQueryProviderDAL DAL;

        public FullQueryProvider()
        {
            DAL = new FullQueryProviderDAL();
        }

        /// <summary>
        /// 根据过滤条件查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<FullSearchResultInfo> QueryAllResourceList(FullSearchFilter filter)
        {
            try
            {
                // Starts as an empty list with a count of 0, so empty keywords and an empty or
                // null DAL result both return a non-null object.
                var info = new ListAndTotalCount<FullSearchResultInfo>()
                {
                    TotalCount = 0,
                    List = new List<FullSearchResultInfo>()
                };

                //关键字为空，直接返回
                if (filter.KeyWords.Count == 0)
                {
                    // This returns before the database is queried. A null KeyWords collection
                    // would throw here and come back to the caller as ProgramException.
                    return info;
                }

                long totalCount;
                // The DAL returns the rows plus a separate total through the out parameter.
                var result = DAL.QueryAllResourceList(filter, out totalCount);
                if (result != null && result.Rows.Count > 0)
                {
                    // TotalCount is only copied when at least one row came back. It stays 0
                    // otherwise, whatever the DAL reported. The long is narrowed to int.
                    info.TotalCount = (int)totalCount;
                    // Both managers are created once per search and reused for every row.
                    var rightManager = new RightManager();
                    BBsTopicManager topicManager = new BBsTopicManager();
                    foreach (DataRow row in result.Rows)
                    {
                        // Rows with an empty CobjectType are left out entirely, so List can hold
                        // fewer entries than the rows returned.
                        if (row["CobjectType"].ToString() != string.Empty)
                        {
                            CrmBizObjectType objectType = CrmBizObjectTypeDBMap.FromDBString(row["CobjectType"].ToString());
                            if (objectType != CrmBizObjectType.Topic)
                            {
                                // Non-topic rows are always added. CanSeeRecord only sets the
                                // visibility flag on the result and does not remove the row.
                                info.List.Add(new FullSearchResultInfo(row, rightManager.CanSeeRecord(objectType, row["CobjectId"].ToString())));
                            }
                            else
                            {
                                // Topics that no longer exist are dropped from the list:
                                // GetTopicInfo throws BusinessException for them.
                                BbsTopicInfo topicInfo;
                                try
                                {
                                    // Only the first entry of the returned page is used.
                                    topicInfo = topicManager.GetTopicInfo(row["CobjectId"].ToString(), true, 1, 20).List[0];
                                }
                                catch (BusinessException)
                                {
                                    continue;
                                }
                                //添加主题访问权限判断
                                bool topicRight = true;
                                // A topic is visible when any of these holds: the user is an
                                // admin, the user created it, the topic is open (IsVisit), or it
                                // is shared with the user. Otherwise the column's forum rights
                                // decide.
                                if (CurrentUserInfo.IsAdmin == false && topicInfo.CreatorTypeId != CurrentUserInfo.TypeID)
                                {
                                    if (!topicInfo.IsVisit)
                                    {
                                        if (!rightManager.ObjectIsShare(CrmBizObjectType.Topic, row["CobjectId"].ToString(), CurrentUserInfo.TypeID))
                                        {
                                            int topicRightInt = (int)rightManager.GetBBSRight(topicInfo.ColumnTypeID);
                                            // The BitVector32 indexer treats each BbsRightType
                                            // value as a bit mask. It returns true only when every
                                            // bit of that mask is set in the right value from
                                            // GetBBSRight.
                                            System.Collections.Specialized.BitVector32 m_iRight = new System.Collections.Specialized.BitVector32(topicRightInt);
                                            //是否是VIP用户 无阅读权限
                                            if (!m_iRight[(int)BbsRightType.Manage] && !m_iRight[(int)BbsRightType.Master])
                                            {
                                                // Without Manage or Master, the user needs both
                                                // ColumnVisible and Read. Lacking either one hides
                                                // the topic.
                                                if (!m_iRight[(int)BbsRightType.ColumnVisible] || !m_iRight[(int)BbsRightType.Read])
                                                {
                                                    topicRight = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Topics the user may not read stay in the results with a false
                                // flag instead of being dropped.
                                info.List.Add(new FullSearchResultInfo(row, topicRight));
                            }
                        }
                    }
                }

                return info;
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


        #region 全文检索索引

        /// <summary>
        /// 查询全文检索索引信息
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <returns></returns>
        public FullSearchIndexRssInfo QuerySearchIndexRssInfo(string userTypeId)
        {
            try
            {
                // The DataSet is read positionally. Tables 0 to 3 feed the top, new, elite and
                // attention lists in that order. With fewer than four tables, the indexer throws
                // and the caller gets ProgramException.
                DataSet result = DAL.QuerySearchIndexRssInfo(userTypeId);
                List<BbsTopicSampleInfo> TopList = new List<BbsTopicSampleInfo>();
                List<BbsTopicSampleInfo> NewList = new List<BbsTopicSampleInfo>();
                List<BbsTopicSampleInfo> EliteList = new List<BbsTopicSampleInfo>();
                List<BbsTopicSampleInfo> AttentionList = new List<BbsTopicSampleInfo>();

                // An empty table leaves its list empty, not null.
                if (result.Tables[0] != null && result.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow Trow in result.Tables[0].Rows)
                    {
                        TopList.Add(new BbsTopicSampleInfo(Trow));
                    }
                }

                if (result.Tables[1] != null && result.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow Nrow in result.Tables[1].Rows)
                    {
                        NewList.Add(new BbsTopicSampleInfo(Nrow));
                    }
                }

                if (result.Tables[2] != null && result.Tables[2].Rows.Count > 0)
                {
                    foreach (DataRow Erow in result.Tables[2].Rows)
                    {
                        EliteList.Add(new BbsTopicSampleInfo(Erow));
                    }
                }

                if (result.Tables[3] != null && result.Tables[3].Rows.Count > 0)
                {
                    foreach (DataRow Arow in result.Tables[3].Rows)
                    {
                        AttentionList.Add(new BbsTopicSampleInfo(Arow));
                    }
                }

                // All four lists are always assigned, so callers can enumerate them without null
                // checks.
                FullSearchIndexRssInfo info = new FullSearchIndexRssInfo()
                {
                    TopList = TopList,
                    NewList = NewList,
                    EliteList = EliteList,
                    AttentionList = AttentionList
                };

                return info;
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
