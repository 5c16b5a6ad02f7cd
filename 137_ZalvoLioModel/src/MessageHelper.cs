/*
 * Scans a chat message for a resource-link marker and returns a MessageFormatObj with its text, a
 * type and an id. FormatMessage starts from Type "-1" and empty TypeId and Content, replaces each
 * "\r\n" with "<br />", then either keeps the text as it is or pulls the marker's two numeric
 * fields out. Any exception returns the partly filled object with isFormatted false.
 */
using System.Text.RegularExpressions;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 消息格式化类
    /// </summary>
    public class MessageHelper
    {
        /// <summary>
        /// 格式化消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public MessageFormatObj FormatMessage(string message)
        {
            MessageFormatObj obj = new MessageFormatObj
            {
                Type = "-1",
                TypeId = string.Empty,
                Content = string.Empty
            };
            try
            {
                // For example, in "hi 『[RESLINK:Doc|12|3]』" the match is "[RESLINK:Doc|12|3]",
                // group 2 is "12" and group 3 is "3", so TypeId becomes "12", Type "3" and Content
                // "hi ".
                string regexstr = @"\[RESLINK\:(.+?)?\|(\d+)?\|(\d+)?(\|(.+?)?)*\]";
                if (!string.IsNullOrWhiteSpace(message))
                {
                    message = message.Replace("\r\n", "<br />");
                    // If the text holds "[RESLINK:" but nothing matches, Content stays empty and
                    // Type stays "-1".
                    if (message.IndexOf("[RESLINK:") != -1)
                    {
                        Regex reg = new Regex(regexstr, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
                        MatchCollection mcs = reg.Matches(message);
                        // Each match recomputes Content from the whole message and overwrites
                        // TypeId and Type, so the values left are the last match's; a marker not
                        // wrapped in 『 』 stays in Content.
                        foreach (Match mc in mcs)
                        {
                            GroupCollection gc = mc.Groups;
                            if (gc.Count >= 4)
                            {
                                obj.Content = message.Replace("『" + gc[0].Value + "』", "");
                                obj.TypeId = gc[2].Value;
                                obj.Type = gc[3].Value;
                            }
                        }
                    }
                    else
                    {
                        // Messages without a link marker keep their text, line breaks aside, with Type still "-1".
                        obj.Content = message;
                    }
                }
                obj.isFormatted = true;
                return obj;
            }
            catch (System.Exception)
            {
                obj.isFormatted = false;
                return obj;
            }
        }
    }
    /// <summary>
    /// 格式后的消息实体
    /// </summary>
    public class MessageFormatObj
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 消息对象编码
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 是否格式化成功
        /// </summary>
        public bool isFormatted { get; set; }
    }
}
