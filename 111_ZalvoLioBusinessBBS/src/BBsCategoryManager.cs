/*
 * Serves the forum category (栏目) screens: it reads category trees and lists, builds category
 * entities with their executor and receiver lists, and adds, edits, deletes, moves, merges and
 * reorders categories. Each public method makes one or more calls on the shared data-access object
 * and then shapes the result into a DataTable, an entity or a list. The DataTable readers pass
 * their rows through UpdateNodeInfo, which adds tree-node markup. Write operations call the data
 * layer first and log through LogInfoManager only after those calls return. Every public method
 * wraps its work in the same try/catch, so callers only ever see CrmCustomException or
 * ProgramException.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.BBS
{
    public class BBsCategoryManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created once per manager and reused by every method except
        /// GetCategoryInfo, which makes its own instance.
        /// </summary>
        private BBsCategoryManagerDAL DAL;
        /// <summary>
        /// Binds the manager to the logged-in user; CurrentUserInfo supplies the TypeID and IsAdmin
        /// values that scope the category queries.
        /// </summary>
        public BBsCategoryManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new BBsCategoryManagerDAL();
        }

        /// <summary>
        /// Returns the categories under ParentTypeId that the current user may see, filtered by
        /// option and isSelect, with tree-display columns added when there is at least one row.
        /// </summary>
        public DataTable GetCategoryList(string ParentTypeId, BBsCategoryOptionType? option = null, bool isSelect = false)
        {
            try
            {
                // The user's TypeID and IsAdmin go to the query, so the rows returned depend on
                // who is logged in.
                DataTable dt = DAL.SelectCategoryList(this.CurrentUserInfo.TypeID, this.CurrentUserInfo.IsAdmin, ParentTypeId, option, isSelect);

                // An empty or null table is returned as it is, without the three display columns,
                // so callers must not expect NodeStyle, NodeIcon or Summary when there are no
                // rows.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // These columns must exist before UpdateNodeInfo runs, because it writes them
                    // on every row; the new Summary cells start as DBNull, which UpdateNodeInfo
                    // relies on for its fallback.
                    dt.Columns.Add("NodeStyle", typeof(string));
                    dt.Columns.Add("NodeIcon", typeof(string));
                    dt.Columns.Add("Summary", typeof(string));
                    UpdateNodeInfo(dt, option);
                }

                return dt;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                // Shared error rule: CrmCustomException is rethrown unchanged above, and any other
                // exception is logged in full with the unknown-error text, then replaced by a
                // ProgramException that keeps only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>获取栏目列表（设置界面使用）</summary>
        /// <returns></returns>
        public DataTable GetCategoryListForSettings(string ParentTypeId)
        {
            try
            {
                // Settings query has no user scoping, unlike GetCategoryList, so it returns
                // categories regardless of the current user's rights.
                DataTable dt = DAL.SelectCategoryListForSettings(ParentTypeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dt.Columns.Add("NodeStyle", typeof(string));
                    dt.Columns.Add("NodeIcon", typeof(string));
                    dt.Columns.Add("Summary", typeof(string));
                    // A null option means no switch case in UpdateNodeInfo matches, so each
                    // Summary ends up equal to the decorated Name.
                    UpdateNodeInfo(dt,null);
                }

                return dt;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新结点名称、结点样式、Celltip
        /// </summary>
        /// <param name="dt"></param>
        private void UpdateNodeInfo(DataTable dt, BBsCategoryOptionType? option) 
        {
            // Per row, Name is decorated first and Summary is built from it afterwards, so the [审]
            // and [积] tags also show inside the Summary text.
            foreach (DataRow item in dt.Rows)
            {
                //需要审核
                if (dt.Columns.Contains("NeedAudit") && item["NeedAudit"].ToString().ToLower() == "true")
                {
                    // A NeedAudit cell is compared as lower-case "true", so a boolean True passes;
                    // for Name "News" the result is "News" followed by the blue [审] span.
                    item["Name"] = item["Name"] + "<span style='color:#2c85cc;padding-left:3px'>[审]</span>";
                }

                // isIntegral must stringify to exactly "1"; when both tags apply, [审] comes before
                // [积] because of this order.
                if (dt.Columns.Contains("isIntegral") && item["isIntegral"].ToString() == "1")
                {
                    item["Name"] = item["Name"] + "<span style='color:#2c85cc;padding-left:3px'>[积]</span>";
                }

                //字体颜色
                if (item["FontColor"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(item["FontColor"].ToString()))
                {
                    // Produces an inline style string, for example FontColor "#336699" gives
                    // "color:#336699".
                    item["NodeStyle"] = "color:" + item["FontColor"].ToString();
                }
                else
                {
                    item["NodeStyle"] = string.Empty;
                }

                //图标文件
                if (item["ImgFileName"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(item["ImgFileName"].ToString()))
                {
                    // Only the part before the first dot is kept: "3.png" gives class
                    // "bbs-leafNode-icon3", and "a.b.png" gives "bbs-leafNode-icona".
                    item["NodeIcon"] = "bbs-leafNode-icon" + item["ImgFileName"].ToString().Split('.')[0];
                }
                else
                {
                    // Rows with no image file fall back to the icon1 class.
                    item["NodeIcon"] = "bbs-leafNode-icon1";
                }

                // Only the case matching option can set Summary; when no case or condition
                // applies, Summary stays DBNull and the last step fills it.
                switch (option)
                {
                    case BBsCategoryOptionType.SetStyle:
                        //设置样式
                        if (dt.Columns.Contains("StyleCount") && Convert.ToInt32(item["StyleCount"]) > 0)
                        {
                            item["Summary"] = string.Format("{0}<span style='color:#ff0000; padding-left:3px'>[{1}]</span>", item["Name"], item["StyleCount"]);
                        }
                        break;
                    case BBsCategoryOptionType.SetColumnMaster:
                        //设置专栏主题
                        if (dt.Columns.Contains("ColumnMasterName") && item["ColumnMasterName"] != System.DBNull.Value)
                        {
                            // Appends the column master name in red, for example "News[Alice]"
                            // with the bracket part styled.
                            item["Summary"] = string.Format("{0}<span style='color:#ff0000; padding-left:3px'>[{1}]</span>", item["Name"], item["ColumnMasterName"]);
                        }
                        break;
                    case BBsCategoryOptionType.UserRight:
                        //管理员有权限管理所有栏目
                        if (this.CurrentUserInfo.IsAdmin)
                        {
                            item["Summary"] = item["Name"] + "<span style='color:#ff0000; padding-left:3px'>[管理]</span>";
                        }
                        else if (dt.Columns.Contains("Right"))
                        {//成员有权限管理自己角色有权限的栏目
                            // ShowBBsCategoryLimit may return an empty string, in which case the
                            // Summary carries an empty red span after the name.
                            item["Summary"] = item["Name"] + "<span style='color:#ff0000; padding-left:3px'>" + this.ShowBBsCategoryLimit(item["Right"].ToString()) + "</span>";
                        }
                        break;
                    case BBsCategoryOptionType.LockArticle:
                        // IsDisableEdit is read without a Contains check, so the LockArticle query
                        // must return that column.
                        if (item["IsDisableEdit"] != DBNull.Value && Convert.ToInt32(item["IsDisableEdit"]) == 1)
                        {
                            item["Summary"] = item["Name"] + "<span style='color:red;#ff0000;padding-left:3px'>[锁帖]</span>";
                        }
                        break;
                    case BBsCategoryOptionType.ForbidCopy:
                        // Same pattern as LockArticle, driven by the IsNoCopy column, which also
                        // must be present.
                        if (item["IsNoCopy"] != DBNull.Value && Convert.ToInt32(item["IsNoCopy"]) == 1)
                        {
                            item["Summary"] = item["Name"] + "<span style='color:#ff0000; padding-left:3px'>[不允许复制]</span>";
                        }
                        break;
                    default:
                        break;
                }

                // Fallback so every row leaves with a non-null Summary: the already-decorated
                // Name.
                if (item["Summary"] == System.DBNull.Value)
                {
                    item["Summary"] = item["Name"];
                }
            }
        }
        /// <summary>
        /// Turns a positional flag string into a bracketed label; each character is '1' or
        /// something else, and the checks run in order so the first match wins.
        /// </summary>
        private string ShowBBsCategoryLimit(string right)
        {
            //Administration 
            if (right.Substring(2, 1) == "1")
            {
                return "[管理]";
            }
            //write  read  title
            else if (right.Substring(0, 1) == "1" && right.Substring(1, 1) == "1" && right.Substring(4, 1) == "1")
            {
                return "[读写]";
            }
            else if (right.Substring(1, 1) == "1" && right.Substring(4, 1) == "1")
            {
                return "[只写]";
            }
            else if (right.Substring(0, 1) == "1" && right.Substring(4, 1) == "1")
            {
                return "[只读]";
            }
            else if (right.Substring(4, 1) == "1" && right.Substring(9, 1) == "1")
            {
                return "[标题]";
            }
            else
            {
                // No recognised combination yields an empty label, not null.
                return "";
            }
        }
        /// <summary>
        /// 获取栏目列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCategoryList(string ParentTypeId)
        {
            // Overload with no option or isSelect passes the data-layer defaults and returns the
            // raw table, without the decoration that the overload above adds.
            try
            {
                return DAL.SelectCategoryList(this.CurrentUserInfo.TypeID, this.CurrentUserInfo.IsAdmin, ParentTypeId);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得栏目详细info
        /// </summary>
        /// <param name="columnTypeId"></param>
        /// <returns></returns>
        public BbsCategoryInfo GetCategoryInfo(string columnTypeId)
        {
            try
            {
                // Uses a fresh data-access instance rather than the shared field. The result is
                // not null-checked, so a null table ends in the generic catch as a
                // ProgramException.
                DataTable dt = new BBsCategoryManagerDAL().SelectCategoryInfo(columnTypeId);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is mapped; any extra rows for the same id are ignored.
                    BbsCategoryInfo entity = new BbsCategoryInfo(dt.Rows[0]);
                    // One query loads both roles; the two FindAll calls below split them by
                    // UseType.
                    List<BbsRangeInfo> allExcutorOrReceiverList = GetExcutorOrReceiverList(columnTypeId);
                    //添加栏目执行人列表和栏目接受人列表
                    entity.ExcutorList = allExcutorOrReceiverList.FindAll(p => (p.RangeType == UserRangeType.Employee && p.UseType == FlowUseType.Excutor) || (p.RangeType == UserRangeType.Duty && p.UseType == FlowUseType.Excutor));
                    entity.ReceiverList = allExcutorOrReceiverList.FindAll(p => (p.RangeType == UserRangeType.Duty && p.UseType == FlowUseType.Receiver) || (p.RangeType == UserRangeType.Employee && p.UseType == FlowUseType.Receiver));
                    
                    return entity;
                }
                else
                {
                    // Thrown inside the try, so it passes through the same catch blocks as every
                    // other exception here.
                    throw new BusinessException(UILang.CompanyPlatform.BBSCATEGORY_NOTEXISTS);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取执行人列表和接收人列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<BbsRangeInfo> GetExcutorOrReceiverList(string typeId)
        {
            try
            {
                // A null table yields an empty list, never null, so callers can filter the result
                // directly.
                DataTable dtExcutorOrReceiverList = DAL.SelectExcutorOrReceiverList(typeId);
                List<BbsRangeInfo> list = new List<BbsRangeInfo>();
                if (dtExcutorOrReceiverList != null)
                {
                    list.AddRange(from DataRow dr in dtExcutorOrReceiverList.Rows select new BbsRangeInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        public List<BbsRangeInfo> GetExcutorOrReceiverDetailList(string typeId)
        {
            try
            {
                // Same mapping as GetExcutorOrReceiverList but over the detail query; null also
                // gives an empty list.
                DataTable dtExcutorOrReceiverList = DAL.SelectExcutorOrReceiverDetailList(typeId);
                List<BbsRangeInfo> list = new List<BbsRangeInfo>();
                if (dtExcutorOrReceiverList != null)
                {
                    list.AddRange(from DataRow dr in dtExcutorOrReceiverList.Rows select new BbsRangeInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 查询栏目列表（名称和编号）
        /// </summary>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetCategoryList()
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();

                // Scoped by the user's TypeID and IsAdmin with no parent filter. The table is not
                // null-checked, so a null result surfaces as a ProgramException.
                foreach (DataRow dr in DAL.SelectCategoryList(this.CurrentUserInfo.TypeID, this.CurrentUserInfo.IsAdmin).Rows)
                {
                    list.Add(new BbsCategoryInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 栏目移动合并
        /// </summary>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetCategoryListForMoveAndMerge()
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();

                // Reuses the settings query with the literal "%%" as the parent id; which rows
                // that selects is decided by the data layer. No node decoration is applied.
                foreach (DataRow dr in DAL.SelectCategoryListForSettings("%%").Rows)
                {
                    list.Add(new BbsCategoryInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取排序列表
        /// </summary>
        /// <param name="columnId"></param>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetOrderList(string columnId)
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();

                // Requests the Order variant of the user-scoped list for columnId, with isSelect
                // false.
                DataTable dt = DAL.SelectCategoryList(this.CurrentUserInfo.TypeID, this.CurrentUserInfo.IsAdmin, columnId, BBsCategoryOptionType.Order, false);

                // Unlike the other list readers, an empty result is an error here, reported as
                // category-not-exists.
                if (dt == null || dt.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.CompanyPlatform.BBSCATEGORY_NOTEXISTS);
                }

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new BbsCategoryInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取栏目列表（排序设置界面使用）
        /// </summary>
        /// <param name="columnId"></param>
        /// <returns></returns>
        public List<BbsCategoryInfo> GetCategoryListForSort(string columnId)
        {
            try
            {
                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();

                // Not user-scoped and not null-checked; a null table reaches the generic catch.
                foreach (DataRow dr in this.DAL.SelectCategoryListForSettings(columnId).Rows)
                {
                    list.Add(new BbsCategoryInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询某一栏目的下子栏目列表（名称和编号）
        /// </summary>
        /// <returns></returns>

        public ListAndTotalCount<BbsCategoryInfo> GetCategoryChildList(string columnId)
        {
            try
            {
                // Stays 0 when the table is null or empty, and the list is then empty but not
                // null.
                int totalCount = 0;

                List<BbsCategoryInfo> list = new List<BbsCategoryInfo>();
                DataTable dt = DAL.SelectCategoryChildList(columnId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new BbsCategoryInfo(dr));
                    }

                    // TotalCount is the number of rows returned, so it always equals List.Count;
                    // no separate total is queried.
                    totalCount = dt.Rows.Count;
                }
                return new ListAndTotalCount<BbsCategoryInfo>()
                {
                    TotalCount = totalCount,
                    List = list
                };
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加栏目
        /// </summary>
        /// <param name="cgi"></param>
        public void Add(BbsCategoryInfo cgi)
        {
            try
            {
                // Nullable ids default to 0 and blank texts default to empty strings before the
                // insert, so the data layer never gets nulls for these fields.
                cgi.ColumnStyleID = cgi.ColumnStyleID.HasValue ? cgi.ColumnStyleID : 0;
                cgi.ChannelID = cgi.ChannelID.HasValue ? cgi.ChannelID : 0;
                cgi.FormId = cgi.FormId.HasValue ? cgi.FormId : 0;
                cgi.ReplyFormId = cgi.ReplyFormId.HasValue ? cgi.ReplyFormId : 0;
                cgi.ColumnMaster = string.IsNullOrWhiteSpace(cgi.ColumnMaster) ? string.Empty : cgi.ColumnMaster;
                cgi.Description = string.IsNullOrWhiteSpace(cgi.Description) ? string.Empty : cgi.Description;
                //兼容旗舰版专题要求代码
                cgi.IsEssenceColumn = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsEssenceCRM;

                // Insert returns 0 on success; the negative codes below are mapped to specific
                // messages.
                int flag = DAL.Insert(cgi);

                if (flag != 0)
                {
                    // Only -101 to -104 throw. Any other nonzero code matches no case, and the
                    // method carries on to logging and the follow-up steps.
                    switch (flag)
                    {
                        case -101:
                            throw new BusinessException(UILang.CompanyPlatform.COLUMN_ISEXISTS);
                        case -102:
                            throw new BusinessException(UILang.CompanyPlatform.COLUMN_NOTEXISTSPARENT);
                        case -103:
                            throw new BusinessException(UILang.CompanyPlatform.COLUMN_OVERSTEP);
                        case -104:
                            throw new BusinessException(UILang.CompanyPlatform.COLUMN_AMOUNTOVER);
                    }
                }
                // Logged only after a successful insert, and before the topic move and range
                // inserts, so a failure in those later steps still leaves this log entry.
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.CreateBBSCategory, CrmBizObjectType.BBSCategory, "栏目TypeID：" + cgi.TypeID + ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.Seg + "栏目名称：" + cgi.Name);

                #region 执行话题迁移操作，话题移动到新添加的
                // A topic move runs only when IsMove has a value, passing the new category and its
                // parent.
                if (cgi.IsMove != null)
                {
                    DAL.TopicOperationSetting(cgi.TypeID, cgi.ParentTypeID, cgi.IsMove);
                }
                #endregion

                #region 增加权限操作和转交权限操作
                // Executors and receivers go through the same insert call, each only when its list
                // is non-empty and TypeID is not blank.
                if (cgi.ExcutorList != null && cgi.ExcutorList.Count > 0 && !string.IsNullOrWhiteSpace(cgi.TypeID))
                {
                    //执行人与接受人权限操作
                    this.DAL.InsertExcutorOrReceiver(cgi.ExcutorList, cgi.TypeID);
                }
                if (cgi.ReceiverList != null && cgi.ReceiverList.Count > 0 && !string.IsNullOrWhiteSpace(cgi.TypeID))
                {
                    //执行人与接受人权限操作
                    this.DAL.InsertExcutorOrReceiver(cgi.ReceiverList, cgi.TypeID);
                }
                #endregion
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 修改栏目
        /// </summary>
        /// <param name="cgi"></param>
        public void Edit(BbsCategoryInfo cgi)
        {
            try
            {
                // Edit also blanks a missing ParentTypeID, which Add leaves as given; the other
                // defaults match Add.
                cgi.ParentTypeID = string.IsNullOrWhiteSpace(cgi.ParentTypeID) ? string.Empty : cgi.ParentTypeID;
                cgi.ColumnStyleID = cgi.ColumnStyleID.HasValue ? cgi.ColumnStyleID : 0;
                cgi.ChannelID = cgi.ChannelID.HasValue ? cgi.ChannelID : 0;
                cgi.FormId = cgi.FormId.HasValue ? cgi.FormId : 0;
                cgi.ReplyFormId = cgi.ReplyFormId.HasValue ? cgi.ReplyFormId : 0;
                cgi.ColumnMaster = string.IsNullOrWhiteSpace(cgi.ColumnMaster) ? string.Empty : cgi.ColumnMaster;
                cgi.Description = string.IsNullOrWhiteSpace(cgi.Description) ? string.Empty : cgi.Description;

                // Any nonzero return is reported as name-already-exists, whatever the code was.
                int flag = DAL.Update(cgi);
                // Because this throws before the range delete and the log, a rejected update
                // leaves the existing executors and receivers untouched.
                if (flag != 0)
                {
                    throw new BusinessException(UILang.CompanyPlatform.COLUMN_ISEXISTS);
                }

                //删除已有的执行人与接受人权限
                DAL.DeleteExcutorOrReceiver(cgi.TypeID);

                //添加新的执行人与接受人权限
                if (cgi.ExcutorList != null && cgi.ExcutorList.Count > 0 && !string.IsNullOrWhiteSpace(cgi.TypeID))
                {
                    this.DAL.InsertExcutorOrReceiver(cgi.ExcutorList, cgi.TypeID);
                }
                if (cgi.ReceiverList != null && cgi.ReceiverList.Count > 0 && !string.IsNullOrWhiteSpace(cgi.TypeID))
                {
                    this.DAL.InsertExcutorOrReceiver(cgi.ReceiverList, cgi.TypeID);
                }
                // Logged last, only after the update and the range rewrite have succeeded.
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.UpdateBBSCategory, CrmBizObjectType.BBSCategory, "栏目TypeID：" + cgi.TypeID + ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.Seg + "栏目名称：" + cgi.Name);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除栏目
        /// </summary>
        /// <param name="targetTypeId"></param>
        /// <param name="typeid"></param>
        /// <param name="IsMove"></param>
        public void Remove(string targetTypeId, string typeId, bool? IsMove)
        {
            // Order matters: topic cleanup, then topic handling into the target, then the category
            // delete, the range delete and a refresh. The topics are listed while the category
            // still exists.
            try
            {
                #region
                //删除话题后删除话题与业务对象的关系
                                List<BbsTopicInfo> topicList = new BBsTopicManager(this.CurrentUserInfo).GetTopicList(new BbsSearchFilter()
                                {
                                    ColumnTypeID = typeId,
                                }).List;
                                // For each topic in ascending Id order, relations in both
                                // directions and favorites are removed, keyed by the topic's
                                // TypeID under the category object type.
                                if (topicList != null && topicList.Count > 0)
                                {
                                    ZalvoLio.PubBusiness.CoObject.BasicObjectManagerDAL coDAL = new PubBusiness.CoObject.BasicObjectManagerDAL();
                                    ZalvoLio.PubBusiness.CommonBusiness.FavoriteManageDAL favDAL = new ZalvoLio.PubBusiness.CommonBusiness.FavoriteManageDAL();
                                    topicList.OrderBy(p => p.Id).ToList().ForEach(item =>
                                    {
                                        coDAL.DeleteBatchCoObjectRelation(CoObjectDirection.Both, CrmBizObjectType.BBSCategory, item.TypeID);
                                        favDAL.DeleteBatchFavoriteByObject(CrmBizObjectType.BBSCategory, item.TypeID);
                                    });
                                }
                #endregion
                // Hands the category's topics to targetTypeId according to IsMove before the
                // category row is deleted.
                DAL.TopicOperationSetting(targetTypeId, typeId, IsMove);
                //删除栏目
                DAL.Delete(typeId);
                //删除此栏目权限表
                DAL.DeleteExcutorOrReceiver(typeId);
                //刷新
                DAL.RefreshColumn();
                // The delete log records only the TypeID, since no name is available here.
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DeleteBBSCategory, CrmBizObjectType.BBSCategory, "栏目TypeID：" + typeId);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 栏目移动、合并
        /// </summary>
        /// <param name="targetTypeId"></param>
        /// <param name="sourceTypeId"></param>
        /// <param name="op"></param>
        public int CategoryMoveAndMerge(string targetTypeId, string sourceTypeId, string op)
        {
            try
            {
                // The data layer decides what op means and returns a status code, which is passed
                // back to the caller unchanged.
                int flag = DAL.CategoryMoveAndMerge(targetTypeId, sourceTypeId, op);

                // Refresh runs whatever flag came back, including failure codes.
                DAL.RefreshColumn();

                // Only a flag of 1 is logged; other values return without a log entry.
                if (flag == 1)
                {
                    ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.CategoryMoveAndMerge, CrmBizObjectType.BBSCategory, "原栏目TypeID：" + sourceTypeId + ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.Seg + "栏目TypeID：" + targetTypeId);
                }
                return flag;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 修改栏目排序权限
        /// </summary>
        /// <param name="orderSetting"></param>
        public void ModifyOrderSetting(string orderSetting)
        {
            try
            {
                // orderSetting goes to the data layer as given, and RefreshColumn follows so the
                // new order takes effect; the log text is fixed, with no ids.
                DAL.UpdateOrderSetting(orderSetting);
                DAL.RefreshColumn();
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.ModifyOrderSetting, CrmBizObjectType.BBSCategory, "栏目排序");
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 更新专栏主题选择的专栏主题
        /// </summary>
        /// <param name="columnID"></param>
        /// <param name="columnMasterTypeID"></param>
        public void UpdateColumnMaster(string columnID, string columnMasterTypeID)
        {
            try
            {
                // Single data-layer call with no log entry; see SetMaster for the other master
                // update, which calls a different data-layer method.
                DAL.UpdateColumnMaster(columnID, columnMasterTypeID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 设置栏目说明
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        public void SetDescription(string id, string content)
        {
            try
            {
                // Content is cut to its first 500 characters, so a 620-character text is stored as
                // characters 0 to 499. A null content throws here and ends as a ProgramException.
                if (content.Length > 500) { content = content.Substring(0, 500); }
                DAL.UpdateDescription(id, content);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 设置栏目专栏主题
        /// </summary>
        /// <param name="id"></param>
        /// <param name="matserId"></param>
        public void SetMaster(string id, string matserId)
        {
            try
            {
                // Passes both ids straight through to UpdateMaster, without a check or a log
                // entry.
                DAL.UpdateMaster(id, matserId);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 设置话题内容是否可被客户平台查询代码
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="isToCustomerPlatform"></param>
        public void SetDisplay(string topicId, bool isToCustomerPlatform)
        {
            try
            {
                // Forwards the topic id and flag unchanged; nothing here checks that the topic
                // exists.
                DAL.UpdateDisplay(topicId, isToCustomerPlatform);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
        }
    }
}
