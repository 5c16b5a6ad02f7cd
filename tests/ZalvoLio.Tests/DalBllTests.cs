/*
 * Runs business managers and data-access classes against an in-memory Enterprise Library Database
 * that records each command and answers with data sets the test scripts through OnExecute. The
 * constructor signs in a session user, and a helper builds a manager and swaps its private
 * data-access field, by reflection, for a subclass whose DbInstance returns the shared
 * FakeDatabase. FakeCommand sends every execute to FakeDatabase.Run, which records the command and
 * returns the scripted answer. OnExecute may also set output parameters, which the code then
 * reads. Tests assert on thrown messages, returned values or recorded commands. Dispose clears
 * HttpContext.Current for the shared "HttpContext" collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.BLL;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the business layer (116) that run before or after its database call, through the
    /// business classes, their data-access classes (123) and the session user of 114. SQL Server
    /// cannot run here, so the data-access class's Database is a stand-in that records each command
    /// and answers it as the test scripts; everything above it is the program's own code.
    /// </summary>
    [Collection("HttpContext")]
    public class DalBllTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Executed starts empty. Tests rely on this
        /// when they assert that no command was run.
        /// </summary>
        private readonly FakeDatabase _db = new FakeDatabase();

        public DalBllTests()
        {
            // The default user is 00001, not an administrator, in department 001. Tests that need
            // an administrator call SignIn again, which replaces HttpContext.Current.
            SignIn(new LoginUserInfo("00001", "tester", false) { DepartmentTypeId = "001" });
        }

        public void Dispose()
        {
            // Leaves no request behind for other tests in the "HttpContext" collection.
            HttpContext.Current = null;
        }

        // ---- login: the error the database reports becomes the message the user sees ----

        [Fact]
        public void Login_reports_an_unknown_account()
        {
            // Sets the login procedure's @Error output to 1. The indexer throws if the command has
            // no @Error parameter, so the test also fails if the data-access class stops declaring
            // it. The manager turns 1 into NOT_FIND_OPERATOR.
            _db.OnExecute = cmd => { cmd.Parameters["@Error"].Value = 1; return new DataSet(); };

            var e = Assert.Throws<BusinessException>(() => Login("nobody", "x"));
            Assert.Equal(UILang.Login.NOT_FIND_OPERATOR, e.Message);
        }

        [Fact]
        public void Login_reports_a_wrong_password()
        {
            // With @Error set to 2, the manager reports ACCOUNTORPASSWRD_ERROR.
            _db.OnExecute = cmd => { cmd.Parameters["@Error"].Value = 2; return new DataSet(); };

            var e = Assert.Throws<BusinessException>(() => Login("tester", "wrong"));
            Assert.Equal(UILang.Login.ACCOUNTORPASSWRD_ERROR, e.Message);
        }

        [Fact]
        public void Login_refuses_a_locked_operator()
        {
            // @Error 0 lets the login go on to read the user row, and the row's IsLockLogin set to
            // true is what gets refused.
            _db.OnExecute = cmd => { cmd.Parameters["@Error"].Value = 0; return UserRow(isLocked: true); };

            var e = Assert.Throws<BusinessException>(() => Login("tester", "right"));
            Assert.Equal(UILang.Login.ISLOCKLOGIN_ERROR, e.Message);
        }

        // ---- tree nodes: validated before the insert, the insert's answer checked after ----

        [Fact]
        public void AppendNode_rejects_a_blank_name_before_the_database()
        {
            // A name of a single space counts as blank. The empty Executed list proves the refusal
            // came before any command.
            var e = Assert.Throws<BusinessException>(() => AppendNode(TreeType.Department, "001", " "));
            Assert.Equal(UILang.CrmCommon.NAME_CONNOT_EMPTY, e.Message);
            Assert.Empty(_db.Executed);
        }

        [Fact]
        public void AppendNode_allows_five_levels_in_a_category_tree()
        {
            // Category codes take five characters a level; a parent at level six is refused.
            var e = Assert.Throws<BusinessException>(() => AppendNode(TreeType.InterunitStyle, new string('1', 30), "A"));
            // The parent id has 30 characters, which at five characters a level is level 30 / 5 =
            // 6. A child there would sit below the fifth level.
            Assert.Equal(UILang.CrmCommon.NAME_LIMIT_5LEVEL, e.Message);
            Assert.Empty(_db.Executed);
        }

        [Fact]
        public void AppendNode_allows_nine_levels_in_the_department_tree()
        {
            // Department codes take three characters a level; a parent at level ten is refused.
            var e = Assert.Throws<BusinessException>(() => AppendNode(TreeType.Department, new string('1', 30), "A"));
            // At three characters a level, the same 30-character parent is at level 30 / 3 = 10. A
            // child there would be past the ninth.
            Assert.Equal(UILang.CrmCommon.NAME_LIMIT_9LEVEL, e.Message);
            Assert.Empty(_db.Executed);
        }

        [Fact]
        public void AppendNode_reports_a_name_the_database_already_holds()
        {
            // The insert procedure answers with an empty @TypeID and a @ReturnValue of 1, which
            // the manager reports as a name that already exists. Returning null makes Run hand
            // back an empty DataSet.
            _db.OnExecute = cmd => { cmd.Parameters["@TypeID"].Value = ""; cmd.Parameters["@ReturnValue"].Value = 1; return null; };

            var e = Assert.Throws<BusinessException>(() => AppendNode(TreeType.Department, "001", "Sales"));
            Assert.Equal(UILang.CrmCommon.NAME_ISEXIST, e.Message);
            // The call must go to spCRM_ExpanTreeAddForMain, and the parent id must travel in
            // @DepartmentTypeID.
            Assert.Equal("spCRM_ExpanTreeAddForMain", _db.Executed[0].CommandText);
            Assert.Equal("001", _db.Executed[0].Parameters["@DepartmentTypeID"].Value);
        }

        [Fact]
        public void A_style_category_check_binds_quoted_ids_without_their_quotes()
        {
            // The ids arrive as one quoted, comma-separated text. The check binds each id as a
            // parameter of its own, so the second id lands in @id1 with its quotes removed.
            new TestTreeCommonManagerDAL(_db).IsCategoryHasObj(TreeType.InterunitStyle, "'00001','00002'");

            Assert.Equal("00002", _db.Executed[0].Parameters["@id1"].Value);
        }

        // ---- forum: the search text the list procedure is given ----

        [Fact]
        public void Topic_search_for_yesterday_asks_for_a_day_offset()
        {
            // Every query answers with an empty table that has an ID column, enough for the list
            // call to complete.
            _db.OnExecute = cmd => Table("ID");
            var filter = new BbsSearchFilter { ScheduledDate = BbsSearchDateType.Yesterday, ColumnTypeID = "001001", SortField = "CreateDate" };

            new TestBBsTopicManagerDAL(_db).SelectTopicList("00001", false, filter);

            // The Yesterday choice reaches the list procedure as SQL text inside @strSearch,
            // holding a day offset of -1 from the current date.
            Assert.Contains("dateadd(dy,-1,getdate())", (string)_db.Executed[0].Parameters["@strSearch"].Value);
        }

        // ---- customer import drafts: only the creator's own ----

        [Fact]
        public void An_import_draft_of_another_user_is_neither_read_nor_deleted()
        {
            // The draft header names creator 00002, while the signed-in user is 00001. Both the
            // read and the delete are refused because of that mismatch.
            var header = new DataTable();
            header.Columns.Add("CreatorTypeID", typeof(string));
            header.Rows.Add("00002");
            var drafts = new DataSet();
            drafts.Tables.Add(header);
            drafts.Tables.Add(new DataTable());
            drafts.Tables[1].Columns.Add("DraftId", typeof(int));
            // Every command gets the same two tables: the header, and an empty table with a
            // DraftId column.
            _db.OnExecute = cmd => drafts;
            var manager = new InterunitDraftManager();
            SetField(manager, "DAL", new TestInterunitDraftManageDAL(_db));

            Assert.Throws<BusinessException>(() => manager.GetDraft(5));
            Assert.Throws<BusinessException>(() => manager.RemoveDraft(5));
            // No recorded command text contains DELETE, so the ownership check runs before any
            // delete.
            Assert.DoesNotContain(_db.Executed, cmd => cmd.CommandText.Contains("DELETE"));
        }

        // ---- rights ----

        [Fact]
        public void An_administrator_has_the_full_operation_mask_without_the_database()
        {
            // An administrator is signed in, so the mask comes from the manager itself. The empty
            // Executed list confirms that no command ran.
            SignIn(new LoginUserInfo("00000", "admin", true));

            OperationRightType right = Rights().GetOperationRight(RightModuleOpType.CUSTOMER);

            Assert.Equal((OperationRightType)0x7FFF1F, right);
            Assert.Empty(_db.Executed);
        }

        [Fact]
        public void A_special_right_is_granted_only_when_the_database_answers_HasRight()
        {
            // Only the @RightID output decides the answer. HasRight grants the right, and None, in
            // the second call, refuses it.
            _db.OnExecute = cmd => { cmd.Parameters["@RightID"].Value = (int)SpecialRightType.HasRight; return null; };
            Assert.True(Rights().HasOperationRight(RightModuleSpecialType.SendGroupMail));

            _db.OnExecute = cmd => { cmd.Parameters["@RightID"].Value = (int)SpecialRightType.None; return null; };
            Assert.False(Rights().HasOperationRight(RightModuleSpecialType.SendGroupMail));

            // The first recorded call carries the signed-in user's id and a @Flag of 3.
            Assert.Equal("00001", _db.Executed[0].Parameters["@chvEmployeeTypeId"].Value);
            Assert.Equal(3, _db.Executed[0].Parameters["@Flag"].Value);
        }

        [Fact]
        public void An_administrator_may_edit_a_single_record_the_per_record_check_does_not_show()
        {
            SignIn(new LoginUserInfo("00000", "admin", true));
            // Both outputs say no: no view and no operation right. The administrator still gets
            // C001 back, so the per-record answer does not limit an administrator.
            _db.OnExecute = cmd => { cmd.Parameters["@canView"].Value = 0; cmd.Parameters["@OpRight"].Value = 0; return null; };
            List<string> cantEditNames;

            List<string> ids = Rights().GetHasEditRightObjects(CrmBizObjectType.CRM_CUSTOMER, new List<string> { "C001" }, out cantEditNames);

            Assert.Equal(new[] { "C001" }, ids);
        }

        // ---- list filters and paging ----

        [Fact]
        public void The_price_list_fills_its_filter_from_the_current_user_before_the_query()
        {
            // The table is empty but has a RecordCount column, enough for the list to be built.
            _db.OnExecute = cmd => Table("RecordCount");
            // The keywords carry spaces at both ends. They reach the procedure trimmed, as "pump".
            var search = new PriceMineFilter { ChvKeywords = "  pump  " };

            Prices().GetListMine(search, 2, 20, 0);

            // spCRM_ProvidePriceListMine takes keywords first, the creator tenth, the page
            // eleventh, the signed flag fourteenth and the page size fifteenth.
            DbParameterCollection p = _db.Executed[0].Parameters;
            Assert.Equal("pump", p["@p0"].Value);
            Assert.Equal("a.CreateDate DESC", p["@p8"].Value);
            Assert.Equal("00001", p["@p9"].Value);
            Assert.Equal(2, p["@p10"].Value);
            Assert.Equal(-1, p["@p13"].Value);
            Assert.Equal(20, p["@p14"].Value);
        }

        [Fact]
        public void The_price_list_takes_its_total_from_the_RecordCount_column()
        {
            // Two rows, each with RecordCount 57. The list holds both rows, but its total comes
            // from the column, 57, not from the row count, 2.
            _db.OnExecute = cmd => Table("RecordCount", 57, 57);

            var list = Prices().GetListMine(new PriceMineFilter(), 1, 30, 0);

            Assert.Equal(2, list.List.Count);
            Assert.Equal(57, list.TotalCount);
        }

        // ---- sales tasks ----

        [Fact]
        public void A_middle_sales_stage_marked_deleted_is_written_as_deleted()
        {
            // Only the middle stage of the three is marked deleted. The alert day and the bonus
            // values ride along unchanged.
            var levels = new List<SaleTaskLevelInfo>
            {
                new SaleTaskLevelInfo { ID = 1, Bonus = 10, Coef = 10, IsDeleted = false },
                new SaleTaskLevelInfo { ID = 2, Bonus = 50, Coef = 50, AlertDate = "3", IsDeleted = true },
                new SaleTaskLevelInfo { ID = 3, Bonus = 100, Coef = 100, IsDeleted = false },
            };

            new TestSaleTaskLevelManageDAL(_db).Update("S01", levels);

            // Spaces are removed before comparing, so layout does not matter. The text must set
            // IsDeleted=1 somewhere and must not contain IsDeleted=0 at all.
            Assert.Contains("IsDeleted=1", _db.Executed[0].CommandText.Replace(" ", ""));
            Assert.DoesNotContain("IsDeleted=0", _db.Executed[0].CommandText.Replace(" ", ""));
        }

        [Fact]
        public void A_new_stage_detail_takes_the_id_the_procedure_hands_back()
        {
            // Every output parameter gets 57, whatever it is named. The new id must therefore be
            // read back from an output parameter into detail.ID.
            _db.OnExecute = cmd =>
            {
                foreach (DbParameter p in cmd.Parameters)
                    if (p.Direction == ParameterDirection.Output) p.Value = 57;
                return null;
            };
            var detail = new SalesTaskDetailInfo { SalesTaskTypeID = "T1", StatusID = 2 };

            new TestSalesTaskManagerDAL(_db).InsertSalesTaskDetail(detail);

            Assert.Equal(57, detail.ID);
        }

        [Fact]
        public void A_number_range_with_only_a_decimal_lower_bound_is_written_as_a_number()
        {
            _db.OnExecute = cmd => Table("RecordCount");
            // A "between" condition with only "1.5" and no upper value must become a numeric lower
            // bound. The bound is expected as ">= 1.5", unquoted, inside @chvCustormCondition,
            // spacing exactly as asserted.
            var filter = new SalesTaskFilter
            {
                AdvancedConditionList = new List<AdvancedQueryConditionInfo>
                {
                    new AdvancedQueryConditionInfo { FieldName = "Bonus", Condition = "between", DataType = FieldAbstractDataType.Number, Value = "1.5" }
                }
            };

            new TestSalesTaskManagerDAL(_db).SelectSalesTaskList(filter, 1, 20, 0, false);

            Assert.Contains("a.[Bonus]   >= 1.5", (string)_db.Executed[0].Parameters["@chvCustormCondition"].Value);
        }

        // ---- ERP balances ----

        [Fact]
        public void A_type_28_voucher_counts_once_as_an_increase_or_a_reduction()
        {
            var manager = new HHDataManager();

            // For type "28" the sign decides the side. -40 adds 0 and reduces by 40, and +30 adds
            // 30. For type "11", -50 still counts as an addition of 50.
            Assert.Equal(0m, manager.GetYingShouAddTotal(-40m, "28"));
            Assert.Equal(40m, manager.GetYingShouReduceTotal(-40m, "28"));
            Assert.Equal(30m, manager.GetYingShouAddTotal(30m, "28"));
            Assert.Equal(50m, manager.GetYingShouAddTotal(-50m, "11"));
        }

        [Fact]
        public void The_V3_opening_balance_is_the_PreTotal_the_procedure_returns()
        {
            // The opening balance is whatever the procedure writes to @PreTotal: 350.25 in, 350.25
            // out.
            _db.OnExecute = cmd => { cmd.Parameters["@PreTotal"].Value = 350.25m; return null; };

            decimal total = new TestV3ManagerDAL(_db).SelectYingShouTotal("0000100001", new DateTime(2024, 1, 1), new DateTime(2024, 3, 31));

            Assert.Equal(350.25m, total);
            Assert.Equal("Gp_GetBeforeAROrAP", _db.Executed[0].CommandText);
            Assert.Equal("0000100001", _db.Executed[0].Parameters["@BtypeId"].Value);
        }

        [Fact]
        public void The_K3_day_book_writes_its_dates_the_same_way_whatever_the_culture()
        {
            _db.OnExecute = cmd => Table("ID");
            // de-DE writes dates day first with dots. The original culture is restored in the
            // finally even if the call throws.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { new TestK3ManagerDAL(_db).SelectErpDayBook("0001", new DateTime(2024, 1, 5), new DateTime(2024, 1, 31)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            // The dates must still come out year-month-day, in doubled single quotes, at the end
            // of @Detail_cond.
            Assert.EndsWith("BETWEEN ''2024-01-05'' AND ''2024-01-31''", (string)_db.Executed[0].Parameters["@Detail_cond"].Value);
        }

        // ---- a read that finds no row, paging parameters ----

        [Fact]
        public void The_name_of_a_department_with_no_row_is_empty()
        {
            var manager = new DepartmentManager();
            // No OnExecute is scripted, so the default answers with an empty DataSet. No row is
            // found and the name comes back as "".
            SetField(manager, "dmDAL", new TestDepartmentManagerDAL(_db));

            Assert.Equal("", manager.GetDepartmentName("009"));
        }

        [Fact]
        public void A_department_saved_under_its_own_name_is_not_its_own_duplicate()
        {
            // The only department named Sales under 001 is 002 itself: a name check finds it
            // unless it is told to leave 002 out.
            _db.OnExecute = cmd => cmd.CommandType != CommandType.Text ? null
                : cmd.Parameters.Contains("@typeId") && "002".Equals(cmd.Parameters["@typeId"].Value) ? Table("ID") : Table("ID", 2);
            // Gives the edit procedure two derived parameters to fill from its value list.
            _db.ProcedureParameterCounts["spCRM_DepartmentEdit"] = 2;
            var manager = new DepartmentManager();
            SetField(manager, "dmDAL", new TestDepartmentManagerDAL(_db));

            manager.Edit(new DepartmentTreeNode { TypeID = "002", ParentID = "001", Name = "Sales" });

            // The last recorded command must be the edit procedure, which shows the name check did
            // not stop it.
            Assert.Equal("spCRM_DepartmentEdit", _db.Executed[_db.Executed.Count - 1].CommandText);
        }

        [Fact]
        public void The_service_analysis_sends_the_page_number_and_the_page_size_in_their_own_parameters()
        {
            // Sets the @RowCount output to 0 and answers with an empty ID table.
            _db.OnExecute = cmd => { cmd.Parameters["@RowCount"].Value = 0; return Table("ID"); };
            int rowCount;

            new TestInterunitAnalyzeManageDAL(_db).SelectCoServiceAnalyzeData(new CoServiceAnalyzeFilter(), 2, 20, out rowCount);

            Assert.Equal(2, _db.Executed[0].Parameters["@nPageNo "].Value);
            Assert.Equal(20, _db.Executed[0].Parameters["@nPageSize "].Value);
        }

        [Fact]
        public void A_sales_log_export_page_holds_no_more_rows_than_the_page_size()
        {
            // 096's copy of the procedure call sends 24 values, so this one's 22 are cached apart.
            var db = new FakeDatabase("sales123") { OnExecute = cmd => Table("ID", 1, 2, 3, 4, 5, 6, 7, 8) };
            db.ProcedureParameterCounts["spCRM_SalesRegisterListForExport"] = 22;
            int totalCount;

            // Page 1 with a page size of 3 over the 8 rows must keep 3 rows and report 8 as the
            // total.
            var page = new TestSalesLogManagerDAL(db).SelectSalesLogListForExport(new ExchangeLogListFilter(), 1, 3, 0, out totalCount);

            Assert.Equal(3, page.Rows.Count);
            Assert.Equal(8, totalCount);
        }

        // ---- custom reports: the pivot column names split into header rows ----

        [Fact]
        public void A_pivot_report_s_column_names_are_split_into_header_cells()
        {
            // One row field, two pivot columns, then the four trailing columns the helper skips.
            var report = new DataTable();
            // Dept is the row field. The two "year-quarter" names are the pivot columns, and the
            // last four columns are skipped.
            foreach (var c in new[] { "Dept", "2024-Q1", "2024-Q2", "_Sum", "_Count", "_ReportFlag", "_RowFlag" })
                report.Columns.Add(c);
            report.Rows.Add("A", "1", "2", "3", "2", "1", "0");
            report.Rows.Add("B", "4", "5", "9", "2", "1", "0");
            var rowFields = new DataTable();
            rowFields.Columns.Add("displayname");
            rowFields.Rows.Add("Dept");

            // Dept matches the row-field table's displayname, so only the pivot columns become
            // header entries. The first index is the pivot column, and the second is the piece of
            // its name split at '-'.
            string[,] header = new CustomReportConditonlManager().GetReportAllcols(report, rowFields);

            // "2024-Q1" splits into "2024" at [0,0] and "Q1" at [0,1]. "2024-Q2" puts "Q2" at
            // [1,1].
            Assert.Equal("2024", header[0, 0]);
            Assert.Equal("Q1", header[0, 1]);
            Assert.Equal("Q2", header[1, 1]);
        }

        // ---- holidays: the lunar date each festival is looked up by ----

        [Fact]
        public void Each_festival_is_looked_up_by_its_own_lunar_date()
        {
            var dal = new TestExceptionTimeManagerDAL(_db);
            var myTaskDal = new TestMyTaskExceptionTimeManagerDAL(_db);
            // Both data-access classes look up each festival in turn, so six commands are recorded
            // in pairs.
            foreach (var festival in new[] { FestivalType.Spring, FestivalType.DragonBoat, FestivalType.MiddleAutumn })
            {
                dal.GetChineseFestivalDate(festival, 2024);
                myTaskDal.GetChineseFestivalDate(festival, 2024);
            }

            // @ComputeDate is read from each recorded command in call order. Each festival must be
            // looked up by its own date, the same in both classes.
            Assert.Equal(new object[] { "2009-12-30", "2009-12-30", "2009-5-5", "2009-5-5", "2009-8-15", "2009-8-15" },
                _db.Executed.ConvertAll(cmd => cmd.Parameters["@ComputeDate"].Value));
        }

        // ---- car use analysis: the signing records each bill type is looked up under ----

        [Fact]
        public void The_car_use_analysis_looks_up_signing_under_each_bill_s_own_type()
        {
            _db.OnExecute = cmd => Table("ID");
            // CarManagerDAL is found by name in CarManager's assembly, and its DbInstance is
            // swapped through the private _DbInstance field that CrmDalBase declares.
            object dal = Activator.CreateInstance(typeof(ZalvoLio.OA.CarManager).Assembly.GetType("ZalvoLio.OA.CarManagerDAL"));
            typeof(CrmDalBase).GetField("_DbInstance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dal, _db);

            // Both methods are called with the same arguments, so only the bill type in
            // @cobjectType tells the two lookups apart.
            dal.GetType().GetMethod("UseAnalysisDataDetailMaintainList").Invoke(dal, new object[] { 1, DateTime.Today });
            dal.GetType().GetMethod("UseAnalysisDataDetailCarUseApplyList").Invoke(dal, new object[] { 1, DateTime.Today });

            Assert.Equal("CarMaintainBill", _db.Executed[0].Parameters["@cobjectType"].Value);
            Assert.Equal("CarUseApplyBill", _db.Executed[1].Parameters["@cobjectType"].Value);
        }

        // ---- helpers ----

        private LoginUserInfo Login(string account, string password)
        {
            var manager = new UserManager();
            // Each helper below builds a new manager and swaps in a data-access class over _db, so
            // its commands are recorded.
            SetField(manager, "DAL", new TestUserManagerDAL(_db));
            return manager.Login(account, password);
        }

        private string AppendNode(TreeType type, string parentId, string name)
        {
            var manager = new TreeCommonManager(type);
            SetField(manager, "DAL", new TestTreeCommonManagerDAL(_db));
            return manager.AppendNode(new TreeNodeInfo { Type = type, ParentID = parentId, Name = name });
        }

        private RightManager Rights()
        {
            var manager = new RightManager();
            SetField(manager, "DAL", new TestRightManageDAL(_db));
            return manager;
        }

        private PriceManager Prices()
        {
            // The count must be registered before the first call, because the parameters are
            // derived from it.
            _db.ProcedureParameterCounts["spCRM_ProvidePriceListMine"] = 17;
            var manager = new PriceManager();
            SetField(manager, "dal", new TestPriceManagerDAL(_db));
            return manager;
        }

        private static void SetField(object target, string name, object value)
        {
            // GetField with NonPublic only finds fields declared on the target's own runtime type,
            // not private fields of its base classes. An unknown name gives null, and SetValue
            // then throws.
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(target, value);
        }

        /// <summary>A request whose session holds the given user, as the login page leaves it.</summary>
        private static void SignIn(LoginUserInfo user)
        {
            // Builds a request with a session that holds the user under CRM_USERINFO. With a null
            // user, the session holds no user.
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            if (user != null)
            {
                items["CRM_USERINFO"] = user;
            }
            var session = new HttpSessionStateContainer("test", items, new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
        }

        private static DataSet UserRow(bool isLocked)
        {
            // Only the columns the login reads are created. Columns not set in the row stay
            // DBNull.
            var t = new DataTable();
            foreach (var c in new[] { "LoginName", "TypeID", "SerialNumber", "Name", "IP", "Department", "DepartmentName", "LockNum" })
                t.Columns.Add(c, typeof(string));
            t.Columns.Add("IsAdmin", typeof(bool));
            t.Columns.Add("IsLockLogin", typeof(bool));
            t.Columns.Add("OpenLock", typeof(bool));
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("UserRank", typeof(int));
            t.Columns.Add("LastEditPassWordTime", typeof(DateTime));
            DataRow r = t.NewRow();
            r["LoginName"] = "tester"; r["TypeID"] = "00001"; r["IsAdmin"] = false; r["IsLockLogin"] = isLocked;
            r["OpenLock"] = false; r["ID"] = 7; r["UserRank"] = 0; r["LastEditPassWordTime"] = DateTime.Today;
            t.Rows.Add(r);
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// One int column with a row per value. With no values, the table is empty but still has
        /// its column.
        /// </summary>
        internal static DataSet Table(string column, params object[] values)
        {
            var t = new DataTable();
            t.Columns.Add(column, typeof(int));
            foreach (object v in values) t.Rows.Add(v);
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// Each Test…DAL subclass only overrides DbInstance to return the given Database, so the
        /// inherited code builds its commands on FakeDatabase.
        /// </summary>
        private class TestUserManagerDAL : UserManagerDAL
        {
            private readonly Database _db;
            public TestUserManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestTreeCommonManagerDAL : TreeCommonManagerDAL
        {
            private readonly Database _db;
            public TestTreeCommonManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestRightManageDAL : RightManageDAL
        {
            private readonly Database _db;
            public TestRightManageDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestInterunitDraftManageDAL : InterunitDraftManageDAL
        {
            private readonly Database _db;
            public TestInterunitDraftManageDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestSaleTaskLevelManageDAL : SaleTaskLevelManageDAL
        {
            private readonly Database _db;
            public TestSaleTaskLevelManageDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestSalesTaskManagerDAL : SalesTaskManagerDAL
        {
            private readonly Database _db;
            public TestSalesTaskManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestBBsTopicManagerDAL : BBsTopicManagerDAL
        {
            private readonly Database _db;
            public TestBBsTopicManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestV3ManagerDAL : V3ManagerDAL
        {
            private readonly Database _db;
            public TestV3ManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestSalesLogManagerDAL : SalesLogManagerDAL
        {
            private readonly Database _db;
            public TestSalesLogManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestK3ManagerDAL : K3ManagerDAL
        {
            private readonly Database _db;
            public TestK3ManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestPriceManagerDAL : PriceManagerDAL
        {
            private readonly Database _db;
            public TestPriceManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestDepartmentManagerDAL : DepartmentManagerDAL
        {
            private readonly Database _db;
            public TestDepartmentManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestInterunitAnalyzeManageDAL : InterunitAnalyzeManageDAL
        {
            private readonly Database _db;
            public TestInterunitAnalyzeManageDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestExceptionTimeManagerDAL : ExceptionTimeManagerDAL
        {
            private readonly Database _db;
            public TestExceptionTimeManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        /// <summary>
        /// Another ExceptionTimeManagerDAL, from the MyTask namespace, wrapped in the same way.
        /// </summary>
        private class TestMyTaskExceptionTimeManagerDAL : ZalvoLio.Business.MyTask.ExceptionTimeManagerDAL
        {
            private readonly Database _db;
            public TestMyTaskExceptionTimeManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        /// <summary>
        /// The Enterprise Library Database over an in-memory provider: every command is recorded,
        /// and OnExecute sets its output values and gives the result sets (null for none).
        /// </summary>
        internal class FakeDatabase : Database
        {
            /// <summary>
            /// Commands are kept in execution order, which the tests read by index. The default
            /// answer is an empty DataSet.
            /// </summary>
            public readonly List<DbCommand> Executed = new List<DbCommand>();
            public Func<DbCommand, DataSet> OnExecute = cmd => new DataSet();

            public FakeDatabase() : this("test") { }

            /// <summary>A database of its own name: the parameter counts of its stored procedures are cached apart.</summary>
            public FakeDatabase(string database) : this(new FakeFactory(), "Server=127.0.0.1;Database=" + database) { }

            /// <summary>
            /// The factory gets its Owner once the base Database is built, so every command it
            /// creates can route back to Run.
            /// </summary>
            private FakeDatabase(FakeFactory factory, string connectionString) : base(connectionString, factory)
            {
                factory.Owner = this;
            }

            protected override string BuildParameterName(string name)
            {
                // Adds '@' unless the name is empty or already has one, so "Name" becomes "@Name".
                return string.IsNullOrEmpty(name) || name[0] == '@' ? name : "@" + name;
            }

            /// <summary>How many parameters each stored procedure called with a value list takes.</summary>
            public readonly Dictionary<string, int> ProcedureParameterCounts = new Dictionary<string, int>();

            protected override void DeriveParameters(DbCommand discoveryCommand)
            {
                int count;
                ProcedureParameterCounts.TryGetValue(discoveryCommand.CommandText, out count);
                for (int i = 0; i < count; i++)
                {
                    discoveryCommand.Parameters.Add(new SqlParameter("@p" + i, null));
                }
            }

            public DataSet Run(DbCommand command)
            {
                // The command is recorded before the script runs, so it is recorded even if
                // OnExecute throws. A null answer becomes an empty DataSet.
                Executed.Add(command);
                return OnExecute(command) ?? new DataSet();
            }
        }

        internal class FakeFactory : DbProviderFactory
        {
            public FakeDatabase Owner;
            public override DbConnection CreateConnection() { return new FakeConnection(); }
            public override DbCommand CreateCommand() { return new FakeCommand(this); }
            /// <summary>
            /// SqlParameter, because the commands keep their parameters in a
            /// SqlParameterCollection, which accepts only SqlParameter.
            /// </summary>
            public override DbParameter CreateParameter() { return new SqlParameter(); }
            public override DbDataAdapter CreateDataAdapter() { return new FakeAdapter(); }
        }

        internal class FakeAdapter : DbDataAdapter { }

        internal class FakeCommand : DbCommand
        {
            private readonly FakeFactory _factory;
            /// <summary>
            /// The SqlCommand is used only for its parameter collection. It is never executed.
            /// </summary>
            private readonly SqlCommand _parameters = new SqlCommand();
            public FakeCommand(FakeFactory factory) { _factory = factory; }
            public override string CommandText { get; set; }
            public override int CommandTimeout { get; set; }
            public override CommandType CommandType { get; set; }
            public override bool DesignTimeVisible { get; set; }
            public override UpdateRowSource UpdatedRowSource { get; set; }
            protected override DbConnection DbConnection { get; set; }
            protected override DbParameterCollection DbParameterCollection { get { return _parameters.Parameters; } }
            protected override DbTransaction DbTransaction { get; set; }
            public override void Cancel() { }
            public override void Prepare() { }
            protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                DataSet ds = _factory.Owner.Run(this);
                var tables = new DataTable[ds.Tables.Count];
                ds.Tables.CopyTo(tables, 0);
                // DataTableReader refuses an empty table array, so an answer with no tables reads
                // as one empty table.
                return tables.Length == 0 ? new DataTableReader(new DataTable()) : new DataTableReader(tables);
            }

            public override int ExecuteNonQuery()
            {
                // Always reports one affected row, whatever the script does.
                _factory.Owner.Run(this);
                return 1;
            }

            public override object ExecuteScalar()
            {
                DataSet ds = _factory.Owner.Run(this);
                // The first column of the first row, or null when there is no table or no row.
                return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0] : null;
            }
        }
    }
}
