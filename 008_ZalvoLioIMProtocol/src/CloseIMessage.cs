/*
 * Close request carrying only base fields, and a reply holding an Err code.
 */
namespace ZalvoLio.IMProtocol
{
    public class CloseIMessage : ClientMessageBase
    {
    }

    public class CloseIMessageResponse : ServerMessageBase
    {
        public int Err = 0;
    }
}
