using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.IErpDataChange
{
    /// <summary>
    /// 销售登记导出到财务/进销存账套（A8、HH2、RENMETRA、V3）：检查账套数据库，查往来单位、商品、库存、经办人，
    /// 写单据表头、明细和单号种子。每个账套一个实现。
    /// </summary>
    public interface IExportData
    {
        /// <summary>
        /// 数据库是否正确
        /// </summary>
        bool IsRightDb(out string errMsg);
        /// <summary>
        /// 系统往来单位是否存在
        /// </summary>
        bool IsHaveInterunit(string fullname, out string btypeId);
        /// <summary>
        /// 获取库存列表
        /// </summary>
        ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId);
        /// <summary>
        /// 获取系统经办人列表
        /// </summary>
        ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId);
        /// <summary>
        /// 取经办人的新单据编号
        /// </summary>
        string GetBillCode(string etypeId);
        /// <summary>
        /// 写单据表头，返回单据ID
        /// </summary>
        int AddBillHead(SalesRegisterBillHead bill);
        /// <summary>
        /// 更新单据编号种子
        /// </summary>
        void UpdateSeed(SalesRegisterBillHead bill);
        /// <summary>
        /// 写单据明细
        /// </summary>
        void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string etypeId = "");
        /// <summary>
        /// 商品是否已同步
        /// </summary>
        bool IsProductSync(List<string> commodity);
        /// <summary>
        /// 职员所在部门，stypeId 返回分支机构
        /// </summary>
        string GetDepartmentIdByEtypeId(string etypeId, out string stypeId);
        /// <summary>
        /// 按商品全名取商品ID
        /// </summary>
        string GetPtypeIdByPname(string fullname);
    }
}
