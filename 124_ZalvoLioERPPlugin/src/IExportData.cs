/*
 * Declares the write-side contract for exporting into the ERP. It checks the target database,
 * resolves counterparty, department and product ids, lists stock and operators under a parent id,
 * and adds a sales register bill from a head and its detail lines.
 */
using System.Collections.Generic;
using ZalvoLio.Model;


namespace ZalvoLio.ERP.Plugin
{
    public interface IExportData
    {
        /// <summary>
        /// 数据库是否正确
        /// </summary>
        bool IsRightDb(out string ErrMsg);
        /// <summary>
        /// 系统往来单位是否存在
        /// </summary>
        bool IsHaveInterunit(string fullname, out string btypeId);
        /// <summary>
        /// 商品是否已同步、商品单价是否相同
        /// </summary>
        bool IsProductSync(List<string> commodity);
        /// <summary>
        /// 获取库存列表
        /// </summary>
        ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId);

        /// <summary>
        /// 获取系统经办人列表
        /// </summary>
        ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId);

        int AddBill(SalesRegisterBillHead head, List<SalesRegisterBillDetail> detail);

        /// <summary>
        /// Returns the department id and also passes back a second id through stypeId.
        /// </summary>
        string GetDepartmentIdByEtypeId(string etypeId, out string stypeId);
        string GetPtypeIdByPname(string fullname);
    }
}
