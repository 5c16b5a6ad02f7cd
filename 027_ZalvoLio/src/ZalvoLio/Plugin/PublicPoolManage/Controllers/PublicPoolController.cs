/*
 * Serves the customer public-pool pages. The view actions only set a title and return a view, and
 * the data actions read Request.Params and return JSON. MyAreaInterunit turns paging, sorting and
 * type or name filters into one PublicPoolManger query and wraps the page as EasyUI grid JSON.
 * PublicPoolInterunitDetail loads one customer for claiming, and GetPublicPoolInfo and
 * SavePublicPoolInfo read and overwrite the pool settings. Each action builds its business objects
 * from the current web user, so no state is kept between requests.
 */
using ZalvoLio.Business.Common;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.AppCode.BLL;
using ZalvoLio.Common;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;
using ZalvoLio.WebCommon.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ZalvoLio.Plugin.PublicPoolManage.Controllers
{
    [AuthorityFilter(ActionParentName = "PublicPool")]
    public partial class PublicPoolController : AuthorityController
    {
        #region 1 公共池管理
        /// <summary>
        /// Like the other Index actions below, this only sets the page title and renders the view
        /// of the same name.
        /// </summary>
        public ActionResult MyAreaInterunitIndex()
        {
            ViewBag.Title = "我的区域客户";
            return View();
        }

        public string MyAreaInterunit()
        {
            Hashtable table = Request.Params.GetHashtable();
            int pageIndex = 1, pageSize = 10;
            // Paging defaults to page 1 with 10 rows, and int.Parse throws if a supplied value is
            // not numeric.
            if (table["pageIndex"] != null) pageIndex = int.Parse(table["pageIndex"].ToString());
            if (table["pageSize"] != null) pageSize = int.Parse(table["pageSize"].ToString());
            // The default order is EndPublicPoolDate ascending. It is kept when sortOrder is
            // missing, empty or "None", or when sortField fails IsSortFieldName.
            string sortDirection = "ASC", sortExpression = "_C.EndPublicPoolDate";
            if (table["sortOrder"].NullToString() != "None" && !string.IsNullOrEmpty(table["sortOrder"].NullToString()))
            {

                string sortField = table["sortField"].NullToString();
                if (IsSortFieldName(sortField))
                {
                    // Any sortOrder other than DESC (in any letter case) becomes ASC, so only
                    // these two words reach the query.
                    sortDirection = string.Equals(table["sortOrder"].NullToString(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
                    sortExpression = sortField;
                }
            }
            InterunitInfo interunitInfo = new InterunitInfo();
            interunitInfo.TypeID = table["InterunitTypeId"].NullToString();
            interunitInfo.Name = table["InterunitName"].NullToString();
            // ToOtherWhereSql turns the type and name filters into the search condition passed on
            // below.
            string searchSQL = interunitInfo.ToOtherWhereSql();

            PublicPoolManger pm = new PublicPoolManger(WebCurrentUserInfo.CurrentUserInfo);
            InterunitBuss ib = new InterunitBuss(CurrentUserInfo);
            int recordCount = 0;
            // recordCount comes back through the out parameter as the total row count for the
            // pager. The results of GetIsShieldSql(true) and GetIsShieldSql(false) go in as two
            // separate arguments.
            System.Data.DataTable dt = pm.MyAreaInterunit(pageIndex, pageSize, sortExpression, sortDirection, searchSQL, out recordCount, WebCurrentUserInfo.CurrentUserID, ib.GetIsShieldSql(true), ib.GetIsShieldSql(false));

            return PluginBusinessCommon.EasyUIJsonText(dt, recordCount);

        }

        /// <summary>
        /// Accepts only a non-empty name made of letters, digits, '_' and '.'. For example,
        /// "_C.Name" passes but "Name desc" fails on the space, and then the default sort is used.
        /// </summary>
        private static bool IsSortFieldName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return false;
            }
            return true;
        }

        public JsonResult PublicPoolInterunitDetail()
        {
            InterunitBLL bll = new InterunitBLL(WebCurrentUserInfo.CurrentUserInfo);
            string strID = Request.Params["InterunitID"];
            // A non-null result goes to the DrawState check. A null one falls back to the plain
            // detail record with EndPublicPoolDate cleared.
            InterunitInfo interunitInfo = bll.GetInterunitGoBackInfo(strID);
            if (interunitInfo == null)
            {
                interunitInfo = bll.GetDetailInterunitInfo(strID);
                interunitInfo.EndPublicPoolDate = "";
            }
            else
            {
                // DrawState "1" stops here and returns only a message, with no Model.
                if (interunitInfo.DrawState == "1")
                {
                    return Json(new { Message = "领取未过期，无需再领取。" });
                }
            }


            //联系片选项
            DataTable dtContact = ContactBuss.GetContactInterunitTable(interunitInfo.ID);
            StringBuilder sbContact = new StringBuilder();
            // Builds ",A,B" from column 1 of each contact row, and the leading comma is then
            // dropped to give "A,B". A table with no rows leaves an empty string.
            foreach (DataRow row in dtContact.Rows)
            {
                sbContact.Append(",");
                sbContact.Append(row[1]);    //选择文本 name
            }
            dtContact.Dispose();
            if (sbContact.Length > 0) sbContact.Remove(0, 1);
            // ContactCount receives the joined names text, not a number.
            interunitInfo.ContactCount = sbContact.ToString();  //ContactCount + grid，传参数必须说明类型
            return Json(new { Message = "", Model = interunitInfo });
        }

        public JsonResult GetPublicPoolInfo()
        {
            PublicPoolInfo info = new PublicPoolManger(WebCurrentUserInfo.CurrentUserInfo).GetPublicPoolInfo();
            return Json(new { Message = "", Model = info });
        }

        public JsonResult SavePublicPoolInfo()
        {
            PublicPoolInfo info = new PublicPoolManger(WebCurrentUserInfo.CurrentUserInfo).GetPublicPoolInfo();
            // Starts from the stored settings and overwrites each editable field. int.Parse throws
            // when a number parameter is missing or not numeric, so nothing is saved in that case.
            info.PoolDays = int.Parse(Request.Params["poolDays"]);
            info.AlarmDays = int.Parse(Request.Params["alarmDays"]);
            // autoRecover must be exactly lowercase "true" to give "Y", whereas autoReceive below
            // ignores letter case.
            info.AutoRecoverPool = Request.Params["autoRecover"] == "true" ? "Y" : "N";
            info.AutoRecoverPoolDays = int.Parse(Request.Params["autoRecoverDays"]);
            info.AutoReceiveCustom = string.Equals(Request.Params["autoReceive"], "true", StringComparison.OrdinalIgnoreCase) ? "Y" : "N";
            info.AutoReceiveCustomDays = int.Parse(Request.Params["autoReceiveDays"]);
            info.AutoReceiveCount = int.Parse(Request.Params["autoReceiveCount"]);
            info.LastName = WebCurrentUserInfo.CurrentUserInfo.EmployeeLoginCode;
            info.LastTime = DateTime.Now;

            // The string returned by SavePublicPoolInfo is sent back to the caller as Message.
            return Json(new { Message = new PublicPoolManger(WebCurrentUserInfo.CurrentUserInfo).SavePublicPoolInfo(info) });
        }

        public ActionResult ParameterSettingIndex()
        {
            ViewBag.Title = "公共池参数";
            return View();
        }

        public ActionResult MyPublicPoolIndex()
        {
            ViewBag.Title = "最近领取的客户";
            return View();

        }

        public ActionResult MyHistoryPublicPoolIndex()
        {
            ViewBag.Title = "我的历史客户";
            return View();

        }

        public ActionResult InterunitMoveIndex()
        {
            ViewBag.Title = "转入公共池";
            return View();

        }

        public ActionResult PublicPoolIndex()
        {
            ViewBag.Title = "公共池列表";
            return View();
        }

        public ActionResult PublicPoolLogIndex()
        {
            ViewBag.Title = "操作日志";
            return View();
        }
        #endregion
    }
}
