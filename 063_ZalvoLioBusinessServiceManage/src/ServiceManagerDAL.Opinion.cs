/*
 * Reads and writes the database rows behind service tickets: contact login settings, evaluation
 * and return-visit opinions, extension fields, templates and paged ticket lists. Each public
 * method builds either SQL text or a stored-procedure command on the inherited DbInstance, binds
 * its inputs as named parameters, and then runs the command. Read methods return the first table
 * of the resulting DataSet, except SelectColumnIsCheck, which returns the whole DataSet. No method
 * relies on another being called first; the only state they share is DbInstance and Logger.
 * InsertOpinion, GetOpinion, DeleteServiceVisit and SelectServiceQuality all work on the same
 * CRM_ServiceOpinion and quality rows. Every method uses the same three-way catch:
 * CrmCustomException passes through, and anything else is logged and rethrown as a
 * ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL  : CrmDalBase
    {
        #region Public Method
        /// <summary>
        /// 查询联系人的登录配置
        /// </summary>
        /// <param name="LinkertypeId">联系人Id</param>
        /// <returns></returns>
        public DataTable SelectLinkLoginConfig(string LinkertypeId)
        {
            try
            {
                // All four joins are inner joins, so a config row is dropped if its contact, that
                // contact's unit, the service-manager employee or the creator employee has no
                // matching row. SelectlinkerLoginConfig reads the bare table and still returns
                // such rows. Both employee joins use the same CRM_Employee table under two
                // aliases, so the manager's and the creator's names come back as separate columns.
                const string sql = @"select a.* ,e.Name as 'CreatorName',d.Name as 'ServiceManagerName',b.Name as 'LinkerName',b.TypeID as 'LinkerTypeID',c.name as 'InterunitName',c.TypeID as 'InterunitTypeID' from
                                       crm_linkerLoginConfig  a
                                       inner join crm_linkman b on b.TypeID = a.LinkerTypeID
                                       inner join CRM_Interunit c on b.interunitTypeID= c.TypeID 
                                       inner join CRM_Employee d on a.ServiceManager = d.TypeID
                                       inner join CRM_Employee e on a.CreatorTypeID= e.TypeID
                                       where a.linkertypeId= @typeId";
                // The using block disposes the command once the DataSet has been filled, which
                // happens before the method returns, so the returned table stays valid after
                // disposal.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, LinkertypeId);
                    // The command holds a single select, so Tables[0] is its result. A contact
                    // with no login config yields an empty table, not null.
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw re-raises the exception with its stack trace intact. This clause
                // must come before the general Exception clause, or custom errors would be logged
                // and wrapped like unknown ones.
                throw;
            }
            catch (DbException e)
            {
                // The full exception, including its stack, is written to the log under the
                // data-access message. The ProgramException that follows carries only e.Message,
                // so callers see the text but must use the log for the details.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // This clause catches anything neither earlier clause matched, including failures
                // raised while binding or converting values. Such errors are logged under the
                // unknown-error message and then wrapped in the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新联系人登录
        /// </summary>
        /// <param name="info"></param>
        public void UpdateLinkerLoginConfig(Model.LinkLoginConfigInfo info)
        {
            try
            {
                // The SET list is assembled in pieces. Each optional fragment ends with a comma so
                // the next assignment can follow it, and IsMark is the last column with no comma
                // before WHERE.
                string sql = @" update Crm_LinkerLoginConfig 
                           set LinkerTypeID =@LinkerTypeID,
                           LoginName= @LoginName,";
                // When IsEditPwd is false, LoginPwd is left out of the SET list entirely, so the
                // stored password keeps its current value. This lets an edit form save without
                // resending the password.
                if (info.IsEditPwd)
                {
                    sql += " LoginPwd= @LoginPwd,";
                }
                // This tail is appended whether or not the password clause was added, so the
                // statement is valid SQL in both shapes.
                sql += @"
                           ServiceManager= @ServiceManager,
                           IsResponse=@IsResponse,
                           IsMark=@IsMark
                           where ID=@ID";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "LinkerTypeID", DbType.String, info.LinkerTypeID);
                    DbInstance.AddInParameter(dbCmd, "LoginName", DbType.String, info.LoginName);
                    // This check must match the one that added the LoginPwd clause. If the SQL
                    // names @LoginPwd without a bound parameter, or the reverse, the command fails
                    // and ends up wrapped as a ProgramException.
                    if (info.IsEditPwd)
                    {
                        // The password is passed through CRMBusinessUtil.Encrypt before it is
                        // bound, so the column holds Encrypt's output rather than the text the
                        // user typed.
                        DbInstance.AddInParameter(dbCmd, "LoginPwd", DbType.String,
                            CRMBusinessUtil.Encrypt(info.LoginPwd));
                    }
                    DbInstance.AddInParameter(dbCmd, "ServiceManager", DbType.String, info.ServiceManagerTypeID);
                    DbInstance.AddInParameter(dbCmd, "IsResponse", DbType.Boolean, info.IsResponse);
                    DbInstance.AddInParameter(dbCmd, "IsMark", DbType.Boolean, info.IsMark);
                    // Id is nullable, and .Value throws InvalidOperationException when it is
                    // empty. That error lands in the general catch and surfaces as a
                    // ProgramException, before any SQL runs.
                    DbInstance.AddInParameter(dbCmd, "ID", DbType.Int32, info.Id.Value);
                    // The update matches rows by ID. The affected-row count is not checked, so an
                    // ID with no row completes silently.
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除服务的评价
        /// </summary>
        /// <param name="typeId">评价Id</param>
        public void DeleteServiceVisit(string typeId)
        {
            try
            {
                // Only rows with isvisit=1 for the ticket are removed, so evaluation rows
                // (isvisit=0) stay. The ticket's Quality, Advise and isOk values, which
                // InsertOpinion set, are not touched.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand("delete from CRM_ServiceOpinion where isvisit=1 and serviceTypeId=@typeId"))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 联系人登录配置信息
        /// </summary>
        /// <param name="linkerTypeId">联系人Id</param>
        /// <returns></returns>
        public DataTable SelectlinkerLoginConfig(string linkerTypeId)
        {
            try
            {
                // This returns the raw config columns with no joins, so rows appear even when a
                // related contact or employee row is missing. SelectLinkLoginConfig returns the
                // joined, named view instead.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand("select * from crm_linkerLoginConfig where linkertypeId=@typeId"))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, linkerTypeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除联系人登录
        /// </summary>
        /// <param name="ID">自增Id</param>
        public void DeleteLinkerLoginConfig(int ID)
        {
            try
            {
                // The delete matches on the identity ID rather than the contact id, so it removes
                // exactly one config row, or none if the ID does not exist.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand("Delete from Crm_LinkerLoginConfig where ID =@ID"))
                {
                    DbInstance.AddInParameter(dbCmd, "ID", DbType.Int32, ID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 依据服务表单的默认样式ID
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDefaultFormIdOfStyle()
        {
            // The two enum values are cast to int and formatted into the SQL as literals, so no
            // parameters are bound. The query matches on their integer values as stored in
            // FieldType and CoTemplateID.
            string sql = string.Format("SELECT TOP 1 ID FROM [CRM_CustomHtml] WHERE [FieldType]={0} and CoTemplateID={1}", (int)ZalvoLio.Model.FormFieldType.ServiceField,(int)ZalvoLio.Model.TypeTemplate.Service);
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // If no custom form matches, the table has no rows. With several matches, TOP
                    // 1 without an ORDER BY leaves the choice of row to the database.
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取工单的扩展字段
        /// </summary>
        /// <param name="templateID">工单模板ID</param>
        public DataTable SelectExtendFileds(int? templateID)
        {
            try
            {
                // The nullable template id is bound as an Int32 parameter. How a null id is
                // handled is up to the spCRM_ServiceExtendFileds procedure.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ServiceExtendFileds"))
                {
                    DbInstance.AddInParameter(dbCmd, "TemplateID", DbType.Int32, templateID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取服务扩展字段列表
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="returnAll">是否返回所有字段，</param>
        /// <returns></returns>
        public DataTable SelectExtFiledsList(int? templateID, bool returnAll)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ServiceExtFieldsList"))
                {
                    DbInstance.AddInParameter(dbCmd, "templateID", DbType.Int32, templateID);
                    // The returnAll flag is passed to the procedure as a Boolean. How it changes
                    // which fields come back is decided inside spCRM_ServiceExtFieldsList.
                    DbInstance.AddInParameter(dbCmd, "returnAll", DbType.Boolean, returnAll);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取服务工单模板
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSeviceTemplate()
        {
            try
            {
                // The query lists only templates whose CobjectType is 'Service' and that do not
                // appear as a templateID in CRM_ServiceKnowledgeColumn, ordered by sortorder.
                // Templates already linked to a knowledge column are therefore excluded.
                const string sql = "SELECT [TempletID],[TempletName] from CRM_SystemTemplet where TempletID not in(select templateID from  CRM_ServiceKnowledgeColumn) and CobjectType ='Service'   order by sortorder";
                // With no parameters to bind, the CommandType/text overload runs the query
                // directly, without an explicit DbCommand to dispose.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 服务工单查询列表
        /// </summary>
        /// <param name="userTypeId">当前用户Id</param>
        /// <param name="filter">参数</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="RecordCount">总记录</param>
        /// <param name="returnAll">是否返回所有记录，0：否 ，1，是</param>
        /// <returns></returns>
        public DataTable SelectServiceSignOrWriteList(string userTypeId, ZalvoLio.Model.ServiceFilter filter, int pageIndex, int pageSize, out int RecordCount,int returnAll)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSignOrWriteList"))
                {
                    // A null, empty or whitespace-only keyword is bound as an empty string. Any
                    // other keyword is first passed through StringExt.ReplaceSqlInjectChar,
                    // because the procedure receives it as free search text.
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String,string.IsNullOrWhiteSpace(filter.Key)? string.Empty :StringExt.ReplaceSqlInjectChar(filter.Key));
                    DbInstance.AddInParameter(dbCmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(dbCmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(dbCmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(dbCmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(dbCmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, filter.Department);
                    // The remaining filter values are bound exactly as the filter holds them. Any
                    // defaulting of empty criteria is done by the procedure.
                    DbInstance.AddInParameter(dbCmd, "@nStatus", DbType.Int32, filter.ProcessState);
                    DbInstance.AddInParameter(dbCmd, "@FeeType", DbType.Int32, filter.FeeType);
                    DbInstance.AddInParameter(dbCmd, "@chvSortOrder ", DbType.String, filter.SortField);
                    // The page number and page size go straight to the procedure, which does the
                    // paging on the server.
                    DbInstance.AddInParameter(dbCmd, "@nPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCmd, "ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(dbCmd, "@chvFlowStatus ", DbType.String, filter.FlowStatus);
                    DbInstance.AddInParameter(dbCmd, "@FlowFlag", DbType.Int32, filter.FlowFlag);
                    DbInstance.AddInParameter(dbCmd, "@returnAll", DbType.Int32, returnAll);

                    // The procedure's first result set is both the page data and the source of the
                    // total count.
                    DataTable table = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    // The total is read from the RecordCount column of the first row, and is 0
                    // when the table has no rows. For example, if row 0 carries RecordCount 137,
                    // the out value is 137, however many rows were actually returned.
                    RecordCount = table != null && table.Rows.Count > 0 && table.Rows[0]["RecordCount"] != null ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0;
                    return table;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        
        /// <summary>
        /// 获取工单处理方式是否是需要审核
        /// </summary>
        /// <param name="typeId">工单Id</param>
        /// <returns></returns>
        public DataSet SelectColumnIsCheck(string typeId)
        {
            try
            {
                // The batch holds two statements, both using the same @typeId, which is bound
                // once. Both filter on c.cobjectType, which turns the join to c into an inner
                // match. In the first set, d stays a true left join, so columnTypeId can be null
                // for a template with no linked knowledge column.
                const string sql = @"         select b.usetempletID ,d.columnTypeId from crm_servicemanage a 
                                        left join  dbo.CRM_ServiceManageStyle b on a.style = b.typeId
                                        left join CRM_SystemTemplet c on b.usetempletID =c.TempletID
                                        left join CRM_ServiceKnowledgeColumn d on d.templateId = b.usetempletID
                                        where a.typeid=@typeId and c.cobjectType ='service';

                                        select b.usetempletID ,d.columnTypeId from crm_servicemanage a 
                                        left join  dbo.CRM_ServiceManageStyle b on a.style = b.typeId
                                        left join CRM_SystemTemplet c on b.usetempletID =c.TempletID
                                        left join CRM_ServiceKnowledgeColumn d on d.templateId = b.usetempletID
                                        left join CRM_BbsColumn e on e.typeId = d.columnTypeId
                                        where a.typeid=@typeId and e.needAudit=1 and c.cobjectType ='service'";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, typeId);
                   // The whole DataSet is returned. Tables[0] lists every linked column; Tables[1]
                   // lists only the columns whose CRM_BbsColumn row has needAudit=1, because that
                   // WHERE filter drops rows without a match in e. A non-empty Tables[1] means at
                   // least one linked column needs audit.
                   return  DbInstance.ExecuteDataSet(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询服务查询
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="userTypeId"></param>
        /// <param name="isAttention">关注</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">页容量</param>
        /// <returns></returns>
        public DataTable SelectTreatOrAllExcutor(ZalvoLio.Model.ServiceFilter filter, string userTypeId,int isAttention,int pageIndex,int pageSize)
        {
            try
            {
                // This mobile list procedure takes only the keyword, the create-date range, the
                // user, paging and the attention flag. It returns no total count, unlike
                // SelectServiceSignOrWriteList.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageListForMobile"))
                {
                    // Here the keyword goes to StringExt.ReplaceSqlInjectChar without the blank
                    // check used in SelectServiceSignOrWriteList. What happens with a null key
                    // therefore depends on that helper.
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Key));
                    DbInstance.AddInParameter(dbCmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCmd, "@nPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCmd, "@isAttention", DbType.Int32, isAttention);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }


        
        /// <summary>
        /// 根据时间获取不同类别工单的数量
        /// </summary>
        /// <param name="currentUser">当前用户Id</param>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public DataTable SelectServiceTypeTotalList(string currentUser, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ServiceSubjectPieData"))
                {
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, currentUser);
                    // Both dates pass through DateTimeExt.ToMorning and ToLateNight before
                    // binding, so the procedure receives those adjusted values rather than the raw
                    // times the caller passed.
                    DbInstance.AddInParameter(dbCmd, "startDate", DbType.DateTime, DateTimeExt.ToMorning(startDate));
                    DbInstance.AddInParameter(dbCmd, "endDate", DbType.DateTime, DateTimeExt.ToLateNight(endDate));
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 服务评价的插入，用于服务评价、确认、回访
        /// </summary>
        /// <param name="info">评价参数</param>
        /// <returns></returns>
        public void InsertOpinion(ZalvoLio.Model.OpinionInfo info)
        {

            // Example: a first evaluation for ticket T with IsVisit=0 and QualityID 3 finds no
            // IsVisit=0 row, so T's Quality becomes 3 and the opinion row is inserted. A later
            // return visit with IsVisit=1 and QualityID 5 finds that row, so only Advise is
            // overwritten, Quality stays 3, and a visit row holding 5 is added.
            try
            {
                // The existence check runs before the insert in the same batch. The check
                // therefore does not see the row just added, including when that row itself has
                // IsVisit=0.
                string sql = @"--如果服务评价已经存在，回访时无法修改服务处理的最终的服务质量
                            if not exists(select 1 from CRM_ServiceOpinion where ServiceTypeID=@ServiceTypeID and IsVisit=0)
                                update CRM_ServiceManage set Quality =@QualityID ,Advise=@opinion,isOk=1 where typeID = @ServiceTypeID
                            else
                                update CRM_ServiceManage set Advise=@opinion,isOk=1 where typeID = @ServiceTypeID;
                            INSERT INTO [CRM_ServiceOpinion]
                                                    (
                                                    [RequestID]
                                                    ,[satisfied]
                                                    ,[opinion]
                                                    ,[CreateDate]
                                                    ,[CreatorTypeID]
                                                    ,IsVisit
                                                    ,ServiceTypeID)
                                                        VALUES
                                                    (@RequestID
                                                     ,@QualityID
                                                     ,@opinion
                                                     ,getdate()
                                                     ,@CreatorTypeID
                                                     ,@IsVisit
                                                     ,@ServiceTypeID);
                             ";

                // The update and the insert run as one batch in a single ExecuteNonQuery call. The
                // code does not open an explicit transaction around the two statements.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "RequestID", DbType.Int32, info.RequestID);
                    // The quality id is used twice: in the CRM_ServiceManage.Quality update and in
                    // the opinion row's satisfied column. GetOpinion later joins satisfied back to
                    // CRM_ServiceManageQuality.id to get the quality name.
                    DbInstance.AddInParameter(dbCmd, "QualityID", DbType.Int32, info.QualityID);
                    DbInstance.AddInParameter(dbCmd, "opinion", DbType.String, info.Opinion);
                    DbInstance.AddInParameter(dbCmd, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    // IsVisit distinguishes evaluation rows (0) from return-visit rows (1). The
                    // existence check and DeleteServiceVisit both rely on this distinction.
                    DbInstance.AddInParameter(dbCmd, "IsVisit", DbType.Int32, info.IsVisit);
                    DbInstance.AddInParameter(dbCmd, "ServiceTypeID", DbType.String, info.ServiceTypeID);
                    // No result is read back. Both statements always run, so every call adds a new
                    // opinion row, including repeat calls for the same ticket and type.
                    DbInstance.ExecuteNonQuery(dbCmd);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 服务评价或者回访信息
        /// </summary>
        /// <param name="typeid">工单Id</param>
        /// <param name="isVisit">评价类型</param>
        /// <returns></returns>
        public DataTable GetOpinion(string typeid,int isVisit)
        {

            try
            {
                // The left joins keep each opinion row even when its creator, quality or ticket is
                // missing, in which case CreatorName, QualityName or Subject comes back as null. A
                // ticket can have several rows of one type, because InsertOpinion never replaces
                // earlier rows.
                string sql = @"select a.*,c.name as QualityName ,b.name as CreatorName,d.[Subject] from CRM_ServiceOpinion  a 
                            left join crm_employee b on a.creatorTypeId = b.typeId 
                            left join CRM_ServiceManageQuality c on a.satisfied =c.id
                            Left join CRM_ServiceManage  d on d.typeId=a.serviceTypeID
                            where a.serviceTypeID=@typeId and a.isVisit=@isVisit";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, typeid);
                    // Pass 0 to read evaluation rows or 1 to read return-visit rows. These are the
                    // values InsertOpinion stores in IsVisit and the value DeleteServiceVisit
                    // removes.
                    DbInstance.AddInParameter(dbCmd, "isVisit", DbType.Int32, isVisit);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取服务质量
        /// </summary>
        /// <returns></returns>
        public DataTable SelectServiceQuality()
        {
            try
            {
                // These rows define the selectable quality levels, ordered by SortOrder. Their id
                // is the value InsertOpinion stores as QualityID and satisfied, and the key
                // GetOpinion joins on.
                string sql = @"Select * from  CRM_ServiceManageQuality order by SortOrder";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
    }
}
