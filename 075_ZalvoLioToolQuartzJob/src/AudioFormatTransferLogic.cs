/*
 * Tracks voice-file conversion jobs in dbo.CRM_VoiceFileTask through the TransferState column.
 * Rows at 0 are selected, set to 1 once handed off, set to 2 with a relative destination path when
 * the result is saved, and set to -1 on failure. GetAudioTransferData builds each batch, resolves
 * each stored path against a root folder and marks rows without a usable file as failed at once.
 * The other public methods each run one parameterised update keyed on the numeric id, taking full
 * Windows paths out and storing relative forward-slash paths back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.AudioFormatTransfer;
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
    internal class AudioFormatTransferLogic
    {
        /// <summary>
        /// Enterprise Library database built once from the connection string and used by every
        /// query in the class.
        /// </summary>
        Database db;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connstr">数据库连接串</param>
        public AudioFormatTransferLogic(string connstr)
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
            // Joins a root and a stored path into one backslash path. Example: dir C:/crm and
            // filename /voice/a.amr become C:\crm\ and voice\a.amr, giving C:\crm\voice\a.amr; the
            // TrimStart keeps a leading slash from doubling the separator.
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
            // Guards the Substring below, which would throw if the path were shorter than the
            // root; such a path is returned unchanged, still with backslashes.
            if (filefullpath.Length < dir.Length)
            {
                return filefullpath;
            }

            filefullpath = filefullpath.Replace('\\', '/');
            dir = dir.Replace('\\', '/');

            // Case-insensitive prefix test on the forward-slash forms. Example: root C:\crm and
            // C:\crm\mp3\a.mp3 give /mp3/a.mp3, keeping the leading slash because the root had no
            // trailing one. A path outside the root is returned whole, but with forward slashes.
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
            StringBuilder sb = new StringBuilder();
            // On the first call only, rows left at 1 are put back to 0 in the same batch, before
            // the select, so they can be picked up again.
            if (isFirst)
            {
                sb.AppendLine("update dbo.CRM_VoiceFileTask set TransferState=0 where TransferState=1");
            }

            // Takes at most recordcount rows still at 0, lowest id first; the count is an int, so
            // only a number is placed into the SQL text.
            sb.AppendLine(string.Format("select top {0} id,SouceFilepath from dbo.CRM_VoiceFileTask where TransferState=0 order by id ", recordcount));

            using (DbCommand dbc = db.GetSqlStringCommand(sb.ToString()))
            {
                DataTable t = db.ExecuteDataSet(dbc).Tables[0];
                // Null means no row was at 0; an empty list means rows were found but every one
                // was marked failed.
                if (t.Rows.Count == 0)
                {
                    return null;
                }

                List<AudioFormatTransferData> lst = new List<AudioFormatTransferData>();

                foreach (DataRow dr in t.Rows)
                {
                    string originalFile = Convert.ToString(dr["SouceFilepath"]);
                    // A row with an empty path or a missing file is left out and marked failed, so
                    // it does not take up room in later batches.
                    if (!string.IsNullOrWhiteSpace(originalFile))
                    {
                        originalFile = GetFileFullPath(curDir, originalFile);

                        if (System.IO.File.Exists(originalFile))
                        {
                            lst.Add(new AudioFormatTransferData()
                            {
                                OrignalFileName = originalFile,
                                DestFileType = destFormat,
                                FileKey = dr["id"].ToString()
                            });
                            continue;
                        }
                    }

                    AudioTransferErr(dr["id"].ToString());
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
            // A null or empty batch does nothing, so no command is created.
            if (data == null || data.Count == 0)
            {
                return;
            }

            // One command is reused for the whole batch: the state is fixed at 1 and only the id
            // changes per item. A FileKey that is not an integer makes Convert.ToInt32 throw and
            // leaves the remaining items unmarked.
            using (DbCommand updateTransferState = db.GetSqlStringCommand("update dbo.CRM_VoiceFileTask set TransferState=@TransferState where id=@id"))
            {
                db.AddInParameter(updateTransferState, "TransferState", DbType.Int32, 1);
                db.AddInParameter(updateTransferState, "id", DbType.Int32);
                data.ForEach(item =>
                {
                    db.SetParameterValue(updateTransferState, "id", Convert.ToInt32(item.FileKey));
                    db.ExecuteNonQuery(updateTransferState);
                });
            }
        }

        /// <summary>
        /// 转换失败，更新其他状态
        /// </summary>
        /// <param name="FileKey">文件主键{对应数据库的主键字段}</param>
        public void AudioTransferErr(string FileKey)
        {
            // Sets TransferState to -1; the id is parsed from the string key, so a non-numeric key
            // throws before the update runs.
            using (DbCommand updateTransferState = db.GetSqlStringCommand("update dbo.CRM_VoiceFileTask set TransferState=@TransferState where id=@id"))
            {
                db.AddInParameter(updateTransferState, "TransferState", DbType.Int32, -1);
                db.AddInParameter(updateTransferState, "id", DbType.Int32, Convert.ToInt32(FileKey));
                db.ExecuteNonQuery(updateTransferState);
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
            // Marks the row as 2 and stores the destination path relative to curDir, so with root
            // C:\crm a file C:\crm\mp3\a.mp3 is saved as /mp3/a.mp3.
            DbCommand updateResult = db.GetSqlStringCommand("update dbo.CRM_VoiceFileTask set TransferState=@TransferState,DestFilePath=@DestFilePath where id=@id");
            db.AddInParameter(updateResult, "TransferState", DbType.Int32, 2);
            db.AddInParameter(updateResult, "DestFilePath", DbType.String, GetFileRelativePath(curDir, data.DestFileName));
            db.AddInParameter(updateResult, "id", DbType.Int32, Convert.ToInt32(data.FileKey));
            db.ExecuteNonQuery(updateResult);
        }
    }
}
