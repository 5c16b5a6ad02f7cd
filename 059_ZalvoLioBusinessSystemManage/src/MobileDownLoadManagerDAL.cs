/*
 * Reads every CRM_MobileVersion row flagged IsCurrent = 1 with one fixed SQL query and returns the
 * first result table. Failures are logged and rethrown as ProgramException.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using System;
using System.Data;
using System.Data.Common;


namespace ZalvoLio.Business.SystemManage
{
    public class MobileDownLoadManagerDAL : CrmDalBase
    {
        /// <summary>
        /// SELECT * passes every column of the table through, and nothing here limits the result to
        /// a single row.
        /// </summary>
        const string MOBILE_VERSION_SQL = @"SELECT * FROM dbo.CRM_MobileVersion WHERE IsCurrent = 1";

        public DataTable SelectMobileVersion()
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(MOBILE_VERSION_SQL))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
