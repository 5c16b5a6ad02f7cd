/*
 * Data-access methods for service-management reports and service-type form templates, all run
 * through the shared DbInstance. The statistics methods copy fields of a ServiceFilter into stored
 * procedure parameters and return the first result table. The paged ones also write the
 * procedure's @TotalCount output back into filter.TotalCount, so the caller reads the row total
 * from the filter after the call. The template methods read and delete template rows with SQL
 * text, and rebuild one template's field settings inside a transaction on a connection they open
 * themselves. Every method except SetServiceTemplateSetting shares one error pattern:
 * CrmCustomException passes through, and other errors are logged and rethrown as ProgramException
 * carrying only the message.
 */
using System;
using System.Linq;
using System.Text;

using System.Data.Common;
using System.Data;

using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL : ZalvoLio.Common.CrmDalBase
    {

        #region 员工工作量查询

        /// <summary>
        /// 服务管理工作量统计
        /// </summary>       
        /// <param name="userTypeId"></param>
        /// <param name="filter"></param>
        /// <param name="typeId"></param>
        /// <param name="sType"></param> 
        /// <returns></returns>
        public DataTable SelectServiceEmployeeStatisticsDetails(string userTypeId, ServiceFilter filter, string typeId, int sType)
        {
            try
            {
                // sType picks the procedure. 2 selects spCRM_ServiceEmployeeAgainCount, while 1
                // and any other value, such as 0 or 3, keep spCRM_ServiceEmployeeFirstCount as set
                // here, so an unexpected sType does not raise an error.
                var spname = "spCRM_ServiceEmployeeFirstCount";
                if (sType == 1)
                {
                    spname = "spCRM_ServiceEmployeeFirstCount";
                }
                else if (sType == 2)
                {
                    spname = "spCRM_ServiceEmployeeAgainCount";
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(spname))
                {
                    // filter must not be null, since it is first dereferenced here. A null, empty
                    // or whitespace-only Key is sent as an empty string, and any other key goes
                    // through ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);


                    // Create and request dates are passed as separate lower and upper pairs, bound
                    // exactly as they are in the filter, so how the bounds and any null limits are
                    // applied is decided inside the procedure.
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);

                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    // userTypeId comes from the caller rather than from the filter and is bound as
                    // a string.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);

                    // PageIndex and PageSize are only forwarded. Paging happens inside the
                    // procedure, which reports the full row count through @TotalCount.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // Size 4 matches the four bytes of an Int32.
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);



                    // Only the first result table is returned. The output parameter is read after
                    // ExecuteDataSet because its value is available only once the command has run.
                    // If the procedure returns no table, Tables[0] throws and the generic handler
                    // below wraps the error.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // If the procedure leaves @TotalCount unset, the value is DBNull and
                    // Convert.ToInt32 throws InvalidCastException, which is also wrapped below.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, so its type and stack trace
                // stay intact and it is not logged here.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the data-access text from UILang plus the full
                // exception. They are then replaced by a ProgramException holding only the
                // message, so the caller loses the original type and stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure, such as a missing result table or a null total, is logged
                // with the unknown-error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 服务管理工作量费用统计
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="filter"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectServiceEmployeeSumPriceStatisticsDetails(string userTypeId, ServiceFilter filter, string typeId)
        {
            try
            {
                // Fee totals use a narrower filter than the count query. Only fee type, the
                // create-date range, interunit, executor, employee type and typeId are bound. The
                // keyword, status, style, request dates, product, department, assistor, quality
                // and product style in the filter have no effect here.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceEmployeeSumPrice"))
                {
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);

                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);

                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);


                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The paging contract matches the count query: filter.TotalCount is
                    // overwritten with the total the procedure reports.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dt;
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

        #region 关联单位工作量

        /// <summary>
        /// 关联单位工作量统计
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectServiceInterunitStatistics(string userTypeId, ServiceFilter filter)
        {
            try
            {
                // This summary binds the full filter but passes no typeId and no paging
                // parameters. It returns the whole first result table and leaves filter.TotalCount
                // unchanged.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Interunit"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);


                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);

                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, filter.ProductStyle);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    return dt;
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
        /// 关联单位工作量统计详情（服务次数）
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="filter"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectServiceInterunitServiceNumStatisticsDetails(string userTypeId, ServiceFilter filter, string typeId)
        {
            try
            {

                // The bound parameters mirror the employee count query, including the keyword
                // handling and paging, but there is no sType choice of procedure.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceInterunitServiceNum"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);


                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);

                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);

                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);

                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);

                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

                    return dt;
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
        /// 关联单位工作量统计详情（服务费用）
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="filter"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectServiceInterunitServiceFeeStatisticsDetails(string userTypeId, ServiceFilter filter, string typeId)
        {
            try
            {
                // Fee details per interunit bind the same seven values as the employee fee total,
                // plus paging.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceInterunitServiceFee"))
                {
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);

                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);


                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dt;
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

        #region 服务类型模板定义

        /// <summary>
        /// 服务
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectServiceTemplateByID(int id)
        {
            // Only rows whose cobjectType is 'service' match, so an id that is missing or belongs
            // to another object type returns an empty table rather than an error.
            string strSql = string.Format("SELECT * FROM CRM_SystemTemplet WHERE  cobjectType = 'service' and  TempletID = {0}", id);
            try
            {

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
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
        /// 设置模板
        /// </summary>
        /// <param name="mainID"></param>
        /// <param name="mainName"></param>
        /// <param name="strID"></param>
        /// <param name="strIsShowInAdd"></param>
        /// <param name="strIsShow"></param>
        /// <param name="order"></param>
        /// <param name="subStrID"></param>
        /// <param name="subStrIsShowInAdd"></param>
        /// <param name="subStrIsShow"></param>
        public void SetServiceTemplateSetting(int? mainID, string mainName, string strID, string strIsShowInAdd, string strIsShow, string order, string subStrID, string subStrIsShowInAdd, string subStrIsShow, int defaultTempId, bool isSystemDefault, string strDetailId, string strDetailIsShowInAdd)
        {
            // Each comma list becomes an array that is read later with the same index i as IDs.
            // strIsShowInAdd, strIsShow and order therefore need at least as many entries as
            // strID, or an IndexOutOfRangeException inside the transaction rolls it back. A null
            // argument throws here, before any connection is opened.
            var IDs = strID.Split(',');
            var IsShowInAdds = strIsShowInAdd.Split(',');
            var isShows = strIsShow.Split(',');
            var orders = order.Split(',');

            // Splitting an empty string gives one empty element, never zero, so an empty ID
            // list is taken as an empty array instead.
            var subIDs = subStrID.Length > 0 ? subStrID.Split(',') : new string[0];
            // The flag lists are split unconditionally but are never read when subStrID is empty.
            var subIsShowInAdds = subStrIsShowInAdd.Split(',');
            var subIsShows = subStrIsShow.Split(',');

            // Detail IDs get the same empty-string handling as extension IDs, so an empty
            // strDetailId skips the detail update entirely.
            var detailIDs = strDetailId.Length > 0 ? strDetailId.Split(',') : new string[0];
            var detailIsShowInAdds = strDetailIsShowInAdd.Split(',');

            // The connection is opened here so that every command below can share one transaction.
            // Each command is given conn and tran explicitly, so its work commits or rolls back
            // together with the rest.
            using (var conn = DbInstance.CreateConnection())
            {
                conn.Open();
                // tran is not in a using block; it ends only through the Commit or Rollback below.
                var tran = conn.BeginTransaction();
                try
                {
                    //生成新的模板
                    int formId = 0;
                    // The first step creates or updates the form for the template through
                    // spCRM_AddOrEditForm. It returns the form id in the formID output, and the
                    // copy below stamps that id onto every copied setting row.
                    using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_AddOrEditForm"))
                    {
                        cmd.Connection = conn;
                        cmd.Transaction = tran;
                        cmd.Parameters.Clear();
                        DbInstance.AddInParameter(cmd, "coobject", DbType.String, Model.CrmBizObjectType.Service.ToString());
                        DbInstance.AddInParameter(cmd, "templeteID", DbType.Int32, mainID);
                        DbInstance.AddInParameter(cmd, "Name", DbType.String, mainName);
                        DbInstance.AddOutParameter(cmd, "formID", DbType.Int32, 4);
                        cmd.ExecuteNonQuery();
                        // The output value is read only after ExecuteNonQuery, once the procedure
                        // has filled it in.
                        formId = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@formID"));
                        //旧的模板删除
                        StringBuilder sqlDel = new System.Text.StringBuilder();
                        // Unless this is the system default template, its current setting rows are
                        // deleted. They are replaced by a copy of the rows of defaultTempId,
                        // relabelled with mainID as CoTempletID and formId as FormID. The system
                        // default template keeps its own rows and is only updated.
                        if (!isSystemDefault && IDs.Length > 0)
                        {
                            sqlDel.Append(string.Format("DELETE FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' and CoTempletID={1};", Model.CrmBizObjectTypeDBMap.ToDBString(Model.CrmBizObjectType.Service), mainID));

                            //复制模板
                            sqlDel.Append(string.Format(@"INSERT INTO dbo.CRM_ConstDefineCusSetting (ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, 
                                              IsShow, CanEdit, SortOrder, IsSecrecy, CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault,
                                              ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, 
                                              FormID, MaxLength, TablePrefix) SELECT ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, IsShow, CanEdit, SortOrder, IsSecrecy, '{2}' as CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault, ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, '{3}' as FormID, MaxLength, TablePrefix FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' AND CoTempletID={1};"
                                , Model.CrmBizObjectTypeDBMap.ToDBString(Model.CrmBizObjectType.Service), defaultTempId, mainID, formId));
                        }
                        // The UPDATEs come after the copy in the same batch because they target
                        // mainID rows that the copy has just created. For example, strID "5,7",
                        // strIsShowInAdd "1,0", strIsShow "1,1" and order "2,1" give two
                        // statements: ID 5 gets isShowInAdd=1, isShow=1, SortOrder=2, and ID 7
                        // gets isShowInAdd=0, isShow=1, SortOrder=1.
                        for (int i = 0; i < IDs.Length; i++)
                        {
                            // Every value goes through int.Parse, so a blank or non-numeric entry
                            // throws FormatException and rolls back everything, including the form
                            // created above. An empty strID splits into one empty element, so
                            // strID must hold at least one ID. Placeholder {5} is the sort order,
                            // placed after the others.
                            sqlDel.Append(string.Format("UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd={0},isShow={1},SortOrder={5} WHERE CoObject='{2}' AND CoTempletID={3} AND ID={4};", int.Parse(IsShowInAdds[i]), int.Parse(isShows[i]), Model.CrmBizObjectTypeDBMap.ToDBString(Model.CrmBizObjectType.Service), mainID, int.Parse(IDs[i]), int.Parse(orders[i])));
                        }
                        // The delete, copy and updates are sent as one multi-statement batch in a
                        // single round trip.
                        DbCommand cmd1 = DbInstance.GetSqlStringCommand(sqlDel.ToString());
                        cmd1.Connection = conn;
                        cmd1.Transaction = tran;
                        cmd1.Parameters.Clear();
                        cmd1.ExecuteNonQuery();

                        StringBuilder code = new StringBuilder();
                        // This branch is skipped when no extension fields are sent. Otherwise the
                        // extension settings of the service type are rebuilt.
                        if (subIDs.Length > 0)
                        {
                            // The type's extension rows are re-seeded from CRM_CustomFieldConfig
                            // entries whose configtype equals the FormID of one setting row of the
                            // default template (TOP 1, unordered). Each field starts with the
                            // config's visibility and IsSecrecy 0, before the per-field overrides
                            // below.
                            code.Append(string.Format("DELETE FROM dbo.CRM_ServiceExtendSetting WHERE ServiceTypeID={0};", mainID));
                            code.Append(string.Format("INSERT INTO dbo.CRM_ServiceExtendSetting (ServiceTypeID, ConName, isShowInAdd, IsSecrecy,IsShow)  SELECT {0},Name, isShowInAdd,0,IsShow FROM dbo.CRM_CustomFieldConfig WHERE configtype = (SELECT TOP 1 FormID FROM   CRM_ConstDefineCusSetting a WHERE  a.CoObject = 'Service' AND a.CoTempletID = {1});", mainID, defaultTempId));
                            for (int i = 0; i < subIDs.Length; i++)
                            {
                                // Field names are matched through parameters @conName0, @conName1
                                // and so on, while the flags are parsed to int and written into
                                // the text. subIsShowInAdds and subIsShows therefore need an entry
                                // for every name.
                                code.Append(string.Format("UPDATE dbo.CRM_ServiceExtendSetting SET isShowInAdd={0},isShow={1} WHERE  ConName=@conName" + i + " and ServiceTypeID = {2};", int.Parse(subIsShowInAdds[i]), int.Parse(subIsShows[i]), mainID));

                            }
                            DbCommand cmdExtend = DbInstance.GetSqlStringCommand(code.ToString());
                            cmdExtend.Connection = conn;
                            cmdExtend.Transaction = tran;
                            cmdExtend.Parameters.Clear();

                            // Parameters are added after the text is built, one per index, named
                            // to match the placeholders. For example, subStrID "Color,Size" binds
                            // conName0 to "Color" and conName1 to "Size".
                            for (int i = 0; i < subIDs.Length; i++)
                            {
                                DbInstance.AddInParameter(cmdExtend, "conName" + i, DbType.String, subIDs[i]);
                            }
                            cmdExtend.ExecuteNonQuery();
                        }

                        //详情
                        StringBuilder detailUpdateSql = new System.Text.StringBuilder();
                        // Detail rows of mainID get only isShowInAdd changed; isShow and SortOrder
                        // keep the values set above.
                        for (int i = 0; i < detailIDs.Length; i++)
                        {
                            detailUpdateSql.Append(string.Format("UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd={0} WHERE CoObject='{1}' AND CoTempletID={2} AND ID={3};", int.Parse(detailIsShowInAdds[i]), Model.CrmBizObjectTypeDBMap.ToDBString(Model.CrmBizObjectType.Service), mainID, int.Parse(detailIDs[i])));
                        }
                        // An empty builder means no detail IDs were sent, so the step is skipped
                        // rather than sending an empty command.
                        if (detailUpdateSql.Length > 0)
                        {
                            DbCommand cmd2 = DbInstance.GetSqlStringCommand(detailUpdateSql.ToString());
                            cmd2.Connection = conn;
                            cmd2.Transaction = tran;
                            cmd2.Parameters.Clear();
                            cmd2.ExecuteNonQuery();
                        }
                    }
                    // Commit runs only after the form, settings, extension and detail steps have
                    // all succeeded, so a partial save is never committed.
                    tran.Commit();                    
                }
                catch (Exception)
                {
                    // Any failure, including parse and index errors from the lists, rolls back
                    // every step and is rethrown unchanged. Unlike the other methods, it is
                    // neither logged nor wrapped in ProgramException.
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    // The connection is closed whether the transaction committed or rolled back,
                    // and the using block then disposes it.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 删除模板及对应的模板设置
        /// </summary>
        /// <param name="id"></param>
        public void DelTemplate(int id)
        {
            try
            {

                // The template counts as in use when any service style row names it in
                // UseTempletID. In that case a BusinessException is thrown and nothing is deleted.
                string strSql = string.Format("select UseTempletID from CRM_ServiceManageStyle where UseTempletID={0}", id);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        throw new BusinessException("模板正在使用，不能删除。");
                    }
                }

                // The four deletes run as one batch in this order: template row, its custom HTML
                // form, its setting rows, then its extension settings. The form delete must come
                // before the settings delete because it finds the form ID through a setting row of
                // this template; reversed, the subquery would find nothing. Extension rows are
                // keyed by the template id, the same key SetServiceTemplateSetting uses with
                // mainID.
                strSql = string.Format(@"DELETE FROM CRM_SystemTemplet WHERE TempletID ={0}; 
                                      DELETE FROM CRM_CustomHtml WHERE ID = (SELECT TOP 1 FormID FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='Service' AND  CoTempletID = {0});
                                      DELETE FROM CRM_ConstDefineCusSetting WHERE CoObject='Service' AND CoTempletID={0};
                                      DELETE FROM CRM_ServiceExtendSetting WHERE ServiceTypeID = {0};", id);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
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
        /// 查询服务类型
        /// </summary>
        /// <returns></returns>
        public DataTable SelectServiceStyles()
        {
            try
            {
                // Returns every service style in ascending sortOrder, with no filter or paging.
                // UsetempletID links each style to the template it uses.
                return DbInstance.ExecuteDataSet(CommandType.Text, @"SELECT ID,TypeID,ParentID,Name,UsetempletID FROM [CRM_ServiceManageStyle] order by sortOrder ASC").Tables[0];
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
        /// 根据模板ID查询服务类型
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public DataTable SelectServiceStylesToUseTemplate(int templateID)
        {
            try
            {
                // Returns every style whose UseTempletID equals templateID. An empty table means
                // no style uses the template, the same test DelTemplate makes before deleting.
                string strSql = string.Format(@"select * from CRM_ServiceManageStyle where UseTempletID={0}", templateID);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 根据ID查询模板ID信息
        /// </summary>
        /// <param name="styleid"></param>
        /// <returns></returns>
        public DataTable SelectServiceTemplateID(string styleid)
        {
            try
            {
                // styleid is compared with TypeID, not ID, and is bound as a parameter. The inner
                // join keeps only styles whose template row exists with CobjectType 'Service', so
                // a style without one gives an empty table. TempletName comes back as StyleName.
                string chvSQL = @"SELECT  a.TypeID ,a.Name ,b.TempletID ,b.TempletName AS StyleName ,b.EnabledForm ,b.FlowID ,b.EnabledFlow FROM dbo.CRM_ServiceManageStyle a INNER JOIN dbo.CRM_SystemTemplet b ON a.UsetempletID = b.TempletID AND b.CobjectType='Service' WHERE a.TypeID=@styleId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(chvSQL))
                {
                    DbInstance.AddInParameter(cmd, "styleId", DbType.String, styleid);
                    DataTable table = DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 默认模版
        /// </summary>
        /// <returns></returns>
        public DataTable SelectServiceDefaultUseForm()
        {
            try
            {
                // Every Service template flagged isDefault=1 is returned, so the caller may get
                // zero, one or several rows and must handle an empty table.
                string strSql = @"SELECT UseForm FROM dbo.CRM_SystemTemplet WHERE cobjecttype='service' and isDefault=1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
