/*
 * Reads and saves the export-field settings for one pair of CRM object type and product type
 * through the shared DbInstance. Reading runs a parameterized query on CRM_ExportFieldSet and
 * returns the first result table. Saving sends the whole field list as one XML string to a stored
 * procedure. Both methods let CrmCustomException pass through unchanged, and log any other error
 * before rethrowing it as ProgramException.
 */
using System;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class ExportFieldManagerDAL : CrmDalBase
    {
        #region 获取导出字段

        /// <summary>
        /// 获取导出字段
        /// </summary>
        public DataTable SelectExportFieldSetting(CrmBizObjectType objectType, GraspProductType productType)
        {
            // CrmCustomException is caught first so it keeps its own type; if the general handler
            // caught it, it would be logged and wrapped like any other error.
            try
            {
                string sql = "select * from CRM_ExportFieldSet where ErpType=@ErpType and CrmType=@CrmType";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Both enums are passed as their integer values, so the ErpType and CrmType
                    // columns must hold numeric codes; a product type with value 2 matches rows
                    // where ErpType = 2.
                    DbInstance.AddInParameter(dbCommand, "ErpType", DbType.Int32, (int)productType);
                    DbInstance.AddInParameter(dbCommand, "CrmType", DbType.Int32, (int)objectType);

                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first table is returned. When no setting matches, it is an empty
                    // table rather than null.
                    return ds.Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The ProgramException carries only the message, so the full exception and its
                // stack trace survive only in the log line written above it.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 获取导出字段

        #region 保存导出字段设置

        /// <summary>
        /// The XML string is passed to spCRM_SaveExportFieldSetting unchanged, together with the
        /// two enum codes, and nothing is returned.
        /// </summary>
        public void SaveExportFieldSetting(CrmBizObjectType objectType, GraspProductType productType, string fieldXML)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveExportFieldSetting"))
                {
                    DbInstance.AddInParameter(dbCommand, "objectType", DbType.Int32, (int)objectType);
                    DbInstance.AddInParameter(dbCommand, "productType", DbType.Int32, (int)productType);
                    DbInstance.AddInParameter(dbCommand, "fieldXML", DbType.String, fieldXML);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 保存导出字段设置
    }
}
