/*
 * Lists contacts for the mobile client. It reads an optional keyword and the paging values from
 * the command and passes them with the current user to UtilityManager.SelectLinkMan, returning
 * that result as is; exceptions become an unsuccessful result carrying the message.
 */
using System;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.CoObject;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取联系人
    /// </summary>
    public class GetLinkManInfo : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson">参数</param>
        /// <returns>结果</returns>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                var keyWords = string.Empty;
                // A missing, blank or whitespace keyword leaves the empty string; a present null
                // value makes ToString throw, which the catch reports.
                if (cmd.Parameters.ContainsKey("keyWords") && !string.IsNullOrWhiteSpace(cmd.Parameters["keyWords"].ToString()))
                {
                    keyWords = cmd.Parameters["keyWords"] as string;
                }
                return UtilityManager.SelectLinkMan(CurrentUser, keyWords, cmd.PageIndex, cmd.PageSize);
            }
            catch (Exception ex)
            {
                return new FetchResult
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
        }
    }
    
}
