/*
 * Reads attachment rows from the CRM database that are waiting for preview conversion and turns
 * them into conversion jobs, and writes each step's outcome back to the same rows through the
 * PreviewStatus column. GetFilePreviewData picks rows at status 0. Rows it cannot queue get status
 * 2 at once. AnnexPreviewProcessing sets queued rows to 1. SaveAnnexPreviewResult records the
 * produced files and sets 3, and AnnexPreviewErr sets -1. File paths are stored relative to a root
 * directory; the two path helpers map them to disk paths and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using ZalvoLio.Frame.FileFormatTransfer;
using System.IO;
using ZalvoLio.Model;

namespace ZalvoLio.Tool.QuartzJob
{
    class Annex2PreviewLogic
    {
        /// <summary>
        /// Enterprise Library SQL Server database built from the connection string; every command
        /// in this class runs through it.
        /// </summary>
        private Database db;
        public Annex2PreviewLogic(string connstr)
        {
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(connstr);
        }
        /// <summary>
        /// 得到附件完整路径
        /// </summary>
        /// <param name="dir">附件存放路径</param>
        /// <param name="filename">附件相对路径及文件名</param>
        /// <returns></returns>
        private string GetFileFullPath(string dir, string filename)
        {
            filename = filename.Replace('/', '\\').TrimStart(new char[] { '\\' });
            dir = dir.Replace('/', '\\');
            if (!dir.EndsWith("\\"))
            {
                dir += "\\";
            }
            return dir + filename;
        }
        /// <summary>
        /// 得到附件相对路径
        /// </summary>
        /// <param name="dir">附件存放路径</param>
        /// <param name="filefullpath">附件全名</param>
        /// <returns></returns>
        private string GetFileRelativePath(string dir, string filefullpath)
        {
            // Guards the Substring below, which would throw if the full path were shorter than the
            // directory; in that case the path comes back without slash normalisation.
            if (filefullpath.Length < dir.Length)
            {
                return filefullpath;
            }
            filefullpath = filefullpath.Replace('\\', '/');
            dir = dir.Replace('\\', '/');
            // Case-insensitive prefix match on the forward-slash forms. A separator at the start
            // of the remainder is kept: dir "D:\crm" and "D:\crm\preview\a.jpg" give
            // "/preview/a.jpg". A path outside dir is returned whole, but with forward slashes.
            if (string.Equals(filefullpath.Substring(0, dir.Length), dir, StringComparison.OrdinalIgnoreCase))
            {
                return filefullpath.Substring(dir.Length);
            }
            return filefullpath;
        }
        /// <summary>
        /// 得到附件文件待转化数据
        /// </summary>
        /// <param name="recordcount">最大提取记录数</param>
        /// <param name="destFormat">目标转化文件格式</param>
        /// <param name="isFirst">是否第一次提取，如果是的话则将状态为处理中的改为待处理，防止上次程序中断处理中数据不能继续处理</param>
        /// <returns></returns>
        public List<FileFormatTransferData> GetFilePreviewData(int recordcount,FileFormat destFormat,string curDir,bool isFirst)
        {
            // Reusable command that gives status 2 to rows that are read but not queued, so the
            // next select skips them.
            DbCommand updatecmd = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id");
            db.AddInParameter(updatecmd, "PreviewStatus", DbType.Int32, 2);
            db.AddInParameter(updatecmd, "id", DbType.Int32);

            StringBuilder sb = new StringBuilder();
            if (isFirst)
            {
                // Sent in the same batch before the select, so rows left at 1 by an interrupted
                // run become selectable again. The update returns no result set, so Tables[0]
                // below is still the select's result.
                sb.AppendLine("update dbo.CRM_UploadFile set PreviewStatus=0 where PreviewStatus=1");
            }
            sb.AppendLine(string.Format("select top {0} id,FilePath,Flag from dbo.CRM_UploadFile where PreviewStatus=0 and ContentType<>'.amr' order by id ", recordcount));
            using (DbCommand cmd = db.GetSqlStringCommand(sb.ToString()))
            {
                DataTable dt = db.ExecuteDataSet(cmd).Tables[0];
                if (dt.Rows.Count == 0)
                {
                    // Null, not an empty list, means nothing was pending.
                    return null;
                }
                List<FileFormatTransferData> vdata = new List<FileFormatTransferData>();
                bool isAdd = false;
                foreach (DataRow dr in dt.Rows)
                {
                    isAdd=false;
                    // Only Flag 1 rows are considered; any other flag, a blank path, a missing
                    // file or an extension rejected by isLegalFile all fall through to the status
                    // 2 update.
                    if (Convert.ToInt32(dr["Flag"]) == 1)//文件上传成功 
                    {
                        string file = Convert.ToString(dr["FilePath"]); 
                        if (!string.IsNullOrWhiteSpace(file))
                        {
                            file = GetFileFullPath(curDir, file);
                            if (File.Exists(file) && FileFormatTransferUtility.isLegalFile(Path.GetExtension(file)))//文件存在且为合法的文件格式
                            {
                                isAdd = true;
                                vdata.Add(new FileFormatTransferData
                                {
                                    OrignalFileName=file,
                                    DestFileType=destFormat,
                                    FileKey=dr["id"].ToString()
                                });
                            }
                        }
                    }
                    if (!isAdd)//如果没有添加任何数据的话则直接设置一个处理结果
                    {
                        db.SetParameterValue(updatecmd, "id", dr["id"]);
                        db.ExecuteNonQuery(updatecmd);
                    }
                }
                return vdata;
            }
        }
        /// <summary>
        /// 更新附件数据信息为正在处理
        /// </summary>
        /// <param name="data"></param>
        public void AnnexPreviewProcessing(List<FileFormatTransferData> data)
        {
            // A null or empty batch does nothing.
            if (data == null || data.Count == 0)
            {
                return;
            }
            using (DbCommand updatePreviewStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id"))
            {
                db.AddInParameter(updatePreviewStatus, "PreviewStatus", DbType.Int32, 1);
                db.AddInParameter(updatePreviewStatus, "id",DbType.Int32);

                data.ForEach(item =>
                {
                    db.SetParameterValue(updatePreviewStatus, "id", Convert.ToInt32(item.FileKey));
                    db.ExecuteNonQuery(updatePreviewStatus);
                });
            }
        }
        /// <summary>
        /// 是否允许附件预览
        /// </summary>
        /// <returns></returns>
        public bool AnnexPreviewEnable()
        {
            int count = 0;
            using (DbCommand cmd = db.GetSqlStringCommand("SELECT COUNT(0)  FROM dbo.CRM_SystemParameter WHERE Parameter='IsAutoConvertPic' AND Value='Yes'"))
            {
                count = Convert.ToInt32(db.ExecuteScalar(cmd));
            }
            // True when at least one IsAutoConvertPic row has the value 'Yes'.
            return count > 0;
        }
        /// <summary>
        /// 更新附件预览处理结果错误
        /// </summary>
        /// <param name="FileKey"></param>
        public void AnnexPreviewErr(string FileKey)
        {
            using (DbCommand cmd = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id"))
            {
                db.AddInParameter(cmd, "PreviewStatus", DbType.Int32, -1);
                // A FileKey that is not a number throws FormatException here, before the update
                // runs.
                db.AddInParameter(cmd, "id",DbType.Int32,Convert.ToInt32(FileKey));

                db.ExecuteNonQuery(cmd);
            }
        }
        /// <summary>
        ///  保存附件预览处理结果
        /// </summary>
        /// <param name="data"></param>
        public void SaveAnnexPreviewResult(FileFormatTransferResult data,FileFormat destFormat,string curDir)
        {
            DbCommand updateUploadFilePreviewStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id");
            db.AddInParameter(updateUploadFilePreviewStatus, "PreviewStatus", DbType.Int32, 3);
            db.AddInParameter(updateUploadFilePreviewStatus, "id", DbType.Int32, Convert.ToInt32(data.FileKey));

            using(DbCommand cmd=db.GetSqlStringCommand("insert CRM_UploadFilePreview(UploadFileID,FilePath,FileType) values(@UploadFileID,@FilePath,@FileType)"))
            {
                db.AddInParameter(cmd, "UploadFileID", DbType.Int32, Convert.ToInt32(data.FileKey));
                db.AddInParameter(cmd, "FilePath", DbType.String);
                db.AddInParameter(cmd, "FileType", DbType.Int32);

                // Both Swf formats are stored as Flash; every other target format is stored as an
                // image.
                if(destFormat==FileFormat.SwfLocal|| destFormat == FileFormat.Swf)
                {
                    db.SetParameterValue(cmd, "FileType", AnnexPreviewFileType.Flash);
                }
                else
                {
                    db.SetParameterValue(cmd, "FileType", AnnexPreviewFileType.PreviewFileType_Image);
                }
                data.DestFileName.ForEach(item =>
                {
                    // Reassigning the lambda parameter changes only the value inserted; the result
                    // list keeps its full paths. One CRM_UploadFilePreview row is inserted per
                    // output file, reusing the same command.
                    item = GetFileRelativePath(curDir, item);
                    db.SetParameterValue(cmd, "FilePath", item);
                    db.ExecuteNonQuery(cmd);
                });
                // Status 3 is set after all preview rows are inserted; with no output files only
                // this update runs.
                db.ExecuteNonQuery(updateUploadFilePreviewStatus);
            }
        }
    }
}
