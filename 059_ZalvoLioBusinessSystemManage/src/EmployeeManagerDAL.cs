/*
 * Reads and writes employee records for the CRM. Each public method builds one database command
 * through DbInstance, binds its inputs as parameters and runs either a stored procedure or an
 * inline SQL batch. The statements touch CRM_Employee and the login, department, style, duty and
 * attachment tables around it. Results come back as a DataTable, a scalar, a flag or an
 * output-parameter value, and paged searches report their total through an out argument or a
 * filter property. A new employee's TypeID, returned by InsertEmployee, is the key that the later
 * extended-info, description, post and status writes use.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// Every method has the same shape: build a command, bind values, execute, read the result,
    /// then translate failures. A CrmCustomException passes through unchanged, while a DbException
    /// or any other exception is written to the log and replaced by a ProgramException built from
    /// its message. The class declares no fields of its own, so DbInstance and Logger are the only
    /// things its methods share.
    /// </summary>
    public class EmployeeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询员工列表分页显示
        /// </summary>
        /// <param name="CurrentTypeID">当前用户的Id</param>
        /// <param name="filter">员工过滤器</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页显示量</param>
        /// <param name="sortStr">排序方式</param>
        /// <param name="returnAll">是否只返回符合权限设定的数据</param>
        /// <param name="count">总数量</param>
        /// <returns></returns>
        public DataTable SelectEmployees(string CurrentTypeID, EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll, out int count)
        {
            try
            {
                // spCRM_EmployeeList does the filtering, permission check, sorting and paging on
                // the server. This method only maps the filter object and paging arguments onto
                // the procedure's named parameters, then reads back one result table and one
                // output value.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeList"))
                {
                    // A null, empty or whitespace-only keyword is sent as an empty string. Any
                    // other keyword first goes through ReplaceSqlInjectChar and is then bound as a
                    // parameter. For example, "   " is sent as "" and is not trimmed.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvObject", DbType.String, filter.Object);
                    DbInstance.AddInParameter(cmd, "@chvIsActive", DbType.String, filter.IsActive);
                    // The procedure receives the caller's own id here and not a value from the
                    // filter. Two users with identical filters can therefore get different rows
                    // back.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(cmd, "@IncludeChildDepartment", DbType.Boolean, filter.IncludeChildDepartment);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    // The lower and upper date limits are passed exactly as the filter holds them.
                    // Any open-ended range handling is left to the procedure.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@isOp", DbType.Int32, filter.IsOperator);
                    // sortStr is bound unchanged, with no cleaning, unlike the keyword. Its format
                    // is whatever spCRM_EmployeeList expects.
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    // The page number and page size go to the procedure unchanged. Whether pages
                    // count from 0 or 1 is decided by the procedure, not by this code.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intPageSize", DbType.Int32, pageSize);
                    // The year comes from the current clock, converted through ChinaDateTime at
                    // the moment of the call. The same filter run on either side of a year change
                    // therefore sends different values.
                    DbInstance.AddInParameter(cmd, "@slYear", DbType.Int32, new ChinaDateTime(DateTime.Now).Year);
                    // When OnlyShowInnerEmpoyee is unset (null), true is sent. A caller has to set
                    // it to false explicitly to turn this restriction off.
                    DbInstance.AddInParameter(cmd, "@OnlyShowInnerEmpoyee", DbType.Boolean, filter.OnlyShowInnerEmpoyee.HasValue ? filter.OnlyShowInnerEmpoyee.Value : true);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    // The record-count output is declared as a 4-byte Int32. Its value exists only
                    // after the command has finished running.
                    DbInstance.AddOutParameter(cmd, "@intRecordCount", DbType.Int32, 4);


                    // ExecuteDataSet runs the procedure and buffers every result set. Output
                    // parameters are only filled in once the whole result has been read, which is
                    // why the count is read after this line and not before.
                    DataSet dataSet = DbInstance.ExecuteDataSet(cmd);

                    // Only the first result set is used. Any further tables the procedure returns
                    // are ignored.
                    DataTable dt = dataSet.Tables[0];
                    // Convert.ToInt32 throws InvalidCastException if the procedure leaves
                    // @intRecordCount as DBNull. That exception reaches the general handler and
                    // comes out as a ProgramException.
                    count = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@intRecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows the exception and keeps its original stack trace. Without
                // this handler, a CrmCustomException would fall to a later handler and be logged
                // and wrapped like any other failure.
                throw;
            }
            catch (DbException ex)
            {
                // The log entry is the localized data-access message, a CRLF, and then the
                // exception's full text, including its stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Callers only ever see a ProgramException whose message is the database error's
                // text. The handling above does not depend on the caller knowing about
                // DbException.
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                // This covers everything that is neither a CrmCustomException nor a DbException,
                // such as a null filter or a failed conversion. It is logged under the
                // unknown-error message instead of the data-access one.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 根据员工typeid查询员工
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataTable GetEmployeeInfoByTypeId(string TypeID)
        {
            // Fetches one employee's full detail row. All joins are left joins, so the employee
            // row comes back even with no style, department, leader, login, extra info, editor or
            // creator. If a joined table has several matching rows, the employee row repeats once
            // per match. ISNULL turns missing style, leader and department names and a missing
            // login description into ''. IsOp is 1 when a CRM_LoginUser row exists for the
            // employee and 0 otherwise. ed and cd are self-joins that look up the editor's and
            // creator's names.
            string strSql = @"SELECT 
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
                                    a.InDate ,a.OutDate,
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
                                    a.EmployeeObjectStyle,
                                    a.EmployeeObjectStyleTypeID,
                                    a.IsBorn,a.EditorTypeId,ed.Name as EditorName,cd.Name as CreateName,a.WeiXiNumber,a.WeiXinUpdateTime,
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
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                            LEFT JOIN CRM_EMPLOYEE AS cd ON a.creatorTypeID=cd.TypeID
                            WHERE a.[TypeID]=@TypeID";
            try
            {
                // The employee's TypeID is bound as a parameter and never put into the SQL text.
                // The same fixed statement is sent for every lookup.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, TypeID);
                    // Returns the first table as it is. An unknown TypeID gives an empty table,
                    // not null and not an exception.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 获得员工的登录帐号
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectLoginName(string typeId)
        {
            // Returns every login name linked to the employee. The table is empty when the
            // employee has no login account, so callers must check the row count.
            string strSql = @"select Loginname from CRM_LoginUser where innerobjectTypeId=@typeid";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 已经存在的表单获取相关人数据
        /// </summary>
        /// <param name="typeids"></param>
        /// <returns></returns>
        public DataTable SelectEmployees(params string[] typeids)
        {
            // Builds one placeholder per id, @typeid0 to @typeidN-1, so each id is bound
            // separately instead of being pasted into the IN list. For example, three ids give "IN
            // (@typeid0,@typeid1,@typeid2)". An empty array gives "IN ()", which SQL Server
            // rejects, and that ends in a ProgramException.
            List<string> paramnames = new List<string>();
            for (int i = 0; i < typeids.Length; i++)
            {
                paramnames.Add(string.Format("@typeid{0}", i));
            }

            // Same joins as GetEmployeeInfoByTypeId except the extra-info, editor and creator
            // joins. The column list is therefore narrower: it has no editor or creator names,
            // OutDate, WeiXin fields or experience texts. Only the generated placeholder list is
            // formatted into the text. The id values themselves are bound below.
            string strSql = string.Format(@"SELECT 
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
                                    a.InDate ,a.OutDate,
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
                                    a.EmployeeObjectStyle,
                                    dbo.fn_GetEmployeeWorkFlowPost(a.TypeID) as WorkFllowPostString,
                                    (CASE ISNULL(h.ID,0) WHEN 0 THEN 0 ELSE 1 END) AS IsOp

                            FROM [CRM_Employee] AS a 
                            Left Join [CRM_EmployeeStyle] as b ON a.[Style] = b.[ID] 
                            left join CRM_Department f on a.Department = f.TypeID 
                            left join CRM_Employee d on a.LeaderTypeID=d.TypeID 
                            left join CRM_LoginUser h on a.TypeID = h.InnerObjectTypeID 

                            WHERE a.[TypeID] IN ({0})", string.Join(",", paramnames));
            // The ids go through the same placeholder numbering used to build the SQL. The two
            // loops must stay in step, because the nth value has to land on the nth placeholder.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        // typeids[i] is bound under index i, the same index that formatted its
                        // placeholder. The rows come back in whatever order the database chooses,
                        // not in the order of the array.
                        DbInstance.AddInParameter(dbCommand, string.Format("typeid{0}", i), DbType.String, typeids[i]);
                    }
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 修改员工
        /// </summary>
        /// <param name="epi"></param>
        public string EmployeeEdit(string CurrentTypeID, EmployeeInfo epi)
        {
            try
            {
                // Calls spCRM_EmployeeEdit with named parameters and reads its RETURN value.
                // UpdateEmloyee calls the same procedure with positional values and discards the
                // result. The two bind lists follow the same order.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_EmployeeEdit"))
                {
                    // The current user's id is sent twice, here as the operator and again below as
                    // @EditorTypeId. The procedure receives both the acting user and the recorded
                    // editor from one argument.
                    DbInstance.AddInParameter(dbCommand, "@OperatorTypeId", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, epi.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, epi.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, epi.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvGender", DbType.String, epi.Gender);
                    DbInstance.AddInParameter(dbCommand, "@chvisService", DbType.String, epi.isService);
                    // ServiceClassification3 is bound as Int32 here, but InsertEmployee binds the
                    // same procedure argument as String. Any conversion is left to the provider.
                    DbInstance.AddInParameter(dbCommand, "@nServiceClassification3", DbType.Int32, epi.ServiceClassification3);
                    DbInstance.AddInParameter(dbCommand, "@chvCoCommodityTypeIDList", DbType.String, epi.CoCommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmBirthday", DbType.DateTime, epi.Birthday);
                    // Style is bound as a String here. InsertEmployee sends it as Int32.
                    DbInstance.AddInParameter(dbCommand, "@intStyle", DbType.String, epi.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvDuty", DbType.String, epi.Duty);
                    DbInstance.AddInParameter(dbCommand, "@chvTelephone", DbType.String, epi.Telephone);
                    DbInstance.AddInParameter(dbCommand, "@chvFax", DbType.String, epi.Fax);
                    DbInstance.AddInParameter(dbCommand, "@chvMobilePhone", DbType.String, epi.MobilePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvEmail", DbType.String, epi.Email);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, epi.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, epi.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, epi.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, epi.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, epi.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, epi.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, epi.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField6", DbType.String, epi.Field6);
                    DbInstance.AddInParameter(dbCommand, "@chvField7", DbType.String, epi.Field7);
                    DbInstance.AddInParameter(dbCommand, "@chvField8", DbType.String, epi.Field8);
                    DbInstance.AddInParameter(dbCommand, "@chvField9", DbType.String, epi.Field9);
                    DbInstance.AddInParameter(dbCommand, "@chvField10", DbType.String, epi.Field10);
                    DbInstance.AddInParameter(dbCommand, "@chvField11", DbType.String, epi.Field11);
                    DbInstance.AddInParameter(dbCommand, "@chvField12", DbType.String, epi.Field12);
                    DbInstance.AddInParameter(dbCommand, "@chvField13", DbType.String, epi.Field13);
                    DbInstance.AddInParameter(dbCommand, "@chvField14", DbType.String, epi.Field14);
                    DbInstance.AddInParameter(dbCommand, "@chvField15", DbType.String, epi.Field15);
                    DbInstance.AddInParameter(dbCommand, "@chvField16", DbType.String, epi.Field16);
                    DbInstance.AddInParameter(dbCommand, "@chvField17", DbType.String, epi.Field17);
                    DbInstance.AddInParameter(dbCommand, "@chvField18", DbType.String, epi.Field18);
                    DbInstance.AddInParameter(dbCommand, "@chvField19", DbType.String, epi.Field19);
                    DbInstance.AddInParameter(dbCommand, "@chvField20", DbType.String, epi.Field20);
                    DbInstance.AddInParameter(dbCommand, "@chvField21", DbType.String, epi.Field21);
                    DbInstance.AddInParameter(dbCommand, "@chvField22", DbType.String, epi.Field22);
                    DbInstance.AddInParameter(dbCommand, "@chvField23", DbType.String, epi.Field23);
                    DbInstance.AddInParameter(dbCommand, "@chvField24", DbType.String, epi.Field24);
                    DbInstance.AddInParameter(dbCommand, "@chvField25", DbType.String, epi.Field25);
                    // IsSL is sent as Int32 here. InsertEmployee binds it as String.
                    DbInstance.AddInParameter(dbCommand, "@IsSL", DbType.Int32, epi.IsSL);
                    DbInstance.AddInParameter(dbCommand, "@LeaderTypeID", DbType.String, epi.LeaderTypeID);
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@WeiXiNumber", DbType.String, epi.WeiXiNumber);
                    // A ReturnValue-direction parameter catches the integer the procedure passes
                    // to RETURN. The empty source column and the Current row version only matter
                    // for DataSet updates, not for this direct call.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // ExecuteScalar is used only to run the procedure. Its scalar result is thrown
                    // away, because the outcome is read from @return.
                    DbInstance.ExecuteScalar(dbCommand);

                    // The RETURN code is sent back as text, for example "0". The caller decides
                    // what each code means; this method does not check it.
                    return dbCommand.Parameters["@return"].Value.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 修改员工附加信息
        /// </summary>
        /// <param name="info"></param>
        public void EmployeeDescriptionEdit(EmployeeInfo info)
        {
            // Three UPDATEs run as one batch with shared parameters. Improvement is written as
            // Description on both the login row and the online-user row of this employee, and
            // WorkDescription goes onto the employee row. A table with no matching row simply
            // updates nothing and does not fail.
            string strSql = string.Format(@"UPDATE [CRM_LoginUser] SET [Description] = {0} WHERE [InnerObjectTypeID]={1};
                                        UPDATE [CRM_OnlineUser] SET [Description] = {0} WHERE [UserTypeID]={1};
                                        UPDATE [CRM_Employee] SET [WorkDescription] = {2} WHERE [TypeID]={1}
                                        ", "@Description", "@TypeID", "@WorkDescription");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The CRM_LoginUser and CRM_OnlineUser Description columns are filled from
                    // info.Improvement, not from info.Description. GetEmployeeInfoByTypeId reads
                    // the login description back under the alias Improvement.
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, info.Improvement);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, info.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@WorkDescription", DbType.String, info.WorkDescription);

                    // ExecuteScalar runs the batch, and its null result is ignored. Nothing
                    // reports how many rows were changed.
                    DbInstance.ExecuteScalar(dbCommand);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary> 
        /// 日程安排获得员工列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectCoEmployeeList(string CurrentTypeID, EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, out int rowCount)
        {


            try
            {
                // DefaultVals is rewritten into a list of quoted values before it is sent. For
                // example, "a,b,,c," becomes "a,b,,c" after TrimEnd, the split removes the empty
                // entry, and the result is "'a','b','c'". The filter object is changed in place,
                // so a second call with the same filter quotes the values again, turning 'a' into
                // ''a''.
                if (!string.IsNullOrWhiteSpace(filter.DefaultVals))
                {
                    filter.DefaultVals = filter.DefaultVals.TrimEnd(',');
                    filter.DefaultVals = string.Join(",", filter.DefaultVals.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(o => "'" + o + "'"));
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ScheduleReceiverAddList"))
                {
                    // Here the keyword always goes through ReplaceSqlInjectChar, with no blank
                    // check first. SelectEmployees, by contrast, sends blank keywords as "".
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDefaultVals", DbType.String, filter.DefaultVals);
                    // IsOperator is always sent as true, whatever the filter says.
                    DbInstance.AddInParameter(dbCommand, "@IsOperator", DbType.Boolean, true);
                    // PersonalGroup and CanViewSelf go to the procedure as the filter holds them.
                    // The grouping and self-visibility rules live in
                    // spCRM_ScheduleReceiverAddList.
                    DbInstance.AddInParameter(dbCommand, "@intGroupID", DbType.Int32, filter.PersonalGroup);
                    DbInstance.AddInParameter(dbCommand, "@CanViewSelf", DbType.Boolean, filter.CanViewSelf);
                    // Style is bound as Int32 here, while SelectEmployees sends the same filter
                    // field as a String.
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.Int32, filter.Style); 
                    DbInstance.AddInParameter(dbCommand, "@sortStr", DbType.String, sortStr);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize); 
                    // The @RowCount output is declared with size 4, the width of an Int32. It is
                    // read only after the data set has been fully filled.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);
                    
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // A direct unboxing cast needs the procedure to set @RowCount to an int. A
                    // DBNull there throws InvalidCastException, which surfaces as a
                    // ProgramException.
                    rowCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");

                    return dt;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 插入员工
        /// </summary>
        /// <param name="model"></param>
        /// <returns>新添加的员工的TypeID</returns>
        public string InsertEmployee(EmployeeExtInfo model)
        {
            try
            {
                // spCRM_EmployeeAdd creates the employee row and generates its TypeID. Extended
                // details are saved by a separate call to InsertUpdateEmployeeExtInfo using that
                // id.
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeAdd");

                DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                // CreatorTypeID comes from the model itself, unlike the edit methods, which take
                // the acting user's id as a separate argument.
                DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                DbInstance.AddInParameter(cmd, "@chvName", DbType.String, model.Name);
                DbInstance.AddInParameter(cmd, "@chvGender", DbType.String, model.Gender);
                DbInstance.AddInParameter(cmd, "@chvisService", DbType.String, model.isService);
                // ServiceClassification3 is bound as String here, while EmployeeEdit sends it as
                // Int32 to its own procedure.
                DbInstance.AddInParameter(cmd, "@nServiceClassification3", DbType.String, model.ServiceClassification3);
                DbInstance.AddInParameter(cmd, "@chvCoCommodityTypeIDList", DbType.String, model.CoCommodityTypeID);
                DbInstance.AddInParameter(cmd, "@dtmBirthday", DbType.DateTime, model.Birthday);
                // Style is bound as Int32 here. EmployeeEdit binds it as a String.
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
                // IsSL is sent as a String here, and the provider converts it to the procedure's
                // declared type.
                DbInstance.AddInParameter(cmd, "@IsSL", DbType.String, model.IsSL);
                DbInstance.AddInParameter(cmd, "@LeaderTypeID", DbType.String, model.LeaderTypeID);
                DbInstance.AddInParameter(cmd, "@WeiXiNumber", DbType.String, model.WeiXiNumber);
                // EmployeeObjectStyle and its TypeID are set only on insert. IsExists counts only
                // rows whose EmployeeObjectStyle is 'Employee'.
                DbInstance.AddInParameter(cmd, "@EmployeeObjectStyle", DbType.String, model.EmployeeObjectStyle);
                DbInstance.AddInParameter(cmd, "@EmployeeObjectStyleTypeID", DbType.String, model.EmployeeObjectStyleTypeID);
                // The new TypeID comes back through an output parameter capped at 30 characters. A
                // longer value generated by the procedure would be truncated to that size.
                DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                // ExecuteScalar is used only to run the procedure. Its scalar result is ignored,
                // and the output parameter is read once execution has finished.
                DbInstance.ExecuteScalar(cmd);
                // If the procedure leaves @chvTypeID unset, its value is DBNull, whose ToString is
                // "". The caller then receives an empty string, not null.
                return DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 插入或更新员工扩展信息
        /// </summary>
        /// <param name="model"></param>
        public void InsertUpdateEmployeeExtInfo(EmployeeExtInfo model, bool isEdit)
        {
            try
            {
                // The values are matched to the parameters of spCRM_EmployeeCoEditAdd by position
                // only, so this array must follow the procedure's parameter order exactly. Adding
                // or removing one entry shifts every later value onto the wrong parameter. The
                // final 1 or 0 tells the procedure whether to update an existing row (isEdit true)
                // or insert a new one.
                DbInstance.ExecuteNonQuery("spCRM_EmployeeCoEditAdd", new object[] { 
                        model.TypeID, 
                        model.InDate,
                        model.Nation,
                        model.Blood,
                        model.Graduate,
                        model.Speciality,
                        model.GraduateDate,
                        model.MostXueLi,
                        model.Degree,
                        model.IsParty,
                        model.FlType,
                        model.FlRank,
                        model.CpRank,
                        model.DutyRank,
                        model.ResidenceRank,
                        model.ResidenceAddress,
                        model.IdentityNum,
                        model.Marry,
                        model.ChildBirthday,
                        model.Address,
                        model.PostCode,
                        model.QqMsn,
                        model.ParentAddress,
                        model.ParentPostCode,
                        model.InstancyLink,
                        model.InstancyLinkTel,
                        model.InstancyRelation,
                        model.WorkExperience.Length,
                        model.WorkExperience,
                        model.EduExperience.Length,
                        model.EduExperience,
                        model.TranExperience.Length,
                        model.TranExperience,
                        model.FimalExperience.Length,
                        model.FimalExperience,
                        model.InRecordExperience.Length,
                        model.InRecordExperience,
                        model.IsBorn,
                        isEdit ? 1 : 0});

              
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 编辑员工的基本信息
        /// 与EmployeeEdit 区别:EmployeeEdit操作的表为CRM_Employee，此处操作的表为CRM_Employee和CRM_EmployeeEx,刚之前错误信息发生后存储过程的很多sql语句都操作的employee表
        /// 存储过程兼容性程度差，判断条件用到系统默认创建的员工，如果系统不小心被人删除，可能导致系统操作失败，建议所有逻辑放到代码中实现。
        /// 存在于spCRM_EmployeeEdit中的代码（是否登录帐号用户判断、下属单位联系人的编辑及登录权限）到实际使用中可放入其他数据接口实现更为合理。
        /// </summary>
        /// <param name="model"></param>
        public void UpdateEmloyee(string CurrentTypeID, EmployeeExtInfo model)
        {
            try
            {
                // Positional values are matched in order to the parameters of spCRM_EmployeeEdit,
                // the same procedure that EmployeeEdit calls by name. The list mirrors that named
                // order exactly, so the acting user's id appears first and again after
                // LeaderTypeID. The procedure's RETURN value is not read here, so its outcome code
                // is lost to the caller.
                DbInstance.ExecuteNonQuery("spCRM_EmployeeEdit", new object[] { 
                        CurrentTypeID,
                        model.TypeID,
                        model.SerialNumber,
                        model.Name,
                        model.Gender,
                        model.isService,
                        model.ServiceClassification3,
                        model.CoCommodityTypeID,
                        model.Birthday,
                        model.Style,
                        model.Duty,
                        model.Telephone,
                        model.Fax,
                        model.MobilePhone,
                        model.Email,
                        model.Description,
                        model.Department,
                        model.Field1,
                        model.Field2,
                        model.Field3,
                        model.Field4,
                        model.Field5,
                        model.Field6,
                        model.Field7,
                        model.Field8,
                        model.Field9,
                        model.Field10,
                        model.Field11,
                        model.Field12,
                        model.Field13,
                        model.Field14,
                        model.Field15,
                        model.Field16,
                        model.Field17,
                        model.Field18,
                        model.Field19,
                        model.Field20,
                        model.Field21,
                        model.Field22,
                        model.Field23,
                        model.Field24,
                        model.Field25,
                        model.IsSL,
                        model.LeaderTypeID,
                        CurrentTypeID,
                        model.WeiXiNumber});
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 编辑员工流程岗位
        /// </summary>
        /// <param name="postTypeIds"></param>
        /// <param name="emmployeeTypeId"></param>
        public void UpdateEmployeeWorkFllowPost(List<string> postTypeIds, string emmployeeTypeId)
        {
            try
            {
                // The post ids are packed into one XML string, so the procedure gets the whole set
                // in a single parameter. For example, ["P1","P2"] becomes <Root><Post TypeId="P1"
                // /><Post TypeId="P2" /></Root>. An empty list sends <Root></Root>.
                StringBuilder sb = new StringBuilder();
                sb.Append("<Root>");
                foreach (string postTypeId in postTypeIds)
                {
                    // Each id is written into the attribute exactly as given, with no XML escaping
                    // applied by this code. A null list throws when the loop starts.
                    sb.AppendFormat("<Post TypeId=\"{0}\" />", postTypeId);
                }
                sb.Append("</Root>");

                // spCRM_UpdateEmployeeWorkFllowPost receives the employee id and the XML list. How
                // existing posts not in the list are treated is decided inside the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateEmployeeWorkFllowPost"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, emmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@PostTypeIDXML", DbType.String, sb.ToString());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询是否存在同名员工
        /// </summary>
        /// <param name="employeeName">员工姓名</param>
        /// <returns>（true/false)</returns>
        public bool IsExists(string typeId, string employeeName)
        {
            try
            {
                // Duplicate-name check. With a blank typeId, any row with that name counts, which
                // suits creating a new employee. With a typeId, that employee's own row is left
                // out, so saving an unchanged name during an edit is not flagged. Only rows whose
                // EmployeeObjectStyle is 'Employee' count, and inactive employees count too.
                string strCmd = string.Format(@"SELECT 1 FROM CRM_Employee WHERE Name =@empName AND  EmployeeObjectStyle='Employee' {0}", string.IsNullOrWhiteSpace(typeId) ? string.Empty : "AND TypeID <>@typeId");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCmd))
                {
                    // @typeId is bound even when the exclusion clause was left out of the text. It
                    // is then an unused parameter of the batch.
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@empName", DbType.String, employeeName);
                    using (IDataReader reader = DbInstance.ExecuteReader(dbCommand))
                    {
                        // Read() returns true as soon as one row exists. The reader is disposed
                        // without fetching more, so the number of duplicates does not matter.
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询系统中员工编号是否存在
        /// </summary>
        /// <param name="serialNumber">员工编号</param>
        /// <returns>（true/false）</returns>
        public bool SerialNumberIsExists(string serialNumber, string typeID)
        {
            try
            {
                // Only active employees (IsActive = 1) are checked. A serial number held only by
                // an inactive employee can therefore be given out again. IsExists, by contrast,
                // ignores IsActive.
                string strCmd = "SELECT [ID] FROM CRM_Employee WHERE [IsActive] = 1 AND [SerialNumber] = @SerialNumber ";
                // The TypeID exclusion is added only when an id is given, and the parameter below
                // is bound under the same condition. The SQL text and the parameter set must stay
                // matched.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    strCmd += " and [TypeID]<>@TypeID";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCmd))
                {
                    DbInstance.AddInParameter(dbCommand, "SerialNumber", DbType.String, serialNumber);
                    if (!string.IsNullOrWhiteSpace(typeID))
                    {
                        DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID);
                    }
                    // The result is true when at least one other active employee already holds the
                    // serial number.
                    using (IDataReader reader = DbInstance.ExecuteReader(dbCommand))
                    {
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 启用停用登录
        /// </summary>
        /// <param name="typeId"></param>
        public void UpdateStartOrStopUse(string typeId)
        {
            try
            {
                // Flips the login lock for one employee in two steps: read the current
                // IsLockLogin, then write its opposite.
                int islockLogin;
                string selectSql = "SELECT IsLockLogin FROM CRM_Loginuser WHERE InnerObjectTypeID=@typeId";
                DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectSql);
                DbInstance.AddInParameter(selectCommand, "@typeId", DbType.String, typeId);
                // ExecuteScalar returns null when the employee has no login row, and
                // Convert.ToInt32(null) gives 0. The code then tries to write 1, but the UPDATE
                // matches nothing, so the call silently does nothing.
                islockLogin = Convert.ToInt32(DbInstance.ExecuteScalar(selectCommand));

                string strSql = "UPDATE CRM_Loginuser SET IsLockLogin = @islockLogin WHERE InnerObjectTypeID =@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                // Any positive value counts as locked. For example, 1 or 2 becomes 0, while 0
                // becomes 1.
                if (islockLogin > 0)
                {
                    islockLogin = 0;
                    DbInstance.AddInParameter(dbCommand, "@islockLogin", DbType.Int32, islockLogin);
                }
                else
                {
                    islockLogin = 1;
                    DbInstance.AddInParameter(dbCommand, "@islockLogin", DbType.Int32, islockLogin);
                }

                // The update is its own command, separate from the read above. The value written
                // is based on the state read a moment earlier.
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 员工状态为在职
        /// </summary>
        /// <param name="typeId"></param>
        public void UpdateToActive(string typeId)
        {
            try
            {
                // Marks the employee active and clears OutDate in one statement. Reactivating
                // someone therefore also erases their recorded leaving date.
                string strSql = "UPDATE CRM_Employee SET [IsActive] = 1,OutDate = NULL WHERE [TypeID] = @typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 员工状态为离职
        /// </summary>
        /// <param name="typeId"></param>
        public void UpdateToDimission(string typeId)
        {
            try
            {
                // Leaving is handled by spCRM_UpdateToDimission. It is not the mirror of
                // UpdateToActive's inline UPDATE, because whatever else the procedure changes
                // stays inside it.
                DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateToDimission");
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 获得员工id的loginId
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public int SelectLoginId(string typeId)
        {
            try
            {
                string strSql = "SELECT id FROM [crm_loginuser] WHERE [innerObjectTypeId]=@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                // Returns the id of the first login row, or 0 when the employee has no login.
                // Callers cannot tell "no login" apart from a login whose id is 0.
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["id"]) : 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 根据typeId删除员工信息
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId)
        {
            try
            {
                // Deletion is delegated entirely to spCRM_DeleteEmployee. Attachments and batch
                // relations have separate methods in this class: DeleteByAttachInfo and
                // DeleteBatchRelation.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_DeleteEmployee"))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 批量删除入口：删除员工的相关信息
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteBatchRelation(string typeId)
        {
            try
            {
                // The values go to spCRM_CoObjectBatchDelRelation by position: the object kind
                // 'Employee', the employee id and the fixed value 3, in that order.
                DbInstance.ExecuteNonQuery("spCRM_CoObjectBatchDelRelation", new object[] { "Employee", typeId, 3 });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 根据附件的操作对象删除相应附件信息
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteByAttachInfo(string typeId)
        {
            try
            {

                // Deletes only the upload rows registered against an Employee object with this
                // TypeID. Attachments of other object kinds that share the same id string are left
                // alone.
                string strSql = "DELETE FROM CRM_UploadFile WHERE [CoObject] = 'Employee' AND [CoObjectTypeID]  = @typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(dbCommand); //删除员工对应附件
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 判断员工是否有往来单位
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsHaveInterunit(string typeId)
        {
            try
            {
                // Any CRM_Interunit row created by this employee makes the result true. Every
                // matching ID is fetched just to count them.
                string strSql = @"SELECT ID  FROM [CRM_Interunit] WHERE [CreatorTypeID]=@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                // The null check guards the table, and the result depends only on there being at
                // least one row.
                if (dt != null && dt.Rows.Count > 0) return true;
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 判断员工是否有销售任务
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsHaveSaleTask(string typeId)
        {
            try
            {
                // Same test as IsHaveInterunit but against CRM_SalesTask. Any sales task created
                // by the employee makes the result true.
                string strSql = @"SELECT ID  FROM [CRM_SalesTask] WHERE [CreatorTypeID]=@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                if (dt != null && dt.Rows.Count > 0) return true;
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 根据员工Typeid查找对应的职务
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetDutyTypeId(string typeId)
        {
            try
            {
                // Lists the duty links for one employee. Because this is a left join, a link whose
                // duty row no longer exists still comes back, with a null TypeID and Name.
                string strSql = @"select b.TypeID, b.Name from CRM_DutyCoEmployee a left join CRM_DutyTable b on a.DutyTypeID = b.TypeID where a.CoEmployeeTypeID=@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 交接待办
        /// </summary>
        /// <param name="sourceEmployeeID"></param>
        /// <param name="taskEmployeeID"></param>
        public void TransferTODO(string sourceEmployeeID, string taskEmployeeID)
        {
            try
            {
                // spCRM_HandOverToWorkFlow moves pending work from the source employee to the
                // destination employee. Both ids go through ReplaceSqlInjectChar and are then
                // bound as parameters.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_HandOverToWorkFlow"))
                {
                    DbInstance.AddInParameter(dbCommand, "@SourceEmployeeTypeId", DbType.String, sourceEmployeeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@DestEmployeeTypeId", DbType.String, taskEmployeeID.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询员工帐户
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dep"></param>
        /// <returns></returns>
        public DataTable SelectLoginUser(string name, string dep)
        {
            try
            {
                // Returns active employees whose Department contains dep anywhere in it, via LIKE
                // '%'+@dep+'%', and excludes the TypeID '0000000000'. The left join keeps
                // employees with no login, and their ID comes back null. A null dep makes the LIKE
                // pattern null, so no rows match.
                string strSql = @"select b.ID ,name  from crm_employee a left join CRM_LoginUser b  on a.TypeID=b.InnerObjectTypeID  where a.TypeID<>'0000000000' and a.isActive =1 and a.department like '%'+@dep+'%' ";
                // The name filter is added only when name is not exactly "". A null name is not
                // equal to "", so the clause is added with a null value and no rows match.
                if (name != "")
                {
                    strSql += " and a.name like '%'+@name+'%'";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    if (name != "")
                    {
                        DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    }
                    DbInstance.AddInParameter(dbCommand, "dep", DbType.String, dep);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询选择员工用词员工
        /// </summary>
        /// <param name="filter">查询过滤器</param>
        ///<param name="isManagePage">是否是管理页面调用改方法</param>
        /// <returns></returns>
        public DataTable SelectEmployeeListForCommonSelect(EmployeeSearchFilter2 filter, bool isManagePage = false)
        {
            try
            {
                // Leading spaces are removed before the keyword goes through ReplaceSqlInjectChar.
                // Trailing spaces are kept, and the cleaned keyword is written back into the
                // filter.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.TrimStart().ReplaceSqlInjectChar();
                }

                //构建排除项
                List<string> excludeList = string.IsNullOrWhiteSpace(filter.ExcludeIds) ? new List<string>() : filter.ExcludeIds.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries).ToList();
                // The exclusion list starts from ExcludeIds and drops empty entries. The admin id
                // is added unless IncludeAdmin is set, and the current user unless Includeself is
                // set. For example, "a,,b", with both flags false and CurrentUserID "a", gives a,
                // b, the admin id and a, which Distinct turns into "a,b,<admin id>". An empty list
                // becomes null instead of "".
                if (!filter.IncludeAdmin)
                {
                    excludeList.Add(ConstDefined.AdminTypeID);                    
                }
                if (!filter.Includeself)
                {
                    excludeList.Add(filter.CurrentUserID);
                }
                if (excludeList.Count>0)
                {
                    filter.ExcludeIds = string.Join(",",excludeList.Distinct());
                }
                else
                {
                    filter.ExcludeIds = null;
                }       
                // A blank DepartmentID is replaced with "001" before the call. The new value is
                // written back into the filter.
                if (string.IsNullOrWhiteSpace(filter.DepartmentID))
                {
                    filter.DepartmentID = "001";
                }
                // As in SelectEmployees, the year sent to the procedure comes from the current
                // clock through ChinaDateTime.
                ChinaDateTime date = new ChinaDateTime(DateTime.Now);
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeList_ForCommonSelect"))
                {
                    DbInstance.AddInParameter(cmd, "Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "DepartmentID", DbType.String, filter.DepartmentID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "CurrentUserTypeId", DbType.String, filter.CurrentUserID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "EmployeeClassID", DbType.Int32, filter.EmployeeClassID);
                    // A null CommonPersonalGroupType is sent as "". Otherwise its ToString text is
                    // cleaned and sent.
                    DbInstance.AddInParameter(cmd, "CommonPersonalGroupType", DbType.String, filter.CommonPersonalGroupType.HasValue ? filter.CommonPersonalGroupType.ToString().ReplaceSqlInjectChar() : "");
                    DbInstance.AddInParameter(cmd, "CommonPersonalGroupID", DbType.Int32, filter.CommonPersonalGroupID);
                    DbInstance.AddInParameter(cmd, "OnlyHasCheckRight", DbType.Boolean, filter.OnlyHasCheckRight);
                    DbInstance.AddInParameter(cmd, "CheckRightTypeStr", DbType.String, filter.CheckRightTypeStr.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "OnlyOperator", DbType.Boolean, filter.OnlyOperator);
                    DbInstance.AddInParameter(cmd, "OnlyActive", DbType.Boolean, filter.OnlyActive);
                    DbInstance.AddInParameter(cmd, "ExcludeIds", DbType.String, filter.ExcludeIds.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "MyTaskExaminee", DbType.Boolean, filter.MyTaskExaminee);
                    DbInstance.AddInParameter(cmd, "SortField", DbType.String, filter.SortField.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "isManagePage", DbType.Boolean, isManagePage);
                    DbInstance.AddInParameter(cmd, "Pinyin", DbType.String, filter.Pinyin);
                    DbInstance.AddInParameter(cmd, "ISSLYear", DbType.Int32, date.Year);
                    // When OnlyShowInnerEmployee is unset, true is sent. A caller must set it to
                    // false to include other employees.
                    DbInstance.AddInParameter(cmd, "OnlyShowInnerEmployee", DbType.Boolean, filter.OnlyShowInnerEmployee.HasValue ? filter.OnlyShowInnerEmployee.Value : true);
                    // The TotalCount output is declared with size 0; for a fixed-width Int32 the
                    // provider works out the length itself.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total is written into filter.TotalCount, and the page is the return
                    // value. So the filter object carries results back to the caller as well as
                    // inputs in.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询员工
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataTable SelectEmployee(string TypeID)
        {
            // Despite the single-row name, this returns every employee whose LeaderTypeID equals
            // the given id, that is, the direct reports. It uses no joins. An id that leads no one
            // gives an empty table.
            string strSql = @"select a.ID,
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
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "typeID", DbType.String, TypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 更换上级领导
        /// </summary>
        /// <param name="masterType"></param>
        /// <param name="employeeTypeIDlist"></param>
        public void UpdateLeader(string masterType, List<string> employeeTypeIDlist)
        {
            // The first statement takes masterType off everyone who now reports to them, setting
            // LeaderTypeID to ''. Each listed employee then gets masterType as leader. The order
            // matters: an employee who already reported and is still in the list ends up
            // reassigned, while one not in the list is left with ''. An empty list runs only the
            // clearing statement.
            string strSql = "update crm_employee set leaderTypeID='' where leaderTypeID=@masterType ";
            try
            {
                for (int i = 0; i < employeeTypeIDlist.Count; i++)
                {
                    // One UPDATE is added per employee, with a numbered parameter. For example,
                    // two ids add updates on @typeID0 and @typeID1, all in the same batch.
                    strSql = strSql + "update crm_employee set leaderTypeID=@mastertype where TypeID=@typeID" + i.ToString() + " ";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "mastertype", DbType.String, masterType);
                    for (int i = 0; i < employeeTypeIDlist.Count; i++)
                    {
                        // employeeTypeIDlist[i] is bound to the @typeID parameter with the same
                        // index i used when the statement text was built. Both loops must run over
                        // the same list.
                        DbInstance.AddInParameter(dbCommand, "typeID" + i.ToString(), DbType.String, employeeTypeIDlist[i]);
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询下属数量
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public string SelectEmployeeCount(string TypeID)
        {
            // COUNT always returns exactly one row, so reading Rows[0][0] below cannot fail for
            // lack of a row. The count is returned as text, for example "3".
            string strSql = "select count(0) from Crm_employee where leaderTypeID=@typeId ";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "typeID", DbType.String, TypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows[0][0].ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 查询登录帐户
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public DataTable SelectLoginUser(string typeID)
        {
            // Returns every unlocked login (IsLockLogin = 0) except the given employee's own
            // login. The only column is the linked employee id, InnerObjectTypeID.
            string strSql = @"select   InnerObjectTypeID   from  CRM_LoginUser  where  InnerObjectTypeID<>@EmployeeTypeID and  IsLockLogin=0";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, typeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 根据员工TypeID查询手机号码
        /// </summary>
        /// <param name="TypID">员工TypeId</param>
        /// <returns>员工手机号，可能为空串</returns>
        public string SelectEmployeeMobilePhone(string TypID)
        {
            try
            {
                // Reads the mobile number of one employee. A missing employee and a null
                // MobilePhone both give "", because the empty table and DBNull.ToString each lead
                // to an empty string.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select [MobilePhone] from CRM_Employee where TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, TypID);                    
                    DataTable dt= DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    if (dt.Rows.Count > 0)
                    {
                        // Spaces are trimmed from both ends of the stored number before it is
                        // returned.
                        return dt.Rows[0]["MobilePhone"].ToString().Trim();                        
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }
    


        /// <summary>
        /// 查询员工总数量
        /// </summary>
        /// <returns></returns>
        public int SelectEployeeTotal()
        {
            try
            {
                // Counts every row in the table, with no filter on IsActive or
                // EmployeeObjectStyle, so inactive and non-Employee rows are included.
                string strSql = @"select count(*) from Crm_employee";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // COUNT(*) always yields a number, so Convert.ToInt32 always has a value to
                    // convert.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 设置MobileLanded
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="isLanded"></param>
        public void UpdateMobileSet(string typeId, bool isLanded)
        {
            try
            {
                // Sets the MobileLanded flag on the employee's login row. An employee with no
                // login matches zero rows, and the call still succeeds.
                string strSql = "UPDATE CRM_Loginuser SET MobileLanded = @MobileLanded WHERE InnerObjectTypeID =@typeId";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                DbInstance.AddInParameter(dbCommand, "@MobileLanded", DbType.Boolean, isLanded);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 获得员工的类型列表
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <returns></returns>
        public DataTable GetEmployeeStyle(string CurrentTypeID)
        {
            // Returns the id and name of each employee style that dbo.FunCRM_GetEmployeeViewStyle
            // lists for the given user. The filtering is done entirely by that database function.
            string strSql = @"SELECT  id,name FROM [CRM_EmployeeStyle] WHERE ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@typeID))";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeID", DbType.String, CurrentTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 更改员工的类型
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="styleId"></param>
        public void UpdateEmployeeType(string typeId, string styleId)
        {
            try
            {
                // Sets the styleId column for the employee with the given TypeID. An unknown
                // TypeID updates nothing and raises no error.
                string strSql = "UPDATE CRM_Employee SET [styleId] = @styleId WHERE [TypeID] = @typeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@styleId", DbType.String, styleId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message, null);
            }
        }
    }
}
