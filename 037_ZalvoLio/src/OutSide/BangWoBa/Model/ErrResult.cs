/*
 * Base reply shape holding the remote error code and message.
 */
namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class ErrResult
    {
        public int errcode { get; set; }

        public string errmsg { get; set; }
    }
}
