/*
 * Wraps WeChat's media and material HTTP endpoints as static methods: temporary upload and
 * download, permanent upload, news material add and update, image upload for news bodies,
 * deletion, counting and listing. Each call fills the access token into an endpoint URL and sends
 * one of three things: a multipart file upload, a GET, or a POST of UTF-8 JSON serialized with
 * null properties left out. The JSON reply is then deserialized. Some methods test the reply with
 * WeiXinErrResult.isErrResult and throw an Exception carrying only errmsg. The others return the
 * deserialized object as is, so their callers must inspect it for an error. No state is kept
 * between calls.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinFWH.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

using H = ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信多媒体管理器
    /// </summary>
    public class WeiXinMaterialManager
    {
        #region 临时素材获取
        #region 临时素材上传
        /// <summary>
        /// {0} is the access token and {1} is the media type. An enum passed to string.Format is
        /// written by its ToString form, so the member's name becomes the type value.
        /// </summary>
        private const string TemporaryFileUploadUrl = @"https://api.weixin.qq.com/cgi-bin/media/upload?access_token={0}&type={1}";
        /// <summary>
        /// 新增临时素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="filetype"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static WeiXinUploadTemporaryFileResult UploadTemporaryFile(string accesstoken, WeiXinMaterialType filetype, HttpUploadingFile file)
        {
            // Unlike the permanent and news-image uploads, this method does not set
            // file.FieldName, so the caller's value is sent.
            var rmsg = H.HttpUtil.HttpUploadFile(string.Format(TemporaryFileUploadUrl, accesstoken, filetype), file);

            // Error replies are detected before the typed deserialization. The thrown Exception
            // keeps only errmsg and drops any error code.
            if (WeiXinErrResult.isErrResult(rmsg))
            {
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
            }

            return JsonConvert.DeserializeObject<WeiXinUploadTemporaryFileResult>(rmsg);
        }
        #endregion
        #region 临时素材下载
        private const string DownLoadTemporaryFile = @"https://api.weixin.qq.com/cgi-bin/media/get?access_token={0}&media_id={1}";
        /// <summary>
        /// 下载临时素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="mediaid"></param>
        /// <param name="filePath"></param>
        /// <param name="FileName"></param>
        public static void DownTemporaryMaterial(string accesstoken, string mediaid, string filePath, out string FileName)
        {
            // The file is saved under filePath and its name comes back through FileName. The reply
            // is not checked for a WeChat error here.
            H.HttpUtil.HttpDownFile(string.Format(DownLoadTemporaryFile, accesstoken, mediaid), filePath, out FileName, true);
        }
        #endregion
        #endregion
        #region 永久素材管理
        #region 上传永久素材
        private const string FileUploadUrl = @"https://api.weixin.qq.com/cgi-bin/material/add_material?access_token={0}";
        /// <summary>
        /// 新增其他永久素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static WeiXinUploadMaterialErrResult UploadForeverMedia(string accesstoken, HttpUploadingFile file)
        {
            // This overwrites whatever FieldName the caller set on the passed object, and the
            // change stays on that object after the call.
            file.FieldName = "media";
            var rmsg = H.HttpUtil.HttpUploadFile(string.Format(FileUploadUrl, accesstoken), file);

            // There is no isErrResult check. A failure shows up as fields of the returned
            // WeiXinUploadMaterialErrResult, not as an exception.
            return JsonConvert.DeserializeObject<WeiXinUploadMaterialErrResult>(rmsg);
        }
        #endregion

        #region 上传图文消息素材
        private const string conAddNewsMaterial = @"https://api.weixin.qq.com/cgi-bin/material/add_news?access_token={0}";
        /// <summary>
        /// 上传图文消息素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static String AddNewsMaterial(string accesstoken, WeiXinNewsMaterial data)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            // With NullValueHandling.Ignore, properties left null on the data object are omitted
            // from the JSON instead of being sent as null.
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                // The stream is rewound after writing; without this its position sits at the end
                // and a reader starting from the current position would see an empty body.
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conAddNewsMaterial, accesstoken), post);
                if (WeiXinErrResult.isErrResult(rmsg))
                {
                    throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
                }
                // Only media_id is returned; the rest of the success reply is discarded.
                return JsonConvert.DeserializeObject<WeiXinUploadMaterialErrResult>(rmsg).media_id;
            }
        }
        #endregion

        #region 上传图文消息内的图片获取URL
        private const string conUploadNewsMaterialImg = @"https://api.weixin.qq.com/cgi-bin/media/uploadimg?access_token={0}";
        /// <summary>
        /// 上传图文消息内的图片获取URL
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static WeiXinUploadNewsImgResult UploadNewsMaterialImg(string accesstoken, HttpUploadingFile file)
        {
            // Forces the multipart field name to "media" on the caller's object, as in
            // UploadForeverMedia.
            file.FieldName = "media";
            string rmsg = H.HttpUtil.HttpUploadFile(string.Format(conUploadNewsMaterialImg, accesstoken), file);
            if (WeiXinErrResult.isErrResult(rmsg))
            {
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
            }
            return JsonConvert.DeserializeObject<WeiXinUploadNewsImgResult>(rmsg);
        }
        #endregion

        #region 修改永久图文素材
        private const string conUpdateNewsMaterial = @"https://api.weixin.qq.com/cgi-bin/material/update_news?access_token={0}";
        /// <summary>
        /// 修改永久图文素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="mediaid"></param>
        /// <param name="index"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static WeiXinErrResult UpdateNewsMaterial(string accesstoken, string mediaid, int index, WeiXinNewsMaterialItem data)
        {
            // The anonymous object's property names become the JSON keys media_id, index and
            // articles. Here articles carries a single WeiXinNewsMaterialItem, the entry chosen by
            // index.
            var obj = new
            {
                media_id = mediaid,
                index = index,
                articles = data
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(obj, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conUpdateNewsMaterial, accesstoken), post);
                // No error check: the caller reads the outcome from the returned WeiXinErrResult.
                return JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
            }
        }
        #endregion

        #region 获取永久素材
        private const string conGetMaterial = @"https://api.weixin.qq.com/cgi-bin/material/get_material?access_token={0}";
        #endregion

        #region 删除永久素材
        private const string conDelMaterial = @"https://api.weixin.qq.com/cgi-bin/material/del_material?access_token={0}";
        /// <summary>
        /// 删除永久素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="mediaid"></param>
        /// <returns></returns>
        public static WeiXinErrResult DelMaterial(string accesstoken, string mediaid)
        {
            // Produces a body like {"media_id":"abc"}; a null mediaid is dropped by the Ignore
            // setting, leaving {}.
            var obj = new
            {
                media_id = mediaid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(obj, setting);
            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conDelMaterial, accesstoken), post);
                // Returned without isErrResult, so a failed delete is reported only through the
                // result object.
                return JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
            }
        }
        #endregion

        #region 获取微信素材总数
        private const string conGetMaterialSummaryUrl = @"https://api.weixin.qq.com/cgi-bin/material/get_materialcount?access_token={0}";
        /// <summary>
        /// 获取微信素材总数
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <returns></returns>
        public static WeiXinGetMaterialSummaryErrResult GetMaterialSummary(string accesstoken)
        {
            // A plain GET whose only parameter is the token in the URL.
            string rmsg = H.HttpUtil.HttpGet(string.Format(conGetMaterialSummaryUrl, accesstoken));

            // Errors throw here, so a returned summary is always a non-error reply.
            if (WeiXinErrResult.isErrResult(rmsg))
            {
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
            }
            return JsonConvert.DeserializeObject<WeiXinGetMaterialSummaryErrResult>(rmsg);
        }
        #endregion

        #region 获取微信素材列表

        private const string conGetMaterialListUrl = @"https://api.weixin.qq.com/cgi-bin/material/batchget_material?access_token={0}";
        /// <summary>
        /// 获取微信素材列表
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static T GetMaterialList<T>(string accesstoken, WeiXinGetMaterialListFilter filter) where T : WeiXinGetMaterialListBaseResult
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(filter, setting);
            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conGetMaterialListUrl, accesstoken), post);
                // The reply is deserialized straight into T with no error check, so an error reply
                // yields a T whose list fields are unset.
                return JsonConvert.DeserializeObject<T>(rmsg);
            }
        }
        #endregion
        #endregion
    }
}
