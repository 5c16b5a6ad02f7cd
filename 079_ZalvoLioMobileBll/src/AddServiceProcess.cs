/*
 * Handles a mobile request that adds a service-process record, deserializing the posted command
 * and working only on its first entity. ServiceManager.ServiceProcessAdd stores the master data
 * and hands back the new process ID. When ToSchedule is set, a schedule event is built from the
 * same data and created through ScheduleManager, linked to the service type ID. Attachments are
 * then stamped with the current user and the process ID and saved; if a schedule was created, the
 * same attachment objects are re-pointed to it and saved again. Only an empty entity list returns
 * IsSuccess false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CommonBusiness;
using Newtonsoft.Json.Serialization;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Business.MyTask;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;

namespace ZalvoLio.Mobile.Bll
{
    public class AddServiceProcess : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // FirstOrDefault gives null when the Entities list is empty, which triggers the
            // parameter error below; any entities after the first are ignored.
            var postData = JsonConvert.DeserializeObject<CmdLight<CrmBizObjectPostData<ServiceProcessInfo>>>(cmdJson).Entities.FirstOrDefault();
            if (postData == null)
            {
                return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
            }

            ServiceManager manager = new ServiceManager(this.CurrentUser);
            // The service is looked up by ServiceTypeID only to supply InterunitTypeID, which
            // becomes the single entry in the schedule's typeIDs list.
            ServiceInfo service = manager.GetServiceDetails(postData.MasterData.ServiceTypeID);
            
            string processID = string.Empty;
            CRMWeiXinNewsInfo crmWeiXinNewsInfo = null;
            // processID is filled by this call and later written into each attachment's
            // CoObjectTypeID; crmWeiXinNewsInfo is passed as null.
            manager.ServiceProcessAdd(postData.MasterData, out processID, crmWeiXinNewsInfo);
            
            ZalvoLio.Model.ScheduleDetailInfo scheduleInfo = null;
            if (postData.MasterData.ToSchedule)
            {
                // All-day case: with a day D (or today when AllDayDate is null), begin is D at
                // 00:00:00 and end is one second before the next midnight, D at 23:59:59.
                DateTime dtNow=postData.MasterData.AllDayDate??DateTime.Today;
                DateTime endDate=dtNow.AddDays(1).AddSeconds(-1);
                DateTime beginDate=dtNow;
                // Otherwise the explicit BeginDate and EndDate are used, each falling back to
                // today's midnight on its own when null.
                if(!postData.MasterData.AllDay)
                {
                    endDate = postData.MasterData.EndDate ?? DateTime.Today;
                    beginDate = postData.MasterData.BeginDate ?? DateTime.Today;
                }

                List <string> typeIDs=new List<string>();
                typeIDs.Add(service.InterunitTypeID);
                List<string> employeeIDs = new List<string>();
                // ScheduleZXR is a comma-separated list of employee IDs split without trimming;
                // when it is null or whitespace the schedule gets an empty employee list.
                if (!string.IsNullOrWhiteSpace(postData.MasterData.ScheduleZXR))
                {
                    employeeIDs=postData.MasterData.ScheduleZXR.Split(',').ToList();
                }
               

                ActionConfigInfo actionConfig = SystemConfigManager.Create<ActionConfigInfo>(true);
                ScheduleManager scheduleManager = new ScheduleManager(this.CurrentUser);
                // The schedule is created open, in the Doing state, as an event with every
                // reminder off; Result is the service result with a fixed label prefixed.
                scheduleInfo = new ZalvoLio.Model.ScheduleDetailInfo()
                {
                    ActualEndTime = null,
                    BeginDate = beginDate,
                    EndDate =endDate,
                    Subject=postData.MasterData.Subject,
                    Result = "处理结果：" + postData.MasterData.ServiceResult,
                    Status = TaskCompleteStateType.Doing,
                    IsOpen = true,
                    IsRemind = false,
                    IsRemindToMobile = false,
                    Type = ScheduleType.Event,
                    IsCycleRemind = false,

                    ScheduleStyle = postData.MasterData.ScheudleType,
                    Longitude = (float?)postData.MasterData.Longitude,
                    Latitude = (float?)postData.MasterData.Latitude,
                    AdressName = postData.MasterData.AdressName,
                };

                // The two empty lists and the null are passed for the remaining participant
                // arguments; the schedule is tied to the service type ID as a Service business
                // object.
                scheduleManager.CreateSchedule(
                          scheduleInfo,
                          employeeIDs,
                          typeIDs,
                          new List<string>(),
                          new List<string>(),
                          null,
                          postData.MasterData.ServiceTypeID, CrmBizObjectType.Service, string.Empty);
            }

            // A null or empty attachment list skips all attachment handling.
            if (postData.MasterData.Annexs != null && postData.MasterData.Annexs.Count > 0)
            {
                var annexManager = new AnnexManager(CurrentUser);

                // The items are changed in place, so the same objects are passed to Add below.
                postData.MasterData.Annexs.ForEach(item =>
                {
                    item.CreatorTypeID = this.CurrentUser.TypeID;
                    item.CoObjectTypeID = processID;
                    item.CoObject = CrmBizObjectType.ServiceProcess;
                    item.UploadTime = DateTime.Now;
                });
                annexManager.Add(postData.MasterData.Annexs);

                // The schedule link is written only after the first Add call, then the same items
                // are passed to Add again with CoObjectTypeID set to scheduleInfo.TypeID as it
                // stands after CreateSchedule.
                if (scheduleInfo != null)
                {
                    postData.MasterData.Annexs.ForEach(item =>
                    {
                        item.CoObjectTypeID = scheduleInfo.TypeID;
                        item.CoObject = CrmBizObjectType.Schedule;
                    });
                    annexManager.Add(postData.MasterData.Annexs);
                }
            }

            return new FetchResult()
            {
                IsSuccess = true,
                Msg = "新增服务再处理成功。"
            };
        }
    }
}
