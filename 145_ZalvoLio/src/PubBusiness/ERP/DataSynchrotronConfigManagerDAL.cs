/*
 * Data access for the CRM_DataSyncMapInfo table and the sync-job stored procedure. Every query is
 * built as a fixed SQL string with bound parameters and run through the base class's DbInstance.
 * Select methods return the first table of the result set, which the caller checks by row count.
 * CRM-keyed reads and updates match on crmtypeid, ERP-keyed ones on erpnodetypeid, and both always
 * include the object column. Database errors and other errors are logged under different texts and
 * both rethrown as ProgramException.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.ERP.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Each method builds its own command inside a using block, so commands are never shared
    /// between calls.
    /// </summary>
    public class DataSynchrotronConfigManagerDAL : CrmDalBase
    {
        /// <summary>
        /// The filter is on the object column alone, so every mapping row of that object is
        /// removed, whatever its direction or CRM type.
        /// </summary>
        public void Delete(string obj)
        {
            string sql = "delete CRM_DataSyncMapInfo where object=@obj";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "obj", DbType.String, obj);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                // A bare throw keeps the original exception and its stack trace unchanged.
                throw;
            }
            catch (DbException ex)
            {
                // Provider errors are logged with the data-access text so they can be told apart
                // from the unknown-error entries below.
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns every column, id included, of the rows matching the CRM type, object and
        /// direction. The nodeTypeId and dep arguments are accepted but never bound.
        /// </summary>
        public DataTable SelectCRMStyle(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                StringBuilder sqlSelect = new StringBuilder();

                sqlSelect.Append("select id,object,crmtypeid,erpnodetypeid,dep,direction  ");
                sqlSelect.Append("from CRM_DataSyncMapInfo ");
                sqlSelect.Append("where crmtypeid=@styleTypeId and object=@obj and direction=@direction");

                using (DbCommand cmdSelect = DbInstance.GetSqlStringCommand(sqlSelect.ToString()))
                {
                    DbInstance.AddInParameter(cmdSelect, "styleTypeId", DbType.String, styleTypeId);
                    // Convert.ToInt32 turns "1" into 1 and a null string into 0. A non-numeric
                    // value such as "a" throws FormatException, which the general catch wraps as
                    // ProgramException.
                    DbInstance.AddInParameter(cmdSelect, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.AddInParameter(cmdSelect, "obj", DbType.String, obj);

                    // When nothing matches, the returned table has no rows; callers test
                    // Rows.Count before reading Rows[0].
                    return DbInstance.ExecuteDataSet(cmdSelect).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// The ERP-keyed counterpart of SelectCRMStyle. It matches on erpnodetypeid, object and
        /// direction, returns only the two id columns, and leaves styleTypeId and dep unbound.
        /// </summary>
        public DataTable SelectERPStyle(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                StringBuilder sqlSelect = new StringBuilder();

                sqlSelect.Append("select crmtypeid,erpnodetypeid ");
                sqlSelect.Append("from CRM_DataSyncMapInfo ");
                sqlSelect.Append("where erpnodetypeid=@nodeTypeId and object=@obj and direction=@direction");

                using (DbCommand cmdSelect = DbInstance.GetSqlStringCommand(sqlSelect.ToString()))
                {
                    DbInstance.AddInParameter(cmdSelect, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(cmdSelect, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.AddInParameter(cmdSelect, "obj", DbType.String, obj);

                    return DbInstance.ExecuteDataSet(cmdSelect).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets crmtypeid and dep on every row with this ERP node id and object. Direction is not
        /// in the filter, so rows of both directions are changed.
        /// </summary>
        public void UpdateERPStyle(string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                StringBuilder sqlUpdate = new StringBuilder();

                sqlUpdate.Append("update  CRM_DataSyncMapInfo ");
                sqlUpdate.Append("set crmtypeid=@styleTypeId,dep=@dep ");
                sqlUpdate.Append("where erpnodetypeid=@nodeTypeId and object=@obj ");

                using (DbCommand cmdUpdate = DbInstance.GetSqlStringCommand(sqlUpdate.ToString()))
                {

                    DbInstance.AddInParameter(cmdUpdate, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(cmdUpdate, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(cmdUpdate, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmdUpdate, "obj", DbType.String, obj);
                    DbInstance.ExecuteNonQuery(cmdUpdate);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets erpnodetypeid and dep on every row with this CRM type id and object, again without
        /// filtering on direction.
        /// </summary>
        public void UpdateCRMStyle(string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                StringBuilder sqlUpdate = new StringBuilder();

                sqlUpdate.Append("update  CRM_DataSyncMapInfo ");
                sqlUpdate.Append("set erpnodetypeid=@nodeTypeId,dep=@dep ");
                sqlUpdate.Append("where crmtypeid=@styleTypeId and object=@obj ");

                using (DbCommand cmdUpdate = DbInstance.GetSqlStringCommand(sqlUpdate.ToString()))
                {

                    DbInstance.AddInParameter(cmdUpdate, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(cmdUpdate, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(cmdUpdate, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmdUpdate, "obj", DbType.String, obj);
                    DbInstance.ExecuteNonQuery(cmdUpdate);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds one mapping row with the direction stored as an integer. The manager calls it only
        /// after a select has found no match, so it performs no duplicate check of its own.
        /// </summary>
        public void Insert(string direction, string styleTypeId, string nodeTypeId, string obj, string dep)
        {
            try
            {
                StringBuilder sqlInsert = new StringBuilder();

                sqlInsert.Append("insert  CRM_DataSyncMapInfo(crmtypeid,erpnodetypeid,object,dep,direction) ");
                sqlInsert.Append("values(@styleTypeId,@nodeTypeId,@obj,@dep,@direction) ");

                using (DbCommand cmdInsert = DbInstance.GetSqlStringCommand(sqlInsert.ToString()))
                {

                    DbInstance.AddInParameter(cmdInsert, "nodeTypeId", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(cmdInsert, "dep", DbType.String, dep);
                    DbInstance.AddInParameter(cmdInsert, "styleTypeId", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmdInsert, "obj", DbType.String, obj);
                    DbInstance.AddInParameter(cmdInsert, "direction", DbType.Int32, Convert.ToInt32(direction));
                    DbInstance.ExecuteNonQuery(cmdInsert);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Queues a sync job through the stored procedure. Unlike the mapping table, the direction
        /// is passed as a string, and ExecuteAction is always 4 from this method.
        /// </summary>
        public void InsertJob(string usertypeid, string direction, string styleTypeId, string nodeTypeId, string obj, string dep, string verFlag, int isSyncVip, bool isTempTask)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SaveDataSyncTask"))
                {
                    DbInstance.AddInParameter(cmd, "@ExecuteAction", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@crmTypeid", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmd, "@erptypeid", DbType.String, nodeTypeId);
                    DbInstance.AddInParameter(cmd, "@dep", DbType.String, dep);
                    DbInstance.AddInParameter(cmd, "@Object", DbType.String, obj);
                    DbInstance.AddInParameter(cmd, "@Direction", DbType.String, direction);
                    DbInstance.AddInParameter(cmd, "@SyncType", DbType.String, verFlag);
                    DbInstance.AddInParameter(cmd, "@isSyncVip", DbType.Int32, isSyncVip);
                    // isTempTask is bound as a Boolean, while isSyncVip stays an Int32.
                    DbInstance.AddInParameter(cmd, "@isTempTask", DbType.Boolean, isTempTask);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns every commodity mapping row; typeId is not used, so the caller's first row is
        /// whichever the database returns first.
        /// </summary>
        public DataTable SelectProductConfig(string typeId)
        {
            try
            {
                StringBuilder sqlSelect = new StringBuilder();
                // The object is matched against the literal 'commodity'; this method takes no object
                // argument.
                sqlSelect.Append("SELECT erpnodetypeid,dep FROM dbo.CRM_DataSyncMapInfo where object='commodity'");


                using (DbCommand cmdSelect = DbInstance.GetSqlStringCommand(sqlSelect.ToString()))
                {
                    return DbInstance.ExecuteDataSet(cmdSelect).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Joins the interunit with the given TypeID to its mapping through its Style column,
        /// keeping only rows whose object is 'interunit'. A missing interunit and a missing mapping
        /// both give an empty table.
        /// </summary>
        public DataTable SelectInterunitConfig(string typeId)
        {
            try
            {
                StringBuilder sqlSelect = new StringBuilder();

                sqlSelect.Append("SELECT m.erpnodetypeid,m.dep FROM dbo.CRM_Interunit i INNER JOIN ");
                sqlSelect.Append(" dbo.CRM_DataSyncMapInfo m ON i.Style = m.crmtypeid where m.object='interunit' and i.TypeID=@typeId");
                using (DbCommand cmdSelect = DbInstance.GetSqlStringCommand(sqlSelect.ToString()))
                {
                    // This parameter name carries its '@' prefix, unlike the unprefixed names in
                    // most of the other queries here.
                    DbInstance.AddInParameter(cmdSelect, "@typeId",DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmdSelect).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateNodeConfig()
        {
             
        }
    }

}
