/*
 * Reads stock-bill and receipt/payment-bill data into DataTables: bill headers, entry grids, and
 * per-partner bill lists filtered by partner code and date range. Every method builds a fixed SQL
 * string, binds its inputs as named parameters on a command from the inherited DbInstance, and
 * returns the first table of the result set. The first four methods run their own commands, while
 * the later ones hand their SQL to two private helpers: SelectBills for a partner code plus a date
 * range with an optional transaction type, and SelectBillHead for a single bill id. The payment
 * methods reuse the receipt code, because both kinds of bill live in t_RP_NewReceiveBill. All
 * paths share one error policy: CrmCustomException passes through unchanged, and any other
 * exception is logged with a resource text and rethrown as ProgramException.
 */
#region Using

using System;
using System.Data;
using System.Data.Common;
using System.Resources;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;

#endregion


namespace ZalvoLio.DAL
{
    /// <summary>
    /// K3仓库管理
    /// </summary>
    public partial class K3ManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 采购入库表头信息
        /// </summary>
        public DataTable SelectBillPurchaseInfo(string billId)
        {
            // The try spans building the command as well as running it, so a failure at either
            // stage reaches the catch clauses below. Callers therefore get either an unchanged
            // CrmCustomException or a ProgramException carrying the original message.
            try
            {
                // Returns one row per ICStockBill whose FInterID equals the bound id, or no rows
                // when none matches. Each foreign-key column is followed by a Number/Name pair
                // from a left-joined lookup, so a missing lookup row leaves those two columns NULL
                // and never drops the bill. The extra "<>0" on each join keeps an id of 0 from
                // matching a lookup row stored with id 0. User lookups supply FDescription as the
                // Number, the account lookup uses FFullName, and the t_SubMessage lookups supply
                // FID.
                string sql = "SELECT " 
                + " ICStockBill.FInterID, "
                + " ICStockBill.Fdate, " 
                + " ICStockBill.FSupplyID, " 
                + " t001.FNumber as  FSupplyIDNumber, " 
                + " t001.FName as  FSupplyIDName, " 
                + " ICStockBill.FBillNo, " 
                + " ICStockBill.FDCStockID, " 
                + " t003.FNumber as  FDCStockIDNumber, " 
                + " t003.FName as  FDCStockIDName, " 
                + " ICStockBill.FCheckerID, " 
                + " t004.FDescription as  FCheckerIDNumber, " 
                + " t004.FName as  FCheckerIDName, " 
                + " ICStockBill.FCheckDate, " 
                + " ICStockBill.FPosterID, " 
                + " t006.FDescription as  FPosterIDNumber, " 
                + " t006.FName as  FPosterIDName, " 
                + " ICStockBill.FFManagerID, " 
                + " t007.FNumber as  FFManagerIDNumber, " 
                + " t007.FName as  FFManagerIDName, " 
                + " ICStockBill.FSManagerID, " 
                + " t008.FNumber as  FSManagerIDNumber, " 
                + " t008.FName as  FSManagerIDName, " 
                + " ICStockBill.FBillerID, " 
                + " t009.FDescription as  FBillerIDNumber, " 
                + " t009.FName as  FBillerIDName, " 
                + " ICStockBill.FPOStyle, " 
                + " t010.FID as  FPOStyleNumber, " 
                + " t010.FName as  FPOStyleName, " 
                + " ICStockBill.FMultiCheckDate1, " 
                + " ICStockBill.FMultiCheckDate2, " 
                + " ICStockBill.FMultiCheckDate3, " 
                + " ICStockBill.FMultiCheckDate4, " 
                + " ICStockBill.FVchInterID, " 
                + " ICStockBill.FMultiCheckDate5, " 
                + " ICStockBill.FMultiCheckDate6, " 
                + " ICStockBill.FRelateBrID, " 
                + " t018.FNumber as  FRelateBrIDNumber, " 
                + " t018.FName as  FRelateBrIDName, " 
                + " ICStockBill.FPOOrdBillNo, " 
                + " ICStockBill.FOrgBillInterID, " 
                + " ICStockBill.FSelTranType, " 
                + " t021.FName as  FSelTranTypeNumber, " 
                + " t021.FName as  FSelTranTypeName, " 
                + " ICStockBill.FBrID, " 
                + " t023.FNumber as  FBrIDNumber, " 
                + " t023.FName as  FBrIDName, " 
                + " ICStockBill.FExplanation, " 
                + " ICStockBill.FDeptID, " 
                + " t025.FNumber as  FDeptIDNumber, " 
                + " t025.FName as  FDeptIDName, " 
                + " ICStockBill.FManagerID, " 
                + " t026.FNumber as  FManagerIDNumber, " 
                + " t026.FName as  FManagerIDName, " 
                + " ICStockBill.FEmpID, " 
                + " t027.FNumber as  FEmpIDNumber, " 
                + " t027.FName as  FEmpIDName, " 
                + " ICStockBill.FCussentAcctID, " 
                + " t028.FNumber as  FCussentAcctIDNumber, " 
                + " t028.FFullName as  FCussentAcctIDName, " 
                + " ICStockBill.FManageType, " 
                + " t029.FNumber as  FManageTypeNumber, " 
                + " t029.FName as  FManageTypeName, " 
                + " ICStockBill.FSettleDate, " 
                + " ICStockBill.FPOMode, " 
                + " t031.FID as  FPOModeNumber, " 
                + " t031.FName as  FPOModeName, " 
                + " ICStockBill.FPrintCount, " 
                + " ICStockBill.FBrNo, " 
                + " ICStockBill.FTranType, " 
                + " ICStockBill.FCancellation, " 
                + " ICStockBill.FStatus, " 
                + " ICStockBill.FUpStockWhenSave, " 
                + " ICStockBill.FROB, " 
                + " ICStockBill.FHookStatus " 
                + "FROM ICStockBill left join t_Supplier  t001 on ICStockBill.FSupplyID= t001.FItemID  AND t001.FItemID<>0  left join t_Stock  t003 on ICStockBill.FDCStockID= t003.FItemID  AND t003.FItemID<>0  left join t_User  t004 on ICStockBill.FCheckerID= t004.FUserID  AND t004.FUserID<>0  left join t_User  t006 on ICStockBill.FPosterID= t006.FUserID  AND t006.FUserID<>0  left join t_Emp  t007 on ICStockBill.FFManagerID= t007.FItemID  AND t007.FItemID<>0  left join t_Emp  t008 on ICStockBill.FSManagerID= t008.FItemID  AND t008.FItemID<>0  left join t_User  t009 on ICStockBill.FBillerID= t009.FUserID  AND t009.FUserID<>0  left join t_SubMessage  t010 on ICStockBill.FPOStyle= t010.FInterID  AND t010.FInterID<>0  left join t_Item  t018 on ICStockBill.FRelateBrID= t018.FItemID  AND t018.FItemID<>0  left join v_ICTransType  t021 on ICStockBill.FSelTranType= t021.FInterID  AND t021.FInterID<>0  left join t_Item  t023 on ICStockBill.FBrID= t023.FItemID  AND t023.FItemID<>0  left join t_Department  t025 on ICStockBill.FDeptID= t025.FItemID  AND t025.FItemID<>0  left join t_Emp  t026 on ICStockBill.FManagerID= t026.FItemID  AND t026.FItemID<>0  left join t_Emp  t027 on ICStockBill.FEmpID= t027.FItemID  AND t027.FItemID<>0  left join t_Account  t028 on ICStockBill.FCussentAcctID= t028.FAccountID  AND t028.FAccountID<>0  left join t_BaseBondedManageType  t029 on ICStockBill.FManageType= t029.FID  AND t029.FID<>0  left join t_SubMessage  t031 on ICStockBill.FPOMode= t031.FInterID  AND t031.FInterID<>0  WHERE ICStockBill.FInterID IN (@billId)"
                ;
                // The using block disposes the command once the DataSet has been read. The name
                // given to AddInParameter must stay in step with the @billId placeholder in the
                // SQL text, or the query will fail to bind.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // billId is bound as one string value, so "IN (@billId)" holds a single
                    // element and compares FInterID against that one value. For example, "1001"
                    // selects only the bill whose FInterID is 1001.
                    DbInstance.AddInParameter(dbCommand, "billId", DbType.String, billId);
                    // The query yields a single result set, so Tables[0] is the header table
                    // handed back to the caller.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the original stack trace. This clause must stay ahead of
                // the general Exception clause, because catch clauses are tried in order and the
                // last one would otherwise log and wrap the exception.
                throw;
            }
            catch (DbException ex)
            {
                // The {1} slot formats the whole exception through ToString, so the log holds the
                // type, message, stack trace and inner exceptions, placed on a new line after the
                // resource text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only ex.Message goes into the new exception, so the stack trace and exception
                // type can be found only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Catches any failure that is neither custom nor a DbException, for example an
                // exception raised while building or reading the command. It is logged under the
                // unknown-error text rather than the data-access text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 销售收入明细表
        /// </summary>
        public DataTable SelectListGridIncome(string billId)
        {
            // Same error funnel as SelectBillPurchaseInfo: the whole read is inside the try.
            try
            {
                // Returns every t_rp_ARBillOfSH entry whose FBillID equals billId, compared with
                // "=" rather than IN. Several source columns appear twice under different aliases,
                // such as t_ICItem.FNumber as both FItemID_FNDName and FItemID_DSPName, so that
                // both alias columns are filled. ICClassType is joined on ABS of both ids, so a
                // source class id of -5 and one of 5 both match an ICClassType row whose FID is 5
                // or -5. Every lookup is a left join, so an entry is never dropped for a missing
                // item, unit, account or budget item.
                string sql = " SELECT t_rp_ARBillOfSH.FReceiveCyID AS FReceiveCyID_3,t_Rp_arbillofsh.FExchangeExpenseFor AS FExchangeExpenseFor3,t_rp_arbillofsh.FExchangeExpense AS FExchangeExpense3,t_rp_arbillofsh.FClassID_SRC,ICClassType.FName_CHS AS FClassID_SRC_FNDName,ICClassType.FName_CHS AS FClassID_SRC_DSPName,  t_rp_arbillofsh.FBillNo_SRC,t_rp_arbillofsh.FEntryID_SRC,t_rp_arbillofsh.FContractNo AS FEntryContractNo,t_rp_arbillofsh.FOrderNo AS FEntryOrderNo,t_rp_ARBillOfSH.FReceiveCyName,t_rp_ARBillOfSH.FReceiveAmountFor AS FReceiveAmountFor_3,  t_rp_ARBillOfSH.FReceiveAmount AS FReceiveAmount_3,t_rp_ARBillOfSH.FReceiveExchangeRate,t_rp_arbillofsh.FAmountFor_Entry,t_rp_arbillofsh.FBackAmountFor_Relative,t_rp_ARBillOfSH.FSettleCyName,t_rp_arbillofsh.Famount_Entry,  t_rp_arbillofsh.FBackAmount_Relative,t_rp_ARBillOfSH.FSettleQuantity,t_rp_ARBillOfSH.FSettleAmountFor AS FSettleAmountFor_3,t_rp_ARBillOfSH.FSettleAmount AS FSettleAmount_3,t_rp_ARBillOfSH.FDiscountFor AS FDiscountFor_3,t_rp_ARBillOfSH.FDiscount,  t_rp_ARBillOfSH.FSettleExchangeRate,t_rp_ARBillOfSH.FAccountID AS FEntryAccountID,t_Account1.FNumber AS FEntryAccountID_FNDName,t_Account1.FName AS FEntryAccountID_DSPName,t_rp_ARBillOfSH.FEntryID AS FEntryID3,t_rp_ARBillOfSH.FItemID,  t_ICItem.FNumber AS FItemID_FNDName,t_ICItem.FTrack AS FItemID_Track,t_ICItem.FBatchManager AS FItemID_BatchNoManage,t_ICItem.FQtyDecimal AS FItemID_FQtyDecimal,t_ICItem.FPriceDecimal AS FItemID_FPriceDecimal,t_ICItem.FUnitGroupID AS FItemID_UnitGroupID,  t_ICItem.FISKFPeriod AS FItemID_FISKFPeriod,t_ICItem.FNumber AS FItemID_DSPName,t_rp_ARBillOfSH.FBillID AS FBillID3,t_rp_ARBillOfSH.FIndex AS FIndex3,t_rp_ARBillOfSH.FItemID AS FBaseProperty,t_ICItem.FName AS FBaseProperty_DSPName,  t_rp_ARBillOfSH.FItemID AS FBaseProperty1,t_ICItem.FModel AS FBaseProperty1_DSPName,t_rp_ARBillOfSH.FAuxPropID,t_AuxItem.FNumber AS FAuxPropID_FNDName,t_AuxItem.FName AS FAuxPropID_DSPName,t_rp_ARBillOfSH.funitid AS FBase2,  t_Measureunit.FNumber AS FBase2_FNDName,t_Measureunit.FName AS FBase2_DSPName,t_rp_ARBillOfSH.FQuantity,t_rp_ARBillOfSH.FID_SRC,t_rp_arbillofsh.FLinkCheckQty,t_rp_ARBillOfSH.FSettleCyID AS FSettleCyID_3,  t_rp_arbillofsh.FLinkCheckAmountFor,t_rp_ARBillOfSH.FRemainAmountFor AS FRemainAmountFor3,t_rp_arbillofsh.FLinkCheckAmount,t_rp_ARBillOfSH.FRemainAmountFor_SRC,t_rp_ARBillOfSH.FRemainAmount AS FRemainAmount3,t_rp_ARBillOfSH.FRemainAmount_SRC,  t_rp_ARBillOfSH.FOrderEntryID,t_rp_ARBillOfSH.FContractEntryID,t_rp_ARBillOfSH.FTaxPrice,t_rp_ARBillOfSH.FAmountFor_SRC,t_rp_ARBillOfSH.Famount_SRC,t_rp_arbillofsh.FCheckAmountFor,  t_rp_arbillofsh.FCheckAmount,t_rp_arbillofsh.FRemainQty,t_rp_arbillofsh.FRemainAmountFor AS FRemainAmountForEntry,t_rp_arbillofsh.FRemainAmount AS FRemainAmountEntry,t_rp_arbillofsh.FOrderInterID,t_rp_arbillofsh.FFeeObjID,  t_Base_BudgetItem.FNumber AS FFeeObjID_FNDName,t_Base_BudgetItem.FNumber AS FFeeObjID_DSPName,t_rp_arbillofsh.FFeeObjID AS FFeeObjName,t_Base_BudgetItem.FName AS FFeeObjName_DSPName,t_rp_ARBillOfSH.FConfirmAdvice AS FConfirmAdviceEntry   FROM t_rp_ARBillOfSH  LEFT  JOIN ICClassType  ON ABS(t_rp_arbillofsh.FClassID_SRC)=ABS(ICClassType.FID) AND ICClassType.FID<>0   LEFT  JOIN t_Account t_Account1 ON t_rp_ARBillOfSH.FAccountID=t_Account1.FAccountID AND t_Account1.FAccountID<>0   LEFT  JOIN t_ICItem  ON t_rp_ARBillOfSH.FItemID=t_ICItem.FItemID AND t_ICItem.FItemID<>0   LEFT  JOIN t_AuxItem  ON t_rp_ARBillOfSH.FAuxPropID=t_AuxItem.FItemID AND t_AuxItem.FItemID<>0   LEFT  JOIN t_Measureunit  ON t_rp_ARBillOfSH.funitid=t_Measureunit.FItemID AND t_Measureunit.FItemID<>0   LEFT  JOIN t_Base_BudgetItem  ON t_rp_arbillofsh.FFeeObjID=t_Base_BudgetItem.FItemID AND t_Base_BudgetItem.FItemID<>0   WHERE t_rp_ARBillOfSH.FBillID=@billId ";
                // The command is disposed when the block ends, after ExecuteDataSet has already
                // filled the DataSet.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter name "billId" must match the @billId placeholder at the end of
                    // the SQL string above.
                    DbInstance.AddInParameter(dbCommand, "billId", DbType.String, billId);
                    // The first and only table holds the entry rows, one per matching entry.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown untouched so the custom exception type reaches the caller; it is not
                // logged here.
                throw;
            }
            catch (DbException ex)
            {
                // Database-level failures are logged with the data-access resource text followed
                // by the full exception text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 采购付款明细表
        /// </summary>
        public DataTable SelectListGridPayment(string billId)
        {
            // Uses the same try and catch layout as the other readers in this class.
            try
            {
                // This SQL matches SelectListGridIncome apart from spacing: it reads
                // t_rp_ARBillOfSH filtered by FBillID, so one billId returns the same rows through
                // either method. A change to the column list in one of the two queries changes
                // only that grid.
                string sql = "SELECT t_rp_ARBillOfSH.FReceiveCyID AS FReceiveCyID_3,t_Rp_arbillofsh.FExchangeExpenseFor AS FExchangeExpenseFor3,t_rp_arbillofsh.FExchangeExpense AS FExchangeExpense3,t_rp_arbillofsh.FClassID_SRC,ICClassType.FName_CHS AS FClassID_SRC_FNDName,ICClassType.FName_CHS AS FClassID_SRC_DSPName,  t_rp_arbillofsh.FBillNo_SRC,t_rp_arbillofsh.FEntryID_SRC,t_rp_arbillofsh.FContractNo AS FEntryContractNo,t_rp_arbillofsh.FOrderNo AS FEntryOrderNo,t_rp_ARBillOfSH.FReceiveCyName,t_rp_ARBillOfSH.FReceiveAmountFor AS FReceiveAmountFor_3,  t_rp_ARBillOfSH.FReceiveAmount AS FReceiveAmount_3,t_rp_ARBillOfSH.FReceiveExchangeRate,t_rp_arbillofsh.FAmountFor_Entry,t_rp_arbillofsh.FBackAmountFor_Relative,t_rp_ARBillOfSH.FSettleCyName,t_rp_arbillofsh.Famount_Entry,  t_rp_arbillofsh.FBackAmount_Relative,t_rp_ARBillOfSH.FSettleQuantity,t_rp_ARBillOfSH.FSettleAmountFor AS FSettleAmountFor_3,t_rp_ARBillOfSH.FSettleAmount AS FSettleAmount_3,t_rp_ARBillOfSH.FDiscountFor AS FDiscountFor_3,t_rp_ARBillOfSH.FDiscount,  t_rp_ARBillOfSH.FSettleExchangeRate,t_rp_ARBillOfSH.FAccountID AS FEntryAccountID,t_Account1.FNumber AS FEntryAccountID_FNDName,t_Account1.FName AS FEntryAccountID_DSPName,t_rp_ARBillOfSH.FEntryID AS FEntryID3,t_rp_ARBillOfSH.FItemID,  t_ICItem.FNumber AS FItemID_FNDName,t_ICItem.FTrack AS FItemID_Track,t_ICItem.FBatchManager AS FItemID_BatchNoManage,t_ICItem.FQtyDecimal AS FItemID_FQtyDecimal,t_ICItem.FPriceDecimal AS FItemID_FPriceDecimal,t_ICItem.FUnitGroupID AS FItemID_UnitGroupID,  t_ICItem.FISKFPeriod AS FItemID_FISKFPeriod,t_ICItem.FNumber AS FItemID_DSPName,t_rp_ARBillOfSH.FBillID AS FBillID3,t_rp_ARBillOfSH.FIndex AS FIndex3,t_rp_ARBillOfSH.FItemID AS FBaseProperty,t_ICItem.FName AS FBaseProperty_DSPName,  t_rp_ARBillOfSH.FItemID AS FBaseProperty1,t_ICItem.FModel AS FBaseProperty1_DSPName,t_rp_ARBillOfSH.FAuxPropID,t_AuxItem.FNumber AS FAuxPropID_FNDName,t_AuxItem.FName AS FAuxPropID_DSPName,t_rp_ARBillOfSH.funitid AS FBase2,  t_Measureunit.FNumber AS FBase2_FNDName,t_Measureunit.FName AS FBase2_DSPName,t_rp_ARBillOfSH.FQuantity,t_rp_ARBillOfSH.FID_SRC,t_rp_arbillofsh.FLinkCheckQty,t_rp_ARBillOfSH.FSettleCyID AS FSettleCyID_3,  t_rp_arbillofsh.FLinkCheckAmountFor,t_rp_ARBillOfSH.FRemainAmountFor AS FRemainAmountFor3,t_rp_arbillofsh.FLinkCheckAmount,t_rp_ARBillOfSH.FRemainAmountFor_SRC,t_rp_ARBillOfSH.FRemainAmount AS FRemainAmount3,t_rp_ARBillOfSH.FRemainAmount_SRC,  t_rp_ARBillOfSH.FOrderEntryID,t_rp_ARBillOfSH.FContractEntryID,t_rp_ARBillOfSH.FTaxPrice,t_rp_ARBillOfSH.FAmountFor_SRC,t_rp_ARBillOfSH.Famount_SRC,t_rp_arbillofsh.FCheckAmountFor,  t_rp_arbillofsh.FCheckAmount,t_rp_arbillofsh.FRemainQty,t_rp_arbillofsh.FRemainAmountFor AS FRemainAmountForEntry,t_rp_arbillofsh.FRemainAmount AS FRemainAmountEntry,t_rp_arbillofsh.FOrderInterID,t_rp_arbillofsh.FFeeObjID,  t_Base_BudgetItem.FNumber AS FFeeObjID_FNDName,t_Base_BudgetItem.FNumber AS FFeeObjID_DSPName,t_rp_arbillofsh.FFeeObjID AS FFeeObjName,t_Base_BudgetItem.FName AS FFeeObjName_DSPName,t_rp_ARBillOfSH.FConfirmAdvice AS FConfirmAdviceEntry   FROM t_rp_ARBillOfSH  LEFT  JOIN ICClassType  ON ABS(t_rp_arbillofsh.FClassID_SRC)=ABS(ICClassType.FID) AND ICClassType.FID<>0   LEFT  JOIN t_Account t_Account1 ON t_rp_ARBillOfSH.FAccountID=t_Account1.FAccountID AND t_Account1.FAccountID<>0   LEFT  JOIN t_ICItem  ON t_rp_ARBillOfSH.FItemID=t_ICItem.FItemID AND t_ICItem.FItemID<>0   LEFT  JOIN t_AuxItem  ON t_rp_ARBillOfSH.FAuxPropID=t_AuxItem.FItemID AND t_AuxItem.FItemID<>0   LEFT  JOIN t_Measureunit  ON t_rp_ARBillOfSH.funitid=t_Measureunit.FItemID AND t_Measureunit.FItemID<>0   LEFT  JOIN t_Base_BudgetItem  ON t_rp_arbillofsh.FFeeObjID=t_Base_BudgetItem.FItemID AND t_Base_BudgetItem.FItemID<>0   WHERE t_rp_ARBillOfSH.FBillID= @billId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Bound as a string, like every billId in this class; the database converts it
                    // when comparing with FBillID.
                    DbInstance.AddInParameter(dbCommand, "billId", DbType.String, billId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 销售出库明细表
        /// </summary>
        public DataTable SelectListGridSell(string billId)
        {
            // Same try and catch layout as the header reader; failures reach the caller as
            // ProgramException unless they are CrmCustomException.
            try
            {
                // Returns the entries of one stock bill, ordered by FEntryID so that rows follow
                // entry sequence. The item lookup t004 is an inner join, so an entry whose FItemID
                // is 0 or has no t_ICItem row is left out, while the other lookups are left joins.
                // t008 and t014 resolve the item's own base and secondary units through
                // t004.FUnitID and FSecUnitID, whereas t011 resolves the unit stored on the entry,
                // so FBaseUnit and FUnitIDName can differ on the same row. FEntryID is also
                // returned as FInputOrderID and FOldEntryID.
                string sql = "SELECT " 
                + " ICStockBillEntry.FInterID,"
                + " ICStockBillEntry.FEntryID, " 
                + " ICStockBillEntry.FEntryID, " 
                + " ICStockBillEntry.FMapNumber, " 
                + " ICStockBillEntry.FMapName, " 
                + " ICStockBillEntry.FItemID, " 
                + " t004.FQtyDecimal, " 
                + " t004.FPriceDecimal, " 
                + " t004.FUnitGroupID, " 
                + " t004.FNumber as  FItemIDNumber, " 
                + " t004.FName as  FItemIDName, " 
                + " t004.Fname as FItemName, " 
                + " t004.Fmodel as FItemModel, " 
                + " ICStockBillEntry.FAuxPropID, " 
                + " t007.FNumber as  FAuxPropIDNumber, " 
                + " t007.FName as  FAuxPropIDName, " 
                + " t008.FName as FBaseUnit, " 
                + " ICStockBillEntry.FBatchNo, " 
                + " ICStockBillEntry.FQty, " 
                + " ICStockBillEntry.FUnitID, " 
                + " t011.FNumber as  FUnitIDNumber, " 
                + " t011.FName as  FUnitIDName, " 
                + " ICStockBillEntry.FAuxQtyMust, " 
                + " ICStockBillEntry.Fauxqty, " 
                + " t014.FName as FSecUnitID, " 
                + " ICStockBillEntry.FSecCoefficient, " 
                + " ICStockBillEntry.FSecQty, " 
                + " ICStockBillEntry.FAuxPlanPrice, " 
                + " ICStockBillEntry.FPlanAmount, " 
                + " ICStockBillEntry.Fauxprice, " 
                + " ICStockBillEntry.Famount, " 
                + " ICStockBillEntry.Fnote, " 
                + " ICStockBillEntry.FKFDate, " 
                + " ICStockBillEntry.FKFPeriod, " 
                + " ICStockBillEntry.FPeriodDate, " 
                + " ICStockBillEntry.FIsVMI, " 
                + " t027.FID as  FIsVMINumber, " 
                + " t027.FName as  FIsVMIName, " 
                + " ICStockBillEntry.FEntrySupply, " 
                + " t028.FNumber as  FEntrySupplyNumber, " 
                + " t028.FName as  FEntrySupplyName, " 
                + " ICStockBillEntry.FDCStockID, " 
                + " t029.FNumber as  FDCStockIDNumber, " 
                + " t029.FName as  FDCStockIDName, " 
                + " ICStockBillEntry.FDCSPID, " 
                + " t030.FNumber as  FDCSPIDNumber, " 
                + " t030.FName as  FDCSPIDName, " 
                + " ICStockBillEntry.FConsignPrice, " 
                + " ICStockBillEntry.FDiscountRate, " 
                + " ICStockBillEntry.FDiscountAmount, " 
                + " ICStockBillEntry.FConsignAmount, " 
                + " ICStockBillEntry.FOrgBillEntryID, " 
                + " ICStockBillEntry.FSNListID, " 
                + " t004.FIsSNManage as FIsSNManage, " 
                + " ICStockBillEntry.FSourceBillNo, " 
                + " ICStockBillEntry.FSourceTranType, " 
                + " ICStockBillEntry.FSourceInterId, " 
                + " ICStockBillEntry.FSourceEntryID, " 
                + " ICStockBillEntry.FContractBillNo, " 
                + " ICStockBillEntry.FContractInterID, " 
                + " ICStockBillEntry.FContractEntryID, " 
                + " ICStockBillEntry.FOrderBillNo, " 
                + " ICStockBillEntry.FOrderInterID, " 
                + " ICStockBillEntry.FOrderEntryID, " 
                + " ICStockBillEntry.FAllHookQTY, " 
                + " ICStockBillEntry.FCurrentHookQTY, " 
                + " ICStockBillEntry.FQtyMust, " 
                + " ICStockBillEntry.FSepcialSaleId, " 
                + " ICStockBillEntry.FSecInvoiceQty, " 
                + " ICStockBillEntry.FAuxQtyInvoice, " 
                + " ICStockBillEntry.FQtyInvoice, " 
                + " t004.FAuxClassID as FAuxPropCls, " 
                + " ICStockBillEntry.FPlanMode, " 
                + " t058.FID as  FPlanModeNumber, " 
                + " t058.FName as  FPlanModeName, " 
                + " ICStockBillEntry.FMTONo, " 
                + " ICStockBillEntry.FClientOrderNo, " 
                + " ICStockBillEntry.FConfirmMemEntry, " 
                + " ICStockBillEntry.FClientEntryID, " 
                + " ICStockBillEntry.FChkPassItem, " 
                + " t063.FID as  FChkPassItemNumber, " 
                + " t063.FName as  FChkPassItemName, " 
                + " ICStockBillEntry.FSEOutBillNo, " 
                + " ICStockBillEntry.FSEOutEntryID, " 
                + " ICStockBillEntry.FSEOutInterID," 
                + "ICStockBillEntry.FEntryID AS FInputOrderID, " 
                + "ICStockBillEntry.FEntryID AS FOldEntryID, " 
                + " ICStockBillEntry.FBrNo " 
                + "FROM ICStockBillEntry "
                + " join t_ICItem "
                + " t004 "             
                + "on t004.FItemID "             
                + "= ICStockBillEntry.FItemID  "             
                + "AND t004.FItemID  "             
                + "<>0  "  
                + "left join t_AuxItem  "             
                + "t007  "             
                + "on t007.FItemID  "             
                + "= ICStockBillEntry.FAuxPropID  "             
                + "AND t007.FItemID  "             
                + "<>0  "  
                + "left join  "             
                + "t_MeasureUnit "             
                + "t008  "             
                + "on  t008.FItemID=t004.FUnitID  "             
                + "AND t008.FItemID<>0  "  
                + "left join  "             
                + "t_MeasureUnit "             
                + " t011  "             
                + "on t011.FItemID "             
                + "= ICStockBillEntry.FUnitID  "             
                + "AND t011.FItemID  "             
                + "<>0  " 
                + "left join  "             
                + "t_MeasureUnit "             
                + "t014  "             
                + "on  t014.FItemID=t004.FSecUnitID  "             
                + "AND t014.FItemID<>0  "  
                + "left join t_SubMessage  "             
                + "t027  "             
                + "on t027.FInterID "             
                + "= ICStockBillEntry.FIsVMI  "             
                + "AND t027.FInterID  "             
                + "<>0  "  
                + "left join t_Supplier  "             
                + "t028  "             
                + "on t028.FItemID "             
                + "= ICStockBillEntry.FEntrySupply  "             
                + "AND t028.FItemID  "             
                + "<>0  "  
                + "left join t_Stock  "             
                + "t029  "             
                + "on t029.FItemID "             
                + "= ICStockBillEntry.FDCStockID  "             
                + "AND t029.FItemID  "             
                + "<>0  " 
                + "left join t_StockPlace  "             
                + "t030  "             
                + "on t030.FSPID "             
                + "= ICStockBillEntry.FDCSPID  "             
                + "AND t030.FSPID  "             
                + "<>0  "  
                + "left join t_SubMessage  "             
                + "t058  "             
                + "on t058.FInterID "             
                + "= ICStockBillEntry.FPlanMode  "             
                + "AND t058.FInterID  "             
                + "<>0  "  
                + "left join t_SubMessage  "             
                + "t063  "             
                + "on t063.FInterID "             
                + "= ICStockBillEntry.FChkPassItem  "             
                + "AND t063.FInterID  "             
                + "<>0  " 
                + "WHERE ICStockBillEntry.FInterID IN (@billId) "
                + "ORDER BY ICStockBillEntry.FEntryID ";
                // The command is created from the SQL text and disposed after the single read
                // below.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // A single value fills "IN (@billId)", so only entries whose FInterID equals
                    // billId are returned.
                    DbInstance.AddInParameter(dbCommand, "billId", DbType.String, billId);
                    // The ORDER BY in the SQL fixes the row order of the returned table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Kept first among the catch clauses so that a CrmCustomException reaches the
                // caller without being wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // The log line combines the data-access resource text with the full exception
                // text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // The general clause catches whatever remains and wraps it under the unknown-error
                // text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 往来单位的单据列表与单据表头

        /// <summary>
        /// 客户的收款单（表头与分录合计）
        /// </summary>
        /// <param name="number">客户代码（FNumber）</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        public DataTable SelectListIncome(string number, DateTime startDate, DateTime endDate)
        {
            // Passing t_Organization makes the inner partner join in SelectReceiveBills keep only
            // bills whose FCustomer is an organization row with FNumber equal to number.
            return SelectReceiveBills("t_Organization", number, startDate, endDate);
        }

        /// <summary>
        /// 供应商的付款单（表头与分录合计）
        /// </summary>
        /// <param name="number">供应商代码（FNumber）</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        public DataTable SelectListPayment(string number, DateTime startDate, DateTime endDate)
        {
            // The same receive-bill query is used with t_Supplier as the partner table, so the
            // result keeps only bills whose FCustomer resolves to a supplier with this FNumber.
            return SelectReceiveBills("t_Supplier", number, startDate, endDate);
        }

        /// <summary>
        /// 往来单位的收付款单（收付款单同表）：unitTable 为往来单位表（客户 t_Organization，供应商 t_Supplier）
        /// </summary>
        private DataTable SelectReceiveBills(string unitTable, string number, DateTime startDate, DateTime endDate)
        {
            // unitTable is concatenated into the SQL because a table name cannot be a bound
            // parameter, and both callers pass a fixed literal. The inner partner join drops any
            // bill whose FCustomer is not in that table. The derived table sums the entries per
            // FBillID, so each bill gives one row: entries with FSettleAmountFor 100 and 50 give
            // FMustRPAmountFor 150. Because the sums are left-joined, a bill with no entries still
            // appears, with NULL sums. The checker's user name is returned under the FsubBillType
            // alias.
            string sql =
                "SELECT t_RP_NewReceiveBill.FBillID AS FinterId, t_RP_NewReceiveBill.FDate AS Fdate, t_RP_NewReceiveBill.FFincDate AS FFincdate, ICClassType.FName_CHS AS FBilltype, t_RP_NewReceiveBill.FNumber, t_User.FName AS FsubBillType, t001.FName AS FAccountName, t_RP_NewReceiveBill.FExplanation, t_RP_NewReceiveBill.FContractNo AS FcontractNo, t_Department.FName AS FdeptName, t_Emp.FName AS FempName, t_rp_ARBillOfSH.FMustRPAmountFor, t_rp_ARBillOfSH.FRPAmountFor, t_rp_ARBillOfSH.FMustRPAmount, t_rp_ARBillOfSH.FRPAmount, t_rp_ARBillOfSH.FEndBalanceFor "
                + "FROM t_RP_NewReceiveBill"
                + " join " + unitTable + " t001 on t_RP_NewReceiveBill.FCustomer=t001.FItemID AND t001.FItemID<>0 "
                + " left join (SELECT FBillID, SUM(FSettleAmountFor) AS FMustRPAmountFor, SUM(FReceiveAmountFor) AS FRPAmountFor, SUM(FSettleAmount) AS FMustRPAmount, SUM(FReceiveAmount) AS FRPAmount, SUM(FRemainAmountFor) AS FEndBalanceFor FROM t_rp_ARBillOfSH GROUP BY FBillID) t_rp_ARBillOfSH on t_rp_ARBillOfSH.FBillID=t_RP_NewReceiveBill.FBillID "
                + " left join ICClassType on ABS(t_RP_NewReceiveBill.FClassTypeID)=ABS(ICClassType.FID) AND ICClassType.FID<>0 "
                + " left join t_User on t_RP_NewReceiveBill.FChecker=t_User.FUserID AND t_User.FUserID<>0 "
                + " left join t_Department on t_RP_NewReceiveBill.FDepartment=t_Department.FItemID AND t_Department.FItemID<>0 "
                + " left join t_Emp on t_RP_NewReceiveBill.FEmployee=t_Emp.FItemID AND t_Emp.FItemID<>0 "
                + "WHERE t001.FNumber=@number AND t_RP_NewReceiveBill.FDate BETWEEN @startDate AND @endDate "
                + "ORDER BY t_RP_NewReceiveBill.FDate, t_RP_NewReceiveBill.FNumber";
            // tranType is null because this SQL has no @tranType placeholder. Rows come ordered by
            // bill date, then bill number.
            return SelectBills(sql, number, startDate, endDate, null);
        }

        /// <summary>
        /// 客户的销售出库单明细
        /// </summary>
        /// <param name="number">客户代码（FNumber）</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        public DataTable SelectListSell(string number, DateTime startDate, DateTime endDate)
        {
            // Returns one row per entry, not per bill: a bill with three entries yields three rows
            // that repeat its header columns. The partner is resolved by inner-joining FSupplyID
            // to t_Organization, so only bills whose FSupplyID is an organization with the given
            // FNumber match. The item join is also inner, so an entry without an item row is
            // dropped. Rows are ordered by date, bill number, then entry id.
            string sql =
                "SELECT ICStockBill.FInterID, ICStockBill.Fdate, ICStockBill.FBillNo, t001.FNumber as FCustNumber, t001.FName as FCustName, t002.FNumber as Fnumber, t002.FName as Fname, t003.FName as FUnitName, t004.FName as FAuxUnitName, ICStockBillEntry.FQty as FOutQty, ICStockBillEntry.Fauxqty as FAuxOutQty, ICStockBillEntry.FConsignAmount as FOutAmount, t005.FName as FCUUnitName, ICStockBillEntry.FSecQty as FCUUnitOutQty, ICStockBill.FTranType "
                + "FROM ICStockBill"
                + " join ICStockBillEntry on ICStockBillEntry.FInterID= ICStockBill.FInterID "
                + " join t_Organization t001 on ICStockBill.FSupplyID= t001.FItemID AND t001.FItemID<>0 "
                + " join t_ICItem t002 on t002.FItemID= ICStockBillEntry.FItemID AND t002.FItemID<>0 "
                + " left join t_MeasureUnit t003 on t003.FItemID=t002.FUnitID AND t003.FItemID<>0 "
                + " left join t_MeasureUnit t004 on t004.FItemID= ICStockBillEntry.FUnitID AND t004.FItemID<>0 "
                + " left join t_MeasureUnit t005 on t005.FItemID=t002.FSecUnitID AND t005.FItemID<>0 "
                + "WHERE ICStockBill.FTranType=@tranType AND t001.FNumber=@number AND ICStockBill.Fdate BETWEEN @startDate AND @endDate "
                + "ORDER BY ICStockBill.Fdate, ICStockBill.FBillNo, ICStockBillEntry.FEntryID";
            // Fixes @tranType to 21, so only stock bills of that transaction type for this
            // customer code and date range are returned.
            return SelectBills(sql, number, startDate, endDate, 21);
        }

        /// <summary>
        /// 供应商的外购入库单明细
        /// </summary>
        /// <param name="number">供应商代码（FNumber）</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        public DataTable SelectListPurchase(string number, DateTime startDate, DateTime endDate)
        {
            // Also returns one row per entry, with the partner resolved through an inner join to
            // t_Supplier. The bill type name comes from v_ICTransType through FSelTranType,
            // FStatus is returned as FCheck, and user, employee and department names come from
            // left joins that leave NULL when the id is 0 or unmatched.
            string sql =
                "SELECT ICStockBill.FInterID, t001.FName as FBillType, ICStockBill.Fdate, ICStockBill.FSettleDate, ICStockBill.FStatus as FCheck, ICStockBill.FBillNo, ICStockBill.FPrintCount, t002.FName as FSupplyIDName, t003.FName as FDCStockIDName, t004.FName as FItemIDName, t004.Fname as FItemName, t005.FName as FUnitIDName, ICStockBillEntry.Fauxprice, ICStockBillEntry.FAuxQtyMust, ICStockBillEntry.Fauxqty, ICStockBillEntry.Famount, ICStockBillEntry.Fnote, t006.FName as FUserName, t007.FName as FSManagerIDName, t008.FName as FFManagerIDName, t009.FName as FCheckerName, ICStockBillEntry.FOrderBillNo, ICStockBillEntry.FSourceBillNo, ICStockBillEntry.FSourceTranType, ICStockBill.FCheckDate, t010.FName as FDeptIDName, t011.FName as FEmpIDName "
                + "FROM ICStockBill"
                + " join ICStockBillEntry on ICStockBillEntry.FInterID= ICStockBill.FInterID "
                + " join t_Supplier t002 on ICStockBill.FSupplyID= t002.FItemID AND t002.FItemID<>0 "
                + " join t_ICItem t004 on t004.FItemID= ICStockBillEntry.FItemID AND t004.FItemID<>0 "
                + " left join v_ICTransType t001 on ICStockBill.FSelTranType= t001.FInterID AND t001.FInterID<>0 "
                + " left join t_Stock t003 on ICStockBillEntry.FDCStockID= t003.FItemID AND t003.FItemID<>0 "
                + " left join t_MeasureUnit t005 on t005.FItemID= ICStockBillEntry.FUnitID AND t005.FItemID<>0 "
                + " left join t_User t006 on ICStockBill.FBillerID= t006.FUserID AND t006.FUserID<>0 "
                + " left join t_Emp t007 on ICStockBill.FSManagerID= t007.FItemID AND t007.FItemID<>0 "
                + " left join t_Emp t008 on ICStockBill.FFManagerID= t008.FItemID AND t008.FItemID<>0 "
                + " left join t_User t009 on ICStockBill.FCheckerID= t009.FUserID AND t009.FUserID<>0 "
                + " left join t_Department t010 on ICStockBill.FDeptID= t010.FItemID AND t010.FItemID<>0 "
                + " left join t_Emp t011 on ICStockBill.FEmpID= t011.FItemID AND t011.FItemID<>0 "
                + "WHERE ICStockBill.FTranType=@tranType AND t002.FNumber=@number AND ICStockBill.Fdate BETWEEN @startDate AND @endDate "
                + "ORDER BY ICStockBill.Fdate, ICStockBill.FBillNo, ICStockBillEntry.FEntryID";
            // Fixes @tranType to 1, so only stock bills with FTranType 1 for this supplier code
            // and date range match.
            return SelectBills(sql, number, startDate, endDate, 1);
        }

        /// <summary>
        /// 收款单表头
        /// </summary>
        /// <param name="billId">单据内码</param>
        public DataTable SelectBillIncomeInfo(string billId)
        {
            // Returns the header of one receipt/payment bill, selected by FBillID equality. The
            // partner is looked up in t_Item rather than in a customer or supplier table, and the
            // join is a left join, so the bill row is returned whichever table holds the partner
            // and even if the partner lookup fails. SelectBillPaymentInfo reuses this query
            // unchanged.
            string sql =
                "SELECT t_RP_NewReceiveBill.FBillID, t_RP_NewReceiveBill.FPrintCount, t_RP_NewReceiveBill.FNumber, t001.FName AS FCustomer_DspName, t_RP_NewReceiveBill.FDate AS Fdate, t002.FName AS Fsettle_dspName, t_RP_NewReceiveBill.FRPBank_Pay, t_RP_NewReceiveBill.FFincDate, t_RP_NewReceiveBill.FSettleNo, t_RP_NewReceiveBill.FBankAcct_Pay, t003.FName AS FaccountId_dspname, t_RP_NewReceiveBill.FExchangeRateType AS FexchangeRateType_dspName, t_RP_NewReceiveBill.FExplanation, t_RP_NewReceiveBill.FRPBank, t004.FName AS FcurrencyId_dspName, t_RP_NewReceiveBill.FAmountFor, t_RP_NewReceiveBill.FBankAcct, t_RP_NewReceiveBill.FAdjustExchangeRate, t_RP_NewReceiveBill.FAmount, ICClassType.FName_CHS AS FbillType_dspName, t_RP_NewReceiveBill.FContractNo, t005.FName AS FChecker_DSPName, t006.FName AS fPreparer_dspName, t007.FName AS Fdepartment_dspName, t008.FName AS femployee_dspName "
                + "FROM t_RP_NewReceiveBill"
                + " left join t_Item t001 on t_RP_NewReceiveBill.FCustomer=t001.FItemID AND t001.FItemID<>0 "
                + " left join t_Settle t002 on t_RP_NewReceiveBill.FSettle=t002.FItemID AND t002.FItemID<>0 "
                + " left join t_Account t003 on t_RP_NewReceiveBill.FAccountID=t003.FAccountID AND t003.FAccountID<>0 "
                + " left join t_Currency t004 on t_RP_NewReceiveBill.FCurrencyID=t004.FCurrencyID AND t004.FCurrencyID<>0 "
                + " left join ICClassType on ABS(t_RP_NewReceiveBill.FClassTypeID)=ABS(ICClassType.FID) AND ICClassType.FID<>0 "
                + " left join t_User t005 on t_RP_NewReceiveBill.FChecker=t005.FUserID AND t005.FUserID<>0 "
                + " left join t_User t006 on t_RP_NewReceiveBill.FPreparer=t006.FUserID AND t006.FUserID<>0 "
                + " left join t_Department t007 on t_RP_NewReceiveBill.FDepartment=t007.FItemID AND t007.FItemID<>0 "
                + " left join t_Emp t008 on t_RP_NewReceiveBill.FEmployee=t008.FItemID AND t008.FItemID<>0 "
                + "WHERE t_RP_NewReceiveBill.FBillID=@billId";
            // Execution and error handling are handed to SelectBillHead, which binds billId to
            // @billId.
            return SelectBillHead(sql, billId);
        }

        /// <summary>
        /// 付款单表头（收付款单同表）
        /// </summary>
        /// <param name="billId">单据内码</param>
        public DataTable SelectBillPaymentInfo(string billId)
        {
            // Payment bills are stored in the same table as receipt bills, so the payment header
            // is read through the receipt header query with the same id.
            return SelectBillIncomeInfo(billId);
        }

        /// <summary>
        /// 销售出库单表头
        /// </summary>
        /// <param name="billId">单据内码</param>
        public DataTable SelectBillSellInfo(string billId)
        {
            // Returns the header of a sales outbound stock bill. FSupplyID is resolved through
            // t_Organization, and every lookup is a left join, so the bill row is kept even when a
            // name cannot be found. The IN list holds only the single bound @billId value.
            string sql =
                "SELECT ICStockBill.FInterID, ICStockBill.FPrintCount, t001.FName as FMarketingStyleName, ICStockBill.Fdate, ICStockBill.FFetchAdd, t002.FName as FSupplyIDName, t003.FName as FSaleStyleName, ICStockBill.FExplanation, ICStockBill.FBillNo, t004.FName as FSelTranTypeName, t005.FName as FFManagerIDName, t006.FName as FDeptIDName, t007.FName as FManagerIDName, t008.FName as FEmpIDName, t009.FName as FBillerIDName, t010.FName as FCheckerIDName, ICStockBill.FCheckDate, t011.FName as FPosterIDName, t012.FName as FSManagerIDName "
                + "FROM ICStockBill"
                + " left join t_SubMessage t001 on ICStockBill.FMarketingStyle= t001.FInterID AND t001.FInterID<>0 "
                + " left join t_Organization t002 on ICStockBill.FSupplyID= t002.FItemID AND t002.FItemID<>0 "
                + " left join t_SubMessage t003 on ICStockBill.FSaleStyle= t003.FInterID AND t003.FInterID<>0 "
                + " left join v_ICTransType t004 on ICStockBill.FSelTranType= t004.FInterID AND t004.FInterID<>0 "
                + " left join t_Emp t005 on ICStockBill.FFManagerID= t005.FItemID AND t005.FItemID<>0 "
                + " left join t_Department t006 on ICStockBill.FDeptID= t006.FItemID AND t006.FItemID<>0 "
                + " left join t_Emp t007 on ICStockBill.FManagerID= t007.FItemID AND t007.FItemID<>0 "
                + " left join t_Emp t008 on ICStockBill.FEmpID= t008.FItemID AND t008.FItemID<>0 "
                + " left join t_User t009 on ICStockBill.FBillerID= t009.FUserID AND t009.FUserID<>0 "
                + " left join t_User t010 on ICStockBill.FCheckerID= t010.FUserID AND t010.FUserID<>0 "
                + " left join t_User t011 on ICStockBill.FPosterID= t011.FUserID AND t011.FUserID<>0 "
                + " left join t_Emp t012 on ICStockBill.FSManagerID= t012.FItemID AND t012.FItemID<>0 "
                + "WHERE ICStockBill.FInterID IN (@billId)";
            // SelectBillHead binds billId as a string and returns the first table.
            return SelectBillHead(sql, billId);
        }

        /// <summary>
        /// 按往来单位代码与日期区间查询单据；tranType 为库存单据的事务类型（21 销售出库，1 外购入库），收付款单为 null
        /// </summary>
        private DataTable SelectBills(string sql, string number, DateTime startDate, DateTime endDate, int? tranType)
        {
            // This shared helper wraps both stock-bill and receive-bill list queries, so every
            // list method inherits the same logging and ProgramException wrapping.
            try
            {
                // The SQL passed in must use the placeholders @number, @startDate and @endDate,
                // plus @tranType only when tranType has a value.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the stock-bill queries contain @tranType; the receive-bill query passes
                    // null, so no extra parameter is added for it.
                    if (tranType.HasValue)
                    {
                        // Bound as Int32 and compared with ICStockBill.FTranType, for example 21
                        // from SelectListSell or 1 from SelectListPurchase.
                        DbInstance.AddInParameter(dbCommand, "tranType", DbType.Int32, tranType.Value);
                    }
                    // The partner code is compared for exact equality with t001 or t002 FNumber,
                    // so a partial code matches nothing.
                    DbInstance.AddInParameter(dbCommand, "number", DbType.String, number);
                    // BETWEEN includes both bounds. With startDate and endDate both at midnight on
                    // the same day, only rows dated exactly at that midnight match, so a stored
                    // date with a later time of day on that day falls outside the range.
                    DbInstance.AddInParameter(dbCommand, "startDate", DbType.DateTime, startDate);
                    DbInstance.AddInParameter(dbCommand, "endDate", DbType.DateTime, endDate);
                    // Returns the first table of the result, which holds zero rows when no bill
                    // matches the code, range and type.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A custom exception raised during the query is passed on unchanged rather than
                // wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // Logged with the data-access text, and then the message alone is carried into
                // ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error text and rethrown as
                // ProgramException with the same message.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按单据内码查询一张单据的表头
        /// </summary>
        private DataTable SelectBillHead(string sql, string billId)
        {
            // Runs any single-bill query whose SQL uses only the @billId placeholder, and applies
            // the class's shared error policy.
            try
            {
                // The command comes from the caller's SQL text and is disposed once the DataSet
                // has been read.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The value is bound as a string whether the SQL compares it with "=" or with
                    // "IN (@billId)", and in both cases it is one value.
                    DbInstance.AddInParameter(dbCommand, "billId", DbType.String, billId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Kept ahead of the other catch clauses so the custom exception type is not
                // replaced.
                throw;
            }
            catch (DbException ex)
            {
                // The database exception's full text is written after the data-access resource
                // message, separated by CRLF.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Catches everything else so callers see ProgramException instead of the raw
                // framework exception, with the details written to the log first.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
