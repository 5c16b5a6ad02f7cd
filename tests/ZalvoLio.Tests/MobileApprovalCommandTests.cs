/*
 * Runs the mobile approval commands through Excute with a JSON body that wraps one entity, and
 * checks the data access written for them against a recording fake database. Run sets a fixed user
 * before each call, since Excute acts as CurrentUser; the command tests then see either a
 * validation message or a failure once the command reaches the data layer. The DAL tests point a
 * DAL at a FakeDatabase through small subclasses that override DbInstance, so the SQL text and
 * parameters can be read back from its Executed list. ActivityManager gets its DAL by reflection
 * into the private Dal field after construction, so its own constructor runs first and its DAL is
 * then replaced.
 */
using System.Data;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's mobile approval commands: SetCheckOrSign (a check or sign opinion) and
    /// SaveAddCheckOrSign (adding approvers/recipients), run through Excute as the mobile entry
    /// runs them, and the data access written for them.
    /// </summary>
    public class MobileApprovalCommandTests
    {
        /// <summary>
        /// Wraps the entity text in an Entities array, the shape Excute is given here; the text is
        /// joined in unescaped, so it must already be a valid JSON object.
        /// </summary>
        private static FetchResult Run(BllBase bll, string entity)
        {
            // The third argument is the slot the right tests use for the admin flag, so these
            // commands run as a non-admin user.
            bll.CurrentUser = new LoginUserInfo("00001", "tester", false);
            return bll.Excute("{\"Entities\":[" + entity + "]}");
        }

        [Fact]
        public void A_check_opinion_on_an_activity_goes_as_far_as_the_database()
        {
            // The object type is sent as the enum's integer value, so the JSON follows whatever
            // number CrmBizObjectType.Activity has.
            FetchResult r = Run(new SetCheckOrSign(), "{\"CheckOrSing\":1,\"CoObjectID\":\"A1\",\"Id\":\"5\",\"CheckOrSingActionType\":0,\"CrmBizObjectType\":" + (int)CrmBizObjectType.Activity + "}");
            // No SQL Server here: saving the opinion fails at the connection and comes back as a failed result.
            Assert.False(r.IsSuccess);
            // Only a substring is checked, so any failure message that names the database passes.
            Assert.Contains("数据库", r.Msg);
        }

        [Fact]
        public void A_check_needs_an_object_and_a_readable_modify_date()
        {
            // A CoObjectID of a single space is refused with the same message as an empty one,
            // returned as a result rather than thrown.
            Assert.Equal("执行动作对象不能为空。", Run(new SetCheckOrSign(), "{\"CheckOrSing\":1,\"CoObjectID\":\" \"}").Msg);
            // Only the failure is asserted, so the unreadable LastModifyDate may be refused at any
            // point before success.
            FetchResult r = Run(new SetCheckOrSign(), "{\"CheckOrSing\":1,\"CoObjectID\":\"A1\",\"LastModifyDate\":\"not a date\"}");
            Assert.False(r.IsSuccess);
        }

        [Fact]
        public void A_type_or_mode_the_command_does_not_handle_changes_nothing_and_reports_success()
        {
            // Email is a type the opinion is not written for, so the command returns success
            // without touching the database.
            Assert.True(Run(new SetCheckOrSign(), "{\"CheckOrSing\":1,\"CoObjectID\":\"A1\",\"CrmBizObjectType\":" + (int)CrmBizObjectType.Email + "}").IsSuccess);
            // The same Activity type that reaches the database in the first test reports success
            // here, because CheckOrSing 3 is a mode the command does not act on.
            Assert.True(Run(new SetCheckOrSign(), "{\"CheckOrSing\":3,\"CoObjectID\":\"A1\",\"CrmBizObjectType\":" + (int)CrmBizObjectType.Activity + "}").IsSuccess);
        }

        [Fact]
        public void Adding_approvers_needs_a_record_and_a_supported_type_then_reaches_the_database()
        {
            // An empty TypeID gives the same message as a blank CoObjectID does for
            // SetCheckOrSign.
            Assert.Equal("执行动作对象不能为空。", Run(new SaveAddCheckOrSign(), "{\"TypeID\":\"\",\"CheckOrSing\":1}").Msg);
            // With a record but an Email type, the type check fails with its own message, before
            // any database call.
            FetchResult r = Run(new SaveAddCheckOrSign(), "{\"TypeID\":\"A1\",\"CheckOrSing\":1,\"ObjectTypeInt\":" + (int)CrmBizObjectType.Email + "}");
            Assert.False(r.IsSuccess);
            Assert.Equal("暂不支持该类型的流程操作。", r.Msg);

            // Activity passes the type check, and one employee in EmployeeList sends the command
            // on to read the current approvers.
            r = Run(new SaveAddCheckOrSign(), "{\"TypeID\":\"A1\",\"CheckOrSing\":1,\"ObjectTypeInt\":" + (int)CrmBizObjectType.Activity + ",\"EmployeeList\":[{\"TypeId\":\"00002\"}]}");
            Assert.Contains("数据库", r.Msg);   // reading the current approvers stops at the database
        }

        [Fact]
        public void A_passed_progress_record_writes_the_task_value_with_no_money_as_zero()
        {
            // FakeDatabase records each executed command in Executed, so the SQL and parameters
            // can be checked without a server.
            var db = new DalBllTests.FakeDatabase();
            var dal = new TestSalesTaskDal(db);
            // The money argument is null; the assertions below show it stored as decimal zero.
            dal.UpdateSalesTaskValue(new System.DateTime(2024, 5, 6), null, 12, "T9");

            // UpdateSalesTaskValue issues one command here, the first one recorded.
            var cmd = db.Executed[0];
            Assert.Contains("UPDATE [CRM_SalesTask] SET [CompleteDate] = @date,[LastMoney] = @LastMoney,[StatusID] = @statusId WHERE [TypeID] = @salesTaskTypeId", cmd.CommandText);
            // The null money becomes 0m, a decimal, not DBNull.
            Assert.Equal(0m, cmd.Parameters["@LastMoney"].Value);
            Assert.Equal(12, cmd.Parameters["@statusId"].Value);
            Assert.Equal("T9", cmd.Parameters["@salesTaskTypeId"].Value);
        }

        [Fact]
        public void The_next_approver_of_an_activity_is_the_first_pending_signatary_or_none()
        {
            // Every query returns the same two rows, E7 then E8, in one table.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Rows("E7", "E8") };
            var mgr = new ActivityManager(new LoginUserInfo("00001", "tester", false));
            typeof(ActivityManager).GetField("Dal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mgr, new TestActivityDal(db));

            // The first row's EmployeeTypeID is taken as the next approver, so E8 is never
            // returned.
            Assert.Equal("E7", mgr.GetNextCheck("A1"));
            Assert.Contains("[Style]='Signatary'", db.Executed[0].CommandText);
            Assert.Equal("A1", db.Executed[0].Parameters["@TypeId"].Value);

            // With no rows the result is null rather than an empty string.
            db.OnExecute = cmd => Rows();
            Assert.Null(mgr.GetNextCheck("A1"));
        }

        /// <summary>
        /// Builds a one-table DataSet with a single EmployeeTypeID column; with no ids the table
        /// keeps its column but has no rows.
        /// </summary>
        private static DataSet Rows(params string[] ids)
        {
            var t = new DataTable();
            t.Columns.Add("EmployeeTypeID", typeof(string));
            foreach (string id in ids) t.Rows.Add(id);
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// Overriding DbInstance is the only change, so all SQL building stays in
        /// SalesTaskManagerDAL and only the target database differs.
        /// </summary>
        private class TestSalesTaskDal : SalesTaskManagerDAL
        {
            private readonly Database _db;
            public TestSalesTaskDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestActivityDal : ActivityManagerDAL
        {
            private readonly Database _db;
            public TestActivityDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }
    }
}
