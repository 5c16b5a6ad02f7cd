/*
 * Data access for service records, each method running one SQL batch or stored procedure through
 * the inherited DbInstance. It reads the field layout configured for a service template, stamps a
 * service's processing state, and runs the quality, statistics, drill-down and list queries from a
 * ServiceFilter. It also lists the service styles a user may see and inserts a new service from a
 * ServiceInfo. Each method builds a DbCommand, binds its parameters, executes, and reshapes the
 * result into a DataSet, a DataTable, an out count or an id written back onto the model. All of
 * them share one error pattern that logs through the inherited Logger and converts low-level
 * failures into ProgramException.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System.IO;
namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 服务DAL
    /// </summary>
    public partial class ServiceManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询自定义字段数据方案 08/05/19
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList(int template)
        {
            // The try wraps building the command as well as running it, so a failure anywhere,
            // including binding, ends up in the catch chain below.
            try
            {
                #region sql
                // The batch returns three result sets. A result set is not produced by the DECLARE
                // or by the SELECT that assigns @FormID, so Tables[0] holds system fields ordered
                // by isDetail then SortOrder. Tables[1] holds non-system template fields ordered
                // by SortOrder. Tables[2] holds custom fields, flagged IsDynamic = 1. @FormID
                // comes from the default Service template, not from @CoTempletID. If no default
                // template exists, @FormID stays NULL, ConfigType = NULL matches nothing, and the
                // third table comes back empty. In the ELSE branch the third table carries an
                // extra leading ID column, so readers should use column names rather than
                // positions.
                string sql = @"
                                 DECLARE @FormID INT
                                SELECT TOP 1
                                        @FormID = FormID
                                FROM    CRM_ConstDefineCusSetting
                                WHERE   CoObject = 'Service'
                                        AND CoTempletID = (SELECT TOP 1 a.TempletID from CRM_SystemTemplet a WHERE a.CobjectType='Service' AND isDefault = 1);
                                
                                SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData,
                                      ShowType,
                                      0 AS IsDynamic,
                                      FormID,
                                      ID as RowID,
                                      CoTempletID as TemplateID
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'Service' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1
                                AND CoTempletID=@CoTempletID 
                                AND TagObjectName NOT IN('TAG_Service_Style','TAG_Service_ServiceKowner','TAG_Service_ProductAll','TAG_Service_ServiceFeeAll')
                                AND ShowType not in(30,34) 
                                ORDER BY isDetail, SortOrder ASC ;

                                SELECT TagObjectName,
                                       TagObjectValue,
                                       CoTableField,
                                       isSysData,
                                       ShowType,
                                       0 AS IsDynamic,
                                       FormID,
                                       ID as RowID,
                                       CoTempletID as TemplateID
                                FROM    dbo.CRM_ConstDefineCusSetting 
                                WHERE   CoObject = 'Service'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                        AND CoTempletID=@CoTempletID
                                        AND TagObjectName NOT IN('TAG_Service_Style','TAG_Service_ServiceKowner','TAG_Service_ProductAll','TAG_Service_ServiceFeeAll')
                                       AND ShowType not in(30,34) 
                                ORDER BY SortOrder ASC;

                               --自定义
                                IF EXISTS ( SELECT TOP 1
                                                    1
                                            FROM    CRM_ServiceExtendSetting
                                            WHERE   ServiceTypeID = @CoTempletID ) --有说明配置了自定义字段，直接读取用户配置的，没有的话就读取默认模板的
                                    BEGIN
                                        SELECT  b.Name as  TagObjectName,
                                                b.DisplayName AS TagObjectValue,
                                                b.Name AS CoTableField,
                                                0 AS isSysData,
                                                b.ShowType,
                                                1 AS IsDynamic,
                                                b.ConfigType as FormID,
                                                b.ID as RowID,
                                                b.CoTempletID as TemplateID
                                        FROM    dbo.CRM_ServiceExtendSetting a
                                        INNER JOIN dbo.CRM_CustomFieldConfig b ON b.Name = a.ConName AND a.ServiceTypeID = @CoTempletID
                                        WHERE   b.ConfigType = @FormID
                                                AND b.isDel = 0
                                                AND a.isShowInAdd = 1
                                                AND b.isDetail = 0
                                                AND ShowType not in(30,34,105) 
                                    END
                                ELSE 
                                    BEGIN
                                        SELECT  ID ,
                                                Name as  TagObjectName,
                                                DisplayName AS TagObjectValue,
                                                Name AS CoTableField,
                                                0 AS isSysData,
                                                ShowType,
                                                1 AS IsDynamic,
                                                ConfigType as FormID,
                                                ID as RowID,
                                                CoTempletID as TemplateID
                                        FROM    CRM_CustomFieldConfig
                                        WHERE   ConfigType = @FormID
                                                AND isdel = 0
                                                AND isShowInAdd = 1
                                                AND isDetail = 0
                                                AND ShowType not in(30,34,105) 
                                    END
                                
                                
                        ";
                #endregion

                // The command is disposed by the using block once the DataSet has been filled,
                // because ExecuteDataSet reads all rows before returning.
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Only @CoTempletID is bound. @FormID is a local variable declared inside the
                    // batch itself, so it needs no parameter.
                    this.DbInstance.AddInParameter(dbCommand, "@CoTempletID", DbType.Int32, template);


                    // The template number selects both the template rows and, through
                    // CRM_ServiceExtendSetting.ServiceTypeID, which branch of the custom-field
                    // query runs. Per-template settings win whenever at least one row exists for
                    // that template; otherwise every non-deleted config row for the form is used.
                    return this.DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions already in the application's own type pass through unchanged. This
                // clause must stay ahead of the System.Exception clause, or those exceptions would
                // be logged again and re-wrapped.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the localized data-access text followed by the
                // full exception, stack trace included.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                // Only the message is carried into ProgramException, so the original exception
                // object and stack survive only in the log entry written on the line above.
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                // Any other failure is logged under the unknown-error text. A null filter or
                // model, or a missing result table or row, all land here and are rethrown as
                // ProgramException.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新服务状态 IsOk
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="isOk"></param>
        public void UpdateServiceState(string typeID, bool isOk)
        {
            // The method returns nothing. If no row has the given TypeID, the update affects zero
            // rows and completes without any error.
            try
            {
                #region sql
                // Every row with this TypeID is updated. Both date columns are overwritten on each
                // call, whatever value is passed for isOk.
                string sql = @"update CRM_ServiceManage set IsOk=@IsOk,HandleDate=@HandleDate,ResponseDate=@ResponseDate where TypeID=@TypeID";
                #endregion
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@IsOk", DbType.Boolean, isOk);
                    // DateTime.Today is midnight on the local date. A call at 14:30 therefore
                    // stores that date at 00:00 as HandleDate.
                    this.DbInstance.AddInParameter(dbCommand, "@HandleDate", DbType.DateTime, DateTime.Today);
                    // DateTime.Now keeps the time of day, so the same call at 14:30 stores 14:30
                    // as ResponseDate.
                    this.DbInstance.AddInParameter(dbCommand, "@ResponseDate", DbType.DateTime, DateTime.Now);
                    this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeID);
                    // The affected-row count returned by ExecuteNonQuery is discarded, so callers
                    // cannot tell whether any service matched.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询服务的质量分布
        /// </summary>
        /// <param name="userTypeId">登陆用户的员工类别编号</param>
        /// <param name="filter">服务过滤器</param>
        /// <returns></returns>
        public DataSet SelectQuality(string userTypeId, ServiceFilter filter)
        {
            try
            {
                // The procedure's result sets are returned as they come, so callers read the
                // quality breakdown directly from the DataSet.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceQuality"))
                {
                    // A null, empty or whitespace-only keyword is sent as an empty string. Any
                    // other keyword is first passed through ReplaceSqlInjectChar. Reading
                    // filter.Key on a null filter throws here, and that exception is converted by
                    // the general catch.
                    this.DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@chvPriceType", DbType.String, filter.FeeType);
                    this.DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    this.DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    this.DbInstance.AddInParameter(dbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    this.DbInstance.AddInParameter(dbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    this.DbInstance.AddInParameter(dbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    this.DbInstance.AddInParameter(dbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    this.DbInstance.AddInParameter(dbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    this.DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    this.DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    this.DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    this.DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    // The employee type id of the logged-in user is also passed through
                    // ReplaceSqlInjectChar before binding.
                    this.DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    // @quality carries filter.Quality as an integer, narrowing the set the
                    // procedure groups.
                    this.DbInstance.AddInParameter(dbCommand, "@quality", DbType.Int32, filter.Quality);
                    this.DbInstance.AddInParameter(dbCommand, "ProductStyle", DbType.String, filter.ProductStyle);
                    // Returns the whole DataSet rather than one table, unlike the paged methods
                    // below.
                    return this.DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 服务分析页面的列表数据
        /// </summary>
        /// <param name="userTypeId">登陆用户的员工类别编号</param>
        /// <param name="filter">服务过滤器</param>
        /// <param name="pageIndex">索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="RowCount">返回总记录数</param>
        /// <param name="isTotal">计算当前总记录数</param>
        /// <returns></returns>
        public DataTable GetServiceStatistics(string userTypeId, ServiceFilter filter, int pageIndex, int pageSize, out int RowCount, bool isTotal)
        {
            try
            {
                // Binds the same filter fields as SelectQuality, plus interunit style and paging,
                // for the analysis list page.
                using (DbCommand DbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Statistics"))
                {
                    this.DbInstance.AddInParameter(DbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(DbCommand, "@chvPriceType", DbType.String, filter.FeeType);
                    this.DbInstance.AddInParameter(DbCommand, "@chvStyle", DbType.String, filter.Style);
                    this.DbInstance.AddInParameter(DbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    this.DbInstance.AddInParameter(DbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);

                    // The sort order is fixed at 5 for this page, so the filter's SortField is not
                    // used here.
                    this.DbInstance.AddInParameter(DbCommand, "@chvSortOrder", DbType.Int32, 5);

                    this.DbInstance.AddInParameter(DbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    this.DbInstance.AddInParameter(DbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(DbCommand, "@chvInterunitStyle", DbType.String, filter.InterunitStyle);
                    this.DbInstance.AddInParameter(DbCommand, "@chvDepartment", DbType.String, filter.Department);


                    // @PageIndex and @PageSize are sent as given. Any check on their range happens
                    // inside the procedure, not in this method.
                    this.DbInstance.AddInParameter(DbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(DbCommand, "@PageSize", DbType.Int32, pageSize);
                    // The boolean isTotal is bound as an Int32 parameter for the procedure's
                    // total-count switch.
                    this.DbInstance.AddInParameter(DbCommand, "@isTotal", DbType.Int32, isTotal);
                    // The procedure must return at least two result sets: the page of rows first,
                    // then the total count.
                    DataSet resultDs = this.DbInstance.ExecuteDataSet(DbCommand);
                    // RowCount is read as the first cell of the second table, converted to text
                    // and parsed. A missing table or row, or a cell that is not an integer,
                    // throws, and the general catch converts that to ProgramException.
                    RowCount = int.Parse(resultDs.Tables[1].Rows[0][0].ToString());

                    // Only the page rows are returned. The count table is dropped once it has been
                    // read.
                    return resultDs.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 分析结果的钻油结果页面
        /// </summary>
        /// <param name="userTypeId">登陆用户的员工类别编号</param>
        /// <param name="filter">服务过滤器</param>
        /// <param name="type">类型</param>
        /// <param name="typeId">类型编号</param>
        /// <param name="pageIndex">索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="RowCount">返回总记录数</param>
        /// <returns></returns>
        public DataTable GetServiceListDetails(string userTypeId, ServiceFilter filter,string type,string typeId, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                // The default procedure serves every type other than the two named below,
                // including null and values that differ in case, since the switch compares strings
                // exactly.
                string proc = "spCRM_ServiceManageSearch_Analysis";
                // "Interunit" and "Excutor" each select a dedicated drill-down procedure. All
                // three procedures are given the identical parameter list built below.
                switch (type)
                {
                    case "Interunit":
                        proc = "spCRM_ServiceManageSearch_InterunitDetail";
                        break;
                    case "Excutor":
                        proc = "spCRM_ServiceManageSearch_ExcutorDetail";
                        break;
                }

                using (DbCommand DbCommand = this.DbInstance.GetStoredProcCommand(proc))
                {

                    this.DbInstance.AddInParameter(DbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(DbCommand, "@chvPriceType", DbType.String, filter.FeeType);
                    this.DbInstance.AddInParameter(DbCommand, "@chvStyle", DbType.String, filter.Style);
                    this.DbInstance.AddInParameter(DbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    this.DbInstance.AddInParameter(DbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);

                    this.DbInstance.AddInParameter(DbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    // typeId identifies the clicked group, for example one interunit or one
                    // executor, and is passed as @PageTypeID.
                    this.DbInstance.AddInParameter(DbCommand, "@PageTypeID", DbType.String, typeId);

                    // The sort order is fixed at 1 for drill-down pages.
                    this.DbInstance.AddInParameter(DbCommand, "@chvSortOrder ", DbType.Int32, 1);

                    this.DbInstance.AddInParameter(DbCommand, "@chvDepartment", DbType.String, filter.Department);
                    this.DbInstance.AddInParameter(DbCommand, "@ProductStyle", DbType.String, filter.ProductStyle);

                    this.DbInstance.AddInParameter(DbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(DbCommand, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(DbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(DbCommand, "@quality", DbType.Int32, filter.Quality);
                    // As in GetServiceStatistics, the first result set is the page of rows and the
                    // second holds the total count.
                    DataSet resultDs = this.DbInstance.ExecuteDataSet(DbCommand);
                    // The total comes from the first cell of Tables[1]. It is parsed from text, so
                    // a null cell would become an empty string and fail to parse.
                    RowCount = int.Parse(resultDs.Tables[1].Rows[0][0].ToString());

                    return resultDs.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 查询服务方案
        /// </summary>
        /// <param name="userTypeId">登陆用户的员工类别编号</param>
        /// <param name="isadmin">是否为系统管理员用</param>
        /// <returns></returns>
        public DataTable SelectServiceStyle(string userTypeId, bool isadmin)
        {
            try
            {
                String sql = String.Empty;

                // Administrators see every style. Other users see only the styles their data
                // rights cover.
                if (isadmin)
                {
                    // The TypeID '00001' row is excluded in both branches, and rows come back
                    // ordered by typeid.
                    sql = @"SELECT * FROM CRM_ServiceManageStyle WHERE TypeID <> '00001' ORDER BY typeid";
                }
                else
                {
                    // Rights match by prefix: a style matches when it starts with the granted
                    // righttypeid. A grant of '00002' covers '00002' and '0000200001'. If two
                    // grants both cover one style, the inner join returns that style once per
                    // grant.
                    sql = @"SELECT a.* FROM CRM_ServiceManageStyle a inner join  dbo.fn_getUserDataRight(@EmployeeTypeID,'service','style') b on left(a.TypeID,len(b.righttypeid))=b.righttypeid WHERE a.TypeID <> '00001'  ORDER BY a.typeid";
                }
                // The same command setup serves both SQL texts chosen above.
                using (DbCommand DbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is bound in both branches. In the administrator text it is
                    // unreferenced and has no effect.
                    this.DbInstance.AddInParameter(DbCommand, "@EmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    // Only the first table is returned, since each SQL text yields exactly one
                    // result set.
                    return this.DbInstance.ExecuteDataSet(DbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        ///  查询某个服务列表
        /// </summary>
        /// <param name="userTypeId">登陆用户的员工类别编号</param>
        /// <param name="filter">服务查询过滤条件</param>
        /// <param name="RecordCount">返回信息总记录数</param>
        /// <returns></returns>
        public DataTable SelectServiceList(string userTypeId, ServiceFilter filter, int pageIndex, int pageSize, out int RecordCount,int returnAll)
        {
            try
            {
                // These writers are filled from the filter's advanced conditions before the
                // command is built. Their text is then sent as the custom condition and dynamic
                // field list.
                StringWriter customCondition;
                StringWriter dynamicFields;
                // Both writers are out parameters, so they are assigned by this call before
                // ToString is used on them further down.
                GetMoreFilterStr(filter.AdvancedConditionList,out customCondition,out dynamicFields);
                using (DbCommand DbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceManageList"))
                {
                    this.DbInstance.AddInParameter(DbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(DbCommand, "@chvStyle", DbType.String, filter.Style);
                    this.DbInstance.AddInParameter(DbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    this.DbInstance.AddInParameter(DbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    this.DbInstance.AddInParameter(DbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    // Unlike the analysis methods, the employee type id is passed here as given.
                    this.DbInstance.AddInParameter(DbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    this.DbInstance.AddInParameter(DbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    this.DbInstance.AddInParameter(DbCommand, "@chvDepartment", DbType.String, filter.Department);
                    // The process state and fee type are bound as Int32 here, whereas the analysis
                    // procedures receive them as strings.
                    this.DbInstance.AddInParameter(DbCommand, "@nStatus", DbType.Int32, filter.ProcessState);
                    this.DbInstance.AddInParameter(DbCommand, "@FeeType", DbType.Int32, filter.FeeType);
                    // The caller's SortField is passed through here, unlike the fixed sort orders
                    // in the analysis methods.
                    this.DbInstance.AddInParameter(DbCommand, "@chvSortOrder ", DbType.String, filter.SortField);
                    // The condition text built from AdvancedConditionList is handed to the
                    // procedure as a single string.
                    this.DbInstance.AddInParameter(DbCommand, "@chvCustormCondition ", DbType.String, customCondition.ToString());
                    this.DbInstance.AddInParameter(DbCommand, "@DynamicFields ", DbType.String, dynamicFields.ToString());
                    this.DbInstance.AddInParameter(DbCommand, "@nPageNo", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(DbCommand, "@nPageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(DbCommand, "@quality", DbType.Int32, filter.Quality);
                    this.DbInstance.AddInParameter(DbCommand, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // returnAll is passed through untouched. Its meaning is decided inside the
                    // procedure.
                    this.DbInstance.AddInParameter(DbCommand, "@returnAll", DbType.Int32,returnAll);
                    // @isSelectOther is always 0 from this method.
                    this.DbInstance.AddInParameter(DbCommand, "@isSelectOther", DbType.Int32, 0);
                    // A null IsMySelf is treated as false.
                    this.DbInstance.AddInParameter(DbCommand, "@isMySelf", DbType.Boolean, filter.IsMySelf.HasValue ? filter.IsMySelf.Value : false);
                    // Only the first result set is read, because the total is carried on each row
                    // rather than in a separate table.
                    DataTable resultTable = this.DbInstance.ExecuteDataSet(DbCommand).Tables[0];
                    // The total is taken from the RecordCount column of the first row. An empty
                    // table yields 0. For example, page 3 of 45 matching rows still reports 45 in
                    // every returned row, so reading row 0 is enough.
                    RecordCount = resultTable != null && resultTable.Rows.Count > 0 && resultTable.Rows[0]["RecordCount"] != null ? Convert.ToInt32(resultTable.Rows[0]["RecordCount"]) : 0;
                    return resultTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public int InsertService(ServiceInfo service)
        {
            try
            {
                // The new service's id is generated by the procedure and comes back through the
                // output parameter declared below.
                using (DbCommand DbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceManageAdd"))
                {
                    this.DbInstance.AddInParameter(DbCommand, "@chvSubject", DbType.String, service.Subject);
                    this.DbInstance.AddInParameter(DbCommand, "@chvSerialNumber", DbType.String, service.SerialNumber);
                    this.DbInstance.AddInParameter(DbCommand, "@chvStyle", DbType.String, service.Style);
                    this.DbInstance.AddInParameter(DbCommand, "@chvInterunitTypeID", DbType.String, service.InterunitTypeID);
                    this.DbInstance.AddInParameter(DbCommand, "@chvLinkManTypeID", DbType.String, service.LinkManTypeID);
                    this.DbInstance.AddInParameter(DbCommand, "@chvLinkManPhone", DbType.String, service.LinkManPhone);
                    this.DbInstance.AddInParameter(DbCommand, "@chvLinkManMobilePhone", DbType.String, service.LinkManMobilePhone);
                    this.DbInstance.AddInParameter(DbCommand, "@chvLinkManDepartment", DbType.String, service.LinkManDepartment);
                    this.DbInstance.AddInParameter(DbCommand, "@chvWorkFlowID", DbType.String, service.WorkFlowID);
                    this.DbInstance.AddInParameter(DbCommand, "@chvDescription", DbType.String, service.Description);
                    this.DbInstance.AddInParameter(DbCommand, "@dtRequestDate", DbType.DateTime, service.RequestDate);
                    this.DbInstance.AddInParameter(DbCommand, "@chvNote", DbType.String, service.Note);
                    // Both assistor ids are always inserted as empty strings.
                    this.DbInstance.AddInParameter(DbCommand, "@chvAssistor1TypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(DbCommand, "@chvAssistor2TypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(DbCommand, "@chvExcutorTypeID", DbType.String, service.ExcutorTypeID);
                    // The creation time is taken from the local clock at insert time, not from the
                    // model.
                    this.DbInstance.AddInParameter(DbCommand, "@dtCreateDate", DbType.DateTime, DateTime.Now);
                    this.DbInstance.AddInParameter(DbCommand, "@chvCreatorTypeID", DbType.String, service.CreatorTypeID);
                    this.DbInstance.AddInParameter(DbCommand, "@chvDepartment", DbType.String, service.Department);
                    // The model's Classification1 value is the one stored as the service status.
                    this.DbInstance.AddInParameter(DbCommand, "@intServiceStatus", DbType.Int32, service.Classification1);
                    this.DbInstance.AddInParameter(DbCommand, "@Field1", DbType.String, service.Field1);
                    this.DbInstance.AddInParameter(DbCommand, "@Field2", DbType.String, service.Field2);
                    this.DbInstance.AddInParameter(DbCommand, "@Field3", DbType.String, service.Field3);
                    this.DbInstance.AddInParameter(DbCommand, "@Field4", DbType.String, service.Field4);
                    this.DbInstance.AddInParameter(DbCommand, "@Field5", DbType.String, service.Field5);

                    this.DbInstance.AddInParameter(DbCommand, "@Num1", DbType.Decimal, service.Num1);
                    this.DbInstance.AddInParameter(DbCommand, "@Num2", DbType.Decimal, service.Num2);
                    this.DbInstance.AddInParameter(DbCommand, "@Num3", DbType.Decimal, service.Num3);
                    this.DbInstance.AddInParameter(DbCommand, "@Num4", DbType.Decimal, service.Num4);
                    this.DbInstance.AddInParameter(DbCommand, "@Num5", DbType.Decimal, service.Num5);

                    this.DbInstance.AddInParameter(DbCommand, "@Date1", DbType.DateTime, service.Date1);
                    this.DbInstance.AddInParameter(DbCommand, "@Date2", DbType.DateTime, service.Date2);

                    this.DbInstance.AddInParameter(DbCommand, "@Combox1", DbType.Int32, service.Combox1);
                    this.DbInstance.AddInParameter(DbCommand, "@Combox2", DbType.Int32, service.Combox2);
                    this.DbInstance.AddInParameter(DbCommand, "@Advise", DbType.String, service.Advise);
                    this.DbInstance.AddInParameter(DbCommand, "@ServiceResult", DbType.String, service.ServiceResult);
                    // ResponseDate is bound with DbType.String.
                    this.DbInstance.AddInParameter(DbCommand, "@ResponseDate", DbType.String, service.ResponseDate);
                    this.DbInstance.AddInParameter(DbCommand, "@Quality", DbType.Int32, service.Quality);
                    this.DbInstance.AddInParameter(DbCommand, "@ReserveTime", DbType.DateTime, service.ReserveTime);
                    this.DbInstance.AddInParameter(DbCommand, "@QuestionClassification", DbType.String, service.QuestionClassification);
                    this.DbInstance.AddInParameter(DbCommand, "@Urgent", DbType.Int32, service.Urgent);
                    this.DbInstance.AddInParameter(DbCommand, "@TypeService", DbType.Int32, service.TypeService);
                    this.DbInstance.AddInParameter(DbCommand, "@InterunitAddress", DbType.String, service.InterunitAddress);
                    this.DbInstance.AddInParameter(DbCommand, "@templateID", DbType.Int32, service.templateID);
                    this.DbInstance.AddInParameter(DbCommand, "@RequestID", DbType.Int32, service.RequestID);

                    // The generated TypeID is an output string of at most 30 characters.
                    this.DbInstance.AddOutParameter(DbCommand, "@chvTypeID", DbType.String, 30);
                    // The procedure's RETURN value is captured under the name @return so it can be
                    // read back after execution.
                    this.DbInstance.AddParameter(DbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    // Output and return parameters are only filled once the procedure has run, so
                    // both are read after this call.
                    this.DbInstance.ExecuteNonQuery(DbCommand);
                    // Convert.ToInt32 turns a null return value into 0, so a missing RETURN is
                    // read as success.
                    int result = Convert.ToInt32(this.DbInstance.GetParameterValue(DbCommand, "@return"));
                    // Only a 0 result copies the generated id onto the model. That lets callers
                    // use service.TypeID straight away, for example for follow-up saves.
                    if (result == 0)
                    {
                        service.TypeID = this.DbInstance.GetParameterValue(DbCommand, "@chvTypeID").ToString();
                    }
                    else
                    {
                        // Any non-zero result clears TypeID, so an id left over from earlier use
                        // of the same object is not mistaken for the new record's id.
                        service.TypeID = string.Empty;
                    }
                    


                    // The raw result code is returned so callers can tell the procedure's failure
                    // codes apart; 0 means the insert succeeded.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
