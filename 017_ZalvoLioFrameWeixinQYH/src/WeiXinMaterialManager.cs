/*
 * Uploads and downloads temporary media through the corp API, putting the access token and the
 * media type or media ID into the query string.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;
using Newtonsoft.Json;
using System;

using H = ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业号临时素材：上传与下载（与服务号 ZalvoLio.Frame.WeixinFWH.WeiXinMaterialManager 的做法相同，接口为企业号的 media/upload、media/get）
    /// </summary>
    public class WeiXinMaterialManager
    {
        private const string TemporaryFileUploadUrl = @"https://qyapi.weixin.qq.com/cgi-bin/media/upload?access_token={0}&type={1}";

        private const string DownLoadTemporaryFile = @"https://qyapi.weixin.qq.com/cgi-bin/media/get?access_token={0}&media_id={1}";

        /// <summary>
        /// 上传临时素材；平台返回错误时抛出异常（消息为平台的 errmsg）
        /// </summary>
        public static WeiXinUploadTemporaryFileResult UploadTemporaryFile(string accesstoken, WeiXinMaterialType filetype, HttpUploadingFile file)
        {
            // filetype is formatted into the URL as its enum member name.
            var rmsg = H.HttpUtil.HttpUploadFile(string.Format(TemporaryFileUploadUrl, accesstoken, filetype), file);

            // An error reply becomes an exception carrying the platform's errmsg; otherwise the
            // same text is read as the upload result.
            if (WeiXinErrResult.isErrResult(rmsg))
            {
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
            }

            return JsonConvert.DeserializeObject<WeiXinUploadTemporaryFileResult>(rmsg);
        }

        /// <summary>
        /// 下载临时素材到 filePath，FileName 为服务器给出的文件名
        /// </summary>
        public static void DownTemporaryMaterial(string accesstoken, string mediaid, string filePath, out string FileName)
        {
            // The file is written to filePath, and FileName comes back from HttpDownFile.
            H.HttpUtil.HttpDownFile(string.Format(DownLoadTemporaryFile, accesstoken, mediaid), filePath, out FileName, true);
        }
    }
}
