/*
 * Manages attachment records and their files for business objects in a web application. Uploaded
 * files first sit in a temporary folder. Add calls MoveTempFile, which uses createUploadFileDir to
 * get a dated folder under the upload root, moves the files there and stores the new virtual paths
 * through the DAL. For the three picture object types, existing attachments are replaced: their
 * files are deleted with ClearFile and their rows removed before the insert. Path mapping goes
 * through HttpContext.Current, so these calls need an active web request.
 */
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web;
using System.IO;
using System.Configuration;
using System.Collections;
using System.Linq;
using Resources = ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    public class AnnexManager : CrmBllBase
    {
        /// <summary>
        /// Data access object created once per manager. Every database read and write in this class
        /// goes through it.
        /// </summary>
        private AnnexManagerDAL DAL;

        public AnnexManager()
        {
            this.DAL = new AnnexManagerDAL();
        }


        /// <summary>
        /// Builds the storage folder for the current day and creates it if it does not exist. It
        /// returns the physical directory, ending with a backslash, and gives the matching virtual
        /// path, ending with "/", through refPath. MoveTempFile uses this pair: files go to the
        /// physical path, and records store the virtual one.
        /// </summary>
        public static string createUploadFileDir(bool isTemp,out string refPath)
        {
            string folder;
            if (isTemp)
            {
                folder = ConfigurationManager.AppSettings["TempFileFolder"];
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = "/TempFile/";
                }
            }
            else
            {
                folder = ConfigurationManager.AppSettings["FileFolder"];
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = "/UploadFolder/";
                }
            }

            // Normalizes a configured value to start and end with "/", so "Files" becomes
            // "/Files/" before it is mapped and joined with the day folder.
            if (!folder.StartsWith("/")) folder = "/" + folder;
            if (!folder.EndsWith("/")) folder += "/";
            DateTime dt = DateTime.Now;
            // Year, month and day are joined with no separator and no zero padding, so a
            // single-digit month or day adds only one character.
            string dateDir = string.Format("{0}{1}{2}", dt.Year, dt.Month, dt.Day);
            // Server.MapPath needs the "~" prefix to resolve the folder relative to the
            // application root. Without a current HTTP context this line throws.
            string filDir = HttpContext.Current.Server.MapPath("~" + folder);
            if (!filDir.EndsWith("\\")) filDir += "\\";
            filDir = filDir + dateDir + "\\";
            refPath = folder + dateDir + "/";
            // Creating the folder here means callers can move or copy files into the returned path
            // without checking it first.
            if (!Directory.Exists(filDir)) Directory.CreateDirectory(filDir);
            return filDir;
        }

        /// <summary>
        /// 获取指定业务类型和指定对象的附件列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns></returns>
        public List<AnnexInfo> GetList(AnnexFilter filter)
        {
            // Turns the keywords into a LIKE pattern: "abc" becomes "%abc%", and an empty value
            // becomes "%", which matches everything. The caller's filter object is changed in
            // place.
            filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? "%" : ("%" + filter.Keywords + "%");
            // A null or blank object id is stored as an empty string before the query.
            filter.CobjectTypeID = string.IsNullOrWhiteSpace(filter.CobjectTypeID) ? string.Empty : filter.CobjectTypeID;
            List<AnnexInfo> result = new List<AnnexInfo>();
            DataTable dt = this.DAL.SelectList(filter);
            foreach (DataRow row in dt.Rows)
            {
                result.Add(new AnnexInfo(row));
            }

            //客户、产品或客户联系人没有附件时
            if (result.Count == 0)
            {
                // The fallback applies only to the three picture types, and only when the
                // attachment table returned no rows. It checks whether the picture is stored in a
                // separate picture record instead.
                if (filter.CobjectType == CrmBizObjectType.CustomerPicture || filter.CobjectType == CrmBizObjectType.ProductPicture || filter.CobjectType == CrmBizObjectType.ClPicture)
                {
                    //查询是否存在图片
                    DataRow row = this.DAL.SelectCRM84Picture(filter.CobjectType, filter.CobjectTypeID);
                    if (row != null)
                    {
                        // Builds a synthetic attachment whose FilePath is the picture viewer URL
                        // with the business type and object id as query values. UploadTime is the
                        // current time, because that record carries no upload time.
                        result.Add(new AnnexInfo()
                        {
                            ID = Convert.ToInt32(row["ID"]),
                            CoObject = filter.CobjectType,
                            CoObjectTypeID = filter.CobjectTypeID,
                            FileName = row["FileName"] == DBNull.Value ? "" : row["FileName"].ToString(),
                            UploadTime = DateTime.Now,
                            FilePath = string.Format("/Common/PictureView/?biztype={0}&typeid={1}", filter.CobjectType, filter.CobjectTypeID)

                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Groups attachments by reply. The second table of the DataSet lists replies by TypeID,
        /// and the first holds attachment rows matched on CoObjectTypeID. The result maps each
        /// reply id to its list of attachments.
        /// </summary>
        public Hashtable GetBbsAnnexList(string id)
        {
            Hashtable result = new Hashtable();
            DataSet ds = this.DAL.SelectBbsAnnexList(id);
            foreach (DataRow row in ds.Tables[1].Rows)
            {
                List<AnnexInfo> list = new List<AnnexInfo>();
                string replyId = row["TypeID"].ToString().Trim();
                // The reply id is trimmed and placed inside quotes in a DataTable.Select filter
                // expression.
                DataRow[] subrow = ds.Tables[0].Select("CoObjectTypeID='" + replyId + "'");
                if (subrow.Length > 0)
                {
                    foreach (DataRow r in subrow)
                    {
                        list.Add(new AnnexInfo(r));
                    }
                    // The list order is reversed from the order in which the rows were selected.
                    list.Reverse();
                    // Only replies that have at least one attachment get a key. Hashtable.Add
                    // throws if the same reply TypeID appears twice in the second table.
                    result.Add(replyId, list);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取指定ID的附件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public AnnexInfo GetDetails(int id)
        {
            // When no row matches the id, a BusinessException is thrown. Other exceptions of type
            // CrmCustomException pass through unchanged. Any other exception is logged with its
            // full text and rethrown as ProgramException, carrying only the message.
            try
            {
                DataTable dt = this.DAL.SelectFileDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new AnnexInfo(dt.Rows[0]);
                }
                else
                {
                    throw new BusinessException(Resources.UILang.CrmCommon.FILE_NOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the single-id overload, this version returns an empty list when nothing matches,
        /// rather than throwing.
        /// </summary>
        public List<AnnexInfo> GetDetails(List<int> ids)
        {
            try
            {
                List<AnnexInfo> result = new List<AnnexInfo>();
                DataTable dt = this.DAL.SelectFileDetails(ids);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(new AnnexInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增附件记录
        /// </summary>
        /// <param name="listAnnex"></param>
        /// <returns></returns>
        public List<int> Add(List<AnnexInfo> listAnnex)
        {
            // Files are moved before the records are built, because each FilePath is made from the
            // refPath that MoveTempFile returns.
            try
            {
                //转存文件
                string path = "";

                //文件归置
                MoveTempFile(listAnnex.Select(o=>o.TempPath).ToList(), out path);
                listAnnex.ForEach(annex =>
                {
                    // Keeps only the file name after the last "/" of the temporary path and
                    // appends it to the day folder. For example, a file "a.png" ends up as refPath
                    // followed by "a.png".
                    annex.FilePath = path + annex.TempPath.Substring(annex.TempPath.LastIndexOf('/') + 1);
                    // For picture types, the new upload replaces what is stored. All attachments
                    // for that object are looked up with GetList, their files are deleted from
                    // disk, and their rows are removed before the insert below.
                    if (annex.CoObject == CrmBizObjectType.CustomerPicture || annex.CoObject == CrmBizObjectType.ProductPicture || annex.CoObject == CrmBizObjectType.ClPicture)
                    {
                        var existingAnnexes = GetList(new AnnexFilter { CobjectType = annex.CoObject, CobjectTypeID = annex.CoObjectTypeID });
                        if (existingAnnexes != null && existingAnnexes.Count > 0)
                        {
                            existingAnnexes.ForEach(item => { ClearFile(item.FilePath); });
                            this.DAL.Delete(annex.CoObject, annex.CoObjectTypeID);
                        }
                    }
                });

                List<int> ret = new List<int>();
                // The DAL returns one row per inserted record. The ID column of each row is
                // collected in order and returned.
                DataTable dt = this.DAL.Insert(listAnnex);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        ret.Add(Convert.ToInt32(row["ID"]));
                    }
                }
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量删除附件模型到回收站
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(List<int> ids, CrmBizObjectType? biztype)
        {
            // Nothing happens for a null or empty id list. Otherwise the DAL delete runs first,
            // then the same ids are loaded through GetDetails, and each FilePath found is deleted
            // from disk with ClearFile.
            if (ids != null && ids.Count > 0)
            {
                this.DAL.Delete(ids, biztype);
                List<AnnexInfo> sourceFiles = GetDetails(ids);
                if (sourceFiles != null && sourceFiles.Count > 0)
                {
                    foreach (AnnexInfo annex in sourceFiles)
                    {
                        ClearFile(annex.FilePath);
                    }
                }
            }
        }

        /// <summary>
        /// 复制附件
        /// </summary>
        /// <param name="objectA"></param>
        /// <param name="objectB"></param>
        public void Copy(CrmBizObjectType objectA, string objectAtypeID, CrmBizObjectType objectB, string objectBTypeID)
        {
            try
            {
                this.DAL.Copy(objectA, objectAtypeID, objectB, objectBTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 删除全选
        /// </summary>
        public void DelAll(CrmBizObjectType objectA, string objectAtypeID)
        {
            try
            {
                this.DAL.delAll(objectA, objectAtypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void ClearTempFile()
        {
            
        }

        /// <summary>
        /// Maps a virtual path to disk and deletes the file if it exists. Blank paths are ignored.
        /// Every exception is swallowed, so a failed delete never stops the caller's loop or its
        /// database work.
        /// </summary>
        public void ClearFile(string filePath)
        {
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
            catch { }
        }

        /// <summary>
        /// 归集临时文件到作业文件夹中并删除原有的临时文件
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="refPath"></param>
        public void MoveTempFile(List<string> paths, out string refPath, bool isDelTempFile = true)
        {
            // Unlike the other methods, this catch block also wraps CrmCustomException into
            // ProgramException, after logging.
            try
            {
                //指定文件夹
                var filedir = createUploadFileDir(false, out refPath);
                // The temp root is resolved once and then used to reject any source path that does
                // not point inside it.
                string tempRoot = GetTempFileRoot();

                //取出附件列表
                foreach (string path in paths)
                {
                    // A path such as "a/b.png" becomes "~/a/b.png" so that MapPath resolves it
                    // from the application root.
                    string sourcePath = path;
                    if (!sourcePath.StartsWith("/")) sourcePath = "/" + sourcePath;
                    if (!sourcePath.StartsWith("~")) sourcePath = "~" + sourcePath;
                    // Path.GetFullPath collapses segments such as "..", so the prefix check below
                    // compares the real target location and not the raw text.
                    string physicalPath = Path.GetFullPath(HttpContext.Current.Server.MapPath(sourcePath));
                    // Paths outside the temp root are skipped silently. They are neither moved nor
                    // reported.
                    if (!physicalPath.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Missing source files are also skipped without an error.
                    if (File.Exists(physicalPath))
                    {
                        string destinationPath = filedir + Path.GetFileName(physicalPath);

                        //删除临时文件，以及相关文件信息
                        if (isDelTempFile)
                        {
                            // File.Move throws if a file with the same name already exists in
                            // today's folder. That exception ends up logged and wrapped as
                            // ProgramException.
                            File.Move(physicalPath, destinationPath);
                        }
                        else
                        {
                            // In copy mode the temporary file stays in place, and any file already
                            // at the destination is overwritten.
                            File.Copy(physicalPath, destinationPath, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the physical temporary folder using the same configuration key and default as
        /// createUploadFileDir. The trailing backslash matters: without it, a sibling folder whose
        /// name starts with the same text, such as "TempFile2", would pass the StartsWith check in
        /// MoveTempFile.
        /// </summary>
        private static string GetTempFileRoot()
        {
            string folder = ConfigurationManager.AppSettings["TempFileFolder"];
            if (string.IsNullOrWhiteSpace(folder)) folder = "/TempFile/";
            if (!folder.StartsWith("/")) folder = "/" + folder;
            if (!folder.EndsWith("/")) folder += "/";
            string root = Path.GetFullPath(HttpContext.Current.Server.MapPath("~" + folder));
            if (!root.EndsWith("\\")) root += "\\";
            return root;
        }

        /// <summary>
        /// Links an existing attachment to a different object id through the DAL, using the same
        /// error wrapping as the other DAL calls.
        /// </summary>
        public void UpdateCoObjectTypeID(int annexId, string cobjectID)
        {
            try
            {
               this.DAL.UpdateCoObjectTypeID(annexId, cobjectID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
