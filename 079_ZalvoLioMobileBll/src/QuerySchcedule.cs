/*
 * Returns one page of schedules linked to a given object. The mobile filter's keywords and object
 * fields go into a ScheduleFilter, and ScheduleManager returns the page with its total count. Each
 * item is reduced to its id, subject, creator and formatted dates.
 */
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Bll
{
	public class QuerySchcedule : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
			// The request's ObjectA fields are passed as the schedule filter's ObjectB fields.
			ListAndTotalCount<ScheduleBaseInfo> schedule =  new ScheduleManager(base.CurrentUser).GetCoScheduleList(new ScheduleFilter() { 
				Keywords = cmd.Filter.KeyWords, 
				ObjectB = cmd.Filter.ObjectA, 
				ObjectBTypeID = cmd.Filter.ObjectATypeID 
			}, cmd.PageIndex, cmd.PageSize);


            var re = new FetchResult()
            {
                IsSuccess = true,
                RowCount = schedule.TotalCount
            };
            re.Entities = new List<object>();
            schedule.List.ForEach(item => {
                // The dates are read with .Value, so each item needs begin, end and create dates
                // set before ToCommonFormat formats them.
                re.Entities.Add(new
                {
                    item.TypeID,
                    item.Subject,
                    BeginDate = item.BeginDate.Value.ToCommonFormat(),
                    EndDate = item.EndDate.Value.ToCommonFormat(),
                    item.CreatorName,
                    CreateDate = item.CreateDate.Value.ToCommonFormat()
                });
            });
            return re;
        }
    }
}
