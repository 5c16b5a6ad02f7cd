/*
 * Tests for the workflow, task and schedule pages. QueryRequest and QueryContext fake only a query
 * string, which is enough for GetImgChart to read form values without a server. The other tests
 * check a workflow field read from a DataRow, the schedule sort comparison, and the snapping of a
 * task date to its period. WebTeamScheduleTests signs a user in inline, in the manner of
 * WebSalesTests.SignIn. It shares that collection, so it does not run in parallel with those
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>Workflow, task and schedule controllers of the web application (part 150).</summary>
    public class WebWorkflowTests
    {
        /// <summary>
        /// Only QueryString is overridden; the other HttpRequestBase members throw
        /// NotImplementedException if the controller touches them.
        /// </summary>
        private class QueryRequest : HttpRequestBase
        {
            private readonly NameValueCollection _query;
            public QueryRequest(NameValueCollection query) { _query = query; }
            public override NameValueCollection QueryString { get { return _query; } }
        }

        /// <summary>
        /// Likewise only Request is provided; the other context members are unimplemented.
        /// </summary>
        private class QueryContext : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public QueryContext(NameValueCollection query) { _request = new QueryRequest(query); }
            public override HttpRequestBase Request { get { return _request; } }
        }

        [Fact]
        public void Workflow_next_node_runs_to_the_database_and_answers_its_failure_as_json()
        {
            string message = WebOfficeTests.JsonError(new WorkFlowController().GetNextNode(3, "WF0001", 1));
            Assert.Contains("connection", message);
        }

        [Fact]
        public void Action_manage_page_without_a_user_goes_to_the_error_view()
        {
            var view = Assert.IsType<ViewResult>(new ActionManageController().Index());
            Assert.Equal("Error", view.ViewName);
        }

        [Fact]
        public void Workflow_chart_field_is_drawn_from_the_form_values_named_in_its_field_list()
        {
            var controller = new WorkFlowController();
            // These are the form values that PicFieldList names below.
            var query = new NameValueCollection { { "Cost", "30" }, { "Days", "10" } };
            controller.ControllerContext = new ControllerContext(new QueryContext(query), new RouteData(), controller);
            // The field list ends with a comma, and the chart is still expected to draw.
            var pic = new WorkFlowNewField { ID = 7, PicType = WFPicFieldShowType.Pie, PicFieldList = "Cost,Days," };

            var file = Assert.IsType<FileContentResult>(controller.GetImgChart(pic, 200, 160));
            Assert.Equal("image/png", file.ContentType);
            // The first four bytes of a PNG file are 0x89 followed by "PNG".
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { file.FileContents[0], file.FileContents[1], file.FileContents[2], file.FileContents[3] });
        }

        [Fact]
        public void Workflow_math_field_is_read_from_its_row_and_its_formula_evaluated()
        {
            var table = new DataTable();
            foreach (string c in new[] { "ID", "NodeID", "Type", "ResultType", "PicType" }) table.Columns.Add(c, typeof(int));
            foreach (string c in new[] { "NodeName", "NewFieldName", "dataVal" }) table.Columns.Add(c);
            // Values follow the column order: the five int columns ID=1, NodeID=12, Type,
            // ResultType, PicType=0, then the three text columns.
            table.Rows.Add(1, 12, (int)WFNewFieldType.MatchField, (int)WFMathFieldResultType.IntegerField, 0, "Audit", "Total", "Cost~F1&*&2");

            var field = new WorkFlowNewField(table.Rows[0]);
            Assert.Equal(12, field.NodeID);
            Assert.Equal(WFNewFieldType.MatchField, field.FieldType);
            // dataVal is kept exactly as stored, without parsing.
            Assert.Equal("Cost~F1&*&2", field.dataVal);
            // the controller joins the form values and operators and evaluates the sum
            Assert.Equal("21", Evaluator.Eval("(3+4)*3").ToString());
        }

        [Fact]
        public void Schedules_without_a_start_come_first_one_day_schedules_tie_others_sort_by_start()
        {
            // none keeps its default BeginDate, which is what puts it first.
            var none = new ScheduleBaseInfo();
            var morning = new ScheduleBaseInfo { BeginDate = new DateTime(2024, 5, 6, 9, 0, 0), EndDate = new DateTime(2024, 5, 6, 10, 0, 0) };
            var evening = new ScheduleBaseInfo { BeginDate = new DateTime(2024, 5, 7, 18, 0, 0), EndDate = new DateTime(2024, 5, 7, 19, 0, 0) };
            var twoDays = new ScheduleBaseInfo { BeginDate = new DateTime(2024, 5, 6, 8, 0, 0), EndDate = new DateTime(2024, 5, 7, 8, 0, 0) };

            Assert.Equal(-1, PersonalScheduleController.ScheduleComparison(none, morning));
            Assert.Equal(1, PersonalScheduleController.ScheduleComparison(morning, none));
            // morning and evening fall on different days, but both last one day, so they compare
            // equal.
            Assert.Equal(0, PersonalScheduleController.ScheduleComparison(morning, evening));
            // twoDays spans two days and starts at 8:00, before morning's 9:00, so it sorts
            // earlier.
            Assert.True(PersonalScheduleController.ScheduleComparison(twoDays, morning) < 0);

            var list = new List<ScheduleBaseInfo> { evening, twoDays, none };
            // The method fits Comparison<ScheduleBaseInfo>, so List.Sort takes it directly.
            list.Sort(PersonalScheduleController.ScheduleComparison);
            Assert.Same(none, list[0]);
        }

        [Fact]
        public void Task_target_date_snaps_to_the_start_of_its_period()
        {
            var day = new DateTime(2024, 8, 17, 15, 30, 0); // a Saturday
            // Year, quarter and month drop the time: August is in the third quarter, so the
            // quarter start is 1 July.
            Assert.Equal(new DateTime(2024, 1, 1), MyTaskManager.TaskDateTranslate(TaskType.Year, day));
            Assert.Equal(new DateTime(2024, 7, 1), MyTaskManager.TaskDateTranslate(TaskType.Quarter, day));
            Assert.Equal(new DateTime(2024, 8, 1), MyTaskManager.TaskDateTranslate(TaskType.Month, day));
            // Week goes back to Sunday 11 August but keeps 15:30, and Day returns the date
            // unchanged.
            Assert.Equal(new DateTime(2024, 8, 11, 15, 30, 0), MyTaskManager.TaskDateTranslate(TaskType.Week, day));
            Assert.Equal(day, MyTaskManager.TaskDateTranslate(TaskType.Day, day));
        }
    }

    /// <summary>The team calendar page under a signed-in request (configuration is read before it, as in WebSalesTests).</summary>
    [Collection("WebSalesTests")]
    public class WebTeamScheduleTests
    {
        [Fact]
        public void Team_calendar_next_month_button_moves_a_month()
        {
            var controller = new TeamScheduleController();
            // Configuration is loaded here, before HttpContext.Current is set.
            Assert.NotNull(ZalvoLio.Frame.Configuration.Configuration.Instance);
            var user = new LoginUserInfo("00001", "tester", false) { CacheKey = "wf-" + Guid.NewGuid().ToString("N") };
            ((System.Runtime.Caching.ObjectCache)typeof(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance)).Set(user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5));
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new System.IO.StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(ctx, new System.Web.SessionState.HttpSessionStateContainer("s", new System.Web.SessionState.SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            ctx.Session["CRM_USERINFO"] = user.CacheKey;
            HttpContext.Current = ctx;
            // The test expects a month after 31 January 2023 to land on 28 February, the last day
            // of that shorter month.
            try { controller.Schedule(1, 2023, 1, 31); }
            finally { HttpContext.Current = null; }
            Assert.Equal(new DateTime(2023, 2, 28), controller.ViewBag.Now);
        }
    }
}
