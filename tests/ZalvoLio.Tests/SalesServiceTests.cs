using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the sales and service parts (096/063) that jobs rest on: what a save of the
    /// sales-task stages does before it reaches the database, how a comment on a service fee is
    /// refused before any lookup, and the names under which a new sales target's states are stored.
    /// </summary>
    public class SalesServiceTests
    {
        private static LoginUserInfo User()
        {
            return new LoginUserInfo("00001", "tester", false);
        }

        [Fact]
        public void Saving_an_empty_stage_list_writes_nothing_and_a_missing_list_is_refused()
        {
            var mgr = new SaleTaskLevelManager(User());

            // An empty list returns before the update and the log entry, so no database is needed.
            mgr.Save("S01", new List<SaleTaskLevelInfo>());

            Assert.Throws<ProgramException>(() => mgr.Save("S01", null));
        }

        [Fact]
        public void A_comment_on_a_service_fee_with_a_non_numeric_id_is_refused_before_the_lookup()
        {
            var mgr = new ServiceManager(User());

            Assert.Throws<ProgramException>(() => mgr.AfterAddComnentSendMsg(new CommentInfo { CoObjectTypeId = "abc" }));
        }

        [Fact]
        public void A_new_sales_target_is_stored_with_the_Add_check_state_and_the_Draft_sign_state()
        {
            // SalesTaskManagerDAL.InsertSalesTarget stores these two strings in CheckState/SignState.
            Assert.Equal("Add", CheckStateTypeDBMap.ToDBString(CheckStateType.Add));
            Assert.Equal("Draft", SignStateTypeDBMap.ToDBString(SignStateType.Draft));
            Assert.Equal("Before sign", SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
        }

        private class SalesLogDal : SalesLogManagerDAL
        {
            private readonly Database _db;
            public SalesLogDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void The_sales_register_export_hands_back_one_page_of_the_rows()
        {
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = c =>
                {
                    var t = new DataTable(); t.Columns.Add("TypeID");
                    for (int i = 1; i <= 5; i++) t.Rows.Add("R" + i);
                    var ds = new DataSet(); ds.Tables.Add(t); return ds;
                }
            };
            db.ProcedureParameterCounts["spCRM_SalesRegisterListForExport"] = 24;
            int total;

            DataTable page = new SalesLogDal(db).SelectSalesLogListForExport(new ExchangeLogListFilter(), 1, 2, 0, out total);

            Assert.Equal(5, total);
            Assert.Equal(2, page.Rows.Count);
            Assert.Equal("R1", page.Rows[0]["TypeID"]);
            Assert.Equal("R2", page.Rows[1]["TypeID"]);
        }
    }
}
