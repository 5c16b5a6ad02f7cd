/*
 * Fetches the result of a batch job with a GET carrying the access token and job id in the URL.
 * The reply is deserialized into WeiXinAsyncTaskResultErrResult<T>, where T is the per-item result
 * type the caller expects, constrained to WeiXinErrResult.
 */
using ZalvoLio.Frame.Http;
using Newtonsoft.Json;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信异步任务（批量邀请）
    /// </summary>
    public class WeiXinAsyncTaskQueryManager<T>
        where T : WeiXinErrResult
    {
        private const string AsyncTaskQueryUrl = "https://qyapi.weixin.qq.com/cgi-bin/batch/getresult?access_token={0}&jobid={1}";

        public static WeiXinAsyncTaskResultErrResult<T> QueryAsyncTaskResult(string accesstoken, string jobid)
        {
            var jsonstr = HttpUtil.HttpGet(string.Format(AsyncTaskQueryUrl, accesstoken, jobid), null);
            return JsonConvert.DeserializeObject<WeiXinAsyncTaskResultErrResult<T>>(jsonstr);
        }
    }
}
