namespace ZalvoLio.Frame.Net.Protocol
{
    /// <summary>
    /// 读包时的类型标记：ReadMessageByType 填入读到（或认定）的消息类型名，出错时用于说明。
    /// </summary>
    public class ReadObjectInfo
    {
        public string TypeofString;
    }
}
