/*
 * Pairs an emoticon code with ready-made HTML. The image name is wrapped in an inline-block div
 * whose img src joins it to the emotion image folder, which ResourceRef resolves once when the
 * type is first used.
 */
namespace ZalvoLio.Common.Web
{
    public class EmotionConvertObject
    {
        private const string conEmotionImg = "<div style='display: inline-block;'><img src='{0}/{1}'/></div>";
        private static string resourcepath= ResourceRef.Url(string.Format("{0}{1}", "~", ResourceRef.GetResourceRelativeUrl("/imgs/emotion")));

        public string EmotionImg
        {
            get;
            set;
        }

        public string EmotionWeixin
        {
            get;
            set;
        }

        public EmotionConvertObject(string emotionImg, string emotionWeixin)
        {
            this.EmotionImg = string.Format(conEmotionImg, resourcepath, emotionImg);
            this.EmotionWeixin = emotionWeixin;
        }
    }
}
