/*
 * Serves the marketing-activity pages of the customer module. Each GET action renders its view
 * with no model, and each POST action returns its result through CrmJson. The actions share no
 * state and can be called in any order. Each POST body is wrapped in try/catch, so an exception is
 * handed to CrmJson as the response. The list actions reply with an empty list of the matching
 * info type, and the save and batch actions reply with true.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.IErpDataChange;
using ZalvoLio.PubBusiness.TreeManage;
using System.Collections.Generic;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Web.Controllers
{
	public class CustomerActivityController : CustomerManageBaseController
	{
		#region 营销管理
        [HttpGet]
        public ActionResult ActivityTypeManagerIndex()
        {
            return View();
        }

        /// <summary>
        /// The MVC model binder fills the filter from the posted request, and the reply is an empty
        /// CustomerActivityTypeInfo list serialized by CrmJson.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityTypeManagerIndexDataList(CustomerActivityTypeFilter filter)
        {
            try
            {
                return CrmJson(new List<CustomerActivityTypeInfo>());
            }
            catch (Exception ex)
            {
                // Catching here turns an exception into an ordinary CrmJson result instead of
                // letting it reach the CrmHandleError filter, so both outcomes leave through the
                // same helper.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// This shares its name with the POST overload below. The HttpGet and HttpPost attributes
        /// let MVC pick between them, and without them a request would match both. The id is
        /// nullable, so the action binds whether or not an id is sent.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityTypeOperation(int? id)
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityTypeOperation(CustomerActivityTypeInfo o)
        {
            try
            {
                return CrmJson(true);
            } catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 营销配置
        [HttpGet]
        public ActionResult ActivityTypeStateOperation(string text)
        {
            return View();
        }
        #endregion

        #region 营销活动管理

        [HttpGet]
        public ActionResult ActivityManagerIndex()
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityManagerIndexDataList(CustomerActivityFilter filter)
        {
            try
            {
                return CrmJson(new List<CustomerActivityInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Int64? is the same type as long?, so this id has the same type as the long keys taken by
        /// the detail actions below.
        /// </summary>
        [HttpGet]
		public ActionResult ActivityOperation(Int64? id)
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityOperation(CustomerActivityInfo o)
        {
            try
            {
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// typeID is a non-nullable long. If a request has no typeID value, MVC fails the call
        /// before the action runs rather than passing zero.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityDetails(long typeID)
        {
            return View();
        }

        [HttpGet]
        public ActionResult CoActivityDetails(long typeID)
        {
            return View();
        }


        [HttpGet]
        public ActionResult BatchConfigCustomerState(long typeID)
        {
            return View();
        }

        /// <summary>
        /// This uses the same GET/POST pairing, but the parameters differ: the GET takes typeID,
        /// while this POST takes activityID, statelst and linkmanlst, each bound by name from the
        /// request.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BatchConfigCustomerState(long activityID, string statelst, string linkmanlst)
        {
            try
            {
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
		#endregion

        #region 营销活动统计 20150314
        [HttpGet]
        public ActionResult ActivityStatistics()
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityStatistics_DataList(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                return CrmJson(new List<CustomerActiveStatisticsInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 活动客户分布统计 --20150315
        [HttpGet]
        public ActionResult CustomerDistributionInActivity_Details(long typeID)
        {
            return View();
        }

        /// <summary>
        /// This takes id rather than typeID, so the posted field must be named id. Its list element
        /// type matches the one returned by CustomerDistributionInActivityState_Details_DataList.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerDistributionInActivity_Details_DataList(long id)
        {
            try
            {
                return CrmJson(new List<CustomerDistributionInActivityState_StatisticsInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        [HttpGet]
        public ActionResult CustomerDistributionInActivity_Statistics()
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerDistributionInActivity_Statistics_DataList(CustomerDistributionInActivity_StatisticsFilter filter)
        {
            try
            {
                return CrmJson(new List<CustomerDistributionInActivity_StatisticsInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
		

        #region 活动客户分布明细
        [HttpGet]
        public ActionResult CustomerDistributionInActivityState_Details(long typeID)
        {
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerDistributionInActivityState_Details_DataList(long id)
        {
            try
            {
                return CrmJson(new List<CustomerDistributionInActivityState_StatisticsInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 活动客户分布统计
        [HttpGet]
        public ActionResult CustomerDistributionInActivityState_Statistics()
        {
            return View();
        }

        /// <summary>
        /// As in the other endpoints, success returns an empty list through CrmJson and failure
        /// passes the caught exception to it.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerDistributionInActivityState_Statistics_DataList(CustomerDistributionInActivityState_StatisticsFilter filter)
        {
            try
            {
                return CrmJson(new List<CustomerDistributionInActivityState_StatisticsInfo>());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
	} //CustomerActivityController_End

}
