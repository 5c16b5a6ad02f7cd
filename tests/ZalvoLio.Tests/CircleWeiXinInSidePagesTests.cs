using Xunit;

namespace ZalvoLio.Tests
{
    /// <summary>The interunit circle's in-side WeChat service request pages, as MVC runs them, up to the WeChat settings.</summary>
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class CircleWeiXinInSidePagesTests
    {
        /// <summary>
        /// The dispatch page (its first-commit precompiled view), ServiceRequestDetail's OperateServiceRequestUrl
        /// (GetWeiXinUrl("ServiceRequestOperate")) and the list it returns to (GetWeiXinUrl("ServiceRequest")) are
        /// served in the in-side controller.
        /// </summary>
        [Fact]
        public void TheServiceRequestPagesAreWeChatPagesOfTheInSideController()
        {
            CircleWeiXinPagesTests.PageStopsAtTheWeChatSettings(CircleWeiXinPagesTests.Run(c => c.ServiceRequestDistributionOperate(4)), "ServiceRequestDistributionOperate");
            CircleWeiXinPagesTests.PageStopsAtTheWeChatSettings(CircleWeiXinPagesTests.Run(c => c.ServiceRequestOperate(4)), "ServiceRequestOperate");
            CircleWeiXinPagesTests.PageStopsAtTheWeChatSettings(CircleWeiXinPagesTests.Run(c => c.ServiceRequest(new ZalvoLio.Plugin.LorleVik.ServiceRequestFilter())), "ServiceRequest");
        }
    }
}
