/*
 * Data access for the hardware-binding tables, the limit table and the MAC table, both keyed by
 * EmployeeTypeID. Each method builds a parameterized command on DbInstance, runs it and converts
 * failures the same way: CrmCustomException passes through unchanged, while DbException and any
 * other exception are written to the log with a localized prefix and the full exception text, then
 * rethrown as ProgramException carrying the message and code -1. Delete and SelectLimitInfo send
 * two statements in one batch, and saving settings and checking a login go through stored
 * procedures.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Plugin.BindHardware
{
    /// <summary>
    /// 限制管理。
    /// </summary>
    public class LimitManageDAL : CrmDalBase
    {
        /// <summary>
        /// 删除限制限制规则。
        /// </summary>
        public void Delete(string employeeTypeID)
        {
            try
            {
                // One batch clears both the rule row and every MAC row of the type, so MAC entries
                // are removed together with their rule rather than left behind.
                string sql = @"
                    delete from T_ZalvoLio_Plugin_BindHardware_Limit where EmployeeTypeID=@EmployeeTypeID;
                    delete from T_ZalvoLio_Plugin_BindHardware_MAC where EmployeeTypeID=@EmployeeTypeID;
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    //执行非查询的SQL语句操作
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                //记录异常日志
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message is carried into the new exception; the full exception text with
                // its stack is kept only in the log line written above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Adds one MAC row per call; nothing here checks for an existing row with the same type
        /// and MAC, so duplicate handling is left to the table.
        /// </summary>
        public void InsertMac(string employeeTypeID, string mac, DeviceType device)
        {
            try
            {
                string insertSql = "INSERT INTO dbo.T_ZalvoLio_Plugin_BindHardware_MAC(EmployeeTypeID, MAC,Device)"
                    + "values(@EmployeeTypeID, @MAC,@Device)";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(insertSql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "MAC", DbType.String, mac);
                    // The enum is stored as its number, so PC is written as 1 and Mobile as 2.
                    DbInstance.AddInParameter(cmd, "Device", DbType.Int32, (int)device);
                    //执行非查询的SQL语句操作
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                //记录异常日志
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Table order in the returned DataSet follows the statement order: Tables[0] holds the
        /// limit rows and Tables[1] the MAC rows, and LimitManager.GetLimit depends on this order.
        /// </summary>
        public DataSet SelectLimitInfo(string employeeTypeID)
        {
            try
            {
                string sql = @"
                    select * from T_ZalvoLio_Plugin_BindHardware_Limit where EmployeeTypeID=@EmployeeTypeID;
                    select * from T_ZalvoLio_Plugin_BindHardware_MAC where EmployeeTypeID=@EmployeeTypeID;
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                //记录异常日志
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Saves the rule fields and the MAC list in one stored procedure call; macXML is passed
        /// through as a plain string, so its layout is whatever the procedure expects.
        /// </summary>
        public void Update(LimitInfo limit, string macXML)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_ZalvoLio_Plugin_BindHardware_SetLimit"))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, limit.EmployeeTypeID);
                    // The nullable time and flag values are passed as they are, so an unset field
                    // reaches the procedure as a null value.
                    DbInstance.AddInParameter(cmd, "AllowBeginTime", DbType.DateTime, limit.AllowBeginTime);
                    DbInstance.AddInParameter(cmd, "AllowEndTime", DbType.DateTime, limit.AllowEndTime);
                    DbInstance.AddInParameter(cmd, "AllowMobile", DbType.Boolean, limit.AllowMobile);
                    DbInstance.AddInParameter(cmd, "OnlyWorkday", DbType.Boolean, limit.OnlyWorkday);
                    DbInstance.AddInParameter(cmd, "macXML", DbType.String, macXML);

                    //执行非查询的存储过程操作
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                //记录异常日志
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        public DataRow CheckLimit(string employeeTypeID, bool isWorkday, bool isMobile, string mac)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_ZalvoLio_Plugin_BindHardware_CheckLimit"))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "IsWorkday", DbType.Boolean, isWorkday);
                    DbInstance.AddInParameter(cmd, "IsMobile", DbType.Boolean, isMobile);
                    DbInstance.AddInParameter(cmd, "MAC", DbType.String, mac);
                    DbInstance.AddOutParameter(cmd, "Error", DbType.String, 100);
                    //执行非查询的存储过程操作
                    DbInstance.ExecuteNonQuery(cmd);
                    // Only the first row of the first result set is used; when the procedure
                    // returns no rows the method returns null instead of an empty row.
                    var dt=DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    return null;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                //记录异常日志
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
