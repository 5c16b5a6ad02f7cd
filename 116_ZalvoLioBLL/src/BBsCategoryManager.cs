/*
 * Serves column (category) data from one BBsCategoryManagerDAL instance. Reads either wrap rows in
 * BbsCategoryInfo objects or decorate a DataTable with display columns for a tree view. Writes
 * forward inserts, updates, deletes, merges and setting changes to the same DAL. Remove,
 * CategoryMoveAndMerge and ModifyOrderSetting call RefreshColumn after their change. Every public
 * method shares one error pattern: CrmCustomException passes through unchanged, and any other
 * exception is logged and rethrown as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class BBsCategoryManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager in the constructor and shared by every method except
        /// GetCategoryInfo, which builds its own DAL instance.
        /// </summary>
        private BBsCategoryManagerDAL DAL;
        public BBsCategoryManager()
        {
            DAL = new BBsCategoryManagerDAL();
        }

        /// <summary>
        /// Loads the child columns of ParentTypeId and, when rows come back, adds three string
        /// columns: NodeStyle (inline CSS from FontColor), NodeIcon (a CSS class name) and Summary
        /// (the name plus an HTML marker chosen by option). A null or empty table is returned as it
        /// came, without the added columns, so callers must not assume they exist.
        /// </summary>
        public DataTable GetCategoryList(string ParentTypeId, BBsCategoryOptionType? option=null)
        {
            try
            {
                DataTable dt = DAL.SelectCategoryList(ParentTypeId,option);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The query must not already return NodeStyle, NodeIcon or Summary, because
                    // DataColumnCollection.Add throws DuplicateNameException for a name that is
                    // already present.
                    dt.Columns.Add("NodeStyle", typeof(string));
                    dt.Columns.Add("NodeIcon", typeof(string));
                    dt.Columns.Add("Summary", typeof(string));
                    foreach (DataRow row in dt.Rows)
                    {
                        // The marker is appended to Name itself before Summary is built, so every
                        // Summary below, the fallback included, carries it, and Name in the
                        // returned table holds HTML.
                        if (dt.Columns.Contains("isIntegral") && row["isIntegral"].ToString() == "1")
                        {
                            DataRow dr;
                            dr = row;
                            dr["Name"] = dr["Name"] + "<span style='color:#2c85cc;padding-left:3px'>[积]</span>";
                        }
                        ///线段样式
                        if (row["FontColor"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["FontColor"].ToString()))
                        {
                            // Example: FontColor "red" gives NodeStyle "color:red".
                            row["NodeStyle"] = "color:" + row["FontColor"].ToString();
                        }
                        else
                        {
                            row["NodeStyle"] = string.Empty;
                        }
                        ///线段小图标
                        if (row["ImgFileName"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["ImgFileName"].ToString()))
                        {
                            // Only the text before the first dot is kept: ImgFileName "3.gif"
                            // gives "bbs-leafNode-icon3", and "a.b.png" gives
                            // "bbs-leafNode-icona".
                            row["NodeIcon"] = "bbs-leafNode-icon" + row["ImgFileName"].ToString().Split('.')[0];
                        }
                        else
                        {
                            // Rows without an image get the default icon class ending in 1.
                            row["NodeIcon"] = "bbs-leafNode-icon1";
                        }
                        // At most one of the branches below runs. A null option, or one not listed
                        // here, leaves Summary unset until the fallback.
                        if (option == BBsCategoryOptionType.Manage)
                        {
                            // Convert.ToInt32 throws on a DBNull or non-numeric StyleCount, and
                            // the outer catch turns that into a ProgramException.
                            if (dt.Columns.Contains("StyleCount") && Convert.ToInt32(row["StyleCount"])>0)
                            {
                                row["Summary"] = string.Format("{0}<span style='color:#ff0000; padding-left:3px'>[{1}]</span>", row["Name"], row["StyleCount"]);
                            }
                        }
                        else if (option == BBsCategoryOptionType.Master)
                        {
                            if (dt.Columns.Contains("ColumnMasterName") && row["ColumnMasterName"] != DBNull.Value)
                            {
                                row["Summary"] = string.Format("{0}<span style='color:#ff0000; padding-left:3px'>[{1}]</span>", row["Name"], row["ColumnMasterName"]);
                            }
                        }
                        else if (option == BBsCategoryOptionType.Permission)
                        {
                            // Administrators get the same marker on every row regardless of the
                            // Right column. Other users get a marker derived from Right, and no
                            // marker at all when the table lacks that column.
                            if (CurrentUserInfo.IsAdmin)
                            {
                                row["Summary"] = row["Name"] + "<span style='color:#ff0000; padding-left:3px'>[管理]</span>";
                            }
                            else
                            {
                                if (dt.Columns.Contains("Right"))
                                {
                                    row["Summary"] = row["Name"] + "<span style='color:#ff0000; padding-left:3px'>" + ShowBBsCategoryLimit(row["Right"].ToString()) + "</span>";
                                }
                            }
                        }
                        else if (option == BBsCategoryOptionType.LockTopic)
                        {
                            if (row["IsDisableEdit"] != DBNull.Value && Convert.ToInt32(row["IsDisableEdit"]) == 1)
                            {
                                row["Summary"] = row["Name"] + "<span style='color:red;#ff0000;padding-left:3px'>[锁帖]</span>";
                            }
                        }
                        else if (option == BBsCategoryOptionType.NoCopyTag)
                        {
                            if (row["IsNoCopy"] != DBNull.Value && Convert.ToInt32(row["IsNoCopy"]) == 1)
                            {
                                row["Summary"] = row["Name"] + "<span style='color:#ff0000; padding-left:3px'>[不允许复制]</span>";
                            }
                        }
                        // Summary is DBNull for any row no branch filled, since the column was
                        // just added, so such rows fall back to Name (already marked above if
                        // needed).
                        if (row["Summary"] == DBNull.Value)
                        {
                            row["Summary"] = row["Name"];
                        }
                    }
                }
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The log receives the full exception text including its stack trace, while the
                // ProgramException carries only the message, so the details are found in the log.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Reads single characters of right and returns the first match, checked in this order:
        /// position 2 gives [管理]; positions 0, 1 and 4 give [读写]; 1 and 4 give [只写]; 0 and 4 give
        /// [只读]; 4 and 9 give [标题]; otherwise an empty string. Example: "1100100000" has position 2
        /// = '0' and positions 0, 1, 4 = '1', so it yields [读写]. A string too short for a position
        /// that gets checked throws ArgumentOutOfRangeException.
        /// </summary>
        private string ShowBBsCategoryLimit(string right)
        {
            if (right.Substring(2, 1) == "1")
                return "[管理]";
            else if (right.Substring(0, 1) == "1" && right.Substring(1, 1) == "1" && right.Substring(4, 1) == "1")
                return "[读写]";
            else if (right.Substring(1, 1) == "1" && right.Substring(4, 1) == "1")
                return "[只写]";
            else if (right.Substring(0, 1) == "1" && right.Substring(4, 1) == "1")
                return "[只读]";
            else if (right.Substring(4, 1) == "1" && right.Substring(9, 1) == "1")
                return "[标题]";
            else
                return "";
        }

        /// <summary>
        /// Unlike the overload with option, this one returns the DAL table untouched (no display
        /// columns) and treats a null or empty result as an error. A call with a single argument
        /// resolves to this overload, not to the one whose option is optional.
        /// </summary>
        public DataTable GetCategoryList(string ParentTypeId)
        {
            try
            {
                DataTable dt = DAL.SelectCategoryList(ParentTypeId,null);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt;
                }
                else
                {
                    throw new BusinessException(UILang.CompanyPlatform.BBSCATEGORY_NOTEXISTS);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public BbsCategoryInfo GetCategoryInfo(string columnTypeId)
        {
            try
            {
                // Only the first row is used when the query returns several.
                DataTable dt = new BBsCategoryManagerDAL().SelectCategoryInfo(columnTypeId);
                if (dt.Rows.Count > 0)
                {
                    return new BbsCategoryInfo(dt.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.CompanyPlatform.BBSCATEGORY_NOTEXISTS);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到所有的栏目
        /// </summary>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetCategoryList()
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();
                // There is no emptiness check here, so an empty table yields an empty list.
                DataTable dt = DAL.SelectCategoryList();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsCategoryInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<BbsCategoryInfo> GetOrderList(string columnId)
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();
                // Same DAL query as the tree view but with the Order option. An empty result is an
                // error rather than an empty list.
                DataTable dt = DAL.SelectCategoryList(columnId,BBsCategoryOptionType.Order);
                if (dt == null || dt.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.CompanyPlatform.BBSCATEGORY_NOTEXISTS);
                }
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsCategoryInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 得到顶级栏目所有下级目录,但仅此一层
        /// </summary>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetCategoryList2(string columnId)
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();
                // Resolves to the single-argument GetCategoryList, so a column without children
                // ends in an exception instead of an empty list.
                DataTable dt = GetCategoryList(columnId);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsCategoryInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到某个栏目以下的子栏目(仅此一层)
        /// </summary>
        /// <param name="columnId">栏目ID</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsCategoryInfo> GetCategoryChildList(string columnId)
        {
            try
            {
                int totalCount = 0;
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();
                DataTable dt = DAL.SelectCategoryChildList(columnId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new BbsCategoryInfo(row));
                    }
                    // TotalCount is just the row count, 0 for a null or empty table, and unlike
                    // GetCategoryList2 no exception is raised.
                    totalCount = dt.Rows.Count;
                }

                return new ListAndTotalCount<BbsCategoryInfo>() { TotalCount = totalCount, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加栏目信息
        /// </summary>
        /// <param name="cgi">一条新的栏目数据</param>
        public void Add(BbsCategoryInfo cgi)
        {
            try
            {
                // Null optional ids become 0 and blank texts become empty strings before the
                // insert, so the DAL does not receive null for these fields.
                cgi.ColumnStyleID = cgi.ColumnStyleID.HasValue ? cgi.ColumnStyleID : 0;
                cgi.ChannelID = cgi.ChannelID.HasValue ? cgi.ChannelID : 0;
                cgi.FormId = cgi.FormId.HasValue ? cgi.FormId : 0;
                cgi.ColumnMaster = string.IsNullOrWhiteSpace(cgi.ColumnMaster) ? string.Empty : cgi.ColumnMaster;
                cgi.Description = string.IsNullOrWhiteSpace(cgi.Description) ? string.Empty : cgi.Description;
                int result = DAL.Insert(cgi);
                // Only the codes -101, -102 and -103 are treated as failures, each mapped to its
                // own message. Any other result, other negative values included, counts as
                // success.
                switch (result)
                {
                    case -101:
                        throw new BusinessException(UILang.CompanyPlatform.COLUMN_ISEXISTS);
                    case -102:
                        throw new BusinessException(UILang.CompanyPlatform.COLUMN_NOTEXISTSPARENT);
                    case -103:
                        throw new BusinessException(UILang.CompanyPlatform.COLUMN_OVERSTEP);
                }
                // Topic settings are applied only after the insert passed the checks above and
                // only when IsMove was given.
                if (cgi.IsMove != null)
                {
                    DAL.TopicOperationSetting(cgi.TypeID, cgi.ParentTypeID, cgi.IsMove);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改栏目
        /// </summary>
        /// <param name="cgi">一条新的栏目数据</param>
        public void Edit(BbsCategoryInfo cgi)
        {
            try
            {
                // Unlike Add, Edit also normalises a blank ParentTypeID to an empty string.
                cgi.ParentTypeID = string.IsNullOrWhiteSpace(cgi.ParentTypeID) ? string.Empty : cgi.ParentTypeID;
                cgi.ColumnStyleID = cgi.ColumnStyleID.HasValue ? cgi.ColumnStyleID : 0;
                cgi.ChannelID = cgi.ChannelID.HasValue ? cgi.ChannelID : 0;
                cgi.FormId = cgi.FormId.HasValue ? cgi.FormId : 0;
                cgi.ColumnMaster = string.IsNullOrWhiteSpace(cgi.ColumnMaster) ? string.Empty : cgi.ColumnMaster;
                cgi.Description = string.IsNullOrWhiteSpace(cgi.Description) ? string.Empty : cgi.Description;
                int result = DAL.Update(cgi);
                // Any non-zero result is reported as the name-exists error, whatever its actual
                // value.
                if (result != 0)
                {
                    throw new BusinessException(UILang.CompanyPlatform.COLUMN_ISEXISTS);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除栏目
        /// </summary>
        /// <param name="targetTypeId">栏目ID</param>
        /// <param name="typeId">栏目ID</param>
        /// <param name="IsMove">true表示要移动帖子，false表示要删除帖子</param>
        public void Remove(string targetTypeId, string typeId, bool? IsMove)
        {
            try
            {
                // The column's topics are read by their column before TopicOperationSetting and
                // Delete act on it. For each topic, in ascending ID order, its co-object relations
                // (direction A) and favourites are deleted.
                var li = new BBsTopicManager().GetTopicList(new BbsSearchFilter { ColumnTypeID = typeId }).List;
                if (li != null && li.Count > 0)
                {
                    li.OrderBy(p => p.ID).ToList().ForEach(item =>
                    {
                        new BasicObjectManagerDAL().DeleteBatchCoObjectRelation(CoObjectDirection.A, CrmBizObjectType.BbsTopic, item.TypeID);
                        new BasicObjectManagerDAL().DeleteBatchFavoriteByObject(CrmBizObjectType.BbsTopic, item.TypeID);
                    });
                }
                // targetTypeId and IsMove go to TopicOperationSetting before the column row itself
                // is deleted and the column list refreshed.
                DAL.TopicOperationSetting(targetTypeId, typeId, IsMove);
                DAL.Delete(typeId);
                DAL.RefreshColumn();////创建和删除栏目，刷新一下列表，删除缓存
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 板块的合并
        /// </summary>
        /// <param name="targetTypeId"></param>
        /// <param name="sourceTypeId"></param>
        /// <param name="op">move 移动版板块,merge 合并板块,copybasicsetting拷贝基本设置，copyitemdefine拷贝模块字段设置，copyadvancesetting拷贝高级设置，copyall拷贝全部设置</param>
        /// <returns></returns>
        public int CategoryMoveAndMerge(string targetTypeId, string sourceTypeId, string op)
        {
            try
            {
                // The refresh runs only when the DAL call returned without throwing, and the DAL
                // result is passed back unchanged.
                int result = DAL.CategoryMoveAndMerge(targetTypeId, sourceTypeId, op);
                DAL.RefreshColumn();////创建和删除栏目，刷新一下列表，删除缓存
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void ModifyOrderSetting(string orderSetting)
        {
            try
            {
                DAL.UpdateOrderSetting(orderSetting);
                // Refreshes after the order change, as the merge and delete operations do.
                DAL.RefreshColumn();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改栏目主人
        /// </summary>
        /// <param name="columnID"></param>
        /// <param name="columnMasterTypeID"></param>
        public void UpdateColumnMaster(string columnID, string columnMasterTypeID)
        {
            try
            {
                // No RefreshColumn follows here, unlike the order, merge and delete operations.
                DAL.UpdateColumnMaster(columnID, columnMasterTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void SetDescription(string id, string content)
        {
            try
            {
                // Descriptions are capped at 500 characters: a 620-character text is stored as its
                // first 500. A null content throws on Length and ends as a ProgramException.
                if (content.Length > 500)
                {
                    content = content.Substring(0, 500);
                }
                DAL.UpdateDescription(id, content);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void SetMaster(string id, string matserId)
        {
            try
            {
                DAL.UpdateMaster(id, matserId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
