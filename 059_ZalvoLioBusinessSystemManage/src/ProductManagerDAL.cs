#region Summary

//*********************************************
// 文 件 名:ProductManagerDAL.cs
// 文件功能描述：产品维护
//*********************************************

#endregion


using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

using ZalvoLio.Model;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// Reads and writes product records and the product lines attached to business bills, building
    /// one DbCommand per call through the inherited DbInstance and running either a stored
    /// procedure or parameterised SQL text. Product rows in CRM_Commodity are listed, read, added,
    /// edited and deleted, while bill lines in CRM_SalesCoCommodity are keyed by a bill ID plus a
    /// numeric coType that GetColType derives from a CrmBizObjectType. The class declares no
    /// fields, so its methods share nothing but DbInstance and need no particular call order. Every
    /// public method except ProductTreeList follows one error pattern: CrmCustomException is
    /// rethrown untouched, and database or other failures are logged through Logger and rethrown as
    /// ProgramException carrying only the original message.
    /// </summary>
    public class ProductManagerDAL : CrmDalBase
    {
        #region 查询

        /// <summary>
        /// 产品列表
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="searchFilter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public DataSet GetProductList(string CurrentTypeID, ProductSearchFilter searchFilter,int pageIndex,int pageSize,int returnAll)
        {
            // The catch order matters: CrmCustomException goes out unchanged, DbException has to
            // come before the general Exception clause because C# rejects a catch made unreachable
            // by an earlier one, and anything left is logged and wrapped.
            try
            {
                // The using block disposes the command whether the DataSet is returned or an
                // exception leaves the block.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CommodityList"))
                {
                    // Every filter value is bound as a parameter rather than joined into SQL text;
                    // only Keywords is also passed through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "@chvParentID", DbType.String, searchFilter.StyleTypeId);
                    // A null, empty or whitespace keyword is sent as string.Empty, so the
                    // procedure never gets NULL here; for example "   " is sent as "" while "pump"
                    // is sent after ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Double, searchFilter.MinPrice);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Double, searchFilter.MaxPrice);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, searchFilter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, searchFilter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, searchFilter.Classification3);
                    // CurrentTypeID is forwarded unchanged to @chvEmployeeTypeID; any row
                    // restriction based on it happens inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, searchFilter.SortFields);
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    // pageIndex, pageSize and returnAll are forwarded without range checks, so
                    // paging rules such as where page numbering starts are decided by the
                    // procedure.
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);

                    // Every result set the procedure produces stays in the returned DataSet, so
                    // callers pick tables by index.
                    return DbInstance.ExecuteDataSet(dbCommand);

                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original exception object and its stack trace, so custom
                // errors reach callers unwrapped.
                throw;
            }
            catch (DbException e)
            {
                // The log line holds the localized data-access text, a CRLF, then the full
                // exception with its stack trace; this is the only place that detail is kept.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                // ProgramException is built from the message string alone, so callers receive no
                // reference to the DbException.
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure is logged under the unknown-error text and wrapped the same
                // way as database errors.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 往来单据产品列表
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="RowCount"></param>
        /// <returns></returns>
        public DataTable SelectCoProductList(string CurrentTypeID, ProductSearchFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                // Unlike GetProductList, this procedure also takes the counterpart object and an
                // exclusion list and reports the total match count through an output parameter.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoCommodityAddList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeId", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ObjectA", DbType.String, filter.CoObjectA);
                    DbInstance.AddInParameter(dbCommand, "@ObjectATypeID", DbType.String, filter.CoObjectATypeID);
                    DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@MinPrice", DbType.Double, filter.MinPrice);
                    DbInstance.AddInParameter(dbCommand, "@MaxPrice", DbType.Double, filter.MaxPrice);
                    DbInstance.AddInParameter(dbCommand, "@Classification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@Classification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@Classification3", DbType.Int32, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentTypeID);
                    // ExceludeTypeIds is sent as one string; any splitting of it is left to the
                    // procedure.
                    DbInstance.AddInParameter(dbCommand, "@exceludes", DbType.String, filter.ExceludeTypeIds);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // @RowCount is an Int32 output parameter of size 4; its value only exists
                    // after the command has executed.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);
                    DbInstance.AddInParameter(dbCommand, "@SortField", DbType.String, filter.SortFields);

                    // Only the first table is returned and any further result sets are dropped; if
                    // the procedure returns no result set, Tables[0] throws and the call ends in
                    // ProgramException.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output count is read only when the returned page has rows; for example,
                    // asking for a page beyond the last one returns an empty table with RowCount 0
                    // even if earlier pages held matches.
                    if (dt.Rows.Count > 0)
                    {
                        // The out parameter must be assigned on every path before returning, which
                        // both branches do.
                        RowCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");
                    }
                    else
                    {
                        // An empty page reports zero without reading @RowCount at all.
                        RowCount = 0;
                    }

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
        /// 产品详细
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataSet GetProductInfo(string TypeID)
        {
            // Returns one product with the display names of its three classifications, department,
            // style, editor and creator. Department and style use inner joins, so a product whose
            // Department or Style has no matching row returns no row; missing classifications or
            // editor give NULL names, and a missing creator gives an empty CreatorName through
            // isnull.
            string sqlStr = @"SELECT a.*,
                                    c.[Name] AS [Classification1Name],
                                    d.[Name] AS [Classification2Name],
                                    e.[Name] AS [Classification3Name] ,
                                    f.Name as DepartmentName,
                                    g.Name as StyleName,ed.Name as EditorName,
                                    CreatorName=isnull(h.name,'') 
	                            FROM [CRM_Commodity] AS a
	                            LEFT JOIN [CRM_CommodityClassification1] AS c ON c.[ID] = a.[Classification1]
	                            LEFT JOIN [CRM_CommodityClassification2] AS d ON d.[ID] = a.[Classification2]
	                            LEFT JOIN [CRM_CommodityClassification3] AS e ON e.[ID] = a.[Classification3]
	                            inner JOIN [CRM_Department] AS f ON f.[TypeID] = a.[Department]
	                            inner JOIN [CRM_CommodityStyle] AS g ON g.[TypeID] = a.[Style] 
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN [CRM_Employee] as h on h.TypeID=a.CreatorTypeID WHERE a.TypeID = @TypeID";
                        

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // TypeID is bound as a parameter, so it is compared as a literal value and
                    // never becomes part of the SQL text.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, TypeID);

                    // The single SELECT yields one table, which is empty rather than absent when
                    // no product matches.
                    return DbInstance.ExecuteDataSet(dbCommand);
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
        /// 打印产品
        /// </summary>
        /// <param name="serviceTypeID"></param>
        /// <returns></returns>
        public DataTable SelectProductForPrint(string serviceTypeID)
        {
            // Reads all bill lines for one bill ID for printing; the literal coType 5 is the code
            // GetColType assigns to CrmBizObjectType.SERVICE, so only lines stored under that code
            // come back.
            string sqlStr = @"select * from vwCRM_BillProductDetail where CoSalesTypeID=@ServiceTypeID and coType=5";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ServiceTypeID", DbType.String, serviceTypeID);
                    // Only the first table is taken; an unknown ID gives an empty table, not null.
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

        #region 编辑

        /// <summary>
        /// 产品维护-增加
        /// </summary>
        /// <param name="pdInfo"></param>
        /// <param name="ProductTypeId"></param>
        /// <returns></returns>
        public string ProductAdd(ProductInfo pdInfo, out string ProductTypeId)
        {
            try
            {
                // The add procedure receives every product field and sends back the new product's
                // TypeID through @chvTypeID and a status through its return value, both read after
                // execution.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CommodityAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, pdInfo.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, pdInfo.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, pdInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, pdInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvUnit", DbType.String, pdInfo.Unit);
                    DbInstance.AddInParameter(dbCommand, "@numPrice", DbType.Decimal, pdInfo.Price);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, pdInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, pdInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, pdInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, pdInfo.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, pdInfo.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, pdInfo.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, pdInfo.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, pdInfo.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, pdInfo.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField6", DbType.String, pdInfo.Field6);
                    DbInstance.AddInParameter(dbCommand, "@chvField7", DbType.String, pdInfo.Field7);
                    DbInstance.AddInParameter(dbCommand, "@chvField8", DbType.String, pdInfo.Field8);
                    DbInstance.AddInParameter(dbCommand, "@chvField9", DbType.String, pdInfo.Field9);
                    DbInstance.AddInParameter(dbCommand, "@chvField10", DbType.String, pdInfo.Field10);
                    DbInstance.AddInParameter(dbCommand, "@chvField11", DbType.String, pdInfo.Field11);
                    DbInstance.AddInParameter(dbCommand, "@chvField12", DbType.String, pdInfo.Field12);
                    DbInstance.AddInParameter(dbCommand, "@chvField13", DbType.String, pdInfo.Field13);
                    DbInstance.AddInParameter(dbCommand, "@chvField14", DbType.String, pdInfo.Field14);
                    DbInstance.AddInParameter(dbCommand, "@chvField15", DbType.String, pdInfo.Field15);
                    // These cost and free-repair parameters carry chv prefixes yet are bound as
                    // Decimal and Int32; the DbType given here, not the name prefix, decides how
                    // each value is sent.
                    DbInstance.AddInParameter(dbCommand, "@chvCostsPrice", DbType.Decimal, pdInfo.CostsPrice);
                    DbInstance.AddInParameter(dbCommand, "@chvCostRound", DbType.Int32, pdInfo.CostRound);
                    DbInstance.AddInParameter(dbCommand, "@chvCostUnit", DbType.Int32, pdInfo.CostUnit);
                    DbInstance.AddInParameter(dbCommand, "@chvRepariRound", DbType.Int32, pdInfo.FreeRepairRound);
                    DbInstance.AddInParameter(dbCommand, "@chvRepariUnit", DbType.Int32, pdInfo.FreeRepairUnit);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, pdInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, pdInfo.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@intIsOrderFormShow", DbType.Int32, pdInfo.IsOrderFormShow);
                    DbInstance.AddInParameter(dbCommand, "@intIsOrderFormPriceShow", DbType.Int32, pdInfo.IsOrderFormPriceShow);

                    // The output size of 30 sets how many characters of the generated TypeID the
                    // command can carry back.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String,30);
                    // A ReturnValue parameter collects the procedure's return code, which becomes
                    // this method's string result.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.String, System.Data.ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // ExecuteScalar runs the procedure; its scalar result is ignored because the
                    // outcome is taken only from the parameters.
                    DbInstance.ExecuteScalar(dbCommand);
                    // The return and output parameters are read after execution, since their
                    // values are only filled in once the procedure has run.
                    string result = dbCommand.Parameters["@return"].Value.ToString();
                    // ProductTypeId is set only on the success path; on any exception the method
                    // throws, so callers get no ID from a failed add.
                    ProductTypeId = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    return result;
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
        /// 产品维护-编辑
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="pdInfo"></param>
        /// <returns></returns>
        public string ProductEdit(string userTypeId, ProductInfo pdInfo)
        {
            try
            {
                // Takes the same parameter set as ProductAdd, except that TypeId picks the
                // existing row instead of coming back as output, and the editor's ID takes the
                // place of the creator's.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CommodityEdit"))
                {


                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, pdInfo.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, pdInfo.TypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, pdInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, pdInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvUnit", DbType.String, pdInfo.Unit);
                    DbInstance.AddInParameter(dbCommand, "@numPrice", DbType.Decimal, pdInfo.Price);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, pdInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, pdInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, pdInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, pdInfo.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, pdInfo.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, pdInfo.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, pdInfo.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, pdInfo.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, pdInfo.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField6", DbType.String, pdInfo.Field6);
                    DbInstance.AddInParameter(dbCommand, "@chvField7", DbType.String, pdInfo.Field7);
                    DbInstance.AddInParameter(dbCommand, "@chvField8", DbType.String, pdInfo.Field8);
                    DbInstance.AddInParameter(dbCommand, "@chvField9", DbType.String, pdInfo.Field9);
                    DbInstance.AddInParameter(dbCommand, "@chvField10", DbType.String, pdInfo.Field10);
                    DbInstance.AddInParameter(dbCommand, "@chvField11", DbType.String, pdInfo.Field11);
                    DbInstance.AddInParameter(dbCommand, "@chvField12", DbType.String, pdInfo.Field12);
                    DbInstance.AddInParameter(dbCommand, "@chvField13", DbType.String, pdInfo.Field13);
                    DbInstance.AddInParameter(dbCommand, "@chvField14", DbType.String, pdInfo.Field14);
                    DbInstance.AddInParameter(dbCommand, "@chvField15", DbType.String, pdInfo.Field15);
                    DbInstance.AddInParameter(dbCommand, "@chvCostsPrice", DbType.Decimal, pdInfo.CostsPrice);
                    DbInstance.AddInParameter(dbCommand, "@chvCostRound", DbType.Int32, pdInfo.CostRound);
                    DbInstance.AddInParameter(dbCommand, "@chvCostUnit", DbType.Int32, pdInfo.CostUnit);
                    DbInstance.AddInParameter(dbCommand, "@chvRepariRound", DbType.Int32, pdInfo.FreeRepairRound);
                    DbInstance.AddInParameter(dbCommand, "@chvRepariUnit", DbType.Int32, pdInfo.FreeRepairUnit);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, pdInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, pdInfo.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@intIsOrderFormShow", DbType.Int32, pdInfo.IsOrderFormShow);
                    DbInstance.AddInParameter(dbCommand, "@intIsOrderFormPriceShow", DbType.Int32, pdInfo.IsOrderFormPriceShow);
                    // userTypeId is passed as @EditorTypeId; GetProductInfo reads a.EditorTypeID
                    // to show EditorName.
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddParameter(dbCommand, "@return", DbType.String, System.Data.ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteScalar(dbCommand);
                    // Only the return code comes back, turned into a string; there is no output ID
                    // because the row already has one.
                    string result = dbCommand.Parameters["@return"].Value.ToString();
                    return result;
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

        #region 删除

        /// <summary>
        /// 删除产品
        /// </summary>
        /// <param name="TypeID"></param>
        public void ProductRemove(string TypeID)
        {
            try
            {
                // TypeID is a comma-separated list and each piece gets its own DELETE and
                // parameter; for example "A1,B2" yields two statements matching @typeid0 = "A1"
                // and @typeid1 = "B2". Pieces are not trimmed, so "A1, B2" looks for " B2", an
                // empty string still yields one statement, and a null TypeID throws here and ends
                // in ProgramException.
                string[] typeids = TypeID.Split(',').ToArray();
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < typeids.Length; i++)
                {
                    // Only the loop index goes into the SQL text; the IDs themselves are bound as
                    // parameters.
                    strBuilder.Append(string.Format("DELETE FROM CRM_Commodity WHERE TypeID = @typeid{0};", i));
                }

                // All statements run as one command in one round trip; this method opens no
                // transaction around them.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strBuilder.ToString()))
                {
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        // Parameter i must carry the same index as statement i, which holds
                        // because both loops run over the same array bounds.
                        DbInstance.AddInParameter(dbCommand, string.Format("typeid{0}",i), DbType.String, typeids[i]);
                    }
                 
                    // Rows are removed from CRM_Commodity only; the affected-row count is
                    // discarded, so IDs that match nothing raise no error.
                    DbInstance.ExecuteNonQuery(dbCommand);
                   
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


        /// <summary>
        /// 统计产品数
        /// </summary>
        /// <returns></returns>
        public int SelectCommodityTotal()
        {
            try
            {

                // count(*) covers every product row with no filter applied.
                string sqlStr = @"select count(*) from CRM_Commodity";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    // ExecuteScalar returns an object, which Convert.ToInt32 turns into the count.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));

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
        /// 产品分类列表
        /// </summary>
        /// <returns></returns>
        public DataSet ProductTreeList()
        {
            // Reads the whole style tree in one query, ordered by ParentTypeID and then SortOrder,
            // so the children of one parent arrive together in display order.
            string sqlStr = "SELECT * FROM CRM_CommodityStyle order by ParentTypeID,SortOrder";
            // This method has no try/catch, so database errors reach callers as they are raised
            // rather than as ProgramException.
            return this.DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sqlStr);
        }


        #region 相关产品

        /// <summary>
        /// 相关产品-列表
        /// </summary>
        /// <param name="coObjectID"></param>
        /// <returns></returns>
        public DataTable GetProductList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                // coType is resolved first and inside the try, so an unsupported object type
                // throws BusinessException before any SQL runs.
                int coType = GetColType(objecttype);

                // Lists the product lines of one bill, joined to the product and its first
                // classification; left joins keep a line even when its product or classification
                // row is missing, giving NULL names, and rows come back in ascending a.ID order.
                string sqlStr = @"SELECT a.CommodityTypeID,b.Name,a.Qty As Amount,a.Price,a.Sum as TotalPrice
                                ,a.discount,a.DiscountPrice,a.DiscountSum
                                ,a.TaxRate,a.TaxPrice,a.TaxSum,a.Tax,a.Note as Summary,b.Description
                                ,b.SerialNumber,b.Field1,b.Unit,left(b.Description,5) as Description,c.Name as Classification1Name 
                                ,a.Num1,a.Num2,a.Num3,a.Date1,a.Date2,a.Text1,a.Text2,a.Text3,a.Text4,a.Text5
                                FROM CRM_SalesCoCommodity A Left Join Crm_Commodity B on (A.CommodityTypeID = B.TypeID) Left Join CRM_CommodityClassification1 c on (B.Classification1 = c.ID)  
                                WHERE CoSalesTypeID=@ObjectID and coType=@type order by a.ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The bill ID passes through ReplaceSqlInjectChar before it is bound, the same
                    // call InsertProduct applies before storing it.
                    DbInstance.AddInParameter(dbCommand, "@ObjectID", DbType.String, coObjectID.ReplaceSqlInjectChar());
                    // coType is sent as its decimal string and compared with the coType column;
                    // for example ORDER gives "1".
                    DbInstance.AddInParameter(dbCommand, "@type", DbType.String, coType.ToString());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 相关产品-列表
        /// </summary>
        /// <param name="coObjectID"></param>
        /// <returns></returns>
        public DataTable GetProductMoreList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                // Accepts several bill IDs separated by commas and builds one placeholder per ID;
                // for example "X,Y" gives IN(@typeid0,@typeid1).
                string[] typeids = coObjectID.Split(',').ToArray();
                List<string> strParam = new List<string>();
                for (int j = 0; j < typeids.Length; j++)
                {
                    strParam.Add(string.Format("@typeid{0}", j));
                }
                // As in the single-bill list, an unsupported type throws BusinessException here
                // before any SQL is built.
                int coType = GetColType(objecttype);

                // Returns the same columns as the single-bill list plus CoSalesTypeID, which tells
                // callers which bill each line belongs to, since lines of all listed bills come
                // back in one table with no ORDER BY. A NULL or zero discount is reported as 1, so
                // NULL gives 1 while 0.9 stays 0.9.
                string sqlStr = @"SELECT a.CoSalesTypeID,a.CommodityTypeID,b.Name,a.Qty As Amount,a.Price,a.Sum as TotalPrice
                                ,case WHEN ISNULL(a.discount,0)=0 then 1 else a.discount end as discount,a.DiscountPrice,a.DiscountSum
                                ,a.TaxRate,a.TaxPrice,a.TaxSum,a.Tax,a.Note as Summary,b.Description
                                ,b.SerialNumber,b.Field1,b.Unit,left(b.Description,5) as Description,c.Name as Classification1Name 
                                ,a.Num1,a.Num2,a.Num3,a.Date1,a.Date2,a.Text1,a.Text2,a.Text3,a.Text4,a.Text5
                                FROM CRM_SalesCoCommodity A Left Join Crm_Commodity B on (A.CommodityTypeID = B.TypeID) Left Join CRM_CommodityClassification1 c on (B.Classification1 = c.ID)  
                                WHERE CoSalesTypeID IN(" + string.Join(",", strParam) + ") and coType=@type";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // coType is bound as a string, as in the single-bill list.
                    DbInstance.AddInParameter(dbCommand, "@type", DbType.String, coType.ToString());
                    // Parameter names are built from the same index range as the IN list, so there
                    // is exactly one bound value for each placeholder.
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, string.Format("typeid{0}", i), DbType.String, typeids[i]);
                    }

                    // Only the first table is returned; IDs with no lines simply add no rows.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 获取对应操作类型
        /// </summary>
        /// <param name="objecttype"></param>
        /// <returns></returns>
        private int GetColType(CrmBizObjectType objecttype)
        {
            // Maps each supported bill type to the coType code stored in CRM_SalesCoCommodity:
            // ORDER 1, DELIVERY 2, INVOICE 3, BID 4, SERVICE 5. Every method here that reads or
            // writes bill lines by type calls it, and SelectProductForPrint uses the SERVICE code
            // 5 as a literal, so a change to these numbers has to reach both places.
            int value = 0;
            switch (objecttype)
            { 
                case CrmBizObjectType.BID:
                    value = 4;
                    break;
                case CrmBizObjectType.ORDER:
                    value = 1;
                    break;
                case CrmBizObjectType.DELIVERY:
                    value = 2;
                    break;
                case CrmBizObjectType.INVOICE:
                    value = 3;
                    break;
                case CrmBizObjectType.SERVICE:
                    value = 5;
                    break;
                default:
                    // Any other type throws BusinessException, so no query ever runs with the
                    // initial value 0.
                    throw new BusinessException("不支持的类型");
            }


            return value;
        }


        /// <summary>
        /// 插入产品
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="product"></param>
        public void InsertProduct(string typeId, BillDetailProductInfo product,CrmBizObjectType objecttype)
        {
            try
            {
                // The coType stored with the line is what lets the list and delete methods, called
                // with the same CrmBizObjectType, find it again.
                int coType = GetColType(objecttype);

                // Inserts one bill line; Total, DiscountTotal and TaxTotal on the model are
                // written to the Sum, DiscountSum and TaxSum columns.
                string Sqlstr = @"INSERT INTO CRM_SalesCoCommodity (CoSalesTypeID,CoType,CommodityTypeID,Qty,Price,Sum,Discount,DiscountPrice,DiscountSum,TaxRate,TaxPrice,TaxSum,Tax,Note,Num1,Num2,Num3,Date1,Date2,Text1,Text2,Text3,Text4,Text5) VALUES 
                                (@TypeID,@type,@ProductTypeID,@Qty,@Price,@TotalPrice,@Discount,@DiscountPrice,@DiscountSum,@TaxRate,@TaxPrice,@TaxSum,@Tax,@Note,@Num1,@Num2,@Num3,@Date1,@Date2,@Text1,@Text2,@Text3,@Text4,@Text5)";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(Sqlstr))
                {
                    // The bill ID is stored after ReplaceSqlInjectChar, the same call
                    // GetProductList applies to the ID it matches on.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    // product.TypeId is the product's ID, stored as CommodityTypeID and later
                    // joined to Crm_Commodity.TypeID in the list queries.
                    DbInstance.AddInParameter(dbCommand, "@ProductTypeID", DbType.String, product.TypeId);
                    DbInstance.AddInParameter(dbCommand, "@Qty", DbType.Decimal, product.Qty);
                    DbInstance.AddInParameter(dbCommand, "@Price", DbType.Decimal, product.Price);
                    DbInstance.AddInParameter(dbCommand, "@TotalPrice", DbType.Decimal, product.Total);
                    DbInstance.AddInParameter(dbCommand, "@Discount", DbType.Decimal, product.Discount);
                    DbInstance.AddInParameter(dbCommand, "@DiscountPrice", DbType.Decimal, product.DiscountPrice);
                    DbInstance.AddInParameter(dbCommand, "@DiscountSum", DbType.Decimal, product.DiscountTotal);
                    DbInstance.AddInParameter(dbCommand, "@TaxRate", DbType.Decimal, product.TaxRate);
                    DbInstance.AddInParameter(dbCommand, "@TaxPrice", DbType.Decimal, product.TaxPrice);
                    DbInstance.AddInParameter(dbCommand, "@TaxSum", DbType.Decimal, product.TaxTotal);
                    DbInstance.AddInParameter(dbCommand, "@Tax", DbType.Decimal, product.Tax);
                    // A null or blank summary is stored as an empty string rather than NULL.
                    DbInstance.AddInParameter(dbCommand, "@Note", DbType.String,string.IsNullOrWhiteSpace(product.Summary)?"":product.Summary);
                    DbInstance.AddInParameter(dbCommand, "@Num1", DbType.Decimal, product.Num1);
                    DbInstance.AddInParameter(dbCommand, "@Num2", DbType.Decimal, product.Num2);
                    DbInstance.AddInParameter(dbCommand, "@Num3", DbType.Decimal, product.Num3);
                    DbInstance.AddInParameter(dbCommand, "@Date1", DbType.DateTime, product.Date1);
                    DbInstance.AddInParameter(dbCommand, "@Date2", DbType.DateTime, product.Date2);
                    DbInstance.AddInParameter(dbCommand, "@Text1", DbType.String, product.Text1);
                    DbInstance.AddInParameter(dbCommand, "@Text2", DbType.String, product.Text2);
                    DbInstance.AddInParameter(dbCommand, "@Text3", DbType.String, product.Text3);
                    DbInstance.AddInParameter(dbCommand, "@Text4", DbType.String, product.Text4);
                    DbInstance.AddInParameter(dbCommand, "@Text5", DbType.String, product.Text5);
                    // coType is bound as Int32 here, while the list queries send it as a string.
                    DbInstance.AddInParameter(dbCommand, "@type", DbType.Int32, coType);

                    // A single INSERT with one VALUES row adds exactly one line, so several lines
                    // need one call each.
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 删除产品
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="objecttype"></param>
        public void DeleteProduct(string typeId,CrmBizObjectType objecttype)
        {
            try
            {
                // As elsewhere, an unsupported type throws BusinessException before the delete is
                // built.
                int coType = GetColType(objecttype);

                // Removes every line of the bill under this bill type in one statement; lines with
                // the same bill ID under another coType are left in place.
                string Sqlstr = "DELETE FROM CRM_SalesCoCommodity where CoSalesTypeID=@TypeID and coType=@type";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(Sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@type", DbType.Int32, coType);
                    
                    // The affected-row count is not checked, so a bill with no lines deletes
                    // nothing and raises no error.
                    DbInstance.ExecuteNonQuery(dbCommand);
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
