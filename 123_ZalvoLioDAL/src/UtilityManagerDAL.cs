/*
 * Reads system-level values: a serial number produced by a stored procedure, plus the database
 * version and patch-pack version strings stored in CRM_SystemParameter. Each method uses the same
 * error wrapping as the other data classes here: CrmCustomException passes through, and database
 * and other exceptions are logged and rethrown as ProgramException.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL 
{
	public class UtilityManagerDAL : CrmDalBase
	{
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="obType">业务类型</param>
        /// <param name="ownerTypeID">拥有者</param>
        /// <returns>序列号</returns>
        public string GetSerialNumberTypeID(CrmBizObjectType obType, string ownerTypeID)
        {
            try
            {
                // The owner key is replaced by the result of StringExt.ReplaceSqlInjectChar before
                // it is bound, so the procedure receives the processed value.
                ownerTypeID = StringExt.ReplaceSqlInjectChar(ownerTypeID);
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetSerialNumber"))
	            {
                    this.DbInstance.AddInParameter(cmd, "@chvObject", System.Data.DbType.String, obType);
                    this.DbInstance.AddInParameter(cmd, "@chvOwnerTypeID", System.Data.DbType.String, ownerTypeID);
                    // The serial number comes back through an output parameter sized to 30
                    // characters. It is read only after ExecuteNonQuery, because output values are
                    // filled in when the command runs.
                    this.DbInstance.AddOutParameter(cmd, "@chvSerialNumber", System.Data.DbType.String, 30);
                    this.DbInstance.ExecuteNonQuery(cmd);

                    return this.DbInstance.GetParameterValue(cmd, "@chvSerialNumber").ToString();	
                }            
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <returns>版本号</returns>
        public string GetCRMVer()
        {
            try
            {
                string sql = "select [Value] from CRM_SystemParameter where Parameter='DBVersion'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteScalar returns null only when there is no DBVersion row, and that
                    // case becomes a BusinessException with CRMVER_NULL. A row that exists but has
                    // a NULL Value is not null here and goes on to ToString.
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj == null)
                    {
                        throw new BusinessException(UILang.Base.CRMVER_NULL);
                    }
                    return obj.ToString();
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取补丁包版本号
        /// </summary>
        /// <returns>补丁包版本号</returns>
        public string GetCRMVerPack()
        {
            try
            {
                string sql = "select [Value] from CRM_SystemParameter where Parameter='PackVersion'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Uses the same check as GetCRMVer, for the PackVersion row: a missing row
                    // throws a BusinessException with CRMVERPACK_NULL.
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj == null)
                    {
                        throw new BusinessException(UILang.Base.CRMVERPACK_NULL);
                    }
                    return obj.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
	}
}
