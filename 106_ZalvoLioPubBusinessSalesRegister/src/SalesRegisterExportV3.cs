/*
 * Reads reference data from an accounting database and writes sales orders into it, through the
 * DbInstance inherited from OrderDB. The constructor refuses to build an instance unless IsRightDb
 * finds a sysdata user table with a Version row. An order is written in steps: a code from
 * Gp_GetBillCode, the header through Gp_InsertOrderIndex, then in one transaction the detail lines
 * as a DataTable to Gp_UpdateOrderBillDT plus a unit-conversion batch, then the seed through
 * GP_SaveBillCode_Seed. The header, detail and seed steps read BillCode and BillNumberId from
 * their arguments, and all pass bill type 300. The other methods look up ids and names, list
 * stocks and employees, and run paged searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.PubBusiness.IErpDataChange;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// 销售登记数据导入
    /// </summary>
    public class SalesRegisterExportV3 : OrderDB, IExportData
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SalesRegisterExportV3()
        {
            // Validation runs in the constructor, so every method below can assume the connected
            // database has a sysdata table with a Version row; on failure the message from
            // IsRightDb becomes the exception text, and on success that message, which then holds
            // the version text, is discarded.
            string errMsg;
            if (!IsRightDb(out errMsg))
            {
                throw new Exception(errMsg);
            }
        }

        /// <summary>
        /// 判断是否是正确的数据库
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string errMsg)
        {
            // errMsg is assigned before every return, as an out parameter requires; on success it
            // ends up carrying the version text rather than staying empty.
            errMsg = "";
            // ExecuteScalar yields null when no row matches, so null here means sysdata is absent
            // or is not a user table; this first query sits outside the try, so a connection
            // failure here leaves the method as an exception instead of returning false.
            object result = DbInstance.ExecuteScalar(CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的V3数据库!";
                return false;
            }
            else
            {
                // Only the version read is guarded: any exception from it becomes a false return
                // with the exception message prefixed, instead of propagating to the caller.
                try
                {
                    //1.当前版本号
                    result = DbInstance.ExecuteScalar(CommandType.Text, @"select SubValue from sysdata where SubName='Version'");
                    // A missing Version row gives null and fails the check; a row whose SubValue
                    // is SQL NULL comes back as DBNull, which is not null, so it passes and the
                    // version text is empty.
                    if (result == null)
                    {
                        errMsg = "数据库版本错误，请选择正确的数据库版本。";
                        return false;
                    }
                    else
                    {
                        errMsg = "当前程序版本号为：" + result.ToString();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    errMsg = "发生错误：" + ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 判断是否存在往来单位
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="btypeId"></param>
        /// <returns></returns>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Only rows with deleted=0 count; if several live rows share the full name,
                // ExecuteScalar returns the TypeId of the first row the server yields.
                string sql = "select TypeId from btype where fullname=@fullname and deleted=0";
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@fullname", DbType.String, fullname);
                    object result = DbInstance.ExecuteScalar(com);
                    if (result != null)
                    {
                        btypeId = result.ToString();
                        return true;
                    }
                    else
                    {
                        // On a miss the out value is the empty string, not null, so a caller sees
                        // "" together with the false return.
                        btypeId = "";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取库存
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null, empty or whitespace-only parentId falls back to "00000", so the query
                // always lists the children of one parent rather than every stock.
                if (string.IsNullOrWhiteSpace(parentId)) //为空则默认设置为00000仓库类别
                {
                    parentId = "00000";
                }
                string sql = "select * from stock where parId=@parId and deleted=0";
                List<StockInfo> StockList = new List<StockInfo>();
                DataTable dt;
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@parId", DbType.String, parentId);
                    // Tables[0] is the single result set of the select, and each row is passed
                    // whole to the StockInfo constructor in the order returned.
                    dt = DbInstance.ExecuteDataSet(com).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        StockList.Add(new StockInfo(dr));
                    }
                }
                // TotalCount is simply the number of rows read, so it equals List.Count; no paging
                // is done here.
                return new ListAndTotalCount<StockInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = StockList
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取第三方软件中职员列表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Same fallback rule as GetCurrentStockList, with "00001" as the default parent
                // for employees.
                if (string.IsNullOrWhiteSpace(parentId)) //为空则默认设置为00001职员类别
                {
                    parentId = "00001";
                }
                string sql = "select * from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> OpList = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@parId", DbType.String, parentId);
                    // Each employee row with deleted=0 under the parent becomes one
                    // ERPOperatorInfo; rows with other parents are not included.
                    dt = DbInstance.ExecuteDataSet(com).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        OpList.Add(new ERPOperatorInfo(dr));
                    }
                }
                // As with stocks, TotalCount equals the number of rows returned.
                return new ListAndTotalCount<ERPOperatorInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = OpList
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <returns></returns>
        public string GetBillCode(string etypeId)
        {
            string billcode;
            try
            {
                // DiscoverParameters asks the database for the procedure's declared parameters, so
                // the switch below only assigns names the procedure really declares; a case whose
                // name is not declared is never reached, and a declared name without a case
                // receives DBNull.
                DbCommand dbCommand = DbInstance.GetStoredProcCommand("Gp_GetBillCode");
                DbInstance.DiscoverParameters(dbCommand);
                foreach (DbParameter para in dbCommand.Parameters)
                {
                    // Every parameter except pure Output ones is filled; if the discovered list
                    // holds a return-value parameter, it falls to the default branch and gets
                    // DBNull before execution.
                    if (para.Direction != ParameterDirection.Output)
                    {
                        // Names are lowercased before matching, so @BillDate and @billdate hit the
                        // same case.
                        switch (para.ParameterName.ToLower())
                        {
                            case "@btype":
                                // 300 is the bill type passed by the header, detail and seed
                                // methods and by the header-field query in GetField; changing it
                                // in one place alone would send differing types to these
                                // procedures.
                                para.Value = 300;
                                break;
                            case "@month":
                                // Month, day and date all come from the clock at call time, so the
                                // code is based on today, not on any date held in a bill.
                                para.Value = DateTime.Now.Month;
                                break;
                            case "@day":
                                para.Value = DateTime.Now.Day;
                                break;
                            case "@billflag":
                                para.Value = "XD";
                                break;
                            case "@billdate":
                                para.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@stypeid":
                                para.Value = "00001";
                                break;
                            default:
                                para.Value = DBNull.Value;
                                break;
                        }
                        //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                        if (para.Value == null)
                        {
                            para.Value = DBNull.Value;
                        }
                    }
                }
                DbInstance.ExecuteNonQuery(dbCommand);
                // After execution the output parameter @Bcode holds the generated code; ToString
                // on a DBNull value would give an empty string.
                billcode = DbInstance.GetParameterValue(dbCommand, "@Bcode").ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return billcode;
        }

        /// <summary>
        /// 创建销售订单
        /// </summary>
        /// <returns></returns>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                // Same discover-then-fill pattern as GetBillCode; most values come from the bill,
                // the rest are fixed constants written with every header.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_InsertOrderIndex"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter para in command.Parameters)
                    {
                        if (para.Direction != ParameterDirection.Output)
                        {
                            switch (para.ParameterName.ToLower())
                            {
                                case "@btypeid":
                                    para.Value = bill.BtypeId;
                                    break;
                                case "@etypeid":
                                    para.Value = bill.EtypeId;
                                    break;
                                case "@ktypeid":
                                    para.Value = bill.KtypeId;
                                    break;
                                case "@billdate":
                                    // The bill date is today's date as yyyy-MM-dd text,
                                    // independent of the bill; only ReachDate is taken from the
                                    // bill object.
                                    para.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@billcode":
                                    para.Value = bill.BillCode;
                                    break;
                                case "@billtype":
                                    para.Value = 300;
                                    break;
                                // @totalmoney and @ntotalmoney both receive TotalMoney, @btypeid
                                // and @dealbtypeid both receive BtypeId, and @etypeid and @checke
                                // both receive EtypeId.
                                case "@totalmoney":
                                    para.Value = bill.TotalMoney;
                                    break;
                                case "@totalqty":
                                    para.Value = bill.TotalQty;
                                    break;
                                case "@period":
                                    para.Value = 1;
                                    break;
                                case "@checked":
                                case "@redword":
                                    para.Value = false;
                                    break;
                                case "@explain":
                                    para.Value = bill.Explain;
                                    break;
                                case "@reachdate":
                                    // ReachDate is formatted with its date part only, so any time
                                    // of day on it is dropped.
                                    para.Value = bill.ReachDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@comment":
                                    para.Value = bill.comment;
                                    break;
                                case "@checke":
                                    para.Value = bill.EtypeId;
                                    break;
                                case "@atypeid":
                                case "@tax":
                                case "@billstatus":
                                case "@customertotal":
                                case "@isyapi":
                                case "@ncustomertotal":
                                case "@totalinmoney":
                                    para.Value = 0;
                                    break;
                                case "@cid":
                                    para.Value = 1;
                                    break;
                                case "@waybillcode":
                                    // A null, empty or whitespace waybill code is sent as an empty
                                    // string; other nullable bill properties such as Explain or
                                    // comment are not replaced here and, if null, reach the null
                                    // check below and are sent as DBNull.
                                    para.Value = string.IsNullOrWhiteSpace(bill.WayBillcode) ? "" : bill.WayBillcode;
                                    break;
                                case "@goodsnumber":
                                    para.Value = bill.GoodsNum;
                                    break;
                                case "@etypeid2":
                                    para.Value = "";
                                    break;
                                case "@packway":
                                    para.Value = bill.PackWay;
                                    break;
                                case "@tel":
                                    para.Value = bill.Unit;
                                    break;
                                case "@rate":
                                case "@discount":
                                    para.Value = 1;
                                    break;
                                case "@dtypeid":
                                    para.Value = bill.DtypeId;
                                    break;
                                case "@stypeid":
                                    para.Value = "00001";
                                    break;
                                case "@ntotalmoney":
                                    para.Value = bill.TotalMoney;
                                    break;
                                case "@billproperty":
                                    para.Value = -1;
                                    break;
                                case "@waymode":
                                case "@yapiorderid":
                                    para.Value = "";
                                    break;
                                case "@ntotalinmoney":
                                    para.Value = 0;
                                    break;
                                case "@dealbtypeid":
                                    para.Value = bill.BtypeId;
                                    break;
                                default:
                                    para.Value = DBNull.Value;
                                    break;
                            }
                            //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                            if (para.Value == null)
                            {
                                para.Value = DBNull.Value;
                            }
                        }
                    }
                    DbInstance.ExecuteNonQuery(command);
                    // The result is the value of the @RETURN_VALUE parameter read after execution;
                    // Convert.ToInt32 throws if that parameter holds DBNull.
                    return Convert.ToInt32(DbInstance.GetParameterValue(command, "@RETURN_VALUE"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 错误日志记载的四大字段
        /// </summary>
        /// <returns></returns>
        public List<ErpFieldInfo> GetField()
        {
            // The list starts with nine fixed entries, all flagged IsMain, whose Value strings
            // name header fields; database-configured fields are appended after them.
            List<ErpFieldInfo> listErpField = new List<ErpFieldInfo>();
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "录单日期", Value = "billCode" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "往来单位", Value = "DealBtypeId" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "结算单位", Value = "BtypeId" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "经手人", Value = "etypeId" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "部门", Value = "dTypeId" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "出货仓库", Value = "ktypeId" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "币种", Value = "CID" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "汇率", Value = "Rate" });
            listErpField.Add(new ErpFieldInfo { IsMain = true, Text = "交货时间", Value = "ReachDate" });
            DataTable erpFieldTable;
            // Only header fields marked ishow=1 for bill type 300 are added, in whatever order the
            // server returns them; nothing removes an entry that repeats one of the fixed nine.
            string sql_erp = @"select * from BillHeadControlField where ishow=1 and billType=300";
            try
            {
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql_erp))
                {
                    erpFieldTable = DbInstance.ExecuteDataSet(com).Tables[0];
                }
                foreach (DataRow dr in erpFieldTable.Rows)
                {
                    // FullName becomes the display Text and NameField the Value; a NULL in either
                    // column turns into an empty string through ToString.
                    listErpField.Add(new ErpFieldInfo { IsMain = true, Text = dr["FullName"].ToString(), Value = dr["NameField"].ToString() });
                }
                return listErpField;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新单据编号的种子
        /// </summary>
        /// <param name="bill"></param>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {
            try
            {
                // Expects a bill that already carries BillNumberId and BillCode; it hands both to
                // GP_SaveBillCode_Seed with today's date and bill type 300 and returns nothing, so
                // a failure shows only as an exception.
                DbCommand com = DbInstance.GetStoredProcCommand("GP_SaveBillCode_Seed");
                DbInstance.DiscoverParameters(com);
                foreach (DbParameter para in com.Parameters)
                {
                    if (para.Direction != ParameterDirection.Output)
                    {
                        switch (para.ParameterName.ToLower())
                        {
                            case "@intbillnumberid":
                                para.Value = bill.BillNumberId;
                                break;
                            case "@dbilldate":
                                // This date is taken at call time, so a seed update made on a
                                // different day from the header passes a different date than the
                                // header's bill date.
                                para.Value = DateTime.Now.ToString("yyyy-MM-dd");
                                break;
                            case "@intbilltype":
                                para.Value = 300;
                                break;
                            case "@strbillcode":
                                para.Value = bill.BillCode;
                                break;
                            default:
                                para.Value = DBNull.Value;
                                break;
                        }
                        //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                        if (para.Value == null)
                        {
                            para.Value = DBNull.Value;
                        }
                    }
                }
                DbInstance.ExecuteNonQuery(com);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建销售订单明细表
        /// </summary>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string etypeId = "")
        {
            // The method opens its own connection and transaction so that the detail insert and
            // the unit-conversion updates below either both commit or both roll back.
            DbConnection connection = DbInstance.CreateConnection();
            connection.Open();
            DbTransaction trans = connection.BeginTransaction();
            try
            {
                // arrColumns fixes both the column names of the table handed to the procedure and
                // the order in which the loop fills them; the loop assigns by position through
                // i++, so the two lists must stay the same length (61) and in step, or every later
                // value shifts into the wrong column.
                string[] arrColumns = new string[] 
                        {
                            "chvPTypeID",
                            "numQty",  
                            "numPrice",
                            "numTotal",
                            "chvComment",
                            "intOrderID",
                            "intIsUnitTow",
                            "numReachQty",
                            "numDiscount",
                            "numDiscountPrice",
                            "numTaxPrice",
                            "numTaxTotal",
                            "numSaleTotal",
                            "numTax",
                            "ktypeid",
                            "STypeID",
                            "FromBillNumberID",
                            "FromBillID",
                            "requestbillnumberid",
                            "requestbillid",
                            "askbillnumberid",
                            "askbillid",
                            "TaxMoney",
                            "NSalePrice",
                            "NSaleTotal",
                            "NDiscountPrice",
                            "NTotal",
                            "NTaxPrice",
                            "NTaxTotal",
                            "NTaxMoney",
                            "UnitId",
                            "NUnitId",
                            "NQty",
                            "UnitRate",
                            "NUnitMsg",
                            "MUnitId",
                            "MQty",
                            "MUnitRate",
                            "MUnitMsg",
                            "MSalePrice",
                            "MDiscountPrice",
                            "MTaxPrice",
                            "CurMSalePrice",
                            "CurMDiscountPrice",
                            "CurMTaxPrice",
                            "ItemId",
                            "IsCombined",
                            "goodsnumber",
                            "CargoID",
                            "GoodsCostPrice",
                            "GoodsOrder",
                            "ProduceDate",
                            "ValidDate",
                            "entrycode",
                            "IsGift",
                            "YapiID",
                            "PriceSource",
                            "OrderId",
                            "Id",
                            "PromoType",
                            "ShowOrder"
                        };
                DataTable dt = new DataTable();
                int i = 0;
                for (i = 0; i < arrColumns.Length; i++)
                {
                    // Columns added by name alone are string-typed, so every value put into a row
                    // is held as text and any conversion to numbers happens on the database side.
                    dt.Columns.Add(arrColumns[i]);
                }
                // index numbers the lines from 1 in list order and is written to OrderId, Id and
                // ShowOrder; for three items those columns hold 1, 2 and 3.
                int index = 1;
                foreach (var item in detail)
                {
                    var row = dt.NewRow();
                    i = 0;
                    row[arrColumns[i++]] = item.PtypeId; //chvPTypeID
                    row[arrColumns[i++]] = item.Qty; //numQty
                    row[arrColumns[i++]] = item.Price; //numPrice
                    row[arrColumns[i++]] = item.DiscountTotal; //numTotal
                    row[arrColumns[i++]] = "";
                    row[arrColumns[i++]] = -1;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = item.Discount; //numDiscount
                    row[arrColumns[i++]] = item.DiscountPrice; //numDiscountPrice
                    row[arrColumns[i++]] = item.TaxPrice; //numTaxPrice
                    row[arrColumns[i++]] = item.TaxTotal; //numTaxTotal
                    row[arrColumns[i++]] = item.Total; //numSaleTotal
                    row[arrColumns[i++]] = item.TaxRate; //numTax
                    // Every line gets the same warehouse and stypeId from the method arguments; no
                    // per-item value is read for these two columns.
                    row[arrColumns[i++]] = ktypeId;
                    row[arrColumns[i++]] = stypeId;
                    // The six source-bill link columns, FromBillNumberID through askbillid, are
                    // all 0 on every line.
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = item.Tax;
                    // NSalePrice starts at 0; the update batch below sets nsaleprice in OrderBill,
                    // to msaleprice divided by munitrate for products with UnitsType 1 and to
                    // price for UnitsType 0.
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = item.Total;
                    row[arrColumns[i++]] = item.Price;
                    row[arrColumns[i++]] = item.DiscountTotal;
                    row[arrColumns[i++]] = item.DiscountPrice;
                    row[arrColumns[i++]] = item.TaxTotal;
                    row[arrColumns[i++]] = item.Tax;
                    row[arrColumns[i++]] = 1;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = item.TaxRate;
                    // NUnitMsg and MUnitMsg get null; the unit ids written here (UnitId 1, MUnitId
                    // 1) can be overwritten by the update batch below, depending on the product's
                    // UnitsType.
                    row[arrColumns[i++]] = null;
                    row[arrColumns[i++]] = 1;
                    row[arrColumns[i++]] = item.Qty;
                    row[arrColumns[i++]] = item.TaxRate;
                    row[arrColumns[i++]] = null;
                    row[arrColumns[i++]] = item.Price;
                    row[arrColumns[i++]] = item.Price;
                    row[arrColumns[i++]] = item.Price;
                    row[arrColumns[i++]] = item.Price;
                    row[arrColumns[i++]] = item.DiscountPrice;
                    row[arrColumns[i++]] = item.TaxPrice;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = "";
                    // GetcarGoID runs one query per line through DbInstance on a command of its
                    // own, not on this method's transaction, and yields "0" when the warehouse has
                    // no CargoType row.
                    row[arrColumns[i++]] = GetcarGoID(ktypeId);
                    row[arrColumns[i++]] = -1;
                    row[arrColumns[i++]] = -1;
                    row[arrColumns[i++]] = "";
                    row[arrColumns[i++]] = "";
                    row[arrColumns[i++]] = string.Empty;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = string.Empty;
                    row[arrColumns[i++]] = "手工输入";
                    row[arrColumns[i++]] = index;
                    row[arrColumns[i++]] = index;
                    row[arrColumns[i++]] = 0;
                    row[arrColumns[i++]] = index; //ShowOrder
                    index++;
                    dt.Rows.Add(row);
                }

                // Connection and Transaction are set before ExecuteNonQuery is called on the
                // command itself, which is what places this step inside trans.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("Gp_UpdateOrderBillDT"))
                {
                    dbCommand.Connection = connection;
                    dbCommand.Transaction = trans;
                    //添加表创建临时表方式[详见储存过程]
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = "@tb";
                    param.Value = dt;
                    dbCommand.Parameters.Add(param);
                    DbInstance.AddInParameter(dbCommand, "@intFlag", DbType.Int32, 0);
                    // The bill number comes only from detail[0], so every line is filed under it;
                    // an empty list throws here, which the catch turns into the generic failure
                    // after rollback.
                    DbInstance.AddInParameter(dbCommand, "@billNumberId", DbType.Int32, detail[0].BillNumberId);
                    DbInstance.AddInParameter(dbCommand, "@billType", DbType.Int32, 300);
                    dbCommand.ExecuteNonQuery();
                }

                // The statements depend on their order: the second sets MUnitID, the third joins
                // on that MUnitID to fetch the rate and scales qty, the fourth divides by that
                // rate, and the fifth handles single-unit products. For example, qty 2 at
                // msaleprice 120 with a rate of 12 ends as qty 24 and nsaleprice 10. Because qty
                // is multiplied in place, each run of this batch on the same bill scales it again;
                // this method runs it once.
                string sql = @"
                        ----产品基本计量单位更新单据的基本计量单位
                        UPDATE a SET a.UnitID=b.UnitsId  
                        FROM dbo.OrderBill AS a
                        INNER JOIN PType_Units_Ext AS b ON a.ptypeid = b.PtypeID  AND b.IsDefaultUnit =1  AND b.IsUse = 1
                        INNER JOIN dbo.ptype AS c ON c.typeId = a.ptypeid AND c.UnitsType = 1 --使用多单位
                        WHERE a.billNumberID = @billnumber  

                        ---用产品默认销售单位更新订单中的销售单位
                        UPDATE a SET a.MUnitID=b.SaleUnitId
                        FROM dbo.OrderBill AS a
                        INNER JOIN dbo.ptype AS b ON a.ptypeid = b.typeId 
                        INNER JOIN dbo.ptype AS c ON c.typeId = a.ptypeid AND c.UnitsType = 1 --使用多单位
                        WHERE billNumberID =@billnumber

                        ----基本单位到销售单位的换算率
                        UPDATE a SET a.MUnitRate = b.Rate ,a.qty=b.Rate*a.qty
                        FROM dbo.OrderBill AS a
                        INNER JOIN dbo.PType_Units_Ext AS b ON a.ptypeid = b.PtypeID AND b.IsUse = 1 AND b.UnitsId = a.MUnitID
                        INNER JOIN dbo.ptype AS c ON c.typeId = a.ptypeid AND c.UnitsType = 1 --使用多单位
                        WHERE billNumberID =@billnumber

                        -----更新产品中的基本单位单价(默认为销售单价)
                        UPDATE a SET nsaleprice= (a.msaleprice/a.munitrate)
                        FROM dbo.OrderBill AS a
                        INNER JOIN dbo.ptype AS c ON c.typeId = a.ptypeid AND c.UnitsType = 1 --使用多单位
                        WHERE   billNumberID =@billnumber

                        -----单个单位的，基本单位单价=销售单价
                        UPDATE a SET a.UnitID = b.baseUnitId,a.MUnitID = b.baseUnitId,a.MUnitRate = 1.00,a.NSalePrice = a.price
                        FROM dbo.OrderBill AS a
                        INNER JOIN dbo.ptype AS b ON b.typeId = a.ptypeid AND b.UnitsType = 0
                        WHERE   billNumberID =@billnumber
                    ";

                // Runs on the same connection and transaction as the detail insert, so the
                // converted units are committed with the lines or not at all.
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    com.Connection = connection;
                    com.Transaction = trans;
                    DbInstance.AddInParameter(com, "@billnumber", DbType.Int32, detail[0].BillNumberId);
                    com.ExecuteNonQuery();
                }

                // Commit is reached only after both the insert and the update batch have
                // succeeded.
                trans.Commit();
            }
            catch
            {
                // Any failure, including one from GetcarGoID or an empty list, rolls back both
                // steps and is replaced by a fixed message; the original exception is not kept.
                trans.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 获取仓库中的精细仓位ID
        /// </summary>
        /// <param name="ktypeId"></param>
        /// <returns></returns>
        public string GetcarGoID(string ktypeId)
        {
            try
            {
                // If several CargoType rows match the warehouse, only the first CarGoID the server
                // returns is used.
                string sql = "SELECT CarGoID FROM CargoType where KtypeId=@ktypeId";
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@ktypeId", DbType.String, ktypeId);
                    object result = DbInstance.ExecuteScalar(com);
                    if (result != null)
                    {
                        return result.ToString();
                    }
                    else
                    {
                        // A warehouse with no CargoType row yields the string "0", which
                        // AddBillDetail writes into CargoID as is.
                        return "0";
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询产品是否同步
        /// </summary>
        /// <param name="commodity"></param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Each name costs one query; the loop stops at the first name without a live PType
                // row and returns false, and an empty list returns true because nothing is
                // checked.
                foreach (string ptypeFullname in commodity)
                {
                    string sql = "SELECT TypeID FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(com, "@fullname", DbType.String, ptypeFullname);
                        object result = DbInstance.ExecuteScalar(com);
                        if (result == null)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 利用V3职员Id查询部门Id
        /// </summary>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The inner join means an employee without a matching department row gives no
                // result, which is treated the same as an unknown employee.
                string sql = "select a.stypeId,b.typeId as dtypeId from employee a join department b on a.DtypeID=b.typeid WHERE a.typeId =@typeId";
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@typeId", DbType.String, etypeId);
                    DataSet data = DbInstance.ExecuteDataSet(com);
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read; stypeId comes from the employee row and the
                        // returned value is the department's typeId.
                        stypeId = data.Tables[0].Rows[0]["stypeId"].ToString();
                        return data.Tables[0].Rows[0]["dtypeId"].ToString();
                    }
                    else
                    {
                        throw new Exception("未找到该部门。");
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据产品名查询产品Id
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // If several products share the full name, the first row returned wins; a missing
                // name throws rather than returning an empty id.
                string sql = "select typeId from ptype where fullname=@fullname";
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@fullname", DbType.String, fullname);
                    object result = DbInstance.ExecuteScalar(com);
                    if (result != null)
                    {
                        return result.ToString();
                    }
                    else
                    {
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据产品id查询产品名称
        /// </summary>
        /// <param name="ptypeId"></param>
        /// <returns></returns>
        public string GetNameByPtypeId(string ptypeId)
        {
            try
            {
                // Reverse of GetPtypeIdByPname: a missing id throws with the same message, while a
                // row whose fullname is NULL returns an empty string because DBNull is not null.
                string sql = "select fullname from ptype where typeId=@ptypeId";
                using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(com, "@ptypeId", DbType.String, ptypeId);
                    object result = DbInstance.ExecuteScalar(com);
                    if (result != null)
                    {
                        return result.ToString();
                    }
                    else
                    {
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 销售批量导入
        /// </summary>
        /// <returns></returns>
        public string SalesToOrderERP(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            return string.Empty;
        }

        /// <summary>
        /// 销售出库批量导入
        /// </summary>
        /// <returns></returns>
        public string SalesToStockOut(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            return string.Empty;
        }

        /// <summary>
        /// 获取业务员子类
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <param name="parid"></param>
        /// <returns></returns>
        public DataTable GetStype(string eTypeId, string parid)
        {
            // Same discover-and-fill pattern as the write methods; only page 1 with a page size of
            // 1000 is requested, and the first table of the result is returned.
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneS");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter para in cmd.Parameters)
            {
                if (para.Direction != ParameterDirection.Output)
                {
                    switch (para.ParameterName.ToLower())
                    {
                        case "@parid":
                            para.Value = parid;
                            break;
                        case "@filter":
                            para.Value = "";
                            break;
                        case "@billtype":
                            // The bill type is fixed at 0 here, whereas GetKType passes the
                            // caller's billtype.
                            para.Value = 0;
                            break;
                        case "@operatorid":
                            para.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            para.Value = 1000;
                            break;
                        case "@intpageno":
                            para.Value = 1;
                            break;
                        case "@mode":
                            para.Value = "FullNameOrUserCode";
                            break;
                        default:
                            para.Value = DBNull.Value;
                            break;
                    }
                    //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                    if (para.Value == null)
                    {
                        para.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取部门类别
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <param name="parid"></param>
        /// <returns></returns>
        public DataTable GetDType(string eTypeId, string parid)
        {
            // @billtype and @mode have no case here, so if Web_SearchOneD declares them they
            // receive DBNull through the default branch.
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneD");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter para in cmd.Parameters)
            {
                if (para.Direction != ParameterDirection.Output)
                {
                    switch (para.ParameterName.ToLower())
                    {
                        case "@parid":
                            para.Value = parid;
                            break;
                        case "@filter":
                            para.Value = "";
                            break;
                        case "@operatorid":
                            para.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            para.Value = 1000;
                            break;
                        case "@intpageno":
                            para.Value = 1;
                            break;
                        default:
                            para.Value = DBNull.Value;
                            break;
                    }
                    //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                    if (para.Value == null)
                    {
                        para.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取仓库类别
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <param name="parid"></param>
        /// <returns></returns>
        public DataTable GetKType(string eTypeId, string parid, string stypeId, int billtype)
        {
            // Values for @stypeid, @allotkflag, @billtype and @include are assigned only if the
            // procedure declares parameters with those names; any it does not declare are skipped
            // without error.
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneS");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter para in cmd.Parameters)
            {
                if (para.Direction != ParameterDirection.Output)
                {
                    switch (para.ParameterName.ToLower())
                    {
                        case "@parid":
                            para.Value = parid;
                            break;
                        case "@stypeid":
                            para.Value = stypeId;
                            break;
                        case "@allotkflag":
                            para.Value = "-1";
                            break;
                        case "@filter":
                            para.Value = "";
                            break;
                        case "@billtype":
                            para.Value = billtype;
                            break;
                        case "@operatorid":
                            para.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            para.Value = 1000;
                            break;
                        case "@intpageno":
                        // @intpageno and @include share the value 1.
                        case "@include":
                            para.Value = 1;
                            break;
                        case "@mode":
                            para.Value = "FullNameOrUserCode";
                            break;
                        default:
                            para.Value = DBNull.Value;
                            break;
                    }
                    //原则上不会发生这种情况，但是当存储过程没有变量默认值，并且输入参数中没有此值时
                    if (para.Value == null)
                    {
                        para.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 利用名字查询职员Id
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetETypeId(string name)
        {
            // When several employees share a full name, the first row returned wins.
            string sql = "select typeid from employee where fullname =@fullname";
            object result;
            using (DbCommand com = DbInstance.GetSqlStringCommand(sql))
            {
                // A null name is sent as an empty string, so the query searches for an employee
                // named "" instead of passing a null parameter.
                DbInstance.AddInParameter(com, "@fullname", DbType.String, name ?? "");
                result = DbInstance.ExecuteScalar(com);
            }
            // This method has no try block, so the not-found exception and any database error
            // propagate directly to the caller.
            if (result == null)
            {
                throw new Exception("第三方软件中未找到该职员。");
            }
            else
            {
                return result.ToString();
            }
        }
    }
}
