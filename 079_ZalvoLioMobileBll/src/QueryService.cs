/*
 * Returns one page of services tied to a given object. The keywords and the object type and id
 * from the mobile filter go into a ServiceFilter, and ServiceManager's page is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
	public class QueryService : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
			ListAndTotalCount<ServiceInfo> Services = new ServiceManager(base.CurrentUser).GetCoService(new ServiceFilter()
			{
				Key = cmd.Filter.KeyWords,
				CoObjectType = cmd.Filter.ObjectA,
				CoObjectTypeId = cmd.Filter.ObjectATypeID
			}, cmd.PageIndex, cmd.PageSize);

            return new FetchResult() { 
                IsSuccess = true,
                Entities = Services.List.ToList<object>(),
                RowCount=Services.TotalCount
            };
        }
    }
}
