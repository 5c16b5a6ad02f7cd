/*
 * Connects AudioFormatTransferService to the voice-task table. The constructor reads the CRM
 * config file, decrypts its connection string and passes this object to the service. Batches come
 * in through FileTransferDataInput, and the Notify callbacks turn events into log lines and
 * TransferState updates through AudioFormatTransferLogic. The folder holding the config file is
 * the root for every stored path. isFirst makes the reset of rows left at 1 happen on the first
 * fetch only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalvoLio.Frame.AudioFormatTransfer;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;

namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 语音文件格式转换帮助类
    /// </summary>
    public class AudioFormatTransferManager : IAudioTransferDataProvider
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        AudioFormatTransferLogic dal;

        /// <summary>
        /// 目标文件格式
        /// </summary>
        AudioFormat m_destFormat;

        /// <summary>
        /// CRM系统根目录
        /// </summary>
        string m_CrmRoot;

        /// <summary>
        /// 语音格式转换服务对象
        /// </summary>
        AudioFormatTransferService service;

        /// <summary>
        /// 文件最大的队列数
        /// </summary>
        const int MaxQueue = 50;

        /// <summary>
        /// 一次最多取25个文件转换
        /// </summary>
        const int MaxAnnexTransferData = 25;

        /// <summary>
        /// 首次为true
        /// </summary>
        bool isFirst;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="confogfile">CRM系统的配置文件</param>
        /// <param name="destFormat">目标文件格式</param>
        public AudioFormatTransferManager(string confogfile, AudioFormat destFormat)
        {
            // Fails fast when the config file is missing, before any settings are read.
            if (!File.Exists(confogfile))
            {
                throw new Exception(string.Format("指定的CRM配置文件{0}不存在", confogfile));
            }

            string constr = XmlSerializerHelper<Setting>.GetSettings(confogfile).DBConfigInfo.ConStr;
            string decryptconstr = DbConfig.Decrypt(constr);
            dal = new AudioFormatTransferLogic(decryptconstr);
            m_destFormat = destFormat;
            // The config file's folder; stored paths are resolved against it and saved destination
            // paths are made relative to it.
            m_CrmRoot = Path.GetDirectoryName(confogfile);
            isFirst = true;
            // The service gets this object and a queue size of 50 from MaxQueue; each fetch asks
            // for at most 25 rows from MaxAnnexTransferData.
            service = new AudioFormatTransferService(this, MaxQueue);
        }

        /// <summary>
        /// 开始转换操作
        /// </summary>
        public void Start()
        {
            service.Start();
        }

        /// <summary>
        /// 暂停转换操作，稍后可以通过Start开始
        /// </summary>
        public void Stop()
        {
            service.Stop();
        }

        /// <summary>
        /// 获取文件转换数据
        /// </summary>
        /// <param name="data">文件转换数据</param>
        public bool FileTransferDataInput(out List<AudioFormatTransferData> data)
        {
            // Always returns true; data is null when no row was at 0 and may be an empty list when
            // every fetched row was marked failed.
            data = dal.GetAudioTransferData(MaxAnnexTransferData, m_destFormat, m_CrmRoot, isFirst);
            if (isFirst)
            {
                // Cleared after the first fetch, so later fetches skip the 1-to-0 reset.
                isFirst = false;
            }

            return true;
        }

        /// <summary>
        /// 是否为手动数据输入
        /// </summary>
        public bool ManualDataInput
        {
            get { return false; }
        }

        /// <summary>
        /// 文件装换过程发生错误
        /// </summary>
        /// <param name="Err">错误对象</param>
        public void NotifyDataInputException(AggregateException Err)
        {
            // Returning true for every inner exception marks all of them handled, so Handle
            // rethrows none; each is only logged with the root folder.
            Err.Handle(item =>
            {
                CrmLogger.Write(string.Format("处理{0}音频格式装换时发生错误:{1}", m_CrmRoot, item.Message));
                return true;
            });
        }

        /// <summary>
        /// 文件装换完成
        /// </summary>
        /// <param name="data">转换结果</param>
        public void NotifyFileTransferFinished(AudioFormatTransferResult data)
        {
            // Success saves state 2 with the relative path; failure logs ErrMsg and sets state -1.
            if (data.isOk)//转换成功，更新数据库
            {
                CrmLogger.Write(string.Format("处理{0}音频格式装换数据{1}成功", m_CrmRoot, data.FileKey));
                dal.SaveAudioTransferResult(data, m_destFormat, m_CrmRoot);
            }
            else//转换失败
            {
                CrmLogger.Write(string.Format("处理{0}音频格式装换数据{1}时发生错误:{2}", m_CrmRoot, data.FileKey, data.ErrMsg));
                dal.AudioTransferErr(data.FileKey);
            }
        }

        /// <summary>
        /// 有数据取到，需要进行格式转换
        /// </summary>
        /// <param name="data">数据</param>
        public void NotifyFileTransferProcessing(List<AudioFormatTransferData> data)
        {
            // Sets each row in the batch to 1; the logic class ignores a null or empty batch.
            dal.AudioTransferProcessing(data);
        }

        /// <summary>
        /// 语音装换过程中发生错误
        /// </summary>
        /// <param name="data">发生错误的数据</param>
        /// <param name="Err">错误信息</param>
        /// <returns></returns>
        public bool NotifyProcessException(AudioFormatTransferData data, AggregateException Err)
        {
            Err.Handle(item =>
            {
                CrmLogger.Write(string.Format("处理{0}音频格式装换时发生错误:{1}", m_CrmRoot, item.Message));
                return true;
            });

            // After logging, the row is set to -1 so it is not selected again, and true is
            // returned in every case.
            dal.AudioTransferErr(data.FileKey);
            return true;
        }

        /// <summary>
        /// 转换过程中发生全局错误
        /// </summary>
        /// <param name="Err"></param>
        public void NotifyErr(Exception Err)
        {
            // Logs only; no row state is changed.
            CrmLogger.Write(string.Format("处理{0}音频格式装换时发生错误:{1}", m_CrmRoot, Err.Message));
        }

        /// <summary>
        /// 转换过程中的输出消息
        /// </summary>
        /// <param name="msg"></param>
        public void NotifyProcess(string msg)
        {
            CrmLogger.Write(msg);
        }
    }
}
