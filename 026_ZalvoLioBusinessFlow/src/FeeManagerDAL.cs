/*
 * Fee data access for a CRM. Each public method binds its arguments or filter fields to an
 * Enterprise Library command, runs a stored procedure or inline SQL through DbInstance, and
 * returns a DataTable, a DataSet, a scalar or nothing. The methods share no state of their own
 * beyond DbInstance and Logger, which come from CrmDalBase. Several methods write back into the
 * objects they receive: TotalCount, RowCount, ID or TypeID come from output or return parameters,
 * and the filter date bounds are replaced in place before binding. Each method wraps its work in
 * the same three catches: CrmCustomException passes through untouched, while database and other
 * errors are logged and rethrown as ProgramException. Output and return values are always read
 * after the command has executed, because only then do they hold the procedure's values.
 */
namespace ZalvoLio.Business.Flow
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Model;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using UILang = ZalvoLio.Common.Resources.UILang.Base;

    /// <summary>
    /// 费用模块数据库访问类
    /// </summary>
    public class FeeManagerDAL : CrmDalBase
    {
        #region 工作统计
        /// <summary>
        /// 工作统计/费用统计/按费用类型
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeStyleChart(OperateChartFilter filter)
        {
            // The try covers parameter building as well as execution. A failure before the
            // procedure runs is therefore handled by the general catch and reaches the caller as
            // ProgramException, not as its original type. An example is a null filter raising
            // NullReferenceException on filter.StartDate.
            try
            {
                // The command lives inside a using block, and the output parameter is read before
                // the block ends. The read must stay inside the block, where the command is still
                // in scope.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectFeeStyleChart"))
                {
                    // StartDate and EndDate are bound exactly as the caller set them. Unlike the
                    // FeeSearchFilter methods further down, no ToMorning/ToLateNight step runs
                    // here, so any time of day on these values reaches the procedure unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    this.DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    // PageIndex and PageSize ask the procedure for one page of rows. The count of
                    // all matching rows, independent of the page, comes back separately through
                    // the totalCount output.
                    this.DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    // The user is taken from filter.CurrentUser as a string. How the procedure
                    // applies it is decided on the database side.
                    this.DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);
                    // Size 4 matches the four bytes of an Int32 output. The value is set by the
                    // procedure and can only be read after execution.
                    this.DbInstance.AddOutParameter(dbCommand, "totalCount", DbType.Int32, 4);
                    // ExecuteDataSet runs the procedure and loads all of its result sets, but only
                    // the first table is returned. If the procedure produces no result set at all,
                    // Tables[0] throws, and the general catch turns that into ProgramException.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // This read comes after ExecuteDataSet because output parameters are filled
                    // only once execution has finished. The direct (int) cast throws
                    // InvalidCastException when the procedure leaves totalCount NULL, which
                    // surfaces as ProgramException. On success, the count overwrites the caller's
                    // filter.TotalCount, which is where paging code must look for it after the
                    // call.
                    filter.TotalCount = (int)this.DbInstance.GetParameterValue(dbCommand, "totalCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace and skips logging, so these
                // exceptions reach the caller unchanged. This clause must stay ahead of catch
                // (Exception); the compiler rejects the reverse order.
                throw;
            }
            catch (DbException ex)
            {
                // The log entry is the DATA_ACCESS_ERROR text, a line break, then the full
                // exception text produced by string.Format. The new ProgramException carries only
                // ex.Message; the original exception is not attached as an inner exception, so its
                // type and stack survive only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Everything that is neither a CrmCustomException nor a DbException lands here,
                // logged under UNKNOWN_ERROR and rewrapped the same way. This includes invalid
                // casts on output values, a missing Tables[0] and InvalidOperationException from
                // reading .Value on an unset nullable.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作统计/费用统计/按费用类型
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeStyleReport(OperateChartFilter filter)
        {
            // This is the report form of SelectFeeStyleChart. It has no paging and no output
            // parameter, and the filter is only read, never modified.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectFeeStyleReport"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    this.DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    // The previous period's bounds are sent alongside the current ones, so the
                    // procedure receives both ranges in a single call. None of the four dates is
                    // adjusted before binding.
                    this.DbInstance.AddInParameter(dbCommand, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    this.DbInstance.AddInParameter(dbCommand, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    this.DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);
                    // Only the first result table is returned. Any further tables the procedure
                    // produces are loaded but discarded.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The handling matches the chart query: the DbException is logged with its full
                // text and replaced by a ProgramException holding only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作统计/费用统计/按员工
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeEmployeeChart(OperateChartFilter filter)
        {
            try
            {
                // This method differs from SelectFeeStyleChart only in the procedure it calls. The
                // filter fields, paging inputs and totalCount output are bound identically.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectFeeEmployeeChart"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    this.DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    this.DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    this.DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);
                    this.DbInstance.AddOutParameter(dbCommand, "totalCount", DbType.Int32, 4);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // As in the style chart, filter.TotalCount is overwritten with the procedure's
                    // count. A NULL output makes the cast fail, and the caller gets
                    // ProgramException instead of a count.
                    filter.TotalCount = (int)this.DbInstance.GetParameterValue(dbCommand, "totalCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作统计/费用统计/按员工
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeEmployeeReport(OperateChartFilter filter)
        {
            try
            {
                // This is the report form of SelectFeeEmployeeChart: two date ranges, no paging
                // and no output parameters. The filter is left unmodified.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectFeeEmployeeReport"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    this.DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    this.DbInstance.AddInParameter(dbCommand, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    this.DbInstance.AddInParameter(dbCommand, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    this.DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);
                    // Only the first table is returned.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 查询

        /// <summary>
        /// 显示来往单位未知的费用
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize">页大小</param>
        /// <param name="sortStr"></param>
        /// <param name="RowCount">out [总条目数，符合查询过滤条件]</param>
        /// <returns></returns>
        public DataTable SelectCoFeeList(string usertypeid, FeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, out int RowCount)
        {
            // This method returns one page of fees matching the filter, plus the total match count
            // through RowCount. It mutates the filter: Keywords and excelueds are rewritten on the
            // caller's object.
            try
            {
                // A null or whitespace-only keyword becomes an empty string on the caller's
                // filter. This guarantees that the ReplaceSqlInjectChar call when binding
                // @chvKeywords always receives a non-null string.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }

                // A null, empty or whitespace exclusion list is left as it is and bound unchanged.
                // Only a list with visible text goes through the quoting below.
                if (!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    // The list is run through ReplaceSqlInjectChar, split on commas, each piece
                    // wrapped in single quotes, and rejoined with commas. If ReplaceSqlInjectChar
                    // leaves "F1,F2" as it is, the bound value becomes 'F1','F2'. An empty piece
                    // is quoted too, so "F1,,F2" gives 'F1','','F2'. The filter itself now holds
                    // the quoted form, so a second call with the same filter object processes the
                    // quoted text again.
                    filter.excelueds = string.Join(",", filter.excelueds.ReplaceSqlInjectChar().Split(',').Select(str => { return "'" + str + "'"; }));
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoFeeAddList"))
                {
                    // The object type enum is turned into its database string by
                    // CrmBizObjectTypeDBMap. The type id next to it is passed as the caller set
                    // it.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId);
                    // ObjectB is nullable. When it is unset, an empty string is bound instead of
                    // DBNull; when it is set, its ToString() text is sent.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    // Keywords was normalized above, so this call never receives null. The cleaned
                    // result is bound, but filter.Keywords keeps the uncleaned text, and only the
                    // procedure sees the cleaned version.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    // The employee id comes from the usertypeid argument, not from the filter.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The creation date bounds are bound without the ToMorning/ToLateNight
                    // adjustment that the list methods below apply. A bound with a time of day is
                    // sent with that time.
                    DbInstance.AddInParameter(dbCommand, "@StartCreateDate", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@EndCreateDate", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@CreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@excelueds", DbType.String, filter.excelueds);
                    // Paging and sorting come from the method arguments. sortStr is passed to the
                    // procedure as given.
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, sortStr);
                    // @RowCount is an Int32 output of size 4. The procedure fills it with the
                    // number of matching rows across all pages.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output is read only when the returned page has rows. An empty page sets
                    // RowCount to 0 without reading the output, so a NULL output on an empty
                    // result never reaches the cast. The dt null test does not change the outcome,
                    // since Tables[0] either exists or throws.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // When rows exist, a NULL output still fails the (int) cast, and the
                        // caller gets ProgramException instead of a count.
                        RowCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");
                    }
                    else
                    {
                        RowCount = 0;
                    }
                    // RowCount is assigned on both branches before returning, as C# requires for
                    // an out parameter. When an exception escapes, the method exits without a
                    // value, which the language allows.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取费用详情
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectFeeDetails(string typeId)
        {
            try
            {
                // The query reads one fee header with all its columns plus display names.
                // CRM_Employee is joined four times under different aliases, for the creator, the
                // editor, the fee user and the replacement. Style, classification and department
                // names come from their lookup tables. Every join is LEFT, so a missing lookup
                // gives NULL in that name column instead of removing the fee, and an unknown
                // TypeID gives an empty table.
                string sql = @"SELECT a.*,b.[Name] AS [StyleName],d.[Name] AS [CreatorName] ,e.[Name] AS [Classification1Name] ,f.[Name] AS [DepartmentName],ed.Name as EditorName,feeuse.Name as FeeUseName,rm.Name AS ReplacementName
	                                FROM [CRM_Fee] AS a
	                                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                    LEFT JOIN [CRM_Employee] AS feeuse ON A.[FeeUseTypeID] = feeuse.[TypeID]
	                                LEFT JOIN [CRM_FeeStyle] AS b ON a.[Style] = b.[TypeID]
	                                LEFT JOIN [CRM_FeeClassification1] AS e ON a.[Classification1]=e.[ID]
	                                LEFT JOIN [CRM_Department] AS f ON a.[Department]=f.[TypeID]
	                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
	                                WHERE a.TypeID = @TypeID;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The TypeID is bound as a parameter to fixed SQL text; nothing from the
                    // caller is spliced into the statement.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // A table with no rows means no fee has this TypeID. Callers need to check
                    // Rows.Count before reading the first row.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取当前用户最近创建的费用详情
        /// </summary>
        /// <param name="currentTypeId"></param>
        /// <returns></returns>
        public DataTable SelectFeeDetailOfMyLast(string currentTypeId)
        {
            try
            {
                // The columns match SelectFeeDetails, minus the editor, fee user and replacement
                // names. The subquery takes the TypeID of this creator's fee with the highest ID.
                // If the creator has no fees, the subquery yields NULL, the equality never holds,
                // and the table comes back empty rather than raising an error.
                string sql = @"SELECT a.*,b.[Name] AS [StyleName],d.[Name] AS [CreatorName] ,e.[Name] AS [Classification1Name] ,f.[Name] AS [DepartmentName]
	                                FROM [CRM_Fee] AS a
	                                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
	                                LEFT JOIN [CRM_FeeStyle] AS b ON a.[Style] = b.[TypeID]
	                                LEFT JOIN [CRM_FeeClassification1] AS e ON a.[Classification1]=e.[ID]
	                                LEFT JOIN [CRM_Department] AS f ON a.[Department]=f.[TypeID]
	                                WHERE a.TypeID = (select top 1 TypeID from CRM_Fee where CreatorTypeID=@CreatorTypeID order by ID desc)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // currentTypeId is matched against CreatorTypeID inside the subquery, not
                    // against the fee's own TypeID.
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, currentTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询相关的明细列表
        /// </summary>
        /// <param name="feeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectFeeItems(string feeTypeId)
        {
            try
            {
                // The query lists the line items of one fee, matched on FeeTypeID. Names for the
                // style, interunit, fee user and department are added through LEFT JOINs, so an
                // item whose lookups are missing still appears, with NULL names. There is no ORDER
                // BY, so row order is whatever the server returns.
                string sql = @"SELECT  a.ID ,
                                    a.FeeTypeID ,
                                    a.FeeType ,
                                    a.SourceBillType ,
                                    a.SourceBillTypeID ,
                                    a.[Money] ,
                                    a.RealDate,
                                    a.Remark,
                                    b.Name AS FeeTypeName,
                                    a.InterunitTypeId,
                                    c.Name AS InterunitName,
                                    a.FeeUseTypeID,
                                    d.Name AS FeeUseName,
                                    a.Department,
                                    demp.Name AS DepartmentName
                            FROM    dbo.CRM_FeeItem AS a
                            LEFT JOIN dbo.CRM_FeeStyle AS b ON a.FeeType=b.TypeID 
                            LEFT JOIN dbo.CRM_Interunit AS c ON a.InterunitTypeId = c.TypeID
                            LEFT JOIN dbo.CRM_Employee AS d ON a.FeeUseTypeID = d.TypeID
                            LEFT JOIN dbo.CRM_Department AS demp ON demp.TypeID = a.Department
                            WHERE a.FeeTypeID=@FeeTypeID;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // feeTypeId is the parent fee's TypeID, compared with the item's FeeTypeID
                    // column.
                    DbInstance.AddInParameter(dbCommand, "@FeeTypeID", DbType.String, feeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 处理操作日志
        /// <summary>
        /// 记录操作日志
        /// </summary>
        /// <param name="record"></param>
        public void InsertFeeRecord(FeeProgressRecordInfo record)
        {
            try
            {
                // This adds one progress record for a fee and writes the new row's id back into
                // the caller's record object.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_FeeRecordAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoFeeTypeID", DbType.String, record.CoFeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, record.Description);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, record.CreatorTypeID);
                    // @Id is an Int32 output of size 4. The procedure fills it with the id of the
                    // inserted row.
                    DbInstance.AddOutParameter(dbCommand, "@Id", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The read comes after ExecuteNonQuery, when the output is available. If the
                    // output is NULL, the cast throws before the assignment, so record.ID keeps
                    // its previous value and the caller receives ProgramException.
                    record.ID = (int)DbInstance.GetParameterValue(dbCommand, "@Id");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询业务相关的实施记录
        /// </summary>
        /// <param name="feeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectFeeRecord(string feeTypeId)
        {
            try
            {
                // The INNER JOIN to CRM_Employee leaves out records whose CreatorTypeID has no
                // employee row. Results come newest CreateDate first.
                string sql = "SELECT A.*,B.Name FROM [CRM_FeeRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.CoFeeTypeID = @TypeID ORDER BY a.CreateDate DESC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is named @TypeID but is compared with CoFeeTypeID, the fee the
                    // records belong to.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, feeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 删除费用
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteFee(string typeId)
        {
            try
            {
                // The deletion is carried out entirely by spCRM_FeeDel. The affected-row count is
                // ignored and nothing is returned, so the caller learns of a problem only through
                // an exception.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeDel"))
                {
                    // The name is given as "TypeId" without an '@' prefix, while most calls in
                    // this class include one.
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 效验多个明细费用的费用类型是否相同
        /// </summary>
        /// <param name="feeid"></param>
        /// <param name="itemxml"></param>
        /// <returns></returns>
        public DataTable GetFeeItemCheckInfo(string feeid, string itemxml)
        {
            try
            {
                // The fee id and the item XML are sent to spCRM_CheckFeeItems, and its first
                // result table is returned. The XML travels as a plain string; its layout is
                // defined by the procedure, not by this method.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_CheckFeeItems"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@FeeTypeID", DbType.String, feeid);
                    this.DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemxml);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 可增加明细的费用
        /// <summary>
        /// 添加FEE(全面支持创建费用填写明细)
        /// </summary>
        /// <param name="feeInfo"></param>
        /// <param name="itemxml"></param>
        /// <param name="orignalTypeID"></param>
        /// <returns></returns>
        public int InsertFee2(FeeDetail feeInfo, string itemxml, string orignalTypeID)
        {
            try
            {
                // This creates a fee with its items in one procedure call. The procedure's RETURN
                // code is the method's result, and on success the new TypeID is written into
                // feeInfo.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeAdd2"))
                {
                    // CheckType, SignType and CheckStatus are nullable and read with .Value. If
                    // any of them is unset, InvalidOperationException is thrown before the
                    // procedure runs and reaches the caller as ProgramException. Each value is
                    // converted to its database string by its own DBMap class.
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, feeInfo.Subject);
                    // ActualOccurTime is bound as a DateTime even though the parameter name
                    // carries a chv prefix. The DbType given here decides what is sent, not the
                    // name.
                    DbInstance.AddInParameter(dbCommand, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, feeInfo.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(feeInfo.CheckStatus.Value));
                    // FormID and EditMethod are sent as Int32 values taken directly from feeInfo.
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, feeInfo.FormID);
                    DbInstance.AddInParameter(dbCommand, "@EditMethod", DbType.Int32, feeInfo.EditMethod);
                    // The item XML goes into the same call as the header fields, so the fee and
                    // its items are handled by one procedure execution.
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemxml);
                    // orignalTypeID is passed through unchanged. The procedure receives it
                    // alongside the new fee's data.
                    DbInstance.AddInParameter(dbCommand, "@orignalTypeID", DbType.String, orignalTypeID);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, feeInfo.FeeUseTypeID);
                    // ClearHtmlAbstract, MobileDescription and DataCleaningOk are taken from
                    // feeInfo here. UpdateAbstractAndMobileDescption below writes the CRM_Fee
                    // columns with the same names directly.
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, feeInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, feeInfo.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, feeInfo.DataCleaningOk);
                    // The new fee's TypeID comes back through this String output of size 30. The
                    // size limits how much text the command reads back.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    // A ReturnValue-direction parameter captures the procedure's RETURN code. The
                    // empty source column and DataRowVersion.Current only matter when the
                    // parameter is used for DataSet updates; they have no effect on this call.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // @intDepartmentRange is always sent as 0 from this method, whatever feeInfo
                    // holds.
                    DbInstance.AddInParameter(dbCommand,"@intDepartmentRange",DbType.Int32,0);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The return code is read directly from the command's Parameters collection
                    // under the '@return' name used when it was added. Convert.ToInt32 turns a
                    // null Value into 0 and throws on DBNull.
                    int returnV = Convert.ToInt32(dbCommand.Parameters["@return"].Value);
                    // Only 0 counts as success, and only then is the output TypeID read into
                    // feeInfo. For any other code, feeInfo.TypeID is cleared to an empty string
                    // and the code is returned, so callers must test the result instead of
                    // trusting TypeID. Example: a return of 0 with output "F123" sets TypeID to
                    // "F123"; a return of 2 leaves TypeID empty and the method returns 2.
                    if (returnV == 0)
                    {
                        // The lookup name has no '@', unlike the name given when the output was
                        // added, so both must keep resolving to the same parameter if either
                        // changes. A DBNull output gives "" from ToString rather than an
                        // exception.
                        feeInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "chvTypeID").ToString();
                    }
                    else
                    {
                        feeInfo.TypeID = string.Empty;
                    }
                    return returnV;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改FEE
        /// </summary>
        /// <param name="userTypeId">用于在查询日志中实际修改人</param>
        /// <param name="feeInfo"></param>
        /// <param name="itemxml"></param>
        /// <param name="isForLog">是否用于日志记录</param>
        /// <returns></returns>
        public int UpdateFee2(string userTypeId, FeeDetail feeInfo, string itemxml, bool isForLog)
        {
            try
            {
                // This edits an existing fee identified by feeInfo.TypeID, which is bound here as
                // an input. The procedure's RETURN code is the result, and feeInfo is not
                // modified.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeEdit2"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, feeInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    // The TypeID selects the fee to change. Unlike InsertFee2, @chvTypeID is an
                    // input here, not an output.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, feeInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, feeInfo.FormID);
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemxml);
                    // The editor comes from userTypeId, not from feeInfo. isForLog is passed as a
                    // Boolean flag, and the procedure decides what to do with either.
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@isForLog", DbType.Boolean, isForLog);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, feeInfo.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, feeInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, feeInfo.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, feeInfo.DataCleaningOk);
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // @intDepartmentRange is fixed at 0, the same as in InsertFee2.
                    DbInstance.AddInParameter(dbCommand,"@intDepartmentRange",DbType.Int32,0);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Unlike InsertFee2, the return code is read through GetParameterValue with
                    // its '@' name. Convert.ToInt32 maps null to 0 and throws on DBNull, which
                    // ends as ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 合并查询

        /// <summary>
        /// 查询费用发票-费用列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll">1 正常查询 0 精确查询 2 按时间范围查询</param>
        /// <param name="calColTotal"></param>
        /// <returns></returns>
        public DataTable SelectMyFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            try
            {

                // The four optional date bounds on the caller's filter are replaced in place:
                // lower bounds go through ToMorning, upper bounds through ToLateNight. Unset
                // bounds stay null and are bound as null. Because the filter object itself
                // changes, the caller sees the adjusted values after the call returns.
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeListMine"))
                {
                    // Blank or null keywords become an empty string; any other text passes through
                    // ReplaceSqlInjectChar first. Unlike SelectCoFeeList, filter.Keywords itself
                    // is left untouched.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    // Status and ChvSignState are nullable enums. An unset value becomes an empty
                    // string and a set value its DBMap string, so the procedure never receives
                    // NULL for these two.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    // This procedure also receives the checker and signer filters as plain
                    // strings.
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    // pageIndex and pageSize go to @intPageNo and @intCount. returnAll picks the
                    // query mode described in the header, and calColTotal is passed through as a
                    // Boolean.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Boolean, calColTotal);
                    // Only the first table of the procedure's result is returned to the caller.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用发票-费用列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll">1 正常查询 0 精确查询 2 按时间范围查询</param>
        /// <param name="calColTotal"></param>
        /// <returns></returns>
        public DataTable SelectCheckFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            try
            {

                // The dates are normalized the same way as in SelectMyFeeList, again on the
                // caller's filter object.
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // Compared with the "mine" list, spCRM_FeeListMySign takes @nPageSize instead of
                // @intCount, adds @chvCreatorName and @chvOpinion, and drops @checker and @signer.
                // The names bound here must match this procedure's own parameter list.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeListMySign"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // CreatorName is sent as @chvCreatorName, a parameter the "mine" list does not
                    // receive.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    // @chvOpinion is filled from CheckActionType through CheckActionTypeDBMap, or
                    // with an empty string when the action type is unset.
                    DbInstance.AddInParameter(dbCommand, "@chvOpinion", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    // The page size is bound as @nPageSize for this procedure.
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用发票-费用列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll">1 正常查询 0 精确查询 2 按时间范围查询</param>
        /// <param name="calColTotal"></param>
        /// <returns></returns>
        public DataTable SelectFeeReceiveList(FeeSearchFilter filter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            try
            {

                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // spCRM_FeeListMyReceive receives no @chvSignState. Sign filtering instead goes
                // through @chvOpinion below, which is built from a different filter field.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeListMyReceive"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    // @chvOpinion is filled from filter.SignState through SignActionTypeDBMap.
                    // This is a separate field from the ChvSignState used by the other list
                    // methods, and unset means an empty string.
                    DbInstance.AddInParameter(dbCommand, "@chvOpinion", DbType.String, filter.SignState.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    // Paging names follow this procedure: @intPageNo for the page and @nPageSize
                    // for its size.
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有费用发票-费用列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll">1 正常查询 0 精确查询 2 按时间范围查询</param>
        /// <param name="calColTotal"></param>
        /// <returns></returns>
        public DataTable SelectAllFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            try
            {

                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // spCRM_FeeList gets the widest parameter set of the list methods. It is the only
                // list that receives filter.SortField and filter.Flag, and it also takes both
                // @checker and @signer as well as @chvCreatorName.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // SortField is passed exactly as the caller set it.
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    // Flag is bound as Int32 straight from the filter; its meaning is decided by
                    // the procedure.
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用单 分页导出用的方法
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable SelectFeeListForExport(FeeSearchFilter filter, int pageSize)
        {
            try
            {

                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // This export query sends no page number, only @PageSize. filter.FeeType is bound
                // as @Range, and how rows are split or limited is decided inside the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeListForExport"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // FeeType is bound under the parameter name @Range.
                    DbInstance.AddInParameter(dbCommand, "@Range", DbType.String, filter.FeeType);                   
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询单个费用单的明细导出数据
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataTable SelectFeeListForExport(string typeid)
        {
            try
            {
                // The query returns one row per line item of the fee. CRM_Fee is INNER JOINed to
                // CRM_FeeItem, so a fee with no items gives an empty table. Style, Sum, realDate
                // and FeeUseTypeID come from the item, not the header, so each row carries the
                // item's type, amount, date and fee user under the header's column names.
                // StyleName and FeeUseName are also looked up from the item's values.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                    SELECT 
		                a.id,
		                a.TypeID,
		                a.SerialNumber,
		                a.CreateDate,
		                a.ModifyDate,
		                a.CreatorTypeID,
		                a.Status,
		                b.FeeType AS Style,
		                b.[Money] AS [Sum],
		                a.OrderOfSign,
		                a.WayOfSendMessage,
		                a.Classification1,
		                a.Classification2,
		                a.Department,
		                a.DepartmentRange,
		                a.Subject,
		                b.RealDate AS realDate,
		                a.descriptionlen,
		                ft.[Name] AS [StyleName],
		                c.[Name] AS [Classification1Name],
		                d.Name AS CreatorName,
		                e.name as departmentName ,
	                    b.FeeUseTypeID,
                        feeuse.name as FeeUseName
	                FROM dbo.CRM_Fee AS a
	                INNER JOIN dbo.CRM_FeeItem AS b ON a.TypeID=b.FeeTypeID
	                LEFT JOIN [CRM_FeeStyle] AS ft ON b.FeeType=ft.[TypeID]
	                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
                    LEFT JOIN [CRM_Employee] AS feeuse ON b.[FeeUseTypeID] = feeuse.[TypeID]
	                LEFT JOIN [CRM_FeeClassification1] AS c ON a.[Classification1]=c.[ID]
	                LEFT JOIN [CRM_Department] e on a.department=e.typeId 
                    WHERE a.TypeID=@TypeID;
            "))
                {
                    // The fee's TypeID filters on the header table; the join then fans out to its
                    // items.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeid);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0]; 
                }
            }
            catch(CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion 

        #region 销售任务
        /// <summary>
        /// 查询出定时中机会的负责把的销售过程表的数据行
        /// </summary>
        /// <param name="strCoObjectATypeId"></param>
        /// <returns></returns>
        public DataSet GetInterunitListBySalesTaskID(string strCoObjectATypeId)
        {
            try
            {
                // The query reads every column of the sales task whose TypeID matches. The whole
                // DataSet is returned, so callers index Tables[0] themselves and must handle an
                // empty table.
                string sqlStr = @"SELECT * FROM CRM_SalesTask WHERE TypeID = @CoObjectATypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObjectATypeId", DbType.String, strCoObjectATypeId);
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 复核相关

        /// <summary>
        /// 查询下一个复核人
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public DataTable SelectNextCheck(string TypeId)
        {
            // The query picks the pending signer with the lowest ID. ISNULL maps a NULL opinion to
            // the text 'Null', so rows without an opinion match, as would a stored opinion
            // literally equal to 'Null'. Only rows whose Style is 'Signatary' count. The string is
            // built outside the try, but assigning a literal cannot throw. An empty table means no
            // signer is pending.
            string sql = "SELECT TOP 1 * FROM [CRM_FeeCoEmployee] WHERE [FeeTypeID]=@TypeId  and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeId", DbType.String, TypeId);
                    // Zero or one row comes back because of TOP 1.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 费用再上报
        /// <summary>
        /// 费用单再次复核
        /// </summary>
        /// <param name="EmployeeTypeId"></param>
        /// <param name="orignalTypeId"></param>
        /// <param name="TypeID"></param>
        public void FeeResubmit(string EmployeeTypeId, string orignalTypeId, string TypeID)
        {

            try
            {
                // This runs spCRM_FeeResubmit with the employee, the original fee id and the fee
                // id. Nothing is returned, so success shows only as the absence of an exception.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeResubmit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvorignalTypeID", DbType.String, orignalTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }


            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 应用该费用单以前，判断该费用单是否已被占用。
        /// </summary>
        /// <param name="szTypeID">操作对象Id</param>
        /// <param name="szCoObject">操作对象</param>
        /// <returns></returns>
        public bool HasHistory(string szTypeID, CrmBizObjectType szCoObject = CrmBizObjectType.Fee)
        {
            try
            {
                // The query looks for a CRM_CoObject link whose ObjectA and ObjectB are both of
                // type @CoObject. The ObjectB side must be the fee szTypeID, and the ObjectA side
                // a fee whose Status equals the database string of CheckStateType.Checking. TOP 1
                // 1 returns a single 1 when at least one such link exists and no row otherwise.
                string sql = @"
                Select top 1 1 From CRM_CoObject as a inner Join CRM_Fee as b on a.ObjectBTypeID = b.TypeID  and a.ObjectB=@CoObject
                inner join CRM_Fee c on a.ObjectATypeID=c.typeid and a.ObjectA=@CoObject
                where b.TypeID=@TypeID and c.Status=@Status";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The same mapped type string constrains both ObjectA and ObjectB. With the
                    // default argument, both ends of the link must be fees.
                    this.DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(szCoObject));
                    this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, szTypeID);
                    // The status is fixed to Checking, so links to fees in any other state are not
                    // counted.
                    this.DbInstance.AddInParameter(dbCommand, "@Status", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.Checking));
                    // ExecuteScalar returns null when the query yields no row, so the result is
                    // true exactly when a matching link exists; the 0/1 step adds nothing to that
                    // test. DBNull cannot occur because the query selects the literal 1.
                    return (this.DbInstance.ExecuteScalar(dbCommand) == null ? 0 : 1) != 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用单总数
        /// </summary>
        /// <returns></returns>
        public int SelectFeeTotal()
        {
            try
            {
                // COUNT(*) always produces one row, so ExecuteScalar returns a number even when
                // CRM_Fee is empty, and the method returns 0 in that case.
                string sql = @"select count(*) from CRM_Fee";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Convert.ToInt32 turns the scalar COUNT result into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 费用统计
        /// <summary>
        /// 费用统计/费用类型统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeTypeData(FeeSearchFilter filter)
        {
            try
            {
                // The four date bounds are normalized in place, the same as in the list methods,
                // before the type statistics procedure runs.
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The statistics procedures take @creator, @checker, @signer, @post and @post2
                // instead of paging parameters. All five come straight from the filter;
                // CreatorName is the value sent as @creator.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeTypeStatistic"))
                {
                    // Keyword handling matches the list methods: blank becomes empty, and other
                    // text is passed through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    // Post and Post2 are sent as plain strings, the same field names that
                    // InsertFeeTypeSet stores.
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用统计设置插入
        /// </summary>
        /// <param name="checker"></param>
        /// <param name="signer"></param>
        /// <param name="post"></param>
        /// <param name="post2"></param>
        public void InsertFeeTypeSet(string checker, string signer, string post, string post2)
        {
            try
            {
                // The statement replaces the whole settings table: all rows are deleted, then one
                // row is inserted, so after success CRM_FeeStaticSet holds just that row. The
                // INSERT has no column list, so the four values fill the table's columns by
                // position, and the column layout of CRM_FeeStaticSet must match this order.
                string sql = "delete from CRM_FeeStaticSet; insert into CRM_FeeStaticSet values(@checker,@signer,@post,@post2)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // A null argument is stored as an empty string, so none of the four columns
                    // receives NULL from this method.
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, checker ?? string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, signer ?? string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, post ?? string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, post2 ?? string.Empty);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用统计设置
        /// </summary>
        /// <returns></returns>
        public DataSet SelectFeeTypeSet()
        {
            try
            {
                // The procedure's whole DataSet is returned, not a single table.
                // SelectFeeTypeSetTable below reads CRM_FeeStaticSet directly instead.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GetFeeStatisticsSet"))
                {
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询费用统计设置表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectFeeTypeSetTable()
        {
            try
            {
                // This reads the table written by InsertFeeTypeSet: one row once settings have
                // been saved, none before.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select * from CRM_FeeStaticSet"))
                {
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用统计/费用部门统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeedepartmentData(FeeSearchFilter filter)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The department statistics use the same parameter set as SelectFeeTypeData, plus
                // @IsAllDepartment.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeDepartmentStatistic"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    // IsAllDepartment is passed as a Boolean flag from the filter.
                    DbInstance.AddInParameter(dbCommand, "@IsAllDepartment", DbType.Boolean, filter.IsAllDepartment);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用统计/费用员工统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeData(FeeSearchFilter filter)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The employee statistics bind the same parameters as SelectFeeTypeData; only the
                // procedure differs.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeEmployeeStatistic"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用统计/费用往来统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectThreadData(FeeSearchFilter filter)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The thread statistics add @dateUnit, taken from filter.DateUnit as an Int32, to
                // the shared statistics parameters. How that value is used is decided by the
                // procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeThreadStatistic"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    // DateUnit is the only parameter here not shared with the other statistics
                    // methods.
                    DbInstance.AddInParameter(dbCommand, "@dateUnit", DbType.Int32, filter.DateUnit);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单位费用分析
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeInterunitAnalysis(FeeSearchFilter filter)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The interunit analysis uses a smaller parameter set. Paging comes from
                // filter.PageIndex and filter.PageSize rather than from arguments, and a
                // TotalCount output is written back into filter.TotalCount.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeInterunitAnalysis"))
                {
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    // The value sent as @InterunitTypeId is filter.InterunitName, and the next
                    // line sends filter.CreatorName as @CreateTypeId. Elsewhere in this class,
                    // these same fields feed @chvInterunitName and @creator.
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@CreateTypeId", DbType.String, filter.CreatorName);
                    // IsFeeTypeSum is sent as a Boolean; it is the only flag of its kind in this
                    // class.
                    DbInstance.AddInParameter(dbCommand, "@IsFeeTypeSum", DbType.Boolean, filter.IsFeeTypeSum);
                    DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", DbType.Int32, 4);
                    System.Data.DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Convert.ToInt32 turns a null output into 0 and throws on DBNull, which ends
                    // as ProgramException. The count is stored on the caller's filter.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单位费用分析明细
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeInterunitAnalysisDetail(FeeSearchFilter filter)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The detail procedure adds @Style and drops the amount bounds and @IsFeeTypeSum.
                // Paging and the TotalCount output otherwise work as in
                // SelectFeeInterunitAnalysis.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeInterunitAnalysisDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@CreateTypeId", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", DbType.Int32, 4);
                    System.Data.DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total count is written into filter.TotalCount the same way as in the
                    // analysis method above.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 费用统计详情

        /// <summary>
        /// 费用类型统计详情
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public DataTable SelectFeeTypeDetailData(FeeSearchFilter filter, int pageSize, int pageIndex)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // This binds the shared statistics parameters plus paging. pageIndex and pageSize
                // come from the method arguments, not from filter.PageIndex/PageSize; note that
                // the argument order puts pageSize first.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeTypeDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    // The page number goes to @intPageNo and the size to @pageSize.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用部门统计详情
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public DataTable SelectFeeDepDetaildata(FeeSearchFilter filter, int pageSize, int pageIndex)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // This method sends both @IsAllDepartment and @IsSelectDeptment, and it is the
                // only method here that sends the second one.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeDepartmentDetails"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@IsAllDepartment", DbType.Boolean, filter.IsAllDepartment);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    // IsSelectDeptment is taken from the filter as a Boolean.
                    DbInstance.AddInParameter(dbCommand, "@IsSelectDeptment", DbType.Boolean, filter.IsSelectDeptment);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用员工统计详情
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public DataTable SelectFeeEmployeeDetail(FeeSearchFilter filter, int pageSize, int pageIndex)
        {
            try
            {
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                // The employee detail procedure takes the same parameters as
                // SelectFeeTypeDetailData, with paging from the arguments.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeEmployeeDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(dbCommand, "@creator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@checker", DbType.String, filter.Checker);
                    DbInstance.AddInParameter(dbCommand, "@signer", DbType.String, filter.Signer);
                    DbInstance.AddInParameter(dbCommand, "@post", DbType.String, filter.Post);
                    DbInstance.AddInParameter(dbCommand, "@post2", DbType.String, filter.Post2);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion  

        #region 应收应付中加载多个复核人流程验证
        /// <summary>
        /// 执行费用单复核验证流程
        /// </summary>
        /// <param name="typeId"></param>
        public DataSet SelectFeeCheckBeforeValidation(string typeId)
        {
            try
            {
                // Every table the validation procedure produces is returned, because the caller
                // receives the whole DataSet.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeCheckBeforeValidation"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 费用统计全新
        /// <summary>
        /// 费用统计界面的查询方法
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeStatisticsData(FeeStatisticsFilter filter)
        {
            try
            {
                // FeeStatisticsFilter has its own date fields. The creation and actual-date bounds
                // are replaced in place through ToMorning/ToLateNight, the same as with
                // FeeSearchFilter.
                if (filter.CreateDateStart.HasValue)
                {
                    filter.CreateDateStart = filter.CreateDateStart.Value.ToMorning();
                }
                if (filter.CreateDateEnd.HasValue)
                {
                    filter.CreateDateEnd = filter.CreateDateEnd.Value.ToLateNight();
                }
                if (filter.RealDateStart.HasValue)
                {
                    filter.RealDateStart = filter.RealDateStart.Value.ToMorning();
                }
                if (filter.RealDateEnd.HasValue)
                {
                    filter.RealDateEnd = filter.RealDateEnd.Value.ToLateNight();
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeStatisticsData"))
                {
                    DbInstance.AddInParameter(dbCommand, "CreateDateStart", DbType.DateTime, filter.CreateDateStart);
                    DbInstance.AddInParameter(dbCommand, "CreateDateEnd", DbType.DateTime, filter.CreateDateEnd);
                    DbInstance.AddInParameter(dbCommand, "RealDateStart", DbType.DateTime, filter.RealDateStart);
                    DbInstance.AddInParameter(dbCommand, "RealDateEnd", DbType.DateTime, filter.RealDateEnd);
                    // AssociatedObjectType is sent as an Int32 and the other filter values as
                    // strings. CurrUserTypeID is bound as chvEmployeeTypeID.
                    DbInstance.AddInParameter(dbCommand, "AssociatedObjectType", DbType.Int32, filter.AssociatedObjectType);
                    DbInstance.AddInParameter(dbCommand, "FeeType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(dbCommand, "CreateTypeID", DbType.String, filter.CreateTypeID);
                    DbInstance.AddInParameter(dbCommand, "FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "Department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "AssociatedCustomer", DbType.String, filter.AssociatedCustomer);
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
                    // CountTypeList travels as a single string; its format is defined by the
                    // procedure.
                    DbInstance.AddInParameter(dbCommand, "CountTypeList", DbType.String, filter.CountTypeList);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 费用统计界面的查询方法--收支详情
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectFeeStatisticsDetailData(FeeStatisticsFilter filter)
        {
            try
            {
                if (filter.CreateDateStart.HasValue)
                {
                    filter.CreateDateStart = filter.CreateDateStart.Value.ToMorning();
                }
                if (filter.CreateDateEnd.HasValue)
                {
                    filter.CreateDateEnd = filter.CreateDateEnd.Value.ToLateNight();
                }
                if (filter.RealDateStart.HasValue)
                {
                    filter.RealDateStart = filter.RealDateStart.Value.ToMorning();
                }
                if (filter.RealDateEnd.HasValue)
                {
                    filter.RealDateEnd = filter.RealDateEnd.Value.ToLateNight();
                }
                // This takes the same filter parameters as SelectFeeStatisticsData but calls
                // spCRM_FeeStatisticsReversionData, and it sends WhereSql in place of
                // CountTypeList.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FeeStatisticsReversionData"))
                {
                    DbInstance.AddInParameter(dbCommand, "CreateDateStart", DbType.DateTime, filter.CreateDateStart);
                    DbInstance.AddInParameter(dbCommand, "CreateDateEnd", DbType.DateTime, filter.CreateDateEnd);
                    DbInstance.AddInParameter(dbCommand, "RealDateStart", DbType.DateTime, filter.RealDateStart);
                    DbInstance.AddInParameter(dbCommand, "RealDateEnd", DbType.DateTime, filter.RealDateEnd);
                    DbInstance.AddInParameter(dbCommand, "AssociatedObjectType", DbType.Int32, filter.AssociatedObjectType);
                    DbInstance.AddInParameter(dbCommand, "FeeType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(dbCommand, "CreateTypeID", DbType.String, filter.CreateTypeID);
                    DbInstance.AddInParameter(dbCommand, "FeeUseTypeID", DbType.String, filter.FeeUseTypeID);
                    DbInstance.AddInParameter(dbCommand, "Department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "AssociatedCustomer", DbType.String, filter.AssociatedCustomer);
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
                    // WhereSql is bound as an ordinary string parameter; how it is applied is up
                    // to the procedure.
                    DbInstance.AddInParameter(dbCommand, "whereSql", DbType.String, filter.WhereSql);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改费用单Abstract信息(Token)
        /// <summary>
        /// 更新描述摘要
        /// </summary>
        public void UpdateAbstractAndMobileDescption(FeeDetail topic)
        {
            try
            {
                // The statement rewrites the three cleaned-text columns of the fee whose TypeID
                // matches topic.TypeID. ExecuteNonQuery's row count is ignored, so an unknown
                // TypeID changes nothing and raises no error.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("update CRM_Fee set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, topic.MobileDescription);
                    // DataCleaningOk is always written as true, whatever topic.DataCleaningOk
                    // holds.
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, true);
                    // topic.TypeID picks the row; the other fields of topic are not written.
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

    }
}
