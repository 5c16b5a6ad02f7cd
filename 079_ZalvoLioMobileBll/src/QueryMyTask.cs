/*
 * Returns one page of the user's tasks linked to a business object, built from the keywords and
 * the related object type and type id in the command.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 业务关联模块查询我的任务
    /// </summary>
    public class QueryMyTask : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new MyTaskManager(this.CurrentUser);
            var rs = svr.GetCoMyTaskList(new MyTaskFilter { Keywords=cmd.Filter.KeyWords,ObjectA=cmd.Filter.ObjectA,ObjectATypeId=cmd.Filter.ObjectATypeID }, cmd.PageIndex, cmd.PageSize);
            // Unlike the other queries here, the task items are passed through unchanged, cast to
            // object by ToList, with TotalCount as RowCount.
            var re = new FetchResult { IsSuccess = true, Entities = rs.List.ToList<object>(), RowCount = rs.TotalCount };
            return re;
        }       
    }
}
