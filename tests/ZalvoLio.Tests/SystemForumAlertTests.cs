/*
 * Unit tests for system-management, forum and alert code. Some tests only check validation
 * messages and row-to-object mapping, and build DataRows by hand. Others run a manager against
 * DalBllTests.FakeDatabase by putting a DAL subclass into the manager's private DAL field through
 * reflection. The fake's OnExecute handler shapes the replies, so each test can check the
 * parameters or the order of commands the manager sends.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the system-management, forum and alert parts (059/111/038) that jobs rest on: what
    /// a saying or an outer-link topic must carry before it reaches the database, how a forum
    /// column's executor/receiver rows and an alert rule are read back, and the lunar year that the
    /// employee lists send to the database.
    /// </summary>
    public class SystemForumAlertTests
    {
        /// <summary>
        /// A plain test user, built fresh for each test.
        /// </summary>
        private static LoginUserInfo User()
        {
            return new LoginUserInfo("00001", "tester", false);
        }

        [Fact]
        public void A_saying_without_content_or_longer_than_500_characters_is_refused_before_the_insert()
        {
            var mgr = new FamousWordsManager(User());

            // Content of exactly 501 characters is the first length past the 500 limit. Add is
            // tested with the empty case and Edit with the long case.
            var empty = Assert.Throws<BusinessException>(() => mgr.Add(new FamousWordsInfo { Content = "" }));
            var tooLong = Assert.Throws<BusinessException>(() => mgr.Edit(new FamousWordsInfo { Content = new string('x', 501) }));

            Assert.Equal("名言内容不能为空。", empty.Message);
            Assert.Equal("名言内容长度不能超过500个字符。", tooLong.Message);
        }

        [Fact]
        public void An_outer_topic_needs_a_title_first_and_then_an_address_before_it_is_saved()
        {
            var mgr = new OuterTopicManager(User());

            // Title and address are both blank here, but the title message is the one expected, so
            // the title is checked first.
            var noTitle = Assert.Throws<BusinessException>(() => mgr.AddOrEdit(new OuterTopicInfo { Title = " ", Url = "" }));
            var noUrl = Assert.Throws<BusinessException>(() => mgr.AddOrEdit(new OuterTopicInfo { Title = "news", Url = "  " }));

            Assert.Equal("文章标题不能为空。", noTitle.Message);
            Assert.Equal("文章链接地址不能为空。", noUrl.Message);
        }

        [Fact]
        public void A_forum_column_range_row_reads_its_use_from_the_stored_name_and_its_kind_from_the_number()
        {
            var table = new DataTable();
            table.Columns.Add("TypeID");
            table.Columns.Add("Name");
            table.Columns.Add("Style");
            table.Columns.Add("UserRange", typeof(int));
            // The use is parsed from the stored name, spelled "Excutor" to match the enum member.
            // UserRange 0 becomes Employee and 1 becomes Duty.
            table.Rows.Add("E01", "张三", "Excutor", 0);
            table.Rows.Add("D01", "经理", "Receiver", 1);

            var executor = new BbsRangeInfo(table.Rows[0]);
            var receiver = new BbsRangeInfo(table.Rows[1]);

            Assert.Equal(FlowUseType.Excutor, executor.UseType);
            Assert.Equal(UserRangeType.Employee, executor.RangeType);
            Assert.Equal(FlowUseType.Receiver, receiver.UseType);
            Assert.Equal(UserRangeType.Duty, receiver.RangeType);
            Assert.Equal("D01", receiver.TypeID);
        }

        [Fact]
        public void An_alert_rule_row_maps_the_stored_object_name_back_to_its_business_object()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Subject");
            table.Columns.Add("CoObject");
            table.Columns.Add("SubCoObject");
            table.Columns.Add("CoObjectTypeID");
            table.Columns.Add("AlertType", typeof(int));
            table.Columns.Add("AlertCondition");
            // CoObject is written with the same DB map the constructor reads it back with, and
            // AlertType is stored as its integer value.
            table.Rows.Add(5, "久未联系", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit), "", "001", (int)SystemAlertType.InterunitNoChange, "30");

            var set = new SystemAlertSet(table.Rows[0]);

            Assert.Equal(5, set.Id);
            Assert.Equal(CrmBizObjectType.Interunit, set.CoObjectType);
            Assert.Equal(SystemAlertType.InterunitNoChange, set.AlertType);
            Assert.Equal("30", set.AlertCondition);
        }

        [Fact]
        public void The_lunar_year_changes_at_the_spring_festival_not_on_the_first_of_january()
        {
            // Spring Festival 2024 fell on 10 February.
            Assert.Equal(2023, new ChinaDateTime(new DateTime(2024, 2, 9)).Year);
            Assert.Equal(2024, new ChinaDateTime(new DateTime(2024, 2, 10)).Year);
            // On 1 January 2024 the lunar year is still 2023.
            Assert.Equal(2023, new ChinaDateTime(new DateTime(2024, 1, 1)).Year);
        }

        [Fact]
        public void An_ip_range_is_stored_as_integers_that_follow_address_order()
        {
            var db = new DalBllTests.FakeDatabase();
            var mgr = new IPAddressManager(User());
            // The manager's private "dal" field is swapped so the insert goes to the fake.
            typeof(IPAddressManager).GetField("dal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, new IpDal(db));
            var range = new IPAddressInfo { StartIP = "1.2.3.4", EndIP = "2.0.0.1" };

            mgr.Add(range);

            Assert.Equal(16909060u, range.StartIPINT);
            Assert.Equal(33554433u, range.EndIPINT);
            // The value is compared through Convert.ToDecimal, so the test holds whatever numeric
            // type the parameter carries.
            Assert.Equal(16909060m, Convert.ToDecimal(db.Executed.Single().Parameters["@StartIPINT"].Value));
        }

        [Fact]
        public void The_product_list_of_a_document_is_sorted_by_the_filter_s_sort_fields()
        {
            // Each command gets back one empty table with an ID column, enough for the list read
            // to finish.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => { var ds = new DataSet(); ds.Tables.Add().Columns.Add("ID"); return ds; } };
            int rowCount;

            new ProductDal(db).SelectCoProductList("00001", new ProductSearchFilter { CoObjectATypeID = "C0001", Keywords = "", SortFields = "Name DESC" }, 1, 20, out rowCount);

            // The filter's SortFields text is passed unchanged as the @SortField parameter.
            Assert.Equal("Name DESC", db.Executed.Single().Parameters["@SortField"].Value);
        }

        [Fact]
        public void A_department_saved_under_its_own_name_is_not_its_own_duplicate()
        {
            // The only department named Sales under 001 is 002 itself: a name check finds it
            // unless it is told to leave 002 out.
            var db = new DalBllTests.FakeDatabase();
            // Text commands stand for the name check: they return department "2" unless @typeId is
            // "002", so the check finds a clash only when it does not leave the edited department
            // out.
            db.OnExecute = cmd =>
            {
                if (cmd.CommandType != CommandType.Text) return null;
                var ds = new DataSet();
                ds.Tables.Add().Columns.Add("ID");
                if (!(cmd.Parameters.Contains("@typeId") && "002".Equals(cmd.Parameters["@typeId"].Value))) ds.Tables[0].Rows.Add("2");
                return ds;
            };
            // Registers a parameter count of 2 for the edit procedure with the fake.
            db.ProcedureParameterCounts["spCRM_DepartmentEdit"] = 2;
            var mgr = new DepartmentManager(User());
            typeof(DepartmentManager).GetField("dmDAL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, new DepartmentDal(db));

            mgr.Edit(new DepartmentTreeNode { TypeID = "002", ParentID = "001", Name = "Sales" });

            // The edit procedure is the last command only if the name check found no clash.
            Assert.Equal("spCRM_DepartmentEdit", db.Executed.Last().CommandText);
        }

        /// <summary>
        /// Overrides DbInstance so the department DAL runs its commands against the fake; the IP
        /// and product DALs below do the same.
        /// </summary>
        private class DepartmentDal : DepartmentManagerDAL
        {
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public DepartmentDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }

        private class IpDal : IPAddressManagerDAL
        {
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public IpDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }

        private class ProductDal : ProductManagerDAL
        {
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public ProductDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }
    }
}
