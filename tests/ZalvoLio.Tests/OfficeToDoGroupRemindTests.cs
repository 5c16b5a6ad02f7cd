/*
 * Runs several business objects up to their data calls against DalBllTests.FakeDatabase, which
 * records each executed command in Executed and answers it through OnExecute. Where a manager
 * keeps its DAL in a non-public field or property, a small subclass overrides DbInstance to return
 * the fake, and reflection swaps it in. The to-do page fact builds an HttpContext by hand and sets
 * the Page's private context and request fields before calling Page_Load. The collection attribute
 * keeps these tests from running in parallel with the others in the same collection. Dispose
 * clears HttpContext.Current after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web.Service;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The Office document store (077's TypeTemplateManager under the handlers), the mobile to-do
    /// link page, the WeChat reminder sender of 064's job, the mobile personal-group command and
    /// the object-level reminder lookup, each run up to its data call over the recording database.
    /// </summary>
    [Collection("HttpContext")]
    public class OfficeToDoGroupRemindTests : IDisposable
    {
        /// <summary>
        /// One shared login for every manager here; it is never changed.
        /// </summary>
        private static readonly LoginUserInfo Tester = new LoginUserInfo("00001", "tester", false);

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void A_word_document_is_saved_under_its_object_type_and_id_with_its_html_name()
        {
            var db = new DalBllTests.FakeDatabase();
            var mgr = new TypeTemplateManager(Tester);
            // Replaces the manager's private dal field, so its SQL goes to the recording database.
            typeof(TypeTemplateManager).GetField("dal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, new TestTypeTemplateDal(db));
            byte[] doc = { 1, 2, 3 };

            Assert.True(mgr.SetWordStream(CrmBizObjectType.ServiceRequest, "42", doc, "g1", "g1/word/g1.html", "00001"));

            // A single command holds both the insert and the update. The choice between them is
            // therefore made inside the SQL, not by an earlier read.
            DbCommand cmd = Assert.Single(db.Executed);
            Assert.Contains("INSERT INTO CRM_OfficeFileData", cmd.CommandText);   // with no row of the object yet
            Assert.Contains("UPDATE CRM_OfficeFileData", cmd.CommandText);
            Assert.Equal("ServiceRequest", cmd.Parameters["@CobjectType"].Value);
            Assert.Equal("42", cmd.Parameters["@CobjectTypeID"].Value);
            // Assert.Same: the caller's byte array itself is the parameter value, not a copy.
            Assert.Same(doc, cmd.Parameters["@OfficeFileData"].Value);
            // The html path parameter gets the third argument, "g1", not the longer path passed
            // after it.
            Assert.Equal("g1", cmd.Parameters["@HtmlFilePhyPath"].Value);
        }

        [Fact]
        public void A_to_do_item_that_is_no_plan_meeting_or_schedule_links_to_its_WeChat_detail_page()
        {
            var page = new ToDoDetail();
            Assert.NotNull(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance);   // built at the application's start, before a request
            // The query string encodes a space in the type id as %20, and the link must re-encode
            // it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Service/ToDoDetail.aspx", "uhash=h1&objectType=Contract&typeId=C%201"), new HttpResponse(new StringWriter()));
            HttpContext.Current.Items["CRM_VirualPath"] = "/";   // the site's root and theme, as ResourceRef keeps them for a request
            HttpContext.Current.Items["CRM_Theme"] = "default";

            // the request as the page's own processing hands it over, then its Load handler
            typeof(System.Web.UI.Page).GetField("_context", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, HttpContext.Current);
            typeof(System.Web.UI.Page).GetField("_request", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, HttpContext.Current.Request);
            typeof(ToDoDetail).GetMethod("Page_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });

            // The space is now written as +, typeId comes before objectType, and uhash is not
            // carried into the link.
            Assert.Equal("/mp/WeiXinApp_Common/GoDetail/WeiXin/?typeId=C+1&objectType=Contract", page.linkPage);
        }

        [Fact]
        public void Waiting_WeChat_messages_are_read_in_a_batch_each_logged_and_deleted()
        {
            var t = new DataTable();
            t.Columns.Add("id", typeof(int));
            foreach (var c in new[] { "ObjectType", "ObjectTypeID", "Title", "MessageContent", "toUser" })
                t.Columns.Add(c, typeof(string));
            t.Rows.Add(7, "Remind", "R1", "t", "m", "u1,u2");   // only standard-workflow messages are sent
            var ds = new DataSet();
            ds.Tables.Add(t);
            // SELECTs get the one-row table; every other command gets null.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => cmd.CommandText.StartsWith("SELECT") ? ds : null };
            List<string> msgs;

            new WeiXinSendOfflineMsg(db).SendOfflineWeiXinMessage("job1", out msgs);

            // The one row with two recipients still gives exactly one read and one delete.
            Assert.Equal(2, db.Executed.Count);
            Assert.Equal("SELECT top 10 * from crm_WeiXinMessage order by id ", db.Executed[0].CommandText);
            Assert.Equal("delete crm_WeiXinMessage where id=@id ", db.Executed[1].CommandText);
            Assert.Equal(7, db.Executed[1].Parameters["@id"].Value);
            // One log line per sent row, starting with the job name passed in.
            Assert.StartsWith("job1", Assert.Single(msgs));
        }

        [Fact]
        public void The_personal_group_list_runs_to_the_database()
        {
            string cmd = "{\"Parameters\":{\"GroupType\":\"Customer\"}}";
            // No SQL Server here: reading the user's groups fails at the connection.
            Exception ex = Record.Exception(() => new GetPersonalGroupList { CurrentUser = Tester }.Excute(cmd));
            // Record.Exception captures the throw instead of failing the test; only the database
            // wording of its message is checked.
            Assert.Contains("数据库", ex.Message);
        }

        [Fact]
        public void An_object_level_reminder_is_looked_up_by_object_type_id_and_IsSystem_0()
        {
            var t = new DataTable();
            t.Columns.Add("RemindTypeID", typeof(string));
            var ds = new DataSet();
            ds.Tables.Add(t);
            // Every command is answered with an empty table, so no reminder type is found.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => ds };
            var mgr = new RemindMessageManager(Tester);
            typeof(RemindMessageManager).GetProperty("DAL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, new TestRemindDal(db));

            // With no rows, the lookup returns null rather than throwing.
            Assert.Null(mgr.GetRemindMessage(CrmBizObjectType.Contract, "C1", false));

            DbParameterCollection p = Assert.Single(db.Executed).Parameters;
            Assert.Equal("Contract", p["@MainCoObject"].Value);
            Assert.Equal("C1", p["@MainCoObjectTypeID"].Value);
            // IsSystem is the int 0, compared boxed, so the parameter's type matters as well as
            // its value.
            Assert.Equal(0, p["@IsSystem"].Value);
        }

        /// <summary>
        /// Each subclass only swaps the database its base DAL uses, so the real SQL runs against
        /// the fake.
        /// </summary>
        private class TestTypeTemplateDal : TypeTemplateManagerDAL
        {
            private readonly Database _db;
            public TestTypeTemplateDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestRemindDal : ZalvoLio.DAL.RemindMessageManageDAL
        {
            private readonly Database _db;
            public TestRemindDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }
    }
}
