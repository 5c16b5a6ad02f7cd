/*
 * Runs the unit list queries for the data layer, each through a stored procedure on the shared
 * DbInstance. Every method reads its criteria from a filter object, adds them as named input
 * parameters, runs the command into a DataSet and returns only the first table. Three methods also
 * write the total row count back onto the same filter: SelectInterunitList2 reads it from an
 * output parameter, and the others read it from the RecordCount column of the first row.
 * SelectInterunitCommonList and SelectDetetedInterunitList call the same procedure and differ only
 * in the delete flag, the audit flag, the advanced conditions and the IsShared parameter. All
 * methods handle errors the same way: business exceptions pass through unchanged, and any other
 * error is logged and then rethrown as a ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 单位管理
    /// </summary>
    public partial class InterunitManageDAL : CrmDalBase
    {
        /// <summary>
        /// 取得单位信息一览
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="returnAll">1:返回全部记录 其他:分页</param>
        /// <returns></returns>
        public DataTable SelectInterunitList2(string usertypeid, InterunitSearchFilter filter, int returnAll)
        {
            // The try block covers the filter changes, the parameter building, the execution and
            // the TotalCount read, so an error at any of these steps goes through the same three
            // catch blocks.
            try
            {
                // This changes the caller's filter: a null or whitespace-only Keywords is still an
                // empty string after the call returns.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }

                //高级查询用的sql条件语句
                string[] cusstr = filter.BuildAdvancedString();

                // The using block disposes the command when the method returns or throws, which is
                // after the DataSet and the output parameter have been read.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitList_2"))
                {
                    // Keywords are trimmed before ReplaceSqlInjectChar runs, so "  abc  " reaches
                    // the procedure as the cleaned form of "abc", and an empty value is sent as an
                    // empty string rather than null.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.StyleTypeId);
                    // The template id is sent only when Style is null or empty; for example, with
                    // Style set and TempletId 5, this parameter is null and the Style value added
                    // further down is passed instead.
                    DbInstance.AddInParameter(dbCommand, "@chvTemplet ", DbType.String, string.IsNullOrEmpty(filter.Style) ? filter.TempletId : null);
                    // The creation and modification date bounds are passed unchanged, unlike the
                    // move-date bounds below.
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    // Only the move-date bounds are adjusted: the start goes through ToMorning and
                    // the end through ToLateNight. A bound with no value is passed on as the empty
                    // nullable.
                    DbInstance.AddInParameter(dbCommand, "@dtmStartMoveDate", DbType.DateTime, filter.StartMoveDate.HasValue ? filter.StartMoveDate.Value.ToMorning() : filter.StartMoveDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndMoveDate", DbType.DateTime, filter.EndMoveDate.HasValue ? filter.EndMoveDate.Value.ToLateNight() : filter.EndMoveDate);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dbCommand, "@intClass", DbType.String, filter.KeywordsColumnName);
                    // The signed status is fixed here and not read from the filter, so this list
                    // always uses the "all" value.
                    DbInstance.AddInParameter(dbCommand, "@intIsSigned", DbType.Int32, -1); //-1查所有，1为签约，0不为签约
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    // CreatorName goes to ReplaceSqlInjectChar directly, without the trim and the
                    // whitespace check that Keywords gets on the line above.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    // usertypeid comes from the caller, not from the filter, and is passed through
                    // unchanged.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The sort and paging members are declared on the base filter
                    // types.
                    DbInstance.AddInParameter(dbCommand, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(dbCommand, "@sortOrder", DbType.String, filter.SortOrder);
                    // For a boolean IsDeleted, Convert.ToInt32 gives 1 for true and 0 for false,
                    // so the procedure receives the text "1" or "0".
                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.String, Convert.ToInt32(filter.IsDeleted).ToString());
                    DbInstance.AddInParameter(dbCommand, "@strClassification6", DbType.String, filter.Classification6);
                    DbInstance.AddInParameter(dbCommand, "@strClassification7", DbType.String, filter.Classification7);
                    DbInstance.AddInParameter(dbCommand, "@strClassification8", DbType.String, filter.Classification8);
                    //区域查询
                    DbInstance.AddInParameter(dbCommand, "@Region1", DbType.Int32, filter.Region1);
                    DbInstance.AddInParameter(dbCommand, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(dbCommand, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(dbCommand, "@Region4", DbType.Int32, filter.Region4);
                    DbInstance.AddInParameter(dbCommand, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    // Element 0 of the BuildAdvancedString result carries the advanced condition
                    // text and element 1 the dynamic field list. The array must hold at least two
                    // entries; a shorter one throws here, and the last catch block wraps that
                    // error.
                    DbInstance.AddInParameter(dbCommand, "@chvCustormCondition", DbType.String, cusstr[0]);
                    DbInstance.AddInParameter(dbCommand, "@DynamicFields", DbType.String, cusstr[1]);
                    DbInstance.AddInParameter(dbCommand, "@nocontact", DbType.Int32, filter.nocontact);
                    DbInstance.AddInParameter(dbCommand, "@contact", DbType.Int32, filter.contact);
                    DbInstance.AddInParameter(dbCommand, "@nochange", DbType.Int32, filter.nochange);
                    DbInstance.AddInParameter(dbCommand, "@change", DbType.Int32, filter.change);
                    // IsAudit is cast to int, so the procedure receives the underlying number of
                    // the value and not its name.
                    DbInstance.AddInParameter(dbCommand, "@IsAudit", DbType.Int32, (int)filter.IsAudit);
                    // The page number and page size come from the filter. The returnAll argument
                    // below decides whether the procedure uses them.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intCount", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@style", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@OnlyModifyData", DbType.Boolean, filter.OnlyModifyData);
                    DbInstance.AddInParameter(dbCommand, "@DataPage", DbType.String, filter.DataPage);

                    // The four map bounds are sent as DbType.Single. That type holds about seven
                    // significant digits, so a coordinate such as 116.397128 can arrive slightly
                    // rounded.
                    DbInstance.AddInParameter(dbCommand, "@WestLng", DbType.Single, filter.WestLng);
                    DbInstance.AddInParameter(dbCommand, "@SouthLat", DbType.Single, filter.SouthLat);
                    DbInstance.AddInParameter(dbCommand, "@EastLng", DbType.Single, filter.EastLng);
                    DbInstance.AddInParameter(dbCommand, "@NorthLat", DbType.Single, filter.NorthLat);
                    
                    // The output parameter is 4 bytes, the size of an Int32. It has to be added
                    // before execution so that the procedure has a slot to write the total into.
                    DbInstance.AddOutParameter(dbCommand, "@totalCount", DbType.Int32, 4);
                    // Only the first result table is returned. If the procedure returns no result
                    // set, Tables[0] throws, and the error is wrapped by the last catch block.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is read after ExecuteDataSet, once the output parameter holds the
                    // procedure's value. A null value becomes 0; any other value is unboxed as int
                    // and stored on the caller's filter.
                    filter.TotalCount = DbInstance.GetParameterValue(dbCommand, "totalCount") == null ? 0 : (int)DbInstance.GetParameterValue(dbCommand, "totalCount");

                    return dt;
                }
            }
            catch (CrmCustomException) //CRM业务异常，原异常抛出
            {
                // A bare throw rethrows the business exception with its original stack trace, so
                // callers can still catch CrmCustomException.
                throw;
            }
            catch (DbException ex) //DAL数据库异常，提取错误内容后用新错误信息异常抛出
            {
                // The log gets the localized data-access message and the full exception text, but
                // the new ProgramException carries only ex.Message and no inner exception. The
                // database details are therefore found only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex) //其他的未知异常，提取错误内容后用新错误信息异常抛出
            {
                // This block catches every other error, for example a failed cast while the total
                // is read. It is logged with the unknown-error text and rethrown with only its
                // message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 合并专用
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectMargeInterunitList(string usertypeid, InterunitMergeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            // Unlike the list method, the page number, page size and sort text come from arguments
            // rather than the filter, and no total count is written back.
            try
            {
                // This cleans Keywords on the caller's filter in place. The parameter line below
                // cleans the trimmed value again, so a non-empty keyword passes through
                // ReplaceSqlInjectChar twice.
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }

                // The procedure name is kept in a local variable before the command is created;
                // the other methods here follow the same pattern.
                string storeProcedureName = "spCRM_InterunitForUnitList_2";
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storeProcedureName))
                {

                    // Null or whitespace keywords become an empty string. Otherwise the value that
                    // was cleaned above is trimmed and cleaned once more.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, (string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar()));
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.StyleTypeId);
                    // The template id is always sent here as Int32, whatever Style holds, unlike
                    // the conditional template parameter in SelectInterunitList2.
                    DbInstance.AddInParameter(dbCommand, "@UsetempletID", DbType.Int32, filter.TempletId);//模板ID
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    // Only the creation and modification date ranges are sent; this procedure
                    // receives no move-date range.
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);

                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dbCommand, "@intClass", DbType.String, filter.KeywordsColumnName);
                    DbInstance.AddInParameter(dbCommand, "@intIsSigned", DbType.Int32, -1); //-1查所有，1为签约，0不为签约
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    // CreatorName is passed as it is, with no trim or ReplaceSqlInjectChar step in
                    // this method.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // sortStr is passed as a single string. This method has no separate sort
                    // column and sort order parameters.
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, sortStr);
                    // IsDeleted is sent here as DbType.Boolean, while SelectInterunitList2 sends
                    // the same filter value as the text "1" or "0".
                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.Boolean, filter.IsDeleted);

                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intCount", DbType.Int32, pageSize);
                    // FilterColumn comes from the merge filter. The condition and link-man
                    // parameters below are always sent as empty strings.
                    DbInstance.AddInParameter(dbCommand, "@filterColumn", DbType.String, filter.FilterColumn);
                    DbInstance.AddInParameter(dbCommand, "@condition", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@linkManField", DbType.String, string.Empty);
                    // The first table is returned without reading any count, so the filter's
                    // TotalCount is not changed by this method.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException) //CRM业务异常，原异常抛出
            {
                throw;
            }
            catch (DbException ex) //DAL数据库异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex) //其他的未知异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得单位信息一览
        /// </summary>
        /// <param name="filter">查询条件</param>
        public DataTable SelectInterunitList(string usertypeid, InterunitQuickQueryFilter filter)
        {
            // The quick query takes paging and sorting from the filter but has no keyword, date or
            // advanced-condition parameters.
            try
            {

                // The procedure name is held in a local variable and passed to
                // GetStoredProcCommand below.
                string storeProcedureName = "spCRM_InterunitQuickQuery_2";
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storeProcedureName))
                {
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // QueryType and days select the kind of quick report and its day range.
                    // LableId adds a label criterion.
                    DbInstance.AddInParameter(dbCommand, "@reporttype ", DbType.String, filter.QueryType);
                    DbInstance.AddInParameter(dbCommand, "@days", DbType.Int32, filter.days);
                    DbInstance.AddInParameter(dbCommand, "@lableid", DbType.String, filter.LableId);
                    DbInstance.AddInParameter(dbCommand, "@IsAudit", DbType.Int32, (int)filter.IsAudit);
                    // The department is always sent as an empty string, so this method never
                    // passes a department to the procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, string.Empty);

                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    // The page size is added with DbType.String, while the page number is added as
                    // Int32.
                    DbInstance.AddInParameter(dbCommand, "@intCount", DbType.String, filter.PageSize);
                    
                    DbInstance.AddInParameter(dbCommand, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(dbCommand, "@sortOrder", DbType.String, filter.SortOrder);
                    
                    // Only the first result table is used. The total count is taken from that
                    // table, not from an output parameter.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // An empty table sets TotalCount to 0. Otherwise the first row's RecordCount
                    // decides it, and a missing RecordCount column makes the row access throw into
                    // the last catch block.
                    if (dt.Rows.Count > 0)
                    {
                        // The value is checked through ToString, so a DBNull or blank RecordCount
                        // gives 0. A value such as 57 is converted with Convert.ToInt32 and stored
                        // as TotalCount 57.
                        filter.TotalCount = string.IsNullOrWhiteSpace(dt.Rows[0]["RecordCount"].ToString()) ? 0 : System.Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    }
                    else
                    {
                        // An empty result also sets TotalCount, so the filter never keeps the
                        // count from an earlier query.
                        filter.TotalCount = 0;
                    }
                    return dt;
                }
            }
            catch (CrmCustomException) //CRM业务异常，原异常抛出
            {
                // The business exception is rethrown as it is, with its original stack trace.
                throw;
            }
            catch (DbException ex) //DAL数据库异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The wrapped exception keeps only the message. The full exception text is written
                // to the log just before.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex) //其他的未知异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any other failure, such as a non-numeric RecordCount value, ends up here and is
                // rethrown as a ProgramException.
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询得到最近联系信息
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public DataTable SelectInterunitCommonList(string usertypeid, InterunitSearchFilter filter, int returnAll)
        {
            // Uses the same procedure as SelectDetetedInterunitList. This method fixes the audit
            // flag to 1 and the delete flag to 0, passes the advanced conditions and sends
            // IsShared.
            try
            {
                // Both elements of the returned array are read below, so it must hold at least two
                // entries.
                string[] cusstr = filter.BuildAdvancedString();//高级查询用的sql条件语句

                string storeProcedureName = "spCRM_InterunitListNoPage_2";
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storeProcedureName))
                {
                    // The advanced condition text and the dynamic fields come from the filter
                    // here, while the recycle-bin query sends both as empty strings.
                    DbInstance.AddInParameter(dbCommand, "@chvCustormCondition", DbType.String, cusstr[0]);
                    DbInstance.AddInParameter(dbCommand, "@DynamicFields", DbType.String, cusstr[1]);
                    // Keywords are trimmed and cleaned, or replaced by an empty string, without
                    // changing the caller's filter.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar());//模糊查询
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate); //创建时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate); //创建时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate); //修改时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);  //修改时间
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@intClassification4", DbType.String, filter.Classification4);
                    // The four region levels are passed as Int32; this procedure also receives
                    // them in the recycle-bin query.
                    DbInstance.AddInParameter(dbCommand, "@Region1", DbType.Int32, filter.Region1);
                    DbInstance.AddInParameter(dbCommand, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(dbCommand, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(dbCommand, "@Region4", DbType.Int32, filter.Region4);
                    DbInstance.AddInParameter(dbCommand, "@intClass", DbType.String, filter.KeywordsColumnName);
                    // The audit flag is fixed at 1 and not read from filter.IsAudit.
                    DbInstance.AddInParameter(dbCommand, "@intIsAudit", DbType.Int32, 1);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    // CreatorName is passed as it is, with no trim or cleaning step in this
                    // method.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The delete flag is the number 0 added with DbType.String.
                    // SelectDetetedInterunitList sends 1 to the same procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.String, 0);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    // This procedure names its page size parameter @PageSize, while the paged list
                    // procedures use @intCount.
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(dbCommand, "@sortOrder", DbType.String, filter.SortOrder);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll); //1:返回全部记录 其他:分页
                    // IsShared is sent only by this method, not by the recycle-bin query on the
                    // same procedure.
                    DbInstance.AddInParameter(dbCommand, "@IsShared", DbType.Boolean, filter.IsShared);
                    DbInstance.AddInParameter(dbCommand, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);

                    // The second user-type and department fields come from the filter as extra
                    // criteria. The department passed above is also sent.
                    DbInstance.AddInParameter(dbCommand, "@UserTypeID1", DbType.String, filter.UserTypeID1);
                    DbInstance.AddInParameter(dbCommand, "@UserTypeID2", DbType.String, filter.UserTypeID2);
                    DbInstance.AddInParameter(dbCommand, "@Department1", DbType.String, filter.Department1);
                    DbInstance.AddInParameter(dbCommand, "@Department2", DbType.String, filter.Department2);
                    DbInstance.AddInParameter(dbCommand, "@Department3", DbType.String, filter.Department3);
                    DbInstance.AddInParameter(dbCommand, "@Department4", DbType.String, filter.Department4);

                    DbInstance.AddInParameter(dbCommand, "@nocontact", DbType.Int32, filter.nocontact);
                    DbInstance.AddInParameter(dbCommand, "@contact", DbType.Int32, filter.contact);
                    DbInstance.AddInParameter(dbCommand, "@nochange", DbType.Int32, filter.nochange);
                    DbInstance.AddInParameter(dbCommand, "@change", DbType.Int32, filter.change);
                    // DeleteTypeID is passed even though the delete flag above is fixed at 0.
                    DbInstance.AddInParameter(dbCommand, "@DeleteTypeID", DbType.String, filter.DeleteTypeID);
                    // Only the first result table is returned; the total count comes from its
                    // first row.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The count rule matches the quick query: no rows give 0, and a blank or
                    // DBNull RecordCount also gives 0.
                    if (dt.Rows.Count > 0)
                    {
                        // The count is read from row 0 only, so a page with rows gives the
                        // RecordCount value from its first row.
                        filter.TotalCount = string.IsNullOrWhiteSpace(dt.Rows[0]["RecordCount"].ToString()) ? 0 : System.Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    }
                    else
                    {
                        // This resets TotalCount even when the filter object is reused between
                        // calls.
                        filter.TotalCount = 0;
                    }
                    return dt;
                }
            }
            catch (CrmCustomException) //CRM业务异常，原异常抛出
            {
                // The business exception is rethrown unchanged with its stack trace.
                throw;
            }
            catch (DbException ex) //DAL数据库异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Database errors are logged in full and rethrown with only their message.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex) //其他的未知异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Other errors, including a missing RecordCount column, are logged and wrapped the
                // same way.
                throw new ProgramException(ex.Message);
            }
        }               
        /// <summary>
        /// 得到回收站中单位
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="returnAll">1:返回全部记录 其他:分页</param>
        /// <returns></returns>
        public DataTable SelectDetetedInterunitList(string usertypeid, InterunitSearchFilter filter, int returnAll)
        {
            // Lists deleted units through the same procedure as SelectInterunitCommonList, but it
            // skips the advanced conditions and the IsShared parameter.
            try
            {
                // The same procedure name is used as in SelectInterunitCommonList. The flag values
                // below decide which units are returned.
                string storeProcedureName = "spCRM_InterunitListNoPage_2";
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storeProcedureName))
                {
                    // The advanced condition and dynamic fields are sent as empty strings, so
                    // filter.BuildAdvancedString is never called by this method.
                    DbInstance.AddInParameter(dbCommand, "@chvCustormCondition", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@DynamicFields", DbType.String, "");
                    // Keywords are trimmed and cleaned here just as in the common list, without
                    // changing the caller's filter.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar());//模糊查询
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate); //创建时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate); //创建时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate); //修改时间
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);  //修改时间
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dbCommand, "@Region1", DbType.Int32, filter.Region1);
                    DbInstance.AddInParameter(dbCommand, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(dbCommand, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(dbCommand, "@Region4", DbType.Int32, filter.Region4);
                    DbInstance.AddInParameter(dbCommand, "@intClass", DbType.String, filter.KeywordsColumnName);
                    // The audit flag is fixed at -1 here, while the common list fixes it at 1.
                    DbInstance.AddInParameter(dbCommand, "@intIsAudit", DbType.Int32, -1);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    // CreatorName is passed as it is, with no cleaning step.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The delete flag is the number 1 sent as DbType.String. This is the value
                    // that sets this query apart from the common list, which sends 0.
                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.String, 1);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(dbCommand, "@sortOrder", DbType.String, filter.SortOrder);
                    // returnAll is passed through unchanged; the summary comment gives 1 as the
                    // value for returning all records.
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll); //1:返回全部记录 其他:分页
                    DbInstance.AddInParameter(dbCommand, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@UserTypeID1", DbType.String, filter.UserTypeID1);
                    DbInstance.AddInParameter(dbCommand, "@UserTypeID2", DbType.String, filter.UserTypeID2);
                    DbInstance.AddInParameter(dbCommand, "@Department1", DbType.String, filter.Department1);
                    DbInstance.AddInParameter(dbCommand, "@Department2", DbType.String, filter.Department2);
                    DbInstance.AddInParameter(dbCommand, "@Department3", DbType.String, filter.Department3);
                    DbInstance.AddInParameter(dbCommand, "@Department4", DbType.String, filter.Department4);
                    DbInstance.AddInParameter(dbCommand, "@nocontact", DbType.Int32, filter.nocontact);
                    DbInstance.AddInParameter(dbCommand, "@contact", DbType.Int32, filter.contact);
                    DbInstance.AddInParameter(dbCommand, "@nochange", DbType.Int32, filter.nochange);
                    DbInstance.AddInParameter(dbCommand, "@change", DbType.Int32, filter.change);
                    // DeleteTypeID comes from the filter, alongside the fixed delete flag of 1.
                    DbInstance.AddInParameter(dbCommand, "@DeleteTypeID", DbType.String, filter.DeleteTypeID);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total count rule matches the other methods that use the RecordCount
                    // column: no rows or a blank value give 0.
                    if (dt.Rows.Count > 0)
                    {
                        // With rows present, the first row's RecordCount is converted and stored
                        // as filter.TotalCount, for example 12 gives 12.
                        filter.TotalCount = string.IsNullOrWhiteSpace(dt.Rows[0]["RecordCount"].ToString()) ? 0 : System.Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    }
                    else
                    {
                        // With no rows, TotalCount is set to 0 so that a reused filter does not
                        // keep an older count.
                        filter.TotalCount = 0;
                    }
                    return dt;
                }
            }
            catch (CrmCustomException) //CRM业务异常，原异常抛出
            {
                // A bare throw keeps the original business exception and its stack trace.
                throw;
            }
            catch (DbException ex) //DAL数据库异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message is carried in the new exception; the full error is in the log
                // entry written above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex) //其他的未知异常，提取错误内容后用新错误信息异常抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any remaining error is logged with the unknown-error text and rethrown as a
                // ProgramException.
                throw new ProgramException(ex.Message);
            }
        }
    }
}
