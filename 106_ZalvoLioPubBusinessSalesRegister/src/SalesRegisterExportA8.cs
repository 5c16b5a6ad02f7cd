/*
 * Writes sales orders, sales-out bills and return bills into the A8 database behind DbInstance,
 * and reads its lookup data: customers, employees, stock, departments, products, accounts and
 * credit balances. Construction reads the database's version table and throws unless it finds a
 * recognised one. Each export runs a fixed sequence. It reads totals and product rows from
 * SalesTOERP, gets a bill code from Gp_GetBillCode, inserts a head whose procedure return value
 * becomes the bill number id, writes the detail rows under that id inside their own transaction,
 * and then saves the code seed. Most stored-procedure calls discover their parameters from the
 * server and fill each non-output one by its lower-cased name, sending NULL for any name the code
 * does not know. Because of this, server-side parameter changes are absorbed silently rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using ZalvoLio.Common;
using System.Data;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.PubBusiness.IErpDataChange;
namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// A8 专门用，转出的数据处理类
    /// </summary>
    public class SalesRegisterExportA8 : OrderDB, IExportData
    {
        /// <summary>
        /// Construction fails fast. The message from IsRightDb, whether a missing-table text or an
        /// exception message, becomes the thrown exception. An instance therefore exists only when
        /// the connected database has one of the two version tables and a readable version value.
        /// </summary>
        public SalesRegisterExportA8()
        {
            string mes;
            // On success IsRightDb also fills mes, with the version text, and that text is
            // discarded here.
            if (!IsRightDb(out mes))
            {
                throw new Exception(mes);
            }
        }

        /// <summary>
        /// 判断仓库版本的第三方系统数据库是否连接正确
        /// </summary>
        /// <param name="errMsg">返回信息</param>
        public bool IsRightDb(out string errMsg)
        {
            // Probes for the SYS_Data table first and falls back to SYSData; whichever table is
            // found decides which version query runs. errMsg is non-empty on success as well as on
            // failure, because it then holds the version text, so callers must test the return
            // value rather than the message.
            errMsg = "";
            bool flag = true;
            string versionTable = "SYS_Data";//版本表
            // The sysobjects query yields 1 only when a user table of exactly this name exists
            // under dbo; no such table gives no row, and ExecuteScalar then returns null.
            object obj = DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + versionTable + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");

            if (obj == null)
            {//如果找不到表，则不是第三方软件
                errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                flag = false;
            }

            // The error text set by the first probe survives only if the second probe also fails.
            // When SYSData exists, the version branch below overwrites errMsg.
            if (!flag)
            {
                versionTable = "SYSData";
                obj = DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + versionTable + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");

                if (obj == null)
                {//如果找不到表，则不是第三方软件
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
            }
            // Only the version read is inside this try. Exceptions from the two existence probes
            // above reach the caller, and through the constructor they reach whoever creates the
            // instance.
            try
            {
                // SYS_Data keeps the version in the row whose SubNo is 0, and SYSData keeps it in
                // the row whose subname is 'Version'. Either query returning no row gives null,
                // and the method returns false.
                if (versionTable == "SYS_Data")
                {
                    obj = DbInstance.ExecuteScalar(CommandType.Text, "SELECT SubValue FROM " + versionTable + " WHERE SubNo=0");
                }
                else if (versionTable == "SYSData")
                {
                    obj = DbInstance.ExecuteScalar(CommandType.Text, "select SubValue from " + versionTable + " where subname='Version'");
                }

                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                errMsg = "当前程序版本号为：" + obj.ToString();

                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }

        }

        /// <summary>
        /// 判断往来单位是否存在
        /// </summary>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Matches the exact full name among rows not marked deleted. If several customers
                // share the name, ExecuteScalar returns the TypeId from the first row the server
                // returns.
                string sqlStr = "select TypeId from btype where fullname=@fullname and deleted=0";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    // A match sets btypeId to the id and returns true; no match sets btypeId to an
                    // empty string and returns false, so callers never receive a null id.
                    if (obj != null)
                    {
                        btypeId = obj.ToString();
                        return true;
                    }
                    else
                    {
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
        /// 获取当前仓库
        /// </summary>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null, empty or whitespace parentId falls back to the fixed parent code 00000,
                // so the query always has a parent to filter on.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }
                // Returns only the direct children of the parent that are not marked deleted;
                // deeper levels need another call with a child id as parentId.
                string sqlStr = "select * from stock where parId=@parId and deleted=0";
                List<StockInfo> list = new List<StockInfo>();
                DataTable dt;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@parId", DbType.String, parentId);
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new StockInfo(dr));
                    }
                }


                // There is no paging, so TotalCount is simply the number of rows read and always
                // equals List.Count.
                return new ListAndTotalCount<StockInfo> { TotalCount = dt.Rows.Count, List = list };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取职员
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Employees fall back to the parent code 00001, unlike stock, which uses 00000.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00001";
                }
                string sqlStr = "select * from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> list = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@parId", DbType.String, parentId);
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new ERPOperatorInfo(dr));
                    }
                }

                return new ListAndTotalCount<ERPOperatorInfo> { TotalCount = dt.Rows.Count, List = list };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获得单据序号
        /// </summary>
        /// <returns></returns>
        public string GetBillCode(string etypeId)
        {
            try
            {
                // The employee's stypeId is read first and handed to the code generator. If no
                // employee matches etypeId, ExecuteScalar returns null and the ToString call
                // throws, which the catch rethrows.
                string sqlStr = "select stypeId from employee where typeId=@etypeId";
                string depId = "";
                string Bcode = "";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@etypeId", DbType.String, etypeId);
                    depId = DbInstance.ExecuteScalar(cmd).ToString();

                }

                // Gp_GetBillCode produces the next code for bill type 300 on today's date with the
                // XD flag, and returns it in the output parameter @Bcode. This call only reads a
                // code; the seed is saved separately after the bill is written.
                DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_GetBillCode");
                // DiscoverParameters fetches the procedure's real parameter list from the server.
                // The switch below therefore sets only parameters that exist, and names are
                // lower-cased first because the server's casing may differ from the case labels.
                DbInstance.DiscoverParameters(_cmd);
                foreach (DbParameter par in _cmd.Parameters)
                {
                    // Output parameters are left untouched so they can be read after execution.
                    // Every other parameter, including the return-value slot, is assigned, and any
                    // name not listed gets DBNull.
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@btype"://单据类型 300 销售订单
                                par.Value = 300;
                                break;
                            case "@month":
                                par.Value = DateTime.Now.Month;
                                break;
                            case "@day":
                                par.Value = DateTime.Now.Day;
                                break;
                            case "@billflag"://sales开头 XD
                                par.Value = "XD";
                                break;
                            case "@billdate":
                                par.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@stypeid":
                                par.Value = depId;
                                break;
                            default:
                                par.Value = DBNull.Value;
                                break;
                        }
                        // ADO.NET treats a parameter whose Value is null as not supplied. Nulls
                        // are therefore turned into DBNull.Value so the procedure receives SQL
                        // NULL instead.
                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
                // The name must match the procedure's output parameter. GetParameterValue reads it
                // only after ExecuteNonQuery has run.
                Bcode = DbInstance.GetParameterValue(_cmd, "@Bcode").ToString();
                return Bcode;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// 新建订单头档
        /// </summary>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                // Gp_InsertOrderIndex writes the order head. Its return value is the new bill
                // number id, which SalesToOrderERP stores on the bill and then uses for every
                // detail row and for the seed update.
                DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_InsertOrderIndex");
                DbInstance.DiscoverParameters(_cmd);
                // Fixed values are bill type 300, period 1, unchecked and not red-word. Both money
                // totals come from TotalMoney, both customer fields from BtypeId, and both
                // @etypeid and @checke from EtypeId.
                foreach (DbParameter par in _cmd.Parameters)
                {
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@btypeid":
                                par.Value = bill.BtypeId;
                                break;
                            case "@etypeid":
                                par.Value = bill.EtypeId;
                                break;
                            case "@ktypeid":
                                par.Value = bill.KtypeId;
                                break;
                            case "@billdate":
                                // The bill date is always today's date as yyyy-MM-dd text,
                                // whatever the bill object holds.
                                par.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@billcode":
                                par.Value = bill.BillCode;
                                break;
                            case "@billtype"://单据类型 300 销售订单
                                par.Value = 300;
                                break;
                            case "@totalmoney":
                                par.Value = bill.TotalMoney;
                                break;
                            case "@totalqty":
                                par.Value = bill.TotalQty;
                                break;
                            case "@period":
                                par.Value = 1;
                                break;
                            case "@checked"://赋值为0，未审核
                                par.Value = false;
                                break;
                            case "@redword":
                                par.Value = false;
                                break;
                            case "@explain":
                                par.Value = bill.Explain;
                                break;
                            case "@reachdate":
                                // SalesToOrderERP never sets ReachDate, so whatever default the
                                // model gives it is formatted and sent.
                                par.Value = bill.ReachDate.ToString("yyyy-MM-dd");
                                break;
                            case "@comment":
                                par.Value = bill.comment;
                                break;
                            case "@checke"://制单员也赋值
                                par.Value = bill.EtypeId;
                                break;
                            case "@waybillcode":
                                // A blank waybill code is sent as an empty string rather than
                                // reaching the DBNull conversion below.
                                par.Value = (string.IsNullOrWhiteSpace(bill.WayBillcode) ? "" : bill.WayBillcode);
                                break;
                            case "@goodsnumber":
                                par.Value = bill.GoodsNum;
                                break;
                            case "@packway":
                                par.Value = bill.PackWay;
                                break;
                            case "@tel":
                                par.Value = bill.Unit;
                                break;
                            case "@dtypeid":
                                par.Value = bill.DtypeId;
                                break;
                            case "@ntotalmoney":
                                par.Value = bill.TotalMoney;
                                break;
                            case "@dealbtypeid"://成交客户
                                par.Value = bill.BtypeId;
                                break;
                            // Grouped labels share one value. These amounts, flags and ids start
                            // at 0, the three text fields below start empty, and currency id, rate
                            // and discount are 1.
                            case "@tax":
                            case "@billstatus":
                            case "@customertotal":
                            case "@isyapi":
                            case "@ncustomertotal":
                            case "@atypeid":
                            case "@totalinmoney":
                            case "@ntotalinmoney":
                                par.Value = 0;
                                break;
                            case "@etypeid2":
                            case "@waymode":
                            case "@yapiorderid":
                                par.Value = "";
                                break;
                            case "@cid":
                            case "@rate":
                            case "@discount":
                                par.Value = 1;
                                break;
                            case "@stypeid":
                                par.Value = bill.StypeId;
                                break;
                            case "@billproperty":
                                par.Value = -1;
                                break;
                            default:
                                par.Value = DBNull.Value;
                                break;
                        }
                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
                // The return-value slot was set to DBNull during the loop; after execution it
                // holds the procedure's RETURN value, which becomes the bill number id.
                return Convert.ToInt32(DbInstance.GetParameterValue(_cmd, "@RETURN_VALUE"));
            }
            catch (Exception ex)
            {
                throw ex;//抛到后台，便于定位错误
            }
        }
        /// <summary>
        /// 新建订单明细
        /// </summary>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string etypeId = "")
        {
            // A dedicated connection and transaction make the table insert and the unit and cargo
            // updates below commit or roll back together. The head written by AddBillHead went
            // through a different command and is not part of this transaction.
            DbConnection conn = DbInstance.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();

            try
            {
                // These are the column names of the table passed to the procedure. Values are
                // stored below by position through paras[i++], so inserting, removing or moving a
                // name here means editing the assignment at the same position.
                string[] paras ={ "chvPTypeID","numQty","numPrice","numTotal","chvComment","intOrderID","intIsUnitTow",
                                "numReachQty","numDiscount","numDiscountPrice","numTaxPrice","numTaxTotal","numSaleTotal",
                                "numTax","ktypeid","STypeID","FromBillNumberID","FromBillID","requestbillnumberid","requestbillid",
                                "askbillnumberid","askbillid","TaxMoney","NSalePrice","NSaleTotal","NDiscountPrice","NTotal",
                                "NTaxPrice","NTaxTotal","NTaxMoney","UnitId","NUnitId","NQty","UnitRate","NUnitMsg","MUnitId",
                                "MQty","MUnitRate","MUnitMsg","MSalePrice","MDiscountPrice","MTaxPrice","CurMSalePrice",
                                "CurMDiscountPrice","CurMTaxPrice","ItemId","IsCombined","goodsnumber","CargoID","GoodsCostPrice",
                                "GoodsOrder","ProduceDate","ValidDate","entrycode","IsGift","YapiID","PriceSource",
                                "OrderId","Id","PromoType","ShowOrder"};
                // Columns added by name alone are string columns, so every value below is stored
                // in the table as text.
                DataTable _tb = new DataTable();
                int i = 0;
                for (; i < paras.Length; i++)
                {
                    _tb.Columns.Add(paras[i]);
                }
                // j numbers rows from 1 in list order and fills the OrderId, Id and ShowOrder
                // slots. The first detail gets 1 in all three, the second gets 2, and so on.
                int j = 1;
                foreach (SalesRegisterBillDetail row in detail)
                {
                    DataRow _row = _tb.NewRow();
                    i = 0;

                    // Each assignment fills the next name in paras, so the first line fills
                    // chvPTypeID and the next fills numQty. The unit, rate and sale-price slots
                    // set here are provisional: the SQL batch after the insert rewrites them for
                    // every row whose product joins the unit tables.
                    _row[paras[i++]] = row.PtypeId;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountTotal;
                    _row[paras[i++]] = "";
                    // The intOrderID slot gets -1 rather than an id from a source order.
                    _row[paras[i++]] = -1;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    // The discount rate defaults to 1 upstream when the source cell is blank, so
                    // an undiscounted row sends 1 here.
                    _row[paras[i++]] = row.Discount;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.TaxPrice;
                    _row[paras[i++]] = row.TaxTotal;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.TaxRate;
                    _row[paras[i++]] = ktypeId;
                    _row[paras[i++]] = stypeId;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Tax;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountTotal;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.TaxTotal;
                    _row[paras[i++]] = row.Tax;
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.TaxRate;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.TaxRate;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.TaxPrice;
                    _row[paras[i++]] = 0;//行是否入盘
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "";//条形码
                    _row[paras[i++]] = 2;//单价类型，默认为标准单价
                    _row[paras[i++]] = -1;//标准价类型，-1 表示直接有单据输入
                    _row[paras[i++]] = -1;
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = 0;//粒度,暂时处理
                    _row[paras[i++]] = string.Empty;
                    _row[paras[i++]] = "手工输入";
                    _row[paras[i++]] = j;//生成行号
                    _row[paras[i++]] = j;//显示行号
                    _row[paras[i++]] = 0;//是否包含子件，默认0
                    _row[paras[i++]] = j;
                    j++;
                    _tb.Rows.Add(_row);
                }
                // Gp_UpdateOrderBillDT receives the whole table as @tb, flag 0, bill type 300 and
                // the bill number id of the first detail. Every detail in the list is therefore
                // assumed to belong to that one bill. Parameters are added by hand here instead of
                // being discovered.
                using (DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_UpdateOrderBillDT"))
                {
                    _cmd.Connection = conn;
                    _cmd.Transaction = tran;
                    DbParameter pmTable = _cmd.CreateParameter();
                    pmTable.ParameterName = "@tb";
                    pmTable.Value = _tb;
                    _cmd.Parameters.Add(pmTable);
                    DbInstance.AddInParameter(_cmd, "@intFlag", DbType.Int32, 0);
                    // An empty detail list fails on detail[0]. The catch then rolls back and
                    // raises the same generic message as any other failure.
                    DbInstance.AddInParameter(_cmd, "@billNumberId", DbType.Int32, detail[0].BillNumberId);
                    DbInstance.AddInParameter(_cmd, "@billType", DbType.Int32, 300);
                    _cmd.ExecuteNonQuery();
                }

                #region A8需作的处理
                string sqlStr;
                // The statements run in order, and each depends on the ones before it. Step one
                // sets the stock's default cargo; step two sets the default base unit for
                // multi-unit products; step three sets the sale unit. Step four reads that unit's
                // rate and multiplies qty by it; step five divides the sale price by the rate;
                // step six resets single-unit products to their base unit with rate 1. For
                // example, qty 2 at rate 12 becomes 24, and MSalePrice 60 gives NSalePrice 5.
                // Because qty is multiplied in place, the batch must run only once per bill.
                sqlStr = @"
                        --1、更新为正常的默认货位
                        UPDATE OrderBill SET CargoID = b.CargoID FROM OrderBill a INNER JOIN CargoType b ON a.KTypeID = b.KtypeID
                        WHERE a.billNumberID=@billnumber AND b.IsDefault = 1
                        
                        --2、处理订单的单位问题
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

                // The batch uses the same connection and transaction as the insert, so it sees the
                // new rows before they are committed.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    cmd.Connection = conn;
                    cmd.Transaction = tran;
                    // The same first-detail bill number id scopes every statement, so rows of
                    // other bills are untouched.
                    DbInstance.AddInParameter(cmd, "@billnumber", DbType.Int32, detail[0].BillNumberId);
                    cmd.ExecuteNonQuery();
                }
                #endregion
                tran.Commit();
            }
            catch
            {
                // Any failure in the table build, the insert or the batch rolls everything back
                // and is replaced by one fixed message, so callers cannot tell which step failed.
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                // The connection is closed on every path, whether or not the commit happened.
                conn.Close();
            }
        }
        /// <summary>
        /// 单据新建完成后更新序列号
        /// </summary>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {
            try
            {
                // GP_SaveBillCode_Seed records the bill's number id and code against bill type 300
                // and today's date. SalesToOrderERP calls it only after AddBillDetail returns, so
                // a failed export never reaches this step.
                DbCommand _cmd = DbInstance.GetStoredProcCommand("GP_SaveBillCode_Seed");
                DbInstance.DiscoverParameters(_cmd);
                foreach (DbParameter par in _cmd.Parameters)
                {
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@intbillnumberid":
                                par.Value = bill.BillNumberId;
                                break;
                            case "@dbilldate":
                                // Unlike the head and code calls, which use DateTime.Now.Date,
                                // this formats DateTime.Now; the yyyy-MM-dd text is the same
                                // either way.
                                par.Value = DateTime.Now.ToString("yyyy-MM-dd");
                                break;
                            case "@intbilltype":
                                par.Value = 300;
                                break;
                            case "@strbillcode":
                                par.Value = bill.BillCode;
                                break;
                            default:
                                par.Value = System.DBNull.Value;
                                break;
                        }
                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void UpdateSeedNew(SalesRegisterBillHead bill, int billType)
        {
            try
            {
                // This is the same seed procedure as UpdateSeed, but the bill type comes from the
                // caller: 11 for sales-out bills and 45 for return bills. It must match the type
                // that was passed to GetBillCodeNew for the same bill.
                DbCommand _cmd = DbInstance.GetStoredProcCommand("GP_SaveBillCode_Seed");
                DbInstance.DiscoverParameters(_cmd);
                foreach (DbParameter par in _cmd.Parameters)
                {
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@intbillnumberid":
                                par.Value = bill.BillNumberId;
                                break;
                            case "@dbilldate":
                                par.Value = DateTime.Now.ToString("yyyy-MM-dd");
                                break;
                            case "@intbilltype":
                                par.Value = billType;
                                break;
                            case "@strbillcode":
                                par.Value = bill.BillCode;
                                break;
                            default:
                                par.Value = System.DBNull.Value;
                                break;
                        }
                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 判断产品是否存在
        /// </summary>
        /// <param name="commodity">产品全路径</param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Each name is checked in turn, and the loop returns false at the first one with
                // no non-deleted PType row. An empty list runs no query and returns true.
                foreach (var item in commodity)
                {
                    string sqlStr = "SELECT TypeID FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                    {
                        DbInstance.AddInParameter(cmd, "@fullname", DbType.String, item);
                        object obj = DbInstance.ExecuteScalar(cmd);
                        if (obj == null)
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
        /// 根据业务员获取部门
        /// </summary>
        /// <param name="etypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The inner join means an employee whose DtypeID has no department row produces no
                // result, exactly like an unknown employee, and both cases throw.
                string sqlStr = "select a.stypeId,b.typeId as dtypeId from employee a join department b on a.DtypeID=b.typeid WHERE a.typeId =@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, etypeId);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // Only the first row is read. The department id is returned, and the
                    // employee's stypeId comes back through the out parameter.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();
                        return ds.Tables[0].Rows[0]["dtypeId"].ToString();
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
        /// 通过产品全路径获取产品ID
        /// </summary>
        /// <param name="fullname">产品全路径</param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Matches the exact full name with no deleted filter, unlike IsProductSync, so a
                // row marked deleted can still match. Export loops call this once per product row
                // after the head has been inserted.
                string sqlStr = "select typeId from ptype where fullname=@fullname";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        return obj.ToString();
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
        /// 通过产品ID获取产品全路径
        /// </summary>
        /// <param name="ptypeId">产品ID</param>
        /// <returns></returns>
        public string GetNameByPtypeId(string ptypeId)
        {
            try
            {
                // This is the reverse of GetPtypeIdByPname. It returns the full name for an id and
                // throws the same product-not-found message when no row matches.
                string sqlStr = "select fullname from ptype where typeId=@ptypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@ptypeId", DbType.String, ptypeId);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        return obj.ToString();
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
        /// 新建销售单明细
        /// </summary>
        public void AddSaleBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string etypeId = "")
        {
            // Uses the same one-connection, one-transaction pattern as AddBillDetail, but for
            // sales and sales-out detail rows and without the unit and cargo batch. The procedure
            // receives only the table.
            DbConnection conn = DbInstance.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();

            try
            {
                // Values are again stored by position through paras[i++], so this list and the
                // assignments below must change together.
                string[] paras ={"BillNumberId","PtypeId","Qty","SalePrice","discount","DiscountPrice","jobnumber","total","OutFactoryDate","TaxPrice","TaxTotal"
                                                ,"comment","OrderID","isUnit2","Serial","InputCostPrice","GoodsNumber","ProduceDate","ValidDate"
                                                ,"GoodsBTypeID","GoodsCostPrice","HandZeroCost"
                                                ,"Tax","SaleTotal","KTypeID","STypeID"
                                                ,"TaxMoney","NSalePrice","NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney"
                                                ,"CargoId","UnitId","NUnitId","NQty","UnitRate","NUnitMsg","MUnitId","MQty","MUnitRate","MUnitMsg"
                                                ,"MSalePrice","MDiscountPrice","MTaxPrice"
                                                ,"CurMSalePrice","CurMDiscountPrice","CurMTaxPrice"
                                                ,"ItemId","IsCombined","completeqty","entryCode","InvoiceQty","InvoiceMoney","NInvoiceMoney","PriceSource"};

                DataTable _tb = new DataTable();
                int i = 0;
                for (; i < paras.Length; i++)
                {
                    _tb.Columns.Add(paras[i]);
                }
                foreach (SalesRegisterBillDetail row in detail)
                {
                    DataRow _row = _tb.NewRow();
                    i = 0;

                    // Each row carries its own bill number id in the first column, whereas
                    // AddBillDetail passes the id once as a separate parameter.
                    _row[paras[i++]] = row.BillNumberId;
                    _row[paras[i++]] = row.PtypeId;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Discount;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = string.Empty;
                    _row[paras[i++]] = row.Total;
                    // The out-factory date is always today as yyyy-MM-dd text, not a value from
                    // the source order.
                    _row[paras[i++]] = DateTime.Now.ToString("yyyy-MM-dd");
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Summary;
                    _row[paras[i++]] = -1;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = -1;
                    _row[paras[i++]] = 0;//手动零成本出库
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Total;//销售价税金额
                    _row[paras[i++]] = ktypeId;
                    _row[paras[i++]] = stypeId;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 2;//单价类型，默认为标准单价
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Discount;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = string.Empty;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "CRM转入";
                    _tb.Rows.Add(_row);
                }
                // After discovery, only @details receives the table; every other input parameter
                // the procedure declares is sent as NULL.
                using (DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_InsertSaleBillDT"))
                {
                    _cmd.Connection = conn;
                    _cmd.Transaction = tran;
                    DbInstance.DiscoverParameters(_cmd);
                    foreach (DbParameter par in _cmd.Parameters)
                    {
                        if (par.Direction != ParameterDirection.Output)
                        {
                            string key = par.ParameterName.ToLower();
                            switch (key)
                            {
                                case "@details":
                                    par.Value = _tb;
                                    break;
                                default:
                                    par.Value = DBNull.Value;
                                    break;
                            }
                            if (par.Value == null) par.Value = DBNull.Value;
                        }
                    }
                    _cmd.ExecuteNonQuery();
                }
                // An empty list builds an empty table, which is still sent and committed, because
                // nothing here indexes detail[0].
                tran.Commit();
            }
            catch (Exception)
            {
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// 新建头档单
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int AddSaleBillHead(SalesRegisterBillHead bill, int billType)
        {
            try
            {
                // Gp_InsertBillIndex writes the head for whatever billType the caller passes, 11
                // from SalesToStockOut and 45 from RejectBill. Its return value is the new bill
                // number id.
                DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_InsertBillIndex");
                DbInstance.DiscoverParameters(_cmd);

                foreach (DbParameter par in _cmd.Parameters)
                {
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@billdate":
                                // The bill date is today's date, and the comment is always the
                                // fixed label "crm转入", regardless of what the bill holds.
                                par.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@billcode":
                                par.Value = bill.BillCode;
                                break;
                            case "@billtype"://单据类型   11 销售单据
                                par.Value = billType;
                                break;
                            case "@comment":
                                par.Value = "crm转入";
                                break;
                            case "@btypeid"://往来单位
                            case "@dealbtypeid"://成交客户
                                par.Value = bill.BtypeId;
                                break;
                            case "@etypeid":
                                par.Value = bill.EtypeId;
                                break;
                            case "@ktypeid":
                                par.Value = bill.KtypeId;
                                break;
                            // The check flag is the text "t", and the checker is the fixed id
                            // 00001, not the bill's employee.
                            case "@ifcheck":
                                par.Value = "t";
                                break;
                            case "@checke":
                                par.Value = "00001";
                                break;
                            case "@totalmoney":
                            case "@ntotalmoney":
                                par.Value = bill.TotalMoney;
                                break;
                            case "@totalqty":
                                par.Value = bill.TotalQty;
                                break;
                            case "@alertday":
                                par.Value = 9999;
                                break;
                            case "@dtypeid":
                                par.Value = bill.DtypeId;
                                break;
                            case "@atypeid1":
                                // GetAtype runs inside this loop, before the head is inserted. A
                                // company with no account therefore throws here and no head is
                                // written. The lookup always uses bill type 11, even when billType
                                // is 45.
                                par.Value = GetAtype(bill.StypeId);
                                break;
                            case "@stypeid":
                                par.Value = bill.StypeId;
                                break;
                            case "@completedate":
                                // The completion date is fixed text far in the future, and the
                                // alert-day value is 9999.
                                par.Value = "9999-12-31 23:59:59.997";
                                break;
                            case "@atypeid":
                            case "@ptypeid":
                            case "@ktypeid2":
                            case "@waybillcode":
                            case "@explain":
                            case "@goodsnumber":
                            case "@packway":
                            case "@tel":
                            case "@assessor":
                            case "@ifaudit":
                            case "@audit_explain":
                            case "@ktypeid3":
                            case "@linkman":
                            case "@linktel":
                            case "@linkaddr":
                            case "@wxmanid":
                            case "@buydate":
                            case "@serial":
                            case "@errdes":
                            case "@promotionmsg":
                            case "@transportid":
                            case "@freightaddr":
                            case "@freightperson":
                            case "@freighttel":
                            case "@uf1":
                            case "@uf2":
                            case "@uf3":
                            case "@uf4":
                            case "@uf5":
                                // Grouped labels share one value. These text fields start empty,
                                // the next group of amounts and flags starts at 0, the next at 1,
                                // and the id fields at -1.
                                par.Value = "";
                                break;
                            case "@totalinmoney":
                            case "@tax":
                            case "@redword":
                            case "@orderid":
                            case "@preferencemoney":
                            case "@isfreightmoney":
                            case "@wxtotal":
                            case "@ifhidejiejian":
                            case "@ifwx":
                            case "@ifbargainon":
                            case "@frombillnumberid":
                            case "@costsale":
                            case "@ifmulaccount":
                            case "@vipczmoney":
                            case "@czbeforetimes":
                            case "@posbilltype":
                            case "@sharemode":
                            case "@ntotalinmoney":
                            case "@npreferencemoney":
                            case "@nvipczmoney":
                            case "@ncompletetotal":
                            case "@isini":
                            case "@atid":
                            case "@completetotal":
                            case "@ifcargo":
                            case "@ifinvoice":
                            case "@invoicemoney":
                            case "@ninvoicemoney":
                            case "@importtype":
                            case "@assetbusinesstypeid":
                            case "@promoruleid":
                            case "@beforepromobillnumberid":
                                par.Value = 0;
                                break;
                            case "@szperiod":
                            case "@draft":
                            case "@billstate":
                            case "@cid":
                            case "@rate":
                                par.Value = 1;
                                break;
                            case "@vipcardid":
                            case "@jiejianbillnumberid":
                            case "@jiejianid":
                            case "@baoxiubillnumberid":
                            case "@baoxiuid":
                            case "@otherinouttype":
                            case "@billproperty":
                                par.Value = -1;
                                break;
                            default:
                                par.Value = DBNull.Value;
                                break;
                        }

                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
                return Convert.ToInt32(DbInstance.GetParameterValue(_cmd, "@RETURN_VALUE"));
            }
            catch (Exception ex)
            {
                throw ex;//抛到后台，便于定位错误
            }
        }

        /// <summary>
        /// Exports the source order typeId as a sales order (type 300) and returns its bill code.
        /// The order of steps matters: the code comes first, then the head and its id, then the
        /// details under that id, and only then the seed.
        /// </summary>
        public string SalesToOrderERP(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            SalesRegisterBillHead bill = new SalesRegisterBillHead();
            decimal totalMoney = decimal.Zero;
            decimal totalQty = decimal.Zero;

            SalesTOERP sel = new SalesTOERP();
            DataTable dt = sel.GetOrderingTotal(typeId);
            // A missing total row leaves both totals at zero rather than failing. The totals come
            // from this query, not from summing the commodity rows.
            if (dt != null && dt.Rows.Count > 0)
            {
                totalQty = Convert.ToDecimal(dt.Rows[0]["qty"]);//产品总数
                totalMoney = Convert.ToDecimal(dt.Rows[0]["sum"]);//总金额
            }
            // The code is fetched before the commodity check, so an order without products throws
            // after a code was produced but before any head or seed is written.
            string billCode = GetBillCodeNew(sTypeId, 300);

            bill.BillCode = billCode;
            bill.BtypeId = btypeId;
            bill.EtypeId = eTypeId;
            bill.KtypeId = kTypeId;
            bill.DtypeId = dTypeid;
            bill.StypeId = sTypeId;
            bill.TotalMoney = totalMoney;
            bill.TotalQty = totalQty;

            DataTable commodity = sel.GetOrderCommodity(typeId);
            if (commodity == null || commodity.Rows.Count <= 0)
            {
                throw new Exception("转订单出错,订单中不存在产品。");
            }

            List<SalesRegisterBillDetail> details = new List<SalesRegisterBillDetail>();
            // The head is inserted before the detail loop. An unknown product name in the loop, or
            // a failure inside AddBillDetail, leaves this head in place, because it is outside the
            // detail transaction.
            bill.BillNumberId = AddBillHead(bill);

            foreach (DataRow dr in commodity.Rows)
            {
                SalesRegisterBillDetail detail = new SalesRegisterBillDetail();
                detail.BillNumberId = bill.BillNumberId;//单据Id
                // Blank cells become "0", except Discount, which becomes "1". For example, Price
                // "12.5", Amount "", DiscountSumPrice "100" and Discount "" give Price 12.5, Qty
                // 0, Discount 1, and 100 for Sum, DiscountPrice and Total. Non-numeric text
                // throws.
                detail.Price = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Price"].ToString()) ? "0" : dr["Price"]);
                detail.PtypeId = GetPtypeIdByPname(dr["Name"].ToString());
                // Each detail row takes its own commodity row's quantity and discounted amount, the
                // values the bill totals add up.
                detail.Qty = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Amount"].ToString()) ? "0" : dr["Amount"]);
                detail.Sum = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);
                detail.Discount = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Discount"].ToString()) ? "1" : dr["Discount"]);//折扣率
                detail.DiscountPrice = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);//折扣金额
                // Total copies Sum, so both carry the DiscountSumPrice amount into the detail
                // table.
                detail.Total = detail.Sum;
                detail.Summary = dr["Summary"].ToString();
                details.Add(detail);
            }
            AddBillDetail(details, bill.KtypeId, bill.BtypeId, sTypeId, eTypeId);//明细表中部门是检验过的

            // The seed is saved only after the details commit; an exception before this point
            // leaves it unsaved.
            UpdateSeed(bill);

            return bill.BillCode;
        }

        /// <summary>
        /// Follows the same sequence as SalesToOrderERP but produces a sales-out bill. It uses bill
        /// type 11 for the code, head and seed, Gp_InsertBillIndex for the head, and
        /// AddSaleBillDetail for the rows.
        /// </summary>
        public string SalesToStockOut(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            SalesRegisterBillHead bill = new SalesRegisterBillHead();
            decimal totalMoney = decimal.Zero;
            decimal totalQty = decimal.Zero;

            SalesTOERP sel = new SalesTOERP();
            DataTable dt = sel.GetOrderingTotal(typeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                totalQty = Convert.ToDecimal(dt.Rows[0]["qty"]);//产品总数
                totalMoney = Convert.ToDecimal(dt.Rows[0]["sum"]);//总金额
            }
            // The code is generated with bill type 11 before the product check, mirroring the
            // order export.
            string billCode = GetBillCodeNew(sTypeId, 11);

            bill.BillCode = billCode;
            bill.BtypeId = btypeId;
            bill.EtypeId = eTypeId;
            bill.KtypeId = kTypeId;
            bill.DtypeId = dTypeid;
            bill.StypeId = sTypeId;
            bill.TotalMoney = totalMoney;
            bill.TotalQty = totalQty;

            DataTable commodity = sel.GetOrderCommodity(typeId);
            if (commodity == null || commodity.Rows.Count <= 0)
            {
                throw new Exception("转出库单出错,出库单中不存在产品。");
            }

            List<SalesRegisterBillDetail> details = new List<SalesRegisterBillDetail>();
            // As with orders, the head exists before the detail loop runs, so a later failure
            // leaves it in place.
            bill.BillNumberId = AddSaleBillHead(bill, 11);

            foreach (DataRow dr in commodity.Rows)
            {
                SalesRegisterBillDetail detail = new SalesRegisterBillDetail();
                detail.BillNumberId = bill.BillNumberId;//单据Id
                detail.Price = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Price"].ToString()) ? "0" : dr["Price"]);
                detail.PtypeId = GetPtypeIdByPname(dr["Name"].ToString());
                detail.Qty = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Amount"].ToString()) ? "0" : dr["Amount"]);
                detail.Sum = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);
                detail.Discount = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Discount"].ToString()) ? "1" : dr["Discount"]);//折扣率
                detail.DiscountPrice = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);//折扣金额
                detail.Total = detail.Sum;
                detail.Summary = dr["Summary"].ToString();
                details.Add(detail);
            }
            AddSaleBillDetail(details, bill.KtypeId, bill.BtypeId, sTypeId, eTypeId);//明细表中部门是检验过的

            // UpdateSeedNew must get the same type 11 that was used to generate the code.
            UpdateSeedNew(bill, 11);

            return bill.BillCode;
        }

        /// <summary>
        /// Lists company rows under a parent through selE, limited to non-deleted rows for the
        /// given operator. A blank parid falls back to 00000.
        /// </summary>
        public DataTable GetStype(string eTypeId, string parid)
        {
            if (string.IsNullOrWhiteSpace(parid))
            {
                parid = "00000";
            }
            DbCommand _cmd = DbInstance.GetStoredProcCommand("selE");
            DbInstance.DiscoverParameters(_cmd);
            foreach (DbParameter par in _cmd.Parameters)
            {
                if (par.Direction != ParameterDirection.Output)
                {
                    string key = par.ParameterName.ToLower();
                    switch (key)
                    {
                        case "@parid":
                            par.Value = parid;
                            break;
                        case "@dbname":
                            // @dbname selects the table that selE reads. GetDType and GetKType are
                            // identical except for this value.
                            par.Value = "stype";
                            break;
                        case "@ifdeleted":
                            par.Value = 0;
                            break;
                        case "@chvoperatorid":
                            par.Value = eTypeId;
                            break;
                        default:
                            par.Value = DBNull.Value;
                            break;
                    }
                    if (par.Value == null) par.Value = DBNull.Value;
                }
            }
            return DbInstance.ExecuteDataSet(_cmd).Tables[0];
        }

        /// <summary>
        /// Lists departments through selE with the same parameters as GetStype, only naming a
        /// different table.
        /// </summary>
        public DataTable GetDType(string eTypeId, string parid)
        {
            if (string.IsNullOrWhiteSpace(parid))
            {
                parid = "00000";
            }
            DbCommand _cmd = DbInstance.GetStoredProcCommand("selE");
            DbInstance.DiscoverParameters(_cmd);
            foreach (DbParameter par in _cmd.Parameters)
            {
                if (par.Direction != ParameterDirection.Output)
                {
                    string key = par.ParameterName.ToLower();
                    switch (key)
                    {
                        case "@parid":
                            par.Value = parid;
                            break;
                        case "@dbname":
                            par.Value = "DepartMent";
                            break;
                        case "@ifdeleted":
                            par.Value = 0;
                            break;
                        case "@chvoperatorid":
                            par.Value = eTypeId;
                            break;
                        default:
                            par.Value = DBNull.Value;
                            break;
                    }
                    if (par.Value == null) par.Value = DBNull.Value;
                }
            }
            return DbInstance.ExecuteDataSet(_cmd).Tables[0];
        }

        /// <summary>
        /// Lists stock rows through selE, naming the stock table, with the same parent and operator
        /// handling as GetStype.
        /// </summary>
        public DataTable GetKType(string eTypeId, string parid, string stypeId, int billtype)
        {
            if (string.IsNullOrWhiteSpace(parid))
            {
                parid = "00000";
            }
            DbCommand _cmd = DbInstance.GetStoredProcCommand("selE");
            DbInstance.DiscoverParameters(_cmd);
            foreach (DbParameter par in _cmd.Parameters)
            {
                if (par.Direction != ParameterDirection.Output)
                {
                    string key = par.ParameterName.ToLower();
                    switch (key)
                    {
                        case "@parid":
                            par.Value = parid;
                            break;
                        case "@dbname":
                            par.Value = "stock";
                            break;
                        case "@ifdeleted":
                            par.Value = 0;
                            break;
                        case "@chvoperatorid":
                            par.Value = eTypeId;
                            break;
                        default:
                            par.Value = DBNull.Value;
                            break;
                    }
                    if (par.Value == null) par.Value = DBNull.Value;
                }
            }
            return DbInstance.ExecuteDataSet(_cmd).Tables[0];
        }

        public string GetETypeId(string name)
        {
            // Matches the exact employee full name with no deleted filter. A null name is sent as
            // an empty string, and no match throws.
            string sqlStr = "select typeid from employee where fullname =@fullname";

            object obj;
            using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(cmd, "@fullname", DbType.String, name ?? "");
                obj = DbInstance.ExecuteScalar(cmd);
            }
            if (obj == null)
            {
                throw new Exception("第三方软件中未找到该职员。");
            }
            return obj.ToString();
        }


        public string GetBTypeId(string name)
        {
            // Same pattern for customers. Unlike IsHaveInterunit, this does not skip deleted rows,
            // and it throws instead of returning false.
            string sqlStr = "select typeid from btype where fullname =@fullname";

            object obj;
            using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(cmd, "@fullname", DbType.String, name ?? "");
                obj = DbInstance.ExecuteScalar(cmd);
            }
            if (obj == null)
            {
                throw new Exception("第三方软件中未找到该客户。");
            }
            return obj.ToString();
        }

        /// <summary>
        /// 取得往来科目
        /// </summary>
        /// <param name="sTypeid">公司Id</param>
        /// <returns></returns>
        public string GetAtype(string sTypeid)
        {
            DataTable objDT;
            // Web_GetAtype is always asked with bill type 11. The first column of the first row is
            // returned, and an empty result throws.
            DbCommand _cmd = DbInstance.GetStoredProcCommand("Web_GetAtype");
            DbInstance.DiscoverParameters(_cmd);
            foreach (DbParameter par in _cmd.Parameters)
            {
                if (par.Direction != ParameterDirection.Output)
                {
                    string key = par.ParameterName.ToLower();
                    switch (key)
                    {
                        case "@stypeid":
                            par.Value = sTypeid;
                            break;
                        case "@billtypeid":
                            par.Value = 11;
                            break;
                        default:
                            par.Value = DBNull.Value;
                            break;
                    }
                    if (par.Value == null) par.Value = DBNull.Value;
                }
            }
            objDT = DbInstance.ExecuteDataSet(_cmd).Tables[0];
            if (objDT != null && objDT.Rows.Count > 0)
            {
                return objDT.Rows[0][0].ToString();
            }
            throw new Exception("没有往来科目。");
        }

        /// <summary>
        /// Returns the credit and balance rows for one customer name, or throws when there are
        /// none.
        /// </summary>
        public DataTable SelectCreditBalance(string name, DateTime? sDate, DateTime? eDate, string stypeId = "")
        {
            if (!sDate.HasValue)
            {
                // The default start is built as text from the year, then the unpadded month, then
                // -01, and parsed back, so month 3 gives the first day of March. The default end
                // is now.
                sDate = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month + "-01");
            }
            if (!eDate.HasValue)
            {
                eDate = DateTime.Now;
            }
            DbCommand _cmd = DbInstance.GetStoredProcCommand("Web_QueryLineTable");
            DbInstance.DiscoverParameters(_cmd);
            foreach (DbParameter par in _cmd.Parameters)
            {
                if (par.Direction != ParameterDirection.Output)
                {
                    string key = par.ParameterName.ToLower();
                    switch (key)
                    {
                        // The fixed operator 00001, empty customer id, type 1 and the text "False"
                        // for @includepre are constants. The customer is chosen only by @fullname,
                        // and rows sort on a.usercode.
                        case "@operatorid":
                            par.Value = "00001";
                            break;
                        case "@btypeid":
                            par.Value = "";
                            break;
                        case "@option":
                            par.Value = 0;
                            break;
                        case "@usercode":
                            par.Value = "";
                            break;
                        case "@ntype":
                            par.Value = 1;
                            break;
                        case "@etypeid":
                            par.Value = "";
                            break;
                        case "@stypeid":
                            par.Value = stypeId;
                            break;
                        case "@startdate":
                            // Both dates are sent as yyyy-MM-dd text, so any time of day in the
                            // arguments is dropped.
                            par.Value = sDate.Value.ToString("yyyy-MM-dd");
                            break;
                        case "@enddate":
                            par.Value = eDate.Value.ToString("yyyy-MM-dd");
                            break;
                        case "@cid":
                            par.Value = 0;
                            break;
                        case "@includepre":
                            par.Value = "False";
                            break;
                        case "@fullname":
                            par.Value = name;
                            break;
                        case "@sortfield":
                            par.Value = "a.usercode";
                            break;
                        default:
                            par.Value = DBNull.Value;
                            break;
                    }
                    if (par.Value == null) par.Value = DBNull.Value;
                }
            }
            DataTable dt = DbInstance.ExecuteDataSet(_cmd).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt;
            }
            throw new Exception("不存在该客户。");
        }

        /// <summary>
        /// 获得单据序号新方法
        /// </summary>
        /// <returns></returns>
        public string GetBillCodeNew(string stypeid, int btype)
        {
            // This is the same generator call as GetBillCode, but the caller supplies the company
            // id and bill type directly instead of deriving the company from an employee. Callers
            // pass 300 for orders, 11 for sales-out bills and 45 for returns.
            string Bcode = "";
            try
            {
                DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_GetBillCode"); //调用存储过程，获取单据序号
                DbInstance.DiscoverParameters(_cmd);
                foreach (DbParameter par in _cmd.Parameters)
                {
                    if (par.Direction != ParameterDirection.Output)
                    {
                        string key = par.ParameterName.ToLower();
                        switch (key)
                        {
                            case "@btype"://单据类型
                                par.Value = btype;
                                break;
                            case "@month":
                                par.Value = DateTime.Now.Month;
                                break;
                            case "@day":
                                par.Value = DateTime.Now.Day;
                                break;
                            case "@billflag"://生成开头 比如Sales开头写“XD”，如果不同单据生成的序列号需要连续，可更改此行
                                // Every bill type uses the same XD flag.
                                par.Value = "XD";
                                break;
                            case "@billdate":
                                par.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@stypeid":
                                par.Value = stypeid;
                                break;
                            default:
                                par.Value = DBNull.Value;
                                break;
                        }
                        if (par.Value == null) par.Value = DBNull.Value;
                    }
                }
                DbInstance.ExecuteNonQuery(_cmd);
                // The code is read from the output parameter after execution and returned as text.
                Bcode = DbInstance.GetParameterValue(_cmd, "@Bcode").ToString();//取出存储过程返回的单据序号
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return Bcode;
        }
        /// <summary>
        /// A8退货单（过账会使产品数量加上相关数量）
        /// </summary>
        /// <returns></returns>
        public string RejectBill(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            // Follows the same sequence as SalesToStockOut but with return-goods sources and bill
            // type 45 for the code, head and seed, and AddSaleBackBillDetail for the rows.
            SalesRegisterBillHead bill = new SalesRegisterBillHead();
            decimal totalMoney = decimal.Zero;
            decimal totalQty = decimal.Zero;

            SalesTOERP sel = new SalesTOERP();
            DataTable dt = sel.GetReturnGoodsTotal(typeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                totalQty = Convert.ToDecimal(dt.Rows[0]["qty"]);//产品总数
                totalMoney = Convert.ToDecimal(dt.Rows[0]["sum"]);//总金额
            }
            // The code is generated with type 45 before the product check, so an empty return
            // throws after this call.
            string billCode = GetBillCodeNew(sTypeId, 45);
            bill.BillCode = billCode;
            bill.BtypeId = btypeId;
            bill.EtypeId = eTypeId;
            bill.KtypeId = kTypeId;
            bill.DtypeId = dTypeid;
            bill.StypeId = sTypeId;
            bill.TotalMoney = totalMoney;
            bill.TotalQty = totalQty;

            DataTable commodity = sel.GetReturnGoodsCommodity(typeId);
            if (commodity == null || commodity.Rows.Count <= 0)
            {
                throw new Exception("转退货单出错,退货单中不存在产品。");
            }

            List<SalesRegisterBillDetail> details = new List<SalesRegisterBillDetail>();
            // The head is written through the same procedure as sales-out bills, but with type 45.
            bill.BillNumberId = AddSaleBillHead(bill, 45);

            foreach (DataRow dr in commodity.Rows)
            {
                SalesRegisterBillDetail detail = new SalesRegisterBillDetail();
                detail.BillNumberId = bill.BillNumberId;//单据Id
                detail.Price = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Price"].ToString()) ? "0" : dr["Price"]);//产品单价
                detail.PtypeId = GetPtypeIdByPname(dr["Name"].ToString());
                detail.Qty = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Amount"].ToString()) ? "0" : dr["Amount"]);//产品数量
                detail.Sum = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);//金额
                detail.Discount = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["Discount"].ToString()) ? "1" : dr["Discount"]);//折扣率
                detail.DiscountPrice = Convert.ToDecimal(string.IsNullOrWhiteSpace(dr["DiscountSumPrice"].ToString()) ? "0" : dr["DiscountSumPrice"]);//折扣金额
                detail.Total = detail.Sum;//总金额
                detail.Summary = dr["Summary"].ToString();
                details.Add(detail);
            }

            AddSaleBackBillDetail(details, bill.KtypeId, bill.BtypeId, sTypeId, eTypeId);//明细表中部门是检验过的

            // The seed is saved with type 45, matching the code request above.
            UpdateSeedNew(bill, 45);

            return bill.BillCode;
        }
        /// <summary>
        /// 退货后台
        /// </summary>
        /// <param name="details"></param>
        /// <param name="ktypeId"></param>
        /// <param name="btypeId"></param>
        /// <param name="stypeId"></param>
        /// <param name="eTypeId"></param>
        public void AddSaleBackBillDetail(List<SalesRegisterBillDetail> details, string ktypeId, string btypeId, string stypeId, string eTypeId)
        {
            // Uses the same transaction pattern as AddSaleBillDetail, but calls the return-detail
            // procedure with its own column set, which adds slots for an old id, an old bill id
            // and a source bill.
            DbConnection conn = DbInstance.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();

            try
            {
                // Values are stored by position through paras[i++], so this list and the
                // assignments below must change together.
                string[] paras ={"BillNumberId","PtypeId","Qty","SalePrice","discount","DiscountPrice"
                                ,"JobNo","total","MakeDate","TaxPrice","TaxTotal","comment","intisUnit2","Serial","OldID"
                                ,"OldBillNumberID","InputCostPrice","GoodsNumber","ProduceDate","ValidDate","GoodsBTypeID","GoodsCostPrice","HandZeroCost"
                                ,"Tax","SaleTotal","KTypeID","STypeID","FromBillNumberID","FromBillID"
                                ,"TaxMoney","NSalePrice","NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney"
                                ,"CargoId","UnitId","NUnitId","NQty","UnitRate","NUnitMsg","MUnitId","MQty","MUnitRate"
                                ,"MUnitMsg","MSalePrice","MDiscountPrice","MTaxPrice"
                                ,"CurMSalePrice","CurMDiscountPrice","CurMTaxPrice"
                                ,"ItemId","IsCombined","CompleteQTY","InvoiceQty","InvoiceMoney","NInvoiceMoney"};

                DataTable _tb = new DataTable();
                int i = 0;
                for (; i < paras.Length; i++)
                {
                    _tb.Columns.Add(paras[i]);
                }
                foreach (SalesRegisterBillDetail row in details)
                {
                    DataRow _row = _tb.NewRow();
                    i = 0;

                    // Each row carries its own bill number id. The old-bill and source-bill slots
                    // get empty text or 0, so returns are not linked to an earlier bill.
                    _row[paras[i++]] = row.BillNumberId;
                    _row[paras[i++]] = row.PtypeId;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Discount;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = string.Empty;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = DateTime.Now.ToString("yyyy-MM-dd");
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Summary;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = "";
                    _row[paras[i++]] = -1;
                    _row[paras[i++]] = 0;//手动零成本出库
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Total;//销售价税金额
                    _row[paras[i++]] = ktypeId;
                    _row[paras[i++]] = stypeId;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Qty;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Total;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 2;//单价类型，默认为标准单价
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = 1;
                    _row[paras[i++]] = null;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = row.DiscountPrice;
                    _row[paras[i++]] = row.Price;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _row[paras[i++]] = 0;
                    _tb.Rows.Add(_row);
                }

                // After discovery, only @details receives the table, and every other input
                // parameter is sent as NULL. As with sales details, an empty list sends an empty
                // table.
                using (DbCommand _cmd = DbInstance.GetStoredProcCommand("Gp_InsertSaleBackBillDT"))
                {
                    _cmd.Connection = conn;
                    _cmd.Transaction = tran;
                    DbInstance.DiscoverParameters(_cmd);
                    foreach (DbParameter par in _cmd.Parameters)
                    {
                        if (par.Direction != ParameterDirection.Output)
                        {
                            string key = par.ParameterName.ToLower();
                            switch (key)
                            {
                                case "@details":
                                    par.Value = _tb;
                                    break;
                                default:
                                    par.Value = DBNull.Value;
                                    break;
                            }
                            if (par.Value == null) par.Value = DBNull.Value;
                        }
                    }
                    _cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch (Exception)
            {
                // Any failure rolls the return rows back and raises the same fixed message as the
                // other detail writers; the head from AddSaleBillHead stays.
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                conn.Close();
            }
        }
        public List<ErpFieldInfo> GetField()
        {
            return null;
        }

    }


}
