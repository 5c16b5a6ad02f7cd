/*
 * Exposes web methods for a client. ExcuteBll no longer runs any logic and answers every call with
 * a fixed failure result. That result is returned as plain JSON only for the login-init module
 * name, and is passed through GzipHelper.Compress otherwise. UploadFile receives a file in pieces,
 * each request writing its bytes at its own offset into one file under the upload directory, and
 * returns the file path once the last piece arrives. The remaining methods return site paths or
 * product details chosen by a flag.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Web;
using System.Web.Services;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using Newtonsoft.Json;


namespace LorneDor.Web.Service
{
    /// <summary>
    /// DataServiceJson 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class DataServiceJson : System.Web.Services.WebService
    {
        /// <summary>
        /// ExcuteBll compares bllName against this simple type name, without namespace, so only
        /// that exact string gets the uncompressed reply.
        /// </summary>
        private static readonly String LoginBeforeInit_NAME = typeof(LoginBeforeInit).Name;

        /// <summary>
        /// 执行服务端逻辑
        /// </summary>
        /// <param name="bllName">逻辑模块名称</param>
        /// <param name="cmdJson">逻辑与操作方法名称 和 参数</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public String ExcuteBll(String bllName, String cmdJson)
        {
            #region 9.7版本后暂时把该接口全部关闭
            var result = JsonConvert.SerializeObject(new ZalvoLio.Mobile.Map.FetchResult() { IsSuccess = false, Msg = "从97版本号后，手机APP接口暂时关闭，请使用微信企业号端！" }, new Newtonsoft.Json.JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            if (bllName == LoginBeforeInit_NAME) return result;
            return GzipHelper.Compress(result);
            #endregion
        }


        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="request">文件信息</param>
        /// <returns>上传结果</returns>
        [WebMethod]
        public Serverinfo UploadFile(ResponseFile request)
        {
            try
            {
                string strBasePath;
                string uploadDir = AnnexManager.createUploadFileDir(true, out strBasePath);
                // The stored name is the caller's Key plus only the extension of FileName, so
                // every piece of one upload resolves to the same path.
                String filePath = Path.Combine(uploadDir, request.Key + Path.GetExtension(request.FileName));
                // A Key containing separators or .. could resolve outside uploadDir, so such
                // requests are rejected and reach the catch as ErrCode 1.
                if (!IsInsideFolder(uploadDir, filePath))
                {
                    throw new ArgumentException("Invalid file key.");
                }

                // The file is opened or created with capacity request.Length, and each piece
                // writes DataLen bytes starting at Offset within that size.
                using (var mf = MemoryMappedFile.CreateFromFile(filePath, FileMode.OpenOrCreate, request.Key, request.Length))
                {
                    var vStream = mf.CreateViewStream(request.Offset, request.DataLen);
                    vStream.Write(request.Data, 0, request.DataLen);
                    vStream.Flush();
                    vStream.Close();
                }

                // Only the final piece returns the saved path in ErrMsg, while earlier pieces get
                // an empty ErrMsg.
                if (request.isLast)
                {
                    return new Serverinfo
                    {
                        ErrCode = 0,
                        ErrMsg = filePath
                    };
                }
                else
                {
                    return new Serverinfo()
                    {
                        ErrCode = 0,
                        ErrMsg = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                return new Serverinfo
                {
                    ErrCode = 1,
                    ErrMsg = ex.Message
                };
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     获取CRM站点路径： 0：返回网站物理目录  非0：返回动态编译目录
        /// </summary>
        /// <param name="Flag"></param>
        /// <returns></returns>
        [WebMethod]
        public String GetCRMDirectory(int Flag)
        {
            if (Flag == 0)
            {
                return HttpContext.Current.Server.MapPath("~");
            }
            return AppDomain.CurrentDomain.DynamicDirectory;
        }

        /// <summary>
        ///     获取crm信息
        ///     0：CRM主标题  非0: CRM版本号
        /// </summary>
        /// <param name="Flag"></param>
        /// <returns></returns>
        [WebMethod]
        public String GetCrmInfo(int Flag)
        {
            if (Flag == 0)
            {
                return Configuration.Instance.ProductName;
            }
            return ZalvoLio.PubBusiness.CommonBusiness.UtilityManager.GetProductVer();
        }

    }
}
