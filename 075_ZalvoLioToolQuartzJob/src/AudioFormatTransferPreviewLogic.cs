/*
 * Builds MP3 preview jobs for uploaded .amr files in dbo.CRM_UploadFile, driving PreviewStatus
 * with values from ZalvoLio.Model.AnnexPreviewStatus. GetAudioTransferData selects rows at 0 with
 * ContentType .amr. It keeps the locally stored rows whose file exists and has an accepted
 * extension, and marks every other fetched row as not needing a preview. The other methods mark a
 * batch as processing or one row as failed. On success a CRM_UploadFilePreview row with the MP3
 * path relative to the root is inserted before the upload is marked OK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.AudioFormatTransfer;
using ZalvoLio.Frame.FileFormatTransfer;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 语音文件格式转换操作类
    /// </summary>
    internal class AudioFormatTransferPreviewLogic
    {
        /// <summary>
        /// Enterprise Library database created once from the connection string; every method here
        /// runs its commands through it.
        /// </summary>
        Database db;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connstr">数据库连接串</param>
        public AudioFormatTransferPreviewLogic(string connstr)
        {
            db = new SqlDatabase(connstr);
        }

        /// <summary>
        /// 获取文件全路径
        /// </summary>
        /// <param name="dir">文件夹目录</param>
        /// <param name="filename">文件文件名</param>
        /// <returns></returns>
        private string GetFileFullPath(string dir, string filename)
        {
            filename = filename.Replace('/', '\\').TrimStart('\\');
            dir = dir.Replace('/', '\\');
            if (!dir.EndsWith("\\"))
            {
                dir += "\\";
            }

            return dir + filename;
        }

        /// <summary>
        /// 获取相对路径
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="filefullpath"></param>
        /// <returns></returns>
        private string GetFileRelativePath(string dir, string filefullpath)
        {
            // Protects the Substring below from a root longer than the path; such a path comes
            // back unchanged with its backslashes.
            if (filefullpath.Length < dir.Length)
            {
                return filefullpath;
            }

            filefullpath = filefullpath.Replace('\\', '/');
            dir = dir.Replace('\\', '/');

            // Ordinal, case-insensitive prefix match on the forward-slash forms. Example: root
            // C:\crm and C:\crm\preview\a.mp3 yield /preview/a.mp3; a path outside the root is
            // returned whole with forward slashes.
            if (string.Equals(filefullpath.Substring(0, dir.Length), dir, StringComparison.OrdinalIgnoreCase))
            {
                return filefullpath.Substring(dir.Length);
            }

            return filefullpath;
        }

        /// <summary>
        /// 获取待转换的语音文件数据信息
        /// </summary>
        /// <param name="recordcount">待获取的记录条数</param>
        /// <param name="destFormat">目标文件格式</param>
        /// <param name="curDir">crm程序跟目录</param>
        /// <returns>如果ok,返回数据集，如果获取全部待更新状态的文件，返回null</returns>
        public List<AudioFormatTransferData> GetAudioTransferData(int recordcount, AudioFormat destFormat, string curDir, bool isFirst)
        {
            // Prepared before the select and reused for each skipped row: the status is fixed to
            // UploadFilePreview_NotNeed and only the id is set per row.
            DbCommand updateStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id");
            db.AddInParameter(updateStatus, "PreviewStatus", DbType.Int32, (int)ZalvoLio.Model.AnnexPreviewStatus.UploadFilePreview_NotNeed);
            db.AddInParameter(updateStatus, "id", DbType.Int32);

            StringBuilder sb = new StringBuilder();
            // First call only: rows still at 1 are reset to 0 ahead of the select in the same
            // batch, so they are fetched again.
            if (isFirst)
            {
                sb.AppendLine("update dbo.CRM_UploadFile set PreviewStatus=0 where PreviewStatus=1");
            }

            // Only .amr uploads at 0 are taken, at most recordcount, in id order.
            sb.AppendLine(string.Format("select top {0} id,FilePath,Flag from dbo.CRM_UploadFile where PreviewStatus=0 and ContentType='.amr' order by id ", recordcount));

            using (DbCommand dbc = db.GetSqlStringCommand(sb.ToString()))
            {
                DataTable t = db.ExecuteDataSet(dbc).Tables[0];
                // Null signals no matching rows; an empty list means all fetched rows were marked
                // NotNeed.
                if (t.Rows.Count == 0)
                {
                    return null;
                }

                List<AudioFormatTransferData> lst = new List<AudioFormatTransferData>();

                bool bscan;
                foreach (DataRow dr in t.Rows)
                {
                    // Reset for each row; it becomes true only when the row is added to the batch,
                    // and any row left false gets the NotNeed status.
                    bscan = false;
                    // Rows with any Flag other than 1 are never checked on disk and fall through
                    // to NotNeed.
                    if (Convert.ToInt32(dr["Flag"]) == 1)//文件存储在本地
                    {
                        string originalFile = Convert.ToString(dr["FilePath"]);
                        if (!string.IsNullOrWhiteSpace(originalFile))
                        {
                            originalFile = GetFileFullPath(curDir, originalFile);

                            if (System.IO.File.Exists(originalFile))
                            {
                                // Path.GetExtension keeps the dot, so voice\a.amr gives .amr. The
                                // file passes if FileFormatTransferUtility.isLegalFile accepts the
                                // extension or it equals .amr exactly, a case-sensitive
                                // comparison.
                                if (FileFormatTransferUtility.isLegalFile(Path.GetExtension(originalFile)) || Path.GetExtension(originalFile).Trim() == ".amr")
                                {
                                    bscan = true;

                                    lst.Add(new AudioFormatTransferData()
                                    {
                                        OrignalFileName = originalFile,
                                        DestFileType = destFormat,
                                        FileKey = dr["id"].ToString()
                                    });
                                }
                            }
                        }
                    }

                    if (!bscan)
                    {
                        // The id value is passed straight from the row, without Convert.ToInt32.
                        db.SetParameterValue(updateStatus, "id", dr["id"]);
                        db.ExecuteNonQuery(updateStatus);
                    }
                }

                return lst;
            }
        }

        /// <summary>
        /// 更新等待处理的音频文件
        /// </summary>
        /// <param name="data">待更新的数据实体</param>
        public void AudioTransferProcessing(List<AudioFormatTransferData> data)
        {
            if (data == null || data.Count == 0)
            {
                return;
            }

            // One command serves the whole batch with the status fixed to
            // UploadFilePreview_Processing; only the id changes per item, and a non-numeric
            // FileKey throws and stops the loop.
            using (DbCommand updatePreviewStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id"))
            {
                db.AddInParameter(updatePreviewStatus, "PreviewStatus", DbType.Int32, (int)ZalvoLio.Model.AnnexPreviewStatus.UploadFilePreview_Processing);
                db.AddInParameter(updatePreviewStatus, "id", DbType.Int32);
                data.ForEach(item =>
                {
                    db.SetParameterValue(updatePreviewStatus, "id", Convert.ToInt32(item.FileKey));
                    db.ExecuteNonQuery(updatePreviewStatus);
                });
            }
        }

        /// <summary>
        /// 转换失败，更新其他状态
        /// </summary>
        /// <param name="FileKey">文件主键{对应数据库的主键字段}</param>
        public void AudioTransferErr(string FileKey)
        {
            using (DbCommand updatePreviewStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id"))
            {
                // Sets UploadFilePreview_ERR on the one row whose id is parsed from FileKey.
                db.AddInParameter(updatePreviewStatus, "PreviewStatus", DbType.Int32, (int)ZalvoLio.Model.AnnexPreviewStatus.UploadFilePreview_ERR);
                db.AddInParameter(updatePreviewStatus, "id", DbType.Int32, Convert.ToInt32(FileKey));
                db.ExecuteNonQuery(updatePreviewStatus);
            }
        }

        /// <summary>
        /// 保存语音文件的转换结果
        /// </summary>
        /// <param name="data">语音文件的转换结果</param>
        /// <param name="destFormat">目标语音文件格式</param>
        /// <param name="curDir">crm程序跟目录</param>
        public void SaveAudioTransferResult(AudioFormatTransferResult data, AudioFormat destFormat, string curDir)
        {
            // The status update is prepared first but run last, after the insert, so the upload is
            // marked OK only once its preview row exists; if the insert throws, the status is left
            // as it was.
            DbCommand updateStatus = db.GetSqlStringCommand("update dbo.CRM_UploadFile set PreviewStatus=@PreviewStatus where id=@id");
            db.AddInParameter(updateStatus, "PreviewStatus", DbType.Int32, (int)ZalvoLio.Model.AnnexPreviewStatus.UploadFilePreview_OK);
            db.AddInParameter(updateStatus, "id", DbType.Int32, Convert.ToInt32(data.FileKey));
            using (DbCommand dbc = db.GetSqlStringCommand("insert CRM_UploadFilePreview(UploadFileID,FilePath,FileType) values(@UploadFileID,@FilePath,@FileType)"))
            {
                db.AddInParameter(dbc, "UploadFileID", DbType.Int32, Convert.ToInt32(data.FileKey));
                db.AddInParameter(dbc, "FilePath", DbType.String);
                db.AddInParameter(dbc, "FileType", DbType.Int32);
                // Every preview row is recorded with the MP3 file type.
                db.SetParameterValue(dbc, "FileType", ZalvoLio.Model.AnnexPreviewFileType.PreviewFileType_MP3);
                // Stored relative to curDir, for example /preview/a.mp3 under root C:\crm.
                string mp3path = GetFileRelativePath(curDir, data.DestFileName);
                db.SetParameterValue(dbc, "FilePath", mp3path);
                db.ExecuteNonQuery(dbc);

                db.ExecuteNonQuery(updateStatus);
            }
        }
    }
}
