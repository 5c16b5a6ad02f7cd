/*
 * Serves the WeChat mobile pages with shared actions that work across business objects:
 * redirecting to the right add or detail page, listing co-workers, attachments and selection
 * trees, saving assessment examinees, posting circle comments, converting coordinates and fetching
 * media. Most actions build a manager with CurrentUserInfo and hand back either a view or a
 * CrmJson result. The JSON actions catch exceptions and pass them to CrmJson, so the caller gets
 * an error payload instead of an error page. Page actions that call UserExists return null when it
 * is false. GoWeiXinDetail builds the link that GoDetail later resolves, so the two must agree on
 * the route values typeId, objectType and appname.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.UI;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.Web.Models;
using ZalvoLio.WeiXinWeb;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Common.UIControls;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.OutSidePlugInterfaceManager;

#endregion

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信应用起切通用Controller
    /// </summary>
    public partial class WeiXinApp_CommonController : ZalvoLio.WeiXinWeb.CRMWeiXinBaseController
    {

        /// <summary>
        /// 无模块验证
        /// </summary>
        protected override void CheckHasMoudle()
        {
        }


        /// <summary>
        /// 同一零售终端内部交流圈添加评论
        /// </summary>
        /// <param name="CommunicateId">内部交流圈ID</param>
        /// <param name="ObjectType">评论对象类型</param>
        /// <param name="ObjectTypeId">评论对象类型ID</param>
        /// <param name="ObjectSubject">评论对象主题</param>
        /// <returns></returns>
        public ActionResult AddCommunicateProgress(int CommunicateId, int ObjectType, string ObjectTypeId, string ObjectSubject)
        {
            // The comment is saved only when the InterunitCircle plugin service is registered;
            // otherwise the call does nothing and still reports success.
            try
            {

                // CheckServiceExists is tested first so that the InterunitCircle property is only
                // used when that plugin interface has an implementation.
                if (OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(OutSidePlugInterface.IPlugin_InterunitCircle)))
                {
                    OutSidePlugInterfaceManager.Manager.Instance.InterunitCircle.AddCommunicateProgress(CommunicateId, ObjectType, ObjectTypeId, ObjectSubject, CurrentUserInfo);

                }
                // CrmJson(true) is returned whether or not the plugin ran, so the client cannot
                // tell a skipped save from a real one.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 绩效保存被考核人
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ZalvoLio.Common.Web.CrmJsonResult ExamineeSave(string employees)
        {
            try
            {
                // A null, empty or whitespace-only list skips all saving and still returns true.
                if (!string.IsNullOrWhiteSpace(employees))
                {
                    TaskAssessScoreManager taskAssessScoreManager = new TaskAssessScoreManager(CurrentUserInfo);
                    // The ids are split on commas with no trimming or empty-entry removal, so
                    // "e1,e2" gives two calls, while "e1,,e2" also passes an empty string and "
                    // e2" keeps its leading space.
                    var split = employees.Split(',');
                    for (int i = 0; i < split.Length; i++)
                    {
                        // Each id is saved in its own call on one shared manager, so an exception
                        // part way through leaves the earlier ids saved and jumps to the catch.
                        taskAssessScoreManager.SaveExaminee(split[i]);
                    }
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取坐标（坐标转换）
        /// </summary>
        /// <param name="log">经度</param>
        /// <param name="lat">纬度</param>
        /// <returns></returns>
        public ZalvoLio.Common.Web.CrmJsonResult GetLocation(string log, string lat)
        {
            //百度坐标系
            var webRequest =
                (HttpWebRequest)WebRequest.Create(
                    "http://api.map.baidu.com/geoconv/v1/?from=1&to=5&ak=" + ConfigurationManager.AppSettings["BaiDuMapKey"].ToString() +
                    "&coords=" + string.Format("{0},{1}", log, lat));
            // The Baidu geoconv request takes the "log,lat" pair in the coords parameter, with the
            // map key read from the BaiDuMapKey app setting.
            webRequest.Method = "GET";
            webRequest.ContentType = "text/html;charset=UTF-8";

            // GetResponse blocks until the remote service answers, and any network or HTTP error
            // propagates out of this action, which has no try/catch.
            Stream responseStream = ((HttpWebResponse)webRequest.GetResponse()).GetResponseStream();

            StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
            // The whole response body is read as one UTF-8 string before the reader and stream are
            // closed.
            string html = streamReader.ReadToEnd();
            streamReader.Close();
            responseStream.Close();

            // A blank LocationInfo is the fallback, so an empty or whitespace body still returns
            // an object instead of null.
            var locationData = new LocationInfo();

            // Only a non-blank body is deserialized; its JSON fields are mapped onto LocationInfo
            // by Json.NET.
            if (!string.IsNullOrWhiteSpace(html))
            {
                var serializer = new JsonSerializer();
                JsonTextReader reader = new JsonTextReader(new StringReader(html));
                locationData = serializer.Deserialize<LocationInfo>(reader);
            }

            return CrmJson(locationData);
        }

        /// <summary>
        /// 选择记录的协同人
        /// </summary>
        /// <param name="objectType">记录类型</param>
        /// <param name="typeId">记录标识</param>
        /// <param name="employeeType">筛选协同人类型</param>
        /// <param name="hasOper">点击协同人后是否有操作</param>
        /// <param name="creatorName">记录创建人名称</param>
        /// <param name="createDate">记录创建日期</param>
        /// <param name="subject">记录主题</param>
        /// <returns></returns>
        public ActionResult SelectCoEmployeeList(CrmBizObjectType objectType, string typeId,
            ActionCoEmployeeType employeeType, bool hasOper, string creatorName, string createDate, string subject)
        {
            try
            {
                // Without a current user the action returns null instead of a view or a redirect.
                if (!UserExists())
                {
                    return null;
                }
                // result stays null unless one of the supported type pairs below matches: Schedule
                // with SelectedRecord, or MyTask with NewRecord or SelectedRecord. Any other pair
                // renders the view with a null model.
                object result = null;
                // For schedules, typeId is the record id; for tasks it is passed on with the
                // employee type, and the manager resolves it either as a task type or as a
                // selected record.
                if (objectType == CrmBizObjectType.Schedule)
                {
                    ScheduleManager scheduleManager = new ScheduleManager(CurrentUserInfo);
                    //根据记录id查询协同人
                    if (ActionCoEmployeeType.SelectedRecord == employeeType)
                    {
                        result = scheduleManager.GetScheduleCoEmployeeList(typeId,
                           ActionCoEmployeeType.SelectedRecord);
                    }
                }
                else if (objectType == CrmBizObjectType.MyTask)
                {
                    MyTaskManager myTaskManager = new MyTaskManager(CurrentUserInfo);
                    //根据任务类型查询协同人
                    if (ActionCoEmployeeType.NewRecord == employeeType)
                    {
                        result = myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.NewRecord, typeId);
                    }
                    else if (ActionCoEmployeeType.SelectedRecord == employeeType)
                    {
                        result = myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.SelectedRecord, typeId);
                    }
                }
                // These ViewBag values let the view rebuild its links and header whether or not a
                // co-employee list was found.
                ViewBag.ObjectType = objectType;
                ViewBag.EmployeeType = employeeType;
                ViewBag.TypeID = typeId;
                ViewBag.HasOper = hasOper;

                // Creator name, date and subject arrive URL-encoded from the calling page and are
                // decoded here before display.
                ViewBag.CreatorName = Server.UrlDecode(creatorName);
                ViewBag.CreateDate = Server.UrlDecode(createDate);
                ViewBag.Subject = Server.UrlDecode(subject);
                // The current user's TypeID is passed so the view can tell the user's own entry
                // apart in the list.
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;

                return View(result);
            }
            catch (Exception e)
            {
                // Any failure sends the user to the error page with the exception message, unlike
                // the JSON actions above.
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 通用业务操作跳转方法
        /// </summary>
        /// <param name="coObjectType"></param>
        /// <param name="mainObject"></param>
        /// <param name="appname"></param>
        /// <returns></returns>
        public ActionResult GoOperation(CoObjectTypeInfo coObjectType, CrmBizObjectType mainObject, AppType appname)
        {
            // Every target action gets the same route values; Url is URL-encoded again so that it
            // survives as a single query value in the redirect.
            RouteValueDictionary routeValues = new RouteValueDictionary
            {
                {"ObjectType", coObjectType.ObjectType},
                {"TypeId", coObjectType.TypeId},
                {"Name", coObjectType.Name},
                {"Url", Server.UrlEncode(coObjectType.Url)},
                {"appname", appname}
            };

            // mainObject chooses the add or sign page; for example Fee redirects to AddFee on
            // WeiXinApp_Fee with the route values above.
            switch (mainObject)
            {
                case CrmBizObjectType.Schedule:
                    //签到签退
                    return RedirectToAction("ScheduleSign", "WeiXinApp_MyTask",routeValues);

                case CrmBizObjectType.LinkMan:
                    //添加联系人
                    return RedirectToAction("AddLinkMan", "WeiXinApp_Interunit", routeValues);

                case CrmBizObjectType.SalesTask:
                    //拜访签到签退
                    return RedirectToAction("SelectSalesTaskStyle", "WeiXinApp_SalesTask", routeValues);

                case CrmBizObjectType.Activity:
                    //拜访跟踪
                    return RedirectToAction("AddActivity", "WeiXinApp_Activity", routeValues);

                case CrmBizObjectType.Fee:
                    //费用报销
                    return RedirectToAction("AddFee", "WeiXinApp_Fee", routeValues);

                case CrmBizObjectType.Service:
                    //客户反馈
                    return RedirectToAction("AddService", "WeiXinApp_Service", routeValues);

                case CrmBizObjectType.News:
                    //工作发布添加
                    return RedirectToAction("AddNews", "WeiXinApp_CompanyPlatform", routeValues);

                case CrmBizObjectType.AllCanReport:
                    //全能报表
                    return RedirectToAction("SelectAllCanReportStyle", "WeiXinApp_AllCanReport", routeValues);
                // Any object type without an operation page ends on the error page with the
                // "unsupported type" message.
                default:
                    return RedirectToErrorPage("业务类型不支持");
            }
        }


        public ActionResult GoDetail(CrmBizObjectType objectType, string typeId, AppType appname)
        {
            // Shared route values for every detail page except the circle, which needs its id
            // under a different key.
            RouteValueDictionary routeValues = new RouteValueDictionary
            {
                {"typeId", typeId},
                {"appname", appname}
            };

            switch (objectType)
            {
                // The circle detail action takes its id as communicateId, so a separate dictionary
                // maps typeId to that name.
                case CrmBizObjectType.InterunitCircle:
                    //内部交流圈详情页
                    RouteValueDictionary circleRouteValues = new RouteValueDictionary
                    {
                        {"communicateId", typeId},
                        {"appname", appname}
                    };
                    return RedirectToAction("CommunicateDetail", "WeiXinApp_InterunitCircleInSide", circleRouteValues);
                case CrmBizObjectType.News:
                    //日报详情
                    return RedirectToAction("DayNewsDetail", "WeiXinApp_DayNews", routeValues);
                case CrmBizObjectType.MyTask:
                    //任务查看器 跳转
                    return RedirectToAction("TaskViewer", "WeiXinApp_MyTask", routeValues);
                case CrmBizObjectType.EventTask:
                    //事件任务查看器
                    return RedirectToAction("EventTaskDetail", "WeiXinApp_MyTask", routeValues);
                case CrmBizObjectType.Schedule:
                    //日程查看器
                    return RedirectToAction("ScheduleDetail", "WeiXinApp_MyTask", routeValues);
                case CrmBizObjectType.Interunit:
                    //零售终端详情页
                    return RedirectToAction("InterunitDetail", "WeiXinApp_Interunit", routeValues);
                case CrmBizObjectType.LinkMan:
                    //联系人详情页
                    return RedirectToAction("LinkManDetail", "WeiXinApp_Interunit", routeValues);
                case CrmBizObjectType.SalesTask:
                    //销售任务详情页
                    return RedirectToAction("SalesTaskDetail", "WeiXinApp_SalesTask", routeValues);
                case CrmBizObjectType.SaleVisit:
                    //销售拜访详情页
                    return RedirectToAction("SalesRegisterDetail", "WeiXinApp_SalesTask", routeValues);
                case CrmBizObjectType.SaleTaskRecord:
                    //销售拜访实体详情页
                    return RedirectToAction("SaleTaskRecordDetail", "WeiXinApp_SalesTask", routeValues);
                case CrmBizObjectType.Service:
                    //客户反馈详情页
                    return RedirectToAction("ServiceDetail", "WeiXinApp_Service", routeValues);
                case CrmBizObjectType.Activity:
                    //拜访跟踪详情页
                    return RedirectToAction("ActivityDetail", "WeiXinApp_Activity", routeValues);
                case CrmBizObjectType.Fee:
                    //费用报销详情页
                    return RedirectToAction("FeeDetail", "WeiXinApp_Fee", routeValues);
                case CrmBizObjectType.Price:
                    //客户报价
                    return RedirectToAction("PriceDetail", "WeiXinApp_Price", routeValues);
                case CrmBizObjectType.Contract:
                    //销售订单
                    return RedirectToAction("ContractDetail", "WeiXinApp_Contract", routeValues);
                // The three Gather types share one detail page; the page gets only typeId and
                // appname, not which of the three types it was.
                case CrmBizObjectType.Gather:
                case CrmBizObjectType.GatherPlan:
                case CrmBizObjectType.GatherRecord:
                    return RedirectToAction("GatherDetail", "WeiXinApp_Gather", routeValues);
                case CrmBizObjectType.AllCanReport:
                    //全能报表
                    return RedirectToAction("AllCanReportAppView", "WeiXinApp_AllCanReport", routeValues);
                case CrmBizObjectType.MeetRoom:
                    //会议室
                    return RedirectToAction("MeetRoomDetail", "WeiXinApp_MeetRoom", routeValues);
                case CrmBizObjectType.Meet:
                    //会议
                    return RedirectToAction("MeetDetail", "WeiXinApp_Meet", routeValues);
                // Car use applications and car bookings open the same detail page.
                case CrmBizObjectType.CarUseApplyBill:
                case CrmBizObjectType.CarBooking:
                    //用车
                    return RedirectToAction("CarUseApplyBillDetail", "WeiXinApp_Car", routeValues);
                case CrmBizObjectType.CarMaintainBill:
                    //车辆维修
                    return RedirectToAction("CarMaintainBillDetail", "WeiXinApp_Car", routeValues);
                case CrmBizObjectType.OfficeProductStorageInBill:
                    //行政入库
                    return RedirectToAction("OfficeProductStorageInBillDetail", "WeiXinApp_OfficeProducts", routeValues);
                case CrmBizObjectType.OfficeProductStorageOutBill:
                    //行政出库   
                    return RedirectToAction("OfficeProductStorageOutBillDetail", "WeiXinApp_OfficeProducts", routeValues);
                case CrmBizObjectType.WorkLeave:
                    //请假
                    return
                        RedirectToAction("WorkLeaveDetail",
                            "WeiXinApp_WorkLeave", routeValues);
                case CrmBizObjectType.WorkOut:
                    //外出
                    return RedirectToAction("WorkOutDetail", "WeiXinApp_WorkLeave", routeValues);
                case CrmBizObjectType.WorkErrand:
                    //办差
                    return RedirectToAction("WorkErrandDetail", "WeiXinApp_WorkLeave", routeValues);
                case CrmBizObjectType.Remind:
                    //提醒
                    return RedirectToAction("RemindDetail", "WeiXinApp_Remind", routeValues);
                case CrmBizObjectType.SignIn:
                    //签到签退
                    return RedirectToAction("SignInDetail", "WeiXinApp_MyTask", routeValues);
                case CrmBizObjectType.ServiceFee:
                    //客户反馈
                    return RedirectToAction("ServiceFeeDetail", "WeiXinApp_Service", routeValues);
                // Approval types fall through to the same "unsupported type" error page as unknown
                // types.
                case CrmBizObjectType.Approve:
                case CrmBizObjectType.VisitApprove:
                    //业务审批

                    return RedirectToErrorPage("业务类型不支持");
                default:
                    return RedirectToErrorPage("业务类型不支持");
            }
        }
        /// <summary>
        /// 对象的微信详情页地址（由GoDetail转到对象的详情页）
        /// </summary>
        /// <param name="objectType">对象类型</param>
        /// <param name="typeId">对象唯一标识</param>
        /// <param name="appname">应用类型</param>
        /// <returns></returns>
        public static string GoWeiXinDetail(CrmBizObjectType objectType, string typeId, AppType appname)
        {
            // The URL puts appname in the path and passes typeId URL-encoded and objectType as its
            // enum name, which is the form GoDetail binds from.
            return ResourceRef.Url("~/mp/WeiXinApp_Common/GoDetail/" + appname + "/?typeId=" + System.Web.HttpUtility.UrlEncode(typeId) + "&objectType=" + objectType.ToString());
        }

        /// <summary>
        /// 附件列表页
        /// </summary>
        /// <param name="objectType">对象类型</param>
        /// <param name="typeId">对象唯一标识</param>
        /// <returns></returns>
        public ActionResult AnnexListView(CrmBizObjectType objectType, string typeId)
        {
            // Without a current user the action returns null instead of the attachment list.
            if (!UserExists())
            {
                return null;
            }

            ViewBag.ObjectType = objectType;
            ViewBag.TypeID = typeId;

            AnnexManager manager = new AnnexManager(CurrentUserInfo);
            // Attachments are looked up by the owning object's type and id together, so the same
            // id under another type matches nothing.
            AnnexFilter filter = new AnnexFilter
            {
                CobjectType = objectType,
                CobjectTypeID = typeId,
            };
            var list = manager.GetList(filter);
            return View(list);
        }


        /// <summary>
        /// 下载含有水印的临时素材
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="mediaid"></param>
        /// <param name="WatermarkContent"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DownTemporaryMaterial(string accesstoken, string mediaid, string WatermarkContent = null)
        {
            try
            {
                // downFileName is filled by the download call below and is used both for the
                // public URL and for the disk path.
                string downFileName = string.Empty;
                string uploadFileDirShow;
                // The call gives two forms of the same upload folder: the returned real disk path
                // for file access and, through the out parameter, the display path for the URL
                // sent back.
                string uploadFileDirReal = AnnexManager.createUploadFileDir(true, out uploadFileDirShow);
                WeiXinMaterialManager.DownTemporaryMaterial(accesstoken, mediaid, uploadFileDirReal, out downFileName);
                // The display path is joined to the name by plain concatenation, so it must
                // already end with a separator, while the real path uses Path.Combine.
                var fileFullNameShow = uploadFileDirShow + downFileName;
                var fileFullNameReal = Path.Combine(uploadFileDirReal, downFileName);
                long fileSize = 0;
                string fileExtent = string.Empty;
                // When the file is missing, size stays 0 and extension empty, but the URL and name
                // are still returned.
                if (System.IO.File.Exists(fileFullNameReal))
                {
                    // The watermark is drawn onto the downloaded image only when watermark text
                    // was supplied.
                    if (!string.IsNullOrEmpty(WatermarkContent))
                    {
                        // Any watermark failure is ignored, so the original file is still reported
                        // as downloaded.
                        try
                        {
                            ZalvoLio.Common.Util.PictureHelper.BuildWatermark(fileFullNameReal, null, WatermarkContent);
                        }
                        catch { }
                    }
                    // Size and extension are read after the watermark step, so they describe the
                    // file as it is now on disk.
                    FileInfo fileInfo = new FileInfo(fileFullNameReal);
                    fileSize = fileInfo.Length;
                    fileExtent = fileInfo.Extension;
                }
                // UploadTime is the server's current time at response, not a time taken from the
                // media service.
                return CrmJson(new
                {
                    fileUrl = fileFullNameShow,
                    fileName = downFileName,
                    fileExtent = fileExtent,
                    fileSize = fileSize,
                    UploadTime = DateTime.Now,
                });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }


        /// <summary>
        /// 选择树信息（机构、常用分组）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SelectTreeList(TreeType type, int coTempletId = 1, bool DisabledTemplateifferentNode = false, bool isMultiSelect = false, string defaultSelectItems = "", string disabledNodes = "", bool isManagePage = false, bool isShowOutDepartment = false)
        {
            try
            {
                // Without a current user the action returns null instead of tree data.
                if (!UserExists())
                {
                    return null;
                }

                // These lists and the root node are filled by GetTreeListTable through ref, giving
                // the items to preselect, the nodes to disable and the root id.
                List<String> needInitSelectItemIDs = new List<string>();
                List<string> disabledNodesArr = new List<string>();
                TreeTypeInfo rootNode = new TreeTypeInfo();
                // The raw defaultSelectItems and disabledNodes strings go to the tree manager,
                // which turns them into the lists above along with the flat rows.
                DataTable dtTreeData = new ZalvoLio.PubBusiness.TreeManage.TreeCommonManager(type, CurrentUserInfo).GetTreeListTable(type, ref needInitSelectItemIDs, ref disabledNodesArr, ref rootNode, coTempletId, defaultSelectItems, disabledNodes, isManagePage, isShowOutDepartment);
                // The flat rows are linked into a tree by ParentID to TypeID, starting from rows
                // whose parent equals the root id, with Name as label and the first five levels
                // expanded.
                string jsonText = ConvertDataTableToJsonTreeData(dtTreeData, new DataTableToJsonTreeOption
                {
                    RootNodeParentValue = rootNode.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    UsetempletFieldName = "UsetempletID",

                    CurrentTemplateId = coTempletId,
                    DisabledTemplateIDifferentNode = DisabledTemplateifferentNode,
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true,
                    NeedInitSelectItem = needInitSelectItemIDs,
                    DisabledNodes = disabledNodesArr
                }, true);
                // The tree is already JSON text, so CrmJson wraps it as a string value that the
                // client must parse a second time.
                return CrmJson(jsonText);

            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }

        }

        /// <summary>
        /// 获取个人拼音首字母分组
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetPersonalGroupList(CommonPersonalGroupType? groupType)
        {
            // Without a current user the action returns null instead of the group view.
            if (!UserExists())
            {
                return null;
            }
            // The letter grouping comes from the PinyinLetter enum list and needs no lookup of the
            // user's groups.
            if (groupType == CommonPersonalGroupType.LetterGroup)
            {
                var letters = ZalvoLio.Common.UIControls.CrmCommonWidgets.GetEnumItemList(EnumType.PinyinLetter);
                return View(letters);
            }

            // Every other value, including a null groupType, is passed to the manager to load the
            // user's personal groups.
            var result = new CommonPersonalGroupManager(CurrentUserInfo).GetList(groupType);

            return View(result);
        }



        [HttpPost]
        public ActionResult RemoveRecentlyEmployee(string typeId)
        {
            // The examinee is removed by the same manager type that ExamineeSave uses to add it,
            // so this undoes a single saved id.
            try
            {
                // Any exception from the removal is returned as a JSON error instead of being
                // thrown.
                new TaskAssessScoreManager(CurrentUserInfo).RemoveExaminee(typeId);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 拼音分组（分组编辑页）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PinyinGroupView()
        {
            // The view is rendered with no model; what the view shows is not supplied by this
            // action.
            return View();

        }

    }

}
