/*
 * Downloads files over HTTP into a "download" folder beside the executing assembly, resuming
 * partial files and reporting progress. Download first asks the server for the file length and
 * skips the transfer when the local file already has that length. Otherwise it requests the
 * remaining byte range and appends it in 1 KB blocks. A static flag set by Suspend stops the copy
 * loop after the current block, and the next Download call clears it. DownloadAppXML and
 * DownloadAppPack build their URLs from the "downloadserver" app setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Configuration;

namespace AutoUpLogic
{
    /// <summary>
    /// DownloadLen is the number of bytes on disk after the call and is less than TotalLen when a
    /// transfer was suspended or the stream ended early.
    /// </summary>
    public class DownloadResult
    {
        public long TotalLen { get; set; }
        public long DownloadLen { get; set; }
        public string LocalFile { get; set; }
    }

    public static class PackDownloader
    {
        #region common
        static bool _suspend;
        static PackDownloader()
        {
            // The folder is the assembly path up to its last backslash, plus "download".
            DownloadSaveDir = Path.Combine(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")), "download");
            DownloadServer = ConfigurationManager.AppSettings["downloadserver"];
        }

        /// <summary>
        /// 挂起
        /// </summary>
        public static void Suspend()
        {
            _suspend = true;
        }

        /// <summary>
        /// 继续
        /// </summary>
        public static void Continue()
        {
            _suspend = false;
        }

        public static string DownloadSaveDir { get; private set; }
        static string DownloadServer { get; set; }

        /// <summary>
        /// Makes a full request only to read the reported length, closing the response without
        /// reading the body.
        /// </summary>
        static long GetFileLen(string url)
        {
            WebRequest req = WebRequest.Create(url);
            WebResponse res = req.GetResponse();
            res.Close();
            return res.ContentLength;
        }
        #endregion

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">要下载的URL</param>
        /// <param name="savefile">保存的位置</param>
        public static DownloadResult Download(string url, string savefile, Action<long, long> callBack = null)
        {
            _suspend = false;
            long totalLen = GetFileLen(url);
            long readLen = 0;
            // A zero length returns null rather than a result, so callers must handle null.
            if (totalLen == 0) return null;
            long startPos = 0;
            Stream fileStream = null;
            Stream contentStream = null;
            if (File.Exists(savefile))
            {
                // An existing file is treated as a partial download whose length is the resume
                // offset, e.g. 4096 of 10000 bytes on disk leads to a request starting at byte
                // 4096.
                fileStream = File.OpenWrite(savefile);
                startPos = readLen = fileStream.Length;
                if (readLen == totalLen)
                {
                    fileStream.Close();
                    if (callBack != null)
                    {
                        callBack(totalLen, totalLen);
                    }
                    return new DownloadResult
                    {
                        TotalLen = totalLen,
                        DownloadLen = totalLen,
                        LocalFile = savefile
                    };
                }
                // OpenWrite starts at position 0, so seeking startPos from Current moves to the
                // end of the existing bytes before appending.
                fileStream.Seek(startPos, SeekOrigin.Current);
            }
            else
            {
                string folder = Path.GetDirectoryName(savefile);
                if (!Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);

                }
                fileStream = new FileStream(savefile, FileMode.Create);
                startPos = 0;
                readLen = 0;
            }
            try
            {
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(url);
                if (startPos > 0)
                {
                    webReq.AddRange((int)startPos);
                }
                contentStream = webReq.GetResponse().GetResponseStream();
                byte[] bytes = new byte[1024];
                int n = 0;

                n = contentStream.Read(bytes, 0, 1024);
                // The suspend flag is checked before each write, so Suspend from another thread
                // stops after the current block and leaves the partial file for a later resume.
                while (n > 0 && !_suspend)
                {
                    readLen += n;
                    fileStream.Write(bytes, 0, n);
                    if (callBack != null)
                    {
                        // The callback receives the total length and the bytes written so far
                        // after every block.
                        callBack(totalLen, readLen);
                    }
                    n = contentStream.Read(bytes, 0, 1024);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                }
                if (contentStream != null)
                {
                    contentStream.Close();
                    contentStream.Dispose();
                }
            }
            return new DownloadResult
            {
                DownloadLen = readLen,
                TotalLen = totalLen,
                LocalFile = savefile
            };
        }

        public static DownloadResult DownloadAppXML()
        {
            string url = string.Format("{0}/app/applst.xml", DownloadServer);
            string savepath = Path.Combine(DownloadSaveDir, "applst.xml");
            if (File.Exists(savepath))
            {
                // The list file is deleted first so that it is fetched again rather than being
                // treated as complete or resumed.
                File.Delete(savepath);
            }
            return Download(url, savepath, null);
        }

        public static DownloadResult DownloadAppPack(string appurl,Action<long,long> callBack=null)
        {
            // Leading slashes are trimmed, so "/app/x.zip" becomes "{server}/app/x.zip" and is
            // saved as "x.zip" in the download folder.
            string url = string.Format("{0}/{1}", DownloadServer, appurl.TrimStart(new char[] { '/' }));
            string savepath = Path.Combine(DownloadSaveDir, Path.GetFileName(appurl.Replace("/", "\\")));
            return Download(url, savepath,callBack);
        }
    }
}
