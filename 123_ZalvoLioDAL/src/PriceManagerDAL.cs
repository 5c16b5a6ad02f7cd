/*
 * Reads and writes price quotation records and their comments in SQL Server through the DbInstance
 * helper inherited from CrmDalBase. Creating, editing, listing and status changes go through
 * stored procedures, while detail lookups, deletion and comments use parameterized inline SQL.
 * Insert returns the new record's TypeID, and detail lookup, deletion, status update and comment
 * methods take it as their key. Where a creator, editor or viewer is needed, the TypeID of the
 * logged-in user from CurrentUserInfo is used rather than a caller value. Every method handles
 * errors the same way: CrmCustomException passes through unchanged, and any other failure is
 * logged and rethrown as ProgramException.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 报价单数据访问类
    /// </summary>
    public class PriceManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 新建一个报价单
        /// </summary>
        /// <param name="model"></param>
        /// <returns>报价单.TypeID</returns>
        public string Insert(PriceDetail model)
        {
            // result is assigned only inside the try block, and every catch path rethrows, so the
            // final return is reached only after the procedure has run and the output parameter
            // has been read.
            string result;
            try
            {
                // Parameters on this stored procedure command are added by name, unlike the
                // positional object arrays used by Update and the list methods.
                var com = DbInstance.GetStoredProcCommand("spCRM_ProvidePriceAdd");

                DbInstance.AddInParameter(com, "@chvSerialNumber", DbType.String, model.SerialNumber);
                DbInstance.AddInParameter(com, "@chvCoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                DbInstance.AddInParameter(com, "@chvLinkManTypeID", DbType.String, model.CoContact_TypeID);
                DbInstance.AddInParameter(com, "@chvCompanyTelPhone", DbType.String, model.CoInterunit_Telphone);
                DbInstance.AddInParameter(com, "@chvCompanyFax", DbType.String, model.CoInterunit_Fax);
                DbInstance.AddInParameter(com, "@chvTitle", DbType.String, model.Subject);
                DbInstance.AddInParameter(com, "@chvCompanyEmail", DbType.String, model.CoInterunit_Email);
                DbInstance.AddInParameter(com, "@chvDescription", DbType.String, model.Description);
                DbInstance.AddInParameter(com, "@numProvidePriceSum", DbType.Decimal, model.PriceAmount);
                DbInstance.AddInParameter(com, "@chvPriceDate", DbType.DateTime, model.PriceDate);
                // The creator is always the logged-in user from CurrentUserInfo, so the model's
                // own creator value plays no part in an insert.
                DbInstance.AddInParameter(com, "@chvCreateEmployeeID", DbType.String, this.CurrentUserInfo.TypeID);
                // A PriceStatus without a value is stored as 0: PriceStatus = null sends 0, and
                // PriceStatus = 2 sends 2.
                DbInstance.AddInParameter(com, "@intStatus", DbType.Int32, model.PriceStatus.HasValue ? model.PriceStatus.Value : 0);
                DbInstance.AddInParameter(com, "@chvDepartment", DbType.String, model.Department);
                // CheckType must have a value. Calling .Value on an empty nullable throws
                // InvalidOperationException, which the general catch below logs as an unknown
                // error and rethrows as ProgramException.
                DbInstance.AddInParameter(com, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                // The sending method is fixed at SignMethodType.None, converted to its database
                // string, and the model has no input for it.
                DbInstance.AddInParameter(com, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.None));
                DbInstance.AddInParameter(com, "@chvCommodityDescription", DbType.String, model.Remark);

                // The custom fields Field1–3, Num1–3, Date1–2 and Combox1–2 are passed through as
                // they are. The same ten values, in the same order, close the Update argument
                // array.
                DbInstance.AddInParameter(com, "@Field1", DbType.String, model.Field1);
                DbInstance.AddInParameter(com, "@Field2", DbType.String, model.Field2);
                DbInstance.AddInParameter(com, "@Field3", DbType.String, model.Field3);
                DbInstance.AddInParameter(com, "@Num1", DbType.Int32, model.Num1);
                DbInstance.AddInParameter(com, "@Num2", DbType.Int32, model.Num2);
                DbInstance.AddInParameter(com, "@Num3", DbType.Int32, model.Num3);
                DbInstance.AddInParameter(com, "@date1", DbType.DateTime, model.Date1);
                DbInstance.AddInParameter(com, "@date2", DbType.DateTime, model.Date2);
                DbInstance.AddInParameter(com, "@combox1", DbType.Int32, model.Combox1);
                DbInstance.AddInParameter(com, "@combox2", DbType.Int32, model.Combox2);

                // This output parameter of size 30 receives the TypeID generated by the procedure.
                // Its value exists only after the command has executed.
                DbInstance.AddOutParameter(com, "@chvTypeID", DbType.String, 30);

                // 工作流实例Id
                DbInstance.AddInParameter(com, "@intWorkFlowID", DbType.Int32, 0);
                // The workflow instance id is sent as 0. ExecuteNonQuery runs the insert and fills
                // @chvTypeID, and the next statement reads it back and converts it to a string.
                DbInstance.ExecuteNonQuery(com);

                // 传回报价单TypeId
                result = DbInstance.GetParameterValue(com, "@chvTypeID").ToString();
            }
            catch (CrmCustomException ex)
            {
                // Application-defined exceptions are rethrown with a bare throw, so callers see
                // the original type and stack trace.
                throw;
            }
            catch (DbException dbEx)
            {
                // Catch order matters here. DbException must come before Exception, or every
                // database error would be logged as an unknown error. The log entry is the
                // localized prefix, a line break and the full exception text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Only the message goes into ProgramException. The stack trace and exception type
                // remain only in the log entry written just above.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any other failure, such as a null model or a missing CheckType, is logged with
                // the unknown-error prefix and wrapped in the same way.
                throw new ProgramException(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 更新报价单
        /// </summary>
        /// <param name="model"></param>
        public void Update(PriceDetail model)
        {
            // Edits the quotation identified by model.TypeID. TypeID is supplied twice in a row to
            // fill two consecutive positions, TotalSum is always sent as 0, and
            // model.CreatorTypeID is followed by the current user's TypeID.
            try
            {
                // The array values are matched to the parameters of spCRM_ProvidePriceEdit by
                // position, not by name. Inserting, removing or reordering one entry shifts every
                // later value into the wrong parameter. As in Insert, a null PriceStatus becomes 0
                // and CheckType must have a value.
                DbInstance.ExecuteNonQuery("spCRM_ProvidePriceEdit", new object[]{
                        model.SerialNumber,
                        model.TypeID,
                        model.TypeID,
                        model.CoInterunit_TypeID,
                        model.CoContact_TypeID,
                        model.CoInterunit_Telphone,
                        model.CoInterunit_Fax,
                        model.Subject,
                        model.CoInterunit_Email,
                        model.Description,
                        model.PriceAmount,
                        0,//TotalSum
                        model.PriceDate,
                        model.CreatorTypeID,
                        this.CurrentUserInfo.TypeID,
                        model.PriceStatus.HasValue ? model.PriceStatus.Value : 0,
                        model.Department,
                        model.Remark,
                        CheckMethodTypeDBMap.ToDBString(model.CheckType.Value),
                        SignMethodTypeDBMap.ToDBString(SignMethodType.None),

                        #region 自定义字段

                        model.Field1,
                        model.Field2,
                        model.Field3,
                        model.Num1,
                        model.Num2,
                        model.Num3,
                        model.Date1,
                        model.Date2,
                        model.Combox1,
                        model.Combox2
                        #endregion
                    });
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                // Same logging and wrapping as Insert: database errors get the data-access prefix
                // and everything else gets the unknown-error prefix.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void Delete(string typeId)
        {

            try
            {
                #region 【SqlServer语句】

                // The statements run in the order written, in a single command. The main row goes
                // first, then the child tables that refer to it through their own key columns.
                string cmd = @"
                    delete from CRM_ProvidePrice where TypeID=@typeId;
                    delete from CRM_ProPriceCoEmployee where ProPriceTypeID=@typeId;
                    delete from CRM_PricePostil where CoPriceTypeID=@typeId;
                    delete from CRM_SalesCoCommodity where cosalestypeId=@typeId and cotype=@cotype
                ";
                #endregion

                // The using block disposes the command after execution. An unknown typeId raises
                // no error, because each DELETE simply matches zero rows.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // cotype is fixed at 1, so only CRM_SalesCoCommodity rows with that cotype and
                    // this TypeID are removed. Rows with the same cosalestypeId but another cotype
                    // remain.
                    DbInstance.AddInParameter(dbCommand, "@cotype", DbType.Int32, 1);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取我的报价单
        /// </summary>
        /// <param name="search">过滤器</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面记录数</param>
        /// <param name="returnAll">是否返回所有数据</param>
        /// <param name="calColTotal">是否统计金额</param>
        /// <returns></returns>
        public System.Data.DataTable GetListMine(PriceMineFilter search, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            // Returns one page of the current user's quotations as the first table of the
            // procedure's result. The 17 values are bound by position, so their order must match
            // spCRM_ProvidePriceListMine exactly.
            try
            {
                // Each nullable sign filter becomes its database string when set and an empty
                // string when not. For example, SignStatus = null sends "", while a set value goes
                // through CheckStateTypeDBMap.ToDBString. pageIndex is at position 11 and pageSize
                // at 15, and returnAll and calColTotal follow unchanged.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceListMine", new object[]{
                            search.ChvKeywords
                            , search.ChvTypeID
                            , search.ChvProductID
                            , search.ChvDepartment
                            , search.DtmDateLowerLimit
                            , search.DtmDateUpperLimit
                            , search.ChvEmployeeTypeID
                            , search.IntStatus
                            , search.ChvSortField
                            , search.ChvCreatorTypeID
                            , pageIndex
                            , search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : ""
                            , search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : ""
                            , search.IntIsSigned
                            , pageSize
                            , returnAll
                            , calColTotal
                    }).Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                // search is not checked for null. A null filter throws NullReferenceException
                // while the array is built, and the generic catch reports it as ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 我的报价单--待我审核
        /// </summary>
        /// <param name="search">过滤器</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面记录数</param>
        /// <param name="returnAll">是否返回所有数据</param>
        /// <param name="isTotal">是否统计金额</param>
        /// <returns></returns>
        public System.Data.DataTable GetListMineCheck(PriceMineCheckFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            // Uses the same argument list and order as GetListMine, with a PriceMineCheckFilter,
            // but sends it to spCRM_ProvidePriceExecList. Only Tables[0] of the returned DataSet
            // is handed back.
            try
            {
                // isTotal takes the last position, where GetListMine passes calColTotal. Because
                // binding is positional, the parameter name on the C# side has no effect.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceExecList", new object[]{
                            search.ChvKeywords
                            , search.ChvTypeID
                            , search.ChvProductID
                            , search.ChvDepartment
                            , search.DtmDateLowerLimit
                            , search.DtmDateUpperLimit
                            , search.ChvEmployeeTypeID
                            , search.IntStatus
                            , search.ChvSortField
                            , search.ChvCreatorTypeID
                            , pageIndex
                            , search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : ""
                            , search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : ""
                            , search.IntIsSigned
                            , pageSize
                            , returnAll
                            , isTotal
                    }).Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                // Same data-access logging and wrapping as the other list methods.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 报价单列表--待我签收
        /// </summary>
        /// <param name="search">过滤器</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面记录数</param>
        /// <param name="returnAll">是否返回所有数据</param>
        /// <param name="isTotal">是否统计金额总和</param>
        /// <returns></returns>
        public System.Data.DataTable GetListMineSign(PriceMineSignFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            // Unlike the other list methods, this one has no ChvSignState slot. IntIsSigned is
            // followed by the SignActionType string, and the array still holds 17 values.
            try
            {
                // An unset SignActionType is sent as null, not as the empty string used for an
                // unset SignStatus. Position 14 therefore carries null where the other list
                // methods carry IntIsSigned.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceReceiveList", new object[]{
                            search.ChvKeywords
                            , search.ChvTypeID
                            , search.ChvProductID
                            , search.ChvDepartment
                            , search.DtmDateLowerLimit
                            , search.DtmDateUpperLimit
                            , search.ChvEmployeeTypeID
                            , search.IntStatus
                            , search.ChvSortField
                            , search.ChvCreatorTypeID
                            , pageIndex
                            , search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : ""
                            , search.IntIsSigned
                            , search.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(search.SignActionType.Value) : null
                            , pageSize
                            , returnAll
                            , isTotal
                }).Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 报价单列表--全部报价单
        /// </summary>
        /// <param name="search">过滤器</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面记录数</param>
        /// <param name="returnAll">是否返回所有数据</param>
        /// <param name="isTotal">是否统计汇总</param>
        /// <returns></returns>
        public System.Data.DataTable GetListMineAll(PriceMineAllFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            // Uses the same 17-value positional layout as GetListMine, sent to
            // spCRM_ProvidePriceList with a PriceMineAllFilter.
            try
            {
                // The sign-status conversions match GetListMine: a set value becomes its database
                // string, and an unset one becomes "".
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceList", new object[]{
                            search.ChvKeywords
                            , search.ChvTypeID
                            , search.ChvProductID
                            , search.ChvDepartment
                            , search.DtmDateLowerLimit
                            , search.DtmDateUpperLimit
                            , search.ChvEmployeeTypeID
                            , search.IntStatus
                            , search.ChvSortField
                            , search.ChvCreatorTypeID
                            , pageIndex
                            , search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : ""
                            , search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : ""
                            , search.IntIsSigned
                            , pageSize
                            , returnAll
                            , isTotal
                    }).Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sends only 13 positional values to spCRM_ProvidePriceListForOut: the first ten filter
        /// fields, a fixed 1 where the paged lists put pageIndex, a fixed "" in the SignStatus
        /// position, and IntIsSigned. No page size, returnAll or total flag is passed.
        /// </summary>
        public System.Data.DataTable GetListAllForOut(PriceMineAllFilter search)
        {
            try
            {
                // The filter's SignStatus, ChvSignState and paging inputs are not read here, so
                // setting them has no effect on this query.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceListForOut", new object[]{
                            search.ChvKeywords
                            , search.ChvTypeID
                            , search.ChvProductID
                            , search.ChvDepartment
                            , search.DtmDateLowerLimit
                            , search.DtmDateUpperLimit
                            , search.ChvEmployeeTypeID
                            , search.IntStatus
                            , search.ChvSortField
                            , search.ChvCreatorTypeID
                            , 1
                            , ""
                            , search.IntIsSigned
                    }).Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 报价单详细
        /// </summary>
        /// <param name="typeId">报价单的唯一标志</param>
        /// <returns></returns>
        public System.Data.DataTable GetDetailBy(string typeId)
        {
            // Returns the quotation row with display names joined in: the creator's name as
            // CLinkMan, contact as LinkManName, customer as CustName, status name, department
            // name, and both combo labels.
            try
            {
                #region [报价单详细查询]

                // Every join is a LEFT JOIN, so the quotation still appears when a referenced
                // employee, customer, contact, status, department or combo entry is missing, with
                // that name column null. A TypeID that matches nothing yields an empty table, not
                // an error.
                string cmd = @"select a.*,b.name as CLinkMan,g.name as LinkManName,c.name as CustName,d.Name as StatusName,
                    f.Name as DepartmentName,c1.Name AS Combox1Name, c2.Name AS Combox2Name  
                    from crm_provideprice as a 
                    left join CRM_Employee as b on a.CreateEmployeeTypeID=b.typeid 
                    Left join CRM_Interunit as c on a.coInterunitTypeID=C.TypeID 
                    left join CRM_ProvidePriceClassfication as d on a.status=d.id
                    LEFT JOIN CRM_Department AS f ON a.Department =f.TypeID 
		            Left join CRM_LinkMan as g on a.LinkManTypeID=g.TypeID  
                    LEFT JOIN dbo.CRM_ProvidePriceCombox1 c1 ON a.combox1 = c1.ID
	                LEFT JOIN dbo.CRM_ProvidePriceCombox2 c2 ON a.combox2 = c2.ID
                    Where a.TypeID=@typeId";
                #endregion

                // typeId is bound as a parameter rather than written into the SQL text.
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                return DbInstance.ExecuteDataSet(dbCommand)
                    .Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取得报价单最后一个条数据
        /// </summary>
        /// <param name="currentTypeId"></param>
        /// <returns></returns>
        public System.Data.DataTable SelectPriceDetailOfMyLast(string currentTypeId)
        {
            // Has the same columns and joins as GetDetailBy but selects the row through a
            // subquery: the quotation of this creator with the highest ID. If the creator owns
            // rows with ID 12, 40 and 27, the one with ID 40 is returned.
            try
            {
                #region [报价单详细查询]

                // currentTypeId is matched against CreateEmployeeTypeID, so it is an employee
                // TypeID, not a quotation TypeID. When the creator has no quotations, the subquery
                // yields NULL, a.TypeID = NULL is never true, and an empty table comes back.
                string cmd = @"select a.*,b.name as CLinkMan,g.name as LinkManName,c.name as CustName,d.Name as StatusName,
                    f.Name as DepartmentName,c1.Name AS Combox1Name, c2.Name AS Combox2Name  
                    from crm_provideprice as a 
                    left join CRM_Employee as b on a.CreateEmployeeTypeID=b.typeid 
                    Left join CRM_Interunit as c on a.coInterunitTypeID=C.TypeID 
                    left join CRM_ProvidePriceClassfication as d on a.status=d.id
                    LEFT JOIN CRM_Department AS f ON a.Department =f.TypeID 
		            Left join CRM_LinkMan as g on a.LinkManTypeID=g.TypeID  
                    LEFT JOIN dbo.CRM_ProvidePriceCombox1 c1 ON a.combox1 = c1.ID
	                LEFT JOIN dbo.CRM_ProvidePriceCombox2 c2 ON a.combox2 = c2.ID
                    Where a.TypeID=(select top 1 TypeID from crm_provideprice where CreateEmployeeTypeID=@CreatorTypeID order by ID desc)";
                #endregion

                DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd);
                DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, currentTypeId);

                return DbInstance.ExecuteDataSet(dbCommand)
                    .Tables[0];
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新报价单审核/签收状态
        /// </summary>
        /// <param name="feeTypeId"></param>
        public void UpdateCheckOrSignStatus(string feeTypeId)
        {
            // Passes the quotation TypeID, named feeTypeId here, as @chvTypeID to
            // spCRM_PriceSetStatus. Which status results is decided inside the procedure, and
            // nothing is returned.
            try
            {
                // using disposes the procedure command once ExecuteNonQuery has finished or
                // thrown.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PriceSetStatus"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, feeTypeId);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 报价单列表（省略分页）
        /// </summary>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectId"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public System.Data.DataTable SelectCoPriceList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            // Lists quotations linked to another business object. The object's type string and id
            // go in as side A and CrmBizObjectType.Price as side B, together with maxCount and the
            // current user's TypeID.
            try
            {
                #region [客户报价查询]

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Price));
                    DbInstance.AddInParameter(dbCommand, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // pageIndex and pageSize default to -1 and 30 and are passed on unchanged, so
                    // a caller relying on the defaults sends -1 as the page index.
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);

                    // The DataSet is read inside the using block. Returning from inside using
                    // still disposes the command before the method exits.
                    return DbInstance.ExecuteDataSet(dbCommand)
                        .Tables[0];
                }
                #endregion
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///  客户的报价单列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public System.Data.DataTable SelectCoPriceList(PriceMineFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            // This overload returns one page of quotations filtered by linked object, keywords,
            // creation date range and creator. totalCount receives the number of matching rows
            // reported by the procedure.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoProPriceAddList"))
                {
                    // CoObjectType is converted with CrmBizObjectTypeDBMap. CoObjectTypeId and
                    // ChvKeywords pass through ReplaceSqlInjectChar before binding, while the date
                    // limits and creator filter are bound as they are.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Both date limits are bound with DbType.String, and filter.ChvEmployeeTypeID
                    // goes into the parameter named @CreatorName.
                    DbInstance.AddInParameter(dbCommand, "@StartCreateDate", DbType.String, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@EndCreateDate", DbType.String, filter.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@CreatorName", DbType.String, filter.ChvEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // @RowCount is an output parameter written by the procedure. Its value can be
                    // read only after execution, which is why it is fetched after ExecuteDataSet.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 14);

                    System.Data.DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The (int) cast unboxes the parameter value. If @RowCount comes back as
                    // DBNull, the cast throws InvalidCastException, the generic catch reports it
                    // as ProgramException, and the caller gets no table or count.
                    totalCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");

                    return dt;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds one comment row to CRM_PricePostil for the quotation in commentInfo.TypeID, with
        /// the current user as creator. CreateDate comes from the database server's GETDATE(), not
        /// from the application clock.
        /// </summary>
        public void InsertComment(CommentInfo commentInfo)
        {
            try
            {
                #region [报价单评论]

                string cmd = @"INSERT INTO CRM_PricePostil
                                            (CoPriceTypeID
                                            ,Description
                                            ,CreatorTypeID
                                            ,CreateDate)
                                        VALUES
                                            (@CoPriceTypeID
                                            ,@Description
                                            ,@CreatorTypeID
                                            ,GETDATE())";
                #endregion

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    // TypeID and Content go through ReplaceSqlInjectChar and are then bound as
                    // parameters. No ID is supplied, and none is returned to the caller.
                    DbInstance.AddInParameter(dbCommand, "@CoPriceTypeID", DbType.String, commentInfo.TypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, commentInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public System.Data.DataTable SelectCommentList(string typeID)
        {
            try
            {
                #region [获取报价单评论]

                // Returns every comment on one quotation, newest first by CreateDate, with the
                // author's Name and Duty from CRM_Employee. A comment whose CreatorTypeID has no
                // matching employee still appears, with both columns null.
                string cmd = @"SELECT 
                                    a.*,
                                    b.[Name] AS CreatorName,
                                    b.[Duty] 
                                FROM CRM_PricePostil AS a 
                                    LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                                WHERE a.CoPriceTypeID = @TypeID order by a.CreateDate desc";
                #endregion

                // typeID here is the quotation TypeID, the same value InsertComment stores as
                // CoPriceTypeID.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeID);
                    return DbInstance.ExecuteDataSet(dbCommand)
                        .Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Deletes one comment by the numeric ID column of CRM_PricePostil, which SelectCommentList
        /// returns through a.*. An unknown id deletes nothing and raises no error.
        /// </summary>
        public void DeleteComment(int id)
        {
            try
            {
                #region [删除报价单评论]

                string cmd = @"DELETE FROM CRM_PricePostil WHERE ID = @ID";
                #endregion

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns at most one CRM_ProProPriceCoEmployee row for this quotation whose Style is
        /// 'Signatary' and whose opinion equals 'Null', taking the lowest ID. If rows 4, 9 and 15
        /// qualify, row 4 is returned.
        /// </summary>
        public System.Data.DataTable SelectNextPriceCheck(string TypeId)
        {
            // opinion is compared with the string literal 'Null', which is different from an IS
            // NULL test. An empty table means no row satisfied all three conditions.
            string cmd = @"SELECT TOP 1 * FROM [CRM_ProPriceCoEmployee] WHERE [ProPriceTypeID]=@TypeId and opinion='Null' AND [Style]='Signatary' ORDER BY [ID]";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(dbCommand)
                        .Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the coInterunitTypeID of one quotation with ExecuteScalar, which yields the first
        /// column of the first row, and returns it converted to a string.
        /// </summary>
        public string getPriceInterunit(string TypeId)
        {
            string cmd = @"SELECT coInterunitTypeID FROM [CRM_ProvidePrice] WHERE [TypeID]=@TypeId";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmd))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// Counts every row in CRM_ProvidePrice, with no filter on user, status or date.
        /// Convert.ToInt32 turns the scalar COUNT result into an int.
        /// </summary>
        public int SelectPriceTotal()
        {
            try
            {
                // The SQL text is constant and takes no parameters, so the command is created and
                // run directly inside using.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"select count(*) from CRM_ProvidePrice"))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException ex)
            {

                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
