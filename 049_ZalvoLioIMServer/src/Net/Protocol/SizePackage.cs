/*
 * Turns messages into length-prefixed frames and back. To send, GetMessageData asks WriteCast for
 * an IMessage and writes a four-byte header, then the subclass's type tag, then the message's own
 * Save output. It then patches the header with the body length. To receive, Import joins each
 * incoming chunk to the bytes left from the previous one, cuts out every complete frame and hands
 * its body to OnBody. OnBody gets a message object from the subclass, loads it, converts it with
 * ReadCast and raises ReceiveMessage. The owning channel fills in Channel, LittleEndian and
 * MessageError before data flows.
 */
using System;
using System.IO;

namespace ZalvoLio.Frame.Net.Protocol
{
    /// <summary>
    /// 以长度为头的包：每帧是 4 字节的包体长度（按通道字节序），后跟包体。
    /// 包体是 WriteMessageType 写的类型标记，再是消息自己 Save 的内容。
    /// 子类决定类型标记怎样写、怎样读，以及收发时消息怎样转换（WriteCast/ReadCast）。
    /// </summary>
    public abstract class SizePackage
    {
        /// <summary>
        /// 包体长度的上限；超过（或为负）说明数据流已乱，通道随之关闭。
        /// </summary>
        private const int MaxBodySize = 16 * 1024 * 1024;

        /// <summary>
        /// Bytes from earlier chunks that did not yet make a whole frame; each Import replaces it
        /// with the new tail, starting from empty.
        /// </summary>
        private byte[] mPending = new byte[0];

        public SizePackage()
        {
        }

        public SizePackage(IChannel channel)
        {
            Channel = channel;
        }

        public IChannel Channel { get; internal set; }

        /// <summary>
        /// 每解出一条消息调用一次（在该通道的接收线程上，按到达顺序）。
        /// </summary>
        public EventPacketRecievMessage ReceiveMessage { get; set; }

        /// <summary>
        /// 长度和字符串长度用小端（true）还是大端（false）。
        /// </summary>
        internal bool LittleEndian { get; set; }

        /// <summary>
        /// 单条消息解码或处理出错时调用；数据流本身完好，通道继续接收。
        /// </summary>
        internal Action<Exception> MessageError { get; set; }

        /// <summary>
        /// 读类型标记并返回要 Load 的消息对象。
        /// </summary>
        protected abstract IMessage ReadMessageByType(IDataReader reader, ReadObjectInfo typeTag);

        /// <summary>
        /// 在消息内容之前写类型标记。
        /// </summary>
        protected abstract void WriteMessageType(IMessage msg, IDataWriter writer);

        /// <summary>
        /// 发送前把对象转换成要写的 IMessage。
        /// </summary>
        public virtual object WriteCast(object message)
        {
            return message;
        }

        /// <summary>
        /// 读出的 IMessage 交给 ReceiveMessage 之前的转换。
        /// </summary>
        public virtual object ReadCast(object message)
        {
            return message;
        }

        /// <summary>
        /// 把一条消息编码成完整的一帧（长度头 + 包体）。
        /// </summary>
        internal byte[] GetMessageData(object message)
        {
            IMessage msg = WriteCast(message) as IMessage;
            // A null message, or one that WriteCast does not turn into an IMessage, throws before
            // any bytes are written.
            if (msg == null)
            {
                throw new InvalidCastException(string.Format("{0} 不是 IMessage，{1} 无法发送。",
                    message == null ? "null" : message.GetType().FullName, GetType().Name));
            }
            DataWriter writer = new DataWriter(LittleEndian);
            // Reserves room for the header so the body can be written in one pass; the real value
            // is patched in once the total size is known.
            writer.WriteInt32(0);
            WriteMessageType(msg, writer);
            msg.Save(writer);
            byte[] data = writer.ToArray();
            // The header counts only the body, so a 10-byte frame gets the value 6.
            DataWriter.PutInt32(data, 0, data.Length - 4, LittleEndian);
            return data;
        }

        /// <summary>
        /// 接收到的一段数据：与之前剩下的不完整数据拼接，逐帧解出消息。
        /// 长度头非法时抛出 InvalidDataException。
        /// </summary>
        internal void Import(byte[] data, int offset, int count)
        {
            // Copying the leftover and the new bytes into one array lets the loop below read a
            // header or body that spans two chunks.
            byte[] buffer = new byte[mPending.Length + count];
            Buffer.BlockCopy(mPending, 0, buffer, 0, mPending.Length);
            Buffer.BlockCopy(data, offset, buffer, mPending.Length, count);

            int pos = 0;
            while (buffer.Length - pos >= 4)
            {
                int size = DataReader.GetInt32(buffer, pos, LittleEndian);
                // Clearing the leftover before throwing keeps the bad bytes out of any later
                // Import; the channel closes on this exception.
                if (size < 0 || size > MaxBodySize)
                {
                    mPending = new byte[0];
                    throw new InvalidDataException(string.Format("包长度 {0} 无效。", size));
                }
                // If a header says 10 but only 6 body bytes are present, the loop stops here and
                // all 10 bytes, header included, stay pending.
                if (buffer.Length - pos - 4 < size)
                {
                    break;
                }
                byte[] body = new byte[size];
                Buffer.BlockCopy(buffer, pos + 4, body, 0, size);
                pos += 4 + size;
                OnBody(body);
            }
            mPending = new byte[buffer.Length - pos];
            Buffer.BlockCopy(buffer, pos, mPending, 0, mPending.Length);
        }

        private void OnBody(byte[] body)
        {
            // The subclass records the type name it read here, so the unknown-type error can quote
            // it.
            ReadObjectInfo typeTag = new ReadObjectInfo();
            try
            {
                DataReader reader = new DataReader(body, LittleEndian);
                IMessage msg = ReadMessageByType(reader, typeTag);
                if (msg == null)
                {
                    throw new InvalidDataException(string.Format("未知的消息类型 {0}。", typeTag.TypeofString));
                }
                msg.Load(reader);
                object message = ReadCast(msg);
                if (ReceiveMessage != null)
                {
                    ReceiveMessage(new PacketRecieveMessagerArgs(Channel, message));
                }
            }
            catch (Exception e)
            {
                // With no MessageError set, the error escapes Import, and its caller treats it as
                // a broken stream.
                if (MessageError == null)
                {
                    throw;
                }
                MessageError(e);
            }
        }
    }
}
