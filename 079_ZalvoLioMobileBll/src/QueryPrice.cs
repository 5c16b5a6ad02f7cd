/*
 * Finds quotations linked to a business object for the mobile picker. The command's keywords and
 * related object type and type id fill a PriceMineFilter, and PriceManager returns one page with a
 * total. Each item is projected to type id, serial number, subject, creator, formatted creation
 * date and interunit name.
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
    /// 业务关联模块查询报价
    /// </summary>
    public class QueryPrice : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
           
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new PriceManager(this.CurrentUser);
            var filter = new PriceMineFilter();
           
            // The keyword property on this filter is ChvKeywords, as in the activity query, rather
            // than the Keywords used by the contract and fee filters.
            filter.ChvKeywords = cmd.Filter.KeyWords;
            filter.CoObjectType = cmd.Filter.ObjectA;
            filter.CoObjectTypeId = cmd.Filter.ObjectATypeID;        
            var rs = svr.GetCoPriceList(filter, cmd.PageIndex, cmd.PageSize);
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
                    createDate = item.CreateDate.Value.ToCommonFormat(),
                    interUnitName= item.InterunitName
                });
            });
            return re;
        }
    }
}
