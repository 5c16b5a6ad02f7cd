/*
 * Pages through workflow records linked to a business object. The keywords and related object type
 * and type id go into a CoWorkFlowFilter, and WorkFlowManager.GetWorkFlowSelect returns a page
 * with a total. Each item becomes type id, serial number, subject, creator and creation date.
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
    /// 业务关联模块查询工作流
    /// </summary>
    public class QueryWorkFlow : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {

            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new WorkFlowManager(this.CurrentUser);
            var rs = svr.GetWorkFlowSelect(new CoWorkFlowFilter{ Keywords=cmd.Filter.KeyWords,ObjectA=cmd.Filter.ObjectA,ObjectATypeID=cmd.Filter.ObjectATypeID}, cmd.PageIndex, cmd.PageSize);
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
                    createDate = System.Convert.ToDateTime(item.CreateDate).ToCommonFormat()
                });
            });
            return re;
        }
    }
}
