/*
 * Connects the sales-register export to an ERP database through the inherited DbInstance. The
 * constructor checks that the database has the expected system table and version row, and throws
 * if either is missing. Lookup methods turn names into ids for units, products and employees, find
 * an employee's department, and list the direct children of a parent id for stocks and employees.
 * A bill is written in three separate calls that share only the database: GetBillCode reserves a
 * number through one stored procedure, AddBillHead saves the header as XML through another, and
 * AddBillDetail inserts the item rows into bakdlyorder inside one transaction. The
 * stored-procedure calls find their parameters at run time and fill them by lower-cased name.
 */
using System;
using ZalvoLio.PubBusiness.IErpDataChange;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using System.Data.Common;
using System.Security;
using System.Text;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// 采用财贸双全版本数据导出CRM
    /// </summary>
    public class SalesRegisterExportRENMETRA : OrderDB, IExportData
    {
        /// <summary>
        /// 初始化采用财贸双全版本数据库标识
        /// </summary>
        public SalesRegisterExportRENMETRA()
        {
            // Validation runs on every construction, so an instance exists only when IsRightDb
            // returns true. If it returns false, its errMsg becomes the exception text.
            string errMsg;
            if (!IsRightDb(out errMsg))
            {
                throw new Exception(errMsg);
            }

        }
        /// <summary>
        /// 判断连接的数据是否财贸双全版本
        /// </summary>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";
            object result;
            // Checks sysobjects for a user table named T_GBL_SysdataCW. ExecuteScalar returns null
            // when no row matches, and that result marks the database as the wrong one.
            const string sql1 = @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
            result = DbInstance.ExecuteScalar(CommandType.Text, sql1);
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }
            // The version lookup sits inside try, so a query error or a subValue that is not a
            // string (see the cast below) comes back through errMsg with false instead of being
            // thrown.
            try
            {
                const string sql2 = @"select subValue from T_GBL_SysdataCW where subname='versionno'";
                result = DbInstance.ExecuteScalar(CommandType.Text, sql2);
                if (result == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                    return false;
                }
                // On success errMsg holds the upper-cased version text rather than staying empty.
                // Callers must therefore judge success by the return value, not by whether errMsg
                // is empty.
                string sversion = (string)result;
                sversion = sversion.ToUpper();
                errMsg = "当前程序版本号为：" + sversion.ToUpper();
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
        /// <param name="fullname"></param>
        /// <returns></returns>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Matches a non-deleted btype row by exact full name. If several rows share the
                // name, ExecuteScalar gives the first column of the first row, so only one id
                // comes back. btypeId is set to an empty string when nothing matches.
                const string sql = @"select typeId from btype where fullname=@fullname and deleted=0";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@fullname", DbType.String, fullname);
                    object result = DbInstance.ExecuteScalar(command);
                    if (result != null)
                    {
                        btypeId = result.ToString();
                        return true;
                    }
                    btypeId = "";
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取当前的仓库列表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // An empty or whitespace parent id falls back to the fixed parent key "00000".
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }
                const string sql = @"select parId,typeId,sonNum,usercode,fullname from stock where parId=@parId and deleted=0";
                List<StockInfo> stockList = new List<StockInfo>();
                DataTable dt;
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@parId", DbType.String, parentId);
                    // Only the direct children of parId are read, one level deep. Each row becomes
                    // a StockInfo through its DataRow constructor. TotalCount equals the number of
                    // rows returned, because there is no paging.
                    dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        stockList.Add(new StockInfo(dr));
                    }
                }
                return new ListAndTotalCount<StockInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = stockList
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取当前的职员列表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Same fallback as GetCurrentStockList: a blank parent id is replaced by "00000"
                // before the employee children are read.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }
                const string sql = @"select parId,typeId,fullname,sonnum,usercode from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> operatorList = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@parId", DbType.String, parentId);
                    // Reads one level of employee rows under parId and maps each one through the
                    // ERPOperatorInfo DataRow constructor. TotalCount is the full row count.
                    dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        operatorList.Add(new ERPOperatorInfo(dr));
                    }
                }
                return new ListAndTotalCount<ERPOperatorInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = operatorList
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 生成单号
        /// </summary>
        /// <returns></returns>
        public string GetBillCode(string etypeId)
        {
            try
            {
                // The procedure runs twice on the same command. The first run has @nwork set to 2,
                // and its @szNumber output is read. The second run has @nwork set to 3, with every
                // other input left as it was.
                DbCommand cmd = DbInstance.GetStoredProcCommand("p_jxc_GetVchNumber");
                // DiscoverParameters loads the procedure's parameters at run time, so the switch
                // matches them by lower-cased name. Output parameters are left alone, and any
                // input not named in the switch is sent as DBNull.
                DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter parameter in cmd.Parameters)
                {
                    if (parameter.Direction != ParameterDirection.Output)
                    {
                        switch (parameter.ParameterName.ToLower())
                        {
                            case "@nwork":
                                parameter.Value = 2;
                                break;
                            case "@nvchtype":
                                parameter.Value = 8;
                                break;
                            case "@szdate":
                                parameter.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;

                            case "@sznumberin":
                                parameter.Value = "";
                                break;

                            default:
                                parameter.Value = DBNull.Value;
                                break;
                        }
                        // Turns any null left after the switch into DBNull.Value, which is how
                        // ADO.NET sends a SQL NULL for a parameter.
                        if (parameter.Value == null)
                        {
                            parameter.Value = DBNull.Value;
                        }
                    }
                }
                // After this run the code is built from @szNumber plus one, padded to five digits.
                // For example, 41 becomes "00042", and the code is "SD-", today's date as
                // yyyy-MM-dd, "-" and that padded number.
                DbInstance.ExecuteNonQuery(cmd);

                //单据编号
                string billCode = "SD-" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" + (Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@szNumber")) + 1).ToString("00000");

                // The second run reuses the discovered parameters and changes only @nwork. The
                // method returns the code built before this run.
                cmd.Parameters["@nwork"].Value = 3;
                DbInstance.ExecuteNonQuery(cmd);

                return billCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 业务提交到ERP,保存单据主单
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                // 第一步，创建xml字符串
                StringBuilder xml = new StringBuilder();
                // The header travels as a single Record element inside Root. The text fields from
                // the bill go through SecurityElement.Escape, so quotes, ampersands and angle
                // brackets cannot break the attribute syntax. The numeric and date values are
                // written through their default string form.
                xml.Append("<Root>");
                xml.Append("<Record Vchcode=\"0\" Vchtype=\"151\" Date=\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\" Number=\"" + SecurityElement.Escape(bill.BillCode) + "\" Summary=\"" + SecurityElement.Escape(bill.Summary) + "\" PTypeID=\"\" ");
                xml.Append(" BTypeID=\"" + SecurityElement.Escape(bill.BtypeId) + "\" ETypeID=\"" + SecurityElement.Escape(bill.EtypeId) + "\" KTypeID=\"" + SecurityElement.Escape(bill.KtypeId) + "\" KTypeID2=\"\" SettleBtypeId=\"\" IfCheck=\"\" DifAtype=\"0\" Period=\"12\"");
                // Total and BillTotal both take bill.TotalMoney. GatheringDate comes from
                // ReachDate and ToDate from ToDate. Date and ModifyDate use the current day
                // instead of anything on the bill.
                xml.Append(" RedWord=\"F\" RedOld=\"F\" InputNo=\"00001\" Draft=\"2\" Total=\"" + bill.TotalMoney + "\" GatheringDate=\"" + bill.ReachDate.ToString("yyyy-MM-dd") + "\" ToDate=\"" + bill.ToDate.ToString("yyyy-MM-dd") + "\" ProjectID=\"\" ");
                xml.Append(" ProjectID2=\"\" ETypeID2=\"\" SourceVchcode=\"0\" SourceVchtype=\"0\" SourceDlyorder=\"0\" SourceTimeStamp=\"0\" BillTotal=\"" + bill.TotalMoney + "\"");
                xml.Append(" WTypeID=\"\" Compact=\"\" UserDefined01=\"\" UserDefined02=\"\" UserDefined03=\"\" UserDefined04=\"\" UserDefined05=\"\" UserDefined06=\"\"");
                xml.Append(" UserDefined07=\"\" UserDefined08=\"\" UserDefined09=\"\" UserDefined10=\"\" UserDefined11=\"\" UserDefined12=\"\" UserDefined13=\"\"");
                xml.Append(" UserDefined14=\"0.00000000\" UserDefined15=\"0.00000000\" UserDefined16=\"0.00000000\" MatchQty=\"0.0000\" AuditLeveal=\"0\" BTypeID2=\"\" ");
                xml.Append(" Appoint=\"0\" NoteCode=\"\" isPreARAP=\"0\" SettleType=\"0\" CancelType=\"0\" Acc=\"1\" BillType=\"0\" InvoiceNumber=\"\" SourceVchname=\"\"");
                xml.Append(" SourceNumber=\"\" BillTimeStamp=\"0\" PlanVchType=\"\" DateBegin=\"\" DateEnd=\"\" ManHour=\"0.00\" Leveal=\"0\" NormCost=\"0\" ProcessOrder=\"0\"");
                xml.Append(" ProcessOrderStr=\"\" ProcessTypeID=\"\" NextProcessTypeID=\"\" CloseDate=\"\" IsQMCheck=\"0\" ModifyPerson=\"\" ModifyDate=\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\" MTypeID=\"\" />");
                xml.Append("</Root>");

                // 第二步，执行存储过程
                DbCommand cmd = DbInstance.GetStoredProcCommand("P_Bill_Save_SaleOrder");
                // The same run-time parameter discovery as GetBillCode. @ndxxml carries the header
                // XML and @dlyxml is an empty string, so no item rows go through this procedure;
                // AddBillDetail writes them separately.
                DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter parameter in cmd.Parameters)
                {
                    if (parameter.Direction != ParameterDirection.Output)
                    {
                        switch (parameter.ParameterName.ToLower())
                        {
                            case "@cmode":
                                parameter.Value = "N";
                                break;
                            case "@nvchcode":
                                parameter.Value = 0;
                                break;
                            case "@ndxxml":
                                parameter.Value = xml.ToString();
                                break;
                            case "@dlyxml":
                                parameter.Value = "";
                                break;
                            default:
                                parameter.Value = DBNull.Value;
                                break;
                        }
                        if (parameter.Value == null)
                        {
                            parameter.Value = DBNull.Value;
                        }
                    }
                }
                DbInstance.ExecuteNonQuery(cmd);
                string error = DbInstance.GetParameterValue(cmd, "@ErrorMessage").ToString();
                // The caller gets the procedure's return value converted to int, with no check
                // here on what that value means.
                int ret = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RETURN_VALUE"));
                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取该单据对应的导入字段
        /// </summary>
        /// <returns></returns>
        public List<ErpFieldInfo> GetField()
        {
            // Builds a new list on each call that describes the seven header fields available for
            // import. Text is the display label, Value is the field key, and every entry has
            // IsMain set.
            return new List<ErpFieldInfo> { 
                 new ErpFieldInfo{ Text="购买单位",Value="bTypeId",IsMain=true},
                 new ErpFieldInfo{ Text="经手人",Value="eTypeId",IsMain=true},
                 new ErpFieldInfo{ Text="交货日期",Value="Date",IsMain=true},
                 new ErpFieldInfo{ Text="发货仓库",Value="kTypeId",IsMain=true},
                 new ErpFieldInfo{ Text="摘要",Value="Summary",IsMain=true},
                 new ErpFieldInfo{ Text="附加说明",Value="comment",IsMain=true},
                 new ErpFieldInfo{ Text="整单折扣",Value="accounte",IsMain=true}
           };
        }

        #region 销售单数据导入

        /// <summary>
        /// 修改流水号
        /// </summary>
        /// <param name="bill"></param>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {

        }

        /// <summary>
        /// 业务提交到ERP,保存单据明细
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="ktypeId"></param>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string eTypeId = "")
        {
            // All rows share one opened connection and transaction. Either every inserted row
            // commits, or on any failure all are rolled back and a generic exception is thrown in
            // place of the original one.
            DbConnection connection = DbInstance.CreateConnection();
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();
            try
            {
                string sql;

                foreach (var item in detail)
                {
                    // The id fields are bound as parameters, while BillNumberId and the numeric
                    // amounts are joined into the SQL text through their string form. item.Sum
                    // goes to total, item.Tax to taxtotal, item.TaxTotal to tax_total and
                    // item.TaxRate to tax. The date column gets today's date, and the remaining
                    // columns get fixed literals.
                    sql = @"insert into  [dbo].[bakdlyorder] (  [vchcode], [btypeid],[etypeid],[ktypeid],[ptypeid], [qty], [discount],[discountprice], [blockno], [price], [total],
                            [prodate],[taxprice],[taxtotal],[comment],[date],[usedtype],[period], [tax_total], [tax],   [discounttotal],[vchtype],  [projectid]     , 
                            [unit], toqty ,istasked,UserDefined01,UserDefined02, QtyOther, [FreeDom01],[FreeDom02], [FreeDom03],  [FreeDom04], [FreeDom05],
                            [FreeDom06] ,[FreeDom07],[FreeDom08],[FreeDom09],[FreeDom10],  [ToqtySc], [toqtyweiwai], [sourcevchtype], [sourcevchcode],[sourcedlyorder],
                            [bomTYpe], [haveBom], [rowNo],[draft], [FreeDom11],    [FreeDom12],    [FreeDom13],    [FreeDom14],    [FreeDom15],   [FreeDom16],   
                            [freedomDateDif] ) values  (" + item.BillNumberId + ", @btypeid,@etypeid,@ktypeid,@ptypeid," + item.Qty + "," + 
                            item.Discount + "," + item.DiscountPrice + ",'',"
                            + item.Price + "," + item.Sum + ",'',"
                            + item.TaxPrice + "," + item.Tax + ",'',   '" + DateTime.Now.ToString("yyyy-MM-dd") + "','1',0,  " + item.TaxTotal 
                            + "," + item.TaxRate + ", " + item.DiscountTotal+ ",  151, '',1, 0 ,  0,   '','', 0,  '', '', '',   '',  '','' ,'', '' , ''  ,'',   '0', 0, 0,   '0', '0', '' ,  '0', 1, 2, '', '','',  0,0,0,   0 )";
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(command, "@btypeid", DbType.String, btypeId);
                        DbInstance.AddInParameter(command, "@etypeid", DbType.String, eTypeId);
                        DbInstance.AddInParameter(command, "@ktypeid", DbType.String, ktypeId);
                        DbInstance.AddInParameter(command, "@ptypeid", DbType.String, item.PtypeId);
                        // Commands from GetSqlStringCommand have no connection, so each one is
                        // bound by hand to the shared connection and transaction. Without this
                        // binding it would run outside the transaction.
                        command.Connection = connection;
                        command.Transaction = transaction;
                        // Rows whose PtypeId is empty or whitespace are skipped without an error.
                        // If the list is empty, or every row lacks a product id, the commit writes
                        // nothing.
                        if (!string.IsNullOrWhiteSpace(item.PtypeId))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
                transaction.Commit();
            }
            catch
            {
                // Rolls back every row already inserted for this bill before the replacement
                // exception is thrown.
                transaction.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                // The connection is closed on both the success path and the failure path.
                connection.Close();
            }
        }

        /// <summary>
        /// 判断产品是否已经同步到ERP
        /// </summary>
        /// <param name="commodity"></param>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Returns false at the first name that has no non-deleted PType row. It returns
                // true only when every name matches, so an empty list returns true.
                foreach (string item in commodity)
                {
                    const string sql = @"SELECT typeId FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(command, "@fullname", DbType.String, item);
                        object result = DbInstance.ExecuteScalar(command);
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
        /// 通过经手人获取部门id
        /// </summary>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The inner join returns a row only when the employee exists and its DtypeID
                // matches a department. The first row's department id is returned, and its STypeID
                // comes back through stypeId. No row means the method throws "未找到该部门。".
                const string sql = @"select a.STypeID as stypeId,b.typeId as dtypeId from employee a join department b on a.DtypeID=b.typeid WHERE a.typeId =@typeId";
                using(DbCommand command=DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, etypeId);
                    DataSet result = DbInstance.ExecuteDataSet(command);
                    if (result.Tables[0].Rows.Count > 0)
                    {
                        stypeId = result.Tables[0].Rows[0]["stypeId"].ToString();
                        return result.Tables[0].Rows[0]["dtypeId"].ToString();
                    }
                    throw new Exception("未找到该部门。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过产品名称获取产品id
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Unlike IsProductSync, this query has no deleted filter, so a deleted product
                // with this name can match. The first matching row wins, and no match throws
                // "未找到该产品。".
                const string sql = @"select typeId from ptype where fullname=@fullname";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@fullname", DbType.String, fullname);
                    object result = DbInstance.ExecuteScalar(command);
                    if (result != null)
                    {
                        return result.ToString();
                    }
                    throw new Exception("未找到该产品。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 到ERP 自动生成单据

        /// <summary>
        /// 销售单据到ERP 生成订单
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="btypeId"></param>
        /// <param name="kTypeId"></param>
        /// <param name="eTypeId"></param>
        /// <param name="dTypeid"></param>
        /// <param name="sTypeId"></param>
        /// <returns></returns>
        public string SalesToOrderERP(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            return string.Empty;
        }

        /// <summary>
        /// 销售单据到ERP 生成出库单
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="btypeId"></param>
        /// <param name="kTypeId"></param>
        /// <param name="eTypeId"></param>
        /// <param name="dTypeid"></param>
        /// <param name="sTypeId"></param>
        /// <returns></returns>
        public string SalesToStockOut(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            return string.Empty;
        }

        /// <summary>
        /// 根据经手人获取该经手人所在的部门列表
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <returns></returns>
        public DataTable GetStype(string eTypeId, string parid)
        {
            // Runs Web_SearchOneS with the employee id as @operatorid, an empty filter, @billtype
            // 0, page 1 of up to 1000 rows and the mode "FullNameOrUserCode". Only the first
            // result table is returned. GetKType calls the same procedure but also sets @stypeid,
            // @include and @allotkflag; here any such inputs are sent as DBNull.
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneS");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            parameter.Value = parid;
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;
                        case "@billtype":
                            parameter.Value = 0;
                            break;
                        case "@operatorid":
                            parameter.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;
                            break;
                        case "@intpageno":
                            parameter.Value = 1;
                            break;
                        case "@mode":
                            parameter.Value = "FullNameOrUserCode";
                            break;
                        default:
                            parameter.Value = DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取二级部门列表
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <returns></returns>
        public DataTable GetDType(string eTypeId, string parid)
        {
            // Runs Web_SearchOneD with the same parid, operator, empty filter and
            // first-page-of-1000 settings as GetStype. It sets no billtype or mode, so those
            // inputs, if the procedure has them, are sent as DBNull.
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneD");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            parameter.Value = parid;
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;
                        case "@operatorid":
                            parameter.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;
                            break;
                        case "@intpageno":
                            parameter.Value = 1;
                            break;
                        default:
                            parameter.Value = DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取仓库列表
        /// </summary>
        /// <param name="eTypeId"></param>
        /// <returns></returns>
        public DataTable GetKType(string eTypeId, string parid, string stypeId, int billtype)
        {
            // The same procedure as GetStype, but the caller also supplies @stypeid and @billtype,
            // and @allotkflag is passed as the string "-1".
            DbCommand cmd = DbInstance.GetStoredProcCommand("Web_SearchOneS");
            DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@stypeid":
                            parameter.Value = stypeId;
                            break;
                        case "@parid":
                            parameter.Value = parid;
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;
                        case "@billtype":
                            parameter.Value = billtype;
                            break;
                        case "@operatorid":
                            parameter.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;
                            break;
                        // @include and @intpageno share this case, so both receive 1.
                        case "@include":
                        case "@intpageno":
                            parameter.Value = 1;
                            break;
                        case "@mode":
                            parameter.Value = "FullNameOrUserCode";
                            break;
                        case "@allotkflag":
                            parameter.Value = "-1";
                            break;
                        default:
                            parameter.Value = DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }
            return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取经手人id
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetETypeId(string name)
        {
            // Matches the employee by exact full name, with no deleted filter. When several
            // employees share the name, the first row's typeid is returned. No match throws
            // "第三方软件中未找到该职员。".
            const string sql = @"select typeid from employee where fullname =@name";
            using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(command, "@name", DbType.String, name);
                object result = DbInstance.ExecuteScalar(command);
                if (result == null)
                {
                    throw new Exception("第三方软件中未找到该职员。");
                }
                return result.ToString();
            }
        }
        #endregion
    }
}
