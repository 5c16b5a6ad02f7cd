/*
 * Writes sales orders into a particular ERP database and reads reference data from it, such as
 * stock locations, employees, trading units and products. The constructor checks the database
 * first and throws if it is not the expected kind, so an instance can only be built against a
 * suitable database. AddBill is the main flow: it takes a bill number from GetBillCode and a
 * period from GetPerIod, builds XML for the head and the detail rows, and passes both to a stored
 * procedure inside a transaction. GetBillHasApproval sets the draft or audit state in that XML.
 * The other public methods are single parameterized lookups on the same DbInstance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// 销售订单数据导出至工贸ERP
    /// </summary>
    public class SalesRegisterExportGM :OrderDbBase, IExportData
    {

        /// <summary>
        /// 初始化
        /// </summary>
        public SalesRegisterExportGM()
        {
            // The check runs on every construction, so each new instance costs at least one query
            // and throws the check's message when it fails.
            string errMsg;
            if (!IsRightDb(out errMsg))
            {
                throw  new Exception(errMsg);
            }
            
        }

        /// <summary>
        /// 判断是否连的正确的工贸数据库
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";

            // The sysobjects query returns 1 only when T_GBL_SysdataCW exists as a user table;
            // when it does not, ExecuteScalar yields null and the wrong-database message is set.
            object obj =
                
                DbInstance.ExecuteScalar(CommandType.Text,
                                         "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");

            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
                return false;
            }
            // Only the version query is inside the try; an exception from the table-existence
            // query above is not caught here and reaches the caller.
            try
            {
                obj = DbInstance.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");

                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
                    return false;
                }

                // If subValue is NULL in the database, ExecuteScalar gives DBNull and this cast
                // throws; the catch below then turns that into false with an error message.
                var version = (string) obj;
                version = version.ToUpper();

                // On success errMsg carries the upper-cased version text instead of staying empty,
                // so callers must use the return value, not errMsg, to decide the outcome.
                errMsg = "当前程序版本号为："+version.ToUpper();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 判断客户是否存在往来单位信息表
        /// </summary>
        /// <param name="fullname">客户全称</param>
        /// <param name="btypeId">往来单位ID</param>
        /// <returns>存在返回true ,反之为false</returns>
        public bool IsHaveInterunit(string fullname,out string btypeId)
        {
            try
            {
                // Deleted trading units are skipped; when several live rows share the full name,
                // the first typeId the server returns is used.
                const string sql = "select typeId from btype where fullname=@fullname and deleted=0";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@fullname", System.Data.DbType.String, fullname);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        btypeId = obj.ToString();
                        return true;
                    }
                    // On a miss the out value is an empty string, not null.
                    btypeId = "";
                    return false;
                    
                }
            }
            catch (Exception er)
            {
                
                throw er;
            }
        }

        /// <summary>
        /// 根据父ID获取子ID 未传默认顶级节点
        /// </summary>
        /// <param name="parentId">父ID</param>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null, empty or whitespace parent means the top level, which is stored under
                // the parent id "00000".
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }

                const string sql = "select parId,typeId,sonNum,usercode,fullname from stock where parId=@parId and deleted=0";
                var list = new List<StockInfo>();
                DataTable table;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@parId", System.Data.DbType.String, parentId);

                    // Only the direct children of one parent are read and not deleted rows;
                    // walking further down takes one call per level, using each child's typeId as
                    // the next parentId.
                    table = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow row in table.Rows)
                    {
                        list.Add(new StockInfo(row));
                    }
                }

                // TotalCount is just the number of rows at this level, so it always equals
                // List.Count; there is no paging.
                return new ListAndTotalCount<StockInfo>() { TotalCount = table.Rows.Count, List = list };
            }
            catch (Exception er)
            {
                
                throw er;
            }
        }

        /// <summary>
        /// 根据父ID获取子ID 未传默认顶级节点
        /// </summary>
        /// <param name="parentId">父ID</param>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Works the same way as GetCurrentStockList but reads the employee tree; a blank
                // parent again means the "00000" top level.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }

                const string sql = "select parId,typeId,fullname,sonnum,usercode from employee where parId=@parId and deleted=0";
                var list = new List<ERPOperatorInfo>();
                DataTable table;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@parId", System.Data.DbType.String, parentId);

                    table = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow row in table.Rows)
                    {
                        list.Add(new ERPOperatorInfo(row));
                    }
                }

                return new ListAndTotalCount<ERPOperatorInfo>() { TotalCount = table.Rows.Count, List = list };
            }
            catch (Exception er)
            {

                throw er;
            }
        }

        
        /// <summary>
        /// 自动生成编码
        /// </summary>
        /// <param name="etypeId">责任人ID</param>
        /// <returns></returns>
        public string GetBillCode(string etypeId)
        {
            try
            {
                // The number procedure's parameters are discovered at run time and then filled by
                // name; any input the switch does not name gets DBNull.
                var cmd = DbInstance.GetStoredProcCommand("p_jxc_GetVchNumber");
                DbInstance.DiscoverParameters(cmd);

                foreach (DbParameter p in cmd.Parameters)
                {
                    if (p.Direction == ParameterDirection.Output)
                    {
                        continue;
                    }
                    switch (p.ParameterName.ToLower())
                    {
                        case "@nwork":
                            // The first run uses work mode 2; after it, the output @szNumber holds
                            // the number that the bill code builds on.
                            p.Value = 2;
                            break;
                        case "@nvchtype":
                            p.Value = (int)VchType.SaleOrder;
                            break;
                        case "@szdate":
                            p.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                            break;
                        case "@sznumberin":
                            p.Value = "";
                            break;
                        default:
                            p.Value = DBNull.Value;
                            break;
                          
                    }
                    // Guards against a parameter whose value the switch left null, since a null
                    // value cannot be sent to the procedure.
                    if (p.Value == null)
                    {
                        p.Value = DBNull.Value;
                    }

                }
                DbInstance.ExecuteNonQuery(cmd);
                const string prefix = "SD-";
                // The code is "SD-", today's date, a dash, then @szNumber plus one padded to five
                // digits; for example, an output of 41 gives a code ending "-00042", and an output
                // of 99999 gives a six-digit tail.
                string billcode = prefix + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" + (Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@szNumber")) + 1).ToString("00000");

                // The same command, with its discovered parameters, runs a second time with work
                // mode 3 once the code is formed; these two calls are not part of any transaction
                // from AddBill.
                cmd.Parameters["@nwork"].Value = 3;

                DbInstance.ExecuteNonQuery(cmd);
                return billcode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 添加销售订单
        /// </summary>
        /// <param name="head">销售订单主表</param>
        /// <param name="detail">明细表</param>
        /// <returns> 0 则正常保存 反之保存失败</returns>
        public int AddBill(SalesRegisterBillHead head,List<SalesRegisterBillDetail> detail)
        {
            // The bill type is always the sale order, and the same value goes into the head XML,
            // every detail row and the approval check.
            const int vchType = (int)VchType.SaleOrder;

            int result = 0;
            // The bill number is taken on DbInstance's own connection before the transaction
            // opens, so a later rollback does not undo whatever the number procedure did.
            head.BillCode = GetBillCode(head.EtypeId);
            var cnn = DbInstance.CreateConnection();
            cnn.Open();//开启连接
            //开启事务
            var ts = cnn.BeginTransaction();
            try
            {
            

                string period = GetPerIod();

                //订单主表XML

                StringBuilder mainXml = new StringBuilder();
                mainXml.Append("<Root><Record Vchcode=\"0\" Vchtype=\"" + vchType + "\" Date=\"" +
                               DateTime.Now.ToString("yyyy-MM-dd") + "\" ");
                // Summary is the only free-text value passed through SecurityElement.Escape; the
                // other values go into the attribute text as their ToString output.
                mainXml.Append("Number=\"" + head.BillCode + "\" Summary=\"" + System.Security.SecurityElement.Escape(head.Summary) + "\" PTypeID=\"\" ");
                mainXml.Append(" BTypeID=\"" + head.BtypeId + "\" ETypeID=\"" + head.EtypeId + "\" KTypeID=\"" +
                               head.KtypeId + "\" KTypeID2=\"\" SettleBtypeId=\"\" MTypeID=\"\" IfCheck=\"\" ");
                mainXml.Append("DifAtype=\"0\" Period=\"" + period + "\"");

                // Draft records the audit state: the not-audited state when the sale order type has an
                // audit flag, and the through state otherwise.
                mainXml.Append(" RedWord=\"F\" RedOld=\"F\" InputNo=\"00001\" Draft=\"" +
                               (GetBillHasApproval((int)VchType.SaleOrder) ? (int)VerifyState.NoAudit : (int)VerifyState.Through) + "\" Total=\"" +
                               head.TotalMoney + "\" GatheringDate=\"" + head.ReachDate.ToString("yyyy-MM-dd") +
                               "\" ToDate=\"" + head.ToDate.ToString("yyyy-MM-dd") + "\" ProjectID=\"\" ");
                mainXml.Append(" ProjectID2=\"\" ETypeID2=\"\" SourceVchcode=\"0\" SourceVchtype=\"0\" " +
                               "SourceDlyorder=\"0\" SourceTimeStamp=\"0\" BillTotal=\"" + head.TotalMoney + "\"");

                mainXml.Append(" WTypeID=\"\" Compact=\"\" UserDefined01=\"\" UserDefined02=\"\" UserDefined03=\"\" " +
                               "UserDefined04=\"\" UserDefined05=\"\" " +
                               "UserDefined06=\"\"");
                mainXml.Append(
                    " UserDefined07=\"\" UserDefined08=\"\" UserDefined09=\"\" UserDefined10=\"\" UserDefined11=\"\" " +
                    "UserDefined12=\"\" " +
                    "UserDefined13=\"\"");
                mainXml.Append(
                    " UserDefined14=\"0.00000000\" UserDefined15=\"0.00000000\" UserDefined16=\"0.00000000\" MatchQty=\"0.0000\" AuditLeveal=\"0\" BTypeID2=\"\" ");
                mainXml.Append(" Appoint=\"0\" NoteCode=\"\" isPreARAP=\"0\" SettleType=\"0\" CancelType=\"0\" Acc=\"1\" " +
                               "BillType=\"0\" InvoiceNumber=\"\" SourceVchname=\"\"");
                mainXml.Append(" SourceNumber=\"\" BillTimeStamp=\"0\" PlanVchType=\"\" DateBegin=\"\" DateEnd=\"\" " +
                               "ManHour=\"0.00\" Leveal=\"0\" NormCost=\"0\" ProcessOrder=\"0\"");
                mainXml.Append(" ProcessOrderStr=\"\" ProcessTypeID=\"\" NextProcessTypeID=\"\" CloseDate=\"\" " +
                               "IsQMCheck=\"0\" ModifyPerson=\"\" ModifyPersonID=\"\" LogOnDate=\"" +
                               DateTime.Now.ToString("yyyy-MM-dd") + "\" /></Root>");


                //订单明细表
                StringBuilder detailXml = new StringBuilder();

                // Detail rows are numbered from 1 in list order; an empty detail list still
                // produces a valid empty <Root></Root> element.
                int lineNo = 1;
                //遍历添加明细
                detailXml.Append("<Root>");
                foreach (SalesRegisterBillDetail d in detail)
                {
                    // Each row repeats the head's date, period and unit, employee and stock ids,
                    // so the rows and the head always agree on these values.
                    detailXml.Append("<Record RowNo=\"" + lineNo.ToString() + "\" Vchcode=\"0\" Vchtype=\"" + vchType +
                                     "\" Date=\"" + DateTime.Now.ToString("yyyy-MM-dd") +
                                     "\" Period=\"" + period + "\" " + "BTypeID=\"" + head.BtypeId + "\" " +
                                     "ETypeID=\"" + head.EtypeId + "\" " + "KTypeID=\"" + head.KtypeId + "\" " +
                                     "KTypeID2=\"\" ");
                    detailXml.Append("PTypeID=\"" + d.PtypeId + "\" ProjectID=\"\" ETypeID2=\"\" BlockNo=\"\" " +
                                     "ProDate=\"\" CostMode=\"4\" SourceVchcode=\"0\" SourceVchtype=\"0\" " +
                                     "SourceDlyorder=\"0\" Unit=\"1\" Qty=\"" + d.Qty.ToString() + "\" " +
                                     "Price=\"" + d.Price.ToString() +
                                     "\" Total=\"" + d.Total.ToString() + "\" Discount=\"1.0000\" ");
                    detailXml.Append("DiscountPrice=\"" + d.DiscountPrice + "\" DiscountTotal=\"" + d.DiscountTotal.ToString() +
                                     "\" Tax=\"" + d.Tax + "\" TaxPrice=\"" + d.TaxPrice.ToString() +
                                     "\" TaxTotal=\"" + d.TaxRate.ToString() + "\" Tax_Total=\"" +
                                     d.TaxTotal.ToString() + "\" Qty2=\"0\" InvoceTotal=\"0.00\" Comment=\"" +
                                     "" + "\" UsedType=\"1\" Pdetail=\"0\" ");
                    detailXml.Append(
                        "UserDefined01=\"\" UserDefined02=\"\" UserDefined03=\"\" UserDefined04=\"\" QtyOther=\"0.0000\" " +
                        "WTypeID=\"\" Dlyorder=\"0\" Freedom01=\"\" Freedom02=\"\" Freedom03=\"\" " +
                        "Freedom04=\"\" Freedom05=\"\" Freedom06=\"\" Freedom07=\"\" Freedom08=\"\" " +
                        "Freedom09=\"\" Freedom10=\"\" Freedom11=\"\" Freedom12=\"\" Freedom13=\"\" Freedom14=\"0.00000000\" ");
                    detailXml.Append(
                        "Freedom15=\"0.00000000\" Freedom16=\"0.00000000\" FreeDomDateDif=\"0\" InNumber=\"\" " +
                        "InVchcode=\"0\" InVchtype=\"0\" InDlyorder=\"0\" OfferQty=\"0.0000\" " +
                        "RequireDate=\"\" WorkHour=\"0.0000\" SourceVchCode2=\"0\" " +
                        "SourceVchType2=\"0\" WorkGroupId=\"\" WorkPlanVchCode=\"0\" " +
                        "FinishDate=\"\" Leveal=\"0\" ProcessTypeID=\"\" NextProcessTypeID=\"\" ");
                    detailXml.Append(
                        "ComPact=\"\" CurrentStep=\"0\" AllSteps=\"0\" DateBegin=\"\" TimeStamp=\"0\" FixId=\"0\" " +
                        "BomType=\"标准BOM\" ReFill=\"0\" BtypeOtherCode=\"\" DetailSign=\"0\" PriceTraceSign=\"0\" ToDate=\"\" />");
                    lineNo++;
                }
                detailXml.Append("</Root>");

                // The save procedure is bound to the open connection and the transaction before
                // its parameters are discovered and filled.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_Bill_Save_SaleOrder"))
                {
                    cmd.Connection = cnn;
                    cmd.Transaction = ts;
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter p in cmd.Parameters)
                    {
                        if (p.Direction == ParameterDirection.Output)
                        {
                            continue;
                        }
                        switch (p.ParameterName.ToLower())
                        {
                            // Mode "N" and a vchcode of 0 go with the Vchcode="0" in the XML; the
                            // head XML goes to @NdxXml and the row XML to @DlyXml, and any other
                            // input gets DBNull.
                            case "@cmode":
                                p.Value = "N";
                                break;
                            case "@nvchcode":
                                p.Value = 0;
                                break;
                            case "@ndxxml":
                                p.Value = mainXml.ToString();
                                break;
                            case "@dlyxml":
                                p.Value = detailXml.ToString();
                                break;
                            default:
                                p.Value = DBNull.Value;
                                break;
                        }
                        if (p.Value == null)
                        {
                            p.Value = DBNull.Value;
                        }

                    }
                    cmd.ExecuteNonQuery();
                    // The procedure's return value decides the outcome: a negative value is the
                    // failure code, and zero or more counts as saved.
                    result = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RETURN_VALUE"));

                }

                //当出错是返回
                if (result < 0)
                {
                    // On a negative result the transaction is rolled back and that same negative
                    // code is returned, not thrown.
                    ts.Rollback();
                    return result;
                }

                ts.Commit();

                return result;

            }
            catch (Exception er)
            {
                // Any exception rolls back the transaction and is rethrown; the finally block then
                // closes the connection on every path.
                ts.Rollback();
                throw er;
            }
            finally
            {
                cnn.Close();//关闭连接
            }
        }


        
        /// <summary>
        /// 获取期间
        /// </summary>
        /// <returns></returns>
        private string GetPerIod()
        {
            try
            {
                // Only @lMode is set, to 2; every other input stays unset and is turned into
                // DBNull by the null check below.
                var cmd = DbInstance.GetStoredProcCommand("p_gbl_GetPeriodOrDate");
                DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter p in cmd.Parameters)
                {
                    if (p.Direction == ParameterDirection.Output)
                    {
                        continue;
                    }
                    switch (p.ParameterName.ToLower())
                    {
                        case "@lmode":
                            p.Value = 2;
                            break;
                    }
                    if (p.Value == null)
                    {
                        p.Value = DBNull.Value;
                    }

                }
                DbInstance.ExecuteNonQuery(cmd);
                var period = DbInstance.GetParameterValue(cmd, "@lPeriod").ToString();
                // DBNull.ToString() is empty, so a missing output falls back to the year followed
                // by the month without zero-padding; March gives a "3" suffix and November gives
                // "11".
                return String.IsNullOrWhiteSpace(period) ? DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() : period;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// 判断ERP的商品是否有该产品
        /// </summary>
        /// <param name="commodity">产品列表</param>
        /// <returns>不存在则返回FALSE</returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Checks names one by one and stops at the first one with no live PType row; an
                // empty list gives true without any query.
                foreach (var c in commodity)
                {
                    const string sql = "SELECT typeId FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(cmd,"@fullname",DbType.String,c);
                        if (DbInstance.ExecuteScalar(cmd) == null)
                        {
                            return false;
                        }
                    }
                }
                
                return true;
            }
            catch (Exception er)
            {
                
                throw er;
            }
        }

        /// <summary>
        /// 根据业务人员查找所属的分支机构ID
        /// </summary>
        /// <param name="etypeId">业务员ID</param>
        /// <param name="stypeId">分支机构</param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // Always throws with the message that CM has no branch; the catch rethrows it, so
                // this method never returns and never sets stypeId.
                throw new Exception("CM中没有分支机构。");
            }
            catch (Exception er)
            {
                
                throw er;
            }
        }

        /// <summary>
        /// 根据产品名称获取产品编码
        /// </summary>
        /// <param name="fullname">产品名称</param>
        /// <returns>产品编码</returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Unlike IsProductSync, this query does not filter on deleted, and a missing name
                // ends in an exception rather than null.
                const string sql = "select typeId from ptype where fullname=@fullname";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@fullname", System.Data.DbType.String, fullname);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        return obj.ToString();
                    }
                    throw new Exception("未找到该产品。");
                }
            }
            catch (Exception er)
            {
                
                throw er;
            }
        }
        

        /// <summary>
        /// 获取销售单是否有审核
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns>有亦然为TRUE 反之为FALSE</returns>
        public bool GetBillHasApproval(int billType)
        {
            const string sql = "select IsAudit from AuditNdx where vchtype = @billType";
            using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(cmd, "billType", DbType.Int32, billType);
                object obj = DbInstance.ExecuteScalar(cmd);
                // A NULL, DBNull or blank IsAudit, or no row at all, gives false before any
                // conversion; otherwise only a value above 0 counts as audited, so 1 gives true
                // and 0 gives false.
                return !string.IsNullOrWhiteSpace(obj == null ? "" : obj.ToString()) && Convert.ToInt32(obj) > 0;

            }
        }
    }
}
