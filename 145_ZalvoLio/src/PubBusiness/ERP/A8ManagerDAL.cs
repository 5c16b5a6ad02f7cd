/*
 * Reads from and writes to an A8 ERP database on SQL Server through the DbInstance and Logger that
 * ErpDalBase supplies, so other code can look up ERP records, run ERP reports and push sales,
 * return and order bills into it. Most stored-procedure calls follow one pattern:
 * DiscoverParameters loads the procedure's parameter list from the server, a switch on each
 * lowercased name fills every non-output parameter, and any name the switch does not know is sent
 * as DBNull. Creating a bill takes several calls in order: GetBillCode yields a code, a head
 * method returns an integer id, a detail method inserts rows for that id inside its own
 * transaction, and UpdateSeed records the code and id. Most methods log database and other errors
 * and rethrow them as ProgramException, while CrmCustomException passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;


using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

using ZalvoLio.ERP.Plugin;

using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// A8管理
    /// </summary>
    public class A8ManagerDAL : ErpDalBase
    {
        /// <summary>
        /// 检测是否为正确的经典、简易业务的SQLSVR数据库
        /// </summary>
        /// <param name="errMsg">检测报告</param>
        /// <returns>True：检测通过、错误代码：检测不通过</returns>
        public bool IsRightDb(out string errMsg)
        {
            // errMsg starts empty and is reassigned on every path that returns, so the caller can
            // show it whatever the result: it holds either the failure text or the version text.
            errMsg = "";
            bool isRight = true;
            //检查A8数据库
            string tableName = "SYS_Data";

            // The probe asks sysobjects whether a user table with this name exists. ExecuteScalar
            // returns null when the select yields no row, and that null is what marks the table as
            // absent. This probe and the second one run outside the try below, so a failed
            // connection or query escapes as a raw exception instead of being turned into errMsg.
            object obj = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + tableName + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                isRight = false;
            }

            // The second table name is probed only when the first is absent. The message set above
            // survives only if this probe also fails; otherwise the version step overwrites it.
            // From here on, tableName records which layout was found and selects the version query
            // below.
            if (!isRight)
            {
                tableName = "SYSData";

                obj = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + tableName + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
            }

            //检查数据库版本
            try
            {
                // Each layout stores its version in a different row: SYS_Data is read by SubNo 0,
                // SYSData by its subname column. At this point tableName can hold only one of the
                // two names, so exactly one branch runs.
                if (tableName == "SYS_Data")
                    obj = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "SELECT SubValue FROM " + tableName + " WHERE SubNo=0");
                else if (tableName == "SYSData")
                    obj = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "select SubValue from " + tableName + " where subname='Version'");

                // A missing row gives null and fails the check. A row whose SubValue is NULL comes
                // back as DBNull, which is not null, so it passes and produces an empty version
                // text.
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                else
                {
                    errMsg = "当前程序版本号为：" + obj.ToString();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors from the version query are reported through errMsg and a false result
                // rather than thrown, unlike errors from the two probes above.
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 获得erp的某个单据的编号
        /// </summary>
        /// <param name="stypeid">仓库ID</param>
        /// <param name="billtype">单据类型</param>
        /// <returns>编号</returns>
        public string GetBillCode(string stypeid, int billtype)
        {
            string billCode;
            try
            {
                // Gp_GetBillCode produces the next bill code, and the caller receives it through
                // the output parameter read after execution. The using block disposes the command
                // once that value has been read.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_GetBillCode"))
                {
                    // DiscoverParameters fills command.Parameters from the procedure's own
                    // signature. The loop below therefore sets values by name and does not depend
                    // on parameter order, and any parameter the procedure gains later falls into
                    // the default case.
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        // Output parameters are skipped so they stay free for the result.
                        // Parameters of every other direction, including the return-value slot, go
                        // through the switch. Names are lowercased first, so the match ignores how
                        // the procedure capitalizes them.
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@btype":
                                    param.Value = billtype;
                                    break;
                                case "@month":
                                    // Month, day and the date text are all read from the local
                                    // clock at call time. A call made just before midnight and one
                                    // made just after therefore ask for codes on different days.
                                    param.Value = DateTime.Now.Month;
                                    break;
                                case "@day":
                                    param.Value = DateTime.Now.Day;
                                    break;
                                // The flag is a fixed literal, so every code requested through
                                // this method is sent with it, whatever billtype is passed.
                                case "@billflag":
                                    param.Value = "XD";
                                    break;
                                case "@billdate":
                                    param.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@stypeid":
                                    param.Value = stypeid;
                                    break;
                                // Any parameter the switch does not name is sent as DBNull, so the
                                // procedure receives NULL for it rather than a missing argument.
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            // A caller may pass a null stypeid. With SqlClient a null Value leaves
                            // the parameter unsent and the call fails, so null is replaced with
                            // DBNull, which sends SQL NULL instead.
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    DbInstance.ExecuteNonQuery(command);

                    // @Bcode is read after ExecuteNonQuery has filled the output values. If the
                    // procedure leaves it NULL, the DBNull converts to text with ToString, so the
                    // caller receives an empty code rather than an exception.
                    billCode = DbInstance.GetParameterValue(command, "@Bcode").ToString();
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                // A DbException is logged with the data-access label and the full exception text.
                // It is then replaced by a ProgramException that carries only the message, so the
                // stack trace and inner exception do not reach the caller. The CrmCustomException
                // catch above is listed first so that exception is rethrown untouched before this
                // handler can see it.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Every other error is logged under the unknown-error label and rewrapped the same
                // way, including the exceptions this class throws on purpose inside its own try
                // blocks.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return billCode;
        }


        /// <summary>
        /// 根据产品全名获取商品Id
        /// </summary>
        /// <param name="fullname">产品全名</param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // The match is on the whole full name, so the caller must pass the name exactly as
                // stored. If several products share that name, ExecuteScalar returns the typeId of
                // whichever row the server returns first, because the query has no ORDER BY.
                string sql = @"select typeId from ptype where fullname=@fullname";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The name is sent as a typed parameter rather than being pasted into the SQL
                    // text.
                    DbInstance.AddInParameter(command, "@fullname", DbType.String, fullname);

                    object obj = DbInstance.ExecuteScalar(command);
                    if (obj != null)
                    {
                        return obj.ToString();
                    }
                    else
                    {
                        // This exception is thrown inside the try, so the catch(Exception) below
                        // logs it and the caller receives a ProgramException carrying this
                        // message. When a detail method calls this lookup in its loop, the failure
                        // aborts that method before its insert procedure runs.
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 判断改名称的客户是否存在于第三方软件
        /// </summary>
        /// <returns></returns>
        public DataTable GetBanlance(string name, DateTime? sDate, DateTime? eDate, string stypeId = "")
        {
            try
            {
                // Without a start date the range begins on the first day of the current month. The
                // year, the unpadded month and "-01" are joined into text and parsed, which gives
                // that day at midnight.
                if (sDate == null)
                {
                    sDate = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month + "-01");
                }
                // Without an end date the range ends now. Both ends are later formatted as
                // yyyy-MM-dd, so the time of day is dropped from either date.
                if (eDate == null)
                {
                    eDate = DateTime.Now;
                }

                // Web_QueryLineTable receives the caller's name in @fullname and stypeId in
                // @stypeid. Every other input gets a fixed value or empty text, so only those two
                // values and the date range depend on the caller.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Web_QueryLineTable"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                // The operator id is a fixed literal rather than a caller value.
                                // The same literal is sent by GetReceivable, GetPayable,
                                // GetErpDayBook and the other report calls below.
                                case "@operatorid":
                                    param.Value = "00001";
                                    break;
                                case "@btypeid":
                                case "@usercode":
                                case "@etypeid":
                                    param.Value = "";
                                    break;
                                case "@startdate":
                                    param.Value = sDate.Value.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    param.Value = eDate.Value.ToString("yyyy-MM-dd");
                                    break;
                                case "@stypeid":
                                    param.Value = stypeId;
                                    break;
                                // The flag is sent as the text "False", not as a bool. The
                                // provider converts it to the type declared by the discovered
                                // parameter.
                                case "@includepre":
                                    param.Value = "False";
                                    break;
                                case "@option":
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                case "@ntype":
                                    param.Value = 1;
                                    break;
                                case "@fullname":
                                    param.Value = name;
                                    break;
                                case "@sortfield":
                                    param.Value = "a.usercode";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            // stypeId defaults to an empty string in the signature, so omitting it
                            // sends empty text rather than NULL. Only a null passed explicitly, or
                            // a null name, reaches this guard.
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // Only the first result table is kept. An empty table is reported as
                    // customer-not-found by throwing inside the try, so the caller receives a
                    // ProgramException with that message instead of an empty table.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                    { return dt; }
                    else
                    { throw new Exception("不存在该客户。"); }
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获得分支机构信息
        /// </summary>
        /// <param name="parid">父级Id</param>
        /// <returns>子级数据</returns>
        public DataTable GetKType(string eTypeId, string parid)
        {
            try
            {
                //循环参数为空则为顶级
                if (string.IsNullOrWhiteSpace(parid))
                {
                    // Null, empty and whitespace-only values are all treated the same way. The
                    // fallback literal is the same id that GetInterunit, GetProduct and
                    // SelectListStype single out in their filters.
                    parid = "00000";
                }

                // GetKType, GetDType and GetStype call the same selE procedure and differ only in
                // the text sent as @dbname, so one procedure serves all three trees. The caller's
                // eTypeId is passed as the operator id.
                using (DbCommand command = DbInstance.GetStoredProcCommand("selE"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@parid":
                                    param.Value = parid;
                                    break;
                                case "@dbname":
                                    param.Value = "Stype";
                                    break;
                                case "@ifdeleted":
                                    // @ifdeleted is 0 here and in the two sibling methods.
                                    param.Value = 0;
                                    break;
                                case "@chvoperatorid":
                                    // A null eTypeId stays null at this point and is sent as NULL
                                    // by the guard below.
                                    param.Value = eTypeId;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // No row count is checked: whatever first table the procedure returns goes to
                    // the caller, whether it is empty or not, unlike the lookups by name.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获得部门信息
        /// </summary>
        /// <param name="parid">父部门Id</param>
        /// <returns>子级数据</returns>
        public DataTable GetDType(string eTypeId, string parid)
        {
            try
            {
                //循环参数为空则为顶级
                if (string.IsNullOrWhiteSpace(parid))
                {
                    parid = "00000";
                }

                // The call has the same shape as GetKType; only the table name sent as @dbname
                // differs.
                using (DbCommand command = DbInstance.GetStoredProcCommand("selE"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@parid":
                                    param.Value = parid;
                                    break;
                                case "@dbname":
                                    param.Value = "DepartMent";
                                    break;
                                case "@ifdeleted":
                                    param.Value = 0;
                                    break;
                                case "@chvoperatorid":
                                    param.Value = eTypeId;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // As in GetKType, the first table is returned without any row check.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获得仓库信息
        /// </summary>
        /// <param name="parid">父级Id</param>
        /// <returns>子级数据</returns>
        public DataTable GetStype(string eTypeId, string parid)
        {
            try
            {
                //循环参数为空则为顶级
                if (string.IsNullOrWhiteSpace(parid))
                {
                    parid = "00000";
                }

                // The call has the same shape as GetKType and GetDType, with a third table name in
                // @dbname.
                using (DbCommand command = DbInstance.GetStoredProcCommand("selE"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@parid":
                                    param.Value = parid;
                                    break;
                                case "@dbname":
                                    param.Value = "stock";
                                    break;
                                case "@ifdeleted":
                                    param.Value = 0;
                                    break;
                                case "@chvoperatorid":
                                    param.Value = eTypeId;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // The first result table is returned whether it is empty or not.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 请求职员
        /// </summary>
        /// <param name="name"></param>
        public string GetEType(string name)
        {
            try
            {
                // The match is on the exact full name. Because there is no ORDER BY, when several
                // employees share a name the first row the server returns decides the typeid.
                string sql = "select typeid from employee where fullname =@name";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // A null name is sent as an empty string, so it does not fail on a null
                    // parameter and goes through the same not-found path as any other name that
                    // matches no row.
                    DbInstance.AddInParameter(command, "@name", DbType.String, name ?? string.Empty);

                    object obj = DbInstance.ExecuteScalar(command);
                    if (obj == null)
                    {
                        // This exception is thrown inside the try, so the catch below logs it and
                        // the caller receives a ProgramException with this text.
                        throw new Exception("第三方软件中未找到该职员。");
                    }

                    return obj.ToString();
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Resolves a customer's typeid in btype from its exact full name, the same way GetEType
        /// does for employees. A null name becomes an empty string, a miss throws inside the try
        /// and reaches the caller as a ProgramException, and when several rows match, whichever row
        /// the server returns first decides the typeid.
        /// </summary>
        public string GetBType(string name)
        {
            try
            {
                string sql = "select typeid from btype where fullname =@name";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@name", DbType.String, name ?? string.Empty);

                    object obj = DbInstance.ExecuteScalar(command);
                    if (obj == null)
                    {
                        throw new Exception("第三方软件中未找到该客户。");
                    }

                    return obj.ToString();
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 添加销售退单的明细
        /// </summary>
        /// <param name="details"></param>
        /// <param name="billNumberId"></param>
        public void AddSaleBackBillDetail(DataTable details, int billNumberId, string ktypeId, string btypeId, string sTypeId, string eTypeId, decimal qty, decimal total)
        {
            // Null or empty details returns at once, before any connection is opened, so nothing
            // is inserted and no transaction starts. AddSaleBillDetail has no such check.
            if (details == null || details.Rows.Count == 0) return;
            // The connection stays open for the whole method, and the finally block closes it on
            // every path once the try has been entered.
            DbConnection connection = DbInstance.CreateConnection();
            connection.Open();
            // The transaction covers only the insert procedure below. The product lookups inside
            // the loop go through DbInstance on their own connection and are not part of this
            // transaction.
            DbTransaction transaction = connection.BeginTransaction();

            try
            {
                #region 组装DT
                // The column order must match the table type the insert procedure takes, because a
                // table-valued parameter is matched by position, not by column name. Each column
                // is added without a type, so it is a string column and every value stored below
                // is kept as text.
                string[] columns = new string[] { 
                    "BillNumberId", "PtypeId", "Qty","SalePrice","discount", "DiscountPrice","JobNo", 
                    "total", "MakeDate", "TaxPrice","TaxTotal", "comment","intisUnit2","Serial", "OldID","OldBillNumberID",
                    "InputCostPrice","GoodsNumber", "ProduceDate","ValidDate","GoodsBTypeID", "GoodsCostPrice","HandZeroCost",
                    "Tax","SaleTotal","KTypeID","STypeID","FromBillNumberID","FromBillID","TaxMoney","NSalePrice",
                    "NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney","CargoId", "UnitId",
                    "NUnitId","NQty","UnitRate","NUnitMsg","MUnitId","MQty","MUnitRate","MUnitMsg","MSalePrice",
                    "MDiscountPrice","MTaxPrice","CurMSalePrice","CurMDiscountPrice","CurMTaxPrice", "ItemId",
                    "IsCombined","CompleteQTY","InvoiceQty","InvoiceMoney","NInvoiceMoney"
                };
                DataTable dt = new DataTable();
                for (int i = 0; i < columns.Length; i++)
                {
                    dt.Columns.Add(columns[i]);
                }

                // These locals are reassigned for each input row. When an input cell is empty,
                // discount defaults to 1 and the two prices default to 0.
                decimal price = 0; decimal discount = 1; decimal discountSumPrice = 0; string pTypeId = string.Empty; string summary = string.Empty;
                foreach (DataRow item in details.Rows)
                {
                    //price
                    price = Convert.ToDecimal(string.IsNullOrEmpty(item["Price"].ToString()) ? "0" : item["Price"]);
                    //discount
                    discount = Convert.ToDecimal(string.IsNullOrEmpty(item["Discount"].ToString()) ? "1" : item["Discount"]);
                    //DiscountSumPrice
                    discountSumPrice = Convert.ToDecimal(string.IsNullOrEmpty(item["DiscountSumPrice"].ToString()) ? "0" : item["DiscountSumPrice"]);
                    // Each row's product name is turned into a typeId by a separate query. A name
                    // that matches no product throws, and the catch below turns that into the
                    // generic failure before anything is inserted.
                    pTypeId = GetPtypeIdByPname(item["Name"].ToString());
                    summary = item["Summary"].ToString();

                    // qty and total are method arguments, so every row built here carries the same
                    // quantity and total. Only price, discount, discount price, product and
                    // comment come from the matching row of details.
                    DataRow dr = dt.NewRow();
                    // k steps through the columns array in step with the values, so a value can
                    // only be added, removed or moved together with its column name. One extra
                    // value throws when k runs past the array; one value too few shifts every
                    // later value into the wrong column.
                    int k = 0;
                    // Values below are listed in the same order as the columns array. In this
                    // return bill the third slot is qty and the fourth is price, the same order
                    // AddSaleBillDetail uses.
                    dr[columns[k++]] = billNumberId;
                    dr[columns[k++]] = pTypeId;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discount;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = string.Empty;
                    dr[columns[k++]] = total;
                    // The make date is today's date as text, read from the local clock again for
                    // each row.
                    dr[columns[k++]] = DateTime.Now.ToString("yyyy-MM-dd");
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = summary;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = ktypeId;
                    dr[columns[k++]] = sTypeId;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 2;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;

                    dt.Rows.Add(dr);
                }
                #endregion

                // The whole table goes to Gp_InsertSaleBackBillDT in one call as @details. Inside
                // the transaction, that means the rows are either all kept or all rolled back.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_InsertSaleBackBillDT"))
                {
                    // Binding the command to this connection and transaction makes the insert run
                    // inside the transaction that the catch below rolls back.
                    command.Connection = connection;
                    command.Transaction = transaction;

                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@details":
                                    param.Value = dt;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // ExecuteNonQuery runs on the transaction's connection, and the commit on the
                    // next line happens only if it returns without error.
                    DbInstance.ExecuteNonQuery(command, transaction);

                    transaction.Commit();
                }

                return;
            }
            catch (Exception)
            {
                // Any failure, whether from a product lookup, a decimal conversion or the
                // procedure, rolls the transaction back and is replaced by a fixed message. The
                // caught exception is not attached, and unlike the lookup methods nothing is
                // logged here.
                transaction.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 添加销售的明细
        /// </summary>
        /// <param name="details"></param>
        /// <param name="billNumberId">单据头ID</param>
        public void AddSaleBillDetail(DataTable details, int billNumberId, string ktypeId, string btypeId, string sTypeId, string eTypeId, decimal qty, decimal total)
        {
            // Unlike AddSaleBackBillDetail there is no guard on details. An empty table still
            // opens a connection and sends an empty set to the procedure, while a null table fails
            // in the loop and ends in the generic error below.
            DbConnection connection = DbInstance.CreateConnection();
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();

            try
            {
                #region 组装DT
                // The same positional rule applies: this order must match the table type of
                // Gp_InsertSaleBillDT, and every column is an untyped string column. This list
                // differs from the return-bill list, since it has OrderID, entryCode and
                // PriceSource but no OldID, OldBillNumberID, FromBillNumberID or FromBillID. The
                // two value lists therefore cannot be swapped.
                string[] columns = new string[] { 
                    "BillNumberId", "PtypeId", "Qty","SalePrice","discount", "DiscountPrice","jobnumber", 
                    "total", "OutFactoryDate", "TaxPrice","TaxTotal", "comment","OrderID","isUnit2","Serial", "InputCostPrice","GoodsNumber",
                    "ProduceDate","ValidDate","GoodsBTypeID", "GoodsCostPrice","HandZeroCost","Tax","SaleTotal","KTypeID","STypeID",
                    "TaxMoney","NSalePrice","NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney","CargoId",
                    "UnitId","NUnitId","NQty","UnitRate","NUnitMsg","MUnitId","MQty","MUnitRate","MUnitMsg","MSalePrice","MDiscountPrice",
                    "MTaxPrice","CurMSalePrice","CurMDiscountPrice","CurMTaxPrice", "ItemId","IsCombined","completeqty","entryCode","InvoiceQty","InvoiceMoney","NInvoiceMoney","PriceSource"
                };
                DataTable dt = new DataTable();
                for (int i = 0; i < columns.Length; i++)
                {
                    dt.Columns.Add(columns[i]);
                }

                decimal price = 0; decimal discount = 1; decimal discountSumPrice = 0; string pTypeId = string.Empty; string summary = string.Empty;
                foreach (DataRow item in details.Rows)
                {
                    //price
                    price = Convert.ToDecimal(string.IsNullOrEmpty(item["Price"].ToString()) ? "0" : item["Price"]);
                    //discount
                    discount = Convert.ToDecimal(string.IsNullOrEmpty(item["Discount"].ToString()) ? "1" : item["Discount"]);
                    //DiscountSumPrice
                    discountSumPrice = Convert.ToDecimal(string.IsNullOrEmpty(item["DiscountSumPrice"].ToString()) ? "0" : item["DiscountSumPrice"]);
                    //pTypeId
                    pTypeId = GetPtypeIdByPname(item["Name"].ToString());
                    //summary
                    summary = item["Summary"].ToString();

                    // Each input row becomes one output row. As in the return bill, qty and total
                    // come from the arguments and repeat on every row.
                    DataRow dr = dt.NewRow();
                    int k = 0;
                    dr[columns[k++]] = billNumberId;
                    dr[columns[k++]] = pTypeId;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discount;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = string.Empty;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = DateTime.Now.ToString("yyyy-MM-dd");
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = summary;
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = ktypeId;
                    dr[columns[k++]] = sTypeId;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 2;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = discount;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = string.Empty;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    // Every row receives this fixed price-source text.
                    dr[columns[k++]] = "CRM转入";

                    dt.Rows.Add(dr);
                }
                #endregion

                // Gp_InsertSaleBillDT receives the rows as @details. Any other parameter it
                // declares is sent as DBNull by the default case, so the bill id reaches it only
                // through the BillNumberId column of each row.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_InsertSaleBillDT"))
                {
                    command.Connection = connection;
                    command.Transaction = transaction;

                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@details":
                                    param.Value = dt;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    DbInstance.ExecuteNonQuery(command, transaction);

                    transaction.Commit();
                }

                return;
            }
            catch (Exception)
            {
                // Failure is handled as in the return bill: rollback, then one fixed message
                // whatever went wrong, with nothing logged.
                transaction.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 更新ERP的编号信息
        /// </summary>
        /// <param name="billCode">编号</param>
        /// <param name="billNumberId">编号头ID</param>
        /// <param name="billType">单据类型</param>
        public void UpdateSeed(string billCode, int billNumberId, int billType)
        {
            try
            {
                // GP_SaveBillCode_Seed stores a code against a bill id. It takes the code from
                // GetBillCode and an id returned by AddStockBillHead or AddBillHead, so the caller
                // needs both before calling it.
                using (DbCommand command = DbInstance.GetStoredProcCommand("GP_SaveBillCode_Seed"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@intbillnumberid":
                                    param.Value = billNumberId;
                                    break;
                                case "@dbilldate":
                                    // The bill date is read from the clock again here rather than
                                    // passed in, so it is the date at the moment of this call.
                                    param.Value = DateTime.Now.ToString("yyyy-MM-dd");
                                    break;
                                case "@intbilltype":
                                    param.Value = billType;
                                    break;
                                case "@strbillcode":
                                    param.Value = billCode;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // This runs without a transaction, so a failure here leaves in place the head
                    // and detail rows written by earlier calls.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 创建销售的单据头 SELECT * FROM dbo.billtype where hitid>=130 and hitid<240 
        /// </summary>
        /// <param name="billCode">生成的编号</param>
        /// <param name="btypeId">客户</param>
        /// <param name="eTypeId">职员</param>
        /// <param name="kTypeId">仓库</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public Int32 AddStockBillHead(string billCode, string btypeId, string eTypeId, string kTypeId, string dTypeid, string sTypeId, decimal sum, decimal qty, int billType)
        {
            try
            {
                // Gp_InsertBillIndex writes the bill head. This method returns the procedure's
                // integer return value, and the detail methods expect such an id as billNumberId.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_InsertBillIndex"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                // The defaulted parameters are grouped by the value they receive:
                                // 0, 1, -1 or empty text. Moving a name to another group changes
                                // what is sent for it, and a name left out of every group falls
                                // through to DBNull.
                                case "@vipczmoney":
                                case "@ifmulaccount":
                                case "@isfreightmoney":
                                case "@sharemode":
                                case "@posbilltype":
                                case "@czbeforetimes":
                                case "@nvipczmoney":
                                case "@npreferencemoney":
                                case "@ntotalinmoney":
                                case "@beforepromobillnumberid":
                                case "@promoruleid":
                                case "@assetbusinesstypeid":
                                case "@importtype":
                                case "@ninvoicemoney":
                                case "@invoicemoney":
                                case "@ifinvoice":
                                case "@ifcargo":
                                case "@completetotal":
                                case "@atid":
                                case "@isini":
                                case "@ncompletetotal":
                                case "@costsale":
                                case "@frombillnumberid":
                                case "@ifbargainon":
                                case "@ifwx":
                                case "@ifhidejiejian":
                                case "@wxtotal":
                                case "@preferencemoney":
                                case "@orderid":
                                case "@redword":
                                case "@tax":
                                case "@totalinmoney":
                                    param.Value = 0;
                                    break;
                                case "@cid":
                                case "@rate":
                                case "@billstate":
                                case "@szperiod":
                                case "@draft":
                                    param.Value = 1;
                                    break;
                                case "@otherinouttype":
                                case "@billproperty":
                                case "@baoxiuid":
                                case "@baoxiubillnumberid":
                                case "@jiejianid":
                                case "@jiejianbillnumberid":
                                case "@vipcardid":
                                    param.Value = -1;
                                    break;
                                case "@promotionmsg":
                                case "@freightaddr":
                                case "@freightperson":
                                case "@freighttel":
                                case "@uf1":
                                case "@uf2":
                                case "@uf3":
                                case "@uf4":
                                case "@uf5":
                                case "@transportid":
                                case "@errdes":
                                case "@buydate":
                                case "@serial":
                                case "@ktypeid3":
                                case "@linkman":
                                case "@linktel":
                                case "@linkaddr":
                                case "@wxmanid":
                                case "@waybillcode":
                                case "@goodsnumber":
                                case "@packway":
                                case "@tel":
                                case "@assessor":
                                case "@ifaudit":
                                case "@audit_explain":
                                case "@ktypeid2":
                                case "@explain":
                                case "@atypeid":
                                case "@ptypeid":
                                    param.Value = "";
                                    break;
                                case "@btypeid":
                                case "@dealbtypeid":
                                    // @btypeid and @dealbtypeid both receive btypeId, and @stypeid
                                    // and @atypeid1 below both receive sTypeId.
                                    param.Value = btypeId;
                                    break;
                                case "@stypeid":
                                case "@atypeid1":
                                    param.Value = sTypeId;
                                    break;
                                case "@billdate":
                                    // The bill date is today as text. Unlike AddBillHead, this
                                    // method takes @billtype from the caller.
                                    param.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@billcode":
                                    param.Value = billCode;
                                    break;
                                case "@billtype":
                                    param.Value = billType;
                                    break;
                                case "@comment":
                                    param.Value = "crm转入";
                                    break;
                                case "@etypeid":
                                    param.Value = eTypeId;
                                    break;
                                case "@ktypeid":
                                    param.Value = kTypeId;
                                    break;
                                case "@ifcheck":
                                    param.Value = "t";
                                    break;
                                case "@checke":
                                    param.Value = "00001";
                                    break;
                                case "@totalmoney":
                                case "@ntotalmoney":
                                    // @totalmoney and @ntotalmoney both receive sum, and @totalqty
                                    // receives qty. Nothing compares these values with the detail
                                    // rows, which are built in a separate call.
                                    param.Value = sum;
                                    break;
                                case "@totalqty":
                                    param.Value = qty;
                                    break;
                                case "@alertday":
                                    param.Value = 9999;
                                    break;
                                case "@dtypeid":
                                    param.Value = dTypeid;
                                    break;
                                case "@completedate":
                                    param.Value = "9999-12-31 23:59:59.997";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            // Null arguments, such as a null billCode, btypeId or dTypeid, are
                            // caught here and sent as SQL NULL.
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // After execution @RETURN_VALUE holds the procedure's RETURN status, which
                    // DiscoverParameters added with the ReturnValue direction. It is converted to
                    // int and returned. A SQL Server procedure that returns no explicit value
                    // gives 0.
                    DbInstance.ExecuteNonQuery(command);
                    return Convert.ToInt32(DbInstance.GetParameterValue(command, "@RETURN_VALUE"));
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 添加订单信息
        /// </summary>
        /// <param name="billCode"></param>
        /// <param name="btypeId"></param>
        /// <param name="eTypeId"></param>
        /// <param name="kTypeId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public Int32 AddBillHead(string billCode, string btypeId, string eTypeId, string kTypeId, string dTypeid, string sTypeId, decimal sum, decimal qty, int billType)
        {
            try
            {
                // Gp_InsertOrderIndex writes an order head. Unlike AddStockBillHead, @billtype
                // here is always 300, the same value AddOrderBillDetail sends with the rows.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_InsertOrderIndex"))
                {
                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@tel":
                                case "@yapiorderid":
                                    param.Value = "";
                                    break;
                                case "@ntotalinmoney":
                                case "@totalinmoney":
                                case "@atypeid":
                                case "@isyapi":
                                case "@ncustomertotal":
                                case "@customertotal":
                                case "@billstatus":
                                case "@tax":
                                    param.Value = 0;
                                    break;
                                case "@period":
                                case "@cid":
                                case "@rate":
                                case "@discount":
                                    param.Value = 1;
                                    break;
                                case "@billproperty":
                                    param.Value = -1;
                                    break;
                                case "@waybillcode":
                                case "@goodsnumber":
                                case "@packway":
                                    param.Value = 20;
                                    break;
                                case "@btypeid":
                                case "@dealbtypeid":
                                    param.Value = btypeId;
                                    break;
                                case "@stypeid":
                                    param.Value = sTypeId;
                                    break;
                                case "@billdate":
                                    param.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@billcode":
                                    param.Value = billCode;
                                    break;
                                case "@billtype":
                                    param.Value = 300;
                                    break;
                                case "@comment":
                                    param.Value = "crm交易记录导入";
                                    break;
                                case "@etypeid":
                                // @etypeid and @checke both receive eTypeId, whereas
                                // AddStockBillHead sends a fixed literal as @checke.
                                case "@checke":
                                    param.Value = eTypeId;
                                    break;
                                case "@ktypeid":
                                    param.Value = kTypeId;
                                    break;
                                case "@totalmoney":
                                case "@ntotalmoney":
                                    param.Value = sum;
                                    break;
                                case "@totalqty":
                                    param.Value = qty;
                                    break;
                                case "@dtypeid":
                                    param.Value = dTypeid;
                                    break;
                                case "@checked":
                                case "@redword":
                                    // These two parameters are sent as the bool false rather than
                                    // as numbers or text.
                                    param.Value = false;
                                    break;
                                case "@explain":
                                    param.Value = 250;
                                    break;
                                case "@reachdate":
                                    // @reachdate receives the full current timestamp as a
                                    // DateTime, while @billdate above is today's date as text.
                                    param.Value = DateTime.Now;
                                    break;
                                case "@etypeid2":
                                    param.Value = 25;
                                    break;
                                case "@waymode":
                                    param.Value = 50;
                                    break;

                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    DbInstance.ExecuteNonQuery(command);
                    // The procedure's return status is read back and converted the same way as in
                    // AddStockBillHead.
                    return Convert.ToInt32(DbInstance.GetParameterValue(command, "@RETURN_VALUE"));
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 添加【订单】订单的明细
        /// </summary>
        /// <param name="details"></param>
        /// <param name="billNumberId"></param>
        public void AddOrderBillDetail(DataTable details, int billNumberId, string ktypeId, string btypeId, string sTypeId, string eTypeId, decimal qty, decimal total)
        {
            // Uses the same connection, transaction and rollback scheme as the sale detail
            // methods. Like AddSaleBillDetail it has no guard for null or empty details.
            DbConnection connection = DbInstance.CreateConnection();
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();

            try
            {
                #region 组装DT
                // These positional columns feed the table parameter of Gp_UpdateOrderBillDT. The
                // layout begins with the product id and has no bill id column, because the bill id
                // travels as a separate parameter.
                string[] columns = new string[] { 
                    "chvPTypeID", "numQty", "numPrice","numTotal","chvComment", "intOrderID","intIsUnitTow","numReachQty", 
                    "numDiscount", "numDiscountPrice","numTaxPrice", "numTaxTotal","numSaleTotal","numTax","ktypeid","STypeID","FromBillNumberID","FromBillID",
                    "requestbillnumberid","requestbillid","askbillnumberid","askbillid","TaxMoney",
                    "NSalePrice","NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney", "UnitId","NUnitId","NQty","UnitRate","NUnitMsg","MUnitId",
                    "MQty","MUnitRate","MUnitMsg","MSalePrice","MDiscountPrice","MTaxPrice","CurMSalePrice","CurMDiscountPrice","CurMTaxPrice",
                    "ItemId","IsCombined","goodsnumber","CargoID","GoodsCostPrice","GoodsOrder","ProduceDate","ValidDate","entrycode","isgift","YapiID","PriceSource",
                    "OrderId","Id","PromoType","ShowOrder"
                };
                DataTable dt = new DataTable();
                for (int i = 0; i < columns.Length; i++)
                {
                    dt.Columns.Add(columns[i]);
                }

                // ci numbers the rows from 1 in input order. Each row writes ci into OrderId, Id
                // and ShowOrder, then ci is incremented, so three input rows get 1, 2 and 3 in all
                // three columns.
                decimal price = 0; decimal discount = 1; decimal discountSumPrice = 0; string pTypeId = string.Empty; string summary = string.Empty; int ci = 1;
                foreach (DataRow item in details.Rows)
                {
                    //price
                    price = Convert.ToDecimal(string.IsNullOrEmpty(item["Price"].ToString()) ? "0" : item["Price"]);
                    //discount
                    discount = Convert.ToDecimal(string.IsNullOrEmpty(item["Discount"].ToString()) ? "1" : item["Discount"]);
                    //DiscountSumPrice
                    discountSumPrice = Convert.ToDecimal(string.IsNullOrEmpty(item["DiscountSumPrice"].ToString()) ? "0" : item["DiscountSumPrice"]);
                    //pTypeId
                    pTypeId = GetPtypeIdByPname(item["Name"].ToString());
                    //summary
                    summary = item["Summary"].ToString();

                    DataRow dr = dt.NewRow();
                    int k = 0;
                    // Product id, qty, price and total fill the first four slots. qty and total
                    // again come from the arguments, so every row repeats them.
                    dr[columns[k++]] = pTypeId;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = discountSumPrice;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = ktypeId;
                    dr[columns[k++]] = sTypeId;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = total;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = qty;
                    dr[columns[k++]] = 1;
                    dr[columns[k++]] = null;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = price;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = 2;
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = -1;
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = "";
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = "";
                    // PriceSource is a fixed text on every row, different from the text
                    // AddSaleBillDetail uses.
                    dr[columns[k++]] = "手工输入";
                    dr[columns[k++]] = ci;
                    dr[columns[k++]] = ci;
                    dr[columns[k++]] = 0;
                    dr[columns[k++]] = ci;
                    ci++;
                    dt.Rows.Add(dr);
                }
                #endregion

                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_UpdateOrderBillDT"))
                {
                    command.Connection = connection;
                    command.Transaction = transaction;

                    DbInstance.DiscoverParameters(command);
                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                // The rows go in as @tb, and @intflag is sent as the text "0".
                                case "@tb":
                                    param.Value = dt;
                                    break;
                                case "@intflag":
                                    param.Value = "0";
                                    break;
                                case "@billnumberid":
                                    param.Value = billNumberId;
                                    break;
                                case "@billtype":
                                    // This is the same fixed 300 that AddBillHead writes into the
                                    // head, so head and rows agree on the bill type.
                                    param.Value = 300;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }
                    DbInstance.ExecuteNonQuery(command, transaction);
                    transaction.Commit();
                }

                return;
            }
            catch
            {
                // Every failure is rolled back and replaced by the same fixed message as in the
                // other detail methods, with nothing logged.
                transaction.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 获得非itype类型的组织描述
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunit()
        {
            try
            {
                // Operator precedence decides which rows return. AND binds tighter than OR, so the
                // filter reads: (one of two fixed ids or has children) and not the root id and not
                // deleted, OR is the root id. The root row is therefore returned even when its
                // deleted flag is set. A row whose full name equals the fixed literal is shown as
                // 所有 instead.
                string sql = @"SELECT distinct TypeID as TypeID,parId,FullName= case fullname when 'ABC' then '所有' else FullName end,sonnum FROM Btype WHERE (TypeID='00001' or TypeID='00002' or sonnum>0) and TypeID<>'00000' AND deleted=0 or typeId='00000'  order by TypeID";

                // The first table of the text query is returned without any row check.
                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];

            }
            catch (CrmCustomException) { throw; }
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
        ///<summary>
        /// 获得商品描述数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetProduct()
        {
            try
            {
                // Here the parentheses make deleted=0 apply to the root as well. treeid prefixes
                // every non-root id with the root literal: an id '00012' becomes '0000000012',
                // while the root keeps '00000'.
                string sql = @"SELECT distinct TypeID,FullName,parId,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM Ptype WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";

                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];

            }
            catch (CrmCustomException) { throw; }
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
        /// 获得部门描述数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartment()
        {
            try
            {
                // Same shape as GetProduct over the department table: the root plus rows with
                // children, none deleted, with the same treeid prefixing.
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM department WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";

                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException) { throw; }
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
        /// Lists only employee rows that have children, leaving out the root and deleted rows,
        /// ordered by TypeID. Leaf employees never appear, and unlike GetProduct and GetDepartment
        /// there is no treeid column.
        /// </summary>
        public DataTable GetEmployee()
        {
            try
            {
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum FROM employee WHERE sonnum>0 and typeId<>'00000' AND deleted=0  order by TypeID";

                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取应收
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="stypeId"></param>
        /// <returns></returns>
        public DataTable GetReceivable(string btypeId, string stypeId)
        {
            try
            {
                // Gp_qrWl30625 is shared with GetPayable. This method sends @ntype 1 and
                // GetPayable sends 2; the other inputs match, except that @enddate is text here
                // and a DateTime there.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    param.Value = "00001";
                                    break;
                                case "@stypeid":
                                    param.Value = stypeId;
                                    break;
                                case "@btypeid":
                                    param.Value = btypeId;
                                    break;
                                case "@dtypeid":
                                case "@etypeid":
                                    param.Value = "";
                                    break;
                                case "@startdate":
                                    // The range runs from a fixed early start date to today's
                                    // date, so the whole stored history up to today is requested.
                                    param.Value = "1900-01-01";
                                    break;
                                case "@enddate":
                                    param.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@ntype":
                                    param.Value = 1;
                                    break;
                                case "@dtypeisvisible":
                                case "@option":
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                case "@includepre":
                                    // @includepre is the lowercase text "false" here, whereas
                                    // GetBanlance sends "False".
                                    param.Value = "false";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    // The first result table is returned without a row check.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取应付
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="stypeId"></param>
        /// <returns></returns>
        public DataTable GetPayable(string btypeId, string stypeId)
        {
            try
            {
                // Makes the same call as GetReceivable, with @ntype 2 instead of 1.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    param.Value = "00001";
                                    break;
                                case "@stypeid":
                                    param.Value = stypeId;
                                    break;
                                case "@btypeid":
                                    param.Value = btypeId;
                                    break;
                                case "@dtypeid":
                                case "@etypeid":
                                    param.Value = "";
                                    break;
                                case "@startdate":
                                    param.Value = "1900-01-01";
                                    break;
                                case "@enddate":
                                    // @enddate is passed as a DateTime at midnight rather than as
                                    // formatted text, so the provider converts it to the type of
                                    // the discovered parameter.
                                    param.Value = System.DateTime.Now.Date;
                                    break;
                                case "@ntype":
                                    param.Value = 2;
                                    break;
                                case "@dtypeisvisible":
                                case "@option":
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                case "@includepre":
                                    param.Value = "false";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取操作（默认admin账户）的行数
        /// </summary>
        /// <returns></returns>
        public int GetAdminRowCount()
        {
            try
            {
                // Reads the row-count setting from the LoginUser row that has a fixed ETypeId
                // literal.
                string sql = "SELECT UserDeRowCount as [rowcount] FROM LoginUser WHERE ETypeId = '00001'";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    // Only the first row is used, and with no row the method falls back to 14. A
                    // NULL setting becomes empty text, which Convert.ToInt32 rejects with a
                    // FormatException that the catch below logs and rewraps.
                    return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["rowcount"].ToString()) : 14;
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取ERP所有单据
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="FzjgID"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            try
            {
                // Gp_QueryBillIndexLi is called with the caller's customer, branch, dates and page
                // number, while the page size is fixed further down.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_QueryBillIndexLi"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    param.Value = "00001";
                                    break;
                                case "@redword":
                                case "@ifassets":
                                case "@isaddebtbill":
                                    param.Value = "0";
                                    break;

                                case "@begindate":
                                    // Both dates are cut to yyyy-MM-dd text, so the time of day on
                                    // startDate and endDate is ignored.
                                    param.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    param.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@billtype":
                                case "@vchtype1":
                                case "@billcode":
                                case "@etypename":
                                case "@ktypename":
                                case "@ktypename2":
                                case "@atypename":
                                case "@ptypename":
                                case "@comment":
                                case "@orderby":
                                case "@filter":
                                case "@zydetail":
                                case "@department":
                                case "@area":
                                case "@explain":
                                case "@cusercode":
                                case "@cfullname":
                                case "@uetypeid":
                                case "@petypeid":
                                case "@kcsp":
                                case "@dealbtypeid":
                                case "@checke_s":
                                case "@checke_e":
                                case "@stypeidin":
                                case "@posttime_s":
                                case "@posttime_e":
                                case "@printcount":
                                case "@waybillcode":
                                case "@tel":
                                case "@packway":
                                case "@goodsnumber":
                                    // Every filter in this group is sent as empty text.
                                    param.Value = "";
                                    break;
                                case "@stypeid":
                                    param.Value = FzjgID;
                                    break;
                                case "@yh":
                                case "@hy":
                                case "@price":
                                case "@discount":
                                case "@tax":
                                    param.Value = "9";
                                    break;
                                case "@btypename":
                                    // btypeId is passed in the @btypename parameter, so the
                                    // procedure receives the caller's id under a name parameter.
                                    param.Value = btypeId;
                                    break;
                                case "@startmoney":
                                    // The money bounds are wide doubles, from -999999999999 to
                                    // 999999999999, so any amount between them passes the range
                                    // filter.
                                    param.Value = -999999999999d;
                                    break;
                                case "@endmoney":
                                    param.Value = 999999999999d;
                                    break;
                                case "@pricevalue":
                                case "@discountvalue":
                                case "@taxvalue":
                                case "@ifvoucher":
                                case "@transfertype":
                                case "@iscwcheck":
                                    param.Value = 0;
                                    break;
                                case "@chrflag":
                                    param.Value = "1";
                                    break;
                                case "@pageno":
                                    param.Value = pageIndex;
                                    break;
                                case "@userderowcount":
                                    // The page size is a fixed literal here and is not read from
                                    // GetAdminRowCount.
                                    param.Value = 30;
                                    break;
                                case "@ifvchtemplate":
                                    param.Value = "-1";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取单据类型
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Lists every row of billname, renaming the columns to vname and vchType.
                string sql = "select billname as  vname,billtype as vchType from billname ";
                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取分支机构
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListStype()
        {
            try
            {
                // Only branches whose parent is the root literal are returned, so deeper levels
                // and the root itself are left out.
                string sql = "select typeid,fullName from stype where typeId<>'00000' and parid='00000'";

                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取单据头部
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // GP_SelectBillIndex receives the id as the string passed in, and the provider
                // converts it to the parameter's type when the command runs.
                using (DbCommand command = DbInstance.GetStoredProcCommand("GP_SelectBillIndex"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@billnumberid":
                                    param.Value = billNumberId;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 单据
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(A8BillType billType, string billNumberId)
        {
            try
            {
                // Receipts and payments are read with inline SQL. Every other A8BillType goes
                // through Web_StatDraftQuery.
                if (billType == A8BillType.收款单 || billType == A8BillType.付款单)
                {
                    string sql = string.Empty; ;
                    if (billType == A8BillType.收款单)
                    {
                        // Each line is joined to Ac_Items on its item id and left joined to
                        // custom_billdetails and to six lookup tables, which turn the ids in
                        // sysdiy11 to sysdiy16 into full names. The custom rows match on bill,
                        // line and a fixed billtype text. The payment query uses another billtype
                        // text and reads paybill, and otherwise the two queries are the same.
                        sql = @"select m.comment as base,m.total, m.ntotal, m.Atypeid as typeid, a.usercode, a.fullname, m.id, a.nid  , m.vipcardid , m.RelevanceBillId as fromBillNumberID,RelevanceBillId ,cbd.*,e1.fullname as efullnamecustom,
                            p1.fullname as pfullnamecustom,
                            b1.fullname as bfullnamecustom,
                            d1.fullname as dfullnamecustom,
                            k1.fullname as kfullnamecustom,
                            s1.fullname as sfullnamecustom from gatheringbill m  JOIN Ac_Items a on (m.atypeid=a.nid)  LEFT JOIN custom_billdetails cbd ON cbd.Billid=m.billnumberid AND cbd.detailid=m.id AND cbd.billtype='4' LEFT JOIN employee e1 ON cbd.sysdiy11=e1.typeid
                             LEFT JOIN ptype p1 ON cbd.sysdiy12=p1.typeid
                             LEFT JOIN btype b1 ON cbd.sysdiy13=b1.typeid
                             LEFT JOIN department d1 ON cbd.sysdiy14=d1.typeid
                             LEFT JOIN stock k1 ON cbd.sysdiy15=k1.typeid
                             LEFT JOIN stype s1 ON cbd.sysdiy16=s1.typeid WHERE m.BillNumberID=@billnumberid Order by ID";
                    }
                    else if (billType == A8BillType.付款单)
                    {
                        sql = @"select m.comment as base,m.total, m.ntotal, m.Atypeid as typeid, a.usercode, a.fullname, m.id, a.nid  , m.vipcardid , m.RelevanceBillId as fromBillNumberID,RelevanceBillId ,cbd.*,e1.fullname as efullnamecustom,
                            p1.fullname as pfullnamecustom,
                            b1.fullname as bfullnamecustom,
                            d1.fullname as dfullnamecustom,
                            k1.fullname as kfullnamecustom,
                            s1.fullname as sfullnamecustom from paybill m  JOIN Ac_Items a on (m.atypeid=a.nid)  LEFT JOIN custom_billdetails cbd ON cbd.Billid=m.billnumberid AND cbd.detailid=m.id AND cbd.billtype='66' LEFT JOIN employee e1 ON cbd.sysdiy11=e1.typeid
                             LEFT JOIN ptype p1 ON cbd.sysdiy12=p1.typeid
                             LEFT JOIN btype b1 ON cbd.sysdiy13=b1.typeid
                             LEFT JOIN department d1 ON cbd.sysdiy14=d1.typeid
                             LEFT JOIN stock k1 ON cbd.sysdiy15=k1.typeid
                             LEFT JOIN stype s1 ON cbd.sysdiy16=s1.typeid WHERE m.BillNumberID=@billnumberid Order by ID";
                    }
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        // The parameter is declared Int64 but given a string, so a non-numeric
                        // billNumberId fails when the command runs and reaches the caller as a
                        // ProgramException.
                        DbInstance.AddInParameter(command, "@billnumberid", DbType.Int64, billNumberId);
                        return DbInstance.ExecuteDataSet(command).Tables[0];
                    }
                }
                else
                {
                    // Web_StatDraftQuery receives the id, a fixed query type and a table name
                    // chosen from the bill type.
                    using (DbCommand command = DbInstance.GetStoredProcCommand("Web_StatDraftQuery"))
                    {
                        DbInstance.DiscoverParameters(command);

                        foreach (DbParameter param in command.Parameters)
                        {
                            if (param.Direction != ParameterDirection.Output)
                            {
                                switch (param.ParameterName.ToLower())
                                {
                                    case "@chvbillnumberid":
                                        param.Value = billNumberId;
                                        break;
                                    case "@chvtablename":
                                        // Four A8BillType values map to a table name. For any
                                        // other value this case assigns nothing, so the parameter
                                        // keeps whatever DiscoverParameters left in it, and the
                                        // check below sends DBNull if that was null.
                                        if (billType == A8BillType.销售订单)
                                            param.Value = "salebill";
                                        else if (billType == A8BillType.销售发货单)
                                            param.Value = "salebackbill";
                                        else if (billType == A8BillType.采购订单)
                                            param.Value = "BuyBill";
                                        else if (billType == A8BillType.采购入库单)
                                            param.Value = "BuyBackBill";
                                        break;
                                    case "@chrquerytype":
                                        param.Value = "3";
                                        break;
                                    default:
                                        param.Value = DBNull.Value;
                                        break;
                                }
                                if (param.Value == null)
                                {
                                    param.Value = DBNull.Value;
                                }
                            }
                        }

                        return DbInstance.ExecuteDataSet(command).Tables[0];
                    }
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 根据客户选票期初
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public decimal SelectYingShouTotal(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Gp_GetBeforeArOrApYsYf returns one amount through the output @PreTotal instead
                // of a result set, which is why ExecuteNonQuery is used and no table is read.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_GetBeforeArOrApYsYf"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                case "@stypeid":
                                    // @operatorid and @stypeid both receive the same fixed
                                    // literal, so the branch never comes from the caller.
                                    param.Value = "00001";
                                    break;
                                case "@startdate":
                                    // Only startDate is sent to this procedure, as yyyy-MM-dd
                                    // text.
                                    param.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@ntype":
                                case "@dtypeisvisible":
                                    param.Value = 1;
                                    break;
                                case "@btypeid":
                                    param.Value = btypeId;
                                    break;
                                case "@showredword":
                                case "@includepre":
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                case "@dtypeid":
                                    param.Value = "";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    DbInstance.ExecuteNonQuery(command);

                    // A NULL @PreTotal comes back as DBNull. Convert.ToDecimal throws
                    // InvalidCastException on DBNull, and the catch below logs and rewraps it.
                    return Convert.ToDecimal(DbInstance.GetParameterValue(command, "@PreTotal"));
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取往来对账
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Gp_Wldz323 receives the customer and both dates. Its fixed inputs match those
                // SelectYingShouTotal sends, plus @etypeid as empty text and an @enddate.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Gp_Wldz323"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                case "@stypeid":
                                    param.Value = "00001";
                                    break;
                                case "@ntype":
                                case "@dtypeisvisible":
                                    param.Value = 1;
                                    break;
                                case "@btypeid":
                                    param.Value = btypeId;
                                    break;
                                case "@startdate":
                                    param.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    param.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@showredword":
                                case "@includepre":
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                case "@dtypeid":
                                case "@etypeid":
                                    param.Value = "";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 按职员销售统计
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="etypeId"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeSale(System.DateTime BeginDate, System.DateTime EndDate, string etypeId, params object[] other)
        {
            try
            {
                // Web_QueryMoneyEtypeLine is called with a fixed list of bill type ids, a fixed
                // customer literal and a fixed sort. Only the employee and the two dates come from
                // the caller.
                using (DbCommand command = DbInstance.GetStoredProcCommand("Web_QueryMoneyEtypeLine"))
                {
                    DbInstance.DiscoverParameters(command);

                    foreach (DbParameter param in command.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            switch (param.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    param.Value = "00001";
                                    break;
                                case "@etypeid":
                                    // A null or empty etypeId falls back to the same fixed literal
                                    // that is sent as the operator id.
                                    param.Value = string.IsNullOrEmpty(etypeId) ? "00001" : etypeId;
                                    break;
                                case "@btypeid":
                                    param.Value = "00000";
                                    break;
                                case "@startdate":
                                    param.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    param.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@stypeid":
                                case "@etypecode":
                                case "@etypename":
                                case "@szorderby":
                                    param.Value = "";
                                    break;
                                case "@billtypeid":
                                    // The bill types travel as one comma-separated text rather
                                    // than as separate parameters, so adding a type means editing
                                    // this string.
                                    param.Value = "4,11,305,45,141,115,116,148,149,93,85,159,160,167,168,172,189,181";
                                    break;
                                case "@sortfield":
                                    param.Value = "b.usercode";
                                    break;
                                case "@sorttype":
                                    param.Value = "asc";
                                    break;
                                case "@cid":
                                    param.Value = 0;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null)
                            {
                                param.Value = DBNull.Value;
                            }
                        }
                    }

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 根据姓名同步职员
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public DataTable SelectEmployees(string where)
        {
            try
            {
                // The caller passes a SQL-style literal list, which is parsed into plain names.
                // Each name then becomes its own parameter instead of being placed in the SQL
                // text.
                List<string> names = ParseNameList(where);
                string[] placeholders = new string[names.Count];
                for (int i = 0; i < names.Count; i++)
                {
                    // Placeholders are numbered from 0, so two names produce @name0,@name1 inside
                    // IN (...).
                    placeholders[i] = "@name" + i;
                }

                // An empty name list cannot reach this line, because ParseNameList throws on input
                // that holds no literal. IN () with nothing inside would be invalid SQL.
                string sql = "select  typeid,fullname from employee where fullname in(" + string.Join(",", placeholders) + ")";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        DbInstance.AddInParameter(command, placeholders[i], DbType.String, names[i]);
                    }
                    // Names that match no employee are simply absent from the result, and no error
                    // is raised for them.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 将以逗号分隔的SQL字符串字面量列表（如 'a','b'）拆分为姓名
        /// </summary>
        private static List<string> ParseNameList(string list)
        {
            // Parses with an index i that only moves forward. Each pass skips spaces, accepts an
            // optional N or n prefix, reads one quoted literal, then expects a comma or the end of
            // input. For example, " 'x' , N'y''z' " gives x and y'z. Null counts as empty input.
            // Empty input, a missing quote, an unclosed literal, a trailing comma or other text
            // between literals throws ArgumentException naming where, the parameter of
            // SelectEmployees.
            List<string> names = new List<string>();
            string s = list ?? string.Empty;
            int i = 0;
            while (true)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                // The prefix must be followed directly by a quote, so an unquoted name beginning
                // with N, such as Nx, fails the next check.
                if (i < s.Length && (s[i] == 'N' || s[i] == 'n')) i++;
                if (i >= s.Length || s[i] != '\'') throw new ArgumentException("姓名列表格式错误。", "where");
                i++;
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (i >= s.Length) throw new ArgumentException("姓名列表格式错误。", "where");
                    if (s[i] == '\'')
                    {
                        // Inside a literal a doubled quote stands for one quote and scanning
                        // continues. A single quote ends the literal and is stepped over.
                        if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(s[i++]);
                }
                names.Add(sb.ToString());
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                // Reaching the end just after a literal, with only spaces following, is the only
                // way out of the loop, so at least one name is always returned.
                if (i >= s.Length) return names;
                if (s[i] != ',') throw new ArgumentException("姓名列表格式错误。", "where");
                i++;
            }
        }

        /// <summary>
        /// 获取erp仓库
        /// </summary>
        /// <param name="erpStockNoOrName"></param>
        /// <returns></returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            string sql = string.Empty;
            // Null, empty or whitespace-only input lists every stock except the root. Any other
            // input is matched anywhere inside FullName or UserCode.
            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                sql = "SELECT typeId,FullName FROM dbo.Stock where typeId<>'00000'";
            }
            else
            {
                // The keyword is a parameter joined to % on the server, so a % or _ inside it
                // still acts as a LIKE wildcard.
                sql = "SELECT typeId,FullName FROM dbo.Stock WHERE typeId<>'00000' and (FullName LIKE '%'+@keyword+'%' OR UserCode LIKE '%'+@keyword+'%')";
            }
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is added under the same test that chose the filtered SQL, so
                    // the SQL text and the parameters always agree.
                    if (!string.IsNullOrWhiteSpace(erpStockNoOrName))
                    {
                        DbInstance.AddInParameter(command, "@keyword", DbType.String, erpStockNoOrName);
                    }

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取仓库的存货列表
        /// </summary>
        /// <param name="stockTypeId"></param>
        /// <param name="productNoOrName"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // The shared FROM and WHERE part is built first and reused by the page query, the skip
            // subquery and the count query, so all three apply the same filters. WHERE 1=1 lets
            // every optional filter be appended with a leading and.
            string tsql = @"   FROM dbo.GoodsStocks AS a
                        INNER JOIN dbo.Stock AS b ON a.KtypeId = b.typeId
                        INNER JOIN dbo.ptype AS c ON a.PtypeId = c.typeId
                        WHERE 1=1";

            if (!string.IsNullOrWhiteSpace(stockTypeId))
            {
                tsql += " and b.typeId =@stockTypeId";
            }

            if (!string.IsNullOrWhiteSpace(productNoOrName))
            {
                tsql += " and (c.UserCode LIKE '%'+@keyword+'%' OR c.FullName LIKE '%'+@keyword+'%')";
            }

            // The copies are taken before tsql is wrapped, so the skip and count queries get the
            // bare filter text.
            string tsqlSkipped = tsql;
            string tsqlCount = tsql;

            // pageSize and the skip count are written into TOP as numbers through string.Format.
            // Only the two filters are sent as parameters.
            tsql = string.Format(@"SELECT top {0}  c.typeId as ProductTypeId,c.FullName as ProductName,b.typeId as StockTypeId,b.FullName as StockName,a.Qty as GoodsQty  {1}", pageSize, tsql);
            // Paging skips the first (pageIndex - 1) * pageSize keys. With pageIndex 3 and
            // pageSize 20 the subquery takes TOP 40 keys and the outer query the next TOP 20,
            // which are rows 41 to 60 in key order. With pageIndex 1 the subquery is TOP 0, so
            // nothing is skipped. A pageIndex of 0 or less gives a negative TOP, which the server
            // rejects.
            tsqlSkipped = string.Format(@"SELECT top {0} a.KtypeId+'-'+a.PtypeId {1}", (pageIndex - 1) * pageSize, tsqlSkipped);
            tsqlCount = @"     SELECT RecordCount=count(*) " + tsqlCount;

            // Rows are keyed by stock id, a dash and product id. The subquery and the outer query
            // both order by that same key, so consecutive pages do not overlap while the data
            // stays unchanged between calls.
            tsql += " and a.KtypeId+'-'+a.PtypeId not in(" + tsqlSkipped + " order by a.KtypeId+'-'+a.PtypeId) order by a.KtypeId+'-'+a.PtypeId ";

            // The count query is appended to the same batch, so the returned DataSet holds two
            // tables: the page in Tables[0] and RecordCount in Tables[1]. Both statements use the
            // same parameters.
            tsql += tsqlCount;
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(tsql))
                {
                    // Each parameter is added under the same test that appended its filter. Since
                    // every statement in the batch refers to it, one value serves all uses.
                    if (!string.IsNullOrWhiteSpace(stockTypeId))
                    {
                        DbInstance.AddInParameter(command, "@stockTypeId", DbType.String, stockTypeId);
                    }
                    if (!string.IsNullOrWhiteSpace(productNoOrName))
                    {
                        DbInstance.AddInParameter(command, "@keyword", DbType.String, productNoOrName);
                    }

                    // Unlike the other methods this returns the whole DataSet, so the caller can
                    // read the count table as well as the page.
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            catch (CrmCustomException) { throw; }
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

        #region 根据code查询详情

        /// <summary>
        /// Looks up one customer by exact typeid and renames the columns with a B prefix. An
        /// unknown id gives an empty table rather than an exception, unlike GetBType.
        /// </summary>
        public DataTable SelectInterunitInfo(string typeId)
        {
            try
            {
                string sql = "select  FullName as BFullName,typeId as BTypeId,Name as BName from btype where typeid=@typeId";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Looks up one employee by exact typeid with E-prefixed columns; an unknown id gives an
        /// empty table.
        /// </summary>
        public DataTable SelectEmployeeInfo(string typeId)
        {
            try
            {
                string sql = @"select FullName as EFullName,typeId as ETypeId,Name as EName from employee where typeid=@typeId";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Looks up one stock by exact typeid, adding its UserCode, with K-prefixed columns; an
        /// unknown id gives an empty table.
        /// </summary>
        public DataTable SelectStockInfo(string typeId)
        {
            try
            {
                string sql = @"select UserCode as KUserCode,FullName as KFullName,typeId as KTypeId,Name as KName from stock where typeid=@typeId";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Looks up one product by exact typeid, adding its UserCode, with P-prefixed columns; an
        /// unknown id gives an empty table.
        /// </summary>
        public DataTable SelectProductInfo(string typeId)
        {
            try
            {
                string sql = @"select UserCode as PUserCode,FullName as PFullName,typeId as PTypeId,Name as PName from ptype  Where typeId = @typeId";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Looks up one department by exact typeid, returning only full name and id with a D
        /// prefix; an unknown id gives an empty table.
        /// </summary>
        public DataTable SelectDepartmentInfo(string typeId)
        {
            try
            {
                string sql = @"select FullName as DFullName,typeId as DTypeId from Department where typeid=@typeId";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        #endregion
    }
}
