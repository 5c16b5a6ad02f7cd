/*
 * Reads and writes price quotation records. Inserts and edits go through stored procedures, and
 * the procedure's integer return code is handed back to the caller. List screens call list
 * procedures with positional argument arrays built from filter objects. Detail, delete and cleanup
 * work runs as inline SQL with named parameters. Every method takes its command from the inherited
 * DbInstance and uses the same three-step catch chain, so callers see either a CrmCustomException
 * passed through unchanged or a ProgramException carrying the original message after it has been
 * logged. Insert writes the new key back into its model, and SelectCoPriceList returns a row count
 * through an out parameter; nothing else is shared between calls, so they can run in any order.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang.Base;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Data access for quotations, built on CrmDalBase, which supplies DbInstance and is not shown
    /// here; each public method builds one command and executes it once.
    /// </summary>
    public class PriceManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 添加提供报价信息，返回-1 系统错误
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="model"></param>
        /// <returns>0表示成功，负数表示失败</returns>
        public int Insert(string usertypeid, ref PriceDetail model)
        {
            // The catch clauses are tried top to bottom, so CrmCustomException must stay first: if
            // it came after the general Exception clause it would be logged and rewrapped as a
            // ProgramException instead of reaching the caller unchanged.
            try
            {
                // Every value of the new quote goes to spCRM_ProvidePriceAdd as a named parameter,
                // so each name string here must match the procedure's declared parameter name
                // exactly or the call fails at execution.
                DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ProvidePriceAdd");
                DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, model.SerialNumber);
                DbInstance.AddInParameter(dbCommand, "@chvCoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                // The model's contact id is sent under the procedure's link-man parameter name.
                DbInstance.AddInParameter(dbCommand, "@chvLinkManTypeID", DbType.String, model.CoContact_TypeID); 
                DbInstance.AddInParameter(dbCommand, "@chvCompanyTelPhone", DbType.String, model.CoInterunit_Telphone);
                DbInstance.AddInParameter(dbCommand, "@chvCompanyFax", DbType.String, model.CoInterunit_Fax);
                DbInstance.AddInParameter(dbCommand, "@chvTitle", DbType.String, model.Subject);
                DbInstance.AddInParameter(dbCommand, "@chvCompanyEmail", DbType.String, model.CoInterunit_Email);
                DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, model.Description);

                // The amount is sent as Decimal so currency values keep their exact scale, while
                // the extension numbers Num1 to Num3 further down go as Double.
                DbInstance.AddInParameter(dbCommand, "@numProvidePriceSum", DbType.Decimal, model.PriceAmount);
                DbInstance.AddInParameter(dbCommand, "@chvPriceDate", DbType.DateTime, model.PriceDate);
                // The caller-supplied usertypeid, not a field of the model, is recorded as the
                // creating employee.
                DbInstance.AddInParameter(dbCommand, "@chvCreateEmployeeID", DbType.String, usertypeid);
                // A missing status becomes 0: PriceStatus null sends 0, PriceStatus 3 sends 3.
                DbInstance.AddInParameter(dbCommand, "@intStatus", DbType.Int32, model.PriceStatus.HasValue ? model.PriceStatus.Value : 0);
                DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, model.Department);
                // CheckType must have a value; if it is null, .Value throws
                // InvalidOperationException, which the last catch logs and rewraps as a
                // ProgramException before anything reaches the database.
                DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign",DbType.String,CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                // The send-message method is always the database string for SignMethodType.None,
                // whatever the model holds.
                DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.None));
                DbInstance.AddInParameter(dbCommand, "@chvCommodityDescription", DbType.String, model.Remark);
                DbInstance.AddInParameter(dbCommand, "@Field1", DbType.String, model.Field1);
                DbInstance.AddInParameter(dbCommand, "@Field2", DbType.String, model.Field2);
                DbInstance.AddInParameter(dbCommand, "@Field3", DbType.String, model.Field3);
                DbInstance.AddInParameter(dbCommand, "@Num1", DbType.Double, model.Num1);
                DbInstance.AddInParameter(dbCommand, "@Num2", DbType.Double, model.Num2);
                DbInstance.AddInParameter(dbCommand, "@Num3", DbType.Double, model.Num3);
                DbInstance.AddInParameter(dbCommand, "@date1", DbType.DateTime, model.Date1);
                DbInstance.AddInParameter(dbCommand, "@date2", DbType.DateTime, model.Date2);
                DbInstance.AddInParameter(dbCommand, "@combox1", DbType.Int32, model.Combox1);
                DbInstance.AddInParameter(dbCommand, "@combox2", DbType.Int32, model.Combox2);
                // Output parameter through which the procedure hands back the key of the new row;
                // its declared size allows up to 30 characters.
                DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, model.MobileDescription);
                DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);
                // The workflow id is always sent as 0 on insert.
                DbInstance.AddInParameter(dbCommand, "@intWorkFlowID", DbType.Int32,0);
                // Declared as ReturnValue, so it receives the procedure's RETURN code rather than
                // an output column; "@Error" is only the key used to read it back.
                DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                DbInstance.ExecuteNonQuery(dbCommand);
                // The return code can only be read after ExecuteNonQuery has finished, because
                // return and output values are filled in when the command completes.
                var result = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                if (result == 0)
                {
                    // The new key is copied into the caller's model only on success. For a result
                    // of -1, model.TypeID keeps whatever it held before, so callers must check the
                    // returned code before using TypeID.
                    model.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                }
                return result;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the custom exception.
                throw;
            }
            catch (DbException e)
            {
                // The full exception, including its stack trace, goes only to the log; the
                // ProgramException raised to the caller is built from the message text alone.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Catches anything else, such as a null model or a null CheckType, logs it under
                // the unknown-error text and rewraps it the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改提供报价信息，返回值-1 系统错误
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="model"></param>
        public int Update(string usertypeid, PriceDetail model)
        {
            try
            {
                // The using block disposes the command when the procedure has run or an exception
                // leaves the block.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ProvidePriceEdit"))
                {
                    // SerialNumber is sent as the source code, while TypeID is sent both as the
                    // destination code and as @chvTypeID on the next two lines.
                    DbInstance.AddInParameter(dbCommand, "@chvSrcProvidePriceCode", DbType.String, model.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvDesProvidePriceCode", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvLinkManTypeID", DbType.String, model.CoContact_TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCompanyTelPhone", DbType.String, model.CoInterunit_Telphone);
                    DbInstance.AddInParameter(dbCommand, "@chvCompanyFax", DbType.String, model.CoInterunit_Fax);
                    DbInstance.AddInParameter(dbCommand, "@chvTitle", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvCompanyEmail", DbType.String, model.CoInterunit_Email);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(dbCommand, "@numProvidePriceSum", DbType.Decimal, model.PriceAmount);
                    // As in Insert, the workflow id is always 0.
                    DbInstance.AddInParameter(dbCommand, "@intWorkFlowID", DbType.Int32,0);
                    DbInstance.AddInParameter(dbCommand, "@chvPriceDate", DbType.DateTime, model.PriceDate);
                    // The creator comes from the model, while the caller's usertypeid goes to
                    // @chvEmployeeTypeID.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // Same null-to-0 rule for the status as in Insert.
                    DbInstance.AddInParameter(dbCommand, "@intStatus", DbType.Int32, model.PriceStatus.HasValue ? model.PriceStatus.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityDescription", DbType.String, model.Remark);
                    // CheckType must be set here as well; a null value ends in a ProgramException
                    // through the last catch.
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    // As in Insert, the send-message method is always the string for
                    // SignMethodType.None.
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.None));
                    DbInstance.AddInParameter(dbCommand, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(dbCommand, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(dbCommand, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(dbCommand, "@Num1", DbType.Double, model.Num1);
                    DbInstance.AddInParameter(dbCommand, "@Num2", DbType.Double, model.Num2);
                    DbInstance.AddInParameter(dbCommand, "@Num3", DbType.Double, model.Num3);
                    DbInstance.AddInParameter(dbCommand, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(dbCommand, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(dbCommand, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(dbCommand, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, model.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);
                    // Receives the procedure's RETURN code; nothing else is read back, so the
                    // model is left unchanged.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The code is returned as is; any interpretation of nonzero values is left to
                    // the caller.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除报价
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId)
        {
            try
            {
                // One batch of four deletes keyed by the same quote id: the quote row, its
                // co-employee rows, its postil rows and its commodity lines. Only the commodity
                // delete also filters on @cotype, so lines in that table with the same id but
                // another module type are kept.
                var deleteCmd = @"
                    delete from CRM_ProvidePrice where TypeID=@typeId;
                    delete from CRM_ProPriceCoEmployee where ProPriceTypeID=@typeId;
                    delete from CRM_PricePostil where CoPriceTypeID=@typeId;
                    delete from CRM_SalesCoCommodity where cosalestypeId=@typeId and cotype=@cotype
                ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(deleteCmd))
                {
                    // The single @typeId parameter is shared by all four statements in the batch.
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // cotype is the numeric value of ApplicationModuleType.PriceManage and must match
                    // what was stored when the lines were saved.
                    DbInstance.AddInParameter(dbCommand, "@cotype", DbType.Int32, (int)ApplicationModuleType.PriceManage);
                    // If no row matches, ExecuteNonQuery just affects zero rows, so deleting an
                    // unknown id is silent and raises no error.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取我的报价列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="returnAll">是否返回所有记录 0-否，非0返回所有</param>
        /// <param name="calColTotal">是否返回真个列表的列合计</param>
        /// <returns></returns>
        public DataTable GetListMine(PriceMineFilter search, int pageIndex, int pageSize, int returnAll, bool calColTotal)
        {
            try
            {
                // Values in this array carry no parameter names, so their order must match the
                // parameter order of spCRM_ProvidePriceListMine. A null or whitespace keyword is
                // sent as an empty string, and any other keyword goes through ReplaceSqlInjectChar
                // first. An absent SignStatus or ChvSignState is sent as "". returnAll 0 keeps
                // paging by pageIndex and pageSize, and any other value asks for all rows. Only
                // the first result table is returned.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceListMine", new object[] {                            
                            string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(search.ChvKeywords),
                            search.ChvTypeID,
                            search.ChvProductID,
                            search.ChvDepartment,
                            search.DtmDateLowerLimit,
                            search.DtmDateUpperLimit,
                            search.ChvEmployeeTypeID,
                            search.IntStatus,
                            search.ChvSortField,
                            search.ChvCreatorTypeID,
                            pageIndex,
                            search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : "",
                            search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "",
                            search.IntIsSigned,
                            search.ProductStyle,
                            pageSize,
                            returnAll,
                            calColTotal,
                }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 获取我的报价列表-报价审批
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="returnAll">是否返回所有记录 0-否，非0返回所有</param>
        /// <param name="isTotal">是否计算本页记录的总计 0-否，非0是</param>
        /// <returns></returns>
        public DataTable GetListMineCheck(PriceMineCheckFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // Same positional layout as GetListMine, but the twelfth value is the check action
                // string taken from CheckActionType, sent as string.Empty when absent. The last
                // value, isTotal, asks for totals over the current page.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceExecList", new object[] {                            
                            string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(search.ChvKeywords),
                            search.ChvTypeID,
                            search.ChvProductID,
                            search.ChvDepartment,
                            search.DtmDateLowerLimit,
                            search.DtmDateUpperLimit,
                            search.ChvEmployeeTypeID,
                            search.IntStatus,
                            search.ChvSortField,
                            search.ChvCreatorTypeID,
                            pageIndex,
                            search.CheckActionType.HasValue?CheckActionTypeDBMap.ToDBString(search.CheckActionType.Value):string.Empty,
                            search.ChvSignState.HasValue?SignStateTypeDBMap.ToDBString(search.ChvSignState.Value):"",
                            search.IntIsSigned,
                            search.ProductStyle,
                            pageSize,
                            returnAll,
                            isTotal,
                }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 获取我的报价列表-报价签收
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="returnAll">是否返回所有记录 0-否，非0返回所有</param>
        /// <param name="isTotal">是否计算本页记录的总计 0-否，非0是</param>
        /// <returns></returns>
        public DataTable GetListMineSign(PriceMineSignFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // The layout differs from the other list calls after pageIndex: the sign status
                // string comes next, then IntIsSigned, then the sign action string. An absent
                // SignActionType is sent as null, not "", so the procedure receives a database
                // null in that slot.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceReceiveList", new object[] {                            
                            string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(search.ChvKeywords),
                            search.ChvTypeID,
                            search.ChvProductID,
                            search.ChvDepartment,
                            search.DtmDateLowerLimit,
                            search.DtmDateUpperLimit,
                            search.ChvEmployeeTypeID,
                            search.IntStatus,
                            search.ChvSortField,
                            search.ChvCreatorTypeID,
                            pageIndex,
                            search.SignStatus.HasValue?CheckStateTypeDBMap.ToDBString(search.SignStatus.Value):"",
                            search.IntIsSigned,
                            search.SignActionType.HasValue?SignActionTypeDBMap.ToDBString(search.SignActionType.Value):null,
                            search.ProductStyle,
                            pageSize,
                            returnAll,
                            isTotal,
                }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 获取所有报价列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="returnAll">是否返回所有记录 0-否，非0返回所有</param>
        /// <param name="isTotal">是否计算本页记录的总计 0-否，非0是</param> 
        /// <returns></returns>
        public DataTable GetListMineAll(PriceMineAllFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // Same positional layout and empty-string defaults as GetListMine, sent to
                // spCRM_ProvidePriceList for the list of all quotes.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceList", new object[] {                            
                            string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(search.ChvKeywords),
                            search.ChvTypeID,
                            search.ChvProductID,
                            search.ChvDepartment,
                            search.DtmDateLowerLimit,
                            search.DtmDateUpperLimit,
                            search.ChvEmployeeTypeID,
                            search.IntStatus,
                            search.ChvSortField,
                            search.ChvCreatorTypeID,
                            pageIndex,
                            search.SignStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.SignStatus.Value) : "",
                            search.ChvSignState.HasValue?SignStateTypeDBMap.ToDBString(search.ChvSignState.Value):"",
                            search.IntIsSigned,
                            search.ProductStyle,
                            pageSize,
                            returnAll,
                            isTotal,
                }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 获取所有报价列表-复杂条件对外接口，不分页
        /// </summary>
        /// <param name="search"></param> 
        /// <returns></returns>
        public DataTable GetListAllForOut(PriceMineAllFilter search)
        {
            try
            {
                // The thirteen values end after IntIsSigned. A fixed 1 stands where the paged
                // lists put the page index, and "" stands in the next slot, so the filter's sign
                // fields, page size, returnAll and total flag never reach
                // spCRM_ProvidePriceListForOut.
                return DbInstance.ExecuteDataSet("spCRM_ProvidePriceListForOut", new object[] {                            
                            string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(search.ChvKeywords),
                            search.ChvTypeID,
                            search.ChvProductID,
                            search.ChvDepartment,
                            search.DtmDateLowerLimit,
                            search.DtmDateUpperLimit,
                            search.ChvEmployeeTypeID,
                            search.IntStatus,
                            search.ChvSortField,
                            search.ChvCreatorTypeID,
                            1,
                            "",
                            search.IntIsSigned
                            }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 按报价唯一标识获取报价数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetDetailBy(string typeId)
        {
            try
            {
                // Every lookup is a LEFT JOIN, so a quote whose creator, editor, customer, status,
                // department, contact, combo values or replacement has no matching row is still
                // returned, with null in the matching name column. The customer name is exposed
                // twice, as InterunitName and as CustName.
                var cmdText = @"select a.*,b.name as CreatorName,g.name as LinkManName,c.name as InterunitName,c.name as CustName,d.Name as StatusName,
                    f.Name as DepartmentName,c1.Name AS Combox1Name, c2.Name AS Combox2Name ,ed.Name as EditorName,rm.Name AS ReplacementName
                    from crm_provideprice as a 
                    left join CRM_Employee as b on a.CreateEmployeeTypeID=b.typeid 
                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                    Left join CRM_Interunit as c on a.coInterunitTypeID=C.TypeID 
                    left join CRM_ProvidePriceClassfication as d on a.status=d.id
                    LEFT JOIN CRM_Department AS f ON a.Department =f.TypeID 
		            Left join CRM_LinkMan as g on a.LinkManTypeID=g.TypeID  
                    LEFT JOIN dbo.CRM_ProvidePriceCombox1 c1 ON a.combox1 = c1.ID
	                LEFT JOIN dbo.CRM_ProvidePriceCombox2 c2 ON a.combox2 = c2.ID
                    LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID         
                    Where a.TypeID=@typeId";
                var dbCommand = DbInstance.GetSqlStringCommand(cmdText);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                // Returns an empty table, not null, when no quote has the given TypeID.
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询我最近一条报价单数据
        /// </summary>
        /// <param name="currentTypeId">当前登录人typeid</param>
        public DataTable SelectPriceDetailOfMyLast( string currentTypeId)
        {
            try
            {
                // The subquery picks the TypeID of the creator's row with the highest ID. If the
                // creator has no quotes, the subquery yields NULL, a.TypeID=NULL matches nothing,
                // and the result is an empty table. This query lacks the editor, replacement and
                // CustName joins of GetDetailBy, so those columns are not in its result.
                var cmdText = @"select a.*,b.name as CreatorName,g.name as LinkManName,c.name as InterunitName,d.Name as StatusName,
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
                var dbCommand = DbInstance.GetSqlStringCommand(cmdText);
                // The current user's id is matched against CreateEmployeeTypeID, so only quotes
                // the user created count as theirs.
                DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, currentTypeId);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新审核或签收状态
        /// </summary>
        /// <param name="feeTypeId"></param>
        public void UpdateCheckOrSignStatus(string feeTypeId)
        {
            try
            {
                // Only the quote id is sent, so whatever status spCRM_PriceSetStatus sets is
                // worked out inside the procedure; no return code is read and no result comes
                // back.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PriceSetStatus"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, feeTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 获取机会下询价记录
        /// </summary>
        /// <param name="usertypeid">用户标示</param>
        /// <param name="filter">筛选条件</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="totalCount">筛选后记录数</param>
        /// <returns>检索的结果数据集</returns>
        public DataTable SelectCoPriceList(string usertypeid, PriceMineFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoProPriceAddList"))
                {
                    // The related-object type is turned into its database string through
                    // CrmBizObjectTypeDBMap, and its id is passed through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CoObjectTypeId));
                    // When ObjectB has a value, its ToString text is sent; when it is null, an
                    // empty string is sent.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectBTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ObjectBTypeID));
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ChvKeywords));
                    // The caller's usertypeid goes to the procedure, while the filter's employee
                    // id is sent two lines below under @CreatorName.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@StartCreateDate", DbType.String, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@EndCreateDate", DbType.String, filter.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@CreatorName", DbType.String, filter.ChvEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // Output parameter that the procedure fills with the number of rows matching
                    // the filter, before paging.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 14);

                    // The data set is fully read first; only then is the output count read, since
                    // output values are available only after the command completes.
                    var result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // An unboxing cast, so the returned value must be an Int32. If pageSize is 20
                    // and the filter matches 45 rows, the table holds at most 20 rows while
                    // totalCount is 45.
                    totalCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");
                    return result;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 按报价单标志获取审核列表信息
        /// </summary>
        /// <param name="TypeId">报价单标志</param>
        /// <returns></returns>
        public DataTable SelectNextCheck(string TypeId)
        {
            // Picks the first unanswered signer in ID order. ISNULL turns a missing opinion into
            // 'Null', so rows with no opinion match, and Style must be 'Signatary'. For example,
            // if signer rows 5, 6 and 7 exist and only row 5 has an opinion, row 6 is returned; if
            // every signer has answered, the table is empty.
            var cmdText =
                "SELECT TOP 1 * FROM [CRM_ProPriceCoEmployee] " +
                "WHERE [ProPriceTypeID]=@TypeId and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The parameter is added under the bare name TypeId, which is matched to
                    // @TypeId in the query text.
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 通过报价单ID取得往来单位ID
        /// </summary>
        /// <param name="TypeId">报价单ID</param>
        /// <returns></returns>
        public String getPriceInterunit(String TypeId)
        {
            // String.Format with no format arguments returns the text unchanged; the id goes in
            // through the parameter, not through formatting.
            var cmdText = String.Format(
                "SELECT coInterunitTypeID FROM [CRM_ProvidePrice] WHERE [TypeID]=@TypeId");

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    // ExecuteScalar yields the first column of the first row, and that value is
                    // turned into a string.
                    return (DbInstance.ExecuteScalar(dbCommand)).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 返回报价记录数量
        /// </summary>
        public int SelectPriceTotal()
        {
            try
            {
                // Counts every quote in the table, with no filter by user, status or date.
                string cmdText = "select count(*) from CRM_ProvidePrice";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // count(*) comes back as a boxed integer, which Convert.ToInt32 unwraps.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 查找报价单的扩展字段列表
        /// </summary>
        /// <param name="templateID">扩展字段模板标识</param>
        /// <returns></returns>
        public DataTable SelectExtFiledsList(int? templateID)
        {
            try
            {
                // spCRM_PriceExtFieldsList is called with no parameters; the result is its first
                // table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PriceExtFieldsList"))
                {
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 清洗数据-提供报价的摘要和建议正文
        /// </summary>
        /// <param name="topic"></param>
        public void UpdateAbstractAndMobileDescption(PriceDetail topic)
        {
            try
            {
                // Rewrites only the cleaned abstract, the mobile text and the cleaning flag of one
                // quote, leaving every other column as it is.
                using (var dbCommand = DbInstance.GetSqlStringCommand(
                    "update CRM_ProvidePrice set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, topic.MobileDescription);
                    // The cleaning flag is always set to true here, whatever topic.DataCleaningOk
                    // holds, so a row saved through this method counts as cleaned.
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, true);
                    // Rows are matched by TypeID. If the model's TypeID matches no row, the update
                    // affects nothing and raises no error.
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, topic.TypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
