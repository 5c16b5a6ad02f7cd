/*
 * Downloads files over HTTP into a "download" folder next to the running assembly, using a base
 * address from the downloadserver app setting. Data goes to a .temp file first and is renamed to
 * the target name only when the copy was not suspended or is complete. A later call can therefore
 * resume from the temp file's length using a range request. A static _suspend flag stops the copy
 * loop between 1024-byte chunks. Suspend sets it, and Continue and the start of every Download
 * clear it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Reflection;
using System.Net;

namespace ZalvoLio.Tool.IntallLogic
{
    /// <summary>
    /// Lengths are in bytes: TotalLen is the server's reported size, and DownloadLen counts all
    /// bytes held locally, including those from an earlier partial run.
    /// </summary>
    public class DownloadResult
    {
        public long TotalLen { get; set; }
        public long DownloadLen { get; set; }
        public string LocalFile { get; set; }
    }
    public static class PackDownloader
    {
        /// <summary>
        /// 将要下载的文件保存的目录
        /// </summary>
        public static string DownloadSaveDir
        {
            get;
            private set;
        }

        static PackDownloader()
        {
            // The folder is the assembly's location cut at its last backslash plus "download",
            // e.g. "C:\tool\setup.exe" gives "C:\tool\download".
            DownloadSaveDir = Path.Combine(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")), "download");
            _downloadServer = ConfigurationManager.AppSettings["downloadserver"];            
        }
        #region 下载服务器
        static string _downloadServer
        {
            get;
            set;
        }
        #endregion

      

        #region 中断 和 恢复下载的标志

        static bool _suspend = false;

        /// <summary>
        /// 停止下载 , 但如果中断之后 , 再重新下载该 URL,  文件会接着上次停止位置进行下载。
        /// 不会从头开始下载。
        /// </summary>
        public static void Suspend()
        {
            _suspend = true;
        }

        /// <summary>
        /// 如果明确停下下载 , 再重新开始下载, 需要调用该方法。
        /// 此方法将解除中断
        /// </summary>
        public static void Continue()
        {
            _suspend = false;
        }
        #endregion

        #region 返回给定地址的文件流长度

        /// <summary>
        /// The size comes from the ContentLength of a full GET response, which is closed without
        /// reading the body.
        /// </summary>
        static long GetFileLen(string url)
        {
            System.Net.WebResponse httpWebResponse = System.Net.WebRequest.Create(url).GetResponse();
            httpWebResponse.Close();
            return httpWebResponse.ContentLength;
        }
        #endregion

        #region 下载指定服务器上, 指定文件, 并且将其保存到本地的指定路径

        /// <summary>
        /// 下载指定服务器上, 指定文件, 并且将其保存到本地的指定路径
        /// 该方法, 可判别文件是否已存在于磁盘上。 如果存在, 则会比较-
        /// 服务器上文件与本地文件在长度上的差别, 并智能的进行下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="savefile"></param>
        /// <param name="callBack"></param>
        public static DownloadResult Download(string url, string savefile, Action<long, long> callBack=null)
        {
            // Clears any earlier Suspend so every call starts in the running state.
            _suspend = false;
            long UrlLength = GetFileLen(url);
            long ServerDataLen = 0;
            // A reported length of zero returns null instead of a DownloadResult, so callers must
            // check for null.
            if (UrlLength == 0)
                return null;
                       
            long fileLen = 0;
            Stream fileStream = null;
            Stream contentStream = null;

            string extension = Path.GetExtension(savefile);

            // The extension is swapped for ".temp", e.g. "applst.xml" becomes "applst.temp"; this
            // is the file a later call looks for when resuming.
            string savefile_temp = savefile.Replace(extension, ".temp");
       
            if (File.Exists(savefile_temp))
            {
                fileStream = System.IO.File.OpenWrite(savefile_temp);
                //文件长度
                fileLen = ServerDataLen = fileStream.Length;
                // If the temp file already holds every byte, progress is reported as complete and
                // the method returns without a second request.
                if (ServerDataLen == UrlLength)
                {
                    fileStream.Close();
                    if (callBack != null)
                    {
                        callBack(UrlLength, UrlLength);
                    }
                    return new DownloadResult() { TotalLen = UrlLength, DownloadLen = UrlLength, LocalFile = savefile };
                }
                // OpenWrite starts at position 0, so seeking forward by the existing length makes
                // new bytes append after the partial data.
                fileStream.Seek(fileLen, SeekOrigin.Current);
            }
            else
            {
                string dir = Path.GetDirectoryName(savefile_temp);
                if (!System.IO.Directory.Exists(dir))
                    System.IO.Directory.CreateDirectory(dir);
                fileStream = new FileStream(savefile_temp, FileMode.Create);
                fileLen = 0;
                ServerDataLen = 0;
            }
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                if (fileLen > 0)
                    httpWebRequest.AddRange((int)fileLen);
                contentStream = httpWebRequest.GetResponse().GetResponseStream();
                
                // Progress is reported after each chunk as (total, received so far). Resuming at
                // 3000 of 10000, the first callback gets (10000, 4024).
                byte[] isArrayByte = new byte[1024];
                int iBytesSize = 0;
                iBytesSize = contentStream.Read(isArrayByte, 0, 1024);
                while (iBytesSize > 0 && !_suspend)
                {
                    ServerDataLen += iBytesSize;
                    fileStream.Write(isArrayByte, 0, iBytesSize);
                    if (callBack != null)
                    {
                        callBack(UrlLength, ServerDataLen);
                    }
                    iBytesSize = contentStream.Read(isArrayByte, 0, 1024);
                }
            }
            catch (Exception ex)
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

            // A download suspended before the last byte stays as .temp for the next call to
            // resume; otherwise the temp file is renamed to savefile.
            if (!_suspend || ServerDataLen == UrlLength)
                File.Move(savefile_temp, savefile);
            return new DownloadResult() { DownloadLen = ServerDataLen,TotalLen=UrlLength,LocalFile=savefile };
        }
        #endregion

        #region 下载系统中所有的APP CRM PACKAGE的XML描述文件

        public static DownloadResult DownloadAppXML()
        {			

            //在服务器上的路径
            string url = string.Format("{0}/app/applst.xml", _downloadServer);

            //要保存在本机的路径
            string savefile = Path.Combine(DownloadSaveDir, "applst.xml");

            // The saved list is deleted first so Download writes a fresh copy under this name.
            if (File.Exists(savefile))
                File.Delete(savefile);

            return Download(url, savefile, null);
        }
        #endregion

        #region 下载某个指定项目的CRM中的App包
        public static DownloadResult DownloadAppPack(string appurl, Action<long,long> callBack=null)
        {			
            // Leading slashes are trimmed so the URL has a single separator: "/app/x.zip" becomes
            // "{server}/app/x.zip".
            string url = string.Format("{0}/{1}", _downloadServer, appurl.TrimStart(new char[] { '/' }));

            string savefile = Path.Combine(DownloadSaveDir, Path.GetFileName(appurl.Replace("/", "\\")));

            // A package already saved under its final name is treated as complete. The callback
            // reports it as finished and no request is made.
            if (File.Exists(savefile))
            {
                FileInfo fileinfo = new FileInfo(savefile);
                if (callBack != null)
                    callBack(fileinfo.Length, fileinfo.Length);
                return new DownloadResult() { DownloadLen = fileinfo.Length, TotalLen = fileinfo.Length, LocalFile = savefile };
            }
            return Download(url, savefile, callBack);
        }
        #endregion
    }
}
