/*
 * Converts emotion codes in message text in both directions with one table: text codes become
 * image markup, and Weixin codes become text codes again. Each table entry is a factory, so every
 * lookup builds a new EmotionConvertObject that supplies the replacement strings.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.IMProtocol;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// 表情资源: 正文里的表情文本代码与表情图片 (EmotionConvertObject) 的对照表.
    /// 对照表只列出各部分里见得到的表情代码: 目前只有 IM 协议的笑脸 EmotionFlag.conSmile.
    /// </summary>
    public static class EmotionResource
    {
        /// <summary>
        /// 表情文本代码 -> 表情图片文件名与微信表情代码
        /// </summary>
        private static readonly Dictionary<string, Func<EmotionConvertObject>> emotionMap = new Dictionary<string, Func<EmotionConvertObject>>
        {
            { EmotionFlag.conSmile, () => new EmotionConvertObject("smile.gif", "/::)") },
        };

        /// <summary>
        /// 把正文中的表情文本代码换成表情图片; 空文本原样返回.
        /// </summary>
        public static string Txt2EmotionImg(this string text)
        {
            // Null or empty text is returned before the table is touched, so null never reaches
            // Contains.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Entries are applied in dictionary order, and Replace swaps every occurrence of a
            // code.
            foreach (KeyValuePair<string, Func<EmotionConvertObject>> item in emotionMap)
            {
                if (text.Contains(item.Key))
                {
                    text = text.Replace(item.Key, item.Value().EmotionImg);
                }
            }
            return text;
        }

        /// <summary>
        /// 把正文中的微信表情代码换成表情文本代码; 空文本原样返回.
        /// </summary>
        public static string EmotionWeixin2Txt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            foreach (KeyValuePair<string, Func<EmotionConvertObject>> item in emotionMap)
            {
                // The factory runs for each entry even when its code is absent, because the Weixin
                // code is only known once the object is built.
                string weixin = item.Value().EmotionWeixin;
                if (text.Contains(weixin))
                {
                    text = text.Replace(weixin, item.Key);
                }
            }
            return text;
        }
    }
}
