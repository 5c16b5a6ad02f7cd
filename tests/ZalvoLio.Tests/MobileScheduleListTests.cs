/*
 * Runs the schedule list command through Excute with JSON built from anonymous objects, and checks
 * two tables the mobile commands use: the tag-to-tree map from MapHelper and the named list of an
 * enum. The schedule tests stop either at the missing-creator message or at a failure after the
 * check. The map test checks that each customer classification and expansion tag has a tree of its
 * own while the two department tags share one. The enum test checks that the list leaves out
 * exactly the mobile form type.
 */
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's schedule list command, the tag-to-tree table (MapHelper) and LorneDor's named enum list.
    /// </summary>
    public class MobileScheduleListTests
    {
        private static string Cmd(object parameters)
        {
            // Text, page 1 and size 10 are fixed; only the parameters vary.
            return JsonConvert.SerializeObject(new { Text = "GetScheduleList", PageIndex = 1, PageSize = 10, Parameters = parameters });
        }

        private static LoginUserInfo User()
        {
            return new LoginUserInfo { TypeID = "0000100001", Name = "张三" };
        }

        [Fact]
        public void GetScheduleList_WithoutCreator_AsksForOne()
        {
            // All four parameters are empty, and the missing creator is the message returned.
            FetchResult r = new GetScheduleList { CurrentUser = User() }
                .Excute(Cmd(new { userTypeId = "", userName = "", days = "", nowDate = "" }));
            Assert.False(r.IsSuccess);
            Assert.Equal("请选择被查看日程的创建人。", r.Msg);
        }

        [Fact]
        public void GetScheduleList_WithCreator_RunsToTheDatabase()
        {
            FetchResult r = new GetScheduleList { CurrentUser = User() }
                .Excute(Cmd(new { userTypeId = "0000100001", userName = "张三", days = "1", nowDate = "2024-08-17" }));
            // No SQL Server here: the stored procedure call fails (no connection set, or refused) and the
            // command reports it.
            Assert.False(r.IsSuccess);
            // Not getting the creator message shows the creator check passed before the failure.
            Assert.NotEqual("请选择被查看日程的创建人。", r.Msg);
            Assert.False(string.IsNullOrEmpty(r.Msg));
        }

        [Fact]
        public void TreeCode_GivesEachClassificationItsOwnTree_AndDepartmentsOne()
        {
            // The map is keyed by tag name and gives the tree type each tag uses.
            var map = MapHelper.getTreeCode();
            var classes = new[] { "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4",
                "TAG_INTERUNIT_EXPANFIELD1", "TAG_INTERUNIT_EXPANFIELD2", "TAG_INTERUNIT_EXPANFIELD3", "扩展资料20", "扩展资料21" };
            // As many distinct trees as tags means no two of these nine tags share a tree.
            Assert.Equal(classes.Length, classes.Select(t => map[t]).Distinct().Count());
            Assert.Equal(TreeType.联系人分类1, map["TAG_INTERUNIT_CLASSIFICATION1"]);
            // The customer and fee department tags map to the same tree.
            Assert.Equal(map["TAG_INTERUNIT_DEPARTMENT"], map["TAG_Fee_Department"]);
            Assert.False(map.ContainsKey("TAG_ACTIVITY_DEPARTMENT"));   // keys are case-sensitive
        }

        [Fact]
        public void NamedEnumList_HidesMobileForms()
        {
            // Builds a list of id and name pairs for FormType, with the id as the enum's number in
            // string form.
            var list = LorneDor.Bll.Utility.GetNamedEnumList(typeof(FormType), User());
            Assert.Contains(list, e => e.Id == "0" && e.Name == "自定义表单");
            Assert.DoesNotContain(list, e => e.Id == ((int)FormType.Mobile).ToString());
            // Exactly one name is left out, the mobile form, so the list has one entry fewer than
            // the enum.
            Assert.Equal(System.Enum.GetNames(typeof(FormType)).Length - 1, list.Count);
        }
    }
}
