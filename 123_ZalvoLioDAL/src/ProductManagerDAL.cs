/*
 * Reads and writes product records, and the product lines attached to sales documents in
 * CRM_SalesCoCommodity. Each method builds one DbCommand, either a stored procedure or
 * parameterised SQL text, binds values from a filter, a model object or the current user, and runs
 * it inside a using block. It then returns a DataSet, DataTable, count or procedure result. Every
 * public method except ProductTreeList uses the same catch pattern: CrmCustomException passes
 * through unchanged, while database and other errors are logged with a localized prefix and
 * rethrown as ProgramException. The three linked-product methods first turn a business object type
 * into the numeric coType that separates rows in that table, via GetColType.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Declares no fields, so each call builds and disposes its own command and shares nothing with
    /// other calls except DbInstance, CurrentUserInfo and Logger.
    /// </summary>
    public class ProductManagerDAL : CrmDalBase
    {
        /// <summary>
        ///获取产品列表，返回DataSet
        /// </summary>
        /// <param name="searchFilter">搜索筛选条件对象</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="returnAll">返回数据</param>
        /// <returns>产品列表(主表,分类1,分类2,分类3)</returns>
        public DataSet GetProductList(ProductSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            // The catch order matters: CrmCustomException is listed first so application
            // exceptions reach the caller unwrapped, DbException next so database failures get the
            // data-access message, and Exception last for everything else.
            try
            {
                // The command is disposed when the block exits, including when the return inside
                // it leaves early or an exception is thrown.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CommodityList"))
                {
                    // The filter's StyleTypeId is sent as the procedure's @chvParentID, so the
                    // style chosen in the filter is the value the procedure receives under that
                    // name.
                    DbInstance.AddInParameter(cmd, "@chvParentID", DbType.String, searchFilter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    // Prices are bound as DbType.Double here, while ProductAdd and ProductEdit
                    // bind prices as DbType.Decimal.
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Double, searchFilter.MinPrice);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Double, searchFilter.MaxPrice);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.Int32, searchFilter.Classification3);
                    // The current user's TypeID is not part of the filter; it is read at call time
                    // and sent with the query.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // SortFields is passed as one string and is not checked here, so its format is
                    // whatever the procedure accepts.
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortFields);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    // returnAll is forwarded as an int without interpretation; pageIndex and
                    // pageSize are forwarded the same way.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    // The whole DataSet is returned without choosing a table, so callers must
                    // index the result tables by position in the order the procedure emits them.
                    DataSet productSet = DbInstance.ExecuteDataSet(cmd);
                    return productSet;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the application exception.
                throw;
            }
            catch (DbException exc)
            {
                // The full exception text, including its stack trace, goes only to the log, behind
                // the localized data-access prefix and a line break.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                // Only the message text is carried into ProgramException and no inner exception is
                // attached, so callers see the message but not the original exception object.
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                // Any other failure, such as a null searchFilter dereferenced while binding, is
                // logged with the unknown-error prefix instead.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
        /// <summary>
        /// Pages through products that can be linked to a given object (CoObjectA with
        /// CoObjectATypeID). It returns only the first result table and reports the total count
        /// through RowCount.
        /// </summary>
        public DataTable SelectCoProductList(ProductSearchFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoCommodityAddList"))
                {
                    DbInstance.AddInParameter(cmd, "@StyleTypeId", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@ObjectA", DbType.String, filter.CoObjectA);
                    DbInstance.AddInParameter(cmd, "@ObjectATypeID", DbType.String, filter.CoObjectATypeID);
                    // Keywords pass through ReplaceSqlInjectChar before binding, so the procedure
                    // receives that method's output rather than the raw text; GetProductList binds
                    // its keywords unchanged.
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@MinPrice", DbType.Double, filter.MinPrice);
                    DbInstance.AddInParameter(cmd, "@MaxPrice", DbType.Double, filter.MaxPrice);
                    DbInstance.AddInParameter(cmd, "@Classification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@Classification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@Classification3", DbType.Int32, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // ExceludeTypeIds is sent as a single string, so any list of IDs must already
                    // be joined in the form the procedure expects.
                    DbInstance.AddInParameter(cmd, "@exceludes", DbType.String, filter.ExceludeTypeIds);                    
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The size 4 matches a 32-bit integer; the value is only available after the
                    // command has run.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "@SortField", DbType.String, filter.SortFields);

                    // Only Tables[0] is used; if the procedure returned no result set, indexing it
                    // throws and the general catch below turns that into a ProgramException.
                    DataTable proc = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output parameter is read only when the page has rows. For example,
                    // asking for page 9 of a 3-page result returns an empty table, and RowCount is
                    // then 0 whatever the procedure wrote to @RowCount.
                    if (proc.Rows.Count > 0)
                    {
                        // The unboxing cast needs an int value; a DBNull in @RowCount would throw
                        // InvalidCastException and be wrapped by the general catch.
                        RowCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    }
                    else
                    {
                        RowCount = 0;
                    }
                    return proc;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获取关联产品列表
        /// </summary>
        /// <param name="mainObjectType">主对象类型</param>
        /// <param name="mainObjectId">主对象Id</param>
        /// <returns>关联记录集</returns>
        public DataTable SelectCoProductList(CrmBizObjectType mainObjectType, string mainObjectId,int pageIndex=-1,int pageSize=30)
        {
            try
            {
                // Lists products already linked to one business object, with paging passed
                // through; unlike the filtered overload it reports no total count.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    // The main object's type enum is turned into its database string by
                    // CrmBizObjectTypeDBMap, and the other side of the link is fixed to Products.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Products));
                    // The maximum record count is always sent as 0 here, so paging comes only from
                    // pageIndex and pageSize.
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount",DbType.Int32,0);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The defaults pageIndex -1 and pageSize 30 are forwarded unchanged; the
                    // procedure decides what -1 means.
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    DataSet dataSet = DbInstance.ExecuteDataSet(cmd);
                    // Any further result tables the procedure may return are dropped; only the
                    // first is handed back.
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获取产品详细信息
        /// </summary>
        /// <param name="TypeID">产品ID</param>
        /// <returns>产品详细信息数据集</returns>
        public DataSet GetProductInfo(string TypeID)
        {
            // CRM_Department and CRM_CommodityStyle are joined with INNER JOIN, so a product whose
            // Department or Style has no matching row returns no row at all. The three
            // classifications and the creator use LEFT JOIN, so their names come back NULL when
            // unmatched, except CreatorName, which isnull turns into an empty string.
            string sql = @"SELECT a.*,
                                    c.[Name] AS [Classification1Name],
                                    d.[Name] AS [Classification2Name],
                                    e.[Name] AS [Classification3Name] ,
                                    f.Name as DepartmentName,
                                    g.Name as StyleName,
                                    CreatorName=isnull(h.name,'') 
	                            FROM [CRM_Commodity] AS a
	                            LEFT JOIN [CRM_CommodityClassification1] AS c ON c.[ID] = a.[Classification1]
	                            LEFT JOIN [CRM_CommodityClassification2] AS d ON d.[ID] = a.[Classification2]
	                            LEFT JOIN [CRM_CommodityClassification3] AS e ON e.[ID] = a.[Classification3]
	                            inner JOIN [CRM_Department] AS f ON f.[TypeID] = a.[Department]
	                            inner JOIN [CRM_CommodityStyle] AS g ON g.[TypeID] = a.[Style] 
                                LEFT JOIN [CRM_Employee] as h on h.TypeID=a.CreatorTypeID WHERE a.TypeID = @TypeID";

            try
            {

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The ID is bound as a parameter rather than spliced into the SQL text, so the
                    // statement text stays fixed for every call.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);

                    // An unknown TypeID yields a DataSet whose first table has no rows, not an
                    // exception; callers must check the row count.
                    DataSet productSet = DbInstance.ExecuteDataSet(cmd);
                    return productSet;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获取产品列表,用于打印
        /// </summary>
        /// <param name="serviceTypeID">单据TypeID</param>
        /// <returns>产品列表</returns>
        public DataTable SelectProductForPrint(string serviceTypeID)
        {
            // The literal 5 is the same coType value that GetColType returns for DeliverNotice, so
            // lines stored under other document types are not returned for printing.
            string sql = "select * from vwCRM_BillProductDetail where CoSalesTypeID=@ServiceTypeID and coType=5";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, serviceTypeID);
                    // The command is executed as a DataSet and only its first table is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 新增产品
        /// </summary>
        /// <param name="pdInfo">产品对象</param>
        /// <param name="ProductTypeId">输出的TypeId</param>
        /// <returns>返回结果</returns>
        public string ProductAdd(ProductInfo pdInfo, out string ProductTypeId)
        {
            try
            {
                // Creates a product through spCRM_CommodityAdd. The method returns the procedure's
                // return value as text and hands back the new product's TypeID through the out
                // parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CommodityAdd"))
                {
                    // The creator comes from pdInfo.CreatorTypeID, not from CurrentUserInfo, so
                    // the caller must set it before calling.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, pdInfo.Style);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, pdInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, pdInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, pdInfo.Name);
                    DbInstance.AddInParameter(cmd, "@chvUnit", DbType.String, pdInfo.Unit);
                    DbInstance.AddInParameter(cmd, "@numPrice", DbType.Decimal, pdInfo.Price);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, pdInfo.Description);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, pdInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, pdInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.Int32, pdInfo.Classification3);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, pdInfo.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, pdInfo.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, pdInfo.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, pdInfo.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, pdInfo.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, pdInfo.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, pdInfo.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, pdInfo.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, pdInfo.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, pdInfo.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, pdInfo.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, pdInfo.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, pdInfo.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, pdInfo.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, pdInfo.Field15);
                    // Despite the chv prefixes, cost price is bound as Decimal, and the cost and
                    // free-repair round and unit values are bound as Int32; the parameter names
                    // must still match the procedure exactly.
                    DbInstance.AddInParameter(cmd, "@chvCostsPrice", DbType.Decimal, pdInfo.CostsPrice);
                    DbInstance.AddInParameter(cmd, "@chvCostRound", DbType.Int32, pdInfo.CostRound);
                    DbInstance.AddInParameter(cmd, "@chvCostUnit", DbType.Int32, pdInfo.CostUnit);
                    DbInstance.AddInParameter(cmd, "@chvRepariRound", DbType.Int32, pdInfo.FreeRepairRound);
                    DbInstance.AddInParameter(cmd, "@chvRepariUnit", DbType.Int32, pdInfo.FreeRepairUnit);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, pdInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, pdInfo.DepartmentRange);
                    DbInstance.AddInParameter(cmd, "@intIsOrderFormShow", DbType.Int32, pdInfo.IsOrderFormShow);
                    DbInstance.AddInParameter(cmd, "@intIsOrderFormPriceShow", DbType.Int32, pdInfo.IsOrderFormPriceShow);
                    // The output parameter allows up to 30 characters for the generated TypeID.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);

                    // The return-value parameter collects the procedure's RETURN value; it is
                    // declared as DbType.String and converted to text below.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // ExecuteScalar's own result is discarded; it is used only to run the
                    // procedure, after which the return and output parameters can be read.
                    DbInstance.ExecuteScalar(cmd);
                    // The return value is read through cmd.Parameters directly rather than
                    // GetParameterValue; both read the command after execution.
                    string returnStr = cmd.Parameters["@return"].Value.ToString();
                    // The TypeID is set only on success; if an exception is thrown, the method
                    // exits through the catch blocks and the out value is never used.
                    ProductTypeId = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    return returnStr;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 编辑产品
        /// </summary>
        /// <param name="pdInfo">产品对象</param>
        /// <returns>返回结果</returns>
        public string ProductEdit(ProductInfo pdInfo)
        {
            try
            {
                // Updates an existing product with the same field set as ProductAdd, keyed by
                // pdInfo.TypeId. The creator is not sent and no ID comes back; the procedure's
                // return value is the only result.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CommodityEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, pdInfo.Style);
                    // TypeId identifies the row to change.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, pdInfo.TypeId);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, pdInfo.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, pdInfo.Name);
                    DbInstance.AddInParameter(cmd, "@chvUnit", DbType.String, pdInfo.Unit);
                    DbInstance.AddInParameter(cmd, "@numPrice", DbType.Decimal, pdInfo.Price);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, pdInfo.Description);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, pdInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, pdInfo.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.Int32, pdInfo.Classification3);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, pdInfo.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, pdInfo.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, pdInfo.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, pdInfo.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, pdInfo.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, pdInfo.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, pdInfo.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, pdInfo.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, pdInfo.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, pdInfo.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, pdInfo.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, pdInfo.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, pdInfo.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, pdInfo.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, pdInfo.Field15);
                    DbInstance.AddInParameter(cmd, "@chvCostsPrice", DbType.Decimal, pdInfo.CostsPrice);
                    DbInstance.AddInParameter(cmd, "@chvCostRound", DbType.Int32, pdInfo.CostRound);
                    DbInstance.AddInParameter(cmd, "@chvCostUnit", DbType.Int32, pdInfo.CostUnit);
                    DbInstance.AddInParameter(cmd, "@chvRepariRound", DbType.Int32, pdInfo.FreeRepairRound);
                    DbInstance.AddInParameter(cmd, "@chvRepariUnit", DbType.Int32, pdInfo.FreeRepairUnit);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, pdInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, pdInfo.DepartmentRange);
                    DbInstance.AddInParameter(cmd, "@intIsOrderFormShow", DbType.Int32, pdInfo.IsOrderFormShow);
                    DbInstance.AddInParameter(cmd, "@intIsOrderFormPriceShow", DbType.Int32, pdInfo.IsOrderFormPriceShow);
                    // As in ProductAdd, ExecuteScalar's result is ignored and the return-value
                    // parameter holds the procedure's result, converted with ToString.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteScalar(cmd);
                    string returnStr = cmd.Parameters["@return"].Value.ToString();
                    return returnStr;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 删除产品
        /// </summary>
        /// <param name="TypeID">产品ID，多个以逗号分隔</param>
        public void ProductRemove(string TypeID)
        {
            try
            {
                // A null TypeID becomes an empty string, and RemoveEmptyEntries drops empty
                // pieces. For example, "A01,,'B02'" splits into two entries, and a null or ""
                // input gives zero entries.
                string[] typeIds = (TypeID ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // With no IDs the method returns before touching the database, avoiding an IN ()
                // clause with nothing in it.
                if (typeIds.Length == 0)
                {
                    return;
                }
                // One numbered placeholder is made per ID, e.g. @TypeId0 and @TypeId1 for two IDs.
                // The SQL text therefore contains only generated names, and the IDs travel as
                // parameter values.
                string[] paramNames = new string[typeIds.Length];
                for (int i = 0; i < typeIds.Length; i++)
                {
                    paramNames[i] = "@TypeId" + i;
                }
                // For two IDs the statement reads DELETE FROM CRM_Commodity WHERE TypeID
                // IN(@TypeId0,@TypeId1).
                string strsql = "DELETE FROM CRM_Commodity WHERE TypeID IN(" + string.Join(",", paramNames) + ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strsql))
                {
                    for (int i = 0; i < typeIds.Length; i++)
                    {
                        // Whitespace is trimmed before single quotes, so " 'B02' " becomes B02. A
                        // piece that is only spaces survives the split and is bound as an empty
                        // string.
                        DbInstance.AddInParameter(cmd, paramNames[i], DbType.String, typeIds[i].Trim().Trim('\''));
                    }
                    // Deleting an ID that matches no row is not an error; the affected-row count
                    // is not checked.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获取数量
        /// </summary>
        /// <returns>数量</returns>
        public int SelectCommodityTotal()
        {
            try
            {
                // Counts every row in CRM_Commodity with no filter; the current user is not
                // applied.
                string sql = "select count(*) from CRM_Commodity";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Convert.ToInt32 turns the scalar returned by count(*) into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获取产品树列表
        /// </summary>
        /// <returns></returns>
        public DataSet ProductTreeList()
        {
            // Style rows are ordered by ParentTypeID, then SortOrder, so the children of each
            // parent come back together in display order for building a tree.
            string strsql = @"SELECT * FROM CRM_CommodityStyle order by ParentTypeID,SortOrder";

            // This method has no try/catch, so a database error reaches the caller as raised,
            // without being logged or wrapped in ProgramException.
            var ds = DbInstance.ExecuteDataSet(CommandType.Text, strsql);

            return ds;

        }


        /// <summary>
        /// 获取对象类型
        /// </summary>
        /// <param name="objecttype"></param>
        /// <returns></returns>
        private int GetColType(CrmBizObjectType objecttype)
        {
            // Maps the five supported business object types to the coType codes 1 to 5 stored in
            // CRM_SalesCoCommodity. The linked-product methods call it before building their SQL,
            // so an unsupported type fails before any database access.
            switch (objecttype)
            {
                case CrmBizObjectType.SalesForecast://预计销售
                    {
                        return 4;
                    }
                case CrmBizObjectType.Opportunity://销售机会
                    {
                        return 1;
                    }
                case CrmBizObjectType.Presales://销售报价
                    {
                        return 2;
                    }
                case CrmBizObjectType.CustomerOrder://客户订单
                    {
                        return 3;
                    }
                case CrmBizObjectType.DeliverNotice:
                    {
                        return 5;
                    }
                default:
                    {
                        // Every other type is rejected with a BusinessException; this is thrown
                        // inside the callers' try blocks, so it passes through their catch
                        // handlers.
                        throw new BusinessException("不支持的类型");
                    }
            }
        }

        /// <summary>
        /// 获取关联产品列表
        /// </summary>
        /// <param name="coObjectID">关联对象ID</param>
        /// <returns>关联产品列表</returns>
        public DataTable GetProductList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                // Resolving coType first means an unsupported objecttype throws before the query
                // is built or run.
                var coType = GetColType(objecttype);
                // A stored discount of '0.00' is reported as 1, and the line's Sum column is
                // aliased TotalPrice. Description is selected twice, once in full and once as its
                // first five characters, both under the alias Description, so the returned table
                // gets two columns from the same alias.
                string sql =
                    @"SELECT a.CommodityTypeID,a.Qty As Amount,a.Price,case when a.discount='0.00' then 1 else a.discount end as discount,a.Sum as TotalPrice,a.Note as Summary,b.Description,
                                b.Name,b.SerialNumber,b.Field1,b.Unit,left(b.Description,5) as Description,c.Name as Classification1Name  
                                FROM CRM_SalesCoCommodity A Left Join Crm_Commodity B on (A.CommodityTypeID = B.TypeID) Left Join CRM_CommodityClassification1 c on (B.Classification1 = c.ID)  
                                WHERE CoSalesTypeID=@ObjectID and coType=@type";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The ID passes through ReplaceSqlInjectChar before binding, so rows match on
                    // that method's output.
                    DbInstance.AddInParameter(cmd, "@ObjectID", DbType.String, coObjectID.ReplaceSqlInjectChar());
                    // The coType is bound as its text form, e.g. CustomerOrder gives 3 and is sent
                    // as "3", whereas InsertProduct and DeleteProduct bind it as Int32.
                    DbInstance.AddInParameter(cmd, "@type", DbType.String, coType.ToString());

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 插入产品
        /// </summary>
        /// <param name="product">产品对象</param>
        public void InsertProduct(string typeId, ProductSelectInfo product, CrmBizObjectType objecttype)
        {
            try
            {
                // The coType is resolved before the product's defaults are filled in, so an
                // unsupported type throws before the product object is changed.
                var coType = GetColType(objecttype);
                // These defaults are written back into the caller's product object, so the caller
                // sees the filled-in values after the call. Null or empty TypeId and Summary
                // become empty strings.
                product.TypeId = !string.IsNullOrEmpty(product.TypeId) ? product.TypeId : string.Empty;
                // Null amounts and prices are stored as 0, so no NULL is sent for quantity, price
                // or total.
                product.Amount = product.Amount ?? 0M;
                product.Price = product.Price ?? 0M;
                product.TotalPrice = product.TotalPrice ?? 0M;
                // A missing discount is stored as 1, the same value GetProductList shows in place
                // of a stored '0.00'.
                product.Discount = product.Discount ?? 1;
                product.Summary = !string.IsNullOrEmpty(product.Summary) ? product.Summary : string.Empty;

                // TotalPrice is taken from the product as supplied and is not computed from
                // quantity, price and discount here.
                string sql = @"INSERT INTO CRM_SalesCoCommodity (CoSalesTypeID,CoType,CommodityTypeID,Qty,Price,Sum,Discount,Note) VALUES 
                                (@TypeID,@type,@ProductTypeID,@Qty,@Price,@TotalPrice,@Discount,@Note)";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The owning document's ID passes through ReplaceSqlInjectChar before binding,
                    // so the row is stored under that method's output.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, product.TypeId);
                    DbInstance.AddInParameter(cmd, "@Qty", DbType.Decimal, product.Amount);
                    DbInstance.AddInParameter(cmd, "@Price", DbType.Decimal, product.Price);
                    DbInstance.AddInParameter(cmd, "@TotalPrice", DbType.Decimal, product.TotalPrice);
                    DbInstance.AddInParameter(cmd, "@Discount", DbType.Decimal, product.Discount);
                    DbInstance.AddInParameter(cmd, "@Note", DbType.String, product.Summary);
                    // The coType from GetColType is stored with each line, so the same document ID
                    // can own separate product lists for different object types.
                    DbInstance.AddInParameter(cmd, "@type", DbType.Int32, coType);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 删除关联产品
        /// </summary>
        /// <param name="typeId">关联对象ID</param>
        public void DeleteProduct(string typeId, CrmBizObjectType objecttype)
        {
            try
            {
                // Resolving the coType first means an unsupported objecttype throws before
                // anything is deleted.
                var coType = GetColType(objecttype);
                // Removes every product line of one document for the given coType only; lines
                // stored under other coType values for the same ID are kept.
                string sql = @"DELETE FROM CRM_SalesCoCommodity where CoSalesTypeID=@TypeID and coType=@type";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The ID is bound as given, without the ReplaceSqlInjectChar call that
                    // InsertProduct applies to it.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@type", DbType.Int32, coType);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
    }
}
