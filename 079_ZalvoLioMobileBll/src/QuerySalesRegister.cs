/*
 * Pages through sales register entries linked to a business object. It passes keywords and the
 * related object type and type id to SalesRegisterManager in an ExchangeLogListFilter.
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
    public class QuerySalesRegister : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new SalesRegisterManager(this.CurrentUser);
            var rs = svr.GetCoList(new ExchangeLogListFilter { Keywords = cmd.Filter.KeyWords,ObjectA=cmd.Filter.ObjectA,ObjectATypeID=cmd.Filter.ObjectATypeID }, cmd.PageIndex, cmd.PageSize);
            var re = new FetchResult { IsSuccess = true, RowCount = rs.TotalCount };
            re.Entities = new List<object>();
            rs.List.ForEach(item =>
            {
                // Items carry no serial number, and the buyer is exposed as interUnitName. A
                // missing Sum is sent as 0, so a null Sum and a Sum of 0 look the same to the
                // client.
                re.Entities.Add(new
                {
                    typeId = item.TypeID,
                    subject = item.Subject,
                    creator = item.Creator,
                    createDate = item.CreateDate.Value.ToCommonFormat(),
                    interUnitName = item.Buyer,
                    sum = item.Sum.HasValue ? item.Sum.Value : 0
                });
            });
            return re;
        }
    }
}
