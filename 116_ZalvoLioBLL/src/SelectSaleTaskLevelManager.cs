/*
 * Business-layer wrapper that reads sales task levels from the data layer and saves them back.
 * Reading turns each row of the returned DataTable into a SaleTaskLevelInfo, and saving forwards
 * the list only when it has items. Both methods pass CrmCustomException through unchanged, and log
 * any other exception before rethrowing it as ProgramException.
 */
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 销售任务级别管理
    /// </summary>
    public class SelectSaleTaskLevelManager : CrmBllBase
    {
        /// <summary>
        /// 获取销售任务级别列表
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售任务类型ID；当传入空值时，默认是选择第一个</param>
        /// <param name="isDeleted">是否包括删除的销售任务级别重设置；false 获取没有删除的销售任务级别；true 所有销售任务类型的级别；null 获取没有删除的销售任务级别（包括第一个默认销售任务类型的级别）不为空时一样显示第一个类型的级别</param>
        /// <returns>返回销售任务级别集合</returns>
        public List<SaleTaskLevelInfo> GetSaleTaskLevelList(string salesTaskStyleTypeID, bool? isDeleted)
        {
            try
            {
                List<SaleTaskLevelInfo> result = new List<SaleTaskLevelInfo>();
                // A null type ID is turned into an empty string before the query, so the data
                // layer never receives null.
                DataTable dt = new SaleTaskLevelManageDAL().SelectSaleTaskLevelList(string.IsNullOrEmpty(salesTaskStyleTypeID) ? string.Empty : salesTaskStyleTypeID, isDeleted);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes one item, in the table's row order.
                    result.Add(new SaleTaskLevelInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The full exception, with its stack trace, is kept only in the log; the new
                // exception carries just the message.
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 保存销售任务级别
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售任务类型ID</param>
        /// <param name="lst">销售任务级别集合</param>
        public void Save(string salesTaskStyleTypeID, List<SaleTaskLevelInfo> lst)
        {
            try
            {
                // An empty list skips the data call entirely. A null list throws here, and that
                // error is logged and wrapped below.
                if (lst.Count > 0)
                {
                    new SaleTaskLevelManageDAL().Update(salesTaskStyleTypeID, lst);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
