/*
 * Returns an attachment's metadata together with its file bytes. The annex record is looked up by
 * numeric ID, its stored path is mapped to a physical server path, and the whole file is read into
 * memory. A missing ID, a missing file or any exception produces a failed result with a message
 * instead.
 */
using System;
using System.IO;
using System.Web;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Mobile.Map;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 附件下载。
    /// </summary>
    public class AnnexDownLoad : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var jsonCmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string fileID = jsonCmd.Parameters["id"] as string;
                string urlIsDirectOpen = string.Empty;

                // isDirectOpen is read only when the key is present with a non-blank value;
                // otherwise urlIsDirectOpen stays empty.
                if (jsonCmd.Parameters.ContainsKey("isDirectOpen") && !string.IsNullOrWhiteSpace(jsonCmd.Parameters["isDirectOpen"].ToString()))
                {
                    urlIsDirectOpen = jsonCmd.Parameters["isDirectOpen"] as string;
                }

                // The ID must be numeric: Convert.ToInt32 below throws on text such as "abc", and
                // the outer catch returns that message.
                if (string.IsNullOrWhiteSpace(fileID)) return new FetchResult() { IsSuccess = false, Msg = "请选择要下载的文件。" };
              

                //附件文件信息
                AnnexInfo info = new AnnexManager(this.CurrentUser).GetDetails(Convert.ToInt32(fileID));

                
                // A path stored as "~/docs/a.pdf" is mapped as it is, while "/docs/a.pdf" gets a
                // "~" prefix first, so both resolve under the application root. An empty FilePath
                // makes Substring throw, which the outer catch reports.
                string filePath;

                //文件夹存储时有两种情况：1.以"~"开头的文件存储方式，小飞机内附件存储方式；2.以"/"开头的文件存储方式，小飞机PC端附件存储方式。
                //需要根据不同存储方式分别处理，以区分对待。
                if ("~".Equals(info.FilePath.Substring(0, 1)))
                {
                    filePath = HttpContext.Current.Server.MapPath(info.FilePath);
                }
                else {
                    filePath = HttpContext.Current.Server.MapPath("~" + info.FilePath);
                }


                if (!System.IO.File.Exists(filePath)) //此处是附件不存在的处理！
                {
                    return new FetchResult() { IsSuccess = false, Msg = "文件未找到，可能文件已被删除或移动位置。。" };
                }
                else
                {
                    FileStream fs = null;
                    Byte[] data=new byte[0];
                    try
                    {
                        // The whole file is read in one ReadBytes call sized by the stream length,
                        // and the finally block closes the stream whether reading succeeds or
                        // fails.
                        fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                        BinaryReader br = new BinaryReader(fs);
                        br.BaseStream.Seek(0, SeekOrigin.Begin);
                        data = br.ReadBytes((int)br.BaseStream.Length);

                    }
                    catch (Exception ex)
                    {
                        return new FetchResult() { IsSuccess = false, Msg = ex.Message };
                    }
                    finally
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }

                    // The returned AnnexInfo carries only the listed metadata fields plus the file
                    // bytes; other fields of the looked-up record are not copied.
                    AnnexInfo annexInfo = new AnnexInfo
                    {
                        Id = info.Id,
                        CoObject = info.CoObject,
                        CoObjectTypeID = info.CoObjectTypeID,
                        UploadTime = info.UploadTime,
                        CreatorName = info.CreatorName,
                        CreatorTypeID = info.CreatorTypeID,
                        FileName = info.FileName,
                        FileSize = info.FileSize,
                        FilePath = info.FilePath,
                        BinaryData = data
                    };

                    return new FetchResult()
                    {
                        IsSuccess = true,
                        Entities = new List<object>() { annexInfo }
                    };
                }
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };

            }
        }
    }
}
