/*
 * Read-side queries for services: a single service, paged lists, assistors and processing records.
 * Each query calls the DAL and maps DataRows into ServiceInfo or ServiceProcessInfo objects. Error
 * handling is shared through Guard, which lets CRM custom exceptions through and logs and wraps
 * every other exception. GetServiceDetails repeats that pattern inline so its own not-found
 * BusinessException passes through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManager
    {
        /// <summary>
        /// 取得服务详细信息（工单不存在时抛出 SERVICE_ISNOTEXIST）
        /// </summary>
        public ServiceInfo GetServiceDetails(string typeId)
        {
            try
            {
                DataTable dt = DAL.SelectServiceDetails(typeId);
                // Only the first row is used. A null or empty table falls through to the not-found
                // exception.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new ServiceInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.ServiceManage.SERVICE_ISNOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 加载服务列表（当前用户可见的服务）
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceList(ServiceFilter filter, int pageIndex, int pageSize)
        {
            return Guard(() =>
            {
                int count;
                // The total arrives as an out value separate from the page rows, and the last
                // argument is passed as 0.
                DataTable dt = DAL.SelectServiceList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out count, 0);
                return new ListAndTotalCount<ServiceInfo> { TotalCount = count, List = ToServiceList(dt) };
            });
        }

        /// <summary>
        /// 我处理的（isAttention 0）或我关注的（1）服务（移动端列表）
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetTreatOrAllExcutorList(ServiceFilter filter, int isAttention, int pageIndex, int pageSize)
        {
            return Guard(() =>
            {
                DataTable dt = DAL.SelectTreatOrAllExcutor(filter, CurrentUserInfo.TypeID, isAttention, pageIndex, pageSize);
                // The total is read from a RecordCount column on the first row when present; for
                // example, a 10-row page with RecordCount 57 reports 57. Without that column it
                // falls back to this page's row count.
                int count = dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : dt.Rows.Count;
                return new ListAndTotalCount<ServiceInfo> { TotalCount = count, List = ToServiceList(dt) };
            });
        }

        /// <summary>
        /// 取得服务相关参与人信息
        /// </summary>
        public DataTable GetServiceAssistor(string serviceTypeId)
        {
            // The raw table is returned, and ServiceProcessAdd reads its TypeId column to find
            // assistors.
            return Guard(() => DAL.SelectServiceAssistor(serviceTypeId));
        }

        /// <summary>
        /// 服务的处理过程
        /// </summary>
        public List<ServiceProcessInfo> GetServiceProcessList(string serviceTypeId)
        {
            return Guard(() =>
            {
                List<ServiceProcessInfo> list = new List<ServiceProcessInfo>();
                foreach (DataRow dr in DAL.SelectServiceProcessList(serviceTypeId).Rows)
                {
                    list.Add(new ServiceProcessInfo(dr));
                }
                return list;
            });
        }

        /// <summary>
        /// dt must not be null, since its Rows are enumerated directly.
        /// </summary>
        private static List<ServiceInfo> ToServiceList(DataTable dt)
        {
            List<ServiceInfo> list = new List<ServiceInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(new ServiceInfo(dr));
            }
            return list;
        }

        // 业务异常原样抛出，其他异常记日志后转为 ProgramException
        private T Guard<T>(Func<T> work)
        {
            try
            {
                // The work runs inside the try, so exceptions from both the DAL call and the row
                // mapping are handled here.
                return work();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Other exceptions are logged with their full text, and only the message goes into
                // the ProgramException, code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
