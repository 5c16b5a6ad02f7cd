namespace ZalvoLio.Model
{
    /// <summary>
    /// 语音文件上传状态  0=未启动上传，1=正在上传 ，2=上传成功，3=上传失败
    /// </summary>
   public enum VoiceFileTranferState
    {
        /// <summary>
        /// The values follow the 0-3 order given in the summary. An unset field defaults to 0,
        /// which reads as noTranfer.
        /// </summary>
        noTranfer = 0,
        tranfering = 1,
        successTranfer = 2,
        failTranfer = 3,
    }
}
