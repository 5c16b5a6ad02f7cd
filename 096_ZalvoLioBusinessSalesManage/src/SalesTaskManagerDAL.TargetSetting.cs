/*
 * Reads and writes sales-task data: which employees assist a task, a task's detail row, tasks
 * found by subject, deleting a task with its dependent rows, and listing and inserting sales
 * targets. Each method builds one command on the shared DbInstance, as SQL text or a stored
 * procedure, binds parameters, runs it, and returns the first result table or nothing. Every
 * method uses the same three catch clauses: CrmCustomException passes through unchanged, while
 * database and other failures are logged with a localized prefix and rethrown as ProgramException.
 * InsertSalesTarget alone assembles its SQL in a loop, and its first row must be written before
 * the rest because later rows refer to the key the first row produces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售任务
    /// </summary>
    public partial class SalesTaskManagerDAL : CrmDalBase
    {
        #region 销售任务关联人员
        /// <summary>
        /// 保存销售任务关联的参与人员
        /// </summary>
        public void InsertSalesTaskRelationEmployee(string salesTaskTypeId, string assistorTypeID)
        {
            // Errors from building or running the command are sorted by the catch clauses below;
            // nothing is retried.
            try
            {
                // The IF NOT EXISTS guard makes the call repeatable: a second call with the same
                // task and assistor pair inserts nothing, so the pair is stored at most once by
                // this path.
                string strSql = @"IF NOT EXISTS(SELECT 1 FROM CRM_SalesAssistor WHERE CoSalesTypeID=@SalesTaskTypeID AND AssistorTypeID=@AssistorTypeID)
                                    INSERT INTO CRM_SalesAssistor(CoSalesTypeID,AssistorTypeID)VALUES(@SalesTaskTypeID,@AssistorTypeID)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID", DbType.String, assistorTypeID.ReplaceSqlInjectChar());
                    // The affected-row count is discarded, so a caller cannot tell whether the
                    // pair was new or already present.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original exception and its stack trace. This clause must
                // come before the Exception clause, which would otherwise catch custom exceptions
                // and wrap them.
                throw;
            }
            catch (DbException ex)
            {
                // The log line holds the localized data-access prefix, then the full exception
                // text, which includes the stack trace.
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only ex.Message reaches the caller through ProgramException; the rest of the
                // original detail is kept only in the log line written just above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any failure that is neither a custom nor a database exception ends here and is
                // logged under the unknown-error prefix before being wrapped the same way.
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 读取销售任务关联的参与人员
        /// </summary>
        public DataTable SelectSalesTaskAssistor(string salesTaskTypeId)
        {
            try
            {
                // The INNER JOIN drops any assistor link whose employee row no longer exists, so
                // the result lists only assistors with a name. A task with no links returns an
                // empty table with the columns TypeId and Name.
                string strSql = @"SELECT a.AssistorTypeID AS TypeId, b.Name FROM  CRM_Employee b  INNER JOIN  CRM_SalesAssistor a  ON  b.TypeID = a.AssistorTypeID WHERE a.CoSalesTypeID = @TypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    // A single SELECT produces exactly one result table, so Tables[0] is that
                    // result.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除销售任务关联的参与人员
        /// </summary>
        public void DeleteSalesTaskRelationEmployee(string salesTaskTypeId, string employeeTypeId)
        {
            try
            {
                // Removes one task-to-assistor pair only; if the pair does not exist, the
                // statement deletes nothing and no error is raised.
                string strSql = @"DELETE  FROM CRM_SalesAssistor WHERE CoSalesTypeID = @SalesTaskTypeId AND AssistorTypeID=@AssistorTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeId", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID", DbType.String, employeeTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除销售任务关联的参与人员
        /// </summary>
        public void DeleteSalesTaskRelationEmployee(string salesTaskTypeId)
        {
            try
            {
                // This overload clears every assistor linked to the task, whatever the employee.
                // DeleteSalesTask runs the same delete inside its own batch.
                string strSql = @"DELETE  FROM CRM_SalesAssistor WHERE CoSalesTypeID=@SalesTaskTypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeId", DbType.String, salesTaskTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        /// <summary>
        /// 查询销售任务明细
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskDetail(string salesTaskTypeId)
        {
            try
            {
                // The LEFT JOINs keep the task row even when the modifier, contact, sales register
                // or replacement record is missing. ISNULL turns those missing values into '' or
                // '0' rather than NULL. Field1 is matched to a contact by name within the same
                // interunit, so if several contacts share that name, the task comes back once per
                // match. Field2 is matched to a sales register by TypeID, and AssistorName is
                // produced by the fn_GetCobjectUser function.
                string strSql = @"SELECT a.*,ISNULL(h.[TypeID],'') AS [LinkManTypeID],
					    isnull(h.[OfficePhone],'') AS [LinkManOfficePhone],isnull(h.[MobilePhone],'') AS [LinkManMobilePhone],isnull(h.[OfficeEmail],'') AS [LinkManOfficeEmail],ISNULL(i.[Sum],'0') AS [SalesRegisterSum],ISNULL(i.[PayMoney],'0') AS [SalesRegisterPayMoney],ISNULL(i.[ArMoney],'0') AS [SalesRegisterArMoney]
                        ,dbo.fn_GetCobjectUser(a.typeid,'SalesTask','Assistor') as AssistorName,a.ModifyTypeID,ed.name as ModifyName,rm.Name AS ReplacementName
                        ,a.MobilePhone AS Field4,a.OfficePhone AS Field3,a.Job AS Field5 --这样写为了将就实体赋值（很多地方用到了这个实体，字段名又不一样）
					    FROM vwCRM_SaleTaskDetail AS a
                        LEFT JOIN CRM_EMPLOYEE AS ed ON a.ModifyTypeID=ed.TypeID
					    LEFT JOIN [CRM_LinkMan] AS h ON a.[Field1] = h.[Name] AND a.[InterunitTypeID] = h.[InterunitTypeID]
					    LEFT JOIN [CRM_SalesRegister] AS i ON a.[Field2] = i.[TypeID]
                        LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
					    WHERE a.[TypeID]=@TypeID";

                // The result is usually one row for the given TypeID, or an empty table when no
                // task has that id.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据输入标题模糊查询销售任务
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskSuggestBoxData(string subject)
        {
            try
            {
                // The subject is matched as a substring: with subject "plan", titles like "Q3 plan
                // review" match, and an empty subject matches every task. The status join needs
                // both the status ID and the task's style to agree; when no status matches, Coef
                // comes back as -1 and the other status columns as NULL. The same
                // duplicate-contact-name rule as in SelectSalesTaskDetail can repeat a task row
                // here.
                string strSql = @"SELECT r.VirtualProfit,r.qty,a.*,r.StyleName,b.[Name] AS [CreatorName],ISNULL(e.[Name],'') AS [ExcutorName],
					    ISNULL(f.[Name],'') AS [Assistor1Name],ISNULL(g.[Name],'') AS [Assistor2Name],ISNULL(h.[TypeID],'') AS [LinkManTypeID],
					    c.[Name] AS [InterunitName],c.[TypeID] AS [InterunitTypeID],ISNULL(d.[Coef],-1) AS [Coef],d.[Bonus],d.[CoSalesTaskStyleTypeID],d.[Description] AS [StatusName],
					    isnull(h.[OfficePhone],'') AS [LinkManOfficePhone],isnull(h.[MobilePhone],'') AS [LinkManMobilePhone],isnull(h.[OfficeEmail],'') AS [LinkManOfficeEmail],ISNULL(i.[Sum],'0') AS [SalesRegisterSum],ISNULL(i.[PayMoney],'0') AS [SalesRegisterPayMoney],ISNULL(i.[ArMoney],'0') AS [SalesRegisterArMoney],
                        ISNULL(o.Name,'') AS StyleName,ISNULL(p.Name,'') AS Classification1Name,ISNULL(q.Name,'') AS DepartmentName
					    FROM [CRM_SalesTask] AS a
					    LEFT JOIN [CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
					    LEFT JOIN [CRM_Interunit] AS c ON a.[InterunitTypeID] = c.[TypeID]
					    LEFT JOIN [CRM_SalesStatus] AS d ON a.[StatusID] = d.[ID] AND d.[CoSalesTaskStyleTypeID]=a.[Style]
					    LEFT JOIN [CRM_Employee] AS e ON a.[ExcutorTypeID] = e.[TypeID]
					    LEFT JOIN [CRM_Employee] AS f ON a.[Assistor1TypeID] = f.[TypeID]
					    LEFT JOIN [CRM_Employee] AS g ON a.[Assistor2TypeID] = g.[TypeID]
					    LEFT JOIN [CRM_LinkMan] AS h ON a.[Field1] = h.[Name] AND c.[TypeID] = h.[InterunitTypeID]
					    LEFT JOIN [CRM_SalesRegister] AS i ON a.[Field2] = i.[TypeID]
                        LEFT JOIN [CRM_SalesTaskStyle] AS o ON a.Style = o.TypeID
                        LEFT JOIN [CRM_SalesTaskClassification1] AS p ON a.Classification1 = p.ID
                        LEFT JOIN [CRM_Department] AS q ON a.Department = q.TypeID
                        LEFT JOIN vwCRM_SaleTaskDetail AS R ON R.TYPEID=A.TYPEID
					    WHERE a.[Subject] like '%'+@subject+'%'";

                // The result is the first table, holding every matching task with its joined
                // names; when nothing matches, it is an empty table.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "subject", DbType.String, subject.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void DeleteSalesTask(string typeId)
        {
            try
            {
                // One batch removes the task and the rows keyed to it in its related tables, then
                // messages whose Source equals @source. The custom-table link rows are matched
                // with the literal 'SaleTask' in the SQL text, not with @source. Deleting a task
                // that has no related rows simply affects nothing in those tables.
                string strSql = @"DELETE FROM CRM_CustomTableCoObject WHERE CoObject = 'SaleTask' And CoObjectTypeID = @TypeID;
                                DELETE FROM [CRM_SalesTask] WHERE [TypeID] = @TypeID;
                                DELETE FROM [CRM_SalesTaskDetail] WHERE [SalesTaskTypeID] = @TypeID;
                                DELETE FROM [CRM_SaleTaskRecord] WHERE [CoSaleTaskTypeID] = @TypeID;
                                DELETE FROM  CRM_SalesAssistor where CoSalesTypeID = @TypeID;
                                DELETE CRM_SalesTaskPostile WHERE SalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskCommerce WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskComplete WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskDemand WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskGeneral WHERE CoSalesTaskTypeID = @TypeID
                                DELETE FROM CRM_Message WHERE SourceTypeID=@TypeID And Source=@source--删除消息
                                DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@TypeID and Source=@source--删除消息
                            ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // Every statement in the batch reads this same @TypeID, so the task row and
                    // its dependents are matched by one key value.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    // @source is the enum name of MessageSourceType.SaleTask. It must match how
                    // messages for sales tasks are stored.
                    DbInstance.AddInParameter(dbCommand, "@source", DbType.String, MessageSourceType.SaleTask.ToString());
                    // No result set is expected, and the count of deleted rows is not used.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region 销售目标设定
        public DataTable SelectSalesTargetList(SalesTargetFilter filter)
        {
            try
            {
                // Picks the procedure from filter.t: when t equals "4", spCRM_SalesTaskTargetList
                // runs; any other value, including null, selects spCRM_SalesTaskPlanList. For
                // example, t = "1" lists plans.
                string storedProc=string.Empty;
                if (filter.t == "4")
                {
                    storedProc = "spCRM_SalesTaskTargetList";
                }
                else
                {
                    storedProc = "spCRM_SalesTaskPlanList";
                }
                // The procedure name chosen above becomes the command text, and the parameters
                // bound below are the same for both procedures.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storedProc))
                {
                    DbInstance.AddInParameter(dbCommand, "@year", DbType.Int32, filter.Year);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvTaskStyle", DbType.String, filter.TaskStyle);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // A null CheckState or SignState is sent as an empty string. A set value is
                    // first converted to its database string through the matching DBMap class.
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, filter.CheckState == null ? string.Empty : CheckStateTypeDBMap.ToDBString((CheckStateType)filter.CheckState));
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, filter.SignState == null ? string.Empty : SignStateTypeDBMap.ToDBString((SignStateType)filter.SignState));
                    // t is passed to the procedure as well as being used to choose it above.
                    DbInstance.AddInParameter(dbCommand, "@t", DbType.String, filter.t);
                    DbInstance.AddInParameter(dbCommand, "pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pagesize", DbType.Int32, filter.PageSize);
                    // TotalCount is an output parameter; the size 4 is the byte width of an Int32.
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);

                    DataTable dtResult = new DataTable();
                    // The output value is read only after ExecuteDataSet has consumed the whole
                    // result, because output parameters are filled once the results have been
                    // read.
                    dtResult = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is written back into the caller's filter object, so paging code
                    // reads it from the filter after the call. If the procedure leaves the output
                    // as DBNull, TotalCount becomes 0.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount") != DBNull.Value ? DbInstance.GetParameterValue(dbCommand, "@TotalCount") : 0);
                    return dtResult;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Takes the same filter and parameters as SelectSalesTargetList but always runs
        /// spCRM_SalesTaskPlanAdjustList. Here t does not choose the procedure; it is only passed
        /// along.
        /// </summary>
        public DataTable SelectSalesTargetAdjustList(SalesTargetFilter filter)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskPlanAdjustList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@year", DbType.Int32, filter.Year);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvTaskStyle", DbType.String, filter.TaskStyle);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, filter.CheckState == null ? string.Empty : CheckStateTypeDBMap.ToDBString((CheckStateType)filter.CheckState));
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, filter.SignState == null ? string.Empty : SignStateTypeDBMap.ToDBString((SignStateType)filter.SignState));
                    DbInstance.AddInParameter(dbCommand, "@t", DbType.String, filter.t);
                    DbInstance.AddInParameter(dbCommand, "pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pagesize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);

                    DataTable dtResult = new DataTable();
                    dtResult = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // As in SelectSalesTargetList, the total row count is returned through
                    // filter.TotalCount, and DBNull is read as 0.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount") != DBNull.Value ? DbInstance.GetParameterValue(dbCommand, "@TotalCount") : 0);
                    return dtResult;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Inserts every target in one SQL batch. The first element becomes the parent row: it gets
        /// a generated key, and each later element is stored as its child. The returned table has
        /// one row and one column holding that parent key.
        /// </summary>
        public DataTable InsertSalesTarget(List<SalesTargetInfo> salesTarget, int flag)
        {
            try
            {
                // Row i refers to parameters named with suffix i, for example @Subject2 for the
                // third element. The parameter loop further down must therefore walk the same list
                // in the same order.
                var strSql = new StringBuilder();
                for (int i = 0; i < salesTarget.Count; i++)
                {
                    // With an empty list no row is emitted and the batch holds only the final
                    // SELECT. That SELECT refers to an undeclared variable, so the server rejects
                    // it and the call ends in ProgramException.
                    if (i == 0)
                    {
                        // The variables are declared once at the start because T-SQL does not
                        // allow a variable to be declared twice in one batch.
                        strSql.Append("Declare @typeId varchar(30);");
                        strSql.Append("Declare @parentTypeId varchar(30);");
                        strSql.Append("Declare @chvTempTypeID varchar(30);");
                        strSql.Append("Declare @numTempTypeNumber NUMERIC(10,0);");
                        // The parent row is inserted with an empty TypeId and ParentTypeID; these
                        // are filled in right afterward from its identity value.
                        strSql.AppendFormat(@"INSERT INTO CRM_SalesTarget ([CreatorTypeID],[Flag],[Nian],[Ji],[Yue],[Zhou],[Subject],[Lowtarget],[Target],[HighTarget],[StartDate],[EndDate],TypeId,IsLog,CheckState,SignState,ParentTypeID,CreateDate,userTypeId)VALUES
                                                                        (@CreatorTypeID{0},@Flag{0},@Nian{0},@Ji{0},@Yue{0},@Zhou{0},@Subject{0},@Lowtarget{0},@Target{0},@HighTarget{0},@StartDate{0},@EndDate{0},'',0,@CheckStateType,@SignStateType,'',@CreateDate{0},@UseTypeID{0});", i);
                        // @@identity is read right after the insert, so it holds the parent row's
                        // id column.
                        strSql.Append("set @numTempTypeNumber = @@identity;");
                        // STR pads the number to ten characters with leading spaces, and REPLACE
                        // turns those spaces into zeros. For example, identity 123 becomes '
                        // 123' and then '0000000123'.
                        strSql.Append("SELECT @chvTempTypeID = REPLACE(STR(@numTempTypeNumber),CHAR(32),0);");
                        // The padded key becomes both the parent's typeid and its targettypeId.
                        strSql.Append("UPDATE CRM_SalesTarget set typeid=@chvTempTypeID,targettypeId = @chvTempTypeID where id=@numTempTypeNumber;");
                    }
                    else
                    {
                        // Each child row records the parent key in ParentTypeID and keeps the
                        // empty TypeId it was inserted with; it is found through its parent.
                        strSql.AppendFormat(@" INSERT INTO CRM_SalesTarget ( [CreatorTypeID],[Flag],[Nian],[Ji],[Yue],[Zhou],[Subject],[Lowtarget],[Target],[HighTarget],[StartDate],[EndDate],TypeId,IsLog,CheckState,SignState,ParentTypeID,CreateDate,userTypeid)VALUES
                                                                        (@CreatorTypeID{0},@Flag{0},@Nian{0},@Ji{0},@Yue{0},@Zhou{0},@Subject{0},@Lowtarget{0},@Target{0},@HighTarget{0},@StartDate{0},@EndDate{0},'',0,@CheckStateType,@SignStateType,@chvTempTypeID,@CreateDate{0},@UseTypeID{0});", i);
                        // This update runs after every child insert and sets targettypeId on all
                        // rows under the parent, so by the end of the batch every child carries
                        // the parent key.
                        strSql.Append("UPDATE CRM_SalesTarget set targettypeId=@chvTempTypeID where ParentTypeID=@chvTempTypeID;");
                    }                 
                }
                // This final SELECT is the batch's only result set, and it becomes the returned
                // table.
                strSql.Append("SELECT @chvTempTypeID");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql.ToString()))
                {
                    // Every target inserted in this call gets the same starting states, Add and
                    // Draft, through these two shared parameters.
                    DbInstance.AddInParameter(dbCommand, "CheckStateType", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.Add));
                    DbInstance.AddInParameter(dbCommand, "SignStateType", DbType.String, SignStateTypeDBMap.ToDBString(SignStateType.Draft));
                    // Binds the suffixed parameters in list order so each suffix lines up with the
                    // SQL fragment emitted for the same index.
                    for (int i = 0; i < salesTarget.Count; i++)
                    {
                        SalesTargetInfo info = salesTarget[i];
                        DbInstance.AddInParameter(dbCommand, "CreatorTypeID" + i, DbType.String,info.CreatorTypeID);
                        DbInstance.AddInParameter(dbCommand, "Flag" + i, DbType.Int32, info.Flag);
                        DbInstance.AddInParameter(dbCommand, "Nian" + i, DbType.Int32, info.Nian);
                        DbInstance.AddInParameter(dbCommand, "Ji" + i, DbType.Int32, info.Ji);
                        DbInstance.AddInParameter(dbCommand, "Yue" + i, DbType.Int32, info.Yue);
                        DbInstance.AddInParameter(dbCommand, "Zhou" + i, DbType.Int32, info.Zhou);
                        // Only Subject is passed through ReplaceSqlInjectChar; the other values
                        // are bound as they are.
                        DbInstance.AddInParameter(dbCommand, "Subject" + i, DbType.String, info.Subject.ReplaceSqlInjectChar());
                        DbInstance.AddInParameter(dbCommand, "Lowtarget" + i, DbType.Decimal, info.Lowtarget);
                        DbInstance.AddInParameter(dbCommand, "Target" + i, DbType.Decimal, info.Target);
                        DbInstance.AddInParameter(dbCommand, "HighTarget" + i, DbType.Decimal, info.HighTarget);
                        DbInstance.AddInParameter(dbCommand, "StartDate" + i, DbType.DateTime, info.StartDate);
                        DbInstance.AddInParameter(dbCommand, "EndDate" + i, DbType.DateTime, info.EndDate);
                        DbInstance.AddInParameter(dbCommand, "CreateDate" + i, DbType.DateTime, info.CreateDate);
                        DbInstance.AddInParameter(dbCommand, "UseTypeID" + i, DbType.String, info.UseTypeID);
                    }
                    // Tables[0] is the one-row result of the final SELECT, holding the parent's
                    // padded key.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
