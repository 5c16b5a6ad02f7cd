/*
 * Data access for service requests (tickets) stored in CRM_ServiceRequst and for their
 * satisfaction opinions, lookup lists and linker login. Each public method builds its own command
 * from the inherited DbInstance, binds named parameters, runs it once and returns a DataTable, the
 * new id as a string, or nothing; no fields are kept between calls. The id returned by
 * InsertRequest is the key that UpdateRequest (through info.ID), UpdateState, UpdateComment,
 * DeleteRequest, SelectRequest(int), SelectRequestByID and InsertOpinion (through RequestID) work
 * on. A new request starts in state 0, UpdateComment moves it to state 2, and UpdateState writes
 * any state the caller passes. Every method except SelectRequestByID wraps its work in the same
 * catch chain, so callers see either a CrmCustomException or a ProgramException.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.Business.InterunitService
{
    /// <summary>
    /// Has no fields of its own; the DbInstance and Logger it uses come from CrmDalBase, so one
    /// instance can serve any sequence of these calls.
    /// </summary>
    public class InterunitServicemanagerDAL : CrmDalBase
    {
        #region  新增
        /// <summary>
        /// Inserts one request row and returns its identity value as a string, for example "57"
        /// when the new row gets identity 57; callers that need an int for the other methods must
        /// parse it back.
        /// </summary>
        public string InsertRequest(ReqeustInfo info)
        {
            try
            {
                // The state column is written as the literal 0, not taken from info, so every new
                // request starts in state 0 whatever the caller set. The trailing SET copies
                // @@IDENTITY into the @ID output parameter in the same batch, so the id comes back
                // without a second query.
                string sqlCommand = @"
                                    INSERT INTO [CRM_ServiceRequst]
                                                    ([InterunitTypeID]
                                                    ,[LinkerTypeID]
                                                    ,[Tel]
                                                    ,[BookDate]
                                                    ,[ServiceType]
                                                    ,[Urgent]
                                                    ,[Content]
                                                    ,[CreateDate]
                                                    ,[CreatorTypeID]
                                                    ,OperType
                                                    ,Subject,state
                                                    ,Department
                                                    ,UseOfficeControl)
                                                VALUES
                                                    (@InterunitTypeID
                                                    ,@LinkerTypeID
                                                    ,@Tel
                                                    ,@BookDate
                                                    ,@ServiceType
                                                    ,@Urgent
                                                    ,@Content
                                                    ,@CreateDate
                                                    ,@CreatorTypeID
                                                    ,@OperType
                                                    ,@Subject,0
                                                    ,@Department
                                                    ,@UseOfficeControl);
                                            SET @ID = @@IDENTITY;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "InterunitTypeID", DbType.String, info.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "LinkerTypeID", DbType.String, info.LinkerTypeID);
                    DbInstance.AddInParameter(cmd, "Tel", DbType.String, info.Tel);
                    DbInstance.AddInParameter(cmd, "BookDate", DbType.DateTime, info.BookDate);
                    DbInstance.AddInParameter(cmd, "ServiceType", DbType.Int32, info.Servicetype);
                    DbInstance.AddInParameter(cmd, "Urgent", DbType.Int32, info.urgent);
                    DbInstance.AddInParameter(cmd, "Content", DbType.String, info.Content);
                    // CreateDate comes from the application server clock (DateTime.Now, local
                    // time), while InsertOpinion and UpdateComment stamp their dates with
                    // getdate() on the database server.
                    DbInstance.AddInParameter(cmd, "CreateDate", DbType.DateTime, DateTime.Now);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "OperType", DbType.Int32, info.OperType);
                    DbInstance.AddInParameter(cmd, "Subject", DbType.String, info.Subject);
                    DbInstance.AddInParameter(cmd, "Department", DbType.String, info.Department);
                    // The column is bound as Int32, so the bool is mapped by hand: true becomes 1
                    // and false becomes 0.
                    DbInstance.AddInParameter(cmd, "UseOfficeControl", DbType.Int32, info.UseOfficeControl?1:0);
                    // The output parameter must be on the command before execution so the batch's
                    // SET @ID has somewhere to write; 4 is the byte size of an Int32.
                    DbInstance.AddOutParameter(cmd, "ID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Output values are only filled in after the command has run, so this read has
                    // to follow ExecuteNonQuery.
                    return DbInstance.GetParameterValue(cmd, "@ID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                // A CrmCustomException is rethrown as is, keeping its type and stack, and is
                // neither logged here nor wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // C# requires the narrower DbException clause ahead of the general Exception
                // clause; both log the full exception text under a localized prefix before
                // wrapping.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The ProgramException carries only the message text, so the original exception
                // type and stack trace survive only in the log entry written on the line above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Non-database failures such as a null info argument land here and are logged
                // under the unknown-error text instead of the data-access one.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        #endregion
        #region 服务查询
        /// <summary>
        /// 服务查询
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter"></param>
        /// <param name="RecordCount"></param>
        /// <returns></returns>
        public DataTable SelectRequest(string usertypeid,RequestFilter filter ,out int RecordCount)
        {
            try
            {
                // Paged list of requests, filtered by the calling user's type id and by the filter
                // fields, all handed to spCRM_RequestList; the procedure decides how each filter
                // value is applied.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_RequestList"))
                {
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "InterunitTypeID", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "Manager", DbType.String, filter.Manager);
                    DbInstance.AddInParameter(cmd, "State", DbType.Int32, filter.RequestState);
                    DbInstance.AddInParameter(cmd, "StartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "EndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "OperType", DbType.Int32, filter.OperType);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    // Only the first result set is used as the page of rows; any further tables
                    // the procedure returns are ignored.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The total count is read after ExecuteDataSet because the output parameter
                    // holds its value only once the procedure has run.
                    object recordCount = DbInstance.GetParameterValue(cmd, "@RecordCount");
                    // A missing count falls back to 1, not 0: null or DBNull gives RecordCount =
                    // 1, while an output value of 42 gives 42.
                    RecordCount = recordCount == null || recordCount == DBNull.Value ? 1 : Convert.ToInt32(recordCount);

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 修改
        /// <summary>
        /// Overwrites the editable fields of the request whose ID is info.ID. CreateDate,
        /// CreatorTypeID, OperType, Department, UseOfficeControl and state are left as they were.
        /// The affected-row count is discarded, so an ID that matches no row changes nothing and
        /// raises no error.
        /// </summary>
        public void UpdateRequest(ReqeustInfo info)
        {
            try
            {
                string sqlCommand = @" UPDATE [CRM_ServiceRequst]
                                        SET [InterunitTypeID] = @InterunitTypeID
                                            ,[LinkerTypeID] = @LinkerTypeID
                                            ,[Tel] = @Tel
                                            ,[BookDate] = @BookDate
                                            ,[ServiceType] = @ServiceType
                                            ,[Urgent] = @Urgent
                                            ,[Content] = @Content
                                            ,[Subject]=@subject
                                           
                                        WHERE ID=@ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    // info.ID must hold the identity returned by InsertRequest; it is the only
                    // value the WHERE clause uses.
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, info.ID);
                    DbInstance.AddInParameter(cmd, "InterunitTypeID", DbType.String, info.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "LinkerTypeID", DbType.String, info.LinkerTypeID);
                    DbInstance.AddInParameter(cmd, "Tel", DbType.String, info.Tel);
                    DbInstance.AddInParameter(cmd, "BookDate", DbType.DateTime, info.BookDate);
                    DbInstance.AddInParameter(cmd, "ServiceType", DbType.Int32, info.Servicetype);
                    DbInstance.AddInParameter(cmd, "Urgent", DbType.Int32, info.urgent);
                    DbInstance.AddInParameter(cmd, "Content", DbType.String, info.Content);
                    // Lower-case "subject" is bound to match the @subject placeholder in the SET
                    // clause.
                    DbInstance.AddInParameter(cmd, "subject", DbType.String, info.Subject);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 满意度
        public void InsertOpinion(OpinionInfo info)
        {
            try
            {
                // The insert always runs. The update touches only CRM_ServiceManage rows whose
                // typeID equals @ServiceTypeID, so a ServiceTypeID with no match still leaves the
                // new opinion row in place. CreateDate takes getdate() from the database clock.
                string sqlCommand = @"  INSERT INTO [CRM_ServiceOpinion]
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
                           update CRM_ServiceManage set Quality =@QualityID ,Advise=@opinion where typeID = @ServiceTypeID
                             ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "RequestID", DbType.Int32, info.RequestID);
                    // QualityID is stored in the satisfied column; SelectServiceOpinion and
                    // SelectServiceVisit join that column to CRM_ServiceManageQuality.id to get
                    // the rating name.
                    DbInstance.AddInParameter(cmd, "QualityID", DbType.Int32, info.QualityID);
                    DbInstance.AddInParameter(cmd, "opinion", DbType.String, info.Opinion);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    // IsVisit decides which reader sees the row: false rows are returned by
                    // SelectServiceOpinion for a request, true rows by SelectServiceVisit for a
                    // service type.
                    DbInstance.AddInParameter(cmd, "IsVisit", DbType.Boolean, info.IsVisit);
                    DbInstance.AddInParameter(cmd, "ServiceTypeID", DbType.String, info.ServiceTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region  客户登录
        /// <summary>
        /// 客户登录
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="loginpwd"></param>
        /// <returns></returns>
        public DataTable SelectLoginConfig(string loginName, string loginpwd)
        {
            // Looks up a linker login by name and password and returns the login row with the
            // linker, interunit, service manager and creator names; an empty table means no login
            // matched.
            try
            {
                // The joins are all inner joins, so a matching login still returns no rows if its
                // linkman, that linkman's interunit, its service manager or its creator employee
                // record is missing.
                string sqlCommand = @"select a.* ,e.Name as 'CreatorName',d.Name as 'ServiceManagerName',b.mobilephone ,b.Name as 'LinkerName',b.TypeID as 'LinkerTypeID',c.name as 'InterunitName',c.TypeID as 'InterunitTypeID' from
                                       crm_linkerLoginConfig  a
                                       inner join crm_linkman b on b.TypeID = a.LinkerTypeID
                                       inner join CRM_Interunit c on b.interunitTypeID= c.TypeID 
                                       inner join CRM_Employee d on a.ServiceManager = d.TypeID
                                       inner join CRM_Employee e on a.CreatorTypeID= e.TypeID
                                       where  a.LoginName=@name and a.LoginPwd=@pwd";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "name", DbType.String, loginName);
                    // The plain password is passed through CRMBusinessUtil.Encrypt before the
                    // comparison, so a row matches only when LoginPwd holds that encrypted form.
                    DbInstance.AddInParameter(cmd, "pwd", DbType.String, Common.Util.CRMBusinessUtil.Encrypt(loginpwd));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 工单查看

        /// <summary>
        /// Returns only the opinion column of one request, which is the text UpdateComment writes.
        /// This method has no try/catch, so a failure here reaches the caller as the original
        /// exception type and is not logged.
        /// </summary>
        public DataTable SelectRequestByID(int Id)
        {
            string sqlCommand = @"select  opinion from CRM_ServiceRequst where ID=@id";
            using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
            {
                DbInstance.AddInParameter(cmd, "id", DbType.Int32, Id);
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// 服务工单查看
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable SelectRequest(int ID)
        {
            // Full detail for one request by ID, combining the request row with its linkman,
            // interunit, service type, urgency, creator, service manager and attached office file
            // path.
            try
            {
                // Every join is a left join, so the request row comes back even when a related row
                // is missing, with nulls in those columns; an unknown ID gives an empty table. A
                // linker with two login-config rows, or a request with two office-file rows,
                // yields two result rows for the one request.
                string sqlCommand = @" SELECT a.*,e.officephone ,f.Name as 'managerName',e.name as 'LinkerName',e.TypeID as 'LinkerTypeID',d.Name as 'CreatorName',c.name as 'InterunitName',c.TypeID as 'InterunitTypeID' 
		                        ,s.name as 'ServiceTypeName',u.name as 'UrgentName',c.fullAddress,e.OfficePhone,e.department as 'linkmandepartmnet' , office.HtmlFilePhyPath
                                FROM 
                                CRM_ServiceRequst  a
                                left join crm_linkerLoginConfig b on b.linkerTypeID = a.LinkerTypeID
                                left join crm_linkman e on a.linkerTypeID = e.typeID
                                left join CRM_Interunit c on a.InterunitTypeID= c.TypeID 
                                left join CRM_ServiceType s on s.ID = a.servicetype
                                left join CRM_ServiceUrgent u on u.ID =a.Urgent
                                left join CRM_Employee d on a.CreatorTypeID= d.TypeID
                                left join CRM_Employee f on b.servicemanager = f.TypeID
                                left join CRM_OfficeFileData office on a.id = office.CobjectTypeID and office.CobjectType='ServiceRequest'
                                where  a.ID=@ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, ID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets the state of one request to whatever integer is passed; no check is made against
        /// the 0 written by InsertRequest or the 2 written by UpdateComment.
        /// </summary>
        public void UpdateState(int Id, int state)
        {
            try
            {
                string sqlCommand = @"update  CRM_ServiceRequst set state =@state where id=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "state", DbType.Int32, state);
                    DbInstance.AddInParameter(cmd, "id", DbType.String, Id);
                    DbInstance.ExecuteNonQuery(cmd);

                }
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Completes a request in one statement: it stores the comment in opinion, forces state to
        /// 2 and stamps ExcuteDate from the database clock. SelectRequestByID reads this opinion
        /// back.
        /// </summary>
        public void UpdateComment(int Id, string comment)
        {
            try
            {
                // All three columns are set together, so a request never has the comment saved
                // without also moving to state 2.
                string sqlCommand = @"update  CRM_ServiceRequst set opinion =@comment,state =2 ,ExcuteDate = getdate() where id=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "comment", DbType.String, comment);
                    DbInstance.AddInParameter(cmd, "id",DbType.Int32, Id);
                    DbInstance.ExecuteNonQuery(cmd);

                }
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion


        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="id"></param>
        public void DeleteRequest(int id)
        {
            // Removes a request together with its office file data. Opinions in CRM_ServiceOpinion
            // that refer to the request are not touched by this batch.
            try
            {
                // Both statements share the one @id, so the office-file rows removed are exactly
                // those SelectRequest(int) would have joined to this request.
                string sqlCommand = @"Delete from   CRM_ServiceRequst  where id=@id;DELETE FROM dbo.CRM_OfficeFileData WHERE CobjectType='ServiceRequest'  AND CobjectTypeID=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Paged list of requests for one linkman and interunit within a book-date range, fetched
        /// through spCRM_MyRequest; the matching total comes back in recordCount.
        /// </summary>
        public DataTable SelectMyRequest(DateTime beginDate ,DateTime endDate,string InterunitTypeID,int pageIndex,int pageSize, string linkmanTypeId,out int recordCount)
        {
            try
            {
                using(DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyRequest"))
                {
                    DbInstance.AddInParameter(cmd, "@BeginBookDate", DbType.DateTime, beginDate);
                    DbInstance.AddInParameter(cmd, "@EndBookDate", DbType.DateTime, endDate);
                    DbInstance.AddInParameter(cmd, "@InterunitTypeID", DbType.String, InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@linkmanTypeID", DbType.String, linkmanTypeId);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32,  pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Unlike SelectRequest there is no fallback here: a null output becomes 0,
                    // while DBNull makes Convert.ToInt32 throw InvalidCastException, which the
                    // general catch turns into a ProgramException.
                    recordCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 服务质量
        /// <summary>
        /// Returns the rating list in SortOrder; its id values are what InsertOpinion stores in
        /// satisfied and in CRM_ServiceManage.Quality.
        /// </summary>
        public DataTable SelectServiceQuality()
        {
            try
            {
                string sqlCommand = @"Select * from  CRM_ServiceManageQuality order by SortOrder";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 服务类型
        /// <summary>
        /// Returns the service-type list in SortOrder; SelectRequest(int) joins its ID to the
        /// request's ServiceType column to get ServiceTypeName.
        /// </summary>
        public DataTable SelectServiceType()
        {
            try
            {
                string sqlCommand = @" select * from CRM_ServiceType order by SortOrder";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 紧急程度
        /// <summary>
        /// Returns the urgency list in SortOrder; its ID matches the Urgent column of a request,
        /// which SelectRequest(int) resolves to UrgentName.
        /// </summary>
        public DataTable SelectServiceUrgent()
        {
            try
            {
                string sqlCommand = @"select * from CRM_ServiceUrgent order by SortOrder";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 获取满意度
        /// <summary>
        /// Customer opinions for one request, newest first: only rows with isVisit = 0. Each row
        /// also carries the rating name, the linkman who wrote it and the request subject.
        /// </summary>
        public DataTable SelectServiceOpinion(int RequestID)
        {
            try
            {
                // The creator id is joined to crm_linkman here, while SelectServiceVisit joins the
                // same column to crm_employee, since the two readers return different kinds of
                // author.
                string sqlCommand = @"select a.*,c.name ,b.name as linkman,d.[Subject] from CRM_ServiceOpinion  a 
                            left join crm_linkman b on a.creatorTypeId = b.typeId 
                            left join CRM_ServiceManageQuality c on a.satisfied =c.id
                            Left join CRM_ServiceRequst  d on d.ID=a.RequestID
                            where isVisit =0 and  RequestID=@RequestID order by a.CreateDate desc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "@RequestID", DbType.Int32, RequestID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
        #region 内部回访
        /// <summary>
        /// Internal visit records for one service type, newest first: only rows with isVisit = 1,
        /// joined to the employee author, the rating name and the CRM_ServiceManage subject.
        /// </summary>
        public DataTable SelectServiceVisit(string typeId)
        {
            try
            {
                // The filter is on serviceTypeID, the same value InsertOpinion uses to update
                // CRM_ServiceManage, so visits and the copied Quality/Advise refer to the same
                // service record.
                string sqlCommand = @"select a.*,c.name ,b.name as employeeName,d.[Subject] from CRM_ServiceOpinion  a 
                            left join crm_employee b on a.creatorTypeId = b.typeId 
                            left join CRM_ServiceManageQuality c on a.satisfied =c.id
                            Left join CRM_ServiceManage  d on d.typeId=a.serviceTypeID
                            where isVisit =1 and  serviceTypeID=@typeId order by a.CreateDate desc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.Int32, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectVisitBbs(int pageIndex, int pageSize,out int totalCount)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_BBSVisitList"))
                {
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The output parameter is declared Int64, so the total is returned as a long
                    // and narrowed below.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int64, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Convert.ToInt32 on the long throws OverflowException for a total above
                    // int.MaxValue (2,147,483,647), which the general catch turns into a
                    // ProgramException.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
