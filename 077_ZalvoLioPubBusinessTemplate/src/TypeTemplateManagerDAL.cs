/*
 * Reads and writes rows of CRM_OfficeFileData, keyed by the object type string and the object id.
 * Each method builds one parameterized command on DbInstance. A DbException is logged and rethrown
 * as ProgramException. Only SelectHtmlFilePhyPath also wraps other exceptions; in the other
 * methods those propagate unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 业务对象Word文档数据访问层
    /// </summary>
    public class TypeTemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询业务对象Word文档的HTML文件名
        /// </summary>
        public string SelectHtmlFilePhyPath(CrmBizObjectType coObject, string coObjectTypeId)
        {
            try
            {
                // No ORDER BY, so if duplicate rows exist, which one is returned is not fixed.
                string strSql = "SELECT TOP 1 HtmlFilePhyPath FROM CRM_OfficeFileData WHERE CobjectType=@CobjectType AND CobjectTypeID=@CobjectTypeID";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObject));
                    DbInstance.AddInParameter(sc, "CobjectTypeID", DbType.String, coObjectTypeId);
                    // ExecuteScalar gives null with no row, or DBNull for an empty column, and
                    // Convert.ToString turns both into "".
                    return Convert.ToString(DbInstance.ExecuteScalar(sc));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询业务对象的Word文档数据（读取器保持打开，由调用方读取）
        /// </summary>
        public IDataReader SelectOfficeFileData(CrmBizObjectType coObject, string coObjectTypeId)
        {
            try
            {
                string strSql = "SELECT TOP 1 OfficeFileData FROM CRM_OfficeFileData WHERE CobjectType=@CobjectType AND CobjectTypeID=@CobjectTypeID";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObject));
                    DbInstance.AddInParameter(sc, "CobjectTypeID", DbType.String, coObjectTypeId);
                    // The reader goes back to the business layer still positioned before its
                    // single row.
                    return DbInstance.ExecuteReader(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
        }
    

        /// <summary>
        /// 按业务对象编号查询Word文档数据（不分对象类型；读取器保持打开，由调用方读取）
        /// </summary>
        public IDataReader SelectOfficeFileData(string coObjectTypeId)
        {
            try
            {
                // Matches the id across all object types. If two types share an id, TOP 1 picks
                // one of them with no fixed order.
                string strSql = "SELECT TOP 1 OfficeFileData FROM CRM_OfficeFileData WHERE CobjectTypeID=@CobjectTypeID";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "CobjectTypeID", DbType.String, coObjectTypeId);
                    return DbInstance.ExecuteReader(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
        }

        /// <summary>
        /// 按业务对象编号更新已有的Word文档数据，返回更新的行数
        /// </summary>
        public int UpdateOfficeFileData(string coObjectTypeId, byte[] officeFileData)
        {
            try
            {
                // Updates every row with this id, whatever its type. Returns 0 when none exist,
                // and never inserts.
                string strSql = "UPDATE CRM_OfficeFileData SET OfficeFileData=@OfficeFileData WHERE CobjectTypeID=@CobjectTypeID";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "OfficeFileData", DbType.Binary, officeFileData);
                    DbInstance.AddInParameter(sc, "CobjectTypeID", DbType.String, coObjectTypeId);
                    return DbInstance.ExecuteNonQuery(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
        }

        /// <summary>
        /// 保存业务对象的Word文档数据与HTML文件名：对象还没有行时新增，否则更新；返回影响的行数
        /// </summary>
        public int SaveOfficeFileData(CrmBizObjectType coObject, string coObjectTypeId, byte[] officeFileData, string htmlFilePhyPath)
        {
            try
            {
                // The existence check and the write run in one batch. The result is the row count
                // of the UPDATE branch or 1 for the INSERT branch.
                string strSql = @"IF EXISTS(SELECT 1 FROM CRM_OfficeFileData WHERE CobjectType=@CobjectType AND CobjectTypeID=@CobjectTypeID)
                                    UPDATE CRM_OfficeFileData SET OfficeFileData=@OfficeFileData,HtmlFilePhyPath=@HtmlFilePhyPath WHERE CobjectType=@CobjectType AND CobjectTypeID=@CobjectTypeID
                                  ELSE
                                    INSERT INTO CRM_OfficeFileData(CobjectType,CobjectTypeID,OfficeFileData,HtmlFilePhyPath) VALUES(@CobjectType,@CobjectTypeID,@OfficeFileData,@HtmlFilePhyPath)";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObject));
                    DbInstance.AddInParameter(sc, "CobjectTypeID", DbType.String, coObjectTypeId);
                    // The document bytes are bound as binary; the HTML file name is written in
                    // both branches.
                    DbInstance.AddInParameter(sc, "OfficeFileData", DbType.Binary, officeFileData);
                    DbInstance.AddInParameter(sc, "HtmlFilePhyPath", DbType.String, htmlFilePhyPath);
                    return DbInstance.ExecuteNonQuery(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
        }
    }
}
