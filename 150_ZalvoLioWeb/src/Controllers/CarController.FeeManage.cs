/*
 * Serves the car fee management actions of the car controller: an index view gated by the budget
 * right, a JSON fee list scoped to the current user, and a JSON action that marks a maintenance
 * bill complete. The actions share no state beyond CurrentUserInfo and can be called in any order.
 * Each one catches exceptions and turns them into an error-page redirect or a JSON error result,
 * so the caller gets a response instead of an unhandled exception.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.ProductModules;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.OA;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 车辆管理控制器
    /// </summary>
    public partial class CarController : OABaseController
    {
        /// <summary>
        /// 费用管理
        /// </summary>
        /// <returns>视图控件</returns>
        [HttpGet]
        public ActionResult FeeManageIndex()
        {
            try
            {
                //权限验证
                RightManager bll = new RightManager();
                // The OABudget special right controls access to the whole page, before any
                // car-specific right is read.
                bool right = bll.HasOperationRight(RightModuleSpecialType.OABudget);
                if (!right)
                {
                    // Throwing here lands in the catch below, so a user without the right is
                    // redirected to the error page with this message.
                    throw new CrmRightException("对不起，您没有权限。");
                }

                //车辆费用审核操作权限
                OperationRightType budgetRight = bll.GetOperationRight(RightModuleOpType.CarFeeManageList, string.Empty);
                // Checks only the Audit flag in the combined right flags, so other rights
                // granted alongside it do not matter.
                bool approveRight = (budgetRight & OperationRightType.Audit) == OperationRightType.Audit;

                //View需要的ViewBag
                ViewBag.FeeEnabled = approveRight && ModuleValidateManager.Instance.IsValid(SoftWareMoudle.FY_Moudle, CurrentUserInfo.TypeID);
                // The view receives the current user's id and name so it can show or use them
                // without another request.
                ViewBag.UserId = CurrentUserInfo.TypeID;
                ViewBag.UserName = CurrentUserInfo.Name;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 车辆费用明细列表
        /// </summary>
        /// <returns>Json对象</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult FeeDataList(CarFeeListFilter filter)
        {
            try
            {
                // A null filter is passed to GetFeeList as is; any other filter gets the
                // server-side user TypeID, replacing whatever the client posted.
                if (filter != null)
                {
                    filter.CurrentUserTypeID = CurrentUserInfo.TypeID;
                }
                var result = new CarManager().GetFeeList(filter);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 将保养单标记为已完成
        /// </summary>
        /// <param name="billid">保养单id</param>
        /// <returns>Json对象</returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SetMaintainBillDetailComplete(int billid)
        {
            try
            {
                // The completion time comes from the server clock at request time, not from the
                // client.
                new CarMaintainManager().SetComplete(billid, DateTime.Now);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        private static int ParseId(string id)
        {
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for
            // non-numeric text or OverflowException for values outside the Int32 range.
            return Convert.ToInt32(id);
        }

        private static int ParseOtherId(string id)
        {
            // Parses the same way as ParseId, with the same results for null, invalid and
            // out-of-range input.
            return Convert.ToInt32(id);
        }
    }
}
