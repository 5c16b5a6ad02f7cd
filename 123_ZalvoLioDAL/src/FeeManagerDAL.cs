/*
 * Reads and writes expense (fee) data: each public method builds one command against the CRM_Fee
 * family of tables (CRM_Fee, CRM_FeeItem, CRM_FeeCoEmployee, CRM_FeeRecord, CRM_FeePostil), either
 * as inline parameterized SQL or as a stored procedure call. Each command runs through the
 * inherited DbInstance and returns a DataTable, a DataSet, a scalar, an output value or a return
 * code. The class keeps no fields of its own; the shared inputs are DbInstance, CurrentUserInfo
 * and Logger from the base class. The insert methods write the generated TypeID back onto the
 * FeeDetail, and that TypeID is the key the detail, item, record, comment and delete methods
 * filter on. Every method maps failures the same way, logging database and unexpected errors
 * before rethrowing them as ProgramException.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 费用模块数据访问类。
    /// </summary>
    public class FeeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 不带参数的构造方法。
        /// </summary>
        public FeeManagerDAL()
        {
        }


        /// <summary>
        /// 取报销附表列表。
        /// </summary>
        /// <param name="filter">附表搜索过滤器。</param>
        /// <param name="pageIndex">要获取第几页的数据(-1-为取所有数据)。</param>
        /// <param name="pageSize">每页显示记录数。</param>
        /// <param name="sortStr">排序字符串。</param>
        /// <param name="RowCount">返回记录总数。</param>
        /// <returns>报销附表列表。</returns>
        public DataTable SelectCoFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, out int RowCount)
        {
            // Pages through the fee rows linked to the object named by filter.CoObjectType and
            // filter.CoObjectTypeId. The filter is first normalised, then sent to
            // spCRM_CoFeeAddList together with the signed-in user's TypeID, and the total count
            // comes back through the @RowCount output parameter.
            try
            {
                // This makes sure the value handed to ReplaceSqlInjectChar and then to
                // @chvKeywords is never null. A whitespace-only search such as "  " reaches the
                // procedure as an empty string.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }

                // The comma-separated list is rewritten into a quoted SQL list: each piece has its
                // single quotes doubled and is wrapped in quotes, so "A1,B'2" becomes 'A1','B''2'.
                // Pieces are not trimmed, so "A1, B2" yields 'A1',' B2'. The filter object is
                // changed in place, so passing the same filter again would quote the already
                // quoted text a second time.
                if (!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    filter.excelueds = string.Join(",", filter.excelueds.Split(',').Select(str => { return "'" + str.Replace("'", "''") + "'"; }));
                }


                // The using block disposes the command once the method leaves it, so both the
                // table read and the output parameter read must stay inside the block.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoFeeAddList"))
                {
                    // The object type enum is translated to its database string through
                    // CrmBizObjectTypeDBMap; the object id is passed as given.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    // The signed-in user's TypeID comes from the base class. If CurrentUserInfo is
                    // null, the NullReferenceException is caught by the general handler below and
                    // surfaces as a ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    // The date bounds are passed as they stand. Unlike the filtered list methods
                    // further down, this method does not run them through ToMorning or ToLateNight
                    // first.
                    DbInstance.AddInParameter(cmd, "@StartCreateDate", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@EndCreateDate", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@CreatorName", DbType.String, filter.CreatorName);
                    // Receives the quoted list built above, or the caller's value unchanged when
                    // it was null, empty or whitespace.
                    DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.excelueds);

                    // pageIndex, pageSize and sortStr are not checked here; whatever the caller
                    // sends, including zero or negative values, reaches the procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);

                    // The size of 4 matches the four bytes of an Int32. An output parameter is
                    // only filled once the command has run, which is why it is read after
                    // ExecuteDataSet.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);

                    // Only the first result table is returned; any further result sets are
                    // dropped. If the procedure returns no table at all, Tables[0] throws, and
                    // that error is wrapped like any other unexpected failure.
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // RowCount is read only when the returned page has rows. If the procedure
                    // returns an empty page, for example one past the last page, RowCount is
                    // reported as 0 even when matching rows exist elsewhere.
                    if (result != null && result.Rows.Count > 0)
                    {
                        // The cast assumes the procedure assigns @RowCount. An output left
                        // unassigned comes back as DBNull, the cast then fails, and the general
                        // handler wraps the failure.
                        RowCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    }
                    else
                    {
                        // This assignment is needed because an out parameter must be assigned on
                        // every path that returns normally.
                        RowCount = 0;
                    }

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // Application exceptions pass through untouched. Catch clauses are tried in order,
                // so this clause must stay ahead of the general Exception handler; otherwise these
                // exceptions would be logged and rewrapped.
                throw;
            }
            catch (DbException tde)
            {
                // Database errors are logged with the localized data-access message followed by
                // the full exception text. They are then rethrown as a ProgramException built from
                // the message and -1, so database and unexpected failures reach callers as the
                // same exception type.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure ends here with the unknown-error message. This includes
                // InvalidOperationException from reading .Value of an empty nullable, and a failed
                // cast of an output parameter.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取报销附表列表。
        /// </summary>
        /// <param name="mainObjectType">主记录类型。</param>
        /// <param name="mainObjectId">主记录ID。</param>
        /// <param name="maxCount">要取出的记录数。</param>
        /// <param name="pageIndex">当前分页号.</param>
        /// <param name="pageSize">每页的记录数.</param>
        /// <returns>报销附表列表。</returns>
        public DataTable SelectCoFeeList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            // This overload lists fee links for one main record. spCRM_CoObjectListTop is asked
            // for objects related to mainObjectType and mainObjectId, limited by maxCount, and no
            // total count is returned.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    // ObjectB is fixed to Fee, so this overload can only return fee links,
                    // whatever the type of the main record.
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Fee));
                    // maxCount and the optional paging arguments (defaults -1 and 30) are all
                    // forwarded; how they combine is left to the procedure.
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    // Returning from inside the using block still disposes the command. The
                    // DataTable stays usable because it was filled and disconnected before
                    // disposal.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 报销费用详情。
        /// </summary>
        /// <param name="typeId">记录费用TypeId。</param>
        /// <returns>报销费用信息。</returns>
        public DataTable SelectFeeDetails(string typeId)
        {
            // Loads one fee header by TypeID, together with display names for its style, creator,
            // first-level classification and department.
            try
            {
                // Every join is a LEFT JOIN, so a fee whose creator, style, classification or
                // department row is missing still comes back, with the matching name column null.
                // No match on TypeID gives an empty table, not an exception. If several CRM_Fee
                // rows share the TypeID, each one is returned.
                string strSql = @"SELECT a.*,b.[Name] AS [StyleName],d.[Name] AS [CreatorName] ,e.[Name] AS [Classification1Name] ,f.[Name] AS [DepartmentName]
	                                FROM [CRM_Fee] AS a
	                                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
	                                LEFT JOIN [CRM_FeeStyle] AS b ON a.[Style] = b.[TypeID]
	                                LEFT JOIN [CRM_FeeClassification1] AS e ON a.[Classification1]=e.[ID]
	                                LEFT JOIN [CRM_Department] AS f ON a.[Department]=f.[TypeID]
	                                WHERE a.TypeID = @TypeID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The id is bound as a parameter rather than pasted into the SQL text, so
                    // quotes inside it need no escaping.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // The command holds a single SELECT, so the first table of the DataSet is the
                    // whole result.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据登录人获取最近一条报销费用详情
        /// </summary>
        /// <param name="currentTypeId"></param>
        /// <returns></returns>
        public DataTable SelectFeeDetailOfMyLast(string currentTypeId)
        {
            // Uses the same select as SelectFeeDetails, but the fee is chosen by its creator: the
            // subquery takes the TypeID of that creator's fee with the highest ID.
            try
            {
                // The choice follows the ID column, not CreateDate or RealDate. For example, if
                // the creator's fees have IDs 7 and 12, the one with ID 12 is picked. If the
                // creator has no fees, the subquery yields NULL, the equality matches nothing and
                // the table is empty.
                string strSql = @"SELECT a.*,b.[Name] AS [StyleName],d.[Name] AS [CreatorName] ,e.[Name] AS [Classification1Name] ,f.[Name] AS [DepartmentName]
	                                FROM [CRM_Fee] AS a
	                                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
	                                LEFT JOIN [CRM_FeeStyle] AS b ON a.[Style] = b.[TypeID]
	                                LEFT JOIN [CRM_FeeClassification1] AS e ON a.[Classification1]=e.[ID]
	                                LEFT JOIN [CRM_Department] AS f ON a.[Department]=f.[TypeID]
	                                WHERE a.TypeID = (select top 1 TypeID from CRM_Fee where CreatorTypeID=@CreatorTypeID order by ID desc)";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // currentTypeId is compared with CreatorTypeID, so it must be an employee
                    // TypeID, not a fee TypeID.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, currentTypeId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 报销费用明细列表。
        /// </summary>
        /// <param name="feeTypeId">记录费用TypeId。</param>
        /// <returns>报销费用明细。</returns>
        public DataTable SelectFeeItems(string feeTypeId)
        {
            // Returns the line items whose FeeTypeID equals the given fee TypeID, the same key
            // SelectFeeDetails matches on CRM_Fee.TypeID.
            try
            {
                // FeeTypeID ties each item to its parent fee, and FeeType ties it to CRM_FeeStyle.
                // The LEFT JOIN keeps items whose style has no row, with FeeTypeName null. There
                // is no ORDER BY, so row order is whatever the server returns.
                string strSql = @"SELECT  a.ID ,
                                    a.FeeTypeID ,
                                    a.FeeType ,
                                    a.SourceBillType ,
                                    a.SourceBillTypeID ,
                                    a.[Money] ,
                                    a.RealDate,
                                    a.Remark,
                                    b.Name AS FeeTypeName
                            FROM    dbo.CRM_FeeItem AS a
                            LEFT JOIN dbo.CRM_FeeStyle AS b ON a.FeeType=b.TypeID WHERE a.FeeTypeID=@FeeTypeID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@FeeTypeID", DbType.String, feeTypeId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 批注记录插入。
        /// </summary>
        /// <param name="record">批注记录。</param>
        public void InsertFeeRecord(FeeProgressRecordInfo record)
        {
            // Adds one progress record for a fee through spCRM_FeeRecordAdd and writes the
            // generated id back onto the record object.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeRecordAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@CoFeeTypeID", DbType.String, record.CoFeeTypeID);
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, record.Description);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, record.CreatorTypeID);
                    // This output parameter carries the generated id and is sized for an Int32; it
                    // can only be read after ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(cmd, "@Id", DbType.Int32, 4);

                    // The affected-row count returned by ExecuteNonQuery is not used; success is
                    // judged only by the absence of an exception.
                    DbInstance.ExecuteNonQuery(cmd);
                    // The caller's record is updated in place, so after this call record.ID holds
                    // the id the procedure produced.
                    record.ID = (int)DbInstance.GetParameterValue(cmd, "@Id");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 费用批注记录插入。
        /// </summary>
        /// <param name="commentInfo">批注记录。</param>
        public void InsertFeeComment(CommentInfo commentInfo)
        {
            // Adds a comment (postil) to a fee through spCRM_FeePostilAdd. Unlike InsertFeeRecord,
            // no id comes back, so the caller's object is left unchanged.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeePostilAdd"))
                {
                    // commentInfo.TypeID is sent as the fee's TypeID, not as an id of the comment
                    // itself; Content is sent as the description.
                    DbInstance.AddInParameter(cmd, "@CoFeeTypeID", DbType.String, commentInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, commentInfo.Content);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, commentInfo.CreatorTypeID);


                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 批注记录列表。
        /// </summary>
        /// <param name="feeTypeId">报销费用typeid。</param>
        /// <returns>批注记录列表。</returns>
        public DataTable SelectFeeRecord(string feeTypeId)
        {
            // Reads the progress records of one fee, newest first by CreateDate.
            try
            {
                // This is an inner JOIN with CRM_Employee, so a record whose creator has no
                // employee row is left out entirely; SelectCommentList below uses a LEFT JOIN and
                // keeps such rows. The creator's name comes back as the column Name.
                string strSql = @"SELECT A.*,B.Name FROM [CRM_FeeRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.CoFeeTypeID = @TypeID ORDER BY a.CreateDate DESC";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, feeTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 费用批注记录列表。
        /// </summary>
        /// <param name="feeTypeId">报销费用typeid。</param>
        /// <returns>费用批注记录列表。</returns>
        public DataTable SelectCommentList(string feeTypeId)
        {
            // Reads the comments of one fee, newest first, adding the creator's name as
            // CreatorName and the creator's Duty column.
            try
            {
                // The LEFT JOIN keeps comments whose creator is missing from CRM_Employee, with
                // CreatorName and Duty null. Rows with an equal createdate have no defined order
                // among themselves.
                string strSql = @"SELECT a.*,b.[Name] AS CreatorName,b.[Duty] FROM CRM_FeePostil AS a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID WHERE a.CoFeeTypeID = @TypeID order by a.createdate desc";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, feeTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除费用批注记录信息。
        /// </summary>
        /// <param name="id">批注编号。</param>
        public void DeleteComment(int id)
        {
            // Deletes a single comment by its integer ID, the ID column that SelectCommentList
            // returns through a.*.
            try
            {
                // The statement filters on ID alone; an ID with no matching row deletes nothing
                // and raises no error.
                string strSql = @"DELETE FROM CRM_FeePostil WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);

                    // The affected-row count is discarded, so a caller cannot tell a deleted
                    // comment from one that did not exist.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除报销费用信息。
        /// </summary>
        /// <param name="typeId">报销费用typeid。</param>
        public void DeleteFee(string typeId)
        {
            // Removes a fee and every row keyed to its TypeID with five DELETE statements sent as
            // one command.
            try
            {
                StringBuilder sql = new StringBuilder();
                // The header row is deleted first, then the item, co-employee, progress record and
                // comment rows. A fee with no items or comments still succeeds, because each empty
                // delete simply affects zero rows.
                sql.Append("DELETE FROM CRM_Fee WHERE TypeID=@TypeId;");
                sql.Append("DELETE FROM CRM_FeeItem WHERE FeeTypeID=@TypeId;");
                sql.Append("DELETE FROM CRM_FeeCoEmployee WHERE FeeTypeID=@TypeId;");
                sql.Append("DELETE FROM CRM_FeeRecord WHERE CoFeeTypeID=@TypeId;");
                sql.Append("DELETE FROM CRM_FeePostil WHERE CoFeeTypeID=@TypeId;");

                // 此处调用方法必须是准备SQL的方法。
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {

                    // A single parameter value serves all five occurrences of @TypeId in the
                    // batch.
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, typeId);
                    // All five statements run in one ExecuteNonQuery call; the combined row count
                    // is ignored.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 记录报销费用信息。
        /// </summary>
        /// <param name="feeInfo">报销费用对象。</param>
        /// <returns>返回值。</returns>
        public string InsertFee(ref FeeDetail feeInfo)
        {
            // Creates a fee header through spCRM_FeeAdd. The procedure's return code decides
            // whether the new TypeID is copied onto feeInfo, and the code itself is returned as a
            // string.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@numSum", DbType.Decimal, feeInfo.Amount);
                    // CheckType, SignType and CheckStatus are nullable and read through .Value, so
                    // each must be set before the call. An empty one throws
                    // InvalidOperationException, which the general handler turns into a
                    // ProgramException before anything reaches the database.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, feeInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, feeInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(feeInfo.CheckStatus.Value));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, feeInfo.StyleID);
                    DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, feeInfo.FormID);
                    // The TypeID of the new fee comes back through this output parameter, with 30
                    // characters reserved for it.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    // The ReturnValue direction captures the integer the procedure returns;
                    // ToString below turns it into the text that is compared and returned.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);// 返回值
                    // DepartmentRange is always sent as 0; nothing on feeInfo affects it.
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(cmd);
                    // The return value is only available after ExecuteNonQuery has finished, so it
                    // is read here and not earlier.
                    string result = cmd.Parameters["@return"].Value.ToString();

                    // Only the return code "0" counts as success. For example, a return of 0
                    // copies the new id into feeInfo.TypeID, while any other code, such as 1,
                    // leaves TypeID empty; the caller must inspect the returned code to tell the
                    // cases apart.
                    if (result == "0")
                    {
                        // ToString on the output value gives the id text; a DBNull output would
                        // become an empty string.
                        feeInfo.TypeID = DbInstance.GetParameterValue(cmd, "chvTypeID").ToString();
                    }
                    else
                    {
                        // Clearing TypeID on failure means a value left on the object by an
                        // earlier call cannot be mistaken for a newly created fee.
                        feeInfo.TypeID = string.Empty;
                    }

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }



        /// <summary>
        /// 检查报销费用附件信息
        /// </summary>
        /// <param name="feeid">报销ID</param>
        /// <param name="itemxml">明细XML</param>
        /// <returns></returns>
        public System.Data.DataTable GetFeeItemCheckInfo(string feeid, string itemxml)
        {
            // Sends a fee id and its items, as one XML string, to spCRM_CheckFeeItems and returns
            // the first result table. Nothing is written here, and what the returned rows mean is
            // defined by the procedure.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CheckFeeItems"))
                {
                    DbInstance.AddInParameter(cmd, "@FeeTypeID", DbType.String, feeid);
                    // The XML travels as a plain string parameter; giving it the shape the
                    // procedure reads is up to the caller.
                    DbInstance.AddInParameter(cmd, "@ItemsXML", DbType.String, itemxml);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 插入报销费用和报销费用明细
        /// </summary>
        /// <param name="feeInfo">报销费用对象。</param>
        /// <param name="itemxml">报销费用项目集合XML</param>
        /// <returns>返回值。</returns>
        public string InsertFee2(FeeDetail feeInfo, string itemxml)
        {
            // Creates a fee header and its line items in one call to spCRM_FeeAdd2, passing the
            // items as XML; the return code is handled as in InsertFee.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeAdd2"))
                {
                    // Compared with InsertFee, @numSum and @chvStyle are not sent, while
                    // @EditMethod and @ItemsXML are, so feeInfo.Amount and feeInfo.StyleID have no
                    // effect here.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, feeInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, feeInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(feeInfo.CheckStatus.Value));
                    DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, feeInfo.FormID);
                    // EditMethod is forwarded as an Int32; what its values select is left to the
                    // procedure.
                    DbInstance.AddInParameter(cmd, "@EditMethod", DbType.Int32, feeInfo.EditMethod);

                    DbInstance.AddInParameter(cmd, "@ItemsXML", DbType.String, itemxml);
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);// 返回值
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(cmd);
                    string result = cmd.Parameters["@return"].Value.ToString();

                    // As in InsertFee, a "0" return copies the output id into feeInfo.TypeID, and
                    // any other code clears it.
                    if (result == "0")
                    {
                        feeInfo.TypeID = DbInstance.GetParameterValue(cmd, "chvTypeID").ToString();
                    }
                    else
                    {
                        feeInfo.TypeID = string.Empty;
                    }

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }


        /// <summary>
        /// 修改报销费用信息。
        /// </summary>
        /// <param name="feeInfo">报销费用。</param>
        /// <returns>返回值。</returns>
        public string UpdateFee(FeeDetail feeInfo)
        {
            // Updates an existing fee header through spCRM_FeeEdit. The fee is identified by
            // feeInfo.TypeID, and the procedure's return code is handed back without being
            // interpreted.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@numSum", DbType.Decimal, feeInfo.Amount);
                    // The same nullable enum fields as in InsertFee must be set here. CheckStatus
                    // and CreatorTypeID are not sent, so this call cannot change them.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, feeInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, feeInfo.StyleID);
                    // Here @chvTypeID is an input naming the fee to edit, whereas the insert
                    // methods declare it as an output.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, feeInfo.TypeID);
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);// 返回值
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(cmd);
                    // The return value is converted to a string and returned unread; callers
                    // decide what a non-zero code means.
                    return cmd.Parameters["@return"].Value.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 修改报销费用信息。
        /// </summary>
        /// <param name="feeInfo">报销费用。</param>
        /// <param name="itemxml">报销费用项目集合XML</param>
        /// <returns>返回值。</returns>
        public string UpdateFee2(FeeDetail feeInfo, string itemxml)
        {
            // XML variant of UpdateFee: spCRM_FeeEdit2 receives the header fields and the full
            // item list in one call.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeEdit2"))
                {
                    // Like InsertFee2, this method sends no @numSum or @chvStyle, so Amount and
                    // StyleID on feeInfo are not used; unlike UpdateFee, it takes the items as
                    // @ItemsXML.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(feeInfo.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(feeInfo.SignType.Value));
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, feeInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, feeInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, feeInfo.Department);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, feeInfo.Description);
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, feeInfo.DescriptionLen);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, feeInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvRealDate", DbType.DateTime, feeInfo.ActualOccurTime);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, feeInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, feeInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@ItemsXML", DbType.String, itemxml);

                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);// 返回值
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(cmd);
                    // No output id is declared because the TypeID is already known; only the
                    // return code comes back.
                    return cmd.Parameters["@return"].Value.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 费用列表-1.1我的费用列表。
        /// </summary>
        /// <param name="searchFilter">费用搜索过滤器。</param>
        /// <param name="pageIndex">当前分页编号。</param>
        /// <param name="pageSize">每页显示记录数。</param>
        /// <param name="returnAll">是否返回所有记录 1 - 表示全部返回 0 - 表示按分页返回。</param>
        /// <param name="calColTotal">是否计算列求和标志</param>
        /// <returns>我的费用列表。</returns>
        public DataTable SelectMyFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            // Runs spCRM_FeeListMine with the search filter, the paging values and the
            // column-total flag, and returns its first table.
            try
            {
                // 处理本地时间偏移
                if (searchFilter.RealDateLowerLimit.HasValue)
                {
                    // Each bound that has a value is replaced in place: lower bounds by the
                    // ToMorning result and upper bounds by the ToLateNight result, so the caller's
                    // filter keeps the adjusted values afterwards. HasValue is checked first
                    // because .Value on an empty nullable throws.
                    searchFilter.RealDateLowerLimit = searchFilter.RealDateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.RealDateUpperLimit.HasValue)
                {
                    searchFilter.RealDateUpperLimit = searchFilter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (searchFilter.DateLowerLimit.HasValue)
                {
                    searchFilter.DateLowerLimit = searchFilter.DateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.DateUpperLimit.HasValue)
                {
                    searchFilter.DateUpperLimit = searchFilter.DateUpperLimit.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeListMine"))
                {
                    // Keywords go through unchanged here, without the empty-string default and
                    // ReplaceSqlInjectChar step used by SelectCoFeeList.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, searchFilter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, searchFilter.MaxAmount);
                    // Enum filters that are not set are sent as empty strings, so the procedure
                    // sees "" rather than NULL for no status and no sign state.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, searchFilter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, searchFilter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, searchFilter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, searchFilter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, searchFilter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, searchFilter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, searchFilter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, searchFilter.InterunitName);

                    // The page size parameter is named @intCount here but @nPageSize in the
                    // signing and receiving lists, so names must be kept per procedure when
                    // editing.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    // calColTotal travels as DbType.Boolean, while returnAll stays an Int32 flag.
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Boolean, calColTotal);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 费用列表-2.2我的费用列表。
        /// </summary>
        /// <param name="searchFilter">搜索过滤器</param>
        /// <param name="pageIndex">当前页码.</param>
        /// <param name="pageSize">返回记录条数.</param>
        /// <param name="returnAll">是否返回所有记录 1 - 表示全部返回 0 - 表示按分页返回。</param>
        /// <param name="calColTotal">是否计算列求和标志</param>
        /// <returns>我的费用列表。</returns>
        public DataTable SelectCheckFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            // Uses the same date handling and enum mapping as SelectMyFeeList, run against
            // spCRM_FeeListMySign.
            try
            {
                // 处理本地时间偏移
                if (searchFilter.RealDateLowerLimit.HasValue)
                {
                    searchFilter.RealDateLowerLimit = searchFilter.RealDateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.RealDateUpperLimit.HasValue)
                {
                    searchFilter.RealDateUpperLimit = searchFilter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (searchFilter.DateLowerLimit.HasValue)
                {
                    searchFilter.DateLowerLimit = searchFilter.DateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.DateUpperLimit.HasValue)
                {
                    searchFilter.DateUpperLimit = searchFilter.DateUpperLimit.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeListMySign"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, searchFilter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, searchFilter.MaxAmount);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, searchFilter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, searchFilter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, searchFilter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, searchFilter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, searchFilter.EmployeeTypeID);
                    // Unlike SelectMyFeeList, this procedure also receives the creator name
                    // filter.
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, searchFilter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, searchFilter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, searchFilter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, searchFilter.InterunitName);
                    // The opinion filter is mapped from CheckActionType through
                    // CheckActionTypeDBMap, with an empty string when it is not set.
                    DbInstance.AddInParameter(cmd, "@chvOpinion", DbType.String, searchFilter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(searchFilter.CheckActionType.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    // For this procedure the page size is bound as @nPageSize.
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 费用列表-2.3我的费用列表。
        /// </summary>
        /// <param name="searchFilter">搜索过滤器</param>
        /// <param name="pageIndex">当前页码.</param>
        /// <param name="pageSize">返回记录条数.</param>
        /// <param name="returnAll">是否返回所有记录 1 - 表示全部返回 0 - 表示按分页返回。</param>
        /// <param name="calColTotal">是否计算列求和标志</param>
        /// <returns>我的费用列表。</returns>
        public DataTable SelectFeeReceiveList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            // Uses the same date handling again, this time for spCRM_FeeListMyReceive.
            try
            {
                // 处理本地时间偏移
                if (searchFilter.RealDateLowerLimit.HasValue)
                {
                    searchFilter.RealDateLowerLimit = searchFilter.RealDateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.RealDateUpperLimit.HasValue)
                {
                    searchFilter.RealDateUpperLimit = searchFilter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (searchFilter.DateLowerLimit.HasValue)
                {
                    searchFilter.DateLowerLimit = searchFilter.DateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.DateUpperLimit.HasValue)
                {
                    searchFilter.DateUpperLimit = searchFilter.DateUpperLimit.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeListMyReceive"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, searchFilter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, searchFilter.MaxAmount);
                    // No @chvSignState is sent to this procedure; the status is the only filter
                    // mapped through CheckStateTypeDBMap.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, searchFilter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, searchFilter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, searchFilter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, searchFilter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, searchFilter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, searchFilter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, searchFilter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, searchFilter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, searchFilter.InterunitName);
                    // Here @chvOpinion is filled from filter.SignState through
                    // SignActionTypeDBMap, not from CheckActionType as in SelectCheckFeeList, so
                    // the same parameter name carries a different enum for each procedure.
                    DbInstance.AddInParameter(cmd, "@chvOpinion", DbType.String, searchFilter.SignState.HasValue ? SignActionTypeDBMap.ToDBString(searchFilter.SignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 费用列表-3我的费用列表。
        /// </summary>
        /// <param name="searchFilter">搜索过滤器</param>
        /// <param name="pageIndex">当前页码.</param>
        /// <param name="pageSize">返回记录条数.</param>
        /// <param name="returnAll">是否返回所有记录 1 - 表示全部返回 0 - 表示按分页返回。</param>
        /// <param name="calColTotal">是否计算列求和标志</param>
        /// <returns>我的费用列表。</returns>
        public DataTable SelectAllFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            // Follows the same pattern for spCRM_FeeList, which additionally receives a sort field
            // and a Flag value from the filter.
            try
            {
                // 处理本地时间偏移
                if (searchFilter.RealDateLowerLimit.HasValue)
                {
                    searchFilter.RealDateLowerLimit = searchFilter.RealDateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.RealDateUpperLimit.HasValue)
                {
                    searchFilter.RealDateUpperLimit = searchFilter.RealDateUpperLimit.Value.ToLateNight();
                }
                if (searchFilter.DateLowerLimit.HasValue)
                {
                    searchFilter.DateLowerLimit = searchFilter.DateLowerLimit.Value.ToMorning();
                }
                if (searchFilter.DateUpperLimit.HasValue)
                {
                    searchFilter.DateUpperLimit = searchFilter.DateUpperLimit.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeList"))
                {

                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, searchFilter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, searchFilter.MaxAmount);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, searchFilter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, searchFilter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, searchFilter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, searchFilter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, searchFilter.EmployeeTypeID);
                    // Among the filtered fee list methods, only this one sends SortField and Flag.
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, searchFilter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, searchFilter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, searchFilter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, searchFilter.InterunitName);
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, searchFilter.Flag);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    // The page size is bound as @intCount here, matching spCRM_FeeListMine rather
                    // than the signing and receiving lists.
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取费用列表，用于Excel导出
        /// </summary>
        /// <param name="filter">查询过滤器对象。</param>
        /// <param name="pageSize">每页数据条数。</param>
        /// <returns>费用列表。</returns>
        public DataTable SelectFeeListForExport(FeeSearchFilter filter, int pageSize)
        {

            // Export variant: the filter, with its dates adjusted in place, goes to
            // spCRM_FeeListForExport. That procedure takes a page size but no page index,
            // return-all flag or totals flag.
            try
            {
                // 处理本地时间偏移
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


                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeListForExport"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, filter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, filter.MaxAmount);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, filter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.InterunitName);
                    // pageSize is the only paging value sent, and @Range is filled from
                    // filter.FeeType as a string.
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@Range", DbType.String, filter.FeeType);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }


        /// <summary>
        /// 获取费用列表，用于Excel导出
        /// </summary>
        /// <param name="typeid">报销编号。</param>
        /// <returns>费用列表。</returns>
        public DataTable SelectFeeListForExport(string typeid)
        {

            // Single-fee export: returns one row per line item of the given fee, with the header
            // columns repeated on each row.
            try
            {
                // The INNER JOIN on CRM_FeeItem means a fee without items returns no rows at all.
                // Style, Sum and realDate come from the item, not the header: a fee with items of
                // 100 and 250 yields two rows whose Sum columns are 100 and 250, each carrying the
                // same SerialNumber and Subject. StyleName is looked up from the item's FeeType.
                string sql = @"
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
		                e.name as departmentName 
	
	                FROM dbo.CRM_Fee AS a
	                INNER JOIN dbo.CRM_FeeItem AS b ON a.TypeID=b.FeeTypeID
	                LEFT JOIN [CRM_FeeStyle] AS ft ON b.FeeType=ft.[TypeID]
	                LEFT JOIN [CRM_Employee] AS d ON A.[CreatorTypeID] = d.[TypeID]
	                LEFT JOIN [CRM_FeeClassification1] AS c ON a.[Classification1]=c.[ID]
	                LEFT JOIN [CRM_Department] e on a.department=e.typeId 
                    WHERE a.TypeID=@TypeID;
            ";


                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }


        /// <summary>
        /// 根据TypeID取销售任务信息。
        /// </summary>
        /// <param name="strCoObjectATypeId">销售任务TypeID。</param>
        /// <returns>销售任务信息。</returns>
        public DataSet GetInterunitListBySalesTaskID(string strCoObjectATypeId)
        {
            // Reads every column of the CRM_SalesTask rows whose TypeID matches and returns the
            // whole DataSet, so callers take Tables[0] themselves; no fee table is touched.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT * FROM CRM_SalesTask WHERE TypeID = @CoObjectATypeId"))
                {
                    DbInstance.AddInParameter(cmd, "@CoObjectATypeId", DbType.String, strCoObjectATypeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }





        ///<summary>
        /// 选取下一个报销审核状态为未审核的审核记录。
        /// </summary>
        /// <param name="TypeId">公共Typeid。</param>
        /// <returns>下一个报销审核状态为未审核的审核记录。</returns>
        public DataTable SelectNextFeeCheck(string TypeId)
        {
            // Picks the lowest-ID CRM_FeeCoEmployee row of the fee whose Style is 'Signatary' and
            // whose opinion column holds the text 'Null'. Because the comparison is with that
            // literal text, a row whose opinion is SQL NULL does not match. An empty table means
            // no such row exists.
            string strSql = "SELECT TOP 1 * FROM [CRM_FeeCoEmployee] WHERE [FeeTypeID]=@FeeTypeID  and opinion='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@FeeTypeID", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 报销重新提交。
        /// </summary>
        /// <param name="EmployeeTypeId">员工编号.</param>
        /// <param name="orignalTypeId">原始报销typeid</param>
        /// <param name="TypeID">报销typeid。</param>
        public void FeeResubmit(string EmployeeTypeId, string orignalTypeId, string TypeID)
        {
            // Passes the employee TypeID, orignalTypeId and the fee TypeID to spCRM_FeeResubmit.
            // Nothing is returned, so success is known only by the absence of an exception.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeResubmit"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddInParameter(cmd, "@chvorignalTypeID", DbType.String, orignalTypeId);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(cmd);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }




        /// <summary>
        /// 判断冲销申请单否已经生成冲销单
        /// </summary>
        /// <param name="szTypeID">冲销申请TypeID</param>
        /// <param name="szCoObject">关联记录类型 默认是冲销</param>
        /// <returns></returns>
        public bool HasHistory(string szTypeID, CrmBizObjectType szCoObject = CrmBizObjectType.FeeWriteOff)
        {
            // Reports whether the given record appears as ObjectB in a CRM_CoObject link whose
            // ObjectA is a record of the same type with status CheckPass.
            try
            {
                // Both ends of the link are tested against the same @CoObject type, and both must
                // exist in CRM_Fee. With the default FeeWriteOff, a link row (ObjectA = X, ObjectB
                // = the given id) where fee X has passed its check makes the query return 1; if X
                // is still pending, no row comes back.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"
                Select top 1 1 From CRM_CoObject as a inner Join CRM_Fee as b on a.ObjectBTypeID = b.TypeID  and a.ObjectB=@CoObject
                inner join CRM_Fee c on a.ObjectATypeID=c.typeid and a.ObjectA=@CoObject
                where b.TypeID=@TypeID and c.Status=@Status"))
                {
                    DbInstance.AddInParameter(cmd, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(szCoObject));
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, szTypeID);
                    // The status filter is fixed to CheckPass and mapped to its database string;
                    // callers cannot ask about other states.
                    DbInstance.AddInParameter(cmd, "@Status", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.CheckPass));

                    object result = DbInstance.ExecuteScalar(cmd);
                    // ExecuteScalar gives null when the query returns no row, so the result is
                    // true exactly when at least one qualifying link exists; the selected value
                    // itself is not inspected.
                    return (result != null ? 1 : 0) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查询费用记录总数
        /// </summary>
        /// <returns>费用记录总数</returns>
        public int SelectFeeTotal()
        {
            // Counts every row in CRM_Fee, with no filter by user, status or date.
            try
            {

                string strSql = "select count(*) from CRM_Fee";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // COUNT(*) yields one row even on an empty table, so the scalar is present and
                    // Convert.ToInt32 turns it into an int; an empty table gives 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException tde)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, tde));
                throw new ProgramException(tde.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
