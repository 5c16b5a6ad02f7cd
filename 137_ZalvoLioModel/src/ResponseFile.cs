/*
 * Serializable record of one named file piece with its key, offsets, byte data and a last-piece
 * flag.
 */
namespace ZalvoLio.Model
{
    [global::System.Serializable]
    public class ResponseFile
    {
        public string FileName;
        public string Key;
        public long Length;
        public long Offset;
        public int DataLen;
        public byte[] Data;
        public bool isLast;
    }
}
