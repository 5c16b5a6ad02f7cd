/*
 * Reads and writes mail address book entries stored in CRM_ExMailAddresslist; each entry holds an
 * owning employee TypeID, a display name and an address, and is addressed by ID. Insert, update
 * and delete return the number of affected rows, while the single-entry and list lookups return
 * the first result table of their query. The list and the duplicate-name count only look at
 * entries whose EmployeeTypeID equals CurrentUserInfo.TypeID, and the list also leaves out rows
 * flagged as groups. Most failures are logged and rethrown as ProgramException, while
 * CrmCustomException passes through unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    public class MailAddressBookManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 增加邮箱通讯录条目
        /// </summary>
        public int InsertMailAddressBookItem(MailAddressBookItemInfo item)
        {

            // The new entry belongs to the employee TypeID carried by item, not to
            // CurrentUserInfo. The model's Name is stored in the MailName column.
            string sql = @"insert into CRM_ExMailAddresslist([EmployeeTypeID],[MailName],[MailAddress]) values (@EmployeeTypeID,@MailName,@MailAddress)";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "MailName", DbType.String, item.Name);
                    DbInstance.AddInParameter(comm, "MailAddress", DbType.String, item.MailAddress);

                    // The value returned is the number of rows the insert affected.
                    return DbInstance.ExecuteNonQuery(comm);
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
        /// 更新邮箱通讯录条目
        /// </summary>
        public int UpdateMailAddressBookItem(MailAddressBookItemInfo item)
        {

            string sql = @"Update CRM_ExMailAddresslist set [MailName]=@MailName,[MailAddress]=@MailAddress Where ID=@ID";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "MailName", DbType.String, item.Name);
                    DbInstance.AddInParameter(comm, "MailAddress", DbType.String, item.MailAddress);
                    // The row to change is found by item.ID. Only the name and address are
                    // rewritten; the owner stays as it was, and an unknown ID makes the method
                    // return 0.
                    DbInstance.AddInParameter(comm, "ID", DbType.Int32, item.ID);
                    return DbInstance.ExecuteNonQuery(comm);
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
        /// 删除邮箱通讯录条目
        /// </summary>
        public int DeleteMailAddressBookItem(System.Collections.Generic.List<int> idLst)
        {
            try
            {
                // The ids are joined directly into the IN list; for example, a list holding 3 and
                // 7 becomes "in(3,7)". Because they are ints, no quoting is needed. The return
                // value is the number of rows deleted.
                string sql = "Delete from CRM_ExMailAddresslist where id in(" + string.Join(",", idLst) + ")";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    // The command carries no parameters, because the ids are already part of the
                    // SQL text.
                    return DbInstance.ExecuteNonQuery(comm);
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
        /// 获取邮箱通讯录内容（单条）
        /// </summary>
        public DataTable SelectMailAddressInfo(int id)
        {
            string sql = @"select * from CRM_ExMailAddresslist where ID =@id";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "id", DbType.Int32, id);
                    // Returns a table with every column of the matching entry, or an empty table
                    // when no row has this ID.
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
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
        /// 获取邮箱通讯录内容（列表）
        /// </summary>
        public DataTable SelectMailAddressInfoList(string Keywords)
        {
            // ISNULL turns a missing IsGroup into 0, so rows without the flag count as ordinary
            // entries and only rows with IsGroup = 1 are left out.
            string sql = @"select * from CRM_ExMailAddresslist where ISNULL(IsGroup,0)<>1 AND EmployeeTypeID=@employeeTypeId ";
            // The keyword filter is appended only for non-blank input. It matches the text
            // anywhere in the name or in the address, so "li" finds any name or address that
            // contains those two letters.
            if (!string.IsNullOrWhiteSpace(Keywords)) sql += @"And (MailName like '%'+@keyWords+'%' or MailAddress like '%'+@keyWords+'%')";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "employeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    // The keyWords parameter is bound under the same test that added its
                    // placeholder, so the two stay in step; blank keywords add neither.
                    if (!string.IsNullOrWhiteSpace(Keywords)) DbInstance.AddInParameter(comm, "keyWords", DbType.String, Keywords);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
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
        /// 判断是否重复
        /// </summary>
        /// <param name="name">检测的名字</param>
        /// <param name="oldID">如oldID跟 检测的记录匹配，则不管重名</param>
        /// <returns></returns>
        public int SelectNameCount(string name, int? oldID)
        {
            // With oldID set, that record is left out of the count, so an edit that keeps its own
            // name is not reported as a duplicate. The count covers only the current user's
            // entries.
            string sql = oldID.HasValue ? "select count(0) from CRM_ExMailAddresslist where MailName =@name And EmployeeTypeID=@employeeTypeId And Id<>@oldID" : "select count(0) from CRM_ExMailAddresslist where MailName =@name And EmployeeTypeID=@employeeTypeId";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "name", DbType.String, name);
                    DbInstance.AddInParameter(comm, "employeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    // oldID is bound only when the chosen SQL text contains @oldID, following the
                    // same HasValue test used to pick that text.
                    if (oldID.HasValue) DbInstance.AddInParameter(comm, "oldID", DbType.Int32, oldID);
                    // count(0) always returns one row, so the scalar converts to the number of
                    // clashing names, which is 0 when the name is free.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(comm));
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
