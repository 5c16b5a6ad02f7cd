/*
 * Manages the lock keys bound to CRM login users: a paged, filtered list, bulk lock, unlock or
 * clear actions, a check for whether a key number is taken, and binding a key to a login. The list
 * comes from a stored procedure that also reports the total row count through an output parameter.
 * Bulk actions and binding write directly to CRM_LoginUser with SQL text. Binding calls the
 * taken-key check first and stops on a match. Errors are handled the same way throughout:
 * CrmCustomException is rethrown as is, and any other exception is logged and wrapped in
 * ProgramException.
 */
namespace ZalvoLio.DAL
{
    using ZalvoLio.Model;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using static ZalvoLio.Common.Resources.UILang;

    public class KeySecuryManagerDAL : CrmDalBase
    {
 
        /// <summary>
        /// 获得锁匙安全管理列表
        /// </summary>
        public DataTable GetSecuryKey(int pageIndex, int pageSize, string key, int? style, string department, out int rowCount)
        {
            // Only a non-empty key goes through ReplaceSqlInjectChar; null and empty strings reach
            // the procedure unchanged.
            if (!string.IsNullOrEmpty(key))
            {
                key = key.ReplaceSqlInjectChar();
            }
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_KeyCecuryList"))
                {
                    base.DbInstance.AddInParameter(command, "@keywords", DbType.String, key);
                    DbInstance.AddInParameter(command, "@department", DbType.String, department);
                    DbInstance.AddInParameter(command, "@employeeType", DbType.String, style);
                    DbInstance.AddInParameter(command, "@PageIndex", DbType.Int32, pageIndex);
                    base.DbInstance.AddInParameter(command, "@PageSize", DbType.Int32, pageSize);
                    // The output parameter is sized at 4 bytes, the width of an Int32.
                    DbInstance.AddOutParameter(command, "@RowCount", DbType.Int32, 4);
                    DataTable table = base.DbInstance.ExecuteDataSet(command).Tables[0];
                    // Output parameters are filled only once the command has run, so rowCount has
                    // to be read after ExecuteDataSet. It holds the total number of matches, not
                    // the number of rows in the returned page.
                    rowCount = Convert.ToInt32(base.DbInstance.GetParameterValue(command, "@RowCount"));
                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
        
 
        /// <summary>
        /// 锁匙管理操作,0解锁 1锁定 2清空
        /// </summary>
        public int SecuryKeyOperation(List<int> ids, int opFlag)
        {
            try
            {
                // A null or empty list skips the database entirely and the method returns 1, the
                // value reported when nothing was updated.
                if (ids != null && ids.Count > 0)
                {
                    string str = "";
                    if (opFlag == 0)
                    {
                        // The ids are ints, so joining them yields only digits and commas; for [3,
                        // 7] the clause becomes in(3,7).
                        str = " update CRM_LoginUser set OpenLock=0 where id in(" + string.Join(",", ids) + ")";
                    }
                    else if (opFlag == 1)
                    {
                        str = "update CRM_LoginUser set OpenLock=1 where id in(" + string.Join(",", ids) + ")";
                    }
                    else if (opFlag == 2)
                    {
                        // Flag 2 sets LockNum to an empty string, which removes the key number but
                        // leaves OpenLock as it was.
                        str = " update CRM_LoginUser set LockNum='' where id in(" + string.Join(",", ids) + ")";
                    }
                    using (DbCommand command = base.DbInstance.GetSqlStringCommand(str))
                    {
                        // Returns the number of rows updated, which can be lower than ids.Count
                        // when some ids have no matching row.
                        return base.DbInstance.ExecuteNonQuery(command);
                    }
                }
                return 1;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
        
 
        /// <summary>
        /// Returns 1 if any login row holds this key number and 0 if none does; the key is sent as
        /// a parameter.
        /// </summary>
        public int CheckUseed(string lockNum)
        {
            try
            {
                string str = " select 1 from CRM_LoginUser where LockNum=@lockNum";
                using (DbCommand command = DbInstance.GetSqlStringCommand(str))
                {
                    DbInstance.AddInParameter(command, "@lockNum", DbType.String, lockNum);
                    DataTable table = DbInstance.ExecuteDataSet(command).Tables[0];
                    if ((table != null) && (table.Rows.Count > 0))
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
        
 
        /// <summary>
        /// 锁匙绑定
        /// </summary>
        public int BindKey(int loginId, string lockNum, int lockRank)
        {
            try
            {
                string sqlQuery = "";
                // The check covers every login, including the target one, so binding a key that
                // this login already holds also returns -1.
                if (CheckUseed(lockNum) > 0)
                {
                    return -1;
                }
                sqlQuery = "update CRM_LoginUser set LockNum=@lockNum,LockRank=@lockRank where id=@id";
                using (DbCommand command = base.DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    base.DbInstance.AddInParameter(command, "@id", DbType.Int32, loginId);
                    base.DbInstance.AddInParameter(command, "@lockNum", DbType.String, lockNum);
                    base.DbInstance.AddInParameter(command, "@lockRank", DbType.Int32, lockRank);
                    // Returns the affected row count: 1 when the login exists, 0 when no row has
                    // that id.
                    return base.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
    }
}
