/*
 * Reads and writes the rows of CRM_DataSyncMapInfo, each of which links a CRM type id to an ERP
 * node type id for one object name and one sync direction. It also queues a data-sync background
 * task through a stored procedure. Every method opens its own command from DbInstance, binds named
 * parameters and runs a single call, so no state is kept between calls. Every method shares one
 * error-handling pattern: custom exceptions pass through unchanged, and all other failures are
 * logged and then rethrown as ProgramException.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Database access for the sync mapping table, built on CrmDalBase, which supplies DbInstance,
    /// Logger and CurrentUserInfo.
    /// </summary>
    public class DataSynchrotronConfigManagerDAL : CrmDalBase
    {
        public void Delete(string obj)
        {
            // Deletes every mapping row for the object across both directions and all type ids;
            // when no row matches, the statement simply affects nothing.
            string strSql = "delete CRM_DataSyncMapInfo where object=@obj";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown untouched, so it keeps its own type. This clause
                // must come before the general Exception clause, or that clause would catch it
                // first.
                throw;
            }
            catch (DbException sqlEx)
            {
                // The full exception text, including the stack trace, goes to the log. The
                // ProgramException below carries only the message, so the log is the only place
                // the trace survives.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is treated the same way, for example a FormatException from a
                // parameter conversion.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCRMStyle(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                // Finds the mapping for one CRM type, keyed on crmtypeid, object and direction.
                // Both id columns are returned so the caller can read which ERP node the CRM type
                // maps to. The table is empty when no mapping exists.
                string strSql = "select crmtypeid,erpnodetypeid  from CRM_DataSyncMapInfo where crmtypeid=@styleTypeId and object=@obj and direction=@direction";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "styleTypeId", DbType.String, styleTypeId);
                    // Convert.ToInt32 turns "1" into 1 and a null string into 0. A string such as
                    // "abc" throws a FormatException before the query runs, and the final catch
                    // wraps it as a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    // ExecuteDataSet returns one table per result set; this single SELECT yields
                    // exactly one, at index 0.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectERPStyle(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                // The mirror of SelectCRMStyle: the lookup is keyed on erpnodetypeid instead of
                // crmtypeid, with the same object and direction filters.
                string strSql = "select crmtypeid,erpnodetypeid from CRM_DataSyncMapInfo where erpnodetypeid=@nodeTypeId and object=@obj and direction=@direction";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(dbCommand, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改配置
        /// </summary>
        public void UpdateERPStyle(string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                // Sets the CRM type and dep on every row whose ERP node and object match. There is
                // no direction filter, so rows in both directions change together. If nothing
                // matches, no row changes and no error is raised.
                string strSql = @"update CRM_DataSyncMapInfo set crmtypeid=@styleTypeId,dep=@dep where erpnodetypeid=@nodeTypeId and object=@obj";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // Parameters are bound by name, so the order of these calls need not follow
                    // the order of the names in the SQL.
                    DbInstance.AddInParameter(dbCommand, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(dbCommand, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(dbCommand, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateCRMStyle(string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                // The inverse of UpdateERPStyle: rows are found by crmtypeid and object, and their
                // ERP node and dep are overwritten, again in every direction.
                string strSql = @"update CRM_DataSyncMapInfo set erpnodetypeid=@nodeTypeId,dep=@dep where crmtypeid=@styleTypeId and object=@obj";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(dbCommand, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(dbCommand, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void Insert(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                // Adds one mapping row. Direction is stored as an integer, converted the same way
                // as in the select methods.
                string strSql = @"insert CRM_DataSyncMapInfo(crmtypeid,erpnodetypeid,object,dep,direction) values(@styleTypeId,@nodeTypeId,@obj,@dep,@direction)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeTypeId", DbType.String, nodeTypeId); 
                    DbInstance.AddInParameter(dbCommand, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(dbCommand, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(dbCommand, "obj", DbType.String, obj);
                    // A non-numeric direction throws here, before ExecuteNonQuery, so no row is
                    // inserted.
                    DbInstance.AddInParameter(dbCommand, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 实体变动,需要重刷主数据
        /// </summary>
        /// <param name="obj"></param>
        public void InsertJob(string direction,string styleTypeId, string nodeTypeId, string obj, string dep,string verFlag)
        {
            try
            {
                // Runs the stored procedure spCRM_SaveDataSyncTask, passing the mapping values,
                // the calling user and the sync type.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveDataSyncTask"))
                {
                    // The task kind is sent as the integer value of the BehindTaskType.DataSync
                    // enum member.
                    DbInstance.AddInParameter(dbCommand, "@ExecuteAction", DbType.Int32, (int)BehindTaskType.DataSync);
                    // The creator is taken from the current user held by the base class, not from
                    // a parameter.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@crmTypeid", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(dbCommand, "@erptypeid", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@dep", DbType.String, dep);
                    DbInstance.AddInParameter(dbCommand, "@Object", DbType.String, obj);
                    // Here direction is passed on as a string, unconverted, unlike Insert and the
                    // select methods, which send an Int32.
                    DbInstance.AddInParameter(dbCommand, "@Direction", DbType.String, direction);
                    // The verFlag argument is what the procedure receives as @SyncType.
                    DbInstance.AddInParameter(dbCommand, "@SyncType", DbType.String, verFlag);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取产品配置信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectProductConfig(string typeId)
        {
            try
            {
                // The object filter is fixed to 'commodity' and no parameter is bound. The result
                // is every ERP node and dep mapped for that object, in every direction.
                string strSql = "SELECT erpnodetypeid,dep FROM dbo.CRM_DataSyncMapInfo where object='commodity'";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取客户配置信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectInterunitConfig(string typeId)
        {
            try
            {
                // Joins the customer to the mapping through its Style column. For a customer whose
                // Style is S, the rows returned are those with crmtypeid = S and object
                // 'interunit'. The result is empty if the customer does not exist or its style has
                // no mapping, and it has one row per matching mapping when several directions
                // exist.
                string strSql = "SELECT m.erpnodetypeid,m.dep FROM dbo.CRM_Interunit i INNER JOIN  dbo.CRM_DataSyncMapInfo m ON i.Style = m.crmtypeid where m.object='interunit' and i.TypeID=@typeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateNodeConfig()
        {
        }
    }
}
