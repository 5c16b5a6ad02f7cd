/*
 * Creates a business handler from a type name, attaches the online user named by the JSON
 * command's token, and runs the handler on the raw JSON.
 */
using System;
using Newtonsoft.Json;
namespace ZalvoLio.Mobile.Map
{
    public class BllBuilder
    {
        public FetchResult ExcuteBll(string bllAqName, string cmdJson)
        {
            try
            {
                BllBase bll = Activator.CreateInstance(Type.GetType(bllAqName)) as BllBase;
                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // With no token or no Uhash, the handler runs with CurrentUser left null. A bad
                // type name or bad JSON throws, and the catch turns it into a failed result.
                if (cmd.Token != null && !string.IsNullOrEmpty(cmd.Token.Uhash))
                {
                    bll.CurrentUser = ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance.Get(cmd.Token.Uhash, true);
                    if(bll.CurrentUser==null)
                    {
                        return  new FetchResult(){ IsSuccess=false,Msg="当前用户已掉线。"};
                    }
                }
                return bll.Excute(cmdJson);
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
