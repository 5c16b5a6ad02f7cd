/*
 * Checks the input rules of the my-task managers, each built for one fixed login. Most facts
 * expect a BusinessException whose message is the text shown to the user. The validation facts
 * pass only because each check comes before any database call. The lookup facts instead expect a
 * failure at the missing connection, which shows the call got that far. TaskDateTranslate is
 * tested as a pure function, and the private InitSchedule and the date picker action are called
 * directly.
 */
using System.Collections.Generic;
using Xunit;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the my-task part (057) that jobs rest on: what a routine work and a schedule
    /// template setting must carry before they reach the database.
    /// </summary>
    public class MyTaskTests
    {
        private static LoginUserInfo User()
        {
            return new LoginUserInfo("00001", "tester", false);
        }

        [Fact]
        public void A_routine_work_without_subject_is_refused_before_the_insert_and_the_update()
        {
            var mgr = new RoutineManager(User());

            // A subject of blank spaces counts as empty, and Add and Edit refuse it with the same
            // message.
            var onAdd = Assert.Throws<BusinessException>(() => mgr.Add(new RoutineInfo { Subject = "  " }));
            var onEdit = Assert.Throws<BusinessException>(() => mgr.Edit(new RoutineInfo { ID = 1, Subject = "" }));

            Assert.Equal("例行工作主题为空。", onAdd.Message);
            Assert.Equal("例行工作主题为空。", onEdit.Message);
        }

        [Fact]
        public void A_routine_work_subject_longer_than_50_characters_is_refused_with_the_limit_in_the_message()
        {
            var mgr = new RoutineManager(User());

            // 51 characters is one past the limit, the shortest subject that is refused.
            var ex = Assert.Throws<BusinessException>(() => mgr.Add(new RoutineInfo { Subject = new string('x', 51) }));

            Assert.Equal("例行工作主题长度不能超过50个字符。", ex.Message);
        }

        [Fact]
        public void Removing_an_empty_list_of_routine_works_does_nothing()
        {
            // There is no assertion: the fact passes if nothing throws. Since any database call
            // would fail on the connection, an empty list must return before reaching the
            // database.
            new RoutineManager(User()).Remove(new List<int>());
        }

        [Fact]
        public void A_schedule_template_setting_without_object_type_details_is_refused()
        {
            var mgr = new ScheduleTemplateManager(User());

            // Blank object type ids and null flags are both refused with the same message.
            var noIds = Assert.Throws<BusinessException>(() => mgr.SetTemplateSetting(1, "t", "d", "s", 0, " ", "1"));
            var noFlags = Assert.Throws<BusinessException>(() => mgr.SetTemplateSetting(1, "t", "d", "s", 0, "1", null));

            Assert.Equal("对象类型明细数据不正确。", noIds.Message);
            Assert.Equal("对象类型明细数据不正确。", noFlags.Message);
        }

        [Fact]
        public void The_schedule_sign_in_and_period_task_lookups_go_as_far_as_the_database()
        {
            var user = User();
            bool isNew;

            // With no database connection set up, each job stops at its first database call.
            var onSchedule = Assert.Throws<BusinessException>(() => new ScheduleManager(user).GetScheduleResultList("S0001"));
            var onSignIn = Assert.Throws<BusinessException>(() => new SignInManager(user).GetSignIn(1));
            var onTask = Assert.Throws<BusinessException>(() => new MyTaskManager(user).GetMyTask("00001", TaskType.Day, new System.DateTime(2024, 8, 17), out isNew));

            // Contains rather than Equal, so only the connection wording matters and not the rest
            // of the message.
            Assert.Contains("数据库连接", onSchedule.Message);
            Assert.Contains("数据库连接", onSignIn.Message);
            Assert.Contains("数据库连接", onTask.Message);
        }

        [Fact]
        public void An_event_task_cannot_be_looked_up_by_period()
        {
            bool isNew;

            // Event tasks have no period, so the lookup is refused with its own message before any
            // database call.
            var ex = Assert.Throws<BusinessException>(() => new MyTaskManager(User()).GetMyTask("00001", TaskType.Event, System.DateTime.Today, out isNew));

            Assert.Equal("无法取事件目标", ex.Message);
        }

        [Fact]
        public void A_task_date_is_moved_to_the_start_of_its_period()
        {
            var day = new System.DateTime(2024, 8, 17, 15, 30, 0);

            Assert.Equal(new System.DateTime(2024, 1, 1), MyTaskManager.TaskDateTranslate(TaskType.Year, day));
            // Month 8 lies in the quarter that starts with month 7. The result drops the time of
            // day, while Day returns the value unchanged, time included.
            Assert.Equal(new System.DateTime(2024, 7, 1), MyTaskManager.TaskDateTranslate(TaskType.Quarter, day));
            Assert.Equal(new System.DateTime(2024, 8, 1), MyTaskManager.TaskDateTranslate(TaskType.Month, day));
            Assert.Equal(day, MyTaskManager.TaskDateTranslate(TaskType.Day, day));
        }

        [Fact]
        public void A_holiday_list_with_a_date_that_does_not_exist_is_refused_before_the_year_is_cleared()
        {
            // With no database, reaching the delete of the stored year would fail on the connection.
            var ex = Assert.Throws<ProgramException>(() => new ExceptionTimeManager(User()).Save("2024-10-1,2024-2-30", "", "2024"));

            // The invalid day in the list must make the call throw. Because the message lacks the
            // connection text, the throw comes from the date and not from a database call.
            Assert.DoesNotContain("数据库连接", ex.Message);
        }

        [Fact]
        public void A_form_task_template_without_form_content_is_refused_before_the_template_is_inserted()
        {
            // A template with a form id but an empty field dictionary is refused before any
            // insert.
            var ex = Assert.Throws<BusinessException>(() => new TaskTempletManager(User()).Add(new TaskTempletDetailInfo { FormID = 5 }, new Dictionary<string, object>()));

            Assert.Equal(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY, ex.Message);
        }

        [Fact]
        public void A_custom_schedule_of_plain_paragraphs_stays_editable_on_mobile()
        {
            // A custom schedule (no form, not simple model) whose content is only plain
            // paragraphs.
            var info = new ScheduleDetailInfo { FormID = 0, IsSimpleModel = false, Content = "<p>客户拜访</p><p>带上合同</p>" };

            // InitSchedule is private, so it is invoked by reflection on a fresh manager.
            typeof(ScheduleManager).GetMethod("InitSchedule", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(new ScheduleManager(User()), new object[] { info });

            Assert.True(info.MobileCanEdit);
        }

        [Fact]
        public void The_wechat_date_picker_opens_on_the_sunday_before_the_month_and_ends_on_the_saturday_after()
        {
            // In this case the first of the month is a Thursday, so the start goes back three days
            // into the previous month. The last day of the month is a Saturday, so the end stays
            // on it.
            var result = (System.Web.Mvc.ViewResult)new ZalvoLio.Web.Controllers.WeiXinApp_MyTaskController()
                .SelectDateView(new System.DateTime(2024, 8, 17), TaskType.Day);

            Assert.Equal(new System.DateTime(2024, 7, 28), (System.DateTime)result.ViewBag.StartDate);
            Assert.Equal(new System.DateTime(2024, 8, 31), (System.DateTime)result.ViewBag.EndDate);
        }
    }
}
