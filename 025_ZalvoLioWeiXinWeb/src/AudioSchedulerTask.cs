namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 语音任务: the IM handler holds one; received voice files are queued through
    /// VoiceFileTaskManager, so this holder carries no work of its own.
    /// </summary>
    public class AudioSchedulerTask
    {
    }
}
