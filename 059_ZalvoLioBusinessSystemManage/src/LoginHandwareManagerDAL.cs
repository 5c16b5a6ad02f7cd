/*
 * Database access for login hardware records. Insert passes the user id, hardware type and
 * hardware id to the spCRM_LoginHandwareAdd procedure, and SelectLoginHandwareDetial reads
 * CRM_LoginHandware with a parameterised query. Both methods log database errors with the
 * data-access message and other non-CRM errors as unknown, then throw a ProgramException with code
 * -1.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.Linq;
using System.Data;

namespace ZalvoLio.Business.SystemManage
{
    public class LoginHandwareManagerDAL:CrmDalBase
    {
        public void Insert(LoginHandwareInfo loginHandware)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LoginHandwareAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeId", DbType.String, loginHandware.UserTypeId);
                    // The enum is sent as its underlying int, so stored HardwareType values follow
                    // the LoginStyle numbering.
                    DbInstance.AddInParameter(dbCommand, "HardwareType", DbType.Int32, (int)loginHandware.HardwareType);
                    DbInstance.AddInParameter(dbCommand, "HardwareId", DbType.String, loginHandware.HardwareId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch(ZalvoLio.Common.Exception.CrmCustomException)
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
        /// <param name="userTypeId"></param>
        public DataTable SelectLoginHandwareDetial(string userTypeId)
        {
            // TOP 1 with ORDER BY Id DESC returns only the row with the highest Id for the user,
            // so even when several rows exist for one user the table has zero rows or one.
            string strSql = "SELECT Top 1 Id, UserTypeId, HardwareType, HardwareId from dbo.CRM_LoginHandware where UserTypeId=@UserTypeId Order by Id desc";
            try
            {
                using (System.Data.Common.DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                     // The user id is bound as a parameter, not pasted into strSql, so its text is
                     // compared as a value against UserTypeId.
                     DbInstance.AddInParameter(dbCommand, "UserTypeId", DbType.String, userTypeId);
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
