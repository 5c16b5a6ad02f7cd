/*
 * Holds a constant text token for the smile emoticon.
 */
namespace ZalvoLio.IMProtocol
{
    public class EmotionFlag
    {
        public const string conSmile = "/{:)}";
    }
}
