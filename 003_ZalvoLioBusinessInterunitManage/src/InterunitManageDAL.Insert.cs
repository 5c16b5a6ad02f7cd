/*
 * Runs the database calls for interunit records through the inherited DbInstance: a sync trigger,
 * an in-place change of style, department and manager, two collect-analysis queries, a field-map
 * lookup, a search grouped by chosen fields, and the insert of a new record. Each method builds
 * one DbCommand for a stored procedure or an inline SQL batch, binds its inputs as parameters,
 * executes it, and returns a DataTable, a DataRow, an int or nothing. Output and return-value
 * parameters carry totals and generated keys back into the caller's filter or model object. Every
 * method uses the same error policy: CrmCustomException passes through unchanged, while database
 * and other exceptions are logged with a localized prefix and rethrown as ProgramException
 * carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位数据库层
    /// </summary>
    public partial class InterunitManageDAL : CrmDalBase
    {

        /// <summary>
        /// 执行同步
        /// </summary>
        public void InterunitSyncData(string taskIdString)
        {
            // taskIdString goes to spCRM_InterunitSyncData as a single string parameter. Its
            // content is read only by the procedure; this method does no checks of its own on it.
            try
            {
                // The using block disposes the command even when execution throws, so the catch
                // clauses below run after disposal.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitSyncData"))
                {
                    this.DbInstance.AddInParameter(cmd, "@taskIdString", System.Data.DbType.String, taskIdString);

                    // Nothing is read back, so any rows-affected count is discarded; success is
                    // signalled only by the absence of an exception.
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // This clause must stay ahead of the DbException and Exception clauses, otherwise
                // a CrmCustomException would be caught by the general handler and wrapped. A bare
                // throw also keeps its original stack.
                throw;
            }
            catch (DbException e)
            {
                // The log line holds the localized DATA_ACCESS_ERROR text, a line break and the
                // full exception text, stack trace included.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                // Only the message is carried into ProgramException; the original stack and inner
                // exception are not attached, so the log entry above is the only full record of
                // the failure.
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure, such as a null argument or a bad cast, is logged under the
                // UNKNOWN_ERROR prefix.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更改往来单位类型
        /// </summary>
        /// <param name="interunit"></param>
        public void UpdateSalesInterunit(InterunitInfo interunit)
        {
            try
            {
                // The batch first reads ten current column values into variables, then applies the
                // updates, so the cache procedure gets both the new and the old state. Department1
                // to Department4, Creator and UserTypeID1/2 are not changed here, so they are
                // passed twice, once as new and once as old values. If TypeID matches no row, the
                // variables stay NULL, both updates touch zero rows, and the EXEC still runs with
                // those NULLs. The subquery in the second update must return at most one ID, or
                // SQL Server raises an error.
                string sql = "\r\n" +
                    @"                    declare @chvDepartment1 VARCHAR(30),@chvDepartment2 VARCHAR(30),@chvDepartment3 VARCHAR(30),@chvDepartment4 VARCHAR(30),@Creator VARCHAR(30),@UserTypeID1 VARCHAR(30),@UserTypeID2 VARCHAR(30),@oldStyle VARCHAR(30),@oldDept VARCHAR(30),@oldManagerTypeID VARCHAR(30);

                    select @chvDepartment1=Department1,@chvDepartment2=Department2,@chvDepartment3=Department3,@chvDepartment4=Department4,@Creator=CreatorTypeID,@UserTypeID1=UserTypeID1,@UserTypeID2=UserTypeID2,@oldStyle=Style,@oldDept=Department,@oldManagerTypeID=ManagerTypeID from CRM_Interunit where TypeID=@TypeID;

                    update CRM_Interunit set Style=@Style,Department=@Department,ManagerTypeID=@ManagerTypeID where TypeID=@TypeID;
                    update CRM_Interunit2 set DepartmentName=@DepartmentName,ManagerName=@ManagerName where interunitID=(select ID from CRM_Interunit where TypeID=@TypeID);

	                EXEC spCRM_CacheUpdateInterunitTypeID @TypeID,@Style,@Department,@chvDepartment1,@chvDepartment2,@chvDepartment3,@chvDepartment4,@Creator,@UserTypeID1,@UserTypeID2,@ManagerTypeID,@oldStyle,@oldDept,@chvDepartment1,@chvDepartment2,@chvDepartment3,@chvDepartment4,@Creator,@UserTypeID1,@UserTypeID2,@oldManagerTypeID;
                    
                ";

                // This is an inline text command, not a stored procedure, so every @name in the
                // SQL text must have a matching AddInParameter call below.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Style, Department and ManagerTypeID go to CRM_Interunit and to the cache
                    // procedure. The two name values below are written only to CRM_Interunit2, and
                    // nothing here derives them from the codes.
                    this.DbInstance.AddInParameter(cmd, "@Style", System.Data.DbType.String, interunit.Style);
                    this.DbInstance.AddInParameter(cmd, "@Department", System.Data.DbType.String, interunit.Department);
                    this.DbInstance.AddInParameter(cmd, "@DepartmentName", System.Data.DbType.String, interunit.DepartmentName);
                    this.DbInstance.AddInParameter(cmd, "@ManagerTypeID", System.Data.DbType.String, interunit.ManagerTypeID);
                    this.DbInstance.AddInParameter(cmd, "@ManagerName", System.Data.DbType.String, interunit.ManagerName);
                    // TypeID is used three times in the batch, to read the old values, to update
                    // CRM_Interunit, and to find the ID for the CRM_Interunit2 update.
                    this.DbInstance.AddInParameter(cmd, "@TypeID", System.Data.DbType.String, interunit.TypeID);
                    // All statements in the batch run in one round trip. No transaction is opened
                    // in this method.
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 统计往来单位数据
        /// </summary>
        public DataRow SelectCollectAnalyseData(string column, string typeId, string employeeTypeID, DateTime? CoStartCreateDate, DateTime? CoEndCreateDate)
        {
            try
            {
                // The column argument is bound to the procedure's @objectTypeString parameter; the
                // C# and SQL names differ.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitCollectAnalyseData"))
                {
                    this.DbInstance.AddInParameter(cmd, "@objectTypeString", System.Data.DbType.String, column);
                    this.DbInstance.AddInParameter(cmd, "@typeID", System.Data.DbType.String, typeId);
                    this.DbInstance.AddInParameter(cmd, "@employeeTypeID", System.Data.DbType.String, employeeTypeID);
                    // Both dates are nullable and are passed through as given; how a missing bound
                    // is treated is decided by the procedure.
                    this.DbInstance.AddInParameter(cmd, "@CoStartCreateDate", System.Data.DbType.DateTime, CoStartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@CoEndCreateDate", System.Data.DbType.DateTime, CoEndCreateDate);
                    // ExecuteDataSet buffers every result set, but only the first table is used.
                    // If the procedure returns no table at all, the Tables[0] indexer throws, and
                    // that ends in the generic catch as a ProgramException.
                    DataSet ds = this.DbInstance.ExecuteDataSet(cmd);
                    DataTable dt = ds.Tables[0];
                    // Only the first row is returned and extra rows are ignored. With zero rows
                    // the method returns null, so callers must check for null before reading
                    // columns.
                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    else
                        return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        ///根据往来单位的type和方向获取"往来单位字段映射表"。
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitSyncMap(string type, int direction)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitSyncMap"))
                {
                    // type is bound as AnsiString (non-Unicode), unlike the String parameters
                    // elsewhere in this class. direction is passed as an int whose meaning is left
                    // to the procedure.
                    this.DbInstance.AddInParameter(cmd, "@Type", System.Data.DbType.AnsiString, type);
                    this.DbInstance.AddInParameter(cmd, "@direction", System.Data.DbType.Int32, direction);
                    // Unlike SelectCollectAnalyseData, the first table is returned even when it
                    // has no rows, so callers get an empty table rather than null.
                    DataSet ds = this.DbInstance.ExecuteDataSet(cmd);
                    DataTable dt = ds.Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 统计往来单位数据
        /// </summary>
        public DataTable SelectCollectAnalyse(InterunitSearchFilter filter, string employeeTypeID)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitCollectAnalyse"))
                {
                    this.DbInstance.AddInParameter(cmd, "@employeeTypeID", System.Data.DbType.String, employeeTypeID);
                    // Blank or whitespace-only keywords become an empty string; otherwise the text
                    // is trimmed and then passed through ReplaceSqlInjectChar. For example "  abc
                    // " is trimmed to "abc" before that call.
                    this.DbInstance.AddInParameter(cmd, "@keyword", System.Data.DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@department", System.Data.DbType.String, filter.Department);
                    this.DbInstance.AddInParameter(cmd, "@creatorTypeID", System.Data.DbType.String, filter.CreatorTypeID);
                    this.DbInstance.AddInParameter(cmd, "@classification1", System.Data.DbType.String, filter.Classification1);
                    this.DbInstance.AddInParameter(cmd, "@classification2", System.Data.DbType.String, filter.Classification2);
                    this.DbInstance.AddInParameter(cmd, "@classification3", System.Data.DbType.String, filter.Classification3);
                    this.DbInstance.AddInParameter(cmd, "@classification4", System.Data.DbType.String, filter.Classification4);
                    // KeywordsColumnName is bound to @intClass, which names the column the keyword
                    // applies to, even though it is sent as a string.
                    this.DbInstance.AddInParameter(cmd, "@intClass", System.Data.DbType.String, filter.KeywordsColumnName);
                    this.DbInstance.AddInParameter(cmd, "@startCreateDate", System.Data.DbType.DateTime, filter.StartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@endCreateDate", System.Data.DbType.DateTime, filter.EndCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@ManagerTypeID", System.Data.DbType.String, filter.ManagerTypeID);

                    // The four region levels are bound as Int32, while department, creator,
                    // classification and user filters stay strings.
                    this.DbInstance.AddInParameter(cmd, "@region1", System.Data.DbType.Int32, filter.Region1);
                    this.DbInstance.AddInParameter(cmd, "@region2", System.Data.DbType.Int32, filter.Region2);
                    this.DbInstance.AddInParameter(cmd, "@region3", System.Data.DbType.Int32, filter.Region3);
                    this.DbInstance.AddInParameter(cmd, "@region4", System.Data.DbType.Int32, filter.Region4);
                    this.DbInstance.AddInParameter(cmd, "@style", System.Data.DbType.String, filter.StyleTypeId);

                    // Paging is done inside the procedure: only the requested page comes back, and
                    // the full match count arrives through @totalCount.
                    this.DbInstance.AddInParameter(cmd, "@pageIndex", System.Data.DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(cmd, "@pageSize", System.Data.DbType.Int32, filter.PageSize);
                    this.DbInstance.AddInParameter(cmd, "@UserTypeID1", System.Data.DbType.String, filter.UserTypeID1);
                    this.DbInstance.AddInParameter(cmd, "@UserTypeID2", System.Data.DbType.String, filter.UserTypeID2);
                    // The output parameter is declared with size 4, the byte width of an Int32.
                    this.DbInstance.AddOutParameter(cmd, "@totalCount", System.Data.DbType.Int32, 4);
                    // Output values are read only after ExecuteDataSet has consumed all result
                    // sets, which is when the provider fills them in.
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    object totalCount = this.DbInstance.GetParameterValue(cmd, "@totalCount");
                    // The total is written back onto the caller's filter object as a side effect.
                    // Only a null reference maps to 0; a DBNull value fails the int cast and ends
                    // in the generic catch.
                    filter.TotalCount = totalCount == null ? 0 : (int)totalCount;
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据分组字段查询
        /// </summary>
        /// <param name="groupData"></param>
        /// <param name="userTypeID"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectGroupData(Dictionary<string, string> groupData, string userTypeID, InterunitMergeFilter filter)
        {
            try
            {
                // column gathers extra LinkMan select items, each starting with a comma. condition
                // gathers " and ..." fragments. Both go to the procedure as text parameters.
                // Example: {Linkman:"A'B", Phone:"1"} gives column ",LinkMan.Name as Linkman" and
                // condition " and LinkMan.Name='A''B'  and a.[Phone]='1' ".
                string column = string.Empty;
                // 512 is only the initial capacity; the builder grows as more fragments are
                // appended.
                StringBuilder condition = new StringBuilder(512);
                foreach (KeyValuePair<string, string> item in groupData)
                {
                    // Entries with a blank value add neither a column nor a condition, so an
                    // all-blank dictionary leaves both strings empty.
                    if (!string.IsNullOrWhiteSpace(item.Value))
                    {
                        // Doubling single quotes keeps a value such as O'x inside the quoted SQL
                        // literal as 'O''x'.
                        string value = item.Value.Replace("'", "''");
                        // Four keys map to LinkMan columns and add those columns to the select
                        // list. The aliases equal the key names, so result columns line up with
                        // the group keys.
                        if (item.Key == "Linkman")
                        {
                            column += ",LinkMan.Name as Linkman";
                            condition.Append(" and LinkMan.Name='" + value + "' ");
                        }
                        else if (item.Key == "LinkmanTel")
                        {
                            column += ",LinkMan.HomePhone as LinkmanTel";
                            condition.Append(" and LinkMan.HomePhone='" + value + "' ");
                        }
                        else if (item.Key == "MobilePhone")
                        {
                            // MobilePhone needs no alias because the LinkMan column already
                            // carries the key's name; the key text is inserted into the SQL
                            // directly.
                            column += string.Format(",LinkMan.{0}", item.Key);
                            condition.Append(" and LinkMan." + item.Key + "='" + value + "' ");
                        }
                        else if (item.Key == "LinkmanEmail")
                        {
                            column += ",LinkMan.PersonEMail as LinkmanEmail";
                            condition.Append(" and LinkMan.PersonEMail='" + value + "' ");
                        }
                        else
                            condition.Append(" and a.[" + item.Key.Replace("]", "]]") + "]='" + value + "' ");
                    }
                }

                // The list procedure gets the filter values as typed parameters, and the grouping
                // text built above as the @condition and @linkManField strings.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitForUnitList_2"))
                {
                    // Keywords are prepared the same way as in SelectCollectAnalyse: blank becomes
                    // empty, otherwise trimmed and passed through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", System.Data.DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.Trim().ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", System.Data.DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@UsetempletID", System.Data.DbType.Int32, filter.TempletId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", System.Data.DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", System.Data.DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", System.Data.DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", System.Data.DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", System.Data.DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", System.Data.DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", System.Data.DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", System.Data.DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(cmd, "@intClass", System.Data.DbType.String, filter.KeywordsColumnName);
                    // @intIsSigned is always -1 here, whatever the filter holds.
                    DbInstance.AddInParameter(cmd, "@intIsSigned", System.Data.DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", System.Data.DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", System.Data.DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@ManagerTypeID", System.Data.DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", System.Data.DbType.String, userTypeID);
                    // Sort field, page number, count and filter column are fixed values rather
                    // than taken from the filter, so grouping never uses the filter's paging or
                    // sorting.
                    DbInstance.AddInParameter(cmd, "@chvSortField", System.Data.DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", System.Data.DbType.Boolean, filter.IsDeleted);
                    DbInstance.AddInParameter(cmd, "@intPageNo", System.Data.DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@intCount", System.Data.DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@filterColumn", System.Data.DbType.String, string.Empty);
                    // The condition is sent as an empty string when no group value was non-blank.
                    DbInstance.AddInParameter(cmd, "@condition", System.Data.DbType.String, condition.ToString());
                    DbInstance.AddInParameter(cmd, "@linkManField", System.Data.DbType.String, column);

                    // Only the first result set is returned; any further tables from the procedure
                    // are dropped.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 增加往来单位
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="username"></param>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        public int InsertInterunit(string usertypeid, string username,
            ref InterunitInfo newInfo, bool IsEssenceCRM, bool IsECTSaas)
        {
            try
            {
                // Roughly eighty values are bound in one call, so every parameter name below must
                // match the spCRM_InterunitAdd signature.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitAdd"))
                {
                    // SerialNumber and Description go through ReplaceSqlInjectChar. The other
                    // free-text fields, such as Telephone, Email and Field1 to Field35, are bound
                    // as given.
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", System.Data.DbType.String, newInfo.SerialNumber.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", System.Data.DbType.String, usertypeid);
                    // Single quotes are removed from the name rather than doubled, so "A'B Co" is
                    // stored as "AB Co". A null Name throws here and ends as a ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvName", System.Data.DbType.String, (newInfo.Name.Replace("'", string.Empty)));
                    DbInstance.AddInParameter(cmd, "@chvTelephone", System.Data.DbType.String, newInfo.Telephone);
                    DbInstance.AddInParameter(cmd, "@chvFax", System.Data.DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(cmd, "@chvEmail", System.Data.DbType.String, newInfo.Email);
                    DbInstance.AddInParameter(cmd, "@chvDescription", System.Data.DbType.String, newInfo.Description.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", System.Data.DbType.String, newInfo.Style);
                    // The eight c1 to c8 TypeID values are passed straight through from the model.
                    DbInstance.AddInParameter(cmd, "@c1TypeID", System.Data.DbType.String, newInfo.c1TypeID);
                    DbInstance.AddInParameter(cmd, "@c2TypeID", System.Data.DbType.String, newInfo.c2TypeID);
                    DbInstance.AddInParameter(cmd, "@c3TypeID", System.Data.DbType.String, newInfo.c3TypeID);
                    DbInstance.AddInParameter(cmd, "@c4TypeID", System.Data.DbType.String, newInfo.c4TypeID);
                    DbInstance.AddInParameter(cmd, "@c5TypeID", System.Data.DbType.String, newInfo.c5TypeID);
                    DbInstance.AddInParameter(cmd, "@c6TypeID", System.Data.DbType.String, newInfo.c6TypeID);
                    DbInstance.AddInParameter(cmd, "@c7TypeID", System.Data.DbType.String, newInfo.c7TypeID);
                    DbInstance.AddInParameter(cmd, "@c8TypeID", System.Data.DbType.String, newInfo.c8TypeID);
                    // The four numeric fields are bound as Double, while the thirty-five FieldN
                    // values below are strings.
                    DbInstance.AddInParameter(cmd, "@numDbl1", System.Data.DbType.Double, newInfo.Dbl1);
                    DbInstance.AddInParameter(cmd, "@numDbl2", System.Data.DbType.Double, newInfo.Dbl2);
                    DbInstance.AddInParameter(cmd, "@numDbl3", System.Data.DbType.Double, newInfo.Dbl3);
                    DbInstance.AddInParameter(cmd, "@numDbl4", System.Data.DbType.Double, newInfo.Dbl4);
                    DbInstance.AddInParameter(cmd, "@chvField1", System.Data.DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", System.Data.DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", System.Data.DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", System.Data.DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", System.Data.DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", System.Data.DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", System.Data.DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", System.Data.DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", System.Data.DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", System.Data.DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", System.Data.DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", System.Data.DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", System.Data.DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", System.Data.DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", System.Data.DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(cmd, "@chvField16", System.Data.DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(cmd, "@chvField17", System.Data.DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(cmd, "@chvField18", System.Data.DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(cmd, "@chvField19", System.Data.DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(cmd, "@chvField20", System.Data.DbType.String, newInfo.Field20);
                    DbInstance.AddInParameter(cmd, "@chvField21", System.Data.DbType.String, newInfo.Field21);
                    DbInstance.AddInParameter(cmd, "@chvField22", System.Data.DbType.String, newInfo.Field22);
                    DbInstance.AddInParameter(cmd, "@chvField23", System.Data.DbType.String, newInfo.Field23);
                    DbInstance.AddInParameter(cmd, "@chvField24", System.Data.DbType.String, newInfo.Field24);
                    DbInstance.AddInParameter(cmd, "@chvField25", System.Data.DbType.String, newInfo.Field25);
                    DbInstance.AddInParameter(cmd, "@chvField26", System.Data.DbType.String, newInfo.Field26);
                    DbInstance.AddInParameter(cmd, "@chvField27", System.Data.DbType.String, newInfo.Field27);
                    DbInstance.AddInParameter(cmd, "@chvField28", System.Data.DbType.String, newInfo.Field28);
                    DbInstance.AddInParameter(cmd, "@chvField29", System.Data.DbType.String, newInfo.Field29);
                    DbInstance.AddInParameter(cmd, "@chvField30", System.Data.DbType.String, newInfo.Field30);
                    DbInstance.AddInParameter(cmd, "@chvField31", System.Data.DbType.String, newInfo.Field31);
                    DbInstance.AddInParameter(cmd, "@chvField32", System.Data.DbType.String, newInfo.Field32);
                    DbInstance.AddInParameter(cmd, "@chvField33", System.Data.DbType.String, newInfo.Field33);
                    DbInstance.AddInParameter(cmd, "@chvField34", System.Data.DbType.String, newInfo.Field34);
                    DbInstance.AddInParameter(cmd, "@chvField35", System.Data.DbType.String, newInfo.Field35);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", System.Data.DbType.String, newInfo.Department);
                    // Each department code is paired with an integer range value, the main
                    // department and Department1 to Department4 alike.
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", System.Data.DbType.Int32, newInfo.DepartmentRange);
                    DbInstance.AddInParameter(cmd, "@chvDepartment1", System.Data.DbType.String, newInfo.Department1);
                    DbInstance.AddInParameter(cmd, "@intDepartment1Range", System.Data.DbType.Int32, newInfo.Department1Range);
                    DbInstance.AddInParameter(cmd, "@chvDepartment2", System.Data.DbType.String, newInfo.Department2);
                    DbInstance.AddInParameter(cmd, "@intDepartment2Range", System.Data.DbType.Int32, newInfo.Department2Range);
                    DbInstance.AddInParameter(cmd, "@chvDepartment3", System.Data.DbType.String, newInfo.Department3);
                    DbInstance.AddInParameter(cmd, "@intDepartment3Range", System.Data.DbType.Int32, newInfo.Department3Range);
                    DbInstance.AddInParameter(cmd, "@chvDepartment4", System.Data.DbType.String, newInfo.Department4);
                    DbInstance.AddInParameter(cmd, "@intDepartment4Range", System.Data.DbType.Int32, newInfo.Department4Range);
                    // The caller's user name goes to @chvModifyer, while usertypeid above goes to
                    // @chvCreatorTypeID.
                    DbInstance.AddInParameter(cmd, "@chvModifyer", System.Data.DbType.String, username);
                    // The new record's TypeID comes back through this output parameter, sized for
                    // up to 100 characters.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", System.Data.DbType.String, 100);
                    DbInstance.AddInParameter(cmd, "@Classification4Name_DESCRIPTION", System.Data.DbType.String, newInfo.Classification4Name_DESCRIPTION);
                    DbInstance.AddInParameter(cmd, "@Region1", System.Data.DbType.Int32, newInfo.Region1);
                    DbInstance.AddInParameter(cmd, "@Region2", System.Data.DbType.Int32, newInfo.Region2);
                    DbInstance.AddInParameter(cmd, "@Region3", System.Data.DbType.Int32, newInfo.Region3);
                    DbInstance.AddInParameter(cmd, "@Region4", System.Data.DbType.Int32, newInfo.Region4);
                    DbInstance.AddInParameter(cmd, "@InterunitMobilePhone", System.Data.DbType.String, newInfo.InterunitMobilePhone);
                    DbInstance.AddInParameter(cmd, "@InterunitQQNum", System.Data.DbType.String, newInfo.InterunitQQNum);
                    DbInstance.AddInParameter(cmd, "@InterunitSex", System.Data.DbType.String, newInfo.InterunitSex);
                    DbInstance.AddInParameter(cmd, "@InterunitBirthday", System.Data.DbType.DateTime, newInfo.InterunitBirthday);
                    DbInstance.AddInParameter(cmd, "@Holiday1", System.Data.DbType.DateTime, newInfo.Holiday1);
                    DbInstance.AddInParameter(cmd, "@Holiday2", System.Data.DbType.DateTime, newInfo.Holiday2);
                    DbInstance.AddInParameter(cmd, "@Holiday3", System.Data.DbType.DateTime, newInfo.Holiday3);
                    DbInstance.AddInParameter(cmd, "@Holiday4", System.Data.DbType.DateTime, newInfo.Holiday4);
                    DbInstance.AddInParameter(cmd, "@Holiday5", System.Data.DbType.DateTime, newInfo.Holiday5);
                    // The two bool arguments are forwarded as bit flags; how they affect the
                    // insert is decided inside the procedure.
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", System.Data.DbType.Boolean, IsEssenceCRM);
                    DbInstance.AddInParameter(cmd, "@IsECTSaas", System.Data.DbType.Boolean, IsECTSaas);
                    DbInstance.AddInParameter(cmd, "@ManagerTypeID", System.Data.DbType.String, newInfo.ManagerTypeID);
                    DbInstance.AddInParameter(cmd, "@UserTypeID1", System.Data.DbType.String, newInfo.UserTypeID1);
                    DbInstance.AddInParameter(cmd, "@UserTypeID2", System.Data.DbType.String, newInfo.UserTypeID2);
                    // Longitude and latitude are bound as Single, about seven significant digits,
                    // so 116.397128 keeps only about six digits after the decimal point.
                    DbInstance.AddInParameter(cmd, "@Longitude", System.Data.DbType.Single, newInfo.Longitude);
                    DbInstance.AddInParameter(cmd, "@Latitude", System.Data.DbType.Single, newInfo.Latitude);
                    // This ReturnValue parameter receives the procedure's RETURN value. The name
                    // @Error is only a handle for reading it back.
                    DbInstance.AddParameter(cmd, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Convert.ToInt32 turns the returned object into the status code; 0 is treated
                    // as success.
                    int rs = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));
                    // TypeID is copied onto the caller's newInfo only on success, so after a
                    // non-zero code it keeps whatever value it had before.
                    if (rs == 0)
                    {
                        newInfo.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                    // Non-zero codes are returned as they are, without an exception, so the caller
                    // must check the result to detect a rejected insert.
                    return rs;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
