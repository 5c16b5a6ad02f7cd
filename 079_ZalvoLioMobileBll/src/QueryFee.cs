/*
 * Pages through fee records linked to a business object for the mobile picker. The query filter
 * goes to FeeManager with an explicit sort, and each fee becomes a small anonymous object with
 * type id, serial number, subject, creator and formatted creation date.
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
    /// 业务关联模块查询回款
    /// </summary>
    public class QueryFee : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new FeeManager(this.CurrentUser);
            // The sort string "CreateDate DESC" puts the newest fees first within the paged
            // result.
            var rs = svr.GetCoFeeList(new FeeSearchFilter { Keywords = cmd.Filter.KeyWords, CoObjectType = cmd.Filter.ObjectA, CoObjectTypeId = cmd.Filter.ObjectATypeID }, cmd.PageIndex, cmd.PageSize, "CreateDate DESC");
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
