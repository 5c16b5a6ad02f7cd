/*
 * Saves a file sent as Base64 text and describes it back to the caller. The text is decoded to
 * bytes, wrapped in a MemoryStream and written by AnnexManager.SaveFileStreamToDisk, which returns
 * the stored path. The reply is an AnnexInfo with the file name, lowercase extension, decoded byte
 * count, that path and the upload time, and any exception becomes a failed result.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.Collections.Generic;
using System.IO;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 附件上传。
    /// </summary>
    public class AnnexUpLoadFormString : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                //解析输入参数
                var jsonCmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);


                //获取参数
                string fileContent = jsonCmd.Parameters["fileContent"] as string;//fileContent是经过BASE64加居处理过的文本
                string fileName = jsonCmd.Parameters["fileName"] as string;
                string isTemp = jsonCmd.Parameters["isTemp"] as string;

                string imgCompressWidth = string.Empty;//压缩图片宽
                string imgCompressHeight = string.Empty;//压缩图片高

                // Compression sizes are taken only when the key exists with a non-blank value.
                if (jsonCmd.Parameters.ContainsKey("imgCompressWidth") && !string.IsNullOrWhiteSpace(jsonCmd.Parameters["imgCompressWidth"].ToString()))
                {
                    imgCompressWidth = jsonCmd.Parameters["imgCompressWidth"] as string;
                }

                if (jsonCmd.Parameters.ContainsKey("imgCompressHeight") && !string.IsNullOrWhiteSpace(jsonCmd.Parameters["imgCompressHeight"].ToString()))
                {
                    imgCompressHeight = jsonCmd.Parameters["imgCompressHeight"] as string;
                }

                // Decoding happens before anything is saved, so null or malformed Base64 throws
                // here and the outer catch returns its message. A four-character block ending in
                // one "=" decodes to two bytes.
                byte[] fileBytes = Convert.FromBase64String(fileContent);//将json上传过来的字符串转成byte[]

                // Only "0" maps to false; null, empty, "1" and any other text become "true" for
                // Convert.ToBoolean.
                if (string.IsNullOrEmpty(isTemp))
                {
                    isTemp = "true";
                }
                else if ("1".Equals(isTemp))//1移动端
                {
                    isTemp = "true";
                }
                else if ("0".Equals(isTemp))//0PC端
                {
                    isTemp = "false";
                }
                else {
                    isTemp = "true";
                }

                int tempWidth = 0;//压缩图片宽
                int tempHeight = 0;//压缩图片高

                MemoryStream ms = new MemoryStream(fileBytes);



                 //将见文件流存储到附件中
                string imgPath = string.Empty;
                // Sizes that fail int.TryParse are passed as 0: "640" becomes 640, and the empty
                // default becomes 0.
                imgPath = AnnexManager.SaveFileStreamToDisk(fileName,
                                                            ms,
                                                            Convert.ToBoolean(isTemp),
                                                            int.TryParse(imgCompressWidth, out  tempWidth) ? tempWidth : 0,
                                                            int.TryParse(imgCompressHeight, out  tempHeight) ? tempHeight : 0);

                // The extension is the last non-empty piece after splitting on '.', lowercased, so
                // "a.tar.GZ" gives ".gz". A name made only of dots yields no pieces, and the index
                // throws.
                var split = fileName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var ext = split[split.Length - 1].ToLower();
                // FileSize counts the decoded bytes, not the Base64 characters.
                return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "上传成功。",
                            Entities = new List<object>()
                                                {
                                                    new AnnexInfo(){FileName=fileName,ExtName="."+ext,FileSize=fileBytes.Length,TempPath = imgPath,UploadTime=Convert.ToDateTime(DateTime.Now.ToCommonFormat())}
                                                }
                        };
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }


    }
}
