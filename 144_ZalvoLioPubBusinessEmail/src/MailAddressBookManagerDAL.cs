/*
 * Runs the SQL behind the address book against the CRM_ExMailAddresslist table through the
 * Enterprise Library DbInstance, one command per call, and returns affected-row counts, DataTables
 * or a scalar count to MailAddressBookManager. Every method shares the same error pattern. A
 * CrmCustomException is rethrown unchanged, a DbException is logged as a data access error, and
 * any other exception is logged as an unknown error. Both logged cases are rethrown as a
 * ProgramException carrying the original message and -1. Values travel as named parameters except
 * in the delete, where the integer IDs are joined into the statement text.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
namespace ZalvoLio.PubBusiness.Email
{
    public class MailAddressBookManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加地址簿项
        /// </summary>
        /// <param name="item"></param>
        public int InsertMailAddressBookItem(MailAddressBookItemInfo item)
        {
            string sql =
                " insert into CRM_ExMailAddresslist([EmployeeTypeID],[MailName],[MailAddress])"
                + "	values (@EmployeeTypeID,@MailName,@MailAddress)";
            try
            {
                // The using block disposes the command once it has run; the return value is
                // ExecuteNonQuery's affected-row count, which the manager does not use.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // EmployeeTypeID is bound as a string, matching the string type ID used by the
                    // list and name-count queries.
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "MailName", DbType.String, item.Name);
                    DbInstance.AddInParameter(cmd, "MailAddress", DbType.String, item.MailAddress);
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 更新地址簿项
        /// </summary>
        /// <param name="item"></param>
        public int UpdateMailAddressBookItem(MailAddressBookItemInfo item)
        {
            // The update matches on ID alone and sets only name and address, so an item's
            // EmployeeTypeID never changes here.
            string sql =
                "Update CRM_ExMailAddresslist set [MailName]=@MailName,[MailAddress]=@MailAddress Where ID=@ID";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "MailName", DbType.String, item.Name);
                    DbInstance.AddInParameter(cmd, "MailAddress", DbType.String, item.MailAddress);
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, item.ID);
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除地址簿项
        /// </summary>
        /// <param name="idLst"></param>
        public int DeleteMailAddressBookItem(List<int> idLst)
        {
            try
            {
                // Each int is written straight into the statement, e.g. IDs 3, 7 and 9 give where
                // id in(3,7,9); the caller must not pass an empty list, since in() is not valid
                // SQL.
                string sql = "Delete from CRM_ExMailAddresslist where id in(" + string.Join(",", idLst) + ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取单一地址簿项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectMailAddressInfo(int id)
        {
            string sql =
                 " select * from CRM_ExMailAddresslist where ID =@id";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    // The first table of the data set is returned even when it is empty; a missing
                    // ID shows up as zero rows, which the manager turns into a not-found error.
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 获取某个地址簿列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="Keywords"></param>
        /// <returns></returns>
        public DataTable SelectMailAddressInfoList(string usertypeid, string Keywords)
        {
            string sql =
                " select * from CRM_ExMailAddresslist where ISNULL(IsGroup,0)<>1 AND EmployeeTypeID=@usertypeid ";
            if (!string.IsNullOrWhiteSpace(Keywords))
            {
                // The base text ends in a space so the appended And clause joins cleanly; with
                // keyword abc, a row matches when either MailName or MailAddress contains abc
                // anywhere.
                sql += "And (MailName like '%'+@keyWords+'%' or MailAddress like '%'+@keyWords+'%')";
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "usertypeid", DbType.String, usertypeid);
                    // The same test as above gates the parameter, so @keyWords is added only when
                    // the clause that uses it is present; the value first passes through
                    // ReplaceSqlInjectChar.
                    if (!string.IsNullOrWhiteSpace(Keywords))
                    {
                        DbInstance.AddInParameter(cmd, "keyWords", DbType.String, Keywords.ReplaceSqlInjectChar());
                    }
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 验证名称是否已使用
        /// </summary>
        /// <param name="name"></param>
        /// <param name="oldID"></param>
        /// <param name="usertypeid"></param>
        /// <returns></returns>
        public int SelectNameCount(string name, int? oldID, string usertypeid)
        {
            // oldID picks one of two texts. With null, every same-name row in the type counts.
            // With an ID, that row is left out, e.g. editing ID 5 named Sales while ID 8 is also
            // Sales gives a count of 1.
            string sql =
                oldID != null ?
                "select count(0) from CRM_ExMailAddresslist where MailName =@name And EmployeeTypeID=@usertypeid And Id<>@oldID" :
                "select count(0) from CRM_ExMailAddresslist where MailName =@name And EmployeeTypeID=@usertypeid";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    DbInstance.AddInParameter(cmd, "usertypeid", DbType.String, usertypeid);
                    // @oldID is bound only when the chosen text refers to it.
                    if (oldID != null)
                    {
                        DbInstance.AddInParameter(cmd, "oldID", DbType.Int32, oldID);
                    }
                    // count(0) returns one row, and Convert.ToInt32 turns the object from
                    // ExecuteScalar into the int that the manager compares with zero.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }

            }
            catch (CrmCustomException )
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
