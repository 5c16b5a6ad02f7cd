/*
 * On first load, builds a mobile report address in linkPage from query values, choosing the target
 * by "type". Type 1 links the sales rank list with a date range and executor type; type 2 links
 * the back-and-complete rank list with sorting on and year, month and quarter values; type 3 links
 * the same list with sorting off, a date range and a gather source. A missing uhash points to the
 * error page instead, and the uhash value is added to each report link.
 */
using System;
using System.Web;
using System.Web.UI;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
namespace ZalvoLio.Web.Service
{
    public partial class ToDoReport : System.Web.UI.Page
    {
        /// <summary>
        /// Stays empty when type is not 1, 2 or 3 or on postback.
        /// </summary>
        public string linkPage = "";
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                string uhash = Request["uhash"];
                string todoReportType = Request["type"];
                string typeId = Request["ExcutorTypeID"];
                string taskStyle = Request["TaskStyle"];
                string year = Request["year"];
                string month = Request["month"];
                string quarter = Request["quarter"];
                string createrName = Request["CreatorName"];
                string startDate = Request["startDate"];
                string endDate = Request["endDate"];
                string gatherSrc = Request["gatherSrc"];
                if (string.IsNullOrWhiteSpace(uhash))
                {
                    // The message is URL-encoded so it survives as the error query value.
                    linkPage = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("当前用户已掉线。");
                    return;
                }
                // Appended after ResourceRef.Url has resolved the path, so uhash is not passed
                // through it.
                string parm = "&uhash=" + uhash;
                if (todoReportType == "1")
                {
                    linkPage = ResourceRef.Url("~/m/SalesRanklist/?startDate=" + startDate + "&endDate=" + endDate + "&ExcutorTypeID=" + typeId) + parm;
                }
                else if (todoReportType == "2")
                {
                    linkPage = ResourceRef.Url("~/m/BackAndCompleteRanklist/?enableWCLSort=true&TaskStyle=" + taskStyle + "&year=" + year + "&month=" + month + "&quarter=" + quarter + "&CreatorName=" + createrName) + parm;
                }
                else if (todoReportType == "3")
                {
                    linkPage = ResourceRef.Url("~/m/BackAndCompleteRanklist/?enableWCLSort=false&startDate=" + startDate + "&endDate=" + endDate + "&CreatorName=" + createrName + "&gatherSrc=" + gatherSrc) + parm;
                }
               
            }
        }
    }
}
