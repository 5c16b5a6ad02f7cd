/*
 * Returns the objects near a location described by an ObjectAddressInfoFilter, copying each item
 * from LBSManager.NearObject into the result's Entities.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取附近的对象数据。
    /// </summary>
    public class GetNearObject : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // Deserialization runs outside the try, so malformed JSON throws to the caller. A
            // missing Filter returns a failure result without calling LBSManager.
            var cmd = JsonConvert.DeserializeObject<CmdFilter<ObjectAddressInfoFilter>>(cmdJson);
            var filter = cmd.Filter;
            if (filter == null)
            {
                return new FetchResult() { IsSuccess = false, Msg = "条件对象为空" };
            }
            try
            {
                FetchResult re = new FetchResult() { IsSuccess = true };
                re.Entities = new List<object>();

                new PubBusiness.CommonBusiness.LBSManager(CurrentUser)
                    .NearObject(filter).ForEach(item =>
                {
                    // Entities keep the order in which NearObject returns them.
                    re.Entities.Add(item);
                                   
                });

                return re;
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
