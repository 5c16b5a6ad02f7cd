/*
 * Runs the right commands as the mobile service does: Run builds a request with a Token and a
 * Parameters object, sets a user with the given admin flag, and calls Excute. Admin requests to
 * GetPurviewInfo are answered without the database, so their add flags can be checked one by one;
 * non-admin requests and the login only reach the data layer and return a failed result.
 * GetDataDetailRight is checked for what it gives object types with no rules of their own, and for
 * WorkPlan.
 */
using Xunit;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's right commands run as the mobile service runs them (Excute(json) with the signed-in
    /// user): GetPurviewInfo, GetDataDetailRight, UserLogin.
    /// </summary>
    public class MobileRightCommandTests
    {
        private static FetchResult Run(BllBase cmd, bool admin, string parameters)
        {
            cmd.CurrentUser = new LoginUserInfo("00001", "tester", admin);
            // The parameter text is joined in unescaped, so callers pass ready JSON key/value
            // pairs.
            return cmd.Excute("{\"Token\":{\"Id\":\"tester\",\"Password\":\"x\"},\"Parameters\":{" + parameters + "}}");
        }

        private static PurviewInfo Purview(string objectType)
        {
            FetchResult r = Run(new GetPurviewInfo(), true, "\"objectType\":\"" + objectType + "\"");
            Assert.True(r.IsSuccess, r.Msg);
            // A successful answer carries the PurviewInfo as its first entity.
            return (PurviewInfo)r.Entities[0];
        }

        [Fact]
        public void GetPurviewInfo_AdminMayAddTheAskedObjectOnly()
        {
            // The object type is sent as the enum's number in string form.
            PurviewInfo p = Purview(((int)CrmBizObjectType.Linkman).ToString());
            Assert.True(p.AddLinkMan);
            // Only the flag for the asked type is set; every other add flag stays false.
            Assert.False(p.AddInterunit || p.AddActivity || p.AddFee || p.AddSalesTask || p.AddServiceProcess || p.AddBbs);

            Assert.True(Purview(((int)CrmBizObjectType.Interunit).ToString()).AddInterunit);
            Assert.True(Purview(((int)CrmBizObjectType.Opportunity).ToString()).AddSalesTask);
            // The special right an admin holds (NoLimit) lets him add service processes.
            Assert.True(Purview(((int)CrmBizObjectType.ServiceProcess).ToString()).AddServiceProcess);
        }

        [Fact]
        public void GetPurviewInfo_FailsOnBadObjectTypeAndWithoutTheDatabase()
        {
            // A type that is not a number fails with a message rather than throwing.
            FetchResult bad = Run(new GetPurviewInfo(), true, "\"objectType\":\"x\"");
            Assert.False(bad.IsSuccess);
            Assert.False(string.IsNullOrEmpty(bad.Msg));

            // A user who is no admin has his rights read from the database, which is not there.
            FetchResult user = Run(new GetPurviewInfo(), false, "\"objectType\":\"" + (int)CrmBizObjectType.Linkman + "\"");
            Assert.False(user.IsSuccess);
        }

        private static DataDetailInfo Detail(CrmBizObjectType type)
        {
            // Runs as a non-admin, yet succeeds, so these answers do not reach the database.
            FetchResult r = Run(new GetDataDetailRight(), false, "\"typeID\":\"T1\",\"objectType\":\"" + (int)type + "\"");
            Assert.True(r.IsSuccess);
            return (DataDetailInfo)r.Entities[0];
        }

        [Fact]
        public void GetDataDetailRight_ObjectsWithoutRulesGetOnlyTheViewBit_WorkPlanNone()
        {
            DataDetailInfo d = Detail(CrmBizObjectType.Linkman);
            // 128 is the only right given to a type with no rules, the bit the test name calls
            // view.
            Assert.Equal(128, d.Right);
            Assert.Equal((int)CrmBizObjectType.Linkman, d.ObjectType);
            Assert.Equal("T1", d.TypeID);
            // TaskType is -1 when the object is not a task.
            Assert.Equal(-1, d.TaskType);
            Assert.Empty(d.CheckList);
            Assert.Empty(d.SignList);

            // WorkPlan gets no rights at all, not even the view bit.
            Assert.Equal(0, Detail(CrmBizObjectType.WorkPlan).Right);
        }

        [Fact]
        public void UserLogin_StopsAtTheDatabaseWithAFailedResult()
        {
            // Passes the device fields; the login fails once it reaches the database.
            FetchResult r = Run(new UserLogin(), false, "\"deviceType\":\"1\",\"deviceId\":\"00-11\"");
            Assert.False(r.IsSuccess);
            Assert.False(string.IsNullOrEmpty(r.Msg));
        }
    }
}
