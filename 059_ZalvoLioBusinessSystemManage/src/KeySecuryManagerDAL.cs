/*
 * Data access for the encryption-lock settings stored on CRM_LoginUser rows. It offers a paged,
 * filtered list through a stored procedure, bulk changes to the lock state of chosen logins, a
 * check for whether a lock number is already held, and the binding of a lock number and rank to
 * one login. BindKey runs CheckUseed first and returns -1 without writing when any row, including
 * the target login itself, already holds that number. Every public method lets CrmCustomException
 * pass through, logs DbException and other exceptions under separate texts, and rethrows them as
 * ProgramException.
 */
using ZalvoLio.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace ZalvoLio.Business.SystemManage
{
    public class KeySecuryManagerDAL : CrmDalBase
    {

        #region 查询获取加密锁
        /// <summary>
        /// 查询获取加密锁
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="key"></param>
        /// <param name="style"></param>
        /// <param name="department"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public DataTable GetSecuryKey(int pageIndex, int pageSize, string key, int? style, string department, out int rowCount)
        {
            // Only a non-empty keyword passes through StringExt.ReplaceSqlInjectChar; a null or
            // empty one is bound as it is.
            if (!string.IsNullOrEmpty(key))
            {
                key = Common.Util.StringExt.ReplaceSqlInjectChar(key);
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_KeyCecuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@keywords", DbType.String, key);
                    DbInstance.AddInParameter(cmd, "@department", DbType.String, department);
                    // The nullable int style is bound to @employeeType with DbType.String.
                    DbInstance.AddInParameter(cmd, "@employeeType", DbType.String, style);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    
                    // An output parameter can only be read after the command has run, which is why
                    // rowCount is fetched after ExecuteDataSet.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // rowCount comes from the procedure's @RowCount output, not from the number of
                    // rows in the returned page.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return result;
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;

            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
        #region 加密锁操作
        /// <summary>
        /// 加密锁操作 0解锁1锁定2清除绑定
        /// </summary>
        public int SecuryKeyOperation(List<int> ids, int opFlag)
        {
            try
            {
                // A null or empty id list does no database work and returns 1.
                if (ids != null && ids.Count > 0)
                {
                    string sta = "";
                    // opFlag 0 sets OpenLock to 0, 1 sets it to 1, and 2 clears LockNum to an
                    // empty string. The ids are joined into the IN clause, so ids [3, 7] give
                    // "where id in(3,7)".
                    if (opFlag == 0)
                    {
                        sta = " update CRM_LoginUser set OpenLock=0 where id in(" + String.Join(",", ids) + ")";
                    }
                    else if (opFlag == 1)
                    {
                        sta = "update CRM_LoginUser set OpenLock=1 where id in(" + String.Join(",", ids) + ")";
                    }
                    else if (opFlag == 2)
                    {
                        sta = " update CRM_LoginUser set LockNum='' where id in(" + String.Join(",", ids) + ")";
                    }

                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sta))
                    {
                        // Returns the number of CRM_LoginUser rows changed; ids that match no row
                        // add nothing to it.
                        return DbInstance.ExecuteNonQuery(cmd);
                    }
                }
                else
                {
                    return 1;
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;

            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 验证加密锁是否已被绑定
        /// <summary>
        /// 验证加密锁是否已被绑定
        /// </summary>
        /// <param name="lockNum"></param>
        /// <returns></returns>
        public int CheckUseed(string lockNum)
        {
            try
            {
                String sta = " select 1 from CRM_LoginUser where LockNum=@lockNum";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sta))
                {
                    DbInstance.AddInParameter(cmd, "@lockNum", DbType.String, lockNum);
                    DataTable dataTab = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Several logins holding the same number return several rows; any row at all
                    // gives 1.
                    if (dataTab != null && dataTab.Rows.Count > 0)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;

            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
        #region 绑定加密锁
        /// <summary>
        /// 绑定加密锁
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="lockNum"></param>
        /// <param name="lockRank"></param>
        /// <returns></returns>
        public int BindKey(int loginId, string lockNum, int lockRank)
        {
            try
            {
                string sta = "";
                // A lock number already held by any login, including the one being bound, gives -1
                // and nothing is written.
                if (CheckUseed(lockNum) > 0)
                {
                    return -1;
                }
                sta = "update CRM_LoginUser set LockNum=@lockNum,LockRank=@lockRank where id=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sta))
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, loginId);
                    DbInstance.AddInParameter(cmd, "@lockNum", DbType.String, lockNum);
                    DbInstance.AddInParameter(cmd, "@lockRank", DbType.Int32, lockRank);
                    // Returns the number of rows updated, which is 0 when no row has that id;
                    // callers can therefore tell -1 (number in use) from 0 (no such login).
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;

            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }
        #endregion
    }
}
