/*
 * Reads and writes interunit records, interunit styles and their auditors through DbInstance, with
 * one database command per method built from a stored procedure or inline SQL. Caller values are
 * passed as command parameters; where a list of ids is involved, numbered placeholders are
 * generated to match the list. The methods share only DbInstance and Logger, and two pairs depend
 * on each other: ClearRecover gathers the ids of rows flagged deleted and hands them to Delete,
 * and UpdateStyleShowSaleTask rewrites the table that SelectStyleSaleTask reads back. Every method
 * logs database and other failures and rethrows them as ProgramException; most first let
 * CrmCustomException pass unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据模板id  联系人姓名 联系地址 email 邮编 电话 手机 Field1-6等数据 快速模糊查询查找联系人
        /// 若保存控,不只是查找联系人,还会判断数据是否存在等信息用于接下来的是否保存
        /// </summary>
        /// <param name="interunit"></param>
        /// <returns></returns>
        public DataTable SelectInterunitValidateInfo(InterunitInfo interunit,bool onlyValidate,string validateField)
        {
            // Each property of interunit goes to the stored procedure as its own parameter:
            // template, type, name, the six Field values, contact numbers, QQ and the four region
            // ids, plus the two validation switches. All matching happens in the procedure, so
            // this method only maps values and returns its rows.
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitInfoValidate"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@TemplateId", DbType.Int32, interunit.UsetempletID);
                    DbInstance.AddInParameter(sqlCommand, "@TypeID", DbType.String, interunit.TypeID);
                    DbInstance.AddInParameter(sqlCommand, "@InterunitName", DbType.String, interunit.Name);
                    DbInstance.AddInParameter(sqlCommand, "@Field1", DbType.String, interunit.Field1);
                    DbInstance.AddInParameter(sqlCommand, "@Field2", DbType.String, interunit.Field2);
                    DbInstance.AddInParameter(sqlCommand, "@Field3", DbType.String, interunit.Field3);
                    DbInstance.AddInParameter(sqlCommand, "@Field4", DbType.String, interunit.Field4);
                    DbInstance.AddInParameter(sqlCommand, "@Field5", DbType.String, interunit.Field5);
                    DbInstance.AddInParameter(sqlCommand, "@Field6", DbType.String, interunit.Field6);
                    DbInstance.AddInParameter(sqlCommand, "@Email", DbType.String, interunit.Email);
                    DbInstance.AddInParameter(sqlCommand, "@Fax", DbType.String, interunit.Fax);
                    DbInstance.AddInParameter(sqlCommand, "@Telephone", DbType.String, interunit.Telephone);
                    DbInstance.AddInParameter(sqlCommand, "@MobilePhone", DbType.String, interunit.MobilePhone);
                    DbInstance.AddInParameter(sqlCommand, "@MobilePhone2", DbType.String, interunit.MobilePhone2);
                    DbInstance.AddInParameter(sqlCommand, "@QQ", DbType.String, interunit.InterunitQQNum);
                    DbInstance.AddInParameter(sqlCommand, "@InterunitMobilePhone", DbType.String, interunit.InterunitMobilePhone);
                    DbInstance.AddInParameter(sqlCommand, "@Region1", DbType.Int32, interunit.Region1);
                    DbInstance.AddInParameter(sqlCommand, "@Region2", DbType.Int32, interunit.Region2);
                    DbInstance.AddInParameter(sqlCommand, "@Region3", DbType.Int32, interunit.Region3);
                    DbInstance.AddInParameter(sqlCommand, "@Region4", DbType.Int32, interunit.Region4);
                    DbInstance.AddInParameter(sqlCommand, "@onlyValidate", DbType.Boolean, onlyValidate);
                    DbInstance.AddInParameter(sqlCommand, "@validateField", DbType.String, validateField);
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    // Only the first result set is returned; if the procedure yields none,
                    // Tables[0] throws IndexOutOfRangeException, which the general catch below
                    // logs and wraps.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A CrmCustomException is rethrown as is, so business errors reach the caller
                // without being logged or turned into ProgramException; the same three-step catch
                // pattern recurs in most methods below.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the data-access message and the full exception
                // text, then replaced by a ProgramException carrying only ex.Message, so the stack
                // trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                // Any other failure, including null-argument or conversion errors raised by the
                // code above, is logged as unknown and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        public int? SelectUseTemplate(string interunitStyle)
        {
            try
            {
                string sql = "SELECT UsetempletID FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, interunitStyle);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable dt = ds.Tables[0];
                    // Null is returned both when no style row has this TypeID and when the row's
                    // UsetempletID is DBNull; if several rows match, only the first is read. For
                    // example, a style row holding 5 returns 5, while a row holding NULL returns
                    // null.
                    if (dt.Rows.Count >0 && dt.Rows[0]["UsetempletID"] != DBNull.Value)
                        return Convert.ToInt32(dt.Rows[0]["UsetempletID"]);
                    else
                        return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        public void Delete(InterunitDelFlagType delFlag, List<string> typeids, string employeetypeId = "")
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitDelAction"))
                {
                    // typeids is sent as one comma-separated string, e.g. ["A1","B2"] becomes
                    // "A1,B2"; an empty list sends an empty string, and a null list makes
                    // string.Join throw, which ends as ProgramException.
                    DbInstance.AddInParameter(sqlCommand, "TypeIDs", DbType.String, string.Join(",",typeids));
                    // The flag travels as the enum member's name, e.g.
                    // InterunitDelFlagType.ClearRecover is sent as "ClearRecover", so renaming an
                    // enum member changes what the procedure receives.
                    DbInstance.AddInParameter(sqlCommand, "DelFlag", DbType.String, delFlag.ToString());
                    // The default empty string is what callers that omit this argument send,
                    // ClearRecover among them.
                    DbInstance.AddInParameter(sqlCommand, "employeeTypeID", DbType.String, employeetypeId);
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// Collects the TypeID of each interunit row flagged IsDeleted=1, returns them through the
        /// out list and passes them to Delete with the ClearRecover flag.
        /// </summary>
        public void ClearRecover(out List<string> TypeID)
        {
            try
            {
                // The out list is assigned before any database work, so it exists even when the
                // query finds nothing.
                TypeID = new List<string>();
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand("SELECT TypeID FROM dbo.CRM_Interunit WHERE IsDeleted=1"))
                {
                    IDataReader dr = DbInstance.ExecuteReader(sqlCommand);
                    while (dr.Read())
                    {
                        // A NULL TypeID would be added as an empty string, since DBNull.ToString
                        // returns one.
                        TypeID.Add(dr["TypeID"].ToString());
                    }
                    // The reader is closed and disposed before Delete runs its own command, so the
                    // read is finished before the stored procedure starts.
                    dr.Close();
                    dr.Dispose();
                }
                // With no deleted rows Delete is skipped, so no empty TypeIDs string reaches the
                // procedure, and TypeID comes back as an empty list.
                if (TypeID.Count > 0)
                {
                    Delete(InterunitDelFlagType.ClearRecover, TypeID);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
      
        public bool HasAudit(string Style)
        {
            try
            {
                string sql = "SELECT isAudit FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, Style);
                    // ExecuteScalar yields the first column of the first row; with no matching
                    // style it yields null, Convert.ToInt32 turns that into 0 and the result is
                    // false. A bit column holding true converts to 1 and gives true; a DBNull
                    // value makes Convert.ToInt32 throw InvalidCastException, which ends as
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd)) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }    
         
        /// <summary>
        /// 呼入来电电话获取对应相关联系人数据.[Field2],[Field3],[Field4],[Field5],[Field6]
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public string SelectInetunitForIncomingCall(string usertypeid, string phoneNumber)
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_listInetunitForIncomingCall"))
                {
                    DbInstance.AddInParameter(sqlCommand, "TelphoneNumber", DbType.String, phoneNumber);
                    DbInstance.AddInParameter(sqlCommand, "szEmployeeTypeID", DbType.String, usertypeid);
                    // The procedure's answer comes back only through the output parameter
                    // szTypeID, declared with a size of 10.
                    DbInstance.AddOutParameter(sqlCommand, "szTypeID", DbType.String, 10);

                    DbInstance.ExecuteNonQuery(sqlCommand);
                    // If the procedure leaves szTypeID as NULL, the value read is DBNull and
                    // ToString returns an empty string, not null.
                    return DbInstance.GetParameterValue(sqlCommand, "szTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 联系人模块 GridView 显示联系人名字技术支持API(批量查找 转string类型)
        /// 包含联系人名称
        /// </summary>
        /// <param name="typeIds">联系人编码集合</param>
        /// <returns>包含联系人名字</returns>
        public DataTable SelectInterunitNamesByTypeIds(List<string> typeIds)
        {
            try
            {
                DataTable result = new DataTable();
                List<string> paramNameList = new List<string>();
                // An empty list skips the query and returns a DataTable with no columns; a null
                // list throws on Count and ends as ProgramException.
                if (typeIds.Count > 0)
                {
                    // One placeholder is built per id, e.g. three ids give
                    // "@typeID0,@typeID1,@typeID2", so the values are bound as parameters instead
                    // of being pasted into the SQL text.
                    for (int i = 0; i < typeIds.Count; i++)
                    {
                        paramNameList.Add(string.Format("@typeID{0}", i));//拼装联系人的编号
                    }
                    using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(string.Format("SELECT Name FROM dbo.CRM_Interunit WHERE TypeID in ({0})", string.Join(",", paramNameList))))
                    {
                        for (int i = 0; i < typeIds.Count; i++)
                        {
                            // Parameter names use the same index as the placeholders, so both
                            // loops must walk typeIds in the same order and over the same length.
                            DbInstance.AddInParameter(sqlCommand, string.Format("typeID{0}", i), DbType.String, typeIds[i]);
                        }
                        // Only the Name column is returned and the query has no ORDER BY, so rows
                        // cannot be matched back to the ids passed in; SelectInterunitByTypeIds
                        // returns typeId as well for that purpose.
                        result = DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 获得总记录
        /// </summary>
        /// <returns>总记录数</returns>
        public int SelectInterunitTotal()
        {
            try
            {
                // The count has no filter, so rows flagged IsDeleted=1 are counted too.
                const string sqlTotal = @"select count(*) from CRM_Interunit";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlTotal))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(sqlCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 联系人快速查找
        /// </summary>
        /// <param name="keyWords">模糊查询关键字</param>
        /// <param name="employeeTypeID">用户Id编码  用于判读权限</param>
        /// <param name="SearchRange">查询记录的范围， 默认为所有记录，若为"load"，则优加载最近浏览的记录</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="totalCount">输出的总的记录数量</param>
        /// <param name="SortColumn">排序的字段</param>
        /// <param name="SortOrder">排序方式：正序或倒序</param>
        /// <returns></returns>
        public DataTable SelectCustomerFastSearchResult(string keyWords, string employeeTypeID, string SearchRange, int pageIndex, 
            out int totalCount, string SortColumn, string SortOrder)
        {
            string procName = "spCRM_InterunitListForFastQuery_2";
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand(procName))
                {
                    // Blank or whitespace keywords are sent as an empty string; any other text
                    // passes through ReplaceSqlInjectChar first.
                    DbInstance.AddInParameter(sqlCommand, "chvKeywords", DbType.String, string.IsNullOrWhiteSpace(keyWords) ? string.Empty : keyWords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(sqlCommand, "SearchRange", DbType.String, SearchRange);
                    DbInstance.AddInParameter(sqlCommand, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(sqlCommand, "intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(sqlCommand, "sortColumn", DbType.String, SortColumn);
                    DbInstance.AddInParameter(sqlCommand, "sortOrder", DbType.String, SortOrder);
                    DataTable dt = DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                    // The total is read from the RecordCount column of the first row, so this
                    // depends on the procedure returning that column. With no rows totalCount is
                    // 0; a DBNull RecordCount becomes an empty string, Int32.Parse throws
                    // FormatException, and the call ends as ProgramException.
                    totalCount = dt.Rows.Count == 0 ? 0 : Int32.Parse(dt.Rows[0]["RecordCount"].ToString());

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 判断某一类型的联系人信息是否需要审核
        /// </summary>
        /// <param name="styleTypeid">类型编码</param>
        /// <returns>是否需要审核</returns>
        public bool NeedAudit(string styleTypeid)
        {
            try
            {
                string sql = "SELECT IsAudit FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, styleTypeid);
                    IDataReader dr = DbInstance.ExecuteReader(cmd);
                    // No matching style gives false. HasAudit reads the same flag through
                    // Convert.ToInt32(...) == 1, but Convert.ToBoolean treats any non-zero number
                    // as true, so an IsAudit of 2 gives true here and false there; a DBNull value
                    // throws InvalidCastException.
                    bool ret = dr.Read() ? Convert.ToBoolean(dr["IsAudit"]) : false;
                    // The reader is closed and disposed before returning, since it is not wrapped
                    // in a using block.
                    dr.Close();
                    dr.Dispose();
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 更新 选择任务 根据 联系人分类
        /// </summary>
        /// <param name="style">风格类型编码集合</param>
        public void UpdateStyleShowSaleTask(string[] style)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // The batch first empties CRM_InterunitShowSaleTask, so afterwards the table holds
                // exactly the styles passed in, which is what SelectStyleSaleTask reads.
                sql.Append("delete from CRM_InterunitShowSaleTask ;");
                if (style == null)
                {
                    // A null array is treated as empty, which leaves only the delete and clears
                    // every row.
                    style = new string[0];
                }

                for (int i = 0; i < style.Length; i++)
                {
                    // Each style gets its own insert with a numbered placeholder, e.g. two styles
                    // give inserts using @style0 and @style1 after the delete, all sent as one
                    // command; the values are inserted without a column list.
                    sql.AppendFormat("insert into CRM_InterunitShowSaleTask values(@style{0});", i);
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    for (int i = 0; i < style.Length; i++)
                    {
                        // Parameters use the same index as the placeholders built above, so both
                        // loops must cover the same array.
                        DbInstance.AddInParameter(cmd, string.Format("style{0}", i), DbType.String, style[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
       
        /// <summary>
        /// 获取 选择任务 根据 联系人分类
        /// </summary>
        /// <returns>包含联系人分类</returns>
        public DataTable SelectStyleSaleTask()
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select  styleId from CRM_InterunitShowSaleTask  "))
                {
                    // Returns every styleId row stored by UpdateStyleShowSaleTask; an empty table
                    // means no styles are stored.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
       
        /// <summary>
        /// 联系人模块 GridView 显示联系人名字
        ///  名字   技术支持API(批量查找 转DATATABLE类型)
        /// </summary>
        /// <returns>包含联系人名称</returns>
        public DataTable SelectInterunitByTypeIds(List<string> lst)
        {
            try
            {
                DataTable result = new DataTable();
                List<string> paramNameList = new List<string>();
                // Unlike SelectInterunitNamesByTypeIds, a null list is accepted here and, like an
                // empty one, returns a DataTable with no columns.
                if (lst != null && lst.Count > 0)
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        paramNameList.Add(string.Format("@typeID{0}", i));//拼装联系人的编号
                    }
                    // typeId and CreatorTypeID come back beside Name, so each row can be matched
                    // to its input id; placeholders are numbered as in
                    // SelectInterunitNamesByTypeIds.
                    string sql = string.Format("select typeId,CreatorTypeID,[Name] from Crm_interunit where  typeId in({0})", string.Join(",", paramNameList));
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("typeID{0}", i), DbType.String, lst[i]);
                        }

                        result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        #region 与审核相关的方法
        /// <summary>
        /// 获取具有联系人风格类型审核权限的人
        /// </summary>
        /// <param name="styleTypeId"></param>
        /// <param name="employeeTypeId"></param>
        /// <returns>第一个表是 判断是否第一次审核，第二个表为人确定是否具有权限</returns>
        public DataSet SelectInterunitStyleAudit(string styleTypeId, string employeeTypeId)
        {
            try
            {
                // Two statements in one batch give two tables: the first holds one count of audit
                // rows for the style, and the second holds the employee's id only if they may
                // audit it. RangeType 0 rows name the auditor directly in ExamineeID; RangeType 1
                // rows name a duty, which is expanded through CRM_DutyTable and CRM_DutyCoEmployee
                // to its members. An empty second table means the employee is in neither list.
                const string sql = @"
                                SELECT COUNT(1) FROM CRM_InterunitStyleExamineCoEmployee WHERE [StyleTypeID] = @styleTypeId;
                                SELECT  a.EmployeeTypeID
                                FROM    (
                                         SELECT [ExamineeID] AS EmployeeTypeID
                                         FROM   CRM_InterunitStyleExamineCoEmployee
                                         WHERE  [RangeType] = 0 AND
                                                [StyleTypeID] = @styleTypeId
                                         UNION
                                         SELECT c.[CoEmployeeTypeID] AS EmployeeTypeID
                                         FROM   CRM_InterunitStyleExamineCoEmployee AS a
                                         INNER JOIN [dbo].[CRM_DutyTable] AS b
                                                ON a.[ExamineeID] = b.[TypeID]
                                         INNER JOIN [dbo].[CRM_DutyCoEmployee] AS c
                                                ON b.[TypeID] = c.[DutyTypeID]
                                         WHERE  a.[RangeType] = 1 AND
                                                [StyleTypeID] = @styleTypeId
                                        ) AS a
                                WHERE   a.[EmployeeTypeID] = @EmployeeTypeID
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                // This method has no CrmCustomException clause, so such an exception would also
                // land here and be logged and wrapped like any other error.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 获取指定联系人的审核人 style(风格编号) 为主键
        /// </summary>
        /// <param name="styleId"></param>
        /// <returns></returns>
        public DataTable SelectInterunitAuditUser(int styleId)
        {
            try
            {
                // The first statement looks up the style's TypeID by numeric ID; if no style has
                // that ID, @tTypeID stays NULL, the final comparison matches nothing, and an empty
                // table is returned.
                const string sql = @"
                                DECLARE @tTypeID VARCHAR(30)
                                SELECT TOP 1
                                        @tTypeID = [TypeID]
                                FROM    [dbo].[CRM_InterunitStyle] AS a
                                WHERE   a.[ID] = @ID

                                SELECT DISTINCT
                                        @ID as ID,a.[ExamineeID] AS TypeID,b.[Name]
                                FROM    (
                                         SELECT [StyleTypeID],[ExamineeID]
                                         FROM   CRM_InterunitStyleExamineCoEmployee
                                         WHERE  [RangeType] = 0
                                         UNION
                                         SELECT a.[StyleTypeID],c.[CoEmployeeTypeID]
                                         FROM   CRM_InterunitStyleExamineCoEmployee AS a
                                         INNER JOIN [dbo].[CRM_DutyTable] AS b
                                                ON a.[ExamineeID] = b.[TypeID]
                                         INNER JOIN [dbo].[CRM_DutyCoEmployee] AS c
                                                ON b.[TypeID] = c.[DutyTypeID]
                                         WHERE  a.[RangeType] = 1
                                        ) AS a
                                INNER JOIN [dbo].[CRM_Employee] AS b
                                        ON a.[ExamineeID] = b.[TypeID]
                                WHERE   [a].[StyleTypeID] = @tTypeID AND b.IsActive = 1
                                ";
                // The result echoes @ID in an ID column and keeps only active employees (IsActive
                // = 1). DISTINCT drops a person reached both directly and through a duty. In the
                // union, the second branch's CoEmployeeTypeID appears under the first branch's
                // column name ExamineeID, which the join to CRM_Employee uses.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // For example, ID 7 for a style with one auditor named directly and a duty of
                    // two members, one of them that same auditor, yields two rows, each carrying
                    // ID 7.
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, styleId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 获取指定联系人的审核人的技术支持 styleId联系人风格编码(原风格即使已经删除的也可利用TypeId编码该查找审核人信息 )
        /// </summary>
        /// <param name="styleId">联系人源style风格编码</param>
        /// <returns></returns>
        public DataTable SelectInterunitAuditUser(string styleId)
        {
            try
            {
                // Uses the same auditor union as the overload taking an int, but filters on the
                // style TypeID directly, so no CRM_InterunitStyle row is needed. There is no
                // IsActive filter and no ID column, so inactive employees are returned too.
                const string sql = @"
                                SELECT DISTINCT
                                        a.[ExamineeID] AS TypeID,b.[Name]
                                FROM    (
                                         SELECT [StyleTypeID],[ExamineeID]
                                         FROM   CRM_InterunitStyleExamineCoEmployee
                                         WHERE  [RangeType] = 0
                                         UNION
                                         SELECT a.[StyleTypeID],c.[CoEmployeeTypeID]
                                         FROM   CRM_InterunitStyleExamineCoEmployee AS a
                                         INNER JOIN [dbo].[CRM_DutyTable] AS b
                                                ON a.[ExamineeID] = b.[TypeID]
                                         INNER JOIN [dbo].[CRM_DutyCoEmployee] AS c
                                                ON b.[TypeID] = c.[DutyTypeID]
                                         WHERE  a.[RangeType] = 1
                                        ) AS a
                                INNER JOIN [dbo].[CRM_Employee] AS b
                                        ON a.[ExamineeID] = b.[TypeID]
                                WHERE   [a].[StyleTypeID] = @tTypeID
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@tTypeID", DbType.String, styleId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        #endregion

        #region  联系人相关信息刷新

        public void InterunitLastInfoRefresh(int flag)
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitIniLastChangeInfo"))
                {
                    // flag is forwarded unchanged; what each value refreshes is decided by the
                    // procedure.
                    DbInstance.AddInParameter(sqlCommand, "Flag", DbType.Int32, flag);
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        #endregion
    }
}
