/*
 * Tests for the office pages. JsonError unwraps the error inside a CrmJsonResult by reflection,
 * and WebWorkflowTests reuses it. The notepad tests check that a failing list call comes back as
 * JSON and that a request without a user gets the Error view. The other tests check that a car-use
 * bill row with a null cancel flag reads as not cancelled, and that MeetManager.Edit refuses a
 * meeting before saving it.
 */
using System.Reflection;
using System.Web.Mvc;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.OA;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    public class WebOfficeTests
    {
        /// <summary>The message of the error a CrmJsonResult carries (it must carry one).</summary>
        internal static string JsonError(ActionResult r)
        {
            var json = Assert.IsType<CrmJsonResult>(r);
            // _iserror is private, so it is read by reflection; the assert fails the calling test
            // when the result carries no error.
            Assert.True((bool)typeof(CrmJsonResult).GetField("_iserror", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(json));
            object info = typeof(CrmJsonResult).GetField("_errorInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(json);
            // The error info's type is not named here, so its "message" property is also read by
            // reflection.
            return (string)info.GetType().GetProperty("message").GetValue(info);
        }

        [Fact]
        public void Notepad_list_runs_to_the_database_and_answers_its_failure_as_json()
        {
            string message = JsonError(new NotepadController().DataList("plan"));
            // The message only has to mention the connection, because the list action reaches the
            // database call and no database answers.
            Assert.Contains("connection", message);
        }

        [Fact]
        public void Notepad_page_without_a_user_goes_to_the_error_view()
        {
            var view = Assert.IsType<ViewResult>(new NotepadController().Index());
            Assert.Equal("Error", view.ViewName);
            Assert.IsType<string>(view.Model);
        }

        [Fact]
        public void Car_use_bill_without_a_cancel_flag_loads_as_not_cancelled()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("CarID", typeof(int));
            table.Columns.Add("IsCancel", typeof(bool));
            // DBNull in IsCancel is the case under test: the bill must treat it as false.
            table.Rows.Add(4, System.DBNull.Value);

            var bill = new CarUseApplyBill(table.Rows[0]);

            Assert.Equal(4, bill.CarID);
            Assert.False(bill.IsCancel);
            Assert.NotEqual(CarUseApplyBillExecuteStateType.Cancel, bill.ExecuteStateType);
        }

        [Fact]
        public void A_meeting_edited_without_an_end_time_is_refused_before_the_save()
        {
            // EndTime stays at its default, which is what Edit must refuse.
            var meet = new MeetInfo { Subject = "Plan", StartTime = System.DateTime.Now.AddDays(1) };

            var e = Assert.Throws<ZalvoLio.Common.Exception.BusinessException>(() => new MeetManager().Edit(meet));
            Assert.Equal(ZalvoLio.Common.Resources.UILang.OA.Meet_MeetEndTimeIsEmpty, e.Message);
        }
    }
}
