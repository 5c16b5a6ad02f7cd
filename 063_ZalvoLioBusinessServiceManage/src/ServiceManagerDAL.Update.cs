/*
 * Reads and writes CRM service records through the Enterprise Library Database instance
 * DbInstance, which comes from CrmDalBase. One stored procedure updates a service and another
 * deletes it, while inline SQL fetches detail, style, print, assistor and receiver data or changes
 * assistor and executor assignments. Each method builds one DbCommand, binds named parameters,
 * executes once and disposes the command when its using block ends. The select methods return the
 * first table of the DataSet, and the write methods return nothing except UpdateService, which
 * passes on the procedure's return code. Every method handles errors the same way:
 * CrmCustomException passes through untouched, and any other exception is logged under a localized
 * heading and rethrown as ProgramException.
 */
using System;

using System.Data;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using System.Data.Common;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Sends every editable field of service to spCRM_ServiceManageUpdate and returns the
        /// integer the procedure RETURNs. service.TypeID picks the row. userTypeId is stored as the
        /// editor, which SelectServiceDetails later resolves to EditorName. GetParameterValue has
        /// to come after ExecuteNonQuery, because the return slot is filled only once the command
        /// has run.
        /// </summary>
        public int UpdateService(string userTypeId, ServiceInfo service)
        {
            try
            {
                // The using block disposes the command whether the method returns normally or
                // leaves through one of the catch clauses below.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    "spCRM_ServiceManageUpdate"))
                {
                    // Parameters are bound by name, so the order of these calls does not matter to
                    // the procedure. Each name must match a parameter the procedure declares, or
                    // execution fails and the failure lands in the DbException handler.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID",
                        DbType.String, service.TypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvSubject",
                        DbType.String, service.Subject);

                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber",
                        DbType.String, service.SerialNumber);

                    DbInstance.AddInParameter(dbCommand, "@chvStyle",
                        DbType.String, service.Style);

                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID",
                        DbType.String, service.InterunitTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvLinkManTypeID",
                        DbType.String, service.LinkManTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvLinkManPhone",
                        DbType.String, service.LinkManPhone);

                    DbInstance.AddInParameter(dbCommand, "@chvLinkManMobilePhone",
                        DbType.String, service.LinkManMobilePhone);

                    DbInstance.AddInParameter(dbCommand, "@chvLinkManDepartment",
                        DbType.String, service.LinkManDepartment);

                    DbInstance.AddInParameter(dbCommand, "@chvWorkFlowID",
                        DbType.String, service.WorkFlowID);



                    DbInstance.AddInParameter(dbCommand, "@chvDescription",
                        DbType.String, service.Description);

                    // RequestDate is bound as a DateTime, so the property's value must convert to
                    // a date when the command runs.
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDate",
                        DbType.DateTime, service.RequestDate);

                    DbInstance.AddInParameter(dbCommand, "@chvNote",
                        DbType.String, service.Note);

                    // Both assistor slots are always sent as empty strings and are not read from
                    // service. Assistor links live as rows of CRM_ServiceAssistor, which
                    // InsertServiceRelationEmployee and DeleteServiceRelationEmployee maintain.
                    DbInstance.AddInParameter(dbCommand, "@chvAssistor1TypeID",
                        DbType.String, string.Empty);

                    DbInstance.AddInParameter(dbCommand, "@chvAssistor2TypeID",
                        DbType.String, string.Empty);

                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID",
                        DbType.String, service.ExcutorTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID",
                        DbType.String, service.CreatorTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvDepartment",
                        DbType.String, service.Department);

                    // Classification1 is bound to the procedure's @intServiceStatus.
                    // SelectServiceDetails joins the same Classification1 column to
                    // CRM_ServiceManageClass1 and returns its name as ServiceState, which is null
                    // unless the integer is an ID in that table.
                    DbInstance.AddInParameter(dbCommand, "@intServiceStatus",
                        DbType.Int32, service.Classification1);
                    //自定义字段
                    DbInstance.AddInParameter(dbCommand, "@Field1", System.Data.DbType.String, service.Field1);
                    // The custom fields come in typed groups: Field1 to Field5 as strings, Num1 to
                    // Num5 as decimals, and Date1 and Date2 as dates.
                    DbInstance.AddInParameter(dbCommand, "@Field2", System.Data.DbType.String, service.Field2);
                    DbInstance.AddInParameter(dbCommand, "@Field3", System.Data.DbType.String, service.Field3);
                    DbInstance.AddInParameter(dbCommand, "@Field4", System.Data.DbType.String, service.Field4);
                    DbInstance.AddInParameter(dbCommand, "@Field5", System.Data.DbType.String, service.Field5);
                    DbInstance.AddInParameter(dbCommand, "@Num1", System.Data.DbType.Decimal, service.Num1);
                    DbInstance.AddInParameter(dbCommand, "@Num2", System.Data.DbType.Decimal, service.Num2);
                    DbInstance.AddInParameter(dbCommand, "@Num3", System.Data.DbType.Decimal, service.Num3);
                    DbInstance.AddInParameter(dbCommand, "@Num4", System.Data.DbType.Decimal, service.Num4);
                    DbInstance.AddInParameter(dbCommand, "@Num5", System.Data.DbType.Decimal, service.Num5);
                    DbInstance.AddInParameter(dbCommand, "@Date1", System.Data.DbType.DateTime, service.Date1);
                    DbInstance.AddInParameter(dbCommand, "@Date2", System.Data.DbType.DateTime, service.Date2);
                    // Combox1 and Combox2 are integer IDs that SelectServiceDetails resolves
                    // through CRM_ServiceManageCombox1 and CRM_ServiceManageCombox2 into
                    // combox1Name and combox2Name.
                    DbInstance.AddInParameter(dbCommand, "@Combox1", System.Data.DbType.Int32, service.Combox1);
                    DbInstance.AddInParameter(dbCommand, "@Combox2", System.Data.DbType.Int32, service.Combox2);
                    DbInstance.AddInParameter(dbCommand, "@Advise", DbType.String, service.Advise);
                    DbInstance.AddInParameter(dbCommand, "@ServiceResult", DbType.String, service.ServiceResult);
                    DbInstance.AddInParameter(dbCommand, "@ResponseDate", DbType.String, service.ResponseDate);
                    // Quality, Urgent and TypeService are also integer IDs. SelectServiceDetails
                    // turns them into QualityName, UName and TName by matching the id columns of
                    // their lookup tables.
                    DbInstance.AddInParameter(dbCommand, "@Quality", DbType.Int32, service.Quality);
                    DbInstance.AddInParameter(dbCommand, "@ReserveTime", DbType.DateTime, service.ReserveTime);
                    // QuestionClassification is a string, because the details query matches it
                    // against the typeid of CRM_ServiceQuestionClassification rather than against
                    // an integer id like the lookups around it.
                    DbInstance.AddInParameter(dbCommand, "@QuestionClassification", DbType.String, service.QuestionClassification);
                    DbInstance.AddInParameter(dbCommand, "@Urgent", DbType.Int32, service.Urgent);
                    DbInstance.AddInParameter(dbCommand, "@TypeService", DbType.Int32, service.TypeService);
                    DbInstance.AddInParameter(dbCommand, "@InterunitAddress", DbType.String, service.InterunitAddress);
                    // templateID is sent from the service object. SelectServiceDetails, however,
                    // reports templateID from the style table's usetempletid column, so the two
                    // values come from different places.
                    DbInstance.AddInParameter(dbCommand, "@templateID", System.Data.DbType.Int32, service.templateID);
                    //最后操作人
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", System.Data.DbType.String, userTypeId);

                    // Declares the slot for the procedure's RETURN value. The empty source column,
                    // DataRowVersion.Current and the null value only matter for DataAdapter-driven
                    // updates and carry nothing here.
                    DbInstance.AddParameter(dbCommand, "@return", System.Data.DbType.Int32, System.Data.ParameterDirection.ReturnValue,
                        "", System.Data.DataRowVersion.Current, null);

                    // ExecuteNonQuery returns an affected-row count, but the method discards it;
                    // only the return value is wanted.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Convert.ToInt32 turns the provider's object value into an int. What each
                    // code means is set by spCRM_ServiceManageUpdate, and this method passes it on
                    // unchanged.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                        "@return"));
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is caught first and rethrown with a bare throw. That keeps
                // its type and stack trace intact, so the general handlers below do not wrap it.
                throw;
            }
            catch (DbException ex)
            {
                // Provider failures are logged as the localized data-access heading followed by
                // the exception text. string.Format gets that text from ToString, so the stack
                // trace is included.
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only ex.Message travels on in the new ProgramException; the exception object
                // itself is not passed, so its full details survive only in the log line above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error heading and wrapped the same
                // way, for example a return value that cannot convert to int. This catch must stay
                // last, because C# rejects a general catch that comes before more specific ones.
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Reassigns the executor of one or more services in a single round trip. typeids is a
        /// comma-separated list of service TypeIDs that dbo.f_split splits on the server.
        /// LastExcutorTypeID is also overwritten, but only for a service that has no
        /// CRM_ServiceProcess rows yet; once processing is recorded, the last executor is kept.
        /// Example: for typeids "S1,S2" with process rows only for S2, S1 gets both columns set,
        /// while S2 gets only ExcutorTypeID.
        /// </summary>
        public void ModifyServiceExcutor(string excutorTypeId, string typeids)
        {
            try
            {
                // The batch walks the split IDs with a static cursor and chooses one of the two
                // UPDATEs for each ID. An ID with no CRM_ServiceManage row updates nothing. If the
                // split yields no rows, the first fetch fails, the loop body never runs, and the
                // cursor is simply closed and deallocated.
                string sql = @"
                declare @typeid varchar(30)
                declare curService cursor static
                for
                    select a from dbo.f_split(@typeids,',')
                open curService
                fetch next from curService into @typeid
                while @@fetch_status=0
                begin
                    --如果存在再处理不能修改最后处理人
                    if not exists(select 1 from CRM_ServiceProcess where servicetypeid =@typeid)
		                UPDATE CRM_ServiceManage set ExcutorTypeID=@chvExcutorTypeID,LastExcutorTypeID=@chvExcutorTypeID where typeid=@typeid
                    else
		                UPDATE CRM_ServiceManage set ExcutorTypeID=@chvExcutorTypeID where typeid=@typeid

                    fetch next from curService into @typeid
                end
                close curService
                deallocate curService                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    // The whole list goes in as one string parameter, so splitting it and handling
                    // its separators is left entirely to f_split.
                    DbInstance.AddInParameter(dbCommand, "@typeids",
                        DbType.String, typeids);

                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID",
                        DbType.String, excutorTypeId);

                    // No row count or result is read, so the caller cannot learn from this method
                    // how many services changed.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Fetches one service by TypeID: every CRM_ServiceManage column plus display names for its
        /// foreign keys. Every join is a LEFT JOIN, so the service row still comes back when a
        /// lookup row is missing, with that name column null. An unknown TypeID gives a table with
        /// the columns and zero rows.
        /// </summary>
        public DataTable SelectServiceDetails(string typeId)
        {
            try
            {
                // ServiceKowner and AssistorName come from dbo.fn_GetCobjectUser, called once per
                // row with the 'Kowner' and 'Assistor' styles. ReplacementName resolves
                // A.Replacement, and lastexcutorname resolves the last executor that
                // ModifyServiceExcutor maintains.
                string sql =
                    @"SELECT A.*,
                                B.Name AS InterunitName,
                                C.Name AS StyleName,
                                c.usetempletid as templateID,
                                D.Name AS ExcutorName,
                                E.Name AS Assistor1Name,
                                F.Name AS Assistor2Name,
                                G.Name AS DepartmentName,
                                H.Name AS CreatorName,
                                J.Name AS LinkManName,
                                SC1.Name AS ServiceState,
                                SMQ.Name AS QualityName,
                                SCM1.Name As combox1Name,
                                SCM2.Name As combox2Name,
                                sq.Name as QName,
                                st.Name as TName,
                                su.Name as UName,
                                ed.Name as EditorName
                                ,dbo.fn_GetCobjectUser(a.typeid,'Service','Kowner') as ServiceKowner
                                ,dbo.fn_GetCobjectUser(a.typeid,'Service','Assistor') as AssistorName 
                                ,rm.Name AS ReplacementName
                                ,a.lastexcutortypeid,last.name as lastexcutorname
		                        FROM CRM_ServiceManage  AS A 
                                LEFT JOIN CRM_ServiceManageClass1 AS SC1 ON A.Classification1=SC1.ID
                                LEFT JOIN CRM_ServiceManageQuality AS SMQ ON A.Quality=SMQ.ID
                                LEFT JOIN CRM_ServiceManageCombox1 AS SCM1 ON A.combox1=SCM1.ID
                                LEFT JOIN CRM_ServiceManageCombox2 AS SCM2 ON A.combox2=SCM2.ID
		                        LEFT JOIN CRM_Interunit AS B ON A.InterunitTypeID = B.TypeID
		                        LEFT JOIN CRM_ServiceManageStyle AS C ON A.Style = C.TypeID
		                        LEFT JOIN CRM_Employee AS D ON A.ExcutorTypeID = D.TypeID
		                        LEFT JOIN CRM_Employee AS E ON A.Assistor1TypeID = E.TypeID
		                        LEFT JOIN CRM_Employee AS F ON A.Assistor2TypeID = F.TypeID
		                        LEFT JOIN CRM_Department AS G ON A.Department = G.TypeID
		                        LEFT JOIN CRM_Employee AS H ON A.CreatorTypeID = H.TypeID
                                LEFT JOIN CRM_LinkMan AS J ON A.LinkManTypeID = J.[TypeID]
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
	                            LEFT JOIN CRM_ServiceQuestionClassification sq ON a.QuestionClassification = sq.typeid
	                            LEFT JOIN CRM_ServiceType st ON a.TypeService = st.id
	                            LEFT JOIN CRM_ServiceUrgent su ON a.Urgent = su.id 
                                LEFT JOIN CRM_EMPLOYEE AS rm ON A.Replacement=rm.TypeID
		                        LEFT JOIN CRM_Employee AS last ON A.lastexcutortypeid = last.TypeID
		                        WHERE A.TypeID=@TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    // typeId passes through StringExt.ReplaceSqlInjectChar before binding. The
                    // value compared with A.TypeID is therefore that method's output, which need
                    // not equal the caller's raw string.
                    DbInstance.AddInParameter(dbCommand, "@TypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(typeId));

                    // The single SELECT produces one result set, so Tables[0] holds all of it.
                    return DbInstance.ExecuteDataSet(
                        dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Returns the CRM_ServiceManageStyle row with the given TypeID, using an explicit column
        /// list. It applies the same ReplaceSqlInjectChar filtering and the same error handling as
        /// the detail query. An unknown ID gives an empty table.
        /// </summary>
        public DataTable SelectServiceStyleById(string typeId)
        {
            try
            {
                string sql =
                    @"SELECT ID,TypeID,ParentID,SonNumber,SonCounter,Name,Prefix,SortOrder,Department from CRM_ServiceManageStyle
		                        WHERE TypeID=@TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(typeId));

                    return DbInstance.ExecuteDataSet(
                        dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Print variant of SelectServiceDetails. It returns the same service row with fewer lookup
        /// names but adds contact columns: the unit's Field1 as InterunitAddress, its Fax, Email
        /// and Telephone, and the link man's MobilePhone. It has no status, quality, combox,
        /// editor, last-executor or fn_GetCobjectUser columns, so a print layout cannot use them.
        /// </summary>
        public DataTable SelectServiceDetailsForPrint(string typeId)
        {
            try
            {
                string sql =
                    @"SELECT A.*,B.Name AS InterunitName,B.Field1 as InterunitAddress,B.Fax,B.Email,B.Telephone,
                                C.Name AS StyleName,D.Name AS ExcutorName,E.Name AS Assistor1Name,
                                F.Name AS Assistor2Name,G.Name AS DepartmentName,H.Name AS CreatorName,
                                J.Name AS LinkManName,J.MobilePhone 
		                        FROM CRM_ServiceManage  AS A 
		                        LEFT JOIN CRM_Interunit AS B ON A.InterunitTypeID = B.TypeID 
		                        LEFT JOIN CRM_ServiceManageStyle AS C ON A.Style = C.TypeID 
		                        LEFT JOIN CRM_Employee AS D ON A.ExcutorTypeID = D.TypeID 
		                        LEFT JOIN CRM_Employee AS E ON A.Assistor1TypeID = E.TypeID 
		                        LEFT JOIN CRM_Employee AS F ON A.Assistor2TypeID = F.TypeID 
		                        LEFT JOIN CRM_Department AS G ON A.Department = G.TypeID 
		                        LEFT JOIN CRM_Employee AS H ON A.CreatorTypeID = H.TypeID 
		                        LEFT JOIN CRM_LinkMan AS J ON A.LinkManTypeID = J.[TypeID] 
		                        WHERE A.TypeID=@TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(typeId));

                    // As in the other selects, a missing TypeID yields an empty table rather than
                    // null, so callers should check the row count before reading Rows[0].
                    return DbInstance.ExecuteDataSet(
                        dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Deletes a service through spCRM_ServiceManageDel. Any related rows the procedure removes
        /// are decided inside it; this method only supplies the ID and the message source.
        /// </summary>
        public void DeleteService(string typeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    "spCRM_ServiceManageDel"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeId",
                        DbType.String, typeId);

                    // @source and @cotype both come from MessageSourceType.ServiceDoing, the first
                    // as the enum member's name and the second as its numeric value, so the two
                    // always refer to the same member.
                    DbInstance.AddInParameter(dbCommand, "@source",
                        DbType.String, MessageSourceType.ServiceDoing.ToString());

                    DbInstance.AddInParameter(dbCommand, "@cotype", DbType.Int32, (int)MessageSourceType.ServiceDoing);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Links an employee to a service as an assistor in CRM_ServiceAssistor. The IF NOT EXISTS
        /// guard makes repeated calls harmless: adding the same pair twice leaves a single row, and
        /// the second call neither changes anything nor raises an error.
        /// </summary>
        public void InsertServiceRelationEmployee(string serviceTypeId, string assistorTypeID)
        {
            try
            {
                string sql =
                    @"IF NOT EXISTS(SELECT 1 FROM CRM_ServiceAssistor WHERE CoServiceTypeID=@ServiceTypeID AND AssistorTypeID=@AssistorTypeID)
                                    INSERT INTO CRM_ServiceAssistor(CoServiceTypeID,AssistorTypeID)VALUES(@ServiceTypeID,@AssistorTypeID)";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ServiceTypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));

                    // Both IDs are filtered through ReplaceSqlInjectChar, so the existence check
                    // and the inserted row both use the filtered values.
                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(assistorTypeID));

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists a service's assistors as TypeId and Name columns, the same shape
        /// SelectServiceReceivers returns, so both lists can be bound the same way. The INNER JOIN
        /// drops assistor links whose employee is absent from CRM_Employee. A service with no
        /// assistors gives an empty table.
        /// </summary>
        public DataTable SelectServiceAssistor(string serviceTypeId)
        {
            try
            {
                string sql =
                    @"SELECT a.AssistorTypeID AS TypeId, b.Name FROM  CRM_Employee b  INNER JOIN  CRM_ServiceAssistor a  ON  b.TypeID = a.AssistorTypeID WHERE a.CoServiceTypeID = @TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));

                    return DbInstance.ExecuteDataSet(
                        dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists employees copied on a notice, read from CRM_ServiceNoticeCopyMan by matching
        /// NoticeTypeID against the given ID. The INNER JOIN leaves out entries whose employee is
        /// absent from CRM_Employee.
        /// </summary>
        public DataTable SelectServiceReceivers(string serviceTypeId)
        {
            try
            {
                string sql =
                   @"select a.coEmployeeTypeId AS TypeId, b.Name FROM  CRM_Employee b INNER JOIN   CRM_ServiceNoticeCopyMan  a ON  b.TypeID = a.coEmployeeTypeId WHERE a.NoticeTypeID = @TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID",
                        DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));

                    return DbInstance.ExecuteDataSet(
                        dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes one assistor link of the kind InsertServiceRelationEmployee adds. If the pair
        /// does not exist, the DELETE affects no rows and no error is raised.
        /// </summary>
        public void DeleteServiceRelationEmployee(string serviceTypeId, string employeeTypeId)
        {
            try
            {
                string sql =
                    @"DELETE  FROM CRM_ServiceAssistor WHERE CoServiceTypeID = @ServiceTypeID AND AssistorTypeID=@AssistorTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ServiceTypeID",
                        DbType.String, serviceTypeId);

                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID",
                        DbType.String, employeeTypeId);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Clears all assistor links of one service and its CRM_ServiceCoEmployee rows whose style
        /// is 'kowner'. Co-employee rows with other styles stay in place. A service with none of
        /// these rows is left unchanged, without error.
        /// </summary>
        public void DeleteContractRelationEmployee(string serviceTypeId)
        {
            try
            {
                // The two DELETE statements run in order within one ExecuteNonQuery call and share
                // the single @ServiceTypeID parameter.
                string sql =
                    @"
                    DELETE  FROM CRM_ServiceAssistor WHERE CoServiceTypeID=@ServiceTypeID;
                    delete from CRM_ServiceCoEmployee where ServiceTypeID=@ServiceTypeID and style='kowner';
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ServiceTypeID",
                        DbType.String, serviceTypeId);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
