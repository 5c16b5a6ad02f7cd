/*
 * Checks static ViewHelper outputs: detail URLs looked up by object type, attribute and script
 * text built from values, and HTML for check and executor states. Each test compares exact strings
 * or fragments. Only the executor test signs in, through WebMobileTests.SignIn, and it clears
 * HttpContext.Current in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.Web;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 097's ViewHelper as the web application builds it: the detail pages its object tabs open,
    /// the object attributes and routine script data it writes, and the check state shown under a co-check.
    /// </summary>
    public class WebViewHelperTests
    {
        [Fact]
        public void DetailUrl_OfBudgetGatheringAndServiceVisit()
        {
            // The dictionary is indexed by CrmBizObjectType; a type with no entry throws
            // KeyNotFoundException instead of giving an empty URL.
            Assert.Equal("Budget/BudgetDetailsUI/", ViewHelper.ObjectDetailUrlDICT[CrmBizObjectType.Budget]);
            Assert.Equal("Gather/Details/", ViewHelper.ObjectDetailUrlDICT[CrmBizObjectType.GatheringObject]);
            Assert.Equal("ServiceFee/ServiceFeeDetail/", ViewHelper.ObjectDetailUrlDICT[CrmBizObjectType.ServiceInfoVisit]);
        }

        [Fact]
        public void ObjectHtml_QuoteInAValueStaysInsideItsAttribute()
        {
            // The quote inside the value must come out as &quot;, so the injected onclick text
            // stays inside custom_name's value; the property name Name becomes
            // object-property-info.
            Assert.Equal("custom_name=\"a&quot; onclick=&quot;x\" object-property-info=\"Name\"", ViewHelper.BuildObjectHtml(new { Name = "a\" onclick=\"x" }));
        }

        [Fact]
        public void RoutineScriptData_SubjectStaysInsideItsScriptString()
        {
            var buf = new StringBuilder();
            var time = new DateTime(2024, 1, 1, 9, 30, 0);
            // The Subject holds a backslash, a CR LF pair and a closing script tag, the characters
            // that could end a quoted script string or the script element.
            ViewHelper.OutPutRoutineScriptData(buf, new List<RoutineDetailInfo> { new RoutineDetailInfo { Data = 1, StartTime = time, EndTime = time, Subject = "a\\b\r\n</script>" } }, RoutineType.Day);
            Assert.Contains("Subject:'a\\\\b\\r\\n\\u003c/script\\u003e'}", buf.ToString());
        }

        [Fact]
        public void CheckAnnexInfo_RejectedStateShowsRejected()
        {
            var check = new CoCheckInfo(CrmBizObjectType.Fee, "1", "00001") { CheckState = CheckStateType.CheckFailure };
            // The default app type gives a plain paragraph with a red span; the mobile page type
            // gives markup with the icon-jujue class instead.
            Assert.Equal("<p>【审批状态】<span color=\"red\">否决</span></p>", ViewHelper.GetCheckAnndxInfo(check));
            Assert.Contains("icon-jujue", ViewHelper.GetCheckAnndxInfo(check, AppType.MoblieWebPage));
        }

        // A task given to its executor again shows that executor as not having read it yet.
        [Fact]
        public void ExecutorAnnexInfo_OfATaskGivenAgainShowsItUnread()
        {
            // The signed-in employee "00001" is not the executor "00002" built below.
            WebMobileTests.SignIn(new LoginUserInfo("00001", "tester", false) { CacheKey = "vh-" + Guid.NewGuid().ToString("N") });
            try
            {
                // The executor is marked as read, with a read date, and as completed; the expected
                // output still shows unread and no read time when the second argument is true.
                var executor = new ActionCoEmployeeInfo { EmployeeTypeID = "00002", IsRead = true, ReadDate = new DateTime(2024, 1, 2), Status = TaskCompleteStateType.Completed, FinishDate = new DateTime(2024, 1, 3) };
                string info = ViewHelper.GetMyTaskExectorAnnexInfo(executor, true);
                Assert.StartsWith("<p>【查阅状态】<span class=\"red\">未读</span></p>", info);
                Assert.DoesNotContain("【查阅时间】", info);
            }
            finally
            {
                // The sign-in left a current context behind, so it is cleared even if an assertion
                // fails.
                System.Web.HttpContext.Current = null;
            }
        }
    }
}
