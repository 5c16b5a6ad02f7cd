/*
 * Logs a user out of the online-user registry by typeId for a device-specific login style; an
 * empty typeId or any exception yields IsSuccess false with a message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;

namespace ZalvoLio.Mobile.Bll
{
    public class Logout:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var fr = new FetchResult
            {
                IsSuccess = true
            };
            try
            {
                var par = JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters as IDictionary<string, object>;
                string typeId = par["typeId"] as string;
                // deviceType defaults to "1" when absent or blank; "1" maps to Iphone, "3" to
                // WeiXinApp, and any other value keeps LoginStyle's default value.
                var deviceType= "1";
                if (par.ContainsKey("deviceType") && !string.IsNullOrWhiteSpace(par["deviceType"].ToString()))
                {
                    deviceType = par["deviceType"] as string;
                }
                var loginStyle = default(LoginStyle);
                if (deviceType == "1")
                {
                    loginStyle = LoginStyle.Iphone;
                }
                else if (deviceType=="3")
                {
                    loginStyle = LoginStyle.WeiXinApp;
                }

                // A null or empty typeId, including a non-string value that `as` turns into null,
                // skips LoginOut.
                if (string.IsNullOrEmpty(typeId))
                {
                    fr.IsSuccess = false;
                    fr.Msg = "指定用户信息不存在！";
                }
                else
                {
                    OnlineUserManager.Instance.LoginOut(typeId, loginStyle);
                }

                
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
