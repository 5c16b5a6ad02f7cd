/*
 * Client request sending text content to a group identified by a key string.
 */
namespace ZalvoLio.IMProtocol
{
    public class GroupMessage : ClientMessageBase
    {
        public string ToGroupKey;

        public string Content;
    }
}
