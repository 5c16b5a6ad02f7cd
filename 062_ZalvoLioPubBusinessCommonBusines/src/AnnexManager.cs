/*
 * Manages file attachments: it stores uploaded streams on disk under GUID names after checking
 * extension and size against the attachment config. It reads and writes attachment records through
 * a data-access object created per instance. Uploads land in a temporary folder; Add then calls
 * MoveTempFile to relocate them into the permanent upload folder and builds each FilePath from the
 * prefix it returns before inserting rows. Removal reads records first so their files can be
 * deleted after the rows go. Most instance methods pass CrmCustomException through and log any
 * other exception before rethrowing it as ProgramException carrying only its message.
 */
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.FileFormatTransfer;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.TreeManage;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Business layer for attachment records; every instance method goes through the DAL field, and
    /// the static helpers work on disk paths and the current HTTP request.
    /// </summary>
    public class AnnexManager
        : CrmBllBase
    {
        /// <summary>
        /// Creates the data-access object here, so every instance method that queries or changes
        /// attachment rows depends on this constructor having run.
        /// </summary>
        public AnnexManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new AnnexManagerDAL();
        }
        private AnnexManagerDAL DAL;

        private static void GetWebRoot()
        {
        }

        /// <summary>
        /// 保存文件流到磁盘中
        /// 17-09-19 新增是否生成预览图片
        /// </summary>
        /// <param name="fileName">文件名（包含文件后缀名）</param>
        /// <param name="fileSteam">文件流</param>
        /// <param name="isTemp">存储路径中是否包含Temp标识</param>
        /// <returns>文件路径，包含文件名</returns>
        public static string SaveFileStreamToDisk(string fileName, Stream fileSteam, bool isTemp, int compressWidth = 0, int compressHeight = 0)
        {
            // Path.GetExtension keeps the leading dot; a name with no extension returns an empty
            // string before any check or write, so the caller gets "" rather than an exception.
            string fileExtName = Path.GetExtension(fileName);

            if (string.IsNullOrWhiteSpace(fileExtName))
            {
                return string.Empty;
            }

            // The dot is removed so the extension can be compared against the configured list,
            // e.g. "photo.JPG" becomes "JPG" and is lowercased to "jpg" for the check.
            fileExtName = fileExtName.TrimStart('.');

            // The allowed list is split on every run of characters other than a-z and 0-9, so a
            // setting of "jpg, png;.pdf" yields jpg, png and pdf; empty pieces at the ends never
            // equal a non-empty extension.
            AnnexConfigInfo annexconfig = SystemConfigManager.Create<AnnexConfigInfo>(true);

            //是否允许上传此类型文件
            if (!Regex.Split(annexconfig.UploadFileExtType.ToLower(), "[^a-z0-9]+").Contains(fileExtName.ToLower()))
            {
                throw new Exception("不允许上传“*." + fileExtName + "”类型的文件");
            }

            // The size check reads the stream's Length, so the stream must support it; a file
            // exactly at the limit is accepted.
            if (annexconfig.UploadFileMaxSize < fileSteam.Length)
            {
                throw new Exception("文件尺寸超出大小限制(最大允许上传" + GetFileSizeString(annexconfig.UploadFileMaxSize) + "的文件");
            }


            string refPath;

            // Returns the physical directory to write into and, through refPath, the web-relative
            // prefix that is joined to the file name for the return value.
            string path = createUploadFileDir(isTemp, out refPath);

            // The stored name is a new GUID plus the original extension, and FileMode.CreateNew
            // makes the write throw if that file already exists rather than overwrite it.
            string guid = Guid.NewGuid().ToString();
            string serverFileName = guid + "." + fileExtName;
            string destination = Path.Combine(path, serverFileName);

            using (FileStream fs = new FileStream(destination, FileMode.CreateNew))
            {
                // The whole stream is buffered in memory; Position is reset to 0 so content
                // already consumed by the caller is still copied from the start.
                byte[] bt = new byte[fileSteam.Length];

                fileSteam.Position = 0;
                fileSteam.Read(bt, 0, bt.Length);

                fs.Write(bt, 0, bt.Length);

                fs.Close();
                fs.Dispose();
            }

            // For picture extensions with both sizes positive, a compressed copy is saved beside
            // the original as guid_WxH.ext, e.g. abc_200x150.png, and the returned path points to
            // that copy while the original stays on disk.
            if (picFiles.Contains(fileExtName.ToLower()) && compressWidth > 0 && compressHeight > 0)
            {
                serverFileName = string.Format("{0}_{1}x{2}.{3}", guid, compressWidth, compressHeight, fileExtName);
                using (Bitmap newImg = PictureHelper.Compress(destination, compressWidth, compressHeight))
                {
                    newImg.Save(Path.Combine(path, serverFileName));
                    newImg.Dispose();
                }
            }

            // The result is the web-relative path, not the physical one, which is why later code
            // maps it again with "~".
            return refPath + serverFileName;
        }


        public static string createUploadFileDir(bool isTemp, out string refPath)
        {
            return WebUtility.createUploadFileDir(isTemp, out refPath);
        }

        /// <summary>
        /// Divides by 1024 at each step and rounds to two decimals: 500 gives "500byte", 1536 gives
        /// "1.5KB", 5242880 gives "5MB"; sizes of 1024 TB or more fall through to an empty string.
        /// </summary>
        public static string GetFileSizeString(long size)
        {
            if (size < 1024)
            {
                return size + "byte";
            }
            float tmpsize = (size / (float)1024);
            if (tmpsize < 1024)
            {
                return Math.Round(tmpsize, 2) + "KB";
            }
            tmpsize = (tmpsize / 1024);
            if (tmpsize < 1024)
            {
                return Math.Round(tmpsize, 2) + "MB";
            }
            tmpsize = (tmpsize / 1024);
            if (tmpsize < 1024)
            {
                return Math.Round(tmpsize, 2) + "GB";
            }
            tmpsize = (tmpsize / 1024);
            if (tmpsize < 1024)
            {
                return Math.Round(tmpsize, 2) + "TB";
            }
            return "";
        }

        #region 附件管理

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public List<AnnexInfo> GetList(AnnexFilter filter)
        {
            return GetList(filter, false);
        }

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public List<AnnexInfo> GetList(AnnexFilter filter, bool isMobileCall)
        {
            // Wraps keywords in % for a LIKE match, and empty keywords become "%", which matches
            // everything; the caller's filter object is changed in place.
            filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? "%" : "%" + filter.Keywords + "%";
            // Null or whitespace type IDs are normalized to an empty string before the query.
            filter.CobjectTypeID = string.IsNullOrWhiteSpace(filter.CobjectTypeID) ? string.Empty : filter.CobjectTypeID;

            List<AnnexInfo> list = new List<AnnexInfo>();
            foreach (DataRow row in DAL.SelectList(filter).Rows)
            {
                AnnexInfo annex = new AnnexInfo(row);

                // Preview files are loaded only for rows whose status is 有预览处理, costing one extra
                // query per such row.
                annex.PreviewFileList = annex.PreviewStatus == AnnexPreviewStatus.有预览处理 ? GetAnnexPreviewInfo(annex.Id.Value) : null;

                list.Add(annex);
            }
            return list;
        }


        /// <summary>
        /// 获取BBS帖子和所有回复的附件
        /// </summary>
        /// <param name="id">bbsid</param>
        /// <returns></returns>
        public Hashtable GetBbsAnnexList(string id)
        {
            Hashtable htblist = new Hashtable();

            // Table 1 supplies the type IDs to group by; table 0 holds the attachment rows,
            // matched on their CoObjectTypeID column.
            DataSet ds = DAL.SelectBbsAnnexList(id);

            foreach (DataRow typerow in ds.Tables[1].Rows)
            {
                List<AnnexInfo> list = new List<AnnexInfo>();

                string typeid = typerow["TypeID"].ToString().Trim();

                // Single quotes are doubled for the DataTable filter expression, so an ID of a'b
                // becomes a''b inside the quoted literal.
                DataRow[] array = ds.Tables[0].Select("CoObjectTypeID='" + typeid.Replace("'", "''") + "'");

                // Type IDs with no attachments get no key, so callers must expect missing entries.
                if (array.Length > 0)
                {
                    foreach (DataRow row in array)
                    {
                        AnnexInfo annex = new AnnexInfo(row);

                        annex.PreviewFileList = annex.PreviewStatus == AnnexPreviewStatus.有预览处理 ? GetAnnexPreviewInfo(annex.Id.Value) : null;

                        list.Add(annex);
                    }
                    // Each group is stored in the reverse of the order DataTable.Select returned.
                    list.Reverse();
                    htblist.Add(typeid, list);
                }
            }

            return htblist;
        }

        /// <summary>
        /// 根据ID获取附件的详细信息
        /// </summary>
        public AnnexInfo GetDetails(int id)
        {
            // A missing row raises BusinessException; the catch clauses let CrmCustomException
            // through untouched and log and rewrap anything else as ProgramException.
            try
            {
                DataTable dt = DAL.SelectFileDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new AnnexInfo(dt.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.CrmCommon.FILE_NOTEXIST, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据ID获取附件的详细信息
        /// </summary>
        public List<AnnexInfo> GetDetails(List<int> ids)
        {
            try
            {
                // Returns an empty list, not null, when no rows match.
                List<AnnexInfo> list = new List<AnnexInfo>();
                DataTable dt = DAL.SelectFileDetails(ids);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new AnnexInfo(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存附件列表
        /// </summary>
        public List<int> Add(List<AnnexInfo> listAnnex)
        {
            try
            {
                string path = "";
                // Runs before the loop because the permanent prefix it returns in path is needed
                // to build every FilePath.
                MoveTempFile(listAnnex.Select(o => o.TempPath).ToList(), out path);

                listAnnex.ForEach(annex =>
                {
                    if (!annex.UploadTime.HasValue)
                    {
                        // Records without an upload time get the current local time.
                        annex.UploadTime = DateTime.Now;
                    }
                    // FilePath is the permanent prefix plus the part after the last '/', so a
                    // TempPath of /TempFile/x/abc.png contributes abc.png.
                    annex.FilePath = path + annex.TempPath.Substring(annex.TempPath.LastIndexOf('/') + 1);
                    // For these three tender types only one set of attachments is kept: existing
                    // records for the same object and ID have their files and rows deleted before
                    // the new ones are inserted, and preview is turned off.
                    if (annex.CoObject == CrmBizObjectType.标书类型_投标邀请书 || annex.CoObject == CrmBizObjectType.标书类型_服务需求书 || annex.CoObject == CrmBizObjectType.标书类型_技术需求书)
                    {
                        var oldannex = this.GetList(new AnnexFilter { CobjectType = annex.CoObject, CobjectTypeID = annex.CoObjectTypeID });
                        if (oldannex != null && oldannex.Count > 0)
                        {
                            oldannex.ForEach(item => { this.ClearFile(item.FilePath); });
                            DAL.Delete(annex.CoObject, annex.CoObjectTypeID);
                        }
                        annex.PreviewStatus = AnnexPreviewStatus.不作处理;
                    }
                    else
                    {
                        // Other types are queued for preview (未设置预览) only when the file-format
                        // utility accepts the extension.
                        annex.PreviewStatus = FileFormatTransferUtility.isLegalFile(Path.GetExtension(annex.FileName)) ? AnnexPreviewStatus.未设置预览 : AnnexPreviewStatus.不作处理;
                    }

                    // .amr files are always queued for preview; this comparison is case-sensitive
                    // and only trims whitespace.
                    if (Path.GetExtension(annex.FileName).Trim() == ".amr")
                        annex.PreviewStatus = AnnexPreviewStatus.未设置预览;//换成激活状态【未设置预览】，系统才会处理
                });

                List<int> ids = new List<int>();

                // The insert returns a table with an ID column, read back in row order.
                DataTable dt = DAL.Insert(listAnnex);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        ids.Add(Convert.ToInt32(row["ID"]));
                    }
                }

                return ids;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        public void Remove(List<int> ids, CrmBizObjectType? biztype)
        {
            // A null or empty list does nothing; details are read before the delete so file paths
            // are still known, and files are cleared only after the rows are deleted.
            if (ids != null && ids.Count > 0)
            {
                List<AnnexInfo> annexes = GetDetails(ids);
                DAL.Delete(ids, biztype);
                if (annexes != null && annexes.Count > 0)
                {
                    foreach (AnnexInfo item in annexes)
                    {
                        ClearFile(item.FilePath);
                    }
                }
            }
        }
        /// <summary>
        /// 复制附件A对象的附件关系到B对象
        /// </summary>
        /// <param name="objectA">A对象来源</param>
        /// <param name="objectAtypeID">A对象类型ID</param>
        /// <param name="objectB">B对象来源</param>
        /// <param name="objectBTypeID">B对象类型ID</param>
        /// <returns></returns>
        public void Copy(CrmBizObjectType objectA, string objectAtypeID, CrmBizObjectType objectB, string objectBTypeID)
        {
            try
            {
                // Copies only the attachment links between objects through the data layer; no
                // files are touched.
                DAL.Copy(objectA, objectAtypeID, objectB, objectBTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除指定C单的所有附件关系，并删除文件
        /// </summary>
        /// <param name="objectA"></param>
        /// <param name="objectAtypeID"></param>
        public void DelAll(CrmBizObjectType objectA, string objectAtypeID)
        {
            try
            {
                List<AnnexInfo> list;
                // Files are deleted first, then all rows for the object; GetList here runs against
                // a fresh filter, so its in-place keyword change affects nothing else.
                list = GetList(new AnnexFilter { CobjectTypeID = objectAtypeID, CobjectType = objectA });
                if (list != null && list.Count > 0)
                {
                    foreach (AnnexInfo item in list)
                    {
                        ClearFile(item.FilePath);
                    }
                }
                DAL.delAll(objectA, objectAtypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 清除临时文件
        /// </summary>
        public void ClearTempFile()
        {
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void ClearFile(string filePath)
        {
            // Maps "~" plus the stored path through the current request, so it needs an HTTP
            // context; any failure, including a missing context, is swallowed and the file stays.
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    filePath = HttpContext.Current.Server.MapPath("~" + filePath);

                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 转移临时目录文件到文件目录下
        /// </summary>
        /// <param name="isDelTempFile">当isDelTempFile=true时，移动文件，否则复制文件</param>
        public void MoveTempFile(List<string> paths, out string refPath, bool isDelTempFile = true)
        {
            try
            {
                // refPath is set even when paths is empty, so callers always get the permanent
                // prefix.
                string filePathPrefix = createUploadFileDir(false, out refPath);

                foreach (string it in paths)
                {
                    string path = it;

                    // Paths starting with "http" are skipped; others are normalized so
                    // "TempFile/a.png" becomes "/TempFile/a.png" and then "~/TempFile/a.png",
                    // while "~/x" is left as is.
                    if (!path.StartsWith("http"))
                    {
                        if (!path.StartsWith("~/"))
                        {
                            if (!path.StartsWith("/"))
                            {
                                path = "/" + path;
                            }
                            if (!path.StartsWith("~"))
                            {
                                path = "~" + path;
                            }
                        }

                        string tmppath = HttpContext.Current.Server.MapPath(path);

                        // Only existing files that resolve inside the temp folder are moved;
                        // anything else is skipped without error, and Add still assigns FilePath
                        // for it.
                        if (IsInTempFileFolder(tmppath) && File.Exists(tmppath))
                        {
                            // Substring from the last '/' keeps the slash, so the target is the
                            // prefix followed by "/name".
                            string destpath = filePathPrefix + path.Substring(path.LastIndexOf('/'));

                            if (isDelTempFile)
                            {
                                // File.Move throws if the target exists, while the copy branch
                                // overwrites it.
                                File.Move(tmppath, destpath);
                            }
                            else
                            {
                                File.Copy(tmppath, destpath, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void MoveTempFile(string tempfilepath, out string FileFullPath, bool isDelTempFile = true)
        {
            try
            {
                string filePathPrefix = createUploadFileDir(false, out FileFullPath);
                // FileFullPath is the web-relative prefix plus the name after the last '/'; unlike
                // the list overload there is no "http" skip.
                FileFullPath = FileFullPath + tempfilepath.Substring(tempfilepath.LastIndexOf('/') + 1);

                string path = tempfilepath;

                {
                    if (!path.StartsWith("~/"))
                    {
                        if (!path.StartsWith("/"))
                        {
                            path = "/" + path;
                        }
                        if (!path.StartsWith("~"))
                        {
                            path = "~" + path;
                        }
                    }

                    string tmppath = HttpContext.Current.Server.MapPath(path);

                    if (IsInTempFileFolder(tmppath) && File.Exists(tmppath))
                    {
                        string destpath = filePathPrefix + path.Substring(path.LastIndexOf('/'));

                        if (isDelTempFile)
                        {
                            File.Move(tmppath, destpath);
                        }
                        else
                        {
                            File.Copy(tmppath, destpath, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private static bool IsInTempFileFolder(string fullPath)
        {
            // The temp folder comes from the TempFileFolder app setting, defaulting to /TempFile/.
            string tempfileFolder = ConfigurationManager.AppSettings["TempFileFolder"];
            if (string.IsNullOrWhiteSpace(tempfileFolder))
                tempfileFolder = "/TempFile/";
            // Both paths go through GetFullPath so ".." segments are resolved, and a trailing
            // separator is added so a sibling such as TempFileX does not count as inside TempFile;
            // the comparison ignores case.
            string root = Path.GetFullPath(HttpContext.Current.Server.MapPath("~" + tempfileFolder));
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public void UpdateCoObjectTypeID(int annexId, string cobjectID)
        {
            try
            {
                // Re-links one attachment to another object ID; exceptions follow the same
                // wrap-or-rethrow pattern.
                DAL.UpdateCoObjectTypeID(annexId, cobjectID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        ///<summary>
        /// 替换手机提交信息的图片路径
        /// </summary>
        /// <param name="content">原图片路径</param> 
        public string ReplaceMobileSummitContent(string content)
        {
            // Null or empty content is returned unchanged.
            if (string.IsNullOrEmpty(content))
                return content;

            string tempfileFolder = System.Configuration.ConfigurationManager.AppSettings["TempFileFolder"];
            if (string.IsNullOrWhiteSpace(tempfileFolder))
                tempfileFolder = "/TempFile/";
            // Only sources starting with "~" plus the temp folder, such as ~/TempFile/a.png, are
            // moved.
            string srcRootFile = "~" + tempfileFolder;

            // The named group src captures the attribute value between the delimiting quote or
            // whitespace characters.
            Regex r = new Regex("<[img]+([^>].*?)src=[\\s'\"]\\s*(?<src>.*?)[\\s'\"](.*?)>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            for (Match m = r.Match(content); m.Success; m = m.NextMatch())
            {
                string refFilePath;
                string src = m.Groups["src"].ToString();
                if (!string.IsNullOrEmpty(src))
                {
                    if (src.StartsWith(srcRootFile))
                    {
                        MoveTempFile(src, out refFilePath, true);
                        // Matches come from the original string while replacements go into
                        // content, and Replace swaps every occurrence of that source for "~" plus
                        // the new relative path.
                        refFilePath = "~" + refFilePath;

                        content = content.Replace(src, refFilePath);
                    }
                }
            }
            return content;
        }

        #endregion

        /// <summary>
        /// 获取文件预览信息
        /// </summary>
        /// <param name="annexid"></param>
        /// <returns></returns>
        public List<AnnexPreviewInfo> GetAnnexPreviewInfo(int annexid)
        {
            try
            {
                // Returns null when the data layer returns no table and an empty list when the
                // table has no rows.
                List<AnnexPreviewInfo> list = null;

                DataTable dt = DAL.GetAnnexPreviewInfo(annexid);
                if (dt != null)
                {
                    list = new List<AnnexPreviewInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new AnnexPreviewInfo(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Lowercase extensions without dots, compared against the lowercased extension in
        /// SaveFileStreamToDisk to decide whether a compressed copy is made.
        /// </summary>
        static List<string> picFiles = new List<string>() { "gif", "png", "jpge", "jpg", "bmp" };
    }
}
