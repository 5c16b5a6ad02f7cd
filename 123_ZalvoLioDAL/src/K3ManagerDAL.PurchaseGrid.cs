/*
 * Reads the entry lines of one stock bill from ICStockBillEntry and returns them as a DataTable
 * ordered by FEntryID. Each line is widened with names and numbers from item, auxiliary property,
 * unit, stock, stock place and sub-message lookup tables. The query runs through the DbInstance
 * inherited from CrmDalBase. Failures are logged through the inherited Logger and surface to
 * callers as ProgramException, except CrmCustomException, which passes through unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 选态天财的数据层
    /// </summary>
    public partial class K3ManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询选态天财明细数据
        /// </summary>
        /// <param name="billId">单据内码</param>
        public DataTable SelectListGridPurchase(string billId)
        {

            // Every non-custom failure below is logged with its full exception text, but callers
            // receive only a ProgramException carrying the original message.
            try
            {
                // The inner join to t_ICItem drops any entry whose FItemID is 0 or has no item
                // row. The other joins are left joins, so a missing or zero lookup ID keeps the
                // entry and leaves that lookup's columns NULL. IN (@billId) holds one parameter,
                // so it matches a single FInterID value and does not split a comma-separated
                // string into several IDs.
                string sql = "SELECT ICStockBillEntry.FInterID,ICStockBillEntry.FEntryID, ICStockBillEntry.FEntryID, ICStockBillEntry.FMapNumber, ICStockBillEntry.FMapName, ICStockBillEntry.FItemID, t004.FQtyDecimal, t004.FPriceDecimal, t004.FUnitGroupID, t004.FNumber as  FItemIDNumber, t004.FName as  FItemIDName, t004.Fname as FItemName, t004.Fmodel as FModel, ICStockBillEntry.FAuxPropID, t007.FNumber as  FAuxPropIDNumber, t007.FName as  FAuxPropIDName, t008.FName as FBaseUnit, ICStockBillEntry.FBatchNo, t004.Ftrack, ICStockBillEntry.FQtyMust, ICStockBillEntry.FQty, ICStockBillEntry.FUnitID, t012.FNumber as  FUnitIDNumber, t012.FName as  FUnitIDName, ICStockBillEntry.FAuxQtyMust, ICStockBillEntry.Fauxqty, t015.FName as FSecUnitID, ICStockBillEntry.FSecCoefficient, ICStockBillEntry.FSecQty, ICStockBillEntry.FAuxPlanPrice, ICStockBillEntry.FPlanAmount, ICStockBillEntry.Fauxprice, ICStockBillEntry.Famount, ICStockBillEntry.Fnote, ICStockBillEntry.FKFDate, ICStockBillEntry.FKFPeriod, ICStockBillEntry.FPeriodDate, ICStockBillEntry.FDCStockID, t028.FNumber as  FDCStockIDNumber, t028.FName as  FDCStockIDName, ICStockBillEntry.FDCSPID, t029.FNumber as  FDCSPIDNumber, t029.FName as  FDCSPIDName, ICStockBillEntry.FOrgBillEntryID, ICStockBillEntry.FSNListID, t004.FIsSNManage as FIsSNManage, ICStockBillEntry.FSourceBillNo, ICStockBillEntry.FSourceTranType, ICStockBillEntry.FSourceInterId, ICStockBillEntry.FSourceEntryID, ICStockBillEntry.FContractBillNo, ICStockBillEntry.FContractInterID, ICStockBillEntry.FContractEntryID, ICStockBillEntry.FOrderBillNo, ICStockBillEntry.FOrderInterID, ICStockBillEntry.FOrderEntryID, ICStockBillEntry.FAllHookQTY, ICStockBillEntry.FAllHookAmount, ICStockBillEntry.FCurrentHookQTY, ICStockBillEntry.FCurrentHookAmount, ICStockBillEntry.FAuxQtyInvoice, ICStockBillEntry.FSecInvoiceQty, ICStockBillEntry.FQtyInvoice, t004.FAuxClassID as FAuxPropCls, ICStockBillEntry.FPlanMode, t053.FID as  FPlanModeNumber, t053.FName as  FPlanModeName, ICStockBillEntry.FMTONo, ICStockBillEntry.FChkPassItem, t055.FID as  FChkPassItemNumber, t055.FName as  FChkPassItemName, ICStockBillEntry.FDeliveryNoticeFID, ICStockBillEntry.FDeliveryNoticeEntryID,ICStockBillEntry.FEntryID AS FInputOrderID, ICStockBillEntry.FEntryID AS FOldEntryID,  ICStockBillEntry.FBrNo FROM ICStockBillEntry join t_ICItem  t004 on t004.FItemID = ICStockBillEntry.FItemID AND t004.FItemID <>0  left join t_AuxItem  t007 on t007.FItemID = ICStockBillEntry.FAuxPropID AND t007.FItemID <>0  left join t_MeasureUnit t008 on  t008.FItemID=t004.FUnitID  AND t008.FItemID<>0  left join t_MeasureUnit  t012 on t012.FItemID = ICStockBillEntry.FUnitID AND t012.FItemID <>0  left join t_MeasureUnit t015 on  t015.FItemID=t004.FSecUnitID  AND t015.FItemID<>0  left join t_Stock  t028 on t028.FItemID = ICStockBillEntry.FDCStockID AND t028.FItemID <>0  left join t_StockPlace  t029 on t029.FSPID = ICStockBillEntry.FDCSPID AND t029.FSPID <>0  left join t_SubMessage  t053 on t053.FInterID = ICStockBillEntry.FPlanMode AND t053.FInterID <>0  left join t_SubMessage  t055 on t055.FInterID = ICStockBillEntry.FChkPassItem AND t055.FInterID <>0  WHERE ICStockBillEntry.FInterID IN (@billId)  ORDER BY ICStockBillEntry.FEntryID";
                using (DbCommand commandText = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is bound as a string under the name the query's @billId
                    // placeholder refers to.
                    this.DbInstance.AddInParameter(commandText, "billId", DbType.String, billId);

                    // The statement is a single SELECT, so the first table of the DataSet holds
                    // all rows. A bill with no matching entries gives an empty table rather than
                    // null.
                    DataSet dsResult = this.DbInstance.ExecuteDataSet(commandText);
                    return dsResult.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are, keeping their type and stack for the
                // caller.
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message is carried forward; the inner exception and its stack are
                // available only in the log entry written above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including a conversion error raised while filling the
                // DataSet, is logged under the unknown-error text before being wrapped.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
