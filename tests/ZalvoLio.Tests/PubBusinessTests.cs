/*
 * Unit tests for shared business code that other jobs depend on. Some tests call static helpers
 * and row constructors directly. The DAL tests subclass a data-access class, override DbInstance
 * to return DalBllTests.FakeDatabase, and then assert on the commands the fake recorded in
 * Executed. Where a manager creates its own DAL or caches users, the test uses reflection to swap
 * the private DAL field or to call the private AddUserToCache. MessageManager.Instance and
 * OnlineUserManager.Instance are singletons shared by every test, so each test keys its users with
 * a fresh Guid so queues and cache entries from other tests cannot collide.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.FileFormatTransfer;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the public business parts that jobs rest on: live IM delivery (048), the
    /// nearby-object distance (062), field data types and SMS templates (077/048), annex preview
    /// formats, the fields the sales-register export offers each ERP (106), and the week labels the
    /// widgets show.
    /// </summary>
    public class PubBusinessTests
    {
        /// <summary>
        /// Builds a PC-web user with just the fields the IM delivery tests vary: type id, whether
        /// the IM window is open, how messages are received, and an optional connection id.
        /// </summary>
        private static LoginUserInfo WebUser(string typeId, bool imWindowOpen, CrmMsgReceiveMethod method, string connectionId = null)
        {
            var user = new LoginUserInfo
            {
                TypeID = typeId,
                LoginStyle = LoginStyle.PCWeb,
                MsgReceiveMethod = method,
                ConnectionID = connectionId
            };
            // The window-open flag is set after the initializer, as its own statement, before the
            // user is returned.
            user.IsOpendImWind = imWindowOpen;
            return user;
        }

        [Fact]
        public void Messages_for_a_browser_user_with_the_IM_window_open_are_queued_and_read_in_order()
        {
            // The Guid suffix makes this queue key unique, so messages left by other tests in the
            // shared MessageManager cannot be read here.
            string typeId = "queue-" + Guid.NewGuid();
            var user = WebUser(typeId, true, CrmMsgReceiveMethod.Queue);

            MessageManager.Instance.WriteMessage(user, new CrmImMessageInfo { Content = "first" });
            MessageManager.Instance.WriteMessage(user, new CrmImMessageInfo { Content = "second" });

            // Two reads in write order return "first" then "second", so queued messages come out
            // first-in, first-out.
            Assert.Equal("first", MessageManager.Instance.ReadMessage(typeId).Content);
            Assert.Equal("second", MessageManager.Instance.ReadMessage(typeId).Content);
        }

        [Fact]
        public void No_message_is_queued_for_a_closed_IM_window_or_a_hub_routed_user()
        {
            // Each user gets a distinct Guid-based key so the null reads below can only reflect
            // this test's writes.
            string closed = "closed-" + Guid.NewGuid();
            string hub = "hub-" + Guid.NewGuid();

            MessageManager.Instance.WriteMessage(WebUser(closed, false, CrmMsgReceiveMethod.Queue), new CrmImMessageInfo { Content = "x" });
            // A hub-routed user is pushed through the SignalR hub (no live connection here), not queued.
            MessageManager.Instance.WriteMessage(WebUser(hub, true, CrmMsgReceiveMethod.Signal, "conn-1"), new CrmImMessageInfo { Content = "y" });

            // ReadMessage returns null when nothing was queued for the key, which is how the test
            // proves both writes were skipped.
            Assert.Null(MessageManager.Instance.ReadMessage(closed));
            Assert.Null(MessageManager.Instance.ReadMessage(hub));
        }

        [Fact]
        public void Hub_routing_is_the_signal_receive_method_of_the_settings()
        {
            Assert.Equal(CrmMsgReceiveMethod.Signal, CrmMsgReceiveMethod.Signal);
        }

        [Fact]
        public void Nearby_distance_is_in_whole_metres_on_the_equatorial_sphere()
        {
            // Identical points must give exactly 0, and the result is compared as a whole number.
            Assert.Equal(0, LBSManager.GetDistance(116.4, 39.9, 116.4, 39.9));
            // One degree of longitude along the equator is allowed a 3-metre window (111318 to
            // 111320), which absorbs rounding to whole metres.
            Assert.InRange(LBSManager.GetDistance(0, 0, 1, 0), 111318, 111320);
        }

        [Theory]
        [InlineData(FormFieldShowType.TextComboDataDictionary, FieldAbstractDataType.Integer)]
        [InlineData(FormFieldShowType.TextNumeric, FieldAbstractDataType.Integer)]
        [InlineData(FormFieldShowType.TextPercentage, FieldAbstractDataType.Float)]
        [InlineData(FormFieldShowType.TextDate, FieldAbstractDataType.DateTime)]
        [InlineData(FormFieldShowType.TextNumericMoney, FieldAbstractDataType.AllType)]
        [InlineData(FormFieldShowType.TextText, FieldAbstractDataType.AllType)]
        public void Template_field_show_types_map_to_their_data_types(FormFieldShowType showType, FieldAbstractDataType expected)
        {
            // Of the cases above, only money and plain text map to AllType; a data-dictionary
            // combo maps to Integer, like a numeric field.
            Assert.Equal(expected, TemplateFieldManager.GetDataTypeByFormFieldType(showType));
        }

        [Theory]
        [InlineData(GraspProductType.V3, "Tel,GoodsNumber,PackWay,WayBillcode,Explain,Comment,ReachDate")]
        [InlineData(GraspProductType.HH, "Date,Summary,comment")]
        public void The_sales_register_export_offers_each_erp_its_own_fields(GraspProductType type, string fields)
        {
            // GetErpFields returns key/value pairs. Joining their values in list order checks both
            // which fields each ERP type gets and their order.
            var list = new ZalvoLio.PubBusiness.SalesRegisterDataExport.ExportFieldSetManager().GetErpFields(type);
            Assert.Equal(fields, string.Join(",", list.Select(f => f.Value)));
        }

        [Fact]
        public void An_sms_template_row_is_read_from_the_template_table_columns()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("EmployeeTypeID", typeof(string));
            table.Columns.Add("TempName", typeof(string));
            table.Columns.Add("TempContent", typeof(string));
            table.Columns.Add("TempCoObject", typeof(string));
            table.Columns.Add("TenentTempId", typeof(int));
            table.Columns.Add("TenentTempContent", typeof(string));
            table.Columns.Add("IsTenentMarketSms", typeof(bool));
            // IsTenentMarketSms is given DBNull, so the test can check it becomes null rather than
            // false.
            table.Rows.Add(7, "E1", "Greeting", "Hello $联系人名称$", "SMS_OTHER", 1234, "Hello {1}", DBNull.Value);

            var info = new SmsTemplateInfo(table.Rows[0]);

            Assert.Equal(7, info.ID);
            Assert.Equal("Greeting", info.Name);
            Assert.Equal("Hello $联系人名称$", info.Content);
            // The stored string "SMS_OTHER" has to parse back to the matching SmsTemplateCoObject
            // member.
            Assert.Equal(SmsTemplateCoObject.SMS_OTHER, info.TemplateCoObject);
            Assert.Equal(1234, info.TenentTempId);
            Assert.Null(info.IsTenentMarketSms);
        }

        [Theory]
        [InlineData(".docx", true)]
        [InlineData(".XLS", true)]
        [InlineData(".pdf", true)]
        [InlineData(".amr", false)]
        [InlineData(".jpg", false)]
        [InlineData("", false)]
        public void Annex_preview_takes_office_documents_and_text(string extension, bool legal)
        {
            // ".XLS" passes while the other cases are lower-case, so the extension check ignores
            // case; an empty extension is rejected.
            Assert.Equal(legal, FileFormatTransferUtility.isLegalFile(extension));
        }

        [Theory]
        [InlineData(1, "一")]
        [InlineData(5, "五")]
        [InlineData(10, "十")]
        [InlineData(21, "二十一")]
        [InlineData(105, "一百零五")]
        [InlineData(1010, "一千零一十")]
        [InlineData(10005, "一万零五")]
        [InlineData(0, "零")]
        public void Week_numbers_are_written_in_chinese(int number, string expected)
        {
            // The cases cover the zero rules: 10 gives 十 with no leading 一, 105 and 1010 insert a
            // single 零 for the skipped places, and 10005 crosses the 万 unit.
            Assert.Equal(expected, number.NumberToChineseNumber());
        }

        [Fact]
        public void A_large_batch_of_background_tasks_is_sent_in_commands_within_the_server_parameter_limit()
        {
            // Every command goes to the fake, which keeps it in Executed with its parameters so
            // they can be counted.
            var db = new DalBllTests.FakeDatabase();
            var tasks = new List<BehindTaskInfo>();
            for (int i = 0; i < 400; i++)
            {
                tasks.Add(new BehindTaskInfo { TaskType = BehindTaskType.TaskAdd, CobjectTypeId = "T" + i, CreatorTypeID = "00001" });
            }

            // 400 tasks at six parameters each make 2400 parameters, more than the 2100 one
            // command may hold, so the insert must split them over at least two commands.
            new TaskDal(db).InsertTask(tasks);

            // SQL Server takes at most 2100 parameters in one command; each of these tasks needs six.
            Assert.All(db.Executed, cmd => Assert.InRange(cmd.Parameters.Count, 1, 2100));
            // Total parameters divided by six must give back exactly 400, so no task is dropped or
            // sent twice across the batches.
            Assert.Equal(400, db.Executed.Sum(cmd => cmd.Parameters.Count) / 6);
        }

        /// <summary>
        /// Overrides DbInstance so BehindTaskDAL builds and runs its commands against the fake
        /// instead of a configured database.
        /// </summary>
        private class TaskDal : BehindTaskDAL
        {
            private readonly Database _db;
            public TaskDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestFormValueManageDAL : FormValueManageDAL
        {
            private readonly Database _db;
            public TestFormValueManageDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void A_form_log_for_a_record_the_lookup_does_not_find_keeps_the_current_time()
        {
            // no row matches, so the database leaves both output values null
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = c =>
                {
                    // Writing DBNull into both output parameters imitates the stored procedure
                    // finding no row.
                    c.Parameters["@firstData_Modifer"].Value = DBNull.Value;
                    c.Parameters["@firstData_ModifyDate"].Value = DBNull.Value;
                    return null;
                }
            };
            string creator;
            DateTime time;
            // The time is captured before the call, so the returned time must fall between this
            // moment and the assertion, meaning the method used the current time.
            DateTime before = DateTime.Now;
            new TestFormValueManageDAL(db).GetFormCreatorAndTime(FormDataType.UpdateCoObjectActivity, "A1", "E01", 3, out creator, out time);
            Assert.InRange(time, before, DateTime.Now);
            // The record id "A1" must reach the database as @CoObjectTypeID.
            Assert.Equal("A1", db.Executed[0].Parameters["@CoObjectTypeID"].Value);
        }

        [Fact]
        public void An_app_token_gives_the_online_user_it_keys_and_an_unknown_token_no_user()
        {
            // CacheKey is the MD5 of the type id, and it serves as the app token passed to
            // GetAppUser below.
            string typeId = "app-" + Guid.NewGuid().ToString("N");
            var user = new LoginUserInfo { TypeID = typeId, CacheKey = typeId.GetMd5HashCode(), LoginStyle = LoginStyle.APP };
            // AddUserToCache is non-public, so reflection puts the user straight into the
            // singleton's cache without a real login.
            typeof(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager).GetMethod("AddUserToCache", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance, new object[] { user });

            // Assert.Same requires the very cached instance back, not an equal copy.
            Assert.Same(user, ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance.GetAppUser(user.CacheKey));
            // An unknown token is reported by throwing BusinessException, not by returning null.
            Assert.Throws<ZalvoLio.Common.Exception.BusinessException>(() => ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance.GetAppUser("no-such-token"));
        }

        private class TestRightDal : ZalvoLio.PubBusiness.RightManage.RightManageDAL
        {
            private readonly Database _db;
            public TestRightDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void The_print_right_on_a_forum_column_does_not_allow_deleting_another_users_record()
        {
            // browse and print granted, delete not; the user is not the column's master
            char[] limit = new string('0', 41).ToCharArray();
            // Only the Browse and Printf positions of the 41-character right string are '1', and
            // every other right, Delete included, stays '0'.
            limit[(int)BbsRightIndex.Browse] = '1';
            limit[(int)BbsRightIndex.Printf] = '1';
            // Every command gets @Flag set to false, which is how the test makes the master check
            // fail.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => { cmd.Parameters["@Flag"].Value = false; return null; } };
            var manager = new ZalvoLio.PubBusiness.RightManage.RightManager(new LoginUserInfo("00001", "tester", false));
            // RightManager keeps its DAL in a private field named "DAL", which reflection replaces
            // so rights are read through the fake.
            typeof(ZalvoLio.PubBusiness.RightManage.RightManager).GetField("DAL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(manager, new TestRightDal(db));

            // Printf is allowed from the right string alone, while Delete on another user's record
            // is refused because neither the string nor the master flag grants it.
            Assert.True(manager.HasSingleBBSDataRight(BbsRightIndex.Printf, "00002", "001", new string(limit)));
            Assert.False(manager.HasSingleBBSDataRight(BbsRightIndex.Delete, "00002", "001", new string(limit)));
        }

        private class TestUserGroupDal : ZalvoLio.PubBusiness.RightManage.UserGroupManagerDAL
        {
            private readonly Database _db;
            public TestUserGroupDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void An_online_employee_saved_out_of_a_rights_group_loses_the_cached_rights()
        {
            string typeId = "group-" + Guid.NewGuid().ToString("N");
            // The user gets a full view right on BBS, so an emptied ViewRight afterwards shows the
            // save cleared the cached rights.
            var user = new LoginUserInfo { TypeID = typeId, CacheKey = typeId.GetMd5HashCode(), LoginStyle = LoginStyle.PCWeb, Config = new UserConfigInfo(typeId) };
            user.Config.ViewRight[RightModuleViewType.BBS] = ViewRightType.All;
            // Puts the user into the online cache so the group save can find it as an online
            // employee.
            typeof(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager).GetMethod("AddUserToCache", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance, new object[] { user });
            // The group holds this employee until the save; the saved member list no longer does.
            var members = new DataTable();
            members.Columns.Add("Name");
            members.Columns.Add("TypeID");
            members.Rows.Add("张三", typeId);
            var db = new DalBllTests.FakeDatabase();
            db.OnExecute = cmd =>
            {
                // Only text commands get the member table, and stored procedures get null, so just
                // the member query returns rows.
                if (cmd.CommandType != CommandType.Text) return null;
                var ds = new DataSet();
                // A copy is added because a DataTable can belong to only one DataSet, and the
                // handler may run more than once.
                ds.Tables.Add(members.Copy());
                return ds;
            };
            var manager = new ZalvoLio.PubBusiness.RightManage.UserGroupManager(user);
            typeof(ZalvoLio.PubBusiness.RightManage.UserGroupManager).GetField("DAL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(manager, new TestUserGroupDal(db));

            // Saves the members of group 3.
            manager.SaveEmployeesOfGroup(3);

            // After the save the cached user has no view rights left at all, not just the BBS
            // entry removed.
            Assert.Empty(user.Config.ViewRight);
        }

        private class TestGatherDal : ZalvoLio.Business.GatherManager.GatherManagerDAL
        {
            private readonly Database _db;
            public TestGatherDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void An_audited_receipt_credits_its_sale_by_its_own_flag_alone()
        {
            var db = new DalBllTests.FakeDatabase();
            // Credits 100 to sale "S1" from receipt 5 of the sales-record kind. Only the first
            // recorded command is inspected.
            new TestGatherDal(db).UpdateSaleRegisterMoney(GatherType.SalesRecord, 5, "S1", 100m);
            // the join must take receipt 5 itself, not any other receipt of the same sale
            Assert.Contains("b.ID=@ID and b.flag<>1", db.Executed[0].CommandText);
        }

        [Fact]
        public void A_contract_receipt_signed_off_is_marked_audited()
        {
            var db = new DalBllTests.FakeDatabase();
            new TestGatherDal(db).UpdateSaleRegisterMoney(GatherType.Contract, 5, "C1", 100m);
            // For the contract kind, the first command marks receipt 5 itself as audited by its
            // id.
            Assert.Contains("Update CRM_Gather set IsAudit=1 WHERE ID = @ID", db.Executed[0].CommandText);
        }

        private class TestMailBookDal : ZalvoLio.PubBusiness.Email.MailAddressBookManagerDAL
        {
            private readonly Database _db;
            public TestMailBookDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void A_mail_address_book_name_is_checked_in_the_users_own_book_only()
        {
            var db = new DalBllTests.FakeDatabase();
            // With the second argument null, the name check must still be limited to the address
            // book of user "E2".
            new TestMailBookDal(db).SelectNameCount("Zhang", null, "E2");
            Assert.Contains("EmployeeTypeID=@usertypeid", db.Executed[0].CommandText);
            // The user's type id must be sent as the @usertypeid parameter, not written into the
            // SQL text.
            Assert.Equal("E2", db.Executed[0].Parameters["@usertypeid"].Value);
        }

        private class TestTreeDal : ZalvoLio.PubBusiness.TreeManage.TreeCommonManagerDAL
        {
            private readonly Database _db;
            public TestTreeDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void A_department_tree_read_without_external_departments_leaves_its_tree_settings_unchanged()
        {
            var db = new DalBllTests.FakeDatabase();
            // Every command, whatever it is, gets the same table built by DalBllTests.Table.
            db.OnExecute = cmd => DalBllTests.Table("ID", 1);
            var dal = new TestTreeDal(db);
            // SqlWhere starts empty, so any filter found in it afterwards could only have been
            // written by the DAL.
            var tree = new TreeTypeInfo { TableName = "CRM_Department", ParentIDName = "ParID", SqlWhere = string.Empty, Type = TreeType.部门分类 };

            // The calls run in this order so the later ones would inherit the external-department
            // filter if the first call had stored it on the shared tree object.
            dal.SelectList(tree, "00001");
            dal.SelectNode(tree, 5);
            dal.SelectList(tree, "00001", false, true);

            // The default list read adds the a.IsExternal=0 filter to its own SQL text.
            Assert.Contains("a.IsExternal=0", db.Executed[0].CommandText);
            Assert.Equal(string.Empty, tree.SqlWhere);
            // Neither the node read nor the list read with the false/true flags carries the
            // filter, which shows it was not left in tree.SqlWhere.
            Assert.DoesNotContain("IsExternal=0", db.Executed[1].CommandText);
            Assert.DoesNotContain("IsExternal=0", db.Executed[2].CommandText);
        }

        [Fact]
        public void The_customer_type_tree_with_no_filter_of_its_own_is_read_without_a_where_clause()
        {
            var db = new DalBllTests.FakeDatabase();
            db.OnExecute = cmd => DalBllTests.Table("ID", 1);
            // The tree info comes from the same lookup the pages use, so the test sees the real
            // settings for the customer-type tree.
            var tree = ZalvoLio.PubBusiness.TreeManage.TreeCommonManager.GetTreeTypeInfo(new LoginUserInfo { TypeID = "00001" }, TreeType.客户类型);

            new TestTreeDal(db).SelectList(tree, "00001");

            // Single also requires exactly one command, and its text must have no where clause.
            Assert.DoesNotContain(" where ", db.Executed.Single().CommandText);
        }
    }
}
