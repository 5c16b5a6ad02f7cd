using System;
using System.Collections.Generic;
using ZalvoLio.ERP.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Totals read from the accounting database for one partner or a set of salespeople over a date
    /// range.
    /// </summary>
    public interface IErpDataFinancial
    {
        /// <summary>
        /// 往来单位应收、应付查询
        /// </summary>
        /// <param name="name"> 往来单位名称</param>
        /// <returns></returns>
        ERPInterunitYsYfInfo QueyrInterunitArAp(string name);

        /// <summary>
        /// 往来单位付款收款统计
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other">预留参数</param>
        /// <returns></returns>
        PayGatheringTotalInfo QueryInterunitPayGathering(string name, DateTime startdate, DateTime enddate, params object[] other);

        /// <summary>
        /// 销售人员付款收款统计
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other">预留参数</param>
        /// <returns></returns>
        List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] name, DateTime startdate, DateTime enddate, params object[] other);

        /// <summary>
        /// 往来单位销售统计
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other">预留参数</param>
        /// <returns></returns>
        SaleInfo QueryInerunitSaleInfo(string name, DateTime startdate, DateTime enddate, params object[] other);
        /// <summary>
        /// 销售人员销售统计
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other">预留参数</param>
        /// <returns></returns>
        List<SaleInfo> QueryEmployeeSaleInfo(string[] name, DateTime startdate, DateTime enddate, params object[] other);
    }
}
