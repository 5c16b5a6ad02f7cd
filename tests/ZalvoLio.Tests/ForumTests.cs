/*
 * Tests for the forum's business layer that run with no reachable database. Each test builds its
 * input in memory, from a DataTable row, an object initializer or a fake database injected by
 * reflection. It then checks what the manager or model returns, or what it leaves unchanged.
 * User() supplies the same login to every manager, so the serial-number test can predict the
 * user-id digits it expects. The category test swaps the manager's private DAL for a subclass
 * backed by the fake, so commands are recorded instead of sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalvoLio.Business.BBS;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Forum (111) rules that jobs rest on: the topic serial number, the reply list read from
    /// SelectReplyEmployee, and a cleaned topic never going back to the database for its texts.
    /// </summary>
    public class ForumTests
    {
        /// <summary>
        /// Builds a fresh login on each call; the id E0000012345 ends in 12345, the digits the
        /// serial-number test expects after the OA- prefix.
        /// </summary>
        private static LoginUserInfo User()
        {
            return new LoginUserInfo("E0000012345", "tester", false);
        }

        [Fact]
        public void A_topic_serial_number_is_OA_the_last_five_of_the_user_id_and_today_cut_to_30()
        {
            string serial = new BBsTopicManager(User()).GetSerialNumber();

            // Only the length and prefix are checked: 'OA-12345-' is 9 characters and the
            // yyyy-MM-dd date 10 more, so 19 are pinned and the last 11 of the 30 are not
            // asserted.
            Assert.Equal(30, serial.Length);
            Assert.StartsWith("OA-12345-" + DateTime.Now.ToString("yyyy-MM-dd"), serial);
        }

        [Fact]
        public void The_reply_list_tells_who_replied_from_the_reply_flag_the_query_returns()
        {
            // SelectReplyEmployee returns employeeTypeId, reply (0 notified only, 1 replied) and
            // employeeName.
            var table = new DataTable();
            table.Columns.Add("employeeTypeId", typeof(string));
            table.Columns.Add("reply", typeof(int));
            table.Columns.Add("employeeName", typeof(string));
            // Row 0 carries reply 1 and row 1 carries reply 0, so the two ReplyInfo objects cover
            // both values of the flag.
            table.Rows.Add("E01", 1, "张三");
            table.Rows.Add("E02", 0, "李四");

            var replied = new ReplyInfo(table.Rows[0]);
            var notified = new ReplyInfo(table.Rows[1]);

            Assert.Equal("E01", replied.EmployeeTypeID);
            Assert.Equal("张三", replied.EmployeeName);
            // The int column must come out as a bool: 1 gives true and 0 gives false.
            Assert.True(replied.Reply);
            Assert.False(notified.Reply);
        }

        [Fact]
        public void A_cleaned_topic_with_its_texts_keeps_them_without_reading_the_database()
        {
            // DataCleaningOk is 1 and all three texts are already filled, which is the case where
            // the manager must keep them and not query.
            var topic = new BbsTopicInfo
            {
                TypeID = "T01",
                DataCleaningOk = 1,
                Description = "<p>正文</p>",
                ClearHtmlAbstract = "正文",
                MobileDescription = "正文",
            };

            // No database is reachable here, so a read would throw.
            new BBsTopicManager(User()).GetAbstractAndMobileDescption(topic);

            // Each text must still equal what was set, showing the call neither rewrote nor
            // reloaded it.
            Assert.Equal("<p>正文</p>", topic.Description);
            Assert.Equal("正文", topic.ClearHtmlAbstract);
            Assert.Equal("正文", topic.MobileDescription);
        }

        [Fact]
        public void Text_without_an_emotion_code_is_shown_as_written()
        {
            // Null comes back as null and empty as empty, so missing text raises no exception, and
            // ':)' passes through unchanged.
            Assert.Null(EmotionResource.Txt2EmotionImg(null));
            Assert.Equal("", EmotionResource.Txt2EmotionImg(""));
            Assert.Equal("你好 :)", EmotionResource.Txt2EmotionImg("你好 :)"));
        }

        [Fact]
        public void A_section_renamed_to_a_name_in_use_keeps_its_executors_and_receivers()
        {
            // The edit procedure answers 1 when another section already has the name.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => { if (cmd.CommandText == "spCRM_BbsColumnEdit") cmd.Parameters["@Error"].Value = 1; return null; } };
            var manager = new BBsCategoryManager(User());
            // Reflection replaces the manager's private DAL with CategoryDal, so every command the
            // manager issues reaches the fake.
            typeof(BBsCategoryManager).GetField("DAL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new CategoryDal(db));
            var executors = new List<BbsRangeInfo> { new BbsRangeInfo { TypeID = "00002", UseType = FlowUseType.Excutor } };

            // The @Error value 1 must surface as a BusinessException from Edit.
            Assert.Throws<BusinessException>(() => manager.Edit(new BbsCategoryInfo { TypeID = "001", Name = "Sales", ExcutorList = executors }));
            // Single() fails if any other command ran, such as one writing the executor list, so
            // the refused edit must stop before touching executors or receivers.
            Assert.Equal("spCRM_BbsColumnEdit", db.Executed.Single().CommandText);
        }

        /// <summary>
        /// Overrides only DbInstance, so the base DAL's procedures run unchanged against the
        /// injected database.
        /// </summary>
        private class CategoryDal : BBsCategoryManagerDAL
        {
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public CategoryDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }
    }
}
