/*
 * Reads and writes the CRM interunit hand-over data through the Enterprise Library database object
 * `DbInstance` inherited from `CrmDalBase`. `Transfer` sends one hand-over request to a stored
 * procedure. The request carries the selected interunits, the option flags, the target people and
 * departments and an optional creation-date window. `SelectTransferHistory`, `HasTransfer` and
 * `SelectMoveLog` read back the move log, either for one interunit or as a paged, filtered search.
 * `EnabledUser` reports which extra user and department fields the interunit's style template
 * shows on its add form. Each method builds and disposes its own command, shares no state beyond
 * `DbInstance`, and maps failures to `ProgramException` through the same catch chain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 机构交接数据访问
    /// </summary>
    public class InterunitTransferManageDAL : CrmDalBase
    {
        /// <summary>
        /// 移交机构
        /// </summary>
        /// <param name="typeIds">机构编号集合</param>
        /// <param name="cfg">移交参数配置</param>
        public void Transfer(string usertypeid, List<string> typeIds, InterunitHandOverParameterInfo cfg)
        {
            try
            {
                // All hand-over work happens inside `spCRM_InterunitHandOver`; this method only
                // maps arguments to procedure parameters and runs it once.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitHandOver"))
                {
                    // The ids travel as one comma-joined string, e.g. `["A1","B2"]` becomes
                    // `"A1,B2"`. An empty list sends an empty string. A null list makes
                    // `string.Join` throw, which the generic catch below logs and wraps.
                    DbInstance.AddInParameter(cmd, "@chvTypeIDList", DbType.String, string.Join(",", typeIds));
                    // Each `IsHandOver` flag from `cfg` is bound as a Boolean despite the `chv`
                    // prefix; the procedure decides what each flag selects.
                    DbInstance.AddInParameter(cmd, "@chvIsSelectActivity", DbType.Boolean, cfg.IsHandOverActivity);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSchedule", DbType.Boolean, cfg.IsHandOverSchedule);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSalesTask", DbType.Boolean, cfg.IsHandOverSalesTask);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectLinkMan", DbType.Boolean, cfg.IsHandOverLinkMan);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSalesRegister", DbType.Boolean, cfg.IsHandOverSalesRegister);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectFee", DbType.Boolean, cfg.IsHandOverFee);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectNotepaper", DbType.Boolean, cfg.IsHandOverNotepaper);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectService", DbType.Boolean, cfg.IsHandOverService);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectContract", DbType.Boolean, cfg.IsHandOverContract);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectPrice", DbType.Boolean, cfg.IsHandOverPrice);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectBusinessActivity", DbType.Boolean, cfg.IsHandOverBusinessActivity);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectUploadfile", DbType.Boolean, cfg.IsHandOverUploadfile);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectArticle", DbType.Boolean, cfg.IsHandOverArticle);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectReport", DbType.Boolean, cfg.IsHandOverReport);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectMyTask", DbType.Boolean, cfg.IsHandOverMyTask);
                    DbInstance.AddInParameter(cmd, "@chvIsSelectGather", DbType.Boolean, cfg.IsHandOverGather);
                    // The five department ids and their five range values are all bound as
                    // strings, taken from `cfg` unchanged; a null `cfg` fails here with a
                    // `NullReferenceException` and ends as a `ProgramException`.
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment", DbType.String, cfg.HandOverDepartment);
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment1", DbType.String, cfg.HandOverDepartment1);
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment2", DbType.String, cfg.HandOverDepartment2);
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment3", DbType.String, cfg.HandOverDepartment3);
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment4", DbType.String, cfg.HandOverDepartment4);
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange", DbType.String, cfg.HandOverDepartmentRange);
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange1", DbType.String, cfg.HandOverDepartmentRange1);
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange2", DbType.String, cfg.HandOverDepartmentRange2);
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange3", DbType.String, cfg.HandOverDepartmentRange3);
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange4", DbType.String, cfg.HandOverDepartmentRange4);
                    DbInstance.AddInParameter(cmd, "@chvComment", DbType.String, cfg.Comment);
                    // These target ids name who receives the interunit, whereas `usertypeid` below
                    // is bound separately as the operating employee.
                    DbInstance.AddInParameter(cmd, "@chvTargetEmployeeTypeID", DbType.String, cfg.TargetEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@TargetManagerTypeID", DbType.String, cfg.TargetManagerTypeID);
                    DbInstance.AddInParameter(cmd, "@TargetUserTypeID1", DbType.String, cfg.TargetUserTypeID1);
                    DbInstance.AddInParameter(cmd, "@TargetUserTypeID2", DbType.String, cfg.TargetUserTypeID2);

                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);

                    // `dt` is reused for both bounds; each `TryParse` overwrites it before it is
                    // read, so the start value cannot leak into the end parameter.
                    DateTime dt;
                    // A date text that does not parse, including null or empty, is sent as a null
                    // DateTime, so an absent bound becomes a database null rather than an
                    // exception.
                    if (DateTime.TryParse(cfg.StartCreateDate, out dt))
                        DbInstance.AddInParameter(cmd, "@StartCreateDate", DbType.DateTime, dt);
                    else
                        DbInstance.AddInParameter(cmd, "@StartCreateDate", DbType.DateTime, null);

                    if (DateTime.TryParse(cfg.EndCreateDate, out dt))
                        DbInstance.AddInParameter(cmd, "@EndCreateDate", DbType.DateTime, dt);
                    else
                        DbInstance.AddInParameter(cmd, "@EndCreateDate", DbType.DateTime, null);
                    // No result set or output value is read; success is simply the absence of an
                    // exception.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // `CrmCustomException` is rethrown untouched with its stack trace. This catch must
                // stay first, or the generic `Exception` catch would log it and replace it with a
                // `ProgramException`.
                throw;
            }
            catch (DbException dbCrmEx)
            {
                // Database failures are logged with the data-access message and the full
                // exception, then rethrown as a `ProgramException` that keeps only the original
                // message text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbCrmEx));
                throw new ProgramException(dbCrmEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null argument, is logged under the unknown-error
                // message and likewise wrapped.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the move log of one interunit as a table, oldest entry first, with employee and
        /// department ids already resolved to names.
        /// </summary>
        public DataTable SelectTransferHistory(string interunit)
        {
            try
            {
                // Every join is a LEFT JOIN, so a log row survives even when a referenced employee
                // or department no longer exists. The first six name columns fall back through
                // `ISNULL` to an empty string or a placeholder text; the user and department 1–4
                // columns come back as DBNull when unmatched. Unlike `HasTransfer`, rows are
                // selected by `CoObjectTypeID` alone, without a `CoObject` condition.
                const string Sql = @"SELECT  a.[MoveDateTime] ,
                                        a.[Comment] ,
                                        ISNULL(b.[Name], '') AS OldMasterName ,
                                        ISNULL(c.[Name], '') AS NewMasterName ,
                                        ISNULL(d.[Name], '职员名空') AS MoveOperatorName,
                                        ISNULL(e.[Name], '') AS OldDepName ,
                                        ISNULL(f.[Name], '') AS NewDepName,

                                        u1.name as OldUser1Name,
	                                    u11.name as NewUser1Name,
	                                    u2.name as OldUser2Name,
	                                    u22.name as NewUser2Name,
	                                    d1.Name AS OldDepartment1Name,
	                                    d11.Name AS NewDepartment1Name,
	                                    d2.Name AS OldDepartment2Name,
	                                    d22.Name AS NewDepartment2Name,
	                                    d3.Name AS OldDepartment3Name,
	                                    d33.Name AS NewDepartment3Name,
	                                    d4.Name AS OldDepartment4Name,
	                                    d44.Name AS NewDepartment4Name

                                FROM    CRM_InterunitSaleTaskMoveLog AS a
                                        LEFT JOIN CRM_Employee AS b ON a.[OldMasterTypeID] = b.[TypeID]
                                        LEFT JOIN CRM_Employee AS c ON a.[NewMasterTypeID] = c.[TypeID]
                                        LEFT JOIN CRM_Employee AS d ON a.[MoveOperator] = d.[TypeID]
                                        LEFT JOIN CRM_Department AS e ON a.[OldDepartmentTypeID] = e.[TypeID]
                                        LEFT JOIN CRM_Department AS f ON a.[NewDepartmentTypeID] = f.[TypeID]

                                        Left join CRM_Employee u1 on a.OldUserTypeID1 = u1.typeId
	                                    Left join CRM_Employee u11 on a.NewUserTypeID1 = u11.typeId
	                                    Left join CRM_Employee u2 on a.OldUserTypeID2 = u2.typeId
	                                    Left join CRM_Employee u22 on a.NewUserTypeID2 = u22.typeId
	                                    LEFT JOIN CRM_Department AS d1 ON a.OldDepartment1 = d1.typeId
                                        LEFT JOIN CRM_Department AS d11 ON a.NewDepartment1 = d11.typeId
	                                    LEFT JOIN CRM_Department AS d2 ON a.OldDepartment2 = d2.typeId
                                        LEFT JOIN CRM_Department AS d22 ON a.NewDepartment2 = d22.typeId
	                                    LEFT JOIN CRM_Department AS d3 ON a.OldDepartment3 = d3.typeId
                                        LEFT JOIN CRM_Department AS d33 ON a.NewDepartment3 = d33.typeId
	                                    LEFT JOIN CRM_Department AS d4 ON a.OldDepartment4 = d4.typeId
                                        LEFT JOIN CRM_Department AS d44 ON a.NewDepartment4 = d44.typeId

                                WHERE   a.[CoObjectTypeID] = @CoObjectTypeID
                                ORDER BY [MoveDateTime]";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    // The value is bound as a parameter rather than concatenated into the SQL
                    // text.
                    DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, interunit);
                    // Only the first result set is used; an interunit with no log still yields an
                    // empty table with all columns.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as `Transfer`: custom exceptions pass through, others are
                // logged and wrapped.
                throw;
            }
            catch (DbException dbCrmEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbCrmEx));
                throw new ProgramException(dbCrmEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 指定机构编号是否有移交记录
        /// </summary>
        /// <param name="interunit">机构编号</param>
        /// <returns>True-表示有移交记录；False表示没有移交记录</returns>
        public bool HasTransfer(string interunit)
        {
            try
            {
                // `COUNT(*)` always yields one row, restricted here to log entries whose
                // `CoObject` is `'Interunit'`.
                const string Sql = "SELECT COUNT(*) AS HandOverLog FROM CRM_InterunitSaleTaskMoveLog WHERE CoObjectTypeID = @CoObjectTypeID AND CoObject = 'Interunit'";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, interunit);
                    object handOverCount = DbInstance.ExecuteScalar(cmd);
                    // The null check guards the scalar before conversion; a count of 3 returns
                    // true, a count of 0 returns false.
                    return handOverCount != null && Convert.ToInt32(handOverCount) > 0;
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the other methods, so callers only ever see
                // `CrmCustomException` or `ProgramException`.
                throw;
            }
            catch (DbException dbCrmEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbCrmEx));
                throw new ProgramException(dbCrmEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询转移日志
        /// </summary>
        public DataTable SelectMoveLog(InterunitSearchFilter filter, string employeeTypeId)
        {
            try
            {
                DataTable dataTable;

                // One paged search over the move log; the procedure returns one page of rows and
                // reports the total match count through an output parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitMoveLog"))
                {
                    // Only the keyword and creator-name texts pass through
                    // `StringExt.ReplaceSqlInjectChar`; the other filter strings are bound
                    // unchanged.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);

                    // Unlike `Transfer`, the date bounds are passed straight from `filter` without
                    // parsing.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);

                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);

                    // The column the keyword applies to is sent under the `@intClass` name, as a
                    // string.
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, filter.KeywordsColumnName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);

                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CreatorName));//创建人
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, employeeTypeId);//操作员编号

                    DbInstance.AddInParameter(cmd, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(cmd, "@sortOrder", DbType.String, filter.SortOrder);

                    DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
                    DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
                    DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);

                    //管辖区域1~4
                    DbInstance.AddInParameter(cmd, "@Region1", DbType.Int32, filter.Region1);
                    // The four region values are the only filter members bound as Int32.
                    DbInstance.AddInParameter(cmd, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(cmd, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(cmd, "@Region4", DbType.Int32, filter.Region4);
                    //人员和部门
                    DbInstance.AddInParameter(cmd, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(cmd, "@UserTypeID1", DbType.String, filter.UserTypeID1);
                    DbInstance.AddInParameter(cmd, "@UserTypeID2", DbType.String, filter.UserTypeID2);
                    DbInstance.AddInParameter(cmd, "@Department1", DbType.String, filter.Department1);
                    DbInstance.AddInParameter(cmd, "@Department2", DbType.String, filter.Department2);
                    DbInstance.AddInParameter(cmd, "@Department3", DbType.String, filter.Department3);
                    DbInstance.AddInParameter(cmd, "@Department4", DbType.String, filter.Department4);
                    //移交方式
                    DbInstance.AddInParameter(cmd, "@MoveTypeID", DbType.String, filter.MoveTypeID);

                    // Output parameter of size 4 (an Int32) that the procedure fills with the
                    // number of matching rows across all pages.
                    DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 4);
                    // Page number and page size come from `filter`; which page numbering the
                    // procedure expects is not set here.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, filter.PageSize);

                    // `ExecuteDataSet` reads every result set to the end, which ADO.NET requires
                    // before output parameters carry their values.
                    dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The total is written back into the caller's `filter` object, so callers read
                    // the page from the return value and the count from `filter.TotalCount`. A
                    // null output value becomes 0.
                    filter.TotalCount = DbInstance.GetParameterValue(cmd, "totalCount") == null
                        ? 0
                        : (int)DbInstance.GetParameterValue(cmd, "totalCount");
                }

                // Returned outside the `using` block; the `DataTable` stays valid after the
                // command is disposed.
                return dataTable;
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the other methods.
                throw;
            }
            catch (DbException dbCrmEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbCrmEx));
                throw new ProgramException(dbCrmEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets six flags telling whether the add form of this interunit's style template shows
        /// user 1–2 and department 1–4. The caller receives them through `out` parameters instead
        /// of a return value.
        /// </summary>
        public void EnabledUser(string typeid, out bool user1, out bool user2, out bool dept1, out bool dept2, out bool dept3, out bool dept4)
        {
            try
            {
                // All six `out` values are cleared first, because C# requires them assigned before
                // the method returns. A flag stays false unless a matching row is read below.
                user1 = false;
                user2 = false;
                dept1 = false;
                dept2 = false;
                dept3 = false;
                dept4 = false;

                // The batch first resolves the template id of the interunit's style into
                // `@Template`. If no interunit has this `TypeID`, `@Template` stays NULL,
                // `CoTempletID = NULL` matches nothing, and every flag remains false. The `IN`
                // list limits rows to the six tags handled below.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"
                    
                    DECLARE @Template INT;
                    SELECT  @Template = b.UsetempletID
                    FROM    dbo.CRM_Interunit AS a
                            INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                                      AND a.TypeID = @TypeID;

                    SELECT  TagObjectName
                    FROM    dbo.CRM_ConstDefineCusSetting
                    WHERE   CoObject = 'interunit'
                            AND CoTempletID = @Template
                            AND isShowInAdd = 1
                            AND TagObjectName IN(
			                    'TAG_INTERUNIT_USERTYPEID1',
			                    'TAG_INTERUNIT_USERTYPEID2',
			                    'TAG_INTERUNIT_DEPARTMENT1',
			                    'TAG_INTERUNIT_DEPARTMENT2',
			                    'TAG_INTERUNIT_DEPARTMENT3',
			                    'TAG_INTERUNIT_DEPARTMENT4'
                            )
                "))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, typeid);
                    // The `using` covers the whole `while` loop, so the reader closes after the
                    // last row or on an exception.
                    using (IDataReader reader = DbInstance.ExecuteReader(cmd))
                    while (reader.Read())
                    {
                        // Each returned tag switches on exactly one flag. Duplicate rows set the
                        // same flag again, and the switch has no default, so an unexpected tag is
                        // ignored.
                        switch (reader["TagObjectName"].ToString())
                        {
                            case "TAG_INTERUNIT_USERTYPEID1":
                                user1 = true;
                                break;
                            case "TAG_INTERUNIT_USERTYPEID2":
                                user2 = true;
                                break;
                            case "TAG_INTERUNIT_DEPARTMENT1":
                                dept1 = true;
                                break;
                            case "TAG_INTERUNIT_DEPARTMENT2":
                                dept2 = true;
                                break;
                            case "TAG_INTERUNIT_DEPARTMENT3":
                                dept3 = true;
                                break;
                            case "TAG_INTERUNIT_DEPARTMENT4":
                                dept4 = true;
                                break;
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the other methods; when it throws, the cleared `out` values
                // are not seen by the caller.
                throw;
            }
            catch (DbException dbCrmEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, dbCrmEx));
                // The database exception's message is kept, its type and stack are replaced by
                // `ProgramException`.
                throw new ProgramException(dbCrmEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors, such as a failing `ToString` on a null column value, end
                // here.
                throw new ProgramException(ex.Message);
            }
        }
    }
}
