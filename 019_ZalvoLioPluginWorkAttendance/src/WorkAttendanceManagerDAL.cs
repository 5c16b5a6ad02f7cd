/*
 * Reads attendance statistics, records clock-in and clock-out events and their notes, maintains
 * attendance schemes along with the employees, positions and departments each scheme covers, and
 * answers per-employee questions about schemes, non-attendance days and exemptions. Each public
 * method builds one DbCommand from DbInstance, runs it as either a stored procedure or an inline
 * SQL Server batch, and returns a DataTable or DataSet or writes output values back into the
 * object passed in. Scheme membership is stored as rows tagged with RangeType 0, 1 or 2 for
 * employee, position or department ids, and several queries expand those rows to active employee
 * ids.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Gets DbInstance, which builds and runs every command, and Logger, which the catch blocks
    /// write to, from CrmDalBase. The class declares no fields of its own, so each method stands
    /// alone and the methods can be called in any order.
    /// </summary>
    public class WorkAttendanceManagerDAL : CrmDalBase
    {
        #region 考勤统计

        /// <summary>
        ///  根据时间查询考勤统计统表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectAttendanceDetailChart(OperateChartFilter filter)
        {
            // Most methods below repeat this error wrapper. A CrmCustomException passes through
            // untouched. A DbException or any other exception is written to Logger with its full
            // text and is then replaced by a ProgramException that carries only the message and
            // -1, so callers see a single exception type for failures raised here.
            try
            {
                // The procedure receives a date range, paging values and the current user's id.
                // Only its first result set is returned; any further result sets are dropped.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SelectAttendanceDetailChart"))
                {
                    DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);

                    // Declared with size 4, which is the byte width of an Int32. The procedure
                    // fills it, and the value is handed back through the filter object, not
                    // through the return value.
                    DbInstance.AddOutParameter(dbCommand, "totalCount", DbType.Int32, 4);

                    // ExecuteDataSet reads every result set to the end before it returns. That is
                    // why the output parameter can be read on the following line; reading it
                    // before execution would give no value.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The caller reads the page of rows from the return value and the count from
                    // filter.TotalCount. If the procedure leaves the output NULL, the unboxing
                    // cast throws, and the general catch turns that into a ProgramException.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "totalCount");

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // A throw with no argument keeps the original stack trace of the CRM exception.
                throw;
            }
            catch (DbException e)
            {
                // The log line is the localized data-access message, then a CRLF, then the
                // exception's ToString. This keeps the full stack trace in the log, while the
                // exception thrown next is built from e.Message alone.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                // Anything that is neither a CRM exception nor a database exception lands here,
                // for example a NullReferenceException from a null filter. It is logged under the
                // unknown-error message instead.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// 查询考勤统计统表（折线图）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectAttendanceDetailReport(OperateChartFilter filter)
        {
            // Uses the same wrapper and returns a single table like SelectAttendanceDetailChart,
            // but has no paging and no output count, so filter.TotalCount is left as it was.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SelectAttendanceDetailReport"))
                {
                    DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, filter.EndDate);
                    // A second, earlier date range is sent alongside the current one. All four
                    // dates come from the filter unchanged, and how the two ranges are compared is
                    // decided inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    DbInstance.AddInParameter(dbCommand, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        #endregion

        #region 职员打卡

        /// <summary>
        /// 职员打卡 手机端
        /// </summary>
        /// <param name="o"></param>
        public void SignIn(WorkSignInfo o)
        {
            // Records one clock event through a stored procedure. The server's recorded time and
            // the row id are written back into o, so the caller must read o.CheckTime and o.ID
            // after the call, because there is no return value.
            try
            {
                // Each of the four clock events has its own device field on o, and the SignType
                // chooses which one is used. For example, SignType WorkOff1 reads
                // SignOutDeviceType1. Any other SignType keeps the default of 1.
                int deviceType = 1;//默认手机端 电脑端，其他
                if (o.SignType == WorkSignType.WorkOn)
                {
                    deviceType = (int)o.SignInDeviceType;
                }
                else if (o.SignType == WorkSignType.WorkOff)
                {
                    deviceType = (int)o.SignOutDeviceType;
                }
                else if (o.SignType == WorkSignType.WorkOn1)
                {
                    deviceType = (int)o.SignInDeviceType1;
                }
                else if (o.SignType == WorkSignType.WorkOff1)
                {
                    deviceType = (int)o.SignOutDeviceType1;
                }


                string sql = @"spCRM_AttendaceSign";
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, o.EmployeeTypeID);
                    // type carries the integer value of the same SignType that chose deviceType
                    // above.
                    DbInstance.AddInParameter(dbCommand, "type", DbType.Int32, ((int)o.SignType));
                    // o.SignTime must have a value; if it is null, .Value throws and the call ends
                    // in a ProgramException. The local time is sent as text formatted with the
                    // current thread's culture, so the procedure receives that culture's date
                    // format.
                    DbInstance.AddInParameter(dbCommand, "now", DbType.String, o.SignTime.Value.ToLocalTime().ToString());//注意子的区时问题
                    DbInstance.AddInParameter(dbCommand, "@ipAddress", DbType.String, o.IPAddress);

                    #region new add 
                    // A missing coordinate is sent as 0 rather than NULL, so the stored value
                    // cannot distinguish an absent position from a real 0. All eight coordinates
                    // and all four address names are sent on every call, whatever the SignType.
                    DbInstance.AddInParameter(dbCommand, "@SignStartLongitude", DbType.Decimal, o.SignStartLongitude.HasValue?o.SignStartLongitude.Value:0);
                    DbInstance.AddInParameter(dbCommand, "@SignStartLatitude", DbType.Decimal, o.SignStartLatitude.HasValue ? o.SignStartLatitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignStartAdressName", DbType.String, o.SignStartAdressName);
                    DbInstance.AddInParameter(dbCommand, "@SignEndLongitude", DbType.Decimal, o.SignEndLongitude.HasValue ? o.SignEndLongitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignEndLatitude", DbType.Decimal, o.SignEndLatitude.HasValue ? o.SignEndLatitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignEndAdressName", DbType.String, o.SignEndAdressName);

                    // Fields with the 1 suffix are bound the same way as the first set above, with
                    // the same substitution of 0 for missing values.
                    DbInstance.AddInParameter(dbCommand, "@SignStartLongitude1", DbType.Decimal, o.SignStartLongitude1.HasValue ? o.SignStartLongitude1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignStartLatitude1", DbType.Decimal, o.SignStartLatitude1.HasValue ? o.SignStartLatitude1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignStartAdressName1", DbType.String, o.SignStartAdressName1);
                    DbInstance.AddInParameter(dbCommand, "@SignEndLongitude1", DbType.Decimal, o.SignEndLongitude1.HasValue ? o.SignEndLongitude1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignEndLatitude1", DbType.Decimal, o.SignEndLatitude1.HasValue ? o.SignEndLatitude1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@SignEndAdressName1", DbType.String, o.SignEndAdressName1);
                    #endregion
                    DbInstance.AddInParameter(dbCommand, "@DeviceType", DbType.Int32, deviceType);
                    // The procedure fills @re and @ID. Both are read only after ExecuteNonQuery
                    // has completed.
                    DbInstance.AddOutParameter(dbCommand, "@re", DbType.DateTime, 20);
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Convert.ToDateTime and Convert.ToInt32 throw on a DBNull value. If the
                    // procedure leaves either output unset, the call therefore fails with a
                    // ProgramException after the procedure has already run.
                    o.CheckTime = Convert.ToDateTime(DbInstance.GetParameterValue(dbCommand, "@re"));
                    o.ID =Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }
        #endregion

        #region 考勤管理方案

        /// <summary>
        /// 考勤方案保存
        /// </summary>
        /// <param name="o"></param>
        /// <param name="employee">考勤人员</param>
        /// <param name="duty">考勤岗位</param>
        /// <param name="department">部门</param>
        public void Insert(AttendanceSchemeInfo o, string employee, string duty, string department)
        {
            // Creates a scheme and its membership in a single SQL batch. employee, duty and
            // department are comma-separated id lists, and any of them may be null or empty.
            try
            {
                // The order of the batch matters. The scheme row is inserted first so that
                // SCOPE_IDENTITY returns its new ID, and that ID is then used for every membership
                // row. The creator id fills both CreatorTypeID and EditTypeID, and getdate() fills
                // both time columns. Each non-empty list is split on commas by f_split, and each
                // element becomes one row tagged 0 for employees, 1 for positions or 2 for
                // departments. For example, employee 'E1,E2' with an empty duty and department
                // gives two rows, both tagged 0.
                string sql = @"Insert into T_ZalvoLioPliugin_WorkAttendanceScheme(Name, WorkStartTime, WorkEndTime,WorkStartTime1, WorkEndTime1, CreatorTypeID, CreateTime,EditTypeID,ModifyDate,AttendanceAddress,AttendanceLatitude,AttendanceLongitude,AttendanceRange,AttendanceAddress1,
                            AttendanceLatitude1,AttendanceLongitude1,AttendanceRange1,isWorkOnUseAddress,isWorkOnUseAddress1,isWorkOffUseAddress,isWorkOffUseAddress1) 
                            Values(@name,@workStartTime,@workEndTime,@workStartTime1,@workEndTime1,@creatorTypeID,getdate(),@creatorTypeID,getdate(),@AttendanceAddress,@AttendanceLatitude,@AttendanceLongitude,@AttendanceRange,
                            @AttendanceAddress1,@AttendanceLatitude1,@AttendanceLongitude1,@AttendanceRange1,@isWorkOnUseAddress,@isWorkOnUseAddress1,@isWorkOffUseAddress,@isWorkOffUseAddress1)
                          declare @Id int 
                          set @Id =SCOPE_IDENTITY() 
                         if isnull(@employee,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 0  from  f_split(@employee,',')
                         if isnull(@duty,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 1  from  f_split(@duty,',')
                         if isnull(@department,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 2  from  f_split(@department,',')

                        ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the name passes through ReplaceSqlInjectChar before it is bound; the
                    // other strings are bound exactly as given.
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, o.Name.ReplaceSqlInjectChar());
                    // Work times are bound as strings, in whatever format the model holds them.
                    DbInstance.AddInParameter(dbCommand, "workStartTime", DbType.String, o.WorkStartTime);
                    DbInstance.AddInParameter(dbCommand, "workEndTime", DbType.String, o.WorkEndTime);
                    DbInstance.AddInParameter(dbCommand, "workStartTime1", DbType.String, o.WorkStartTime1);
                    DbInstance.AddInParameter(dbCommand, "workEndTime1", DbType.String, o.WorkEndTime1);

                    DbInstance.AddInParameter(dbCommand, "AttendanceAddress", DbType.String, o.AttendanceAddress);
                    // Scheme coordinates are bound as Double here, while SignIn binds sign
                    // coordinates as Decimal.
                    DbInstance.AddInParameter(dbCommand, "AttendanceLatitude", DbType.Double, o.AttendanceLatitude);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLongitude", DbType.Double, o.AttendanceLongitude);
                    DbInstance.AddInParameter(dbCommand, "AttendanceRange", DbType.Int32, o.AttendanceRange);
                    DbInstance.AddInParameter(dbCommand, "AttendanceAddress1", DbType.String, o.AttendanceAddress1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLatitude1", DbType.Double, o.AttendanceLatitude1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLongitude1", DbType.Double, o.AttendanceLongitude1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceRange1", DbType.Int32, o.AttendanceRange1);
                    // There are four use-address flags, one for each clock event: on and off for
                    // each of the two periods.
                    DbInstance.AddInParameter(dbCommand, "isWorkOnUseAddress", DbType.Boolean, o.isWorkOnUseAddress);
                    DbInstance.AddInParameter(dbCommand, "isWorkOnUseAddress1", DbType.Boolean, o.isWorkOnUseAddress1);
                    DbInstance.AddInParameter(dbCommand, "isWorkOffUseAddress", DbType.Boolean, o.isWorkOffUseAddress);
                    DbInstance.AddInParameter(dbCommand, "isWorkOffUseAddress1", DbType.Boolean, o.isWorkOffUseAddress1);

                    // Bound once but referenced twice in the batch: once as the creator and once
                    // as the first editor.
                    DbInstance.AddInParameter(dbCommand, "creatorTypeID", DbType.String, o.CreatorTypeID);

                    // The lists are passed as raw strings. Splitting them and checking for empty
                    // lists both happen inside the batch, not here.
                    DbInstance.AddInParameter(dbCommand, "employee", DbType.String, employee);
                    DbInstance.AddInParameter(dbCommand, "duty", DbType.String, duty);
                    DbInstance.AddInParameter(dbCommand, "department", DbType.String, department);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// 考勤方案修改
        /// </summary>
        /// <param name="o"></param>
        /// <param name="employee">考勤人员</param>
        /// <param name="duty">考勤岗位</param>
        /// <param name="department">部门</param>
        public void Update(AttendanceSchemeInfo o, string employee, string duty, string department)
        {
            // Replaces a scheme's settings and its entire membership in a single batch.
            try
            {
                // The update leaves CreatorTypeID and CreateTime unchanged and restamps EditTypeID
                // and ModifyDate. Membership is not merged: every membership row of the scheme is
                // deleted and then rebuilt from the three lists. Callers must therefore pass the
                // complete lists each time, and an empty list removes every member of that range.
                // For example, if a scheme with employees E1 and E2 is updated with employee 'E2',
                // only E2 remains.
                string sql = @"update T_ZalvoLioPliugin_WorkAttendanceScheme set name= @name,workStartTime=@workStartTime,workEndTime=@workEndTime,workStartTime1=@workStartTime1,workEndTime1=@workEndTime1,
                          AttendanceAddress=@AttendanceAddress,AttendanceLatitude=@AttendanceLatitude,AttendanceLongitude=@AttendanceLongitude,AttendanceRange=@AttendanceRange,
                          AttendanceAddress1=@AttendanceAddress1,AttendanceLatitude1=@AttendanceLatitude1,AttendanceLongitude1=@AttendanceLongitude1,AttendanceRange1=@AttendanceRange1,
                          isWorkOnUseAddress=@isWorkOnUseAddress,isWorkOnUseAddress1=@isWorkOnUseAddress1,isWorkOffUseAddress=@isWorkOffUseAddress,isWorkOffUseAddress1=@isWorkOffUseAddress1,
                          EditTypeID=@EditTypeID,ModifyDate=getdate() where ID=@ID
                          Delete From T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where SchemeID=@ID
                          if isnull(@employee,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 0  from  f_split(@employee,',')
                         if isnull(@duty,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 1  from  f_split(@duty,',')
                         if isnull(@department,'')<>''
                          insert into T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser select  @ID, a , 2  from  f_split(@department,',')

                        ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // o.ID selects the scheme. If no scheme has that ID, the update changes
                    // nothing, but the delete and the inserts of membership rows still run for
                    // that ID.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, o.ID);
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, o.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "workStartTime", DbType.String, o.WorkStartTime);
                    DbInstance.AddInParameter(dbCommand, "workEndTime", DbType.String, o.WorkEndTime);
                    DbInstance.AddInParameter(dbCommand, "workStartTime1", DbType.String, o.WorkStartTime1);
                    DbInstance.AddInParameter(dbCommand, "workEndTime1", DbType.String, o.WorkEndTime1);

                    DbInstance.AddInParameter(dbCommand, "AttendanceAddress", DbType.String, o.AttendanceAddress);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLatitude", DbType.Double, o.AttendanceLatitude);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLongitude", DbType.Double, o.AttendanceLongitude);
                    DbInstance.AddInParameter(dbCommand, "AttendanceRange", DbType.Int32, o.AttendanceRange);
                    DbInstance.AddInParameter(dbCommand, "AttendanceAddress1", DbType.String, o.AttendanceAddress1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLatitude1", DbType.Double, o.AttendanceLatitude1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceLongitude1", DbType.Double, o.AttendanceLongitude1);
                    DbInstance.AddInParameter(dbCommand, "AttendanceRange1", DbType.Int32, o.AttendanceRange1);
                    DbInstance.AddInParameter(dbCommand, "isWorkOnUseAddress", DbType.Boolean, o.isWorkOnUseAddress);
                    DbInstance.AddInParameter(dbCommand, "isWorkOnUseAddress1", DbType.Boolean, o.isWorkOnUseAddress1);
                    DbInstance.AddInParameter(dbCommand, "isWorkOffUseAddress", DbType.Boolean, o.isWorkOffUseAddress);
                    DbInstance.AddInParameter(dbCommand, "isWorkOffUseAddress1", DbType.Boolean, o.isWorkOffUseAddress1);

                    // The editor id comes from o, and ModifyDate is set on the server.
                    // GetUserAttendanceSchemeData later uses ModifyDate to pick the newest scheme.
                    DbInstance.AddInParameter(dbCommand, "EditTypeID", DbType.String, o.EditTypeID);
                    DbInstance.AddInParameter(dbCommand, "employee", DbType.String, employee);
                    DbInstance.AddInParameter(dbCommand, "duty", DbType.String, duty);
                    DbInstance.AddInParameter(dbCommand, "department", DbType.String, department);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 删除考勤方案
        /// </summary>
        /// <param name="ID"></param>
        public void Delete(int ID)
        {
            try
            {
                // Deletes the scheme row and its membership rows in a single batch. An ID that
                // matches nothing deletes nothing and raises no error.
                string sql = @"Delete from T_ZalvoLioPliugin_WorkAttendanceScheme where ID=@ID
                           Delete From T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where SchemeID=@ID  ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // This one parameter serves both statements.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, ID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 根据名称搜索考勤方案
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable Select(string name)
        {
            try
            {
                // The left joins keep schemes whose creator or editor id has no employee row;
                // those names come back as NULL. The name is matched with LIKE and a wildcard on
                // each side. An empty string therefore returns every scheme with a non-null name,
                // and a NULL name makes the pattern NULL under the default null-concatenation
                // setting, which matches nothing. Any % or _ in the input acts as a wildcard.
                string sql = @"select a.* ,b.name as CreatorName,c.[Name] AS EditorName from T_ZalvoLioPliugin_WorkAttendanceScheme a 
                                left join crm_employee b on a.creatorTypeID = b.typeId
                                left join crm_employee c on a.[EditTypeID] = c.typeId
                                where a.name like '%'+@name+'%'";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    // A name that matches nothing gives an empty table, not null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// 考勤方案查看，编辑
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public DataSet SelectSchemeByID(int Id)
        {
            try
            {
                // Four result sets come back in this fixed order: Tables[0] is the scheme row,
                // Tables[1] the member employees (RangeType 0), Tables[2] the member departments
                // (RangeType 2) and Tables[3] the member positions (RangeType 1). The table order
                // does not follow the RangeType order, so callers must index by position. The
                // inner joins drop members whose ids no longer exist in the employee, department
                // or position table. Because Id is an int, formatting it into the text yields only
                // digits.
                string sql = string.Format(@"select * from T_ZalvoLioPliugin_WorkAttendanceScheme where ID={0} ;
                select b.typeId ,b.name from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a inner join  crm_employee b on a.AttendanceUser=b.typeId where SchemeID={0} and RangeType=0;
                select b.typeId ,b.name from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a inner join  crm_department b on a.AttendanceUser=b.typeId where SchemeID={0} and RangeType=2;
                select b.typeId ,b.name from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a inner join  crm_dutytable b on a.AttendanceUser=b.typeId where SchemeID={0} and RangeType=1;

                ", Id);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteDataSet keeps each SELECT as a separate table, in the order they are
                    // written.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// Expands scheme membership into the active employees it covers. These are the directly
        /// listed employees, the active employees of listed departments, and the active holders of
        /// listed positions found through CRM_DutyCoEmployee. DISTINCT removes repeats, so an
        /// employee who is covered both directly and through a department appears only once.
        /// </summary>
        public DataTable SelectAttendancePerson(int Id)
        {
            try
            {
                string sql = string.Empty;
                // A positive Id limits the expansion to that one scheme; an Id of zero or less
                // covers every scheme. For example, Id 5 returns only the members of scheme 5.
                if (Id > 0)
                {
                    sql = string.Format(@" select distinct typeId,name from (
                select b.typeId ,b.name from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a inner join  crm_employee b on a.AttendanceUser=b.typeId where SchemeID={0} and RangeType=0 AND b.IsActive=1
                union all
                select typeId ,name  from crm_employee where department in(select  AttendanceUser from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where RangeType=2 and schemeID ={0}) AND IsActive = 1
                union all
                select b.typeId ,b.name from CRM_DutyCoEmployee a inner join crm_employee b on a.coemployeetypeId=b.typeId where a.dutyTypeId in(select AttendanceUser  AttendanceUser from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where RangeType=1 and schemeID ={0}) AND b.IsActive=1
                ) as temp
                 ", Id);
                }
                else
                {
                    // With no scheme filter, the same three sources are read across all schemes.
                    sql = @"select distinct typeId,name from (
                select b.typeId ,b.name from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a inner join  crm_employee b on a.AttendanceUser=b.typeId where  RangeType=0 AND b.IsActive = 1
                union all
                select typeId ,name  from crm_employee where department in(select  AttendanceUser from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where RangeType=2) AND IsActive = 1
                union all
                select b.typeId ,b.name from CRM_DutyCoEmployee a inner join crm_employee b on a.coemployeetypeId=b.typeId where a.dutyTypeId in(select   AttendanceUser from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser where RangeType=1 ) AND b.IsActive = 1
               ) as temp
                   ";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Always returns one table; a scheme with no active members returns it empty.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }
        /// <summary>
        /// 得到考勤范围的人员id
        /// </summary>
        /// <returns></returns>
        public DataTable SelectWorkAttendanceUser()
        {
            // Returns every membership row of every scheme without joins. The values in
            // AttendanceUser are employee, position or department ids, told apart only by
            // RangeType. Unlike most methods here it has no try/catch, so database errors reach
            // the caller unwrapped and unlogged.
            string sql = @"select  *  from T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser ";

            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
            {
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        /// <summary>
        /// 手机端查看打卡记录
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSignIn(string employeeTypeId)
        {
            try
            {
                // Returns the employee's sign-detail rows whose first-period start time falls on
                // the database server's current day. DateDiff counts day boundaries, so a time of
                // 23:59 yesterday is excluded. A NULL start time makes DateDiff NULL, which also
                // excludes the row. If several rows qualify, all of them are returned.
                string strSql = @"Select [SignWorkStartTime],[SignWorkEndTime],SignStartAdressName,SignEndAdressName from T_ZalvoLioPliugin_WorkAttendanceSignDetail Where  EmployeeTypeID=@EmployeeTypeID and  DateDiff(d,SignWorkStartTime,getdate())=0 ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 手机端查看打卡记录
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSignOut(string employeeTypeId)
        {
            try
            {
                // Returns the same columns as SelectSignIn, but the day test is on
                // SignWorkEndTime. A row therefore appears here when the clock-out happened today
                // even if the clock-in was on an earlier day, and a row with no clock-out yet is
                // left out.
                string strSql = string.Format(@"Select [SignWorkStartTime],[SignWorkEndTime],SignStartAdressName,SignEndAdressName from T_ZalvoLioPliugin_WorkAttendanceSignDetail Where  EmployeeTypeID=@EmployeeTypeID and  DateDiff(d,SignWorkEndTime,getdate())=0 ", employeeTypeId);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 手机端查看打卡记录(第二段晚上)
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSignIn1(string employeeTypeId)
        {
            try
            {
                // Reads the second-period columns, the ones with the 1 suffix, and keeps the rows
                // whose second-period start time is today.
                string strSql = @"Select [SignWorkStartTime1],[SignWorkEndTime1],SignStartAdressName1,SignEndAdressName1 from T_ZalvoLioPliugin_WorkAttendanceSignDetail Where  EmployeeTypeID=@EmployeeTypeID and  DateDiff(d,SignWorkStartTime1,getdate())=0 ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 手机端查看打卡记录第二段晚上
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSignOut1(string employeeTypeId)
        {
            try
            {
                // The second-period counterpart of SelectSignOut: the day test is on
                // SignWorkEndTime1.
                string strSql = string.Format(@"Select [SignWorkStartTime1],[SignWorkEndTime1],SignStartAdressName1,SignEndAdressName1 from T_ZalvoLioPliugin_WorkAttendanceSignDetail Where  EmployeeTypeID=@EmployeeTypeID and  DateDiff(d,SignWorkEndTime1,getdate())=0 ", employeeTypeId);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }

        }

        /// <summary>
        /// Pc端查看考勤详细
        /// </summary>
        /// <param name="date"></param>
        /// <param name="employee"></param>
        /// <param name="department"></param>
        /// <param name="style"></param>
        /// <param name="curEmployee"></param>
        /// <returns></returns>
        public DataSet SelectAttendanceDetail(DateTime date, string employee, string department, string style, string curEmployee, int pageIndex, int pageSize, out int totalCount)
        {
            // Runs the detail procedure with paging and returns every result set it produces as a
            // DataSet, while the total count comes back through the out parameter. There is no
            // try/catch here, so failures reach the caller without being logged or wrapped.
            using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_AttendanceDetails"))
            {
                DbInstance.AddInParameter(dbCommand, "date", DbType.DateTime, date);
                DbInstance.AddInParameter(dbCommand, "employee", DbType.String, employee);
                DbInstance.AddInParameter(dbCommand, "department", DbType.String, department);
                DbInstance.AddInParameter(dbCommand, "employeeStyle", DbType.String, style);
                DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, curEmployee);
                DbInstance.AddInParameter(dbCommand, "PageIndex", DbType.Int32, pageIndex);
                DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, pageSize);
                // The output value can only be read once ExecuteDataSet has consumed all the
                // results, which is why it is read after that call.
                DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                // Convert.ToInt32 throws on a DBNull value, so the procedure has to set this
                // output on every path for the call to succeed.
                totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                return dataSet;
            }
        }


        /// <summary>
        /// 数据有效性检验
        /// </summary>
        /// <param name="employeesql"></param>
        public void SelectValidate(string employeesql)
        {
            try
            {
                // Runs the SQL text supplied by the caller exactly as given and discards any
                // result. The only thing checked is whether execution succeeds, because a failure
                // surfaces as a ProgramException. Rows returned by a SELECT are ignored, so the
                // text has to raise an error itself to signal invalid data.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(employeesql))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        #endregion

        /// <summary>
        /// 部门间的数据转移
        /// </summary>
        /// <param name="SourceDep">原部门</param>
        /// <param name="DestDep">目的部门</param>
        public void DepartmentMoveData(string SourceDep, string DestDep)
        {
            try
            {
                // Passes the old and new department ids to the procedure and returns nothing. What
                // actually gets moved is defined inside spCRM_WorkLeaveDepartmentMoveData.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WorkLeaveDepartmentMoveData"))
                {
                    DbInstance.AddInParameter(dbCommand, "@oldTypeID", DbType.String, SourceDep);
                    DbInstance.AddInParameter(dbCommand, "@newTypeID", DbType.String, DestDep);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }


        /// <summary>
        /// 部门转移时，把原纪录中转到新部门
        /// </summary>
        /// <param name="oldDepTypeID"></param>
        /// <param name="newDepTypeID"></param>
        public void DepartmentMove(string oldDepTypeID, string newDepTypeID)
        {
            try
            {
                // Takes the same parameters as DepartmentMoveData but calls a different procedure.
                // The two methods are independent, and neither one calls the other.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WorkLeaveDepartmentMove"))
                {
                    DbInstance.AddInParameter(dbCommand, "@oldTypeID", DbType.String, oldDepTypeID);
                    DbInstance.AddInParameter(dbCommand, "@newTypeID", DbType.String, newDepTypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        #region AttendanceMgrNote
        /// <summary>
        /// 获取用户考勤方案
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable GetUserAttendanceSchemeData(string EmployeeTypeID)
        {
            try
            {
                // The IF checks whether any scheme covers the employee directly (RangeType 0),
                // through a position they hold (1) or through their department (2). If one does,
                // the query returns the single covering scheme with the latest ModifyDate. For
                // example, an employee listed directly in a scheme edited last week, and covered
                // through their department by a scheme edited today, gets today's scheme. If no
                // scheme covers the employee, the query returns one row built from system
                // parameters.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                if exists(
		        SELECT 1 FROM T_ZalvoLioPliugin_WorkAttendanceScheme AS a WHERE a.[ID] IN(
			        SELECT SchemeID
			        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser
			        WHERE  RangeType = 0 AND [AttendanceUser]=@EmployeeTypeID
			        UNION ALL
			        SELECT SchemeID
			        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			        INNER JOIN CRM_DutyCoEmployee b ON a.AttendanceUser = b.DutyTypeID
			        INNER  JOIN CRM_Employee c ON b.CoEmployeeTypeID = c.TypeID
			        WHERE  RangeType = 1 AND c.[TypeID]=@EmployeeTypeID
			        UNION ALL
			        SELECT SchemeID
			        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			        INNER JOIN CRM_Employee b ON a.AttendanceUser = b.Department
			        WHERE  RangeType = 2 AND b.[TypeID]=@EmployeeTypeID
		        ))--存在方案
		            SELECT TOP 1 a.* FROM T_ZalvoLioPliugin_WorkAttendanceScheme AS a WHERE a.[ID] IN(
			            SELECT SchemeID
			            FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser
			            WHERE  RangeType = 0 AND [AttendanceUser]=@EmployeeTypeID
			            UNION ALL
			            SELECT SchemeID
			            FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			            INNER JOIN CRM_DutyCoEmployee b ON a.AttendanceUser = b.DutyTypeID
			            INNER  JOIN CRM_Employee c ON b.CoEmployeeTypeID = c.TypeID
			            WHERE  RangeType = 1 AND c.[TypeID]=@EmployeeTypeID
			            UNION ALL
			            SELECT SchemeID
			            FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			            INNER JOIN CRM_Employee b ON a.AttendanceUser = b.Department
			            WHERE  RangeType = 2 AND b.[TypeID]=@EmployeeTypeID
		            )
		            ORDER BY a.ModifyDate DESC --取最新方案里的时间	
                else
                    select 
                    WorkStartTime=(select [value] from dbo.CRM_SystemParameter where Parameter='WorkStartTime'),
                    WorkEndTime=(select [value] from dbo.CRM_SystemParameter where Parameter='WorkEndTime'),
                    AttendanceAddress=(select [value] from dbo.CRM_SystemParameter where Parameter='AttendanceAddress'),
                    AttendanceLatitude=(select [value] from dbo.CRM_SystemParameter where Parameter='AttendanceLatitude'),
                    AttendanceLongitude=(select [value] from dbo.CRM_SystemParameter where Parameter='AttendanceLongitude'),
                    AttendanceRange=(select [value] from dbo.CRM_SystemParameter where Parameter='AttendanceRange'),
                    isWorkOnUseAddress=(select [value] from dbo.CRM_SystemParameter where Parameter='isWorkOnUseAddress'),
                    isWorkOffUseAddress=(select [value] from dbo.CRM_SystemParameter where Parameter='isWorkOffUseAddress')

                "))
                {
                    // This parameter is declared once and used both in the IF test and in the
                    // chosen SELECT. An employee id that matches nothing falls through to the
                    // defaults.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // Callers must handle two row shapes. A scheme row has every scheme column.
                    // The fallback row has only eight columns, each holding the stored text of its
                    // parameter or NULL where that parameter is missing, and it carries no
                    // second-period values.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }

        }

        /// <summary>
        /// 保存备注
        /// </summary>
        /// <param name="attID"></param>
        /// <param name="signType"></param>
        /// <param name="note"></param>
        public void AttenNoteSave(int attID, WorkSignType signType, string note)
        {
            try
            {
                // Stays empty if signType is none of the four values. The command then has no
                // text, execution fails, and the call ends in a ProgramException.
                string strSql = "";
                // The note column depends on the clock event: WorkOn and WorkOff write the
                // first-period note columns, and WorkOn1 and WorkOff1 write the second-period
                // ones. For example, WorkOff1 updates SignEndNote1.
                if (signType == WorkSignType.WorkOn)
                {
                    strSql = "update T_ZalvoLioPliugin_WorkAttendanceSignDetail set SignStartNote=@Note where ID=@ID";
                }
                else if (signType == WorkSignType.WorkOff)
                {
                    strSql = "update T_ZalvoLioPliugin_WorkAttendanceSignDetail set SignEndNote=@Note where ID=@ID";
                }
                else if (signType == WorkSignType.WorkOn1)
                {
                    strSql = "update T_ZalvoLioPliugin_WorkAttendanceSignDetail set SignStartNote1=@Note where ID=@ID";
                }
                else if (signType == WorkSignType.WorkOff1)
                {
                    strSql = "update T_ZalvoLioPliugin_WorkAttendanceSignDetail set SignEndNote1=@Note where ID=@ID";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // attID is matched against the ID column of the sign-detail table. If no row
                    // matches, nothing is updated and no error is raised.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, attID);
                    DbInstance.AddInParameter(dbCommand, "Note", DbType.String, note);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }

        }
        /// <summary>
        /// 获取备注附件
        /// </summary>
        /// <param name="idStr"></param>
        /// <returns></returns>
        public DataTable GetAttendanceAnnexShowIco(string idStr)
        {
            try
            {
                // The id list is split and joined inside dynamic SQL run by sp_executesql, with
                // @idStr passed as a real parameter rather than pasted into the text; the quotes
                // inside the literal are doubled. The result has one row for each id that has at
                // least one CRM_UploadFile row with CoObject 'AttenNote', giving the id and its
                // file count. For example, '12,15' with three files under 12 and none under 15
                // returns one row: 12 with a count of 3.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                    DECLARE @SQL NVARCHAR(4000)                          
                    SET @SQL=N'
                        DECLARE @tdyfiledtable TABLE(typeid varchar(30));
                        INSERT INTO @tdyfiledtable SELECT a from dbo.f_split(@idStr,'','');
                        SELECT CoObjectTypeID,count(*) as AnnexCount FROM CRM_UploadFile as a INNER JOIN @tdyfiledtable as b ON a.CoObjectTypeID = b.typeid  WHERE a.CoObject=''AttenNote'' GROUP BY CoObjectTypeID
                    ';
                    EXEC SP_EXECUTESQL @SQL,N'@idStr varchar(max)',@idStr;
                "))
                {
                    // idStr is a comma-separated list of ids matched against CoObjectTypeID. Ids
                    // with no files are missing from the result rather than returned with a count
                    // of 0.
                    DbInstance.AddInParameter(dbCommand, "@idStr", DbType.String, idStr);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// 获取非考勤日期
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <returns>noAttendanceDays</returns>
        public DataTable SelectAttendanceDays(string userTypeId, DateTime startdate, DateTime enddate)
        {
            try
            {
                // When the employee has a scheme, their scheme ids are gathered through the three
                // ranges, but only while the employee is active. MAX then keeps the highest scheme
                // ID, which can differ from the latest-modified scheme chosen by
                // GetUserAttendanceSchemeData. The query counts that scheme's AttendanceCoWorkDate
                // rows with IsAdd = 1 and CurTime in the range. When there is no scheme, it counts
                // CRM_MyTaskColKpiDate rows with KpiTypeID '0' and IsAdd = 1 instead.
                string sql = @"
                                IF EXISTS(
	                                        SELECT 1 FROM T_ZalvoLioPliugin_WorkAttendanceScheme AS a WHERE a.[ID] IN(
		                                        SELECT SchemeID
		                                        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser
		                                        WHERE  RangeType = 0 AND [AttendanceUser]=@EmployeeTypeID
		                                        UNION ALL
		                                        SELECT SchemeID
		                                        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
		                                        INNER JOIN CRM_DutyCoEmployee b ON a.AttendanceUser = b.DutyTypeID
		                                        INNER  JOIN CRM_Employee c ON b.CoEmployeeTypeID = c.TypeID
		                                        WHERE  RangeType = 1 AND c.[TypeID]=@EmployeeTypeID
		                                        UNION ALL
		                                        SELECT SchemeID
		                                        FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
		                                        INNER JOIN CRM_Employee b ON a.AttendanceUser = b.Department
		                                        WHERE  RangeType = 2 AND b.[TypeID]=@EmployeeTypeID
	                                        )
		                                )--存在方案
	                                SELECT COUNT(1) AS NoAttendanceDays
                                     FROM   (
		                                SELECT MAX(md.SchemeID) AS SchemeID,md.AttendanceUser FROM (
			                                 SELECT a.SchemeID,a.AttendanceUser
			                                 FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			                                 INNER JOIN dbo.CRM_Employee b ON a.AttendanceUser = b.TypeID
			                                 WHERE  a.RangeType = 0  AND b.IsActive =1 AND b.[TypeID]=@EmployeeTypeID
			                                 UNION ALL
			                                 SELECT SchemeID,c.TypeID AS attendanceUser
			                                 FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			                                 INNER JOIN CRM_DutyCoEmployee b ON a.AttendanceUser = b.DutyTypeID
			                                 LEFT  JOIN CRM_Employee c ON b.CoEmployeeTypeID = c.TypeID
			                                 WHERE  RangeType = 1 AND c.IsActive=1 AND c.[TypeID]=@EmployeeTypeID
			                                 UNION ALL
			                                 SELECT SchemeID,b.TypeID AS attendanceUser
			                                 FROM   T_ZalvoLioPliugin_WorkAttendanceSchemeCoUser a
			                                 INNER JOIN CRM_Employee b ON a.AttendanceUser = b.Department
			                                 WHERE  RangeType = 2 AND b.IsActive=1 AND b.[TypeID]=@EmployeeTypeID
		                                ) AS md GROUP BY md.AttendanceUser
                                     ) AS a
                                     LEFT JOIN T_ZalvoLioPliugin_AttendanceCoWorkDate c ON c.AttendanceID = a.SchemeID
                                     WHERE c.IsAdd = 1 AND c.CurTime BETWEEN  @BeginDate AND  @EndDate
                                ELSE
	                                SELECT COUNT(1) AS NoAttendanceDays FROM CRM_MyTaskColKpiDate a WHERE  a.KpiTypeID='0' AND a.IsAdd = 1 AND a.CurTime BETWEEN  @BeginDate AND  @EndDate
     
                                ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The IF test ignores IsActive, but the counting query requires it. An
                    // inactive employee who is still in a scheme therefore gets 0 rather than the
                    // fallback count.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, userTypeId);
                    // BETWEEN includes both startdate and enddate. For example, four qualifying
                    // rows in the range produce NoAttendanceDays 4.
                    DbInstance.AddInParameter(dbCommand, "@BeginDate", DbType.DateTime, startdate);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, enddate);
                    // Always returns one row with one column. COUNT gives 0 rather than no row
                    // when nothing qualifies, and the filter on c discards scheme rows that have
                    // no matching date row.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }

        /// <summary>
        /// 获取不需要考勤人员
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectNoAttendanceUser(string employeeTypeId)
        {
            try
            {
                // Resolves the exemption list into active employee ids from four kinds of entry:
                // employee, position, department and employee style. It then keeps only the
                // requested id, so the table has one row if that employee is exempt and none
                // otherwise, and callers test Rows.Count. AttendanceType runs from 1 to 4 here,
                // unlike the RangeType values 0 to 2 used for schemes.
                string sql = @"
                                SELECT DISTINCT AttendanceUser FROM (
	                                SELECT a.AttendanceUser
	                                FROM   T_ZalvoLioPliugin_NoAttendanceUser a
	                                INNER JOIN dbo.CRM_Employee b ON a.AttendanceUser = b.TypeID
	                                WHERE  a.AttendanceType = 1  AND b.isActive =1--职员
	                                UNION ALL
	                                SELECT c.TypeID AS AttendanceUser
	                                FROM   T_ZalvoLioPliugin_NoAttendanceUser a
	                                INNER JOIN CRM_DutyCoEmployee b ON a.AttendanceUser = b.DutyTypeID
	                                LEFT  JOIN CRM_Employee c ON b.CoEmployeeTypeID = c.TypeID
	                                WHERE  AttendanceType = 2 AND c.IsActive=1--岗位
	                                UNION ALL
	                                SELECT b.TypeID AS AttendanceUser
	                                FROM   T_ZalvoLioPliugin_NoAttendanceUser a
	                                INNER JOIN CRM_Employee b ON a.AttendanceUser = b.Department
	                                WHERE  AttendanceType = 3 AND b.IsActive=1--部门
	                                UNION ALL
	                                SELECT c.TypeID AS AttendanceUser
	                                FROM   T_ZalvoLioPliugin_NoAttendanceUser a
	                                INNER JOIN CRM_EmployeeStyle b ON a.AttendanceUser = b.ID
	                                INNER JOIN dbo.CRM_Employee c ON c.Style = b.ID
	                                WHERE  AttendanceType = 4 AND c.IsActive=1--职员类型
                                ) AS a WHERE a.AttendanceUser=@EmployeeTypeID
                                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // An inactive employee never appears, even when listed directly, because every
                    // branch checks IsActive.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                ZalvoLio.Common.Exception.ProgramException pe = new ZalvoLio.Common.Exception.ProgramException(e.Message, null, -1);
                throw pe;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                ProgramException pe = new ProgramException(e.Message, null, -1);
                throw pe;
            }
        }
        #endregion
    }
}
