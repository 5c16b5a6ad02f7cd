/*
 * Reads and writes complaint rows in CRM_InterUnitAlert and handling rows in
 * CRM_InterunitAlertHandle through the Enterprise Library Database held in DbInstance. Each method
 * builds a command inside a using block so it is disposed, then adds named parameters. It runs the
 * command either as a non-query or as a DataSet, returning that DataSet's first table. Every
 * method shares one error pattern: CrmCustomException passes through, DbException is logged with
 * the data-access text and any other exception with the unknown-error text, and both are rethrown
 * as ProgramException carrying only the original message. For the insert and list calls, the
 * manager supplies the current user's TypeID.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.InterunitManage
{
    public class CustomerComplaintManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 添加客户投诉
        /// </summary>
        public void InsertCustomerComplaint(string usertypeid,CustomerComplaintInfo complaintInfo)
        {
            try
            {
                // Only these five columns are written. CreatorTypeID is taken from the usertypeid
                // argument rather than from complaintInfo, so the creator is whichever type id the
                // manager passes in.
                string strSql = @"INSERT INTO CRM_InterUnitAlert
                                        (   Subject,
                                            InterunitTypeID,
                                            AlertReason,
                                            AlertReasonLen,
                                            CreatorTypeID
                                        )
                                VALUES  (   @Subject,
                                            @InterunitTypeID,
                                            @AlertReason,
                                            @AlertReasonLen,
                                            @CreatorTypeID
                                        )";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // Subject and AlertReason arrive non-null because AddCustomerComplaint
                    // replaces null or whitespace with an empty string. InterunitTypeID gets no
                    // such step there and is passed as the caller set it.
                    this.DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, complaintInfo.Subject.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, complaintInfo.InterunitTypeID.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@AlertReason", DbType.String, complaintInfo.AlertReason.ReplaceSqlInjectChar());
                    // The int length computed by the manager widens to Int64 without loss.
                    this.DbInstance.AddInParameter(dbCommand, "@AlertReasonLen", DbType.Int64, complaintInfo.AlertReasonLen);
                    this.DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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

        public DataTable SelectCustomerComplaintList(string usertypeid, CustomerComplaintFilter filter)
        {
            try
            {
                // Filtering, date range, paging and Flag are all applied inside
                // spCRM_InterunitAlertList, so the parameter names here must match that
                // procedure's. The manager has already turned a null Flag into 0 and a blank
                // CreatorTypeID into an empty string.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_InterunitAlertList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit2);
                    this.DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit2);

                    // PageIndex and PageSize are passed unchanged, so whether page numbers start
                    // at 0 or 1 is decided by the procedure.
                    this.DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    this.DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);

                    // Only the first result table is returned. The manager builds one
                    // CustomerComplaintInfo per row and reads the total from that table's
                    // RecordCount column.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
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

        public DataTable SelectComplaintById(int id)
        {
            try
            {
                // The left joins keep the complaint row even when no employee or interunit matches
                // its CreatorTypeID or InterunitTypeID, leaving CreateName or interunitName null.
                // An unknown ID gives an empty table rather than an error.
                string sqlstr = @"select a.*,c.Name as interunitName ,b.Name as CreateName from  dbo.CRM_InterUnitAlert a
                                                                             left join crm_employee b on a.CreatorTypeID = b.typeID
                                                                             left join crm_interunit c on a.interunitTypeId = c.typeID WHERE a.ID=@ID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sqlstr))
                {
                    this.DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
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

        /// <summary>
        /// 删除投诉
        /// </summary>
        public void DeleteComplaint(int id)
        {
            try
            {
                // Only the alert row is deleted; this statement does not touch rows in
                // CRM_InterunitAlertHandle that point to it through AlterID.
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand("DELETE dbo.CRM_InterUnitAlert WHERE ID=@ID"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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

        /// <summary>
        /// 执行
        /// </summary>
        public void InsertExcute(CustomerComplaintExcute info)
        {
            try
            {
                // Both statements run in one batch. The insert names no columns, so its values
                // must follow the handle table's column order: alert id, handler type id, server
                // time from getdate(), then content. The update then sets IsHandle to 1 on the
                // complaint with the same ID, which marks it as handled.
                string sqlstr = @"insert into CRM_InterunitAlertHandle values(@AlterID,@CreatorTypeID,getdate(),@Content)
                               update CRM_InterUnitAlert  set IsHandle =1 where ID= @AlterID
                              ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sqlstr))
                {
                    this.DbInstance.AddInParameter(dbCommand, "AlterID", DbType.Int32, info.AlterID);
                    this.DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "Content", DbType.String, info.Content);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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

        public DataTable SelectExcute(string typeId)
        {
            try
            {
                // Before the filter, the right join keeps every complaint, including ones with no
                // handling row, whose handle columns are then null. Both a.* and b.* carry a
                // CreateDate, so ExcuteDate and alertDate tell the handling date and the complaint
                // date apart. Rows come newest complaint first.
                string sqlstr = @"select a.*,b.*,c.Name as 'InterunitName',d.name as 'CreatorName',a.CreateDate as 'ExcuteDate',b.createDate as 'alertDate' from  CRM_InterunitAlertHandle a 
                                            right join CRM_InterUnitAlert b on a.AlterID = b.ID  
                                            left join crm_interunit c on b.interunitTypeID = c.typeId 
                                            left join crm_employee d on b.creatorTypeID = d.typeId
                                            where interunitTypeID =@interunitTypeID order by b.Createdate desc";
                using (DbCommand dbcommand = this.DbInstance.GetSqlStringCommand(sqlstr))
                {

                    // existsAlter in the manager returns true as soon as this query yields any row
                    // for the given type id.
                    this.DbInstance.AddInParameter(dbcommand, "interunitTypeID", DbType.String, typeId);

                    return this.DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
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
    }
}
