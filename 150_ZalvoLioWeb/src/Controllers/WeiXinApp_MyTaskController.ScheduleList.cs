/*
 * Serves the WeChat app pages for viewing schedules and for work-trace sign-in. ScheduleList
 * checks the user and fills ViewBag with the creator, the date and the page links, then renders an
 * empty page. The page posts to ScheduleListData, which widens the filter to whole days and loads
 * either personal or team schedules by selectType. It then gives each item its creator's head
 * picture, its attachments and its read count. WorkTraceSign checks the user and supplies the map
 * key and a customer-module flag.
 */
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Fingerprint;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 日程执行控制器
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {

        /// <summary>
        /// 日程
        /// </summary>
        /// <param name="creatorTypeId">创建人typeId</param>
        /// <param name="creatorName">创建人姓名</param>
        /// <param name="rangeType">日程时间范围类型</param>
        /// <param name="scheduleDate">查看日期</param>
        /// <returns></returns>
        public ActionResult ScheduleList(string creatorTypeId, string creatorName, ScheduleViewRangeType? rangeType, DateTime? scheduleDate)
        {
            if (!UserExists())
            {
                // A failed user check returns null instead of a view.
                return null;
            }

            //作业时间范围类型
            ViewBag.RangeType = rangeType;
            //创建人
            if (string.IsNullOrWhiteSpace(creatorTypeId))
            {
                // With no creator given, the page shows the current user's schedule, and both
                // creator fields are replaced so they stay consistent.
                creatorTypeId = CurrentUserInfo.TypeID;
                creatorName = CurrentUserInfo.Name;
            }
            //默认当天
            ViewBag.ScheduleDate = DateTime.Now.ToString("yyyy-MM-dd");
            //默认查看的日期
            if (scheduleDate != null)
            {
                // A supplied date replaces the today default set just above, in the same
                // yyyy-MM-dd format.
                ViewBag.ScheduleDate = ((DateTime)scheduleDate).ToString("yyyy-MM-dd");
            }

            ViewBag.CreatorTypeID = creatorTypeId;
            // The name is URL-decoded on both paths, including the current user's plain name on
            // the default path.
            ViewBag.CreatorName = Server.UrlDecode(creatorName);
            ViewBag.IsMySchedule = true;
            ViewBag.Title = "我的日程";
            // Links handed to the view for detail, sign-in and the two schedule-list variants.
            ViewBag.ScheduleUrl = GetWeiXinUrl("ScheduleDetail");
            ViewBag.ScheduleSign = GetWeiXinUrl("ScheduleSign");
            ViewBag.SelfScheduleUrl = GetWeiXinUrl("ScheduleOwn");
            ViewBag.TomeScheduleUrl = GetWeiXinUrl("ScheduleOwnForTome");

            return View();
        }


        /// <summary>
        /// 获取日程作业列表数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ScheduleListData(ScheduleFilter filter, int selectType = 1)
        {
            try
            {
                ViewBag.AppName = AppName;
                //是否包含日常工作过滤
                filter.IncludeRoutineWork = false;
                //过滤时间
                filter.BeginDate = filter.BeginDate != null ? ((DateTime)filter.BeginDate).ToMorning() : DateTime.Now.ToMorning();
                filter.EndDate = filter.EndDate != null ? ((DateTime)filter.EndDate).ToLateNight() : DateTime.Now.ToLateNight();
                ViewBag.SelectType = selectType;
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;

                //返回数据集
                ListAndTotalCount<ScheduleBaseInfo> retModel = new ListAndTotalCount<ScheduleBaseInfo>();

                if ( selectType == 1 )//个人
                {
                    // The personal list is not paged here, so TotalCount is simply the number of
                    // rows returned.
                    List<ScheduleBaseInfo> list = new ScheduleManager(CurrentUserInfo).GetMyScheduleList(filter);
                    retModel.List = list;
                    retModel.TotalCount = list.Count;
                }
                else if (selectType == 2)//团队
                {
                    // The team list is paged with the filter's own index and size. Any selectType
                    // other than 1 or 2 leaves retModel as constructed.
                    retModel = new TeamTaskManager(CurrentUserInfo).GetTeamScheduleList(filter, filter.PageIndex, filter.PageSize, "2");
                }


                ObjectReadManager readManager = new ObjectReadManager(CurrentUserInfo);
                AnnexManager annexManager = new AnnexManager(CurrentUserInfo);
                AnnexFilter userFilter = new AnnexFilter { CobjectType = CrmBizObjectType.SysUser };
                AnnexFilter scheduleFilter = new AnnexFilter { CobjectType = CrmBizObjectType.Schedule };

                // Caches each creator's head picture by TypeID. For example, 10 schedules from 2
                // creators cost 2 user-attachment lookups but still 10 schedule-attachment lookups
                // and 10 read counts.
                Dictionary<string, string> dictUserFile = new Dictionary<string, string>();
                foreach (var scheduleItem in retModel.List)
                {
                    if (dictUserFile.ContainsKey(scheduleItem.CreatorTypeID) == false)
                    {
                        // The two filters are reused and mutated on each pass. Each GetList call
                        // finishes before the next change, so no lookup sees another item's ID.
                        userFilter.CobjectTypeID = scheduleItem.CreatorTypeID;
                        List<AnnexInfo> userFiles = annexManager.GetList(userFilter, true);
                        // Takes the first attachment's path only when it is non-blank, otherwise
                        // an empty string. The empty string is cached too, so that creator is not
                        // queried again.
                        scheduleItem.HeadPicture = userFiles != null && userFiles.Count > 0 && string.IsNullOrWhiteSpace(userFiles[0].FilePath) == false ? userFiles[0].FilePath : "";
                        dictUserFile.Add(scheduleItem.CreatorTypeID, scheduleItem.HeadPicture);
                    }
                    else
                    {
                        scheduleItem.HeadPicture = dictUserFile[scheduleItem.CreatorTypeID];
                    }
                    scheduleFilter.CobjectTypeID = scheduleItem.TypeID;
                    scheduleItem.Annexs = annexManager.GetList(scheduleFilter, true);
                    scheduleItem.ReadCount = readManager.GetObjectReadTotal(CrmBizObjectType.Schedule, scheduleItem.TypeID); ;
                }
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;

                return View(retModel);
            }
            catch (Exception ex)
            {
                // Errors go on to the CrmHandleError attribute on this POST action.
                throw ex;
            }
        }

        /// <summary>
        /// 工作轨迹考勤
        /// </summary>
        /// <returns></returns>
        public ActionResult WorkTraceSign()
        {
            try
            {
                // The link is set before the user check, so it is assigned even when null is
                // returned.
                ViewBag.Url = GetWeiXinUrl("WorkTraceOwn");
                if (!UserExists())
                {
                    return null;
                }
                // If the BaiDuMapKey setting is absent, ToString throws, and the catch below sends
                // the user to the error page.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                HashSet<SoftWareMoudle> canUseModules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                // The flag is true only when the user's permitted modules include CustomerOne.
                ViewBag.EnabledKH = canUseModules.Contains(SoftWareMoudle.CustomerOne);
                return View();
            }
            catch (Exception ex)
            {
                // Unlike ScheduleListData, failures here redirect to the error page with the
                // exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
