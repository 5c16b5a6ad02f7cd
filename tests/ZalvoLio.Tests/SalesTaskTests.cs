/*
 * Checks the sales-task manager and its data access by handing a FakeDatabase to TestDal, a
 * SalesTaskManagerDAL whose DbInstance is overridden, so each command is recorded in db.Executed
 * and answered with whatever OnExecute returns. Tests that go through the manager put the TestDal
 * into its private DAL field by reflection. They then assert on the SQL text and parameter values
 * of the recorded commands. Table builds the one-column result sets that the scripted answers
 * return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The sales-task job of 096 (SalesTaskManager over SalesTaskManagerDAL): the job runs up to its
    /// database call, and the rules of the data access written for it are checked over a Database
    /// stand-in that records each command and answers as the test scripts.
    /// </summary>
    public class SalesTaskTests
    {
        private static LoginUserInfo User()
        {
            return new LoginUserInfo("00001", "tester", false);
        }

        [Fact]
        public void Reading_sales_tasks_by_ids_goes_as_far_as_the_database()
        {
            // No database is reachable here: the data-access base refuses at the connection.
            Assert.ThrowsAny<CrmCustomException>(() => new SalesTaskManager(User()).GetSalesTaskList("T1,T2"));
        }

        [Fact]
        public void A_subordinate_list_becomes_one_parameter_per_employee_and_empty_entries_are_dropped()
        {
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Table() };
            // "E1,,E2" splits into three entries and the empty middle one is dropped, so only two
            // numbered parameters are expected. The second argument, 1, is the value the test
            // checks in @Flag.
            new TestDal(db).SelectSalesTarget("E1,,E2", 1, 2024, 0);

            DbCommand cmd = db.Executed[0];
            Assert.Contains("UserTypeID IN (@Employee0,@Employee1)", cmd.CommandText);
            Assert.Equal("E1", cmd.Parameters["@Employee0"].Value);
            Assert.Equal("E2", cmd.Parameters["@Employee1"].Value);
            Assert.Equal(1, cmd.Parameters["@Flag"].Value);
        }

        [Fact]
        public void Deleting_records_reports_minus_one_when_a_task_would_be_left_without_any()
        {
            // The batch answers -1 (and deletes nothing) when a task would lose all its records;
            // SalesTaskRecordRemove then tells the user to delete the whole task.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Table(-1) };
            int result;
            // The ids 3 and 5 are written into the IN list of the command text rather than passed
            // as parameters. The out result comes back as the -1 held in the scripted table.
            new TestDal(db).DeleteSaleTaskRecord(new List<int> { 3, 5 }, out result);

            Assert.Equal(-1, result);
            Assert.Contains("ID IN (3,5)", db.Executed[0].CommandText);
        }

        [Fact]
        public void Only_the_checker_named_on_a_target_adjustment_may_audit_it()
        {
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Table("row") };
            var mgr = new SalesTaskManager(User());
            // The DAL field is private, so reflection puts TestDal in place. If that field is
            // renamed, GetField returns null and this line throws before any assertion.
            typeof(SalesTaskManager).GetField("DAL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mgr, new TestDal(db));

            // With both flags true, the check queries the adjustment co-employee table with style
            // Signatary as the current user. One returned row is enough for true.
            Assert.True(mgr.IsCanOP("T9", true, true));
            DbCommand cmd = db.Executed[0];
            Assert.Contains("CRM_SaleTargetAdjustCoEmployee", cmd.CommandText);
            Assert.Equal("00001", cmd.Parameters["@EmployeeTypeID"].Value);
            Assert.Equal("Signatary", cmd.Parameters["@Style"].Value);

            // Switching OnExecute to an empty table makes the same manager answer false. The
            // second command lands at Executed[1] because the first one stays recorded.
            db.OnExecute = cmd2 => Table();
            Assert.False(mgr.IsCanOP("T9", false, false));
            Assert.Contains("CRM_SaleTargetCoEmployee", db.Executed[1].CommandText);
            Assert.Equal("Receiver", db.Executed[1].Parameters["@Style"].Value);
        }

        [Fact]
        public void Progress_records_the_database_refuses_to_delete_keep_their_attachments()
        {
            // The batch answers -1; the user is told to delete the whole task, and the
            // attachments of the records that stay are not touched.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Table(-1) };
            var mgr = new SalesTaskManager(User());
            typeof(SalesTaskManager).GetField("DAL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mgr, new TestDal(db));

            // Assert.Single below shows that the refused delete stops after the batch command,
            // with no further command issued for attachments.
            var ex = Assert.Throws<BusinessException>(() => mgr.SalesTaskRecordRemove("3,5"));

            Assert.Contains("删除进展记录失败", ex.Message);
            Assert.Single(db.Executed);
        }

        [Fact]
        public void A_new_sales_task_detail_takes_the_id_the_procedure_hands_back()
        {
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = cmd =>
                {
                    // The new id comes back through an output parameter. The script writes 57 into
                    // every output parameter and returns no rows, and the DAL must copy that value
                    // into detail.ID.
                    foreach (DbParameter p in cmd.Parameters)
                        if (p.Direction == ParameterDirection.Output) p.Value = 57;
                    return null;
                }
            };
            var detail = new SalesTaskDetailInfo { SalesTaskTypeID = "T1", StatusID = 2 };

            new TestDal(db).InsertSalesTaskDetail(detail);

            Assert.Equal(57, detail.ID);
        }

        [Fact]
        public void A_number_range_with_only_an_upper_bound_becomes_an_upper_limit()
        {
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => Table() };
            var filter = new SalesTaskFilter
            {
                AdvancedConditionList = new List<AdvancedQueryConditionInfo>
                {
                    new AdvancedQueryConditionInfo { FieldName = "Bonus", Condition = "between", DataType = FieldAbstractDataType.Number, Value = null, MaxValue = "50" }
                }
            };

            // Value is null and MaxValue is "50", so the between condition turns into an upper
            // limit inside the @chvCustormCondition string.
            new TestDal(db).SelectSalesTaskList("00001", filter, 1, 20, 0, false);

            Assert.Contains("<= '50'", (string)db.Executed[0].Parameters["@chvCustormCondition"].Value);
        }

        private static DataSet Table(params object[] values)
        {
            // The column is typed object so a test can put an int, a string or nothing in it.
            // Table() with no values gives zero rows, which IsCanOP reads as false.
            var t = new DataTable();
            t.Columns.Add("c", typeof(object));
            foreach (object v in values) t.Rows.Add(v);
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        private class TestDal : SalesTaskManagerDAL
        {
            private readonly Database _db;
            /// <summary>
            /// Overriding DbInstance sends every command this DAL builds to the given Database
            /// instead of the configured one.
            /// </summary>
            public TestDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }
    }
}
