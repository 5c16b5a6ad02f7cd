using System;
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
    }
}
