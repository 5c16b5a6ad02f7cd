/*
 * Open request carrying only base fields, and a reply holding an Err code.
 */
namespace ZalvoLio.IMProtocol
{
    public class OpenIMessage : ClientMessageBase
    {
    }

    public class OpenIMessageResponse : ServerMessageBase
    {
        public int Err = 0;
    }
}
