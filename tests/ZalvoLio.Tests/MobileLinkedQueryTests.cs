/*
 * Runs the linked-record and search commands as the mobile service does, and checks
 * ActivityManager and FullQueryProvider against the DAL tests' FakeDatabase. Two private DAL
 * subclasses redirect DbInstance to that database, and SetField installs them by name into the
 * manager's or provider's private field after construction. OnExecute callbacks set the output
 * parameters the code reads totals from and return a DataSet, so paging totals, mapped rows and
 * the parameters sent can all be checked. Some commands return a failed result on a database
 * failure, while QueryActivity throws, and each test asserts the form it gets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Exception;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.FullSearch;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's linked-record queries (QueryActivity over 026's ActivityManager), article detail and
    /// full search (MobileFullSearch over 081's FullQueryProvider), run as the mobile service runs
    /// them; the data access is checked over the DAL tests' recording database.
    /// </summary>
    public class MobileLinkedQueryTests
    {
        private static LoginUserInfo User()
        {
            // The user's TypeID is what the activity query later sends as @chvEmployeeTypeID.
            return new LoginUserInfo("E0000012345", "tester", false);
        }

        private class ActivityDal : ActivityManagerDAL
        {
            private readonly Database _db;
            public ActivityDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class SearchDal : FullQueryProviderDAL
        {
            private readonly Database _db;
            public SearchDal(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a renamed field shows up here as a
        /// NullReferenceException.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void QueryActivity_goes_as_far_as_the_database()
        {
            var cmd = new QueryActivity { CurrentUser = User() };
            // The filter names the linked object by number and id, the shape QueryActivity turns
            // into an activity query.
            string json = "{\"PageIndex\":1,\"PageSize\":10,\"Filter\":{\"KeyWords\":\"plan\",\"ObjectA\":9,\"ObjectATypeID\":\"E01\"}}";
            // This command lets the data failure escape as a CrmCustomException rather than a
            // failed result.
            Assert.ThrowsAny<CrmCustomException>(() => cmd.Excute(json));
        }

        [Fact]
        public void Linked_activities_are_read_as_the_given_user_with_blank_conditions_sent_empty()
        {
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = c =>
                {
                    // @RowCount is an output parameter; setting it here is how the total of all
                    // pages reaches the result.
                    c.Parameters["@RowCount"].Value = 7;
                    var t = new DataTable();
                    // The columns carry the names that are mapped onto the activity entity,
                    // including IsDeleted as a bool.
                    t.Columns.Add("TypeID"); t.Columns.Add("Subject"); t.Columns.Add("IsDeleted", typeof(bool)); t.Columns.Add("Status");
                    t.Rows.Add("A1", "visit", false, "Before Sign");
                    var ds = new DataSet(); ds.Tables.Add(t); return ds;
                }
            };
            var mgr = new ActivityManager(User());
            SetField(mgr, "Dal", new ActivityDal(db));

            // The keyword has spaces on both sides and page 2 is asked for, so trimming and paging
            // can be checked.
            var rs = mgr.GetCoActivityList(new ActivityAllFilter { ChvKeywords = " plan ", CoObjectType = CrmBizObjectType.Employee, CoObjectTypeId = "E01" }, 2, 10);

            var p = db.Executed[0].Parameters;
            // The employee id comes from the manager's user, not from the filter's CoObjectTypeId.
            Assert.Equal("E0000012345", p["@chvEmployeeTypeID"].Value);
            // The keyword is sent trimmed.
            Assert.Equal("plan", p["@chvKeywords"].Value);
            // Conditions the filter leaves unset are sent as empty strings, not null or DBNull.
            Assert.Equal("", p["@DepartmentTypeID"].Value);
            Assert.Equal("", p["@CreatorTypeID"].Value);
            Assert.Equal(2, p["@PageIndex"].Value);
            Assert.Equal(7, rs.TotalCount);   // the total of all pages, from the output parameter
            Assert.Equal("visit", Assert.Single(rs.List).Subject);
        }

        [Fact]
        public void NewsDetail_refuses_a_blank_article_id()
        {
            // An article id of a single space is refused as invalid, as a failed result.
            FetchResult r = new NewsDetail { CurrentUser = User() }.Excute("{\"Parameters\":{\"typeId\":\" \"}}");
            Assert.False(r.IsSuccess);
            Assert.Equal("文章编号无效。", r.Msg);
        }

        [Fact]
        public void MobileFullSearch_refuses_one_letter_keywords_and_answers_a_failure_when_the_search_fails()
        {
            var cmd = new MobileFullSearch { CurrentUser = User() };
            // One keyword of a single letter refuses the whole search, even alongside a valid one.
            FetchResult shortWord = cmd.Excute("{\"Filter\":{\"KeyWords\":[\"ab\",\"c\"],\"CobjectType\":\"9\"}}");
            Assert.False(shortWord.IsSuccess);
            Assert.Equal("搜索关键词不能小于两个字，无法搜索", shortWord.Msg);

            // No database here: the search's failure comes back as a failed result, not a throw.
            FetchResult failed = cmd.Excute("{\"PageIndex\":1,\"PageSize\":10,\"Filter\":{\"KeyWords\":[\"plan\"],\"CobjectType\":\"9\",\"SearchTimeRange\":0}}");
            Assert.False(failed.IsSuccess);
        }

        [Fact]
        public void A_search_hit_in_text_with_braces_is_shown_as_written()
        {
            // The text comes back exactly as given, braces and all, though the keyword occurs in
            // it.
            Assert.Equal("Meeting in room {3} at noon", FullIndexTools.FullIndexKeywords("Meeting in room {3} at noon", new List<string> { "room" }));
        }

        [Fact]
        public void Mobile_search_quotes_phrases_joins_keywords_with_or_and_gives_no_list_for_no_hits()
        {
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = c =>
                {
                    // Zero total and an empty table stand for a search with no hits.
                    c.Parameters["@TotalCount"].Value = 0;
                    var t = new DataTable(); t.Columns.Add("CobjectType");
                    var ds = new DataSet(); ds.Tables.Add(t); return ds;
                }
            };
            var provider = new FullQueryProvider(User());
            SetField(provider, "DAL", new SearchDal(db));

            var result = provider.MobileQueryAllResourceList(new FullSearchFilter
            {
                KeyWords = new List<string> { "sales plan", "visit" },
                SearchTimeRange = BbsTopicSearchTimeRange.All
            });

            // A keyword with a space is wrapped in double quotes, and keywords are joined with OR
            // in the order given.
            Assert.Equal("\"sales plan\" OR visit", db.Executed[0].Parameters["@KeyWord"].Value);
            // No hits give a null list, not an empty one, with the total as zero.
            Assert.Null(result.Item1);
            Assert.Equal(0, result.Item2);
            // An empty keyword list makes the whole result null.
            Assert.Null(provider.MobileQueryAllResourceList(new FullSearchFilter { KeyWords = new List<string>() }));
        }
    }
}
