namespace ZalvoLio.Frame.Net
{
    /// <summary>
    /// 能把自己写入包体、并从包体读出的消息。
    /// </summary>
    public interface IMessage
    {
        void Load(IDataReader reader);

        void Save(IDataWriter writer);
    }

    /// <summary>
    /// 从一个包体中按顺序读取数据。
    /// </summary>
    public interface IDataReader
    {
        /// <summary>
        /// 读一个字符串：4 字节长度（按通道字节序，-1 表示 null），然后是该长度的 UTF-8 字节。
        /// </summary>
        string ReadUTF();
    }

    /// <summary>
    /// 向一个包体中按顺序写入数据。
    /// </summary>
    public interface IDataWriter
    {
        /// <summary>
        /// 写一个字符串，格式同 IDataReader.ReadUTF。
        /// </summary>
        void WriteUTF(string value);
    }
}
