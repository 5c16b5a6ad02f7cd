/*
 * Reads and writes employee records, and the rows tied to them, in a SQL Server CRM database
 * through the inherited DbInstance wrapper. It mixes stored-procedure calls with inline
 * parameterized SQL. Each method either builds its own command and binds its inputs as named
 * parameters, or hands a procedure name and positional values straight to ExecuteNonQuery, then
 * returns a DataTable, DataSet, string, number or nothing. Several methods take the signed-in
 * user's TypeID from CurrentUserInfo, so they need a context where that user is set. Most methods
 * share one error path: CrmCustomException passes through unchanged, and database or other errors
 * are logged with a localized prefix and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Holds no fields of its own, so each call is independent and works only through DbInstance,
    /// CurrentUserInfo and the logger. Methods that touch the same tables depend on each other. The
    /// CRM_LoginUser row keyed by an employee's TypeID feeds IsOp and Improvement in
    /// GetEmployeeInfoByTypeId, is written by EmployeeDescriptionEdit, is toggled by
    /// UpdateStartOrStopUse and is deleted by UpdateToDimission.
    /// </summary>
    public class EmployeeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Pages through employees with spCRM_EmployeeList and returns the whole DataSet the
        /// procedure produces. Filtering, sorting and paging happen inside the procedure; this
        /// method only maps filter fields and arguments to parameters. sortStr, pageIndex, pageSize
        /// and returnAll are passed unchanged. How page numbers are counted and what a nonzero
        /// returnAll does are therefore set by the procedure, not here.
        /// </summary>
        public DataSet SelectEmployees(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeList"))
                {
                    // A null, empty or whitespace-only keyword is sent as an empty string. Any
                    // other keyword first goes through ReplaceSqlInjectChar, so the procedure
                    // receives the cleaned text. Doing the IsNullOrWhiteSpace test first also
                    // means a null keyword never reaches the extension call.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvObject", DbType.String, filter.Object);
                    DbInstance.AddInParameter(cmd, "@chvIsActive", DbType.String, filter.IsActive);
                    // The employee-type value comes from CurrentUserInfo, not from the filter.
                    // This call therefore needs a signed-in user even though nothing in the filter
                    // names one.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@IncludeChildDepartment", DbType.Boolean, filter.IncludeChildDepartment);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@isOp", DbType.Int32, filter.IsOperator);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    // ExecuteDataSet loads every result set the procedure selects into memory. The
                    // using block then disposes the command, and callers pick the table they need
                    // from the returned DataSet.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // throw; rethrows the CrmCustomException with its original stack trace. This
                // clause has to stay ahead of the general Exception clause, which would otherwise
                // log it and replace it with a ProgramException.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged as the data-access message plus the full exception
                // text. A new ProgramException then carries only ex.Message, with no inner
                // exception, so the stack trace survives only in the log. DbException must be
                // caught before Exception, because C# rejects a general catch placed ahead of a
                // more specific one.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Every other exception is logged the same way but with the unknown-error message.
                // The same three-clause pattern repeats in the methods below, so any change to
                // error handling has to be made in each of them.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Loads one employee by TypeID, with the style, leader and department names, the login
        /// user's Description, the extra experience texts and the workflow post string joined in.
        /// Every join is a left join, so the employee still comes back when a related row is
        /// missing. The ISNULL-wrapped names then read '' and the experience columns read NULL. An
        /// unknown TypeID gives an empty table, not an error. If a joined table holds several rows
        /// for the same key, the employee row repeats once per match.
        /// </summary>
        public DataTable GetEmployeeInfoByTypeId(string TypeID)
        {
            // IsOp is 1 when a CRM_LoginUser row joins and its ID is not 0; otherwise it is 0. For
            // example, an employee with login row ID 15 gets IsOp 1, and one with no login row
            // gets 0. Improvement is read from CRM_LoginUser.Description, the same column
            // EmployeeDescriptionEdit fills from info.Improvement.
            string sql = @"SELECT 
                                    a.ID,
                                    a.TypeID ,
                                    a.SerialNumber ,
                                    a.CreateDate ,
                                    a.ModifyDate ,
                                    a.CreatorTypeID ,
                                    a.Name ,
                                    a.Gender ,
                                    a.Birthday ,
                                    a.Duty ,
                                    a.Telephone ,
                                    a.Fax ,
                                    a.MobilePhone ,
                                    a.Email ,
                                    a.Description ,
                                    a.IsActive ,
                                    a.Field1 ,
                                    a.Field2 ,
                                    a.Department ,
                                    a.BbsVoteResult ,
                                    a.Style ,
                                    a.WorkDescription ,
                                    a.Department2 ,
                                    a.Department3 ,
                                    a.Field3 ,
                                    a.Field4 ,
                                    a.Field5 ,
                                    a.Field6 ,
                                    a.Field7 ,
                                    a.Field8 ,
                                    a.Field9 ,
                                    a.Field10 ,
                                    a.Field11 ,
                                    a.Field12 ,
                                    a.Field13 ,
                                    a.Field14 ,
                                    a.Field15 ,
                                    a.Field16 ,
                                    a.Field17 ,
                                    a.Field18 ,
                                    a.Field19 ,
                                    a.Field20 ,
                                    a.Field21 ,
                                    a.Field22 ,
                                    a.Field23 ,
                                    a.Field24 ,
                                    a.Field25 ,
                                    a.isService ,
                                    a.CoCommodityTypeID ,
                                    a.ServiceClassification3 ,
                                    a.MsgCount ,
                                    a.IsSL ,
                                    a.LeaderTypeID ,
                                    a.InDate ,
                                    a.Nation ,
                                    a.Blood ,
                                    a.Graduate ,
                                    a.Speciality ,
                                    a.GraduateDate ,
                                    a.MostXueLi ,
                                    a.Degree ,
                                    a.IsParty ,
                                    a.FlType ,
                                    a.FlRank ,
                                    a.CpRank ,
                                    a.DutyRank ,
                                    a.ResidenceRank ,
                                    a.ResidenceAddress ,
                                    a.IdentityNum ,
                                    a.Marry ,
                                    a.ChildBirthday ,
                                    a.Address ,
                                    a.PostCode ,
                                    a.QqMsn ,
                                    a.ParentAddress ,
                                    a.ParentPostCode ,
                                    a.InstancyLink ,
                                    a.InstancyLinkTel ,
                                    a.InstancyRelation ,
                                    a.IsBorn,
                                    IsNull(b.[Name],'') as [StyleName],
                                    IsNULL(d.[Name],'') AS [LeaderName],
                                    IsNULL(f.[Name],'') as DepartmentName,
                                    ISNULL(h.Description,'') AS Improvement,
                                    i.FimalExperience,
                                    i.InRecordExperience,
                                    i.WorkExperience, 
                                    i.EduExperience,
                                    i.TranExperience,
                                  
                                    dbo.fn_GetEmployeeWorkFlowPost(a.TypeID) as WorkFllowPostString,
                                    (CASE ISNULL(h.ID,0) WHEN 0 THEN 0 ELSE 1 END) AS IsOp

                            FROM [CRM_Employee] AS a 
                            Left Join [CRM_EmployeeStyle] as b ON a.[Style] = b.[ID] 
                            left join CRM_Department f on a.Department = f.TypeID 
                            left join CRM_Employee d on a.LeaderTypeID=d.TypeID 
                            left join CRM_LoginUser h on a.TypeID = h.InnerObjectTypeID 
                            left join CRM_EmployeeCoAddInfo i on a.typeId=i.EmployeeTypeId
                            WHERE a.[TypeID]=@TypeID";
            try
            {

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);
                    // The single SELECT yields one result set, and only that first table is
                    // returned. The command is disposed by the using block once the DataSet is
                    // filled.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads several employees at once from a list of TypeIDs. The select list matches
        /// GetEmployeeInfoByTypeId, except that the CRM_EmployeeCoAddInfo join and its five
        /// experience columns are SQL comments here. Rows from this method therefore have no
        /// FimalExperience, InRecordExperience, WorkExperience, EduExperience or TranExperience
        /// columns. Ids that match nothing are simply absent, and the row order is whatever the
        /// server returns.
        /// </summary>
        public DataTable SelectEmployees(params string[] typeids)
        {
            // The IN list holds parameter names, not values. For typeids {"E1","E2","E3"} the
            // Select yields @typeid0,@typeid1,@typeid2, and the loop below binds each value under
            // the same index-based name, so both places must keep the same naming. With no ids the
            // clause becomes IN (), which SQL Server rejects, so callers pass at least one id.
            // This string is built before the try, so a null array fails in Select with an
            // ArgumentNullException that is neither logged nor wrapped.
            var sql = string.Format(@"SELECT 
                                    a.ID,
                                    a.TypeID ,
                                    a.SerialNumber ,
                                    a.CreateDate ,
                                    a.ModifyDate ,
                                    a.CreatorTypeID ,
                                    a.Name ,
                                    a.Gender ,
                                    a.Birthday ,
                                    a.Duty ,
                                    a.Telephone ,
                                    a.Fax ,
                                    a.MobilePhone ,
                                    a.Email ,
                                    a.Description ,
                                    a.IsActive ,
                                    a.Field1 ,
                                    a.Field2 ,
                                    a.Department ,
                                    a.BbsVoteResult ,
                                    a.Style ,
                                    a.WorkDescription ,
                                    a.Department2 ,
                                    a.Department3 ,
                                    a.Field3 ,
                                    a.Field4 ,
                                    a.Field5 ,
                                    a.Field6 ,
                                    a.Field7 ,
                                    a.Field8 ,
                                    a.Field9 ,
                                    a.Field10 ,
                                    a.Field11 ,
                                    a.Field12 ,
                                    a.Field13 ,
                                    a.Field14 ,
                                    a.Field15 ,
                                    a.Field16 ,
                                    a.Field17 ,
                                    a.Field18 ,
                                    a.Field19 ,
                                    a.Field20 ,
                                    a.Field21 ,
                                    a.Field22 ,
                                    a.Field23 ,
                                    a.Field24 ,
                                    a.Field25 ,
                                    a.isService ,
                                    a.CoCommodityTypeID ,
                                    a.ServiceClassification3 ,
                                    a.MsgCount ,
                                    a.IsSL ,
                                    a.LeaderTypeID ,
                                    a.InDate ,
                                    a.Nation ,
                                    a.Blood ,
                                    a.Graduate ,
                                    a.Speciality ,
                                    a.GraduateDate ,
                                    a.MostXueLi ,
                                    a.Degree ,
                                    a.IsParty ,
                                    a.FlType ,
                                    a.FlRank ,
                                    a.CpRank ,
                                    a.DutyRank ,
                                    a.ResidenceRank ,
                                    a.ResidenceAddress ,
                                    a.IdentityNum ,
                                    a.Marry ,
                                    a.ChildBirthday ,
                                    a.Address ,
                                    a.PostCode ,
                                    a.QqMsn ,
                                    a.ParentAddress ,
                                    a.ParentPostCode ,
                                    a.InstancyLink ,
                                    a.InstancyLinkTel ,
                                    a.InstancyRelation ,
                                    a.IsBorn,
                                    IsNull(b.[Name],'') as [StyleName],
                                    IsNULL(d.[Name],'') AS [LeaderName],
                                    IsNULL(f.[Name],'') as DepartmentName,
                                    ISNULL(h.Description,'') AS Improvement,
                                    --i.FimalExperience,
                                    --i.InRecordExperience,
                                    --i.WorkExperience, 
                                    --i.EduExperience,
                                    --i.TranExperience,
                                    dbo.fn_GetEmployeeWorkFlowPost(a.TypeID) as WorkFllowPostString,
                                    (CASE ISNULL(h.ID,0) WHEN 0 THEN 0 ELSE 1 END) AS IsOp

                            FROM [CRM_Employee] AS a 
                            Left Join [CRM_EmployeeStyle] as b ON a.[Style] = b.[ID] 
                            left join CRM_Department f on a.Department = f.TypeID 
                            left join CRM_Employee d on a.LeaderTypeID=d.TypeID 
                            left join CRM_LoginUser h on a.TypeID = h.InnerObjectTypeID 
                            --left join CRM_EmployeeCoAddInfo i on a.typeId=i.EmployeeTypeId
                            WHERE a.[TypeID] IN ({0})", string.Join(",", typeids.Select((str, i) => "@typeid" + i.ToString())));
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Binds typeids[i] to @typeid{i}, so every id travels as its own parameter and
                    // never enters the SQL text. A duplicate id only repeats an entry in the IN
                    // list, and the matching employee still appears once.
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@typeid" + i.ToString(), DbType.String, typeids[i]);
                    }
                    // Only the first table is returned; the using block disposes the command after
                    // the fill.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Saves edits to an existing employee through spCRM_EmployeeEdit with named parameters and
        /// returns the procedure's return value as a string. The operator is the signed-in user
        /// from CurrentUserInfo, while epi.TypeID picks the row to change. UpdateEmloyee calls the
        /// same procedure with the same 44 input values by position and ignores the return value. A
        /// change to the procedure's parameter list therefore has to be made in both methods.
        /// </summary>
        public string EmployeeEdit(EmployeeInfo epi)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@OperatorTypeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, epi.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, epi.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, epi.Name);
                    DbInstance.AddInParameter(cmd, "@chvGender", DbType.String, epi.Gender);
                    DbInstance.AddInParameter(cmd, "@chvisService", DbType.String, epi.isService);
                    DbInstance.AddInParameter(cmd, "@nServiceClassification3", DbType.Int32, epi.ServiceClassification3);
                    DbInstance.AddInParameter(cmd, "@chvCoCommodityTypeIDList", DbType.String, epi.CoCommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@dtmBirthday", DbType.DateTime, epi.Birthday);
                    DbInstance.AddInParameter(cmd, "@intStyle", DbType.String, epi.Style);
                    DbInstance.AddInParameter(cmd, "@chvDuty", DbType.String, epi.Duty);
                    DbInstance.AddInParameter(cmd, "@chvTelephone", DbType.String, epi.Telephone);
                    DbInstance.AddInParameter(cmd, "@chvFax", DbType.String, epi.Fax);
                    DbInstance.AddInParameter(cmd, "@chvMobilePhone", DbType.String, epi.MobilePhone);
                    DbInstance.AddInParameter(cmd, "@chvEmail", DbType.String, epi.Email);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, epi.Description);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, epi.Department);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, epi.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, epi.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, epi.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, epi.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, epi.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, epi.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, epi.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, epi.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, epi.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, epi.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, epi.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, epi.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, epi.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, epi.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, epi.Field15);
                    DbInstance.AddInParameter(cmd, "@chvField16", DbType.String, epi.Field16);
                    DbInstance.AddInParameter(cmd, "@chvField17", DbType.String, epi.Field17);
                    DbInstance.AddInParameter(cmd, "@chvField18", DbType.String, epi.Field18);
                    DbInstance.AddInParameter(cmd, "@chvField19", DbType.String, epi.Field19);
                    DbInstance.AddInParameter(cmd, "@chvField20", DbType.String, epi.Field20);
                    DbInstance.AddInParameter(cmd, "@chvField21", DbType.String, epi.Field21);
                    DbInstance.AddInParameter(cmd, "@chvField22", DbType.String, epi.Field22);
                    DbInstance.AddInParameter(cmd, "@chvField23", DbType.String, epi.Field23);
                    DbInstance.AddInParameter(cmd, "@chvField24", DbType.String, epi.Field24);
                    DbInstance.AddInParameter(cmd, "@chvField25", DbType.String, epi.Field25);
                    DbInstance.AddInParameter(cmd, "@IsSL", DbType.Int32, epi.IsSL);
                    DbInstance.AddInParameter(cmd, "@LeaderTypeID", DbType.String, epi.LeaderTypeID);
                    // A ReturnValue parameter receives the integer the procedure hands to RETURN.
                    // It starts with no size and a null value, and SQL Server fills it only when
                    // the call has finished.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);

                    // ExecuteScalar runs the procedure and its own result is discarded. The answer
                    // is read from @return only after the call, because return and output values
                    // are set when execution ends. Value.ToString turns it into text, so a RETURN
                    // 0 comes back as "0".
                    DbInstance.ExecuteScalar(cmd);
                    string retVal = cmd.Parameters["@return"].Value.ToString();

                    return retVal;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Saves one employee's free-text descriptions in three tables with a single batch.
        /// info.Improvement goes to Description in CRM_LoginUser, matched on InnerObjectTypeID, and
        /// in CRM_OnlineUser, matched on UserTypeID, so both copies carry the same text.
        /// info.WorkDescription goes to CRM_Employee. An employee with no login or online row still
        /// gets the employee update, since an UPDATE that matches nothing is not an error.
        /// </summary>
        public void EmployeeDescriptionEdit(EmployeeInfo info)
        {
            // string.Format inserts only parameter names: {0} becomes @Description, {1} becomes
            // @TypeID and {2} becomes @WorkDescription. The one @TypeID parameter is therefore
            // used by all three WHERE clauses, and no caller value is written into the SQL text.
            string sql = string.Format(@"UPDATE [CRM_LoginUser] SET [Description] = {0} WHERE [InnerObjectTypeID]={1};
									UPDATE [CRM_OnlineUser] SET [Description] = {0} WHERE [UserTypeID]={1};
									UPDATE [CRM_Employee] SET [WorkDescription] = {2} WHERE [TypeID]={1}
									", "@Description", "@TypeID", "@WorkDescription");
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, info.Improvement);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, info.TypeID);
                    DbInstance.AddInParameter(cmd, "@WorkDescription", DbType.String, info.WorkDescription);
                    // ExecuteScalar runs the three UPDATEs. The batch selects no rows, so its
                    // result is ignored.
                    DbInstance.ExecuteScalar(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
        public DataTable SelectCoEmployeeList(EmployeeSearchFilter filter, int pageIndex, int pageSize,
            string sortStr, out int rowCount)
        {
            try
            {
                // Turns a comma list into a quoted list. For example, "E1,E2,,E3," is trimmed to
                // "E1,E2,,E3", split without empty entries into E1, E2 and E3, and joined as
                // 'E1','E2','E3'. A blank or null DefaultVals is left untouched. Because the
                // result is written back into the filter, passing the same filter object a second
                // time quotes the values again, turning 'E1' into ''E1''.
                if (!string.IsNullOrWhiteSpace(filter.DefaultVals))
                {
                    filter.DefaultVals = filter.DefaultVals.TrimEnd(',');
                    filter.DefaultVals = string.Join(",", filter.DefaultVals.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(o => "'" + o + "'"));
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleReceiverAddList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvDefaultVals", DbType.String, filter.DefaultVals);
                    DbInstance.AddInParameter(cmd, "@IsOperator", DbType.Boolean, true);
                    DbInstance.AddInParameter(cmd, "@intGroupID", DbType.Int32, filter.PersonalGroup);
                    DbInstance.AddInParameter(cmd, "@CanViewSelf", DbType.Boolean, filter.CanViewSelf);
                    DbInstance.AddInParameter(cmd, "@Style", DbType.Int32, filter.Style);
                    DbInstance.AddInParameter(cmd, "@sortStr", DbType.String, sortStr);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // @RowCount is an Int32 output of size 4. Its value exists only after
                    // ExecuteDataSet has run the procedure, which is why it is read after the
                    // table is filled.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);

                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output value is cast straight to int, so the procedure has to set
                    // @RowCount. A NULL there makes the cast throw, and the catch below turns that
                    // into a ProgramException. rowCount is only assigned on this successful path.
                    rowCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public string InsertEmployee(EmployeeExtInfo model)
        {
            try
            {
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeAdd");
                DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                DbInstance.AddInParameter(cmd, "@chvName", DbType.String, model.Name);
                DbInstance.AddInParameter(cmd, "@chvGender", DbType.String, model.Gender);
                DbInstance.AddInParameter(cmd, "@chvisService", DbType.String, model.isService);
                DbInstance.AddInParameter(cmd, "@nServiceClassification3", DbType.String, model.ServiceClassification3);
                DbInstance.AddInParameter(cmd, "@chvCoCommodityTypeIDList", DbType.String, model.CoCommodityTypeID);
                DbInstance.AddInParameter(cmd, "@dtmBirthday", DbType.DateTime, model.Birthday);
                DbInstance.AddInParameter(cmd, "@intStyle", DbType.Int32, model.Style);
                DbInstance.AddInParameter(cmd, "@chvDuty", DbType.String, model.Duty);
                DbInstance.AddInParameter(cmd, "@chvTelephone", DbType.String, model.Telephone);
                DbInstance.AddInParameter(cmd, "@chvFax", DbType.String, model.Fax);
                DbInstance.AddInParameter(cmd, "@chvMobilePhone", DbType.String, model.MobilePhone);
                DbInstance.AddInParameter(cmd, "@chvEmail", DbType.String, model.Email);
                DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, model.Description);
                DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, model.Field1);
                DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, model.Field2);
                DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, model.Field3);
                DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, model.Field4);
                DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, model.Field5);
                DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, model.Field6);
                DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, model.Field7);
                DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, model.Field8);
                DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, model.Field9);
                DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, model.Field10);
                DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, model.Field11);
                DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, model.Field12);
                DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, model.Field13);
                DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, model.Field14);
                DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, model.Field15);
                DbInstance.AddInParameter(cmd, "@chvField16", DbType.String, model.Field16);
                DbInstance.AddInParameter(cmd, "@chvField17", DbType.String, model.Field17);
                DbInstance.AddInParameter(cmd, "@chvField18", DbType.String, model.Field18);
                DbInstance.AddInParameter(cmd, "@chvField19", DbType.String, model.Field19);
                DbInstance.AddInParameter(cmd, "@chvField20", DbType.String, model.Field20);
                DbInstance.AddInParameter(cmd, "@chvField21", DbType.String, model.Field21);
                DbInstance.AddInParameter(cmd, "@chvField22", DbType.String, model.Field22);
                DbInstance.AddInParameter(cmd, "@chvField23", DbType.String, model.Field23);
                DbInstance.AddInParameter(cmd, "@chvField24", DbType.String, model.Field24);
                DbInstance.AddInParameter(cmd, "@chvField25", DbType.String, model.Field25);
                DbInstance.AddInParameter(cmd, "@IsSL", DbType.String, model.IsSL);
                DbInstance.AddInParameter(cmd, "@LeaderTypeID", DbType.String, model.LeaderTypeID);
                DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                // ExecuteScalar runs the procedure and any row it returns is ignored. The new id
                // is read from the output parameter once execution has finished, and ToString
                // turns it into the string handed back.
                DbInstance.ExecuteScalar(cmd);

                var retVal = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();

                return retVal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入、更新员工扩展信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isEdit"></param>
        public void InsertUpdateEmployeeExtInfo(EmployeeExtInfo model, bool isEdit)
        {
            try
            {
                // The values are positional. Enterprise Library discovers the parameters of
                // spCRM_EmployeeCoEditAdd and assigns these values in order. Every value must stay
                // in exactly the procedure's parameter order, and adding or removing one shifts
                // all later values onto the wrong parameters. Each experience text is paired with
                // a length value just before it. Calling .Length means WorkExperience,
                // EduExperience, TranExperience, FimalExperience and InRecordExperience must not
                // be null. The last argument turns isEdit into 1 for an update and 0 for an
                // insert.
                this.DbInstance.ExecuteNonQuery("spCRM_EmployeeCoEditAdd", model.TypeID, model.InDate, model.Nation, model.Blood, model.Graduate,
                                                model.Speciality, model.GraduateDate, model.MostXueLi, model.Degree, model.IsParty,
                                                model.FlType, model.FlRank, model.CpRank, model.DutyRank, model.ResidenceRank,
                                                model.ResidenceAddress, model.IdentityNum, model.Marry, model.ChildBirthday, model.Address,
                                                model.PostCode, model.QqMsn, model.ParentAddress, model.ParentPostCode, model.InstancyLink,
                                                model.InstancyLinkTel, model.InstancyRelation, model.WorkExperience.Length, model.WorkExperience,
                                                model.EduExperience.Length, model.EduExperience, model.TranExperience.Length, model.TranExperience,
                                                model.FimalExperience.Length, model.FimalExperience, model.InRecordExperience.Length, model.InRecordExperience,
                                                model.IsBorn, isEdit ? 1 : 0);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateEmloyee(EmployeeExtInfo model)
        {
            try
            {
                this.DbInstance.ExecuteNonQuery("spCRM_EmployeeEdit", this.CurrentUserInfo.TypeID,
                        model.TypeID, model.SerialNumber, model.Name,
                        model.Gender, model.isService, model.ServiceClassification3, model.CoCommodityTypeID, model.Birthday,
                        model.Style, model.Duty, model.Telephone, model.Fax, model.MobilePhone, model.Email, model.Description,
                        model.Department, model.Field1, model.Field2, model.Field3, model.Field4, model.Field5,
                        model.Field6, model.Field7, model.Field8, model.Field9, model.Field10, model.Field11,
                        model.Field12, model.Field13, model.Field14, model.Field15, model.Field16, model.Field17,
                        model.Field18, model.Field19, model.Field20, model.Field21, model.Field22, model.Field23,
                        model.Field24, model.Field25, model.IsSL, model.LeaderTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新员工的工作流岗位信息
        /// </summary>
        /// <param name="postTypeIds">岗位ID集合</param>
        /// <param name="emmployeeTypeId">员工编号</param>
        public void UpdateEmployeeWorkFllowPost(List<string> postTypeIds, string emmployeeTypeId)
        {
            try
            {
                // Packs all post ids into one XML string so the procedure gets the whole set in a
                // single parameter. For {"P1","P2"} it builds <Root><Post TypeId="P1" /><Post
                // TypeId="P2" /></Root>, and an empty list gives <Root></Root>. Each id is copied
                // into the attribute as it is, so it has to be text that is valid inside a
                // double-quoted XML attribute. A null list fails in the foreach and comes back as
                // a ProgramException.
                StringBuilder xmlSB = new StringBuilder();
                xmlSB.Append("<Root>");
                foreach (string postId in postTypeIds)
                {
                    xmlSB.AppendFormat("<Post TypeId=\"{0}\" />", postId);
                }

                xmlSB.Append("</Root>");

                // The employee id and the XML text are the only inputs; how existing posts are
                // replaced or kept is decided inside spCRM_UpdateEmployeeWorkFllowPost.
                using (DbCommand command = this.DbInstance.GetStoredProcCommand("spCRM_UpdateEmployeeWorkFllowPost"))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, emmployeeTypeId);
                    DbInstance.AddInParameter(command, "@PostTypeIDXML", DbType.String, xmlSB.ToString());
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Checks whether an employee name is already taken. With a blank typeId, every employee
        /// with that name counts. With a typeId, that employee's own row is left out, so an edit
        /// that keeps its current name does not clash with itself. Example: if A and B are both
        /// named N1, IsExists("", "N1") and IsExists("A", "N1") are both true. If only A had that
        /// name, IsExists("A", "N1") would be false.
        /// </summary>
        public bool IsExists(string typeId, string employeeName)
        {
            try
            {
                // string.Format adds either the fixed text AND TypeID <>@typeId or nothing; the
                // name and the id themselves stay in parameters.
                string sql = string.Format(@"SELECT 1 FROM CRM_Employee WHERE Name =@empName {0}", string.IsNullOrWhiteSpace(typeId) ? string.Empty : "AND TypeID <>@typeId");

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // @typeId is bound even when the clause that uses it was left out. A parameter
                    // the statement never references does not change the result.
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(command, "@empName", DbType.String, employeeName);
                    using (IDataReader reader = DbInstance.ExecuteReader(command))
                    {
                        // Read() returns true as soon as one row exists, so the answer is simply
                        // whether SELECT 1 found any match. The using block closes the reader
                        // before the value goes back.
                        return reader.Read();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Flips the lock flag on the employee's login user: a stored IsLockLogin above 0 becomes
        /// 0, and 0 becomes 1. If there is no login row, ExecuteScalar yields null, Convert.ToInt32
        /// maps that to 0, and 1 is chosen. The UPDATE then matches nothing, so no data changes.
        /// Because SelectLoginUser(typeID) lists only users with IsLockLogin 0, each toggle moves
        /// the user into or out of that list.
        /// </summary>
        public void UpdateStartOrStopUse(string typeId)
        {
            try
            {
                string sql = @"SELECT IsLockLogin FROM CRM_Loginuser WHERE InnerObjectTypeID=@typeId";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                // Convert.ToInt32 maps a null result to 0 and accepts a bit, bool or int value, so
                // the comparison below always works on a plain integer.
                int oldValue = Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                string updateSql = @"UPDATE CRM_Loginuser SET IsLockLogin = @islockLogin WHERE InnerObjectTypeID =@typeId";
                DbCommand updateCommand = DbInstance.GetSqlStringCommand(updateSql);
                DbInstance.AddInParameter(updateCommand, "@typeId", DbType.String, typeId);

                // Example: a stored 1 writes 0, and a stored 0 writes 1. The variable is reused
                // for the new value, so after this block oldValue holds what was written, not what
                // was read.
                if (oldValue > 0)
                {
                    oldValue = 0;
                    DbInstance.AddInParameter(updateCommand, "@islockLogin", DbType.Int32, oldValue);
                }
                else
                {
                    oldValue = 1;
                    DbInstance.AddInParameter(updateCommand, "@islockLogin", DbType.Int32, oldValue);
                }
                // Only this UPDATE changes data. Both values are bound by name, so the order in
                // which they were added does not matter.
                DbInstance.ExecuteNonQuery(updateCommand);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Marks the employee active again by setting IsActive to 1. It does not bring back the
        /// login user, rights, messages or other rows that UpdateToDimission deletes; those stay
        /// gone after reactivation.
        /// </summary>
        public void UpdateToActive(string typeId)
        {
            try
            {
                string sql = @"UPDATE CRM_Employee SET [IsActive] = 1 WHERE [TypeID] = @typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(command);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Marks an employee as departed and removes the rows tied to them, all in one SQL batch
        /// sent as a single command. IsActive on the employee row is set to 0, and the employee row
        /// itself stays. Deleted rows include messages sent and received, the employee's login
        /// user, board rights and subscriptions, favorites, used receivers, user config, limit
        /// templates with their limits, template maps, data rights and module rights.
        /// </summary>
        public void UpdateToDimission(string typeId)
        {
            try
            {
                // @loginId has to be read before the CRM_LoginUser delete, because the later
                // CRM_InterunitStyleRight and CRM_DataRight deletes match on that login id, not on
                // the TypeID. Moving the SELECT below the delete would leave @loginId NULL and
                // those rows in place. Likewise, CRM_Limit is cleared before CRM_LimitTempletNew,
                // since its subquery finds the templates by EmployeeTypeID. With no login row,
                // @loginId stays NULL and the login-id deletes match nothing.
                string sql = @"
                    declare @loginId int
                    SELECT @loginId=id FROM [crm_loginuser] WHERE [innerObjectTypeId]=@typeId

                    UPDATE CRM_Employee SET [IsActive] = 0 WHERE [TypeID] = @typeId
                    DELETE FROM CRM_Message WHERE [CreatorTypeID] = @typeId
                    DELETE FROM [CRM_LoginUser] WHERE [InnerObject]='Employee' AND [InnerObjectTypeID]=@typeId
                    DELETE FROM [CRM_BbsRight] WHERE [EmployeeTypeID] = @typeId
                    DELETE FROM [CRM_BbsSubscribe] WHERE [CreatorTypeID] = @typeId
                    DELETE FROM [CRM_Favorite] WHERE [CreatorTypeID] = @typeId
                    DELETE FROM [CRM_MessageUsedReceiver] WHERE [CreatorTypeID] = @typeId
                    DELETE FROM [CRM_MessageUsedReceiver] WHERE [ReceiverTypeID] = @typeId
                    DELETE FROM [CRM_Message] WHERE [ReceiverTypeID] = @typeId
                    DELETE FROM [CRM_UserConfig] WHERE [EmployeeTypeID] = @typeId
                    delete from CRM_Limit where LimitTempletID in (select ID from CRM_LimitTempletNew where EmployeeTypeID=@typeId)
                    delete from CRM_LimitTempletNew where EmployeeTypeID=@typeId
                    delete from CRM_InterunitStyleRight where ObjectBID=@loginId and ObjectBType=0
                    delete from CRM_DataRight where ObjectID=@loginId and ObjectFlag=0 and MainObject='interunit' and ObjectType='dep'
                    delete from CRM_UserLimitTempletMap where UserTypeID=@typeId
                    delete from CRM_DataRight where ObjectID=@loginId and ObjectFlag=0 and MainObject='service' and ObjectType='style'
                    delete from CRM_DataRight where ObjectID=@loginId and ObjectFlag=0 and MainObject='sale' and ObjectType='style'
                    --删除模块权限
                    DELETE from CRM_SystemModuleCoEmployee where EmployeeTypeID=@typeId";

                // One @typeId parameter, bound once, is referenced by every statement in the
                // batch.
                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(command);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the ID of the employee's CRM_LoginUser row, or 0 when there is none.
        /// UpdateToDimission deletes that row, so a caller that needs the login id of a departing
        /// employee must read it before calling UpdateToDimission. If several login rows share the
        /// TypeID, the first row returned is used.
        /// </summary>
        public int SelectLoginId(string typeId)
        {
            try
            {
                string sql = @"SELECT id FROM [crm_loginuser] WHERE [innerObjectTypeId]=@typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["id"]) : 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes the employee through spCRM_DeleteEmployee, and the procedure decides what else
        /// goes with it. Attached files and cross-object relations have their own methods here,
        /// DeleteByAttachInfo and DeleteBatchRelation.
        /// </summary>
        public void Delete(string typeId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_DeleteEmployee"))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 系统管理员端，员工离职时，删除员工相关的数据
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteBatchRelation(string typeId)
        {
            try
            {
                // The values are matched to the procedure's parameters by position: the object
                // kind "Employee", then the employee's TypeID, then the fixed value 3. Their order
                // has to follow the procedure's parameter order.
                this.DbInstance.ExecuteNonQuery("spCRM_CoObjectBatchDelRelation", "Employee", typeId, 3);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes the CRM_UploadFile rows attached to the employee, matched on CoObject 'Employee'
        /// and CoObjectTypeID. Only rows of that table are touched here.
        /// </summary>
        public void DeleteByAttachInfo(string typeId)
        {
            try
            {
                string sql =
                    @"DELETE FROM CRM_UploadFile WHERE [CoObject] = 'Employee' AND [CoObjectTypeID]  = @typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(command);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Tells whether the employee created any CRM_Interunit row. Every matching ID is loaded
        /// into a DataTable and only the row count is used, so one or more rows give true and none
        /// gives false.
        /// </summary>
        public bool IsHaveInterunit(string typeId)
        {
            try
            {
                string sql = @"SELECT ID  FROM [CRM_Interunit] WHERE [CreatorTypeID]=@typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same check as IsHaveInterunit, made against CRM_SalesTask. Both checks look only at
        /// CreatorTypeID, so rows linked to the employee through other columns do not count.
        /// </summary>
        public bool IsHaveSaleTask(string typeId)
        {
            try
            {
                string sql = @"SELECT ID  FROM [CRM_SalesTask] WHERE [CreatorTypeID]=@typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists the duties linked to an employee through CRM_DutyCoEmployee, as TypeID and Name
        /// from CRM_DutyTable. Because of the left join, a link whose duty row is missing still
        /// gives a row, with both columns NULL. An employee with no links gives an empty table.
        /// </summary>
        public DataTable GetDutyTypeId(string typeId)
        {
            try
            {
                string sql = @"select b.TypeID, b.Name from CRM_DutyCoEmployee a left join CRM_DutyTable b on a.DutyTypeID = b.TypeID where a.CoEmployeeTypeID=@typeId";

                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);
                return DbInstance.ExecuteDataSet(command).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 员工变更之后的相关信息数据
        /// </summary>
        /// <param name="sourceEmployeeID"> 源员工ID，也就是变更前的员工ID</param>
        /// <param name="taskEmployeeID">目标员工ID，也就是变更后的员工ID</param>
        public void TransferTODO(string sourceEmployeeID, string taskEmployeeID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_HandOverToWorkFlow"))
                {
                    // Both ids go through ReplaceSqlInjectChar before binding, so
                    // spCRM_HandOverToWorkFlow receives the cleaned values. The handover itself
                    // happens inside that procedure.
                    DbInstance.AddInParameter(cmd, "@SourceEmployeeTypeId", DbType.String, sourceEmployeeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@DestEmployeeTypeId", DbType.String, taskEmployeeID.ReplaceSqlInjectChar());                    
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists active employees whose department contains dep and, when name is not empty, whose
        /// name contains name. Each row gives the login user ID and the employee name. The left
        /// join keeps employees with no login row, whose ID is then NULL, and the employee with
        /// TypeID '0000000000' is always left out. Example: dep "001" matches the departments "001"
        /// and "001002", and also "1001". A null dep makes '%'+NULL+'%' NULL, so no row matches.
        /// </summary>
        public DataTable SelectLoginUser(string name, string dep)
        {
            try
            {
                var sql = "select b.ID ,name  from crm_employee a left join CRM_LoginUser b  on a.TypeID=b.InnerObjectTypeID  where a.TypeID<>'0000000000' and a.isActive =1 and a.department like '%'+@dep+'%' ";
                // Only the empty string skips the name filter. The same test guards both the
                // clause and its parameter, so the SQL and the parameter list stay in step. A null
                // name is not equal to "", so it adds the clause, and that clause then matches no
                // row.
                if (name != "")
                {
                    sql += " and a.name like '%'+@name+'%'";
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    if (name != "")
                    {
                        // The names are given without '@' but bind to @name and @dep in the SQL.
                        // SelectEmployeeListForCommonSelect and the methods further down use the
                        // same style.
                        DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    }
                    DbInstance.AddInParameter(cmd, "dep", DbType.String, dep);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page for a common employee picker from spCRM_EmployeeList_ForCommonSelect.
        /// The total number of matches is written into filter.TotalCount rather than returned. The
        /// filter is normalized in place first: Keywords is trimmed, ExcludeIds is rebuilt, and a
        /// blank DepartmentID becomes "001". The caller sees all of these changes on its own object
        /// after the call.
        /// </summary>
        public DataTable SelectEmployeeListForCommonSelect(EmployeeSearchFilter2 filter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Only non-blank keywords are trimmed; a blank or null keyword is passed on
                    // unchanged.
                    filter.Keywords = filter.Keywords.Trim();
                }
                // Splits ExcludeIds on commas and drops empty entries. The admin id is then added
                // unless IncludeAdmin is set, and the caller's own id unless Includeself is set.
                // Example: with ExcludeIds "E1,,E2", both flags false and CurrentUserID "E1", the
                // list is E1, E2, the admin id, E1. Distinct below then joins it to "E1,E2,<admin
                // id>".
                var excludeIdList = string.IsNullOrWhiteSpace(filter.ExcludeIds) ? new List<string>(): filter.ExcludeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (!filter.IncludeAdmin)
                {
                    excludeIdList.Add(ConstDefined.AdminTypeID);
                }
                if (!filter.Includeself)
                {
                    excludeIdList.Add(filter.CurrentUserID);
                }
                // The list can be empty only when ExcludeIds was blank and both include flags are
                // set. In that case ExcludeIds becomes null rather than an empty string, so the
                // procedure receives NULL.
                if (excludeIdList.Count > 0)
                {
                    filter.ExcludeIds = string.Join(",", excludeIdList.Distinct());
                }
                else
                {
                    filter.ExcludeIds = null;
                }
                // A blank DepartmentID falls back to "001", so the procedure always receives a
                // department id.
                if (string.IsNullOrWhiteSpace(filter.DepartmentID))
                {
                    filter.DepartmentID = "001";
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeList_ForCommonSelect"))
                {
                    DbInstance.AddInParameter(cmd, "Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "DepartmentID", DbType.String, filter.DepartmentID);
                    DbInstance.AddInParameter(cmd, "CurrentUserTypeId", DbType.String, filter.CurrentUserID);
                    DbInstance.AddInParameter(cmd, "EmployeeClassID", DbType.Int32, filter.EmployeeClassID);
                    DbInstance.AddInParameter(cmd, "CommonPersonalGroupID", DbType.Int32, filter.CommonPersonalGroupID);
                    DbInstance.AddInParameter(cmd, "OnlyHasCheckRight", DbType.Boolean, filter.OnlyHasCheckRight);
                    DbInstance.AddInParameter(cmd, "CheckRightTypeStr", DbType.String, filter.CheckRightTypeStr);
                    DbInstance.AddInParameter(cmd, "OnlyOperator", DbType.Boolean, filter.OnlyOperator);
                    DbInstance.AddInParameter(cmd, "ExcludeIds", DbType.String, filter.ExcludeIds);
                    DbInstance.AddInParameter(cmd, "MyTaskExaminee", DbType.Boolean, filter.MyTaskExaminee);
                    DbInstance.AddInParameter(cmd, "SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    // TotalCount is an Int32 output; its size of 0 does not matter for a
                    // fixed-size type. It holds a value only after ExecuteDataSet has run the
                    // procedure.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);

                    DataTable dtbl = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output is added as TotalCount but read as @TotalCount, so both spellings
                    // must resolve to the same parameter in the data layer. The count is stored on
                    // the filter, and only the page table is returned.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dtbl;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists the employees whose LeaderTypeID equals the given TypeID, that is, the direct
        /// reports of that employee. It returns only the employee columns, with no joined names.
        /// Reports of reports are not followed. A TypeID nobody reports to gives an empty table.
        /// </summary>
        public DataTable SelectEmployee(string TypeID)
        {
            var sql = @"select a.ID,
                                    a.TypeID ,
                                    a.SerialNumber ,
                                    a.CreateDate ,
                                    a.ModifyDate ,
                                    a.CreatorTypeID ,
                                    a.Name ,
                                    a.Gender ,
                                    a.Birthday ,
                                    a.Duty ,
                                    a.Telephone ,
                                    a.Fax ,
                                    a.MobilePhone ,
                                    a.Email ,
                                    a.Description ,
                                    a.IsActive ,
                                    a.Field1 ,
                                    a.Field2 ,
                                    a.Department ,
                                    a.BbsVoteResult ,
                                    a.Style ,
                                    a.WorkDescription ,
                                    a.Department2 ,
                                    a.Department3 ,
                                    a.Field3 ,
                                    a.Field4 ,
                                    a.Field5 ,
                                    a.Field6 ,
                                    a.Field7 ,
                                    a.Field8 ,
                                    a.Field9 ,
                                    a.Field10 ,
                                    a.Field11 ,
                                    a.Field12 ,
                                    a.Field13 ,
                                    a.Field14 ,
                                    a.Field15 ,
                                    a.Field16 ,
                                    a.Field17 ,
                                    a.Field18 ,
                                    a.Field19 ,
                                    a.Field20 ,
                                    a.Field21 ,
                                    a.Field22 ,
                                    a.Field23 ,
                                    a.Field24 ,
                                    a.Field25 ,
                                    a.isService ,
                                    a.CoCommodityTypeID ,
                                    a.ServiceClassification3 ,
                                    a.MsgCount ,
                                    a.IsSL ,
                                    a.LeaderTypeID ,
                                    a.InDate ,
                                    a.Nation ,
                                    a.Blood ,
                                    a.Graduate ,
                                    a.Speciality ,
                                    a.GraduateDate ,
                                    a.MostXueLi ,
                                    a.Degree ,
                                    a.IsParty ,
                                    a.FlType ,
                                    a.FlRank ,
                                    a.CpRank ,
                                    a.DutyRank ,
                                    a.ResidenceRank ,
                                    a.ResidenceAddress ,
                                    a.IdentityNum ,
                                    a.Marry ,
                                    a.ChildBirthday ,
                                    a.Address ,
                                    a.PostCode ,
                                    a.QqMsn ,
                                    a.ParentAddress ,
                                    a.ParentPostCode ,
                                    a.InstancyLink ,
                                    a.InstancyLinkTel ,
                                    a.InstancyRelation ,
                                    a.IsBorn 
                                from crm_employee as a where a.leaderTypeID=@typeID";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeID", DbType.String, TypeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Makes the listed employees the direct reports of masterType. Example: M leads E1 and E2,
        /// and the list is {E2, E3}. E1 and E2 are first cleared to '', then E2 and E3 are set to
        /// M, leaving E2 and E3 under M and E1 with no leader. An empty list only clears.
        /// </summary>
        public void UpdateLeader(string masterType, List<string> employeeTypeIDlist)
        {
            // This clearing statement has to stay ahead of the per-employee statements. Run after
            // them, it would undo the new assignments for everyone just set to masterType.
            var sql = @"update crm_employee set leaderTypeID='' where leaderTypeID=@masterType ";
            try
            {
                for (int i = 0; i < employeeTypeIDlist.Count; i++)
                {
                    // Each listed employee gets its own statement and parameter. For two ids the
                    // SQL ends with ...TypeID=@typeID0 update ...TypeID=@typeID1, and the loop
                    // below binds the same index names. The trailing space keeps consecutive
                    // statements apart.
                    sql += "update crm_employee set leaderTypeID=@mastertype where TypeID=@typeID" + i.ToString() + " ";
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // One mastertype parameter serves the clearing statement and every
                    // per-employee update.
                    DbInstance.AddInParameter(cmd, "mastertype", DbType.String,masterType);
                    for (int i = 0; i < employeeTypeIDlist.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, "typeID"+i.ToString(), DbType.String, employeeTypeIDlist[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                } 

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Counts the employees whose LeaderTypeID equals TypeID and returns the count as text, for
        /// example "3". count(0) always yields exactly one row, so Rows[0] exists even when nobody
        /// matches, and the result is then "0".
        /// </summary>
        public string SelectEmployeeCount(string TypeID)
        {
            var sql = "select count(0) from Crm_employee where leaderTypeID=@typeId ";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "typeID", DbType.String, TypeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0].Rows[0][0].ToString();

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        
        /// <summary>
        /// Returns the TypeIDs of all login users whose IsLockLogin is 0, except the given one.
        /// UpdateStartOrStopUse toggles that flag, so a user set to 1 drops out of this list and
        /// returns when toggled back. C# picks between this overload and SelectLoginUser(name, dep)
        /// by the number of string arguments.
        /// </summary>
        public DataTable SelectLoginUser(string typeID)
        {
            var sql = "select   InnerObjectTypeID   from  CRM_LoginUser  where  InnerObjectTypeID<>@EmployeeTypeID and  IsLockLogin=0";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, typeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the employee's mobile phone with surrounding spaces trimmed, or an empty string
        /// when no row matches. A NULL MobilePhone also gives "", since DBNull's ToString is empty.
        /// There is no CrmCustomException clause here, so every exception, that one included, is
        /// logged and rethrown as ProgramException.
        /// </summary>
        public string SelectEmployeeMobilePhone(string TypID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select [MobilePhone] from CRM_Employee where TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, TypID);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0][0].ToString().Trim();
                    }
                    return string.Empty;
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }

        }

		/// <summary>
		/// Counts every row in Crm_employee, active or not. ExecuteScalar returns the single count
		/// and Convert.ToInt32 turns it into an int.
		/// </summary>
		public int SelectEployeeTotal()
		{
			try
			{
				var sql = "select count(*) from Crm_employee";
				using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
				{
					return Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd));
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));

				throw new ProgramException(ex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

				throw new ProgramException(ex.Message);
			}
		}
	}
}
