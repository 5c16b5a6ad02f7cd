/*
 * Saves a unit's address data through InterunitManager.UpdateInterunitAddress, taking only the
 * first entity from the command and reporting either success or the exception message.
 */
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 更新单位经纬度信息。
    /// </summary>
    public class UpdateInterunitAddress : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight<InterunitBaseInfo>>(cmdJson);
                // Extra entities are ignored and an empty list returns a failure. A null Entities
                // makes FirstOrDefault throw, and the catch reports it.
                InterunitBaseInfo interunit = cmd.Entities.FirstOrDefault();
                if (interunit == null)
                {
                    return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
                }

                var im = new InterunitManager(CurrentUser);
                im.UpdateInterunitAddress(interunit);
                return new FetchResult() { IsSuccess = true, Msg = "更新客户地址成功。" };

            }
            catch (Exception e)
            {
                return new FetchResult() { IsSuccess = false, Msg = e.Message };
            }
        }
    }
}
