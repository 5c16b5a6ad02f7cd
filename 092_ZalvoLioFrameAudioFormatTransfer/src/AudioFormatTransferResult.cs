/*
 * Outcome of one conversion: the request's key, a success flag, error text and the destination
 * path.
 */
namespace ZalvoLio.Frame.AudioFormatTransfer
{
    public class AudioFormatTransferResult
    {
        public bool isOk { get; set; }
        public string ErrMsg { get; set; }
        public string FileKey { get; set; }
        public string DestFileName { get; set; }
    }
}
