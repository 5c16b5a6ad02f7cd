/*
 * Returns one page of sales tasks linked to a business object for the mobile picker. Each item is
 * reduced to type id, subject, creator, formatted creation date and interunit name, and the
 * manager's TotalCount becomes RowCount.
 */
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using Newtonsoft.Json;
using ZalvoLio.Frame.Const;
using ZalvoLio.Business.Flow;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// Declares no members of its own, and QuerySalesTask does not derive from it.
    /// </summary>
    public abstract class GetCoSalesTaskList : BllBase
    {     
       
    }

    public class QuerySalesTask : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new SalesTaskManager(this.CurrentUser);
            var rs = svr.GetCoSalesTaskList(new SalesTaskFilter { Keywords = cmd.Filter.KeyWords, ObjectA = cmd.Filter.ObjectA, ObjectATypeId = cmd.Filter.ObjectATypeID }, cmd.PageIndex, cmd.PageSize);
            var re = new FetchResult { IsSuccess = true, RowCount = rs.TotalCount };
            re.Entities = new List<object>();
            rs.List.ForEach(item =>
            {
                // Sales tasks are sent without a serial number field, unlike most of the other
                // related-object queries.
                re.Entities.Add(new
                {
                    typeId = item.TypeID,
                    subject = item.Subject,
                    creator = item.CreatorName,
                    createDate = item.CreateDate.Value.ToCommonFormat(),
                    interUnitName = item.InterunitName
                });
            });
            return re;
        }
      
    }
}
