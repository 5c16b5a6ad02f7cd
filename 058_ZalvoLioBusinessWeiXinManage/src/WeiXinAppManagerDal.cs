using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Web;

namespace ZalvoLio.Business.WeiXinManage
{
    public enum SoftWare_Plug
    {
        KQGL_Plug = 40,
        /// <summary>
        /// Takes the value 41, the next after the explicit 40 above.
        /// </summary>
        KHQZ_Plug,
    }

    /// <summary>
    /// Data access over the WeiXin company and app tables, issuing SQL through DbInstance and
    /// rethrowing failures as ProgramException with code -1 after logging them.
    /// </summary>
    public class WeiXinAppManagerDal : ZalvoLio.Common.CrmDalBase
    { 
        /// <summary>
        /// 从数据库取得所有公司信息
        /// </summary>
        public DataTable SelectCompanyInfo()
        {
            try
            {
                string strCommand = "SELECT * FROM dbo.CRM_WeiXinCompany";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DataSet result = DbInstance.ExecuteDataSet(dbCommand);
                    // Tables[0] is the single result set of the query: every row and column of
                    // CRM_WeiXinCompany.
                    return result.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Catches are tried in order, so this one must come first; otherwise the general
                // Exception catch below would log and wrap custom exceptions instead of passing
                // them on unchanged.
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe.ToString()));

                // The logged text keeps the full exception, while the ProgramException keeps only
                // its message.
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, so database errors reach the caller
        /// unwrapped. Inner joining on CorpID with the appkey filter returns no rows for an unknown
        /// appkey.
        /// </summary>
        public DataTable SelectAppInfo(string appkey)
        {
            string strSqlCmd = @"select a.*,b.CorpSecret,b.isQyWeiXin from CRM_WeiXinApp AS a
                                                                        INNER JOIN dbo.CRM_WeiXinCompany AS b ON a.CorpID = b.CorpID AND a.appkey=@appkey";

            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSqlCmd))
            {
                DbInstance.AddInParameter(dbCommand, "appkey", DbType.String, appkey);
                DataSet result = DbInstance.ExecuteDataSet(dbCommand);
                return result.Tables[0];
            }
        }


        public string GetWeiXinCallBackBaseUrl()
        {
            try
            {
                string strCommand = @"select CallBackBaseUrl from CRM_WeiXinCompany";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCommand))
                {
                    // ExecuteScalar reads the first column of the first row, so with several
                    // companies one row's URL is returned, and with no ORDER BY which one is not
                    // fixed. With no rows the null result becomes an empty string.
                    object result = DbInstance.ExecuteScalar(dbCommand);
                    return Convert.ToString(result);
                }
            }
            catch (DbException dbe)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe.ToString()));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
