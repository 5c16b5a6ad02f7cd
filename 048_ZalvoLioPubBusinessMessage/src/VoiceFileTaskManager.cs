/*
 * A single shared instance forwards voice-file transcoding requests to VoiceFileTaskManagerDAL and
 * turns the outcome into a boolean.
 */
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 语音文件后台转码管理类 单例
    /// </summary>
    public class VoiceFileTaskManager
    {
        #region 单例

        private static readonly VoiceFileTaskManager _instance;
        private VoiceFileTaskManagerDAL dal;

        private VoiceFileTaskManager()
        {
            this.dal = new VoiceFileTaskManagerDAL();
        }

        /// <summary>
        /// The static constructor builds the instance once, so all callers share one DAL object.
        /// </summary>
        static VoiceFileTaskManager()
        {
            _instance = new VoiceFileTaskManager();
        }

        public static VoiceFileTaskManager Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// 语音文件格式转码申请入队
        /// </summary>
        /// <param name="fileMsgInfo">文件消息</param>
        /// <param name="crmImMessageInfo">im消息</param>
        /// <param name="ReceiverIds">接收方id</param>
        public bool InsertVoiceFileBTInfo(CrmImFileMsgInfo fileMsgInfo, string crmImMessageInfo,List<string> ReceiverIds, CrmBizObjectType CoObject = CrmBizObjectType.语音, string CoObjectTypeID = "")
        {
            try
            {
                string taskId = this.dal.InsertVoiceFileBTInfo(fileMsgInfo, crmImMessageInfo, ReceiverIds, CoObject, CoObjectTypeID);
                // The DAL returns the output task id as text; a DBNull id becomes an empty string
                // and so gives false.
                return !string.IsNullOrEmpty(taskId);
            }
            catch (ProgramException)
            {
                // The DAL wraps every failure in ProgramException, so errors surface here as false
                // rather than as exceptions.
                return false;
            }
        }

    }
}
