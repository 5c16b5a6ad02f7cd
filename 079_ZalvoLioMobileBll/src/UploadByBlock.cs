/*
 * Rebuilds a file that a client uploads as base64 blocks, one block per call. All blocks go into
 * one list in the ASP.NET application cache, which every request shares, so each call works on it
 * under a static lock. When an IsEnd block arrives while the IsBegin block of the same Id is still
 * cached, every block of that Id is decoded, joined and removed. Save then writes the bytes to
 * disk and returns an AnnexInfo for the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.IO;
using Newtonsoft.Json;
using System.Web;

namespace ZalvoLio.Mobile.Bll
{
    public class UploadByBlock : BllBase
    {
        /// <summary>
        /// Cache key for the shared list. That one list holds the blocks of every upload in
        /// progress, told apart by FileBlock.Id.
        /// </summary>
        private const string key = "UploadFileCache";
        private static readonly object syncRoot = new object();
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight<FileBlock>>(cmdJson);
                if (cmd != null && cmd.Entities != null && cmd.Entities.Count > 0)
                {
                    var block = cmd.Entities.First();
                    lock (syncRoot)
                    {
                        var blocks = HttpContext.Current.Cache[key] as List<FileBlock>;

                        // The cache may have no list yet, or it may have dropped the list. A new
                        // list then starts with this block, and a block that is not IsBegin gets
                        // the lost-cache message.
                        if (blocks == null)
                        {
                            blocks = new List<FileBlock>() { block };
                            HttpContext.Current.Cache[key] = blocks;
                        }
                        else
                        {
                            blocks.Add(block);
                        }
                        // A begin block with this Id must still be cached. For example, a
                        // one-block file whose block is both IsBegin and IsEnd finds itself here
                        // and is saved at once.
                        var first = blocks.FirstOrDefault(p => p.Id == block.Id && p.IsBegin);
                        if (first != null)
                        {
                            if (block.IsEnd)
                            {
                                List<byte> buffer = new List<byte>();
                                // Blocks are joined in the order they were added, so the client
                                // must send them in file order. ToList copies the selection, which
                                // lets the loop remove items from blocks as it goes.
                                foreach (var b in blocks.Where(p => p.Id == first.Id).ToList())
                                {
                                    buffer.AddRange(Convert.FromBase64String(b.Content));
                                    blocks.Remove(b);
                                }

                                Dictionary<string, object> ps = new Dictionary<string, object>();
                                ps.Add("fileName", block.FileName);
                                ps.Add("fileContent", buffer.ToArray());
                                // The value "1" makes Save write a temporary file. No
                                // compress-size keys are added, so Save passes 0 for both width
                                // and height.
                                ps.Add("isTemp", "1");
                                return Save(ps);
                            }
                            return new FetchResult() { IsSuccess = true, Msg = "正在上传..." };
                        }
                        return new FetchResult() { IsSuccess = false, Msg = "文件缓存部分已丢失！" };
                    }
                }
                return new FetchResult() { IsSuccess = false, Msg = "无效数据！" };
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Source + ex.Message };
            }
        }

        private static FetchResult Save(IDictionary<string, object> parameters)
        {
            string fileName = parameters["fileName"] as string;
            // Only the text "0" yields false. Any other value, including null, becomes "true"
            // before Convert.ToBoolean parses it.
            string isTemp = (parameters["isTemp"] as string) == "0" ? "false" : "true";
            var widthText = string.Empty;
            if (parameters.ContainsKey("imgCompressWidth") && !string.IsNullOrWhiteSpace(parameters["imgCompressWidth"].ToString()))
            {
                widthText = parameters["imgCompressWidth"] as string;
            }
            string heightText = string.Empty;
            if (parameters.ContainsKey("imgCompressHeight") && !string.IsNullOrWhiteSpace(parameters["imgCompressHeight"].ToString()))
            {
                heightText = parameters["imgCompressHeight"] as string;
            }
            int width = 0;
            int height = 0;
            byte[] fileContent = parameters["fileContent"] as byte[];
            //创建一个MemoryStream，这个MemoryStream对象可以把字节数组封装成流进行操作
            MemoryStream memorystream = new MemoryStream(fileContent);
            // Size text that is empty or is not an integer parses to 0.
            string path = AnnexManager.SaveFileStreamToDisk(fileName, memorystream, Convert.ToBoolean(isTemp), int.TryParse(widthText, out width) ? width : 0, int.TryParse(heightText, out height) ? height : 0);
            // The extension is the last dot-separated part, lower-cased. For example,
            // "Report.Final.PDF" gives ".pdf", and a name with no dot uses the whole name.
            string[] types = fileName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string ext = types[types.Length - 1].ToLower();
            return new FetchResult() { IsSuccess = true, Msg = "上传成功。", 
                Entities = new List<object>() { 
                    new AnnexInfo()
                    {
                        FileName = fileName,
                        ExtName = "." + ext,
                        FileSize = fileContent.Length,
                        TempPath=path,
                        UploadTime= Convert.ToDateTime(DateTime.Now.ToCommonFormat())
                    }
                } };
        }
    }
}
