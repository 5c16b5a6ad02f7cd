/*
 * Connects the CRM attachment table to FileFormatTransferService as its data provider. The
 * constructor reads the connection string from the CRM config file and uses that file's folder as
 * the root for attachment paths. It then builds the service with this object as the source of jobs
 * and the receiver of callbacks. The service pulls batches through FileTransferDataInput. Outcome
 * callbacks go to Annex2PreviewLogic to move each row's PreviewStatus, and errors are logged
 * through CrmLogger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.FileFormatTransfer;
using ZalvoLio.Frame.Log;
using ZalvoLio.Model;

namespace ZalvoLio.Tool.QuartzJob
{
    public class Annex2PreviewManager : IFileTransferDataProvider
    {
        private Annex2PreviewLogic dal;
        private FileFormat m_destFormat;
        private string m_CrmRoot;
        private FileFormatTransferService service;

        /// <summary>
        /// Passed to the service constructor; pending rows are fetched in batches of
        /// MaxAnnexTransferData.
        /// </summary>
        private const int MaxQueue = 50;
        private const int MaxAnnexTransferData = 25;

        private bool isFirst;//是否为第一次提取待处理数据，第一次将状态为处理中的数据1改为待处理0，防止上次程序中断处理中数据不能被再处理

        public Annex2PreviewManager()
        {
        }
        public Annex2PreviewManager(string confogfile,FileFormat destFormat)
        {
            if (!File.Exists(confogfile))
            {
                throw new Exception(string.Format("指定的CRM配置文件{0}不存在",confogfile));
            }
            // The stored connection string is encrypted and is decrypted before use.
            string connstr = DbConfig.Decrypt(XmlSerializerHelper<Setting>.GetSettings(confogfile).DBConfigInfo.ConStr);
            dal = new Annex2PreviewLogic(connstr);
            m_destFormat = destFormat;
            // The config file's folder is the base that stored relative attachment paths are
            // resolved against.
            m_CrmRoot = Path.GetDirectoryName(confogfile);
            isFirst = true;

            // The service is created with this instance as provider, so the callbacks below run
            // against the database set up above.
            service = new FileFormatTransferService(this, MaxQueue);
        }
        /// <summary>
        /// 开始转换
        /// </summary>
        public void Start()
        {
            service.Start();
        }
        /// <summary>
        /// 停止转换
        /// </summary>
        public void Stop()
        {
            service.Stop();
        }
        /// <summary>
        /// 是否允许进行文件预览格式转换
        /// </summary>
        /// <returns></returns>
        public bool EnableAnnexPreview()
        {
            return dal.AnnexPreviewEnable();
        }

        public bool FileTransferDataInput(out List<FileFormatTransferData> data)
        {
            // Data can be null when nothing is pending. The first call resets interrupted rows;
            // after it the flag stays false for the life of this instance.
            data = dal.GetFilePreviewData(MaxAnnexTransferData, m_destFormat, m_CrmRoot, isFirst);
            if (isFirst)
            {
                isFirst = false;
            }
            // Always reports success; database errors propagate as exceptions.
            return true;
        }

        public bool ManualDataInput
        {
            get { return false; }
        }

        public void NotifyDataInputException(AggregateException Err)
        {
            // Returning true marks every inner exception as handled, so Handle does not rethrow
            // after logging.
            Err.Handle(item =>
            {
                CrmLogger.Write(string.Format("处理{0}生成附件预览信息数据输入时发生错误:{1}",m_CrmRoot,item.Message));
                return true;
            });
        }

        public void NotifyFileTransferFinished(FileFormatTransferResult data)
        {
            if (data.isOk)
            {
                CrmLogger.Write(string.Format("处理{0}生成附件预览信息数据{1}成功",m_CrmRoot,data.FileKey));
                dal.SaveAnnexPreviewResult(data, m_destFormat,m_CrmRoot);
            }
            else
            {
                CrmLogger.Write(string.Format("处理{0}生成附件预览信息数据{1}时发生错误:{2}",m_CrmRoot,data.FileKey, data.ErrMsg));
                dal.AnnexPreviewErr(data.FileKey);
            }
        }

        public void NotifyFileTransferProcessing(List<FileFormatTransferData> data)
        {
            dal.AnnexPreviewProcessing(data);
        }

        public bool NotifyProcessException(FileFormatTransferData data, AggregateException Err)
        {
            Err.Handle(item =>
            {
                CrmLogger.Write(string.Format("处理{0}生成附件预览信息文件格式转换发生错误:{1}",m_CrmRoot,item.Message));
                return true;
            });
            // The failed job's row is set to -1 so it is not picked up again.
            dal.AnnexPreviewErr(data.FileKey);
            return true;
        }

        public void NotifyErr(Exception Err)
        {
            CrmLogger.Write(string.Format("处理{0}生成附件预览信息取待处理数据发生错误:{1}",m_CrmRoot,Err.Message));
        }

        public void NotifyProcess(string msg)
        {
            CrmLogger.Write(msg);
        }
    }
}
