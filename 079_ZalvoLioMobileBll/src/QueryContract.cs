/*
 * Looks up contracts linked to a business object for the mobile picker. It passes keywords and the
 * related object's type and type id to ContractManager and returns one page.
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
    /// 业务关联模块查询合同
    /// </summary>
    public class QueryContract : BllBase
    {

        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_CoObjectQueryFilter>>(cmdJson);
            var svr = new ContractManager(this.CurrentUser);
            var rs = svr.GetCoContractList(new ContractSearchFilter { Keywords=cmd.Filter.KeyWords, CoObjectType=cmd.Filter.ObjectA, CoObjectTypeId=cmd.Filter.ObjectATypeID }, cmd.PageIndex, cmd.PageSize);
            var re = new FetchResult { IsSuccess = true, RowCount = rs.TotalCount };
            re.Entities = new List<object>();
            rs.List.ForEach(item =>
            {
                // Besides the common fields, each contract item carries interUnitName, taken from
                // CoInterunit_Name. RowCount is the manager's TotalCount, not the size of this
                // page.
                re.Entities.Add(new
                {
                    typeId = item.TypeID,
                    number = item.SerialNumber,
                    subject = item.Subject,
                    creator = item.CreatorName,
                    createDate = item.CreateDate.Value.ToCommonFormat(),
                    interUnitName = item.CoInterunit_Name
                });
            });
            return re;
        }
        
    }
}
