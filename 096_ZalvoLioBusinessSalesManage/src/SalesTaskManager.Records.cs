/*
 * Reading side of the sales-task manager for progress records and targets. Each reader calls the
 * DAL and turns rows into info objects, and InitSalesTarget fills defaults on a target before it
 * is stored. Targets and their adjustments share SelectSalesTargetByTypeId and ToTargetList and
 * differ only in the isLog flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售任务：进展记录与销售目标的读取
    /// </summary>
    public partial class SalesTaskManager
    {
        /// <summary>
        /// 一条跟单进展记录；不存在时为 null
        /// </summary>
        public SalesTaskRecordInfo GetSalesTaskRecordInfo(int id)
        {
            DataTable dt = DAL.SelectSalesRecord(id);
            // Only the first row is used; a null table or a table with no rows gives null.
            return dt != null && dt.Rows.Count > 0 ? new SalesTaskRecordInfo(dt.Rows[0]) : null;
        }

        /// <summary>
        /// 一条跟单进展记录；不存在时为 null
        /// </summary>
        public SalesTaskRecordInfo GetSalesTaskRecord(int id)
        {
            // Same result as GetSalesTaskRecordInfo under a second name.
            return GetSalesTaskRecordInfo(id);
        }

        /// <summary>
        /// 跟单在某类型下的进展记录
        /// </summary>
        public List<SalesTaskRecordInfo> GetSalesTaskRecord(string salesTaskTypeId, string styleTypeId)
        {
            List<SalesTaskRecordInfo> list = new List<SalesTaskRecordInfo>();
            // The query drops records whose status has no row for the given style and lists the
            // rest newest id first.
            foreach (DataRow dr in DAL.SelectSalesTaskRecordList(salesTaskTypeId, styleTypeId).Rows)
            {
                list.Add(new SalesTaskRecordInfo(dr));
            }
            return list;
        }

        /// <summary>
        /// 目标（父行在前，其后各期子行）
        /// </summary>
        public List<SalesTargetInfo> GetSalesTargetDetail(string typeId)
        {
            return ToTargetList(DAL.SelectSalesTargetByTypeId(typeId, false));
        }

        /// <summary>
        /// 目标调整（父行在前，其后各期子行）
        /// </summary>
        public List<SalesTargetInfo> GetSalesTargetAdjustDetail(string typeId)
        {
            return ToTargetList(DAL.SelectSalesTargetByTypeId(typeId, true));
        }

        private static List<SalesTargetInfo> ToTargetList(DataTable dt)
        {
            List<SalesTargetInfo> list = new List<SalesTargetInfo>();
            // Rows keep the query's id order.
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(new SalesTargetInfo(dr));
            }
            return list;
        }

        /// <summary>
        /// 保存前补齐目标的创建人、创建时间、目标人与主题
        /// </summary>
        private void InitSalesTarget(SalesTargetInfo item)
        {
            // The creator is filled first so that an empty UseTypeID can fall back to it; when
            // both are empty, both become the current user's TypeID.
            if (string.IsNullOrEmpty(item.CreatorTypeID))
            {
                item.CreatorTypeID = CurrentUserInfo.TypeID;
            }
            if (string.IsNullOrEmpty(item.UseTypeID))
            {
                item.UseTypeID = item.CreatorTypeID;
            }
            // Only a null CreateDate or Subject is replaced; an empty Subject is kept.
            item.CreateDate = item.CreateDate ?? DateTime.Now;
            item.Subject = item.Subject ?? string.Empty;
        }
    }
}
