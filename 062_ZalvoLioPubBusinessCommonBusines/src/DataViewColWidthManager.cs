/*
 * Stores and reads saved column widths for data views. Each width is keyed by the logged-in user's
 * TypeID, an optional template ID, a page name, a data view ID and a column bind name.
 * DataViewColWidthManager is the layer callers use: each public method first checks its string
 * arguments and returns a neutral result without touching the database when one is blank.
 * Otherwise it creates a fresh DataViewColWidthManagerDAL and passes it CurrentUserInfo.TypeID
 * together with the template ID captured at construction. The DAL runs parameterised SQL against
 * CRM_DataViewColumnWidth, lowercasing page names, and in most methods data view IDs, before
 * binding them. Both layers let CrmCustomException through and log any other exception before
 * rethrowing it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Every call is scoped to the current user's TypeID and to _templateID, and each call builds a
    /// new DAL object instead of keeping one between calls.
    /// </summary>
    public class DataViewColWidthManager : CrmBllBase
    {
        /// <summary>
        /// Set only by the two-argument constructor and never changed afterwards. When it is null
        /// or blank, the selects drop the template filter. The deletes and the single-column upsert
        /// still bind it as given.
        /// </summary>
        private string _templateID;

        /// <summary>
        /// Leaves _templateID null, so reads through this instance match saved widths under any
        /// template for the user.
        /// </summary>
        public DataViewColWidthManager(LoginUserInfo user)
            : base(user)
        {
        }

        /// <summary>
        /// Binds every later call on this instance to one template. A whitespace-only value is
        /// treated as "no template" by the selects but is bound unchanged by the deletes and
        /// upserts.
        /// </summary>
        public DataViewColWidthManager(LoginUserInfo user, string templateID)
            : base(user)
        {
            this._templateID = templateID;
        }

        /// <summary>
        /// 获取指定列的宽度
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        /// <returns></returns>
        public int GetWidth(string pageName, string gvID, string bindName)
        {
            // Returns 0 when any of the three keys is blank, and no query is made in that case.
            try
            {
                if (string.IsNullOrWhiteSpace(pageName) ||
                     string.IsNullOrWhiteSpace(gvID) ||
                     string.IsNullOrWhiteSpace(bindName))
                { return 0; }

                // The DAL returns the Width of the first matching row, or 0 when no row matches. A
                // result of 0 therefore means either blank input or no saved width.
                return new DataViewColWidthManagerDAL().SelectList1(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID, bindName);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                // Custom exceptions propagate unchanged; only other exception types are logged and
                // wrapped below.
                throw ce;
            }
            catch (Exception ex)
            {
                // The log entry pairs the UNKNOWN_ERROR resource text with the full exception. The
                // ProgramException thrown next carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取特定页面/DataView的列宽集合
        /// </summary>
        /// <param name="pageName">当前页面名称</param>
        /// <param name="gvID">DataView ID</param>
        /// <returns></returns>
        public Dictionary<string, int> GetWidthCollections(string pageName, string gvID)
        {
            try
            {
                // The result is returned empty, never null, when pageName or gvID is blank or when
                // no rows match.
                Dictionary<string, int> result = new Dictionary<string, int>();
                if (!string.IsNullOrWhiteSpace(pageName) && !string.IsNullOrWhiteSpace(gvID))
                {
                    // Fetches every saved column for this user, page and view, filtered by
                    // template only when one is set. Each row contributes its BindName as the key
                    // and its Width as the value.
                    foreach (System.Data.DataRow dr in new DataViewColWidthManagerDAL().SelectList2(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID).Rows)
                    {
                        // The key check keeps the first row returned when a bind name repeats, so
                        // Add never throws on a duplicate. For example, rows (Name,120) then
                        // (Name,80) give {Name:120}.
                        if (!result.ContainsKey(dr["BindName"].ToString()))
                        {
                            // Convert.ToInt32 throws on a NULL Width. That exception is caught
                            // below and surfaces as ProgramException.
                            result.Add(dr["BindName"].ToString(), Convert.ToInt32(dr["Width"]));
                        }
                    }
                }

                return result;
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取特定页面/DataView的列宽集合
        /// </summary>
        /// <param name="pageName">当前页面名称</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, int>> GetWidthCollections(string pageName)
        {
            try
            {
                // The outer key is the DataViewID text as stored and the inner key is the
                // BindName. The result stays empty when pageName is blank.
                Dictionary<string, Dictionary<string, int>> result = new Dictionary<string, Dictionary<string, int>>();
                if (!string.IsNullOrWhiteSpace(pageName))
                {
                    string dataViewId = string.Empty;
                    // Without a gvID argument the query returns rows for every view on the page,
                    // so one round trip fills all views. For example, rows (gv1,A,100),
                    // (gv1,B,60), (gv2,A,90) give {gv1:{A:100,B:60}, gv2:{A:90}}.
                    foreach (System.Data.DataRow dr in new DataViewColWidthManagerDAL().SelectList2(this.CurrentUserInfo.TypeID, this._templateID, pageName).Rows)
                    {
                        dataViewId = dr["DataViewID"].ToString();
                        // An inner dictionary is created the first time a view ID appears, so
                        // later rows for that view add to the same dictionary.
                        if (!result.ContainsKey(dataViewId))
                        {
                            result.Add(dataViewId, new Dictionary<string, int>());
                        }
                        // As in the single-view overload, a repeated bind name within one view is
                        // skipped and the first row returned wins. This can happen when no
                        // template ID filters the rows.
                        if (!result[dataViewId].ContainsKey(dr["BindName"].ToString()))
                        {
                            result[dataViewId].Add(dr["BindName"].ToString(), Convert.ToInt32(dr["Width"]));
                        }
                    }
                }

                return result;
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对已经存在的或不存在的进行新增或更新（以编号(账号)\模板\页面名称\数据视图编码\绑定名称为唯一标识）
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        /// <param name="width">列宽</param>
        public void Save(string pageName, string gvID, string bindName, int width)
        {
            try
            {
                // Any blank key makes the call a no-op.
                if (string.IsNullOrWhiteSpace(pageName) ||
                     string.IsNullOrWhiteSpace(gvID) ||
                     string.IsNullOrWhiteSpace(bindName)) { return; }
                // A zero or negative width is never stored, so Save cannot clear a width; clearing
                // goes through Remove.
                if (width <= 0) { return; }

                // A single upsert: an existing row with the same user, template, page, view and
                // bind name has its Width overwritten, and otherwise a row is inserted.
                new DataViewColWidthManagerDAL().InsertOrUpdate(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID, bindName, width);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对已经存在的或不存在的进行新增或更新（以编号(账号)\模板\页面名称\数据视图编码\绑定名称为唯一标识）
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        public void Save(string pageName, string gvID, Dictionary<string, int> colWidthCollctions)
        {
            try
            {
                // A blank page or view makes the call a no-op.
                if (string.IsNullOrWhiteSpace(pageName) ||
                     string.IsNullOrWhiteSpace(gvID)) { return; }
                // A null dictionary fails here with NullReferenceException, which surfaces as
                // ProgramException. An empty dictionary is a no-op.
                if (colWidthCollctions.Count == 0) { return; }

                // A filtered copy is built so the DAL only sees usable entries. Blank bind names
                // and non-positive widths are dropped, so {"":50, A:0, B:120} becomes {B:120}.
                Dictionary<string, int> saveList = new Dictionary<string, int>();
                foreach (string key in colWidthCollctions.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(key) && colWidthCollctions[key] > 0)
                    { saveList.Add(key, colWidthCollctions[key]); }
                }

                // All remaining columns of the view are written in one DAL call that runs a single
                // batch.
                new DataViewColWidthManagerDAL().InsertOrUpdateList(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID, saveList);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Saves widths for several views of one page in one DAL call. Views with blank IDs are
        /// skipped whole; inside each kept view, blank bind names and non-positive widths are
        /// dropped.
        /// </summary>
        public void Save(string pageName, Dictionary<string, Dictionary<string, int>> colWidthCollctions)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName)) { return; }
                // A null outer dictionary throws here and surfaces as ProgramException. An empty
                // one is a no-op.
                if (colWidthCollctions.Count == 0) { return; }

                // For example, {"":{A:10}, gv1:{A:0, B:80}} becomes {gv1:{B:80}}.
                Dictionary<string, Dictionary<string, int>> saveGridViews = new Dictionary<string, Dictionary<string, int>>();
                Dictionary<string, int> saveCols, viewColWidths;
                foreach (string gv in colWidthCollctions.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(gv))
                    {
                        saveCols = new Dictionary<string, int>();
                        // The view is added before its columns are filtered. A view whose columns
                        // are all dropped therefore stays in saveGridViews with an empty
                        // dictionary, and the DAL adds no statements for it.
                        saveGridViews.Add(gv, saveCols);
                        // A null inner dictionary throws on the loop below and surfaces as
                        // ProgramException.
                        viewColWidths = colWidthCollctions[gv];
                        foreach (string col in viewColWidths.Keys)
                        {
                            if (!string.IsNullOrWhiteSpace(col) && viewColWidths[col] > 0)
                            { saveCols.Add(col, viewColWidths[col]); }
                        }
                    }
                }

                // The outer keys are passed as given; this overload does not lowercase view IDs
                // before they reach the DAL.
                new DataViewColWidthManagerDAL().InsertOrUpdateList(this.CurrentUserInfo.TypeID, this._templateID, pageName, saveGridViews);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称)
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        public void Remove(string pageName)
        {
            try
            {
                // A blank page makes the call a no-op, which also keeps this overload from
                // deleting across pages.
                if (string.IsNullOrWhiteSpace(pageName)) { return; }

                // Deletes every saved width on the page, across all its views, for this user and
                // template.
                new DataViewColWidthManagerDAL().Delete(this.CurrentUserInfo.TypeID, this._templateID, pageName);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称\数据视图编号)
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        public void Remove(string pageName, string gvID)
        {
            try
            {
                // Both the page and the view must be non-blank before anything is deleted.
                if (string.IsNullOrWhiteSpace(pageName)) { return; }
                if (string.IsNullOrWhiteSpace(gvID)) { return; }

                // Only rows for this one view on the page are deleted; other views keep their
                // widths.
                new DataViewColWidthManagerDAL().Delete(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称\数据视图编号\绑定名称)
        /// </summary>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        public void Remove(string pageName, string gvID, string bindName)
        {
            try
            {
                // All three keys must be non-blank, so this call never deletes more than one
                // column's rows.
                if (string.IsNullOrWhiteSpace(pageName)) { return; }
                if (string.IsNullOrWhiteSpace(gvID)) { return; }
                if (string.IsNullOrWhiteSpace(bindName)) { return; }

                // The DAL lowercases the bind name as well as the page and view before matching
                // rows.
                new DataViewColWidthManagerDAL().Delete(this.CurrentUserInfo.TypeID, this._templateID, pageName, gvID, bindName);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }


    /// <summary>
    /// Each method builds one command through DbInstance from CrmDalBase, binds parameters by name
    /// and executes it inside a using block that disposes the command. A DbException is logged with
    /// the DATA_ACCESS_ERROR text and any other non-custom exception with UNKNOWN_ERROR; both are
    /// rethrown as ProgramException, while CrmCustomException is rethrown as is.
    /// </summary>
    public class DataViewColWidthManagerDAL : Common.CrmDalBase
    {

        /// <summary>
        /// 获取指定列的宽度
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        /// <returns></returns>
        public int SelectList1(string employeeId, string templateID, string pageName, string gvID, string bindName)
        {
            try
            {
                // Top 1 reads a single Width even when several rows match, which can happen when
                // no template filter is applied.
                string queryStr =
                @"
                    select 
                        top 1 Width 
                    from 
                        CRM_DataViewColumnWidth 
                    where 
                        EmployeeId=@EmployeeId 
                        and DataViewID=@DataViewID 
                        and PageName=@PageName 
                        and BindName=@BindName";
                // The template clause is appended only for a non-blank templateID. Without one,
                // the match spans every template saved for the user.
                if (!string.IsNullOrWhiteSpace(templateID)) { queryStr += " and TemplateId=@TemplateId"; }

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    // The view, page and bind names are lowercased before binding, and a null
                    // value for any of them throws here. The manager's blank checks keep nulls
                    // from reaching this point.
                    DbInstance.AddInParameter(command, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());
                    DbInstance.AddInParameter(command, "BindName", DbType.String, bindName.ToLower());
                    // The TemplateId parameter is added only when its clause was appended, so the
                    // command text and parameters stay in step.
                    if (!string.IsNullOrWhiteSpace(templateID)) { DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID); }

                    // ExecuteScalar returns null when no row matches, and Convert.ToInt32 turns
                    // null into 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(command));
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取特定Employee\模板\页面的列宽集合
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <returns></returns>
        public DataTable SelectList2(string employeeId, string templateID, string pageName, string gvID)
        {
            try
            {
                // Select * is used because the callers read the BindName, Width and DataViewID
                // columns by name from the returned rows.
                string queryStr =
                @"
                    select 
	                    *
                    from 
	                    CRM_DataViewColumnWidth 
                    where 
	                    EmployeeId=@EmployeeId 
	                    and DataViewID=@DataViewID 	                    
	                    and PageName=@PageName 
                    ";
                // The appended clause starts with a space, so it joins the trailing whitespace of
                // the query text without merging tokens.
                if (!string.IsNullOrWhiteSpace(templateID)) { queryStr += " and TemplateId=@TemplateId"; }

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    // The view and page are lowercased here, as in SelectList1, before they are
                    // compared.
                    DbInstance.AddInParameter(command, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());
                    if (!string.IsNullOrWhiteSpace(templateID)) { DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID); }

                    // Returns the first table of the result set, which is empty rather than null
                    // when no row matches.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取特定Employee\模板\页面的列宽集合
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <returns></returns>
        public DataTable SelectList2(string employeeId, string templateID, string pageName)
        {
            try
            {
                // This query is the same as the view-specific overload but without the DataViewID
                // condition, so it returns rows for every view on the page.
                string queryStr =
                @"
                    select 
	                    * 
                    from 
	                    CRM_DataViewColumnWidth 
                    where 
	                    EmployeeId=@EmployeeId 
	                    and PageName=@PageName 
                    ";
                // As in the other selects, a blank templateID leaves rows from all templates in
                // the result.
                if (!string.IsNullOrWhiteSpace(templateID)) { queryStr += " and TemplateId=@TemplateId"; }

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());
                    if (!string.IsNullOrWhiteSpace(templateID)) { DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID); }

                    // The rows may come from several views, and the caller groups them by their
                    // DataViewID column.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称)
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        public void Delete(string employeeId, string templateID, string pageName)
        {
            try
            {
                // This compares TemplateId with no blank check, unlike the selects. A null
                // template ID matches only rows saved with a null TemplateId.
                string queryStr =
                @"
                    delete CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName";

                // Only the page is lowercased; the employee ID and template ID are bound as given.
                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());

                    // No row count is returned, so deleting a page with no saved widths completes
                    // without error.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称\数据视图编号)
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        public void Delete(string employeeId, string templateID, string pageName, string gvID)
        {
            try
            {
                // This uses the same null-aware template match as the page-wide delete, restricted
                // to one lowercased view ID.
                string queryStr =
                @"
                    delete CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName";

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(command, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());

                    // Only rows for the given view are removed, and finding no matching row is not
                    // an error.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除保存(根据用户编号\模板编号\页面名称\数据视图编号\绑定名称)
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        public void Delete(string employeeId, string templateID, string pageName, string gvID, string bindName)
        {
            try
            {
                // This narrows the view-level delete to one bind name, which is also lowercased
                // before the comparison.
                string queryStr =
                @"
                    delete CRM_DataViewColumnWidth 
                    where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName";

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(command, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());
                    DbInstance.AddInParameter(command, "BindName", DbType.String, bindName.ToLower());

                    // Removes every row that matches all five keys.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对已经存在的或不存在的进行新增或更新（以编号(账号)\模板\页面名称\数据视图编码\绑定名称为唯一标识）
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        /// <param name="bindName">列绑定的字段名称</param>
        /// <param name="width">列宽</param>
        public void InsertOrUpdate(string employeeId, string templateID, string pageName, string gvID, string bindName, int width)
        {
            try
            {
                // The existence check, the update and the insert run as one batch. A call either
                // overwrites Width on every row matching the five keys or inserts exactly one new
                // row.
                string queryStr =
                @"
                    if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName) begin
	                    update CRM_DataViewColumnWidth set Width=@Width 
	                    where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName
                    end else begin
	                    INSERT INTO [CRM_DataViewColumnWidth]
                            ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                         VALUES
                            (@EmployeeId ,@TemplateId ,@PageName ,@DataViewID ,@BindName ,@Width)
                    end
                ";

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(queryStr))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    // templateID is bound as given and is written into the TemplateId column on
                    // insert.
                    DbInstance.AddInParameter(command, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(command, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName.ToLower());
                    DbInstance.AddInParameter(command, "BindName", DbType.String, bindName);
                    DbInstance.AddInParameter(command, "Width", DbType.Int32, width);

                    // The same five-key condition appears in both the exists check and the update,
                    // so the update touches exactly the rows the check found.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对已经存在的或不存在的进行新增或更新（以编号(账号)\模板\页面名称\数据视图编码\绑定名称为唯一标识）
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        /// <param name="gvID">数据视图编号(节点编号)</param>
        public void InsertOrUpdateList(string employeeId, string templateID, string pageName, string gvID, Dictionary<string, int> saveList)
        {
            try
            {
                // Each scalar value is passed through StringExt.ReplaceSqlInjectChar before
                // binding, and pageName and gvID are lowercased first. A null pageName or gvID
                // throws here and surfaces as ProgramException.
                employeeId = StringExt.ReplaceSqlInjectChar(employeeId);
                templateID = StringExt.ReplaceSqlInjectChar(templateID);
                pageName = StringExt.ReplaceSqlInjectChar(pageName.ToLower());
                gvID = StringExt.ReplaceSqlInjectChar(gvID.ToLower());
                // One batch is built with one if-exists/update/insert block per column, so the
                // whole view is written in a single round trip.
                StringBuilder builder = new StringBuilder(512);
                int index = 0;
                // The running index numbers each column's parameters. With keys A and B, block 0
                // uses @BindName_0 and @Width_0, and block 1 uses @BindName_1 and @Width_1.
                foreach (string key in saveList.Keys)
                {
                    // @EmployeeId, @gvID, @TemplateId and @PageName appear in every block but are
                    // bound only once below, because they are the same for the whole view.
                    builder.AppendFormat(@"
                        if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@gvID and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName_{0}) begin
	                        update CRM_DataViewColumnWidth set Width=@Width_{0} 
	                        where EmployeeId=@EmployeeId and DataViewID=@gvID and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName_{0}
                        end else begin
	                        INSERT INTO [CRM_DataViewColumnWidth]
                                ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                             VALUES
                                (@EmployeeId ,@TemplateId ,@PageName ,@gvID ,@BindName_{0} ,@Width_{0})
                        end
                    ", index);
                    index++;
                }

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "TemplateId", DbType.Int32, templateID);
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName);
                    DbInstance.AddInParameter(command, "gvID", DbType.String, gvID);
                    // The index is reset so the second pass gives each key the same number as its
                    // block. This relies on the dictionary yielding its keys in the same order on
                    // both passes, which holds because saveList is not changed in between.
                    index = 0;
                    foreach (string key in saveList.Keys)
                    {
                        DbInstance.AddInParameter(command, "BindName_" + index, DbType.String, key);
                        DbInstance.AddInParameter(command, "Width_" + index, DbType.Int32, saveList[key]);
                        index++;
                    }

                    // Every column's block runs in this single ExecuteNonQuery call.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对已经存在的或不存在的进行新增或更新（以编号(账号)\模板\页面名称\数据视图编码\绑定名称为唯一标识）
        /// </summary>
        /// <param name="employeeId">员工Id</param>
        /// <param name="templateID">模板Id</param>
        /// <param name="pageName">页面名称/页面全名</param>
        public void InsertOrUpdateList(string employeeId, string templateID, string pageName, Dictionary<string, Dictionary<string, int>> saveList)
        {
            try
            {
                // The employee, template and page values are processed as in the single-view
                // overload. The view IDs come from the dictionary keys and are bound later without
                // lowercasing.
                employeeId = StringExt.ReplaceSqlInjectChar(employeeId);
                templateID = StringExt.ReplaceSqlInjectChar(templateID);
                pageName = StringExt.ReplaceSqlInjectChar(pageName.ToLower());
                StringBuilder builder = new StringBuilder(512);
                Dictionary<string, int> saveCols;
                // One index runs across all views, so parameter numbers never repeat. For example,
                // {gv1:{A,B}, gv2:{A}} produces blocks 0, 1 and 2, bound to gv1/A, gv1/B and
                // gv2/A.
                int index = 0;
                foreach (string gv in saveList.Keys)
                {
                    saveCols = saveList[gv];
                    foreach (string colName in saveCols.Keys)
                    {
                        // Unlike the single-view overload, each block has its own @gvID{n},
                        // because the view can differ from one block to the next.
                        builder.AppendFormat(@"
                            if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@gvID{0} and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}) begin
	                        update CRM_DataViewColumnWidth set Width=@Width{0} 
	                        where EmployeeId=@EmployeeId and DataViewID=@gvID{0} and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}
                        end else begin
	                        INSERT INTO [CRM_DataViewColumnWidth]
                                ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                             VALUES
                                (@EmployeeId ,@TemplateId ,@PageName, @gvID{0} ,@BindName{0} ,@Width{0})
                        end
                        ", index);
                        index++;
                    }
                }

                using (System.Data.Common.DbCommand command = DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    DbInstance.AddInParameter(command, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(command, "TemplateId", DbType.Int32, templateID);
                    DbInstance.AddInParameter(command, "PageName", DbType.String, pageName);
                    // The index is reset and the same nested walk is repeated, so number n
                    // receives the view, column and width that generated block n. This works
                    // because neither dictionary is changed between the passes.
                    index = 0;
                    foreach (string gv in saveList.Keys)
                    {
                        saveCols = saveList[gv];
                        foreach (string colName in saveCols.Keys)
                        {
                            // The view ID is bound once per column, so a view with three columns
                            // binds its ID three times under different names.
                            DbInstance.AddInParameter(command, "gvID" + index, DbType.String, gv);
                            DbInstance.AddInParameter(command, "BindName" + index, DbType.String, colName);
                            DbInstance.AddInParameter(command, "Width" + index, DbType.Int32, saveCols[colName]);
                            index++;
                        }
                    }

                    // All views and columns on the page are written in one ExecuteNonQuery call.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
