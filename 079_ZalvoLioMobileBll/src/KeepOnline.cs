/*
 * Refreshes the caller's last-connect time, keyed by the token's Uhash, and reports any exception
 * as a failed result with its message.
 */
using System;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using System.Data.SqlClient;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
   public class KeepOnline:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            FetchResult fr = new FetchResult
            {
                IsSuccess = true
            };
            try
            {
                CmdLight cmdLight = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // The server clock is used, not a client time; a missing Token throws
                // NullReferenceException, which the catch turns into IsSuccess false.
                OnlineUserManager.Instance.UpdateLastConnectTimeOfCurrentUser(cmdLight.Token.Uhash, DateTime.Now);
            }
            catch (Exception ex)
            {
                fr.IsSuccess = false;
                fr.Msg = ex.Message;
            }


            return fr;
        }
    }
}
