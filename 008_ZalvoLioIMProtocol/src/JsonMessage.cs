/*
 * Wraps any object as one wire message by writing two UTF strings, the object's short type name
 * and then its JSON text. Reading reverses this by resolving the name through JsonPackage's
 * registry.
 */
using ZalvoLio.Frame.Net;
using Newtonsoft.Json;

namespace ZalvoLio.IMProtocol
{
    public class JsonMessage:IMessage
    {
        public object Message { get; set; }
        #region IMessage 成员

        public void Load(IDataReader reader)
        {
            string dataType = reader.ReadUTF();
            string body = reader.ReadUTF();
            // Depends on JsonPackage.RegisterMsg having run, or the name resolves to no type.
            this.Message = JsonConvert.DeserializeObject(body, JsonPackage.GetType(dataType));

        }

        public void Save(IDataWriter writer)
        {
            // Only the short Name is sent, so the receiving side must have registered a class with
            // exactly that name.
            writer.WriteUTF(Message.GetType().Name);
            string body = JsonConvert.SerializeObject(Message);
            writer.WriteUTF(body);
        }

        #endregion
    }
}
