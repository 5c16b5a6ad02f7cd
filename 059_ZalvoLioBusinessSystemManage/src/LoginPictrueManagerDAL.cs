/*
 * Database access for login pictures in CRM_LoginPicture. It covers paged listing, lookup of
 * several rows by id, adding, editing, deleting, setting or clearing a row's ShowDate, and
 * fetching the pictures for bounds derived from the current time. Stored procedures handle
 * listing, adding, editing and the time-based lookup, while lookup by id, delete and the ShowDate
 * changes use SQL text built here. Results come back as raw DataTables or integers. Every method
 * lets CrmCustomException through, logs database errors with the data-access message and other
 * errors as unknown, then throws ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using System.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.SystemManage
{
    public class LoginPictrueManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 选择列表
        /// </summary>
        /// <param name="filter"></param>
        public DataTable SelectLoginPictrueList(FilterBaseWithPager filter)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LoginPictrueList"))
                {
                    // PageIndex and PageSize are passed as given, and the procedure applies them.
                    DbInstance.AddInParameter(dbCommand, "pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pagesize", DbType.Int32, filter.PageSize);
                    // An output parameter's value can be read only after the command has run,
                    // which is why TotalCount is fetched after ExecuteDataSet.
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Besides returning the rows, the method writes the procedure's total into
                    // filter.TotalCount, so callers read the count from the filter object they
                    // passed in.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
        /// <summary>
        /// 获得明细
        /// </summary>
        /// <param name="ids"></param>
        public DataTable SelectLoginPictrueDetial(string ids)
        {
            // ids is split before the try block, so a null ids throws NullReferenceException
            // without being logged or wrapped. Each comma-separated item gets its own placeholder:
            // "3,8,12" gives @typeid0,@typeid1,@typeid2 in the IN list, bound below to "3", "8"
            // and "12". Items are not trimmed, so "3, 8" binds " 8", and an empty string still
            // yields one placeholder bound to an empty string.
            var arr = ids.Split(new char[] { ',' }).ToArray();
            List<string> strparm = new List<string>();
            for (int i = 0; i < arr.Length; i++)
            {
                strparm.Add(string.Format("@typeid{0}",i));
            }
            string strSql = "SELECT ID, CreateDate, ShowDate, CreatorTypeID, FileName, FilePath,CurShowDate from dbo.CRM_LoginPicture where id in ("+string.Join(",", strparm)+")";
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // The index i must match the loop above, so each value lands on the
                        // placeholder with the same number.
                        DbInstance.AddInParameter(dbCommand, string.Format("typeid{0}", i), DbType.String, arr[i]);
                    }
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="loginPictrue"></param>
        public int InsertLoginPictrue(LoginPictrueInfo loginPictrue)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LoginPictrueAdd"))
                {
                    // ShowDate and CreatorTypeID are sent only on insert, and the edit procedure
                    // receives neither, so UpdateLoginPictrue cannot change them.
                    DbInstance.AddInParameter(dbCommand, "ShowDate", DbType.DateTime, loginPictrue.ShowDate);
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, loginPictrue.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "FileName", DbType.String, loginPictrue.FileName);
                    DbInstance.AddInParameter(dbCommand, "FilePath", DbType.String, loginPictrue.FilePath);
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The integer the procedure writes into returnvalue is returned unchanged;
                    // this method does not interpret it.
                    int flag = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
                    return flag;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="loginPictrue"></param>
        public int UpdateLoginPictrue( LoginPictrueInfo loginPictrue)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LoginPictrueEdit"))
                {
                    // ID.Value throws InvalidOperationException for a picture without an ID, which
                    // is logged as an unknown error and rethrown as a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, loginPictrue.ID.Value);
                    DbInstance.AddInParameter(dbCommand, "FileName", DbType.String, loginPictrue.FileName);
                    DbInstance.AddInParameter(dbCommand, "FilePath", DbType.String, loginPictrue.FilePath);
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);                    
                    int flag = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
                    return flag;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过数据库的in特性
        /// </summary>
        /// <param name="ids"></param>
        public int DeleteLoginPictrue(List<int> ids)
        {
            try
            {
                //拼接sql
                string strSql = "Delete from CRM_LoginPicture where id in(" + string.Join(",", ids) + ")";
                // The ids are ints joined into the SQL text, so [4, 9] yields in(4,9); the method
                // returns the row count that ExecuteNonQuery reports.
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        public void ReplaceTime(int id,DateTime? dt)
        {
            try
            {
                string strSql = "update CRM_LoginPicture set ShowDate=@t where id =@id";
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "t", DbType.DateTime, dt);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// Writes SQL NULL into ShowDate directly in the statement, so only the id is bound as a
        /// parameter.
        /// </summary>
        public void ClearTime(int id)
        {
            try
            {
                string strSql = "update CRM_LoginPicture set ShowDate=null where id =@id";
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
        /// <summary>
        /// 选择列表
        /// </summary>
        public DataTable SelectCurShowDateUrl()
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LoginPictrueUrl"))
                {
                    // The two bounds come from separate DateTime.Now reads passed through the
                    // ToMorning and ToLateNight extensions. The procedure receives them as
                    // CurrDateMin and CurrDateMax, and the method returns its first result table.
                    DbInstance.AddInParameter(dbCommand, "CurrDateMin", DbType.DateTime, DateTime.Now.ToMorning());
                    DbInstance.AddInParameter(dbCommand, "CurrDateMax", DbType.DateTime, DateTime.Now.ToLateNight());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
    }
}
