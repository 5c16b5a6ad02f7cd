/*
 * Describes one queued conversion: a caller key copied into the result, the source path and the
 * target format.
 */
namespace ZalvoLio.Frame.AudioFormatTransfer
{
    public class AudioFormatTransferData
    {
        public string FileKey {
            get;
            set;
        }
        public string OrignalFileName {
            get;
            set;
        }
        public AudioFormat DestFileType {
            get;
            set;
        }
    }
}
