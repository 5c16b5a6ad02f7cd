using Xunit;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules the reminder chain (048's RemindMessageManager, 148's RemindManager) rests on:
    /// empty reminder content is refused as a business error before any database call, and the
    /// reminder export names its columns.
    /// </summary>
    public class RemindTests
    {
        [Fact]
        public void A_reminder_with_blank_content_is_refused_in_the_result_not_thrown()
        {
            var mgr = new RemindMessageManager(new LoginUserInfo("00001", "tester", false));

            CrmMsgSendResult result = mgr.WriteRemindMessage(new RemindMessageInfo { MsgContent = "  " });

            Assert.Equal(ZalvoLio.Common.Resources.UILang.CrmCommonWidgets.REMINDMESSAGE_NOTEMPTY, Assert.Single(result.Errors));
        }

        [Fact]
        public void Export_columns_get_their_chinese_header_and_unknown_keys_stay_as_they_are()
        {
            var mgr = new RemindManager();

            Assert.Equal("提醒主题", mgr.GetColumnCHNName("RemindSubject"));
            Assert.Equal("关联客户", mgr.GetColumnCHNName("CoInterunit"));
            Assert.Equal("NoSuchColumn", mgr.GetColumnCHNName("NoSuchColumn"));
        }
    }
}
