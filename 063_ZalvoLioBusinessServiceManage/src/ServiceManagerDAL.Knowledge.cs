/*
 * Reads and writes the service module's settings in the database. These cover which system
 * template each service style uses, knowledge-column and field bindings per template, the field
 * list of the service add form, and the employees linked to a service with Style 'kowner'. Each
 * method builds one SQL batch or stored-procedure command through the inherited DbInstance, binds
 * string ids as parameters (integer ids are sometimes formatted into the text), and runs it with a
 * single execute call. The methods share no state beyond DbInstance and Logger, so they may be
 * called in any order. All but DeleteServiceKowner wrap database work in the same log-and-rethrow
 * handling.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL: CrmDalBase
    {
        /// <summary>
        /// Points every style id in check at templateID. Moves each style in uncheck back to the
        /// default service template, but only while it still uses templateID. Both strings must be
        /// non-null because they are split before the try block. An empty string still yields one
        /// empty id, so one statement runs against an empty type id.
        /// </summary>
        public void SaveStyleSetting(int templateID, string check, string uncheck)
        {
            string[] checks = check.Split(',');
            string[] unchecks = uncheck.Split(',');

            StringBuilder sb = new StringBuilder();
            // Each id gets its own numbered parameter name (checkTypeId0, checkTypeId1, …). The
            // binding loop further down uses the same indexes, so the two loops must stay in step.
            for (int i = 0; i < checks.Length; i++)
            {
                // templateID is an int, so it is formatted straight into the text, while the type
                // id is bound. Example: check "A,B" with templateID 5 produces two UPDATE
                // statements setting UsetempletID=5, one on @checkTypeId0 and one on
                // @checkTypeId1.
                sb.Append(string.Format(@"UPDATE dbo.CRM_ServiceManageStyle SET UsetempletID={0} where typeid=@checkTypeId" + i + ";", templateID));
            }
            for (int i = 0; i < unchecks.Length; i++)
            {
                // The IF EXISTS guard leaves a style alone when it uses some other template. The
                // new value is the TempletID of the service template flagged isDefault. If no such
                // row exists, the scalar subquery yields NULL and UsetempletID becomes NULL.
                sb.Append(string.Format(@"IF EXISTS( SELECT 1 FROM CRM_ServiceManageStyle WHERE TypeID=@uncheckTypeId" + i + @" AND UsetempletID = {0})
                                          BEGIN
                                            UPDATE dbo.CRM_ServiceManageStyle SET UsetempletID=(SELECT TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType='Service' AND isDefault = 1) where typeid=@uncheckTypeId" + i + @"
                                          END;", templateID));
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    for (int i = 0; i < checks.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "checkTypeId"+i, DbType.String, checks[i]);
                    }
                    for (int i = 0; i < unchecks.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "uncheckTypeId" + i, DbType.String, unchecks[i]);
                    }
                    // All statements run as one batch, check updates first and uncheck updates
                    // second. An id that appears in both lists is first set to templateID and then
                    // matches the IF EXISTS test, so it ends on the default template.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions already of type CrmCustomException pass through unchanged. The same
                // three catch clauses repeat in every method below that has a try block.
                throw;
            }
            catch (DbException dbEx)
            {
                // Database errors are logged with the localized data-access text plus the full
                // exception, then rethrown as ProgramException carrying only the message, so
                // callers do not get the original exception object. This clause must stay above
                // the general catch, since C# requires more specific catch clauses first.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error text and wrapped in
                // ProgramException the same way.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns all columns of every system template whose CobjectType is 'Service', taken from
        /// the first table of the result. The table is empty when there are none.
        /// </summary>
        public DataTable SelectServiceTemplate()
        {
            try
            {
                string sql = @"SELECT * FROM CRM_SystemTemplet WHERE CobjectType='Service'";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Returns the style rows (id, TypeID, Name, UsetempletID) for one type id, where
        /// UsetempletID holds the template the style uses. No match gives an empty table rather
        /// than null.
        /// </summary>
        public DataTable SelectTemplateIDByTypeID(string typeid)
        {
            try
            {
                string sql = "SELECT id,TypeID,Name,UsetempletID FROM [CRM_ServiceManageStyle] where typeid = @typeid";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeid", DbType.String, typeid);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);

                    return ds.Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public void ChangeServiceTemplate(string typeid, int templateId)
        {
            // Sets one style's UsetempletID to templateId; the int goes into the text and the type
            // id is bound. When no row matches, nothing is updated and no error is raised.
            string sqlval = string.Format(@"UPDATE dbo.CRM_ServiceManageStyle SET UsetempletID={0} where typeid=@typeId;", templateId);
            try
            {
                using (DbCommand cmdval = DbInstance.GetSqlStringCommand(sqlval))
                {
                    DbInstance.AddInParameter(cmdval, "typeid", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmdval);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Writes isEnabled into EnabledFlow for one template. The value is stored as given, with
        /// no check on its range.
        /// </summary>
        public void UpdateTemplateFlowEnabled(int templateID, int isEnabled)
        {
            try
            {
                string sql = @"update CRM_SystemTemplet set EnabledFlow=@IsFlowEnabled where TempletID=@TempletID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TempletID", DbType.Int32, templateID);
                    DbInstance.AddInParameter(cmd, "IsFlowEnabled", DbType.Int32, isEnabled);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Looks up the CRM_CustomHtml row with FieldType 7 for a template and returns its ID, or 0
        /// when there is none. With several matches, the query has no ORDER BY, so which row is
        /// read first is decided by the server.
        /// </summary>
        public int SelectFormIDByTemplateID(int tempId)
        {
            try
            {
                // tempId is an int, so concatenation adds only digits; for example, 12 gives
                // "…CoTemplateID=12".
                string sql = @"SELECT ID FROM dbo.CRM_CustomHtml WHERE FieldType=7 AND CoTemplateID=" + tempId;
                DataTable formTable = DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                if (formTable.Rows.Count > 0)
                    return Convert.ToInt32(formTable.Rows[0]["ID"]);
                else
                    return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the knowledge-column binding and ordered field list of info.TemplateID in one
        /// batch. Old rows are deleted, then one column row is inserted plus one field row per
        /// entry in info.Fields.
        /// </summary>
        public void InsertKownLedge(ZalvoLio.Model.ServiceKownledgeSet info)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The field-row delete sits inside this IF. Field rows are therefore cleared only
                // when a column row for the template exists.
                sb.Append(" if exists( select 1 from CRM_ServiceKnowledgeColumn where TemplateID=@templateId )\r\n ");
                sb.Append(" begin \r\n");
                sb.Append(" Delete from CRM_ServiceKnowledgeColumn where TemplateID=@templateId\r\n");
                sb.Append(" Delete from CRM_ServiceKnowledgeField where TemplateID=@templateId \r\n");
                sb.Append(" end \r\n");
                // The INSERT gives no column list, so its values follow the table's column order:
                // template id, then column type id.
                sb.Append(" insert into CRM_ServiceKnowledgeColumn values(@templateId,@columntypeId)\r\n");
                for (int i = 0; i < info.Fields.Count; i++)
                {
                    // The third value is the 1-based position i+1. Example: two fields give
                    // (@templateId,@field0,1) and (@templateId,@field1,2).
                    sb.Append(" insert into CRM_ServiceKnowledgeField values(@templateId,@field" + i + "," + (i + 1) + ")\r\n");
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "templateId", DbType.Int32, info.TemplateID);
                    DbInstance.AddInParameter(cmd, "columntypeId", DbType.String, info.ColumnTypeID);
                    for (int i = 0; i < info.Fields.Count; i++)
                    {
                        // Parameter names use the same index i as the INSERT text, so field0 binds
                        // Fields[0].Value. An empty Fields list leaves only the column insert.
                        DbInstance.AddInParameter(cmd, "field" + i, DbType.String, info.Fields[i].Value);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists all knowledge-column bindings with their template name and board column name. The
        /// joins are LEFT joins, but the WHERE on cobjectType keeps only rows where it equals
        /// 'service'.
        /// </summary>
        public DataTable SelectSeviceKown()
        {
            try
            {
                string sql = @"select a.*, b.TempletName  as 'templateName', c.name as columnName from CRM_ServiceKnowledgeColumn  a 
                            left join  CRM_SystemTemplet b on a.templateId =b.TempletID
                            left join CRM_BbsColumn c on a.columntypeId = c.typeID
                            where cobjectType ='service'
                            ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns a DataSet with two tables. Tables[0] holds the binding row for id, joined to its
        /// template and column names. Tables[1] holds the field rows of that binding's template,
        /// ordered by a.sort. An unknown id gives two empty tables.
        /// </summary>
        public DataSet SelectSeviceKownByID(int id)
        {
            try
            {
                string sql = @"select a.*, b.TempletName  as 'templateName', c.name as columnName from CRM_ServiceKnowledgeColumn  a 
                            left join  CRM_SystemTemplet b on a.templateId =b.TempletID
                            left join CRM_BbsColumn c on a.columntypeId = c.typeID where a.id=@id and cobjectType ='service';
                            
                            select * from CRM_ServiceKnowledgeField a left join CRM_ServiceKnowledgeColumn b on a.templateId=b.templateId where b.id =@id order by a.sort";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes a knowledge binding and the field rows of its template. The field delete must
        /// run first, because its subquery finds the template through the column row that the
        /// second statement removes. An unknown id makes the subquery NULL, so neither statement
        /// deletes anything.
        /// </summary>
        public void DeleteSeviceKown(int id)
        {
            try
            {
                string sql = @"Delete from CRM_ServiceKnowledgeField  where templateId =(select templateID from CRM_ServiceKnowledgeColumn where ID=@id);
                               Delete From CRM_ServiceKnowledgeColumn where ID =@id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns CoTableField and TagObjectValue pairs for a service add form. Fixed fields come
        /// from the form of the default service template, minus the listed excluded names.
        /// Extension fields configured for the given id as serviceTypeID are added to them.
        /// </summary>
        public DataTable SelectServiceFields(int id)
        {
            try
            {

                // @FormID comes from the first setting row of the default service template (TOP 1,
                // no ORDER BY); the id argument plays no part in it. When no default template or
                // setting exists, @FormID stays NULL, both UNION branches compare against NULL and
                // match nothing, and the table is empty.
                string sql = @"declare @FormID int
                                --select @FormID=ID from CRM_CustomHtml where FieldType = 7 and cotemplateID =@TemplateID
                                SELECT TOP 1
                                        @FormID = FormID
                                FROM    CRM_ConstDefineCusSetting
                                WHERE   CoObject = 'Service'
                                        AND CoTempletID = (SELECT TOP 1 a.TempletID from CRM_SystemTemplet a WHERE a.CobjectType='Service' AND isDefault = 1);

                                select CoTableField,TagObjectValue from CRM_ConstDefineCusSetting where   CoObject='service' and isshowinAdd =1 and  FormID =@FormID  and cotableField not like '%Commodity_%' and cotablefield<>'ServiceKowner'   and cotablefield<>'AssistorName' and cotablefield not in('LinkManMobilePhone','LinkManPhone','LinkManName','InterunitName','ProductAll','InterunitAddress')
                                union all
                                select b.[name] as  'CoTableField',b.displayName as 'TagObjectValue'  from CRM_ServiceExtendSetting a inner join  CRM_CustomFieldConfig b on  a.conName = b.name where serviceTypeID=@TemplateID and configType=@FormID and a.isShowinAdd=1 and b.isDel=0 and  b.isDetail = 0

                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the second UNION branch reads @TemplateID, comparing it with
                    // serviceTypeID in the extension settings.
                    DbInstance.AddInParameter(cmd, "TemplateID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the columnTypeId values bound to a template. templateId arrives as a string but
        /// is bound as DbType.Int32, so it must hold a whole number.
        /// </summary>
        public DataTable selectColumnID(string templateId)
        {
            try
            {
                string sql = @"select columnTypeId from CRM_ServiceKnowledgeColumn where templateId=@TemplateID

                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TemplateID", DbType.Int32, templateId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// For one service typeid, returns the template its style uses and that template's
        /// knowledge column type. columnTypeId is NULL when the template has no binding, and the
        /// table is empty when the service is not found.
        /// </summary>
        public DataTable selectColAndTemp(string typeId)
        {
            try
            {
                // The join runs from the service through its style to the template in use and its
                // knowledge column; the filter on c.cobjectType drops rows with no service
                // template.
                string sql = @" select b.usetempletID ,d.columnTypeId from crm_servicemanage a 
                                            left join  dbo.CRM_ServiceManageStyle b on a.style = b.typeId
                                            left join CRM_SystemTemplet c on b.usetempletID =c.TempletID
                                            left join CRM_ServiceKnowledgeColumn d on d.templateId = b.usetempletID
                                            where a.typeid=@typeId and c.cobjectType ='service'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// Runs spCRM_GetServiceFieldValue with the service type id and returns its whole DataSet.
        /// The number and shape of the tables are decided by the procedure.
        /// </summary>
        public DataSet SelectFieldValue(string typeId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetServiceFieldValue"))
                {

                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Points a service at a new board type id and deletes the board rows stored under the old
        /// id.
        /// </summary>
        public void UpdateServiceCoBbs(string serviceTypeId, string NewBbsTypeId, string oldBbsTypeID)
        {
            try
            {
                // In T-SQL, an IF without BEGIN/END governs only the next statement. Only the
                // DELETE is conditional, so the UPDATE of CoBBsTypeID runs every time, even when
                // the old id has no rows.
                string sql =
               @"
                               if EXISTS(select 1 from crm_bbs where typeId=@oldBbsTypeID) 
                                Delete from crm_Bbs where typeId=@oldBbsTypeID 
                                Update crm_servicemanage set CoBBsTypeID=@NewBbsTypeId where typeId=@typeId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, serviceTypeId);
                    DbInstance.AddInParameter(cmd, "NewBbsTypeId", DbType.String, NewBbsTypeId);
                    DbInstance.AddInParameter(cmd, "oldBbsTypeID", DbType.String, oldBbsTypeID);
                    DbInstance.ExecuteNonQuery(cmd);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns TypeId and Name of every employee linked to the service with Style 'kowner'.
        /// InsertServiceKowner and DeleteServiceKowner write these links.
        /// </summary>
        public DataTable SelectServiceKowner(string typeId)
        {
            try
            {
                string sql = @"select b.TypeId ,b.Name from CRM_ServiceCoEmployee a inner join CRM_Employee b on 
                               a.employeeTypeID=b.typeId where serviceTypeID =@typeId and a.Style='kowner'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the whole 'kowner' list of a service. The batch first deletes every existing
        /// link, then inserts one row per id in employeetypeIds.
        /// </summary>
        public void InsertServiceKowner(string employeetypeIds,string typeId,string creator)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("delete from CRM_ServiceCoEmployee where ServiceTypeID=@typeId and style='kowner' \r\n");
                // When employeetypeIds is null or empty only the delete is executed, so an empty
                // list removes all current owners.
                if (!string.IsNullOrEmpty(employeetypeIds))
                {
                    string[] employeeIds = employeetypeIds.Split(',');
                    int i=0;
                    foreach (var employeeId in employeeIds)
                    {
                        // Example: "E1,E2" gives two inserts bound to @employee0 and @employee1.
                        // The ids are neither trimmed nor deduplicated, so a trailing comma adds
                        // an empty id. Every row gets the same creator and the same @createDate,
                        // read once from DateTime.Now.
                        sb.Append("insert into CRM_ServiceCoEmployee(ServiceTypeID,EmployeeTypeID,Style,coCreatortypeid,coCreateDate)values(@typeId,@employee"+i+",'kowner',@creator,@createDate)\r\n");
                        i++;
                    }

                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                    {
                        // The counter restarts at 0 so the bound names match the indexes written
                        // into the batch above.
                        i = 0;
                        foreach (var employeeId in employeeIds)
                        {
                            DbInstance.AddInParameter(cmd, "@employee"+i, DbType.String, employeeId);
                            i++;
                        }
                        DbInstance.AddInParameter(cmd, "@typeId", DbType.String,typeId);
                        DbInstance.AddInParameter(cmd, "@creator", DbType.String, creator);
                        DbInstance.AddInParameter(cmd, "@createDate", DbType.DateTime, System.DateTime.Now);
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                }
                else
                {
                    // This batch holds only the DELETE, so only @typeId is bound.
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                    {
                        DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new Common.Exception.ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes the given employees' 'kowner' links from one service; a null or empty list does
        /// nothing. There is no try/catch, so database errors reach the caller without being logged
        /// or wrapped.
        /// </summary>
        public void DeleteServiceKowner(string employeeTypeIds,string typeid)
        {
            if (!string.IsNullOrEmpty(employeeTypeIds))
            {
                string[] ids = employeeTypeIds.Split(',');
                string emps ="";
                int j=0;
                foreach (var employeeTypeId in ids)
                {
                    // Builds the IN list of placeholders. Example: "E1,E2" gives
                    // "@typeId0,@typeId1,", the last comma is trimmed, and j ends at 2.
                    emps+="@typeId"+j+",";
                    j++;
                }

                // The service id takes the next free index (@typeId2 in the example), so it cannot
                // clash with an employee placeholder.
                string sql = "delete from CRM_ServiceCoEmployee where EmployeeTypeID in(" + emps.TrimEnd(',') + ") and ServiceTypeID=@typeId" + j + " and style='kowner' ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    j = 0;
                    foreach (var employeeTypeId in ids)
                    {
                        DbInstance.AddInParameter(cmd, "@typeId"+j, DbType.String, employeeTypeId);
                        j++;
                    }
                    // After the loop, j equals the number of employee ids, which matches the index
                    // the SQL text uses for the service id.
                    DbInstance.AddInParameter(cmd, "@typeId"+j, DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
        }
    }
}
