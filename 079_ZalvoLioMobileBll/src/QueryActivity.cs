/*
 * Serves the related-object picker for activity records. The command's keywords and the related
 * object's type and type id are copied into an ActivityAllFilter, and ActivityManager returns one
 * page. Each item is reduced to type id, serial number, subject, creator and formatted creation
 * date.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 业务关联模块查询工作记录
    /// </summary>
    public class QueryActivity : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new ActivityManager(this.CurrentUser);
            var filter = new ActivityAllFilter();           
            filter.ChvKeywords = cmd.Filter.KeyWords;
            filter.CoObjectType = cmd.Filter.ObjectA;
            filter.CoObjectTypeId = cmd.Filter.ObjectATypeID;        
            var rs = svr.GetCoActivityList(filter, cmd.PageIndex, cmd.PageSize);
            // RowCount carries the manager's TotalCount so the client can page beyond the items
            // returned here.
            var re = new FetchResult { IsSuccess = true, RowCount = rs.TotalCount };
            re.Entities = new List<object>();
            rs.List.ForEach(item =>
            {
                re.Entities.Add(new
                {
                    typeId = item.TypeID,
                    number = item.SerialNumber,
                    subject = item.Subject,
                    creator = item.CreatorName,
                    createDate = item.CreateDate.Value.ToCommonFormat()
                });
            });
            return re;
        }
    }
}
