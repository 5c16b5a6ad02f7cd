/*
 * Tests for customer-management code: they read models from hand-built DataTable rows, drive the
 * draft manager against a fake database, and pin the text forms of the enums its procedures
 * receive. The model tests supply only some columns, checking both the mapped values and that
 * absent columns read as empty. The draft test swaps the manager's private DAL by reflection for
 * TestDraftDal, whose DbInstance is the fake. It then edits the returned header row to change the
 * draft's owner between two runs.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Customer management (003): what its data access writes must come back through the models,
    /// and the names it stores or hands to its procedures must stay as written.
    /// </summary>
    public class InterunitTests
    {
        [Fact]
        public void Contact_ReadsTheHolidaysAndWeChatNumberItsSaveWrites()
        {
            var table = new DataTable();
            table.Columns.Add("TypeID", typeof(string));
            table.Columns.Add("Holiday1", typeof(DateTime));
            table.Columns.Add("Holiday5", typeof(DateTime));
            table.Columns.Add("WeiXiNumber", typeof(string));
            // Holiday2 to Holiday4 are left out of the table, so the model must read them as
            // absent.
            table.Rows.Add("L001", new DateTime(2020, 1, 1), new DateTime(2020, 10, 1), "wx_abc");

            var info = new LinkManInfo(table.Rows[0]);

            Assert.Equal(new DateTime(2020, 1, 1), info.Holiday1);
            Assert.Equal(new DateTime(2020, 10, 1), info.Holiday5);
            Assert.Equal("wx_abc", info.WeiXiNumber);
            // Queries that do not select a holiday column leave it empty instead of failing.
            Assert.Null(info.Holiday2);
        }

        [Fact]
        public void CustomerLabel_ReadsTheColourItsInsertWrites()
        {
            var table = new DataTable();
            // An int column, matching the int ID the label exposes.
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("LabelName", typeof(string));
            table.Columns.Add("Color", typeof(string));
            table.Rows.Add(3, "VIP", "#ff0000");

            var label = new InterunitLabelInfo(table.Rows[0]);

            Assert.Equal(3, label.ID);
            // The colour is a plain string and must come back unchanged as #ff0000.
            Assert.Equal("#ff0000", label.Color);
        }

        [Fact]
        public void ImportDraft_OfAnotherUserIsNeitherReadNorDeleted()
        {
            var header = new DataTable();
            header.Columns.Add("Id", typeof(int));
            header.Columns.Add("CreatorTypeID", typeof(string));
            // Draft 5 was created by 00002 while the manager logs in as 00001, so it belongs to
            // another user.
            header.Rows.Add(5, "00002");
            var drafts = new DataSet();
            drafts.Tables.Add(header);
            // The second table has only a DraftId column and no rows.
            drafts.Tables.Add(new DataTable());
            drafts.Tables[1].Columns.Add("DraftId", typeof(int));
            // The fake returns this same DataSet for every command, so edits to header are seen by
            // later reads.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => drafts };
            var manager = new InterunitDraftManager(new LoginUserInfo("00001", "tester", false));
            typeof(InterunitDraftManager).GetField("DAL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(manager, new TestDraftDal(db));

            // Reading another user's draft is refused with the not-found message.
            Assert.Equal(UILang.CustomerManage.CUSTOMER_DRAFT_NOTFIND, Assert.Throws<BusinessException>(() => manager.GetDraft(5)).Message);
            Assert.Throws<BusinessException>(() => manager.RemoveDraft(5));
            // No executed command contains DELETE, so the refusal comes before any delete is sent.
            Assert.DoesNotContain(db.Executed, cmd => cmd.CommandText.Contains("DELETE"));

            // Editing the shared row makes the draft the caller's own; the next read returns it
            // through the same DataSet.
            header.Rows[0]["CreatorTypeID"] = "00001";
            manager.RemoveDraft(5);
            // With the owner matching, the delete is now sent.
            Assert.Contains(db.Executed, cmd => cmd.CommandText.Contains("DELETE"));
        }

        /// <summary>
        /// Overrides only DbInstance, so every command from the base DAL goes to the fake database.
        /// </summary>
        private class TestDraftDal : InterunitDraftManageDAL
        {
            private readonly Database _db;
            public TestDraftDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void CustomerDelete_HandsTheFlagNamesItsProcedureExpects()
        {
            // InterunitManageDAL.Delete sends delFlag.ToString() as @DelFlag.
            Assert.Equal("ToDel", InterunitDelFlagType.ToDel.ToString());
            Assert.Equal("Delete_ABS", InterunitDelFlagType.Delete_ABS.ToString());
            Assert.Equal("ClearRecover", InterunitDelFlagType.ClearRecover.ToString());
            // The two similar names must keep different numbers, so the stored value tells them
            // apart.
            Assert.NotEqual((int)InterunitDelFlagType.ClerRecover, (int)InterunitDelFlagType.ClearRecover);
        }

        [Theory]
        [InlineData(CrmBizObjectType.InterSaleRecord)]
        [InlineData(CrmBizObjectType.InterunitBack)]
        [InlineData(CrmBizObjectType.ActionLog)]
        public void CustomerObjectKinds_AreStoredAndReadBackByName(CrmBizObjectType kind)
        {
            // ToDBString must store the enum's own name, and FromDBString must turn that name back
            // into the same value, for each kind listed above.
            string stored = CrmBizObjectTypeDBMap.ToDBString(kind);

            Assert.Equal(kind.ToString(), stored);
            Assert.Equal(kind, CrmBizObjectTypeDBMap.FromDBString(stored));
        }
    }
}
