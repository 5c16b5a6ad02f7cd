/*
 * Declares the read-side query contract that the ERP plugin offers over the ERP database. It
 * covers master-data lists returned as DataTable, per-counterparty bill ledgers and statements,
 * serial numbers, stocks and stock goods, receivables and payables, and per-employee collection
 * and sales totals. It also has drill-down lookups that fetch one record or bill by id or number.
 * Paged queries either take page and pageSize with an out total, or wrap their rows and count in
 * ListAndTotalCount.
 */
using System;
using System.Collections.Generic;

using ZalvoLio.Model;
using System.Data;
using ZalvoLio.ERP.Model;

namespace ZalvoLio.ERP.Plugin
{
    public interface IERPDataQuery
    {
        /// <summary>
        /// 获取往来单位列表
        /// </summary>
        DataTable GetInterunitList();
        /// <summary>
        /// 获取商品类表
        /// </summary>
        DataTable GetCommodityList();
        /// <summary>
        /// 获取部门列表
        /// </summary>
        DataTable GetDepartmentList();
        /// <summary>
        /// 获取员工列表
        /// </summary>
        DataTable GetEmployeeList();
        
        /// <summary>
        /// 往来单位，按时间 查询所有单据记录（收款、付款、销售、退货销售、采购、退货采购）
        /// </summary>
        DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate);
        /// <summary>
        /// 往来单位，按时间 查询所有单据记录（收款、付款、销售、退货销售、采购、退货采购）
        /// </summary>
        DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex);
        /// <summary>
        /// 往来单位，按时间 查询所有单据记录（收款、付款、销售、退货销售、采购、退货采购）
        /// </summary>
        DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount);
        /// <summary>
        /// 往来单位，按期间查询所有往来账单（收款、付款、销售、退货销售、采购、退货采购）
        /// </summary>
        DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal);
        /// <summary>
        /// 序列号
        /// </summary>
        ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type);
        /// <summary>
        /// ERP数据库连接是否正确
        /// </summary>
        bool ProductVerIsOK();

        /// <summary>
        /// Takes a single string that the parameter name describes as either a stock number or a
        /// name; there are no paging arguments.
        /// </summary>
        ListAndTotalCount<ErpStockInfo> GetErpStock(string ErpStockNoOrName);
        /// <summary>
        /// Returns goods within one stock type, filtered by product number or name and paged by
        /// pageIndex and pageSize.
        /// </summary>
        ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize);

        /// <summary>
        /// Returns receivable and payable figures for a counterparty, keyed by its name rather than
        /// by type id.
        /// </summary>
        ERPInterunitYsYfInfo QueyrInterunitArAp(string name);

        /// <summary>
        /// 根据属性（主要是:技师查询其所有收款统计）
        /// <param name="name">格式字符串数组{0:id,1:name,2:erpclass,3:unicode
        /// </summary>
        List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] name, DateTime startdate, DateTime enddate, params object[] other);
        /// <summary>
        /// 根据属性（）
        /// <param name="name"></param>
        /// 格式字符串数组{0:id,1:name,2:erpclass,3:unicode
        /// </summary>
        List<SaleInfo> QueryEmployeeSaleInfo(string[] name, DateTime startdate, DateTime enddate, params object[] other);

        #region erp钻取

        /// <summary>
        /// Each drill-down lookup takes the type id of one record and returns that record as a
        /// typed model.
        /// </summary>
        GraspBtype GetInterunitInfo(string typeId);
        GraspEmployee GetEmployeeInfo(string typeId);
        GraspDepartment GetDepartmentInfo(string typeId);
        GraspKtype GetStockInfo(string typeId);
        GraspPtype GetProductInfo(string typeId);

        /// <summary>
        /// Each bill fetch takes a bill number plus an int billType, and its return model names
        /// both bill kinds.
        /// </summary>
        IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType);
        SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType);
        PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType);
        #endregion

        /// <summary>
        /// Converts a counterparty name into the type id string that the drill-down and day-book
        /// methods expect.
        /// </summary>
        string GetInterunitTypeIdByName(string interunitName);
    }
}
