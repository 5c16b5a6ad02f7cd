using System;
using Xunit;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.IMMessage;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules the WeChat sending of the business parts (058's CRMWeixinAppManager) rests on: the
    /// message type of a WeChat message, whose setter is not public, is set by name before the
    /// message is serialized and posted.
    /// </summary>
    public class WeixinAppMessageTests
    {
        [Fact]
        public void The_message_type_of_an_IM_message_is_set_by_name_through_its_non_public_setter()
        {
            var msg = new WeiXinIMSendMessageText();

            Utility.SetValueByRef(msg, "msgtype", "file");

            Assert.Equal("file", msg.msgtype);
        }

        [Fact]
        public void An_enum_message_type_is_parsed_from_its_name()
        {
            var msg = new WeiXinSendFileMessage();

            Utility.SetValueByRef(msg, "msgtype", "image");

            Assert.Equal(WeiXinSendMsgType.image, msg.msgtype);
        }

        [Fact]
        public void Setting_a_property_the_message_does_not_have_is_refused()
        {
            Assert.Throws<ArgumentException>(() => Utility.SetValueByRef(new WeiXinIMSendMessageText(), "nosuchfield", "x"));
        }
    }
}
