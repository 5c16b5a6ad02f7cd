/*
 * 描述：服务管理
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using System.Data;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// Business-layer entry point for service records. It covers statistics, list and detail
    /// queries, creating and editing a service with its products, relations, reminders and
    /// notifications, comments, processing records, removal, and export. Every method builds its
    /// own DAL or manager objects per call, so no state is kept between calls apart from what the
    /// base class supplies, such as CurrentUserInfo. Most public methods rethrow CrmCustomException
    /// untouched, and log any other exception before wrapping only its message in a new
    /// ProgramException.
    /// </summary>
    public class ServiceManager: CrmBllBase
    {
        /// <summary>
        /// Product statistics: each row from the DAL becomes one ServiceProductInfo. The catch here
        /// has no CrmCustomException clause, so every exception, custom ones included, is logged
        /// and rewrapped as ProgramException.
        /// </summary>
        public ListAndTotalCount<ServiceProductInfo> GetServiceProudctList(ServiceFilter filter)
        {
            try
            {
                ListAndTotalCount<ServiceProductInfo> dataInfo = new ListAndTotalCount<ServiceProductInfo>();
                DataTable dataTable=new DAL.ServiceManagerDAL().GetServiceProduct(filter);
                dataInfo.List = new List<ServiceProductInfo>();
                // The DAL call hands back no count, so TotalCount stays 0 however many rows
                // arrive. Callers must use List.Count for the real size.
                dataInfo.TotalCount = 0;
                foreach (DataRow dr in dataTable.Rows)
                {
                    dataInfo.List.Add(new ServiceProductInfo(dr));
                }
                return dataInfo;
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, goes only to the log. The caller
                // receives a ProgramException that carries just the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 服务统计客户统计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ServiceInterunitInfo> GetServiceInterunitList(ServiceFilter filter)
        {
            try
            {
                ListAndTotalCount<ServiceInterunitInfo> dataInfo = new ListAndTotalCount<ServiceInterunitInfo>();
                // Same shape as the product statistics: one ServiceInterunitInfo per customer row,
                // and TotalCount is fixed at 0 because the query is not paged.
                DataTable dataTable = new ServiceManagerDAL().GetServiceInterunit(filter);
                dataInfo.List = new List<ServiceInterunitInfo>();
                dataInfo.TotalCount = 0;
                foreach (DataRow dr in dataTable.Rows)
                {
                    dataInfo.List.Add(new ServiceInterunitInfo(dr));
                }
                return dataInfo;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 服务统计执行人统计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ServiceExcutorInfo>  GetServiceExcutorList(ServiceFilter filter)
        {
            try
            {
                ListAndTotalCount<ServiceExcutorInfo> dataInfo = new ListAndTotalCount<ServiceExcutorInfo>();
                // One ServiceExcutorInfo per executor row. TotalCount is again fixed at 0, since
                // the DAL returns no count for this query.
                DataTable dataTable = new ServiceManagerDAL().GetServiceExcutor(filter);
                dataInfo.List = new List<ServiceExcutorInfo>();
                dataInfo.TotalCount = 0;
                foreach (DataRow dr in dataTable.Rows)
                {
                    dataInfo.List.Add(new ServiceExcutorInfo(dr));
                }
                return dataInfo;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Paged statistics. The DAL fills totalCount with the full match count, so TotalCount can
        /// drive paging while List holds only the requested page.
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceStatisticsList(ServiceFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalCount;
                ListAndTotalCount<ServiceInfo> dataInfo = new ListAndTotalCount<ServiceInfo>();
                // The trailing false asks for the row data, while
                // GetServiceStatisticsList_ColTotal passes true on the same DAL method for its
                // totals.
                DataTable dataTable = new ServiceManagerDAL().GetServiceStatistics(filter, pageIndex, pageSize, out totalCount,false);
                dataInfo.List = new List<ServiceInfo>();
                dataInfo.TotalCount = totalCount;
                foreach (DataRow dr in dataTable.Rows)
                {
                    dataInfo.List.Add(new ServiceInfo(dr));
                }
                return dataInfo;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Column totals for the same statistics query. It passes pageIndex 0, pageSize 0 and true,
        /// discards totalCount, and returns the DataTable unmapped, so callers read its columns
        /// directly.
        /// </summary>
        public DataTable GetServiceStatisticsList_ColTotal(ServiceFilter filter)
        {
            try
            {
                int totalCount;
                DataTable dataTable = new ServiceManagerDAL().GetServiceStatistics(filter, 0,0, out totalCount,true);
                return dataTable;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        
        /// <summary>
        /// 服务统计明细查询
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="type"></param>
        /// <param name="typeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ServiceInfo> GetServiceDetailsList(ServiceFilter filter, string type, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                int totalCount;
                ListAndTotalCount<ServiceInfo> dataInfo = new ListAndTotalCount<ServiceInfo>();
                // type and typeId are handed unchanged to the DAL, which decides how they narrow
                // the filter. totalCount is the full match count used for paging, and List holds
                // only the requested page.
                DataTable dataTable = new ServiceManagerDAL().GetServiceListDetails(filter, type, typeId, pageIndex, pageSize, out totalCount);
                dataInfo.List = new List<ServiceInfo>();
                dataInfo.TotalCount = totalCount;
                foreach (DataRow dr in dataTable.Rows)
                {
                    dataInfo.List.Add(new ServiceInfo(dr));
                }
                return dataInfo;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #region 服务提醒管理
        /// <summary>
        /// 更新提醒
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="receiverLst"></param>
        public void AppendRemindMessage(ServiceRemindMessageInfo msg, string[] receiverLst)
        {
            // Saves a reminder and fans it out as remind messages. The steps run in this order:
            // validate the dates, insert or update the reminder row, write one message with the
            // incoming ReciveTypeID, record the receivers against the service, then write one more
            // message per receiver. msg is mutated along the way, so on return its MsgContent,
            // ObjectType, ObjectTypeID and ReciveTypeID hold the values of the last write.
            try
            {
                ServiceManagerDAL serviceManagerDAL = new ServiceManagerDAL();  
                RemindMessageManager remindMessageManager = new RemindMessageManager();                
                DateTime bTime = msg.BeginRemindDate;
                DateTime eTime = msg.EndRemindDate;
                // The end date gets one day of slack. If the end is noon on day D, a begin of
                // 11:00 on day D+1 passes, while 13:00 on day D+1 throws the remind-time error.
                // Any begin at or before the end passes.
                if (bTime > eTime.AddDays(1))
                {
                    throw new BusinessException(UILang.ServiceManage.SERVICE_REMIND_TIME);
                }

                // An empty RemindTypeID means a new reminder row. Otherwise the existing row is
                // updated and its ServiceRemind messages are removed, so the writes below replace
                // them instead of sitting beside them.
                if (string.IsNullOrWhiteSpace(msg.RemindTypeID))
                {
                    serviceManagerDAL.InsertRemindMessage(msg, receiverLst);
                }
                else
                {
                    serviceManagerDAL.UpdateRemindMessage(msg, receiverLst);
                    remindMessageManager.RemoveRemindMessage(RemindMessageType.ServiceRemind, msg.RemindTypeID);
                }
                // The content carries today's date, the subject, the begin date and a RESLINK
                // token with the service id and the numeric Services object type. The token text
                // is concatenated into the format string before string.Format runs.
                msg.MsgContent = string.Format("服务提醒： 【日期】{0} 【主题】{1} 【提醒日期】{2} 『[RESLINK:查看详情|" + msg.ServiceTypeID + "|" + (int)CrmBizObjectType.Services + "]』",
                    DateTime.Now.ToString("yyyy-MM-dd"), msg.RemindSubject, msg.BeginRemindDate.ToString("yyyy-MM-dd HH:mm:ss"));
                msg.ObjectType = RemindMessageType.ServiceRemind;
                // ObjectTypeID takes RemindTypeID as it stands after the insert or update above.
                // RemoveRemindMessage is later called with this same reminder id.
                msg.ObjectTypeID = msg.RemindTypeID;
                remindMessageManager.WriteRemindMessage(msg, true);

                // receiverLst must not be null, because it is passed here and its Length is read
                // next. ServiceOperation substitutes an empty array for null. A null here surfaces
                // as an exception that ends up wrapped as ProgramException.
                serviceManagerDAL.InsertServiceRecivers(msg.ServiceTypeID, receiverLst);

                if (receiverLst.Length > 0)
                {
                    foreach (string item in receiverLst)
                    {
                        // The same msg instance is reused and only ReciveTypeID changes, so each
                        // write gives one receiver an identical reminder. Example: receivers {a,
                        // b} lead to three writes in total, the one above plus one for a and one
                        // for b.
                        msg.ReciveTypeID = item;
                        remindMessageManager.WriteRemindMessage(msg, true);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除服务提醒
        /// </summary>
        /// <param name="remindTypeId"></param>
        public void RemoveRemindMessage(string remindTypeId)
        {
            try
            {
                // The delivered messages are removed before the reminder row itself. If the second
                // call fails, the messages are already gone while the row remains.
                new RemindMessageManager().RemoveRemindMessage(RemindMessageType.ServiceRemind, remindTypeId);
                new ServiceManagerDAL().DeleteRemindMessage(remindTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 加载服务提醒列表
        /// </summary>
        /// <param name="servicetypeId"></param>
        /// <returns></returns>
        public List<ServiceRemindMessageInfo> GetServiceRemindList(string servicetypeId)
        {
            try
            {
                // Returns an empty list, not null, when the service has no reminders.
                List<ServiceRemindMessageInfo> list = new List<ServiceRemindMessageInfo>();
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServiceRemindList(servicetypeId);
                foreach (DataRow dr in dataTable.Rows)
                {
                    list.Add(new ServiceRemindMessageInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 加载服务提醒
        /// </summary>
        /// <param name="remindTypeId"></param>
        /// <returns></returns>
        public ServiceRemindMessageInfo GetServiceRemindMsg(string remindTypeId)
        {
            try
            {
                DataRow dr = new ServiceManagerDAL().
                                    SelectServiceRemindMsg(remindTypeId);
                // A missing reminder is reported as a business error with the not-found text,
                // instead of returning null to the caller.
                if (dr == null)
                {
                    throw new BusinessException(UILang.ServiceManage.SERVICE_REMIND_NOTFIND);
                }
                return new ServiceRemindMessageInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 服务扩展信息
        /// <summary>
        /// 加载服务客户信息
        /// </summary>
        /// <param name="servicetypeId"></param>
        /// <returns></returns>
        public InterunitInfo GetServiceInterunit(string servicetypeId)
        {
            try
            {
                DataRow dr = new ServiceManagerDAL().
                                        SelectServiceInterunit(servicetypeId);
                // When no customer row is linked, an empty InterunitInfo comes back instead of
                // null, so callers can read its properties without a null check.
                if (dr!=null)
                    return new InterunitInfo(dr);
                else
                    return new InterunitInfo();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// 取得服务业务范围列表
        /// </summary>
        /// <returns></returns>
        public List<ServiceStyleInfo> GetServiceStyleList()
        {
            try
            {
                // Styles are selected by the current user's TypeID, so two users can receive
                // different lists for the same call.
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServiceStyle(CurrentUserInfo.TypeID);
                List<ServiceStyleInfo> serviceStyleInfoList = new List<ServiceStyleInfo>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    serviceStyleInfoList.Add(new ServiceStyleInfo(dr));
                }
                return serviceStyleInfoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 通过服务业务范围ID取得  服务业务范围名称(+ID)
        /// </summary>
        /// <param name="typeId">服务业务范围ID</param>
        /// <returns></returns>
        public string GetServiceStyleName(string typeId)
        {
            // Null or empty typeId gives an empty string, and so does a user whose style list is
            // empty. Any other typeId must appear in the current user's list: otherwise Find
            // yields null and reading Name throws. This method has no catch, so that exception
            // reaches the caller unwrapped.
            string strRetName = string.Empty;

            if (!string.IsNullOrEmpty(typeId))
            {
                // The id "00001" is resolved without a database call and gets the all-styles
                // label. Every other id gets the style label prefix followed by the matching
                // style's Name.
                if (typeId == "00001")
                {
                    strRetName = UILang.ServiceManage.SERVICE_ALLSTYLENAME;
                }
                else
                {
                    List<ServiceStyleInfo> serviceStyleInfoList = GetServiceStyleList();
                    if (serviceStyleInfoList.Count > 0)
                    {
                        strRetName = UILang.ServiceManage.SERVICE_STYLENAME + serviceStyleInfoList.Find(item => item.TypeID == typeId).Name;
                    }
                }
            }
            return strRetName;
        }

        /// <summary>
        /// 通过ID查找服务类别
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ServiceStyleInfo GetServiceStyleById(string typeId)
        {
            try
            {
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServiceStyleById(typeId);
                // Only the first row is used if the DAL returns several. No row at all raises the
                // style-not-exist business error.
                if (dataTable.Rows.Count > 0)
                {
                    return new ServiceStyleInfo(dataTable.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.ServiceManage.SERVICEStyle_ISNOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 加载服务列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public ListAndTotalCount<ServiceInfo> GetServiceList(ServiceFilter filter,
                                                            int pageIndex, int pageSize)
        {
            try
            {
                // Null Key and Interunit are replaced with empty strings on the caller's filter
                // object itself, so the caller sees the changed filter after the call returns.
                filter.Key = !string.IsNullOrEmpty(filter.Key) ? filter.Key : string.Empty;
                filter.Interunit = !string.IsNullOrEmpty(filter.Interunit) ? filter.Interunit : string.Empty;
                int totalCount = 0;
                // totalCount receives the full match count for paging, while the table holds only
                // the requested page.
                DataTable dataTable = new ServiceManagerDAL().
                    SelectServiceList(filter, pageIndex, pageSize, out totalCount,0);
                List<ServiceInfo> lstServiceInfo = new List<ServiceInfo>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    lstServiceInfo.Add(new ServiceInfo(dr));
                }
                return new ListAndTotalCount<ServiceInfo>
                {
                    TotalCount = totalCount,
                    List = lstServiceInfo
                };

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 新增/修改服务
        /// </summary>
        /// <param name="opaction"></param>
        /// <param name="service"></param>
        /// <param name="selProducts"></param>
        /// <param name="crmObjectA"></param>
        /// <param name="strObjectATypeId"></param>
        /// <param name="coObjectOP"></param>
        /// <param name="relationInfo"></param>
        /// <param name="remindMsg">服务提醒实体 </param>
        /// <param name="receiverLst">服务提醒接收人列表，每项记录一条提醒信息 </param>
        public void ServiceOperation(string opaction, ServiceInfo service,
            List<ProductSelectInfo> selProducts,
            CrmBizObjectType? crmObjectA, string strObjectATypeId, string coObjectOP,
            RelationInfo relationInfo,
            ServiceRemindMessageInfo remindMsg = null, string[] receiverLst = null)
        {

            // Creates or edits a service in one pass. The order is: trial cap, defaults and
            // validation, the add or edit branch, the optional reminder, then notifications to the
            // executor and to the Signed helpers. opaction must be "add" or "edit". Any other
            // value skips both branches but still runs the reminder and notification steps.
            try
            {
                // In a trial configuration the count is checked before any write, for edits as
                // well as adds. With 99 stored services an add still succeeds; with 100, both add
                // and edit are refused with the trial-limit message.
                if (Frame.Configuration.Configuration.Instance.isTrialVer)
                {
                    if (new ServiceManagerDAL().SelectServiceManageTotal() >= 100)
                        throw new BusinessException(
                            string.Format(UILang.Base.TrialVer_MAXData_INFO, "服务", 100)); 
                }
                //服务系列参数
                service.WorkFlowID = !string.IsNullOrEmpty(service.WorkFlowID) ? service.WorkFlowID : string.Empty;
                // Whitespace-only LinkManDepartment is stored as an empty string, whereas
                // WorkFlowID above is only normalised when null or empty.
                service.LinkManDepartment = string.IsNullOrWhiteSpace(service.LinkManDepartment) ? string.Empty : service.LinkManDepartment;

                // Missing FeeType and Quality are stored as -1 instead of null.
                if (!service.FeeType.HasValue) service.FeeType = -1;
                if (!service.Quality.HasValue) service.Quality = -1;
                // Subject is checked with IsNullOrEmpty, so a subject of only spaces passes. The
                // customer, executor and department checks below reject whitespace as well.
                if (string.IsNullOrEmpty(service.Subject)) 
                    throw new BusinessException("服务主题不能为空。");

                if (string.IsNullOrWhiteSpace(service.InterunitTypeID))
                    throw new BusinessException("服务客户不能为空。");
                if (string.IsNullOrWhiteSpace(service.ExcutorTypeID))
                    throw new BusinessException("服务处理人员不能为空。");
                if (string.IsNullOrWhiteSpace(service.Department))
                    throw new BusinessException("服务归属部门不能为空。");

                // Each of the four free-text fields is capped at 1000 characters: a length of 1000
                // passes and 1001 throws with that field's own message. Null or empty is allowed.
                if (!string.IsNullOrEmpty(service.Advise) && service.Advise.Length > 1000)
                {
                    throw new BusinessException(UILang.ServiceManage.ERVICE_ADVISE_LENGTH);
                }
                if (!string.IsNullOrEmpty(service.ServiceResult) && service.ServiceResult.Length > 1000)
                {
                    throw new BusinessException(UILang.ServiceManage.ERVICE_RESULT_LENGTH);
                }
                if (!string.IsNullOrEmpty(service.Note) && service.Note.Length > 1000)
                {
                    throw new BusinessException(UILang.ServiceManage.ERVICE_DES_LENGTH);
                }
                if (!string.IsNullOrEmpty(service.Description) && service.Description.Length > 1000)
                {
                    throw new BusinessException(UILang.ServiceManage.ERVICE_CONTENT_LENGTH);
                }


                //根据操作参数（新增或者修改），执行相应的操作
                if (opaction == "add")
                {
                    // On add the creator is always the current user, whatever the caller put in
                    // the object.
                    service.CreatorTypeID = CurrentUserInfo.TypeID;
                    // Every call after this line uses service.TypeID, so InsertService must leave
                    // the new id on the service object.
                    new ServiceManagerDAL().InsertService(service);
                    // Each new service is linked to its customer taken from InterunitTypeID.
                    new BasicObjectManagerDAL().InsertCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.Customer
                        , service.InterunitTypeID, CrmBizObjectType.Services, service.TypeID, 0, string.Empty, string.Empty);//默认添加

                    // An extra link to the originating object A is made only when both its type
                    // and id are given and it is not a Customer. The customer link already comes
                    // from InterunitTypeID above, so a Customer A adds nothing.
                    if (crmObjectA.HasValue && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA != CrmBizObjectType.Customer)
                    {
                        new BasicObjectManagerDAL().InsertCoObjectRelation(CoObjectDirection.BToA, crmObjectA.Value
                            , strObjectATypeId, CrmBizObjectType.Services, service.TypeID, 0, string.Empty, coObjectOP);
                    }

                    if (selProducts != null && selProducts.Count > 0)
                    {
                        ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                        foreach (var item in selProducts)
                        {
                            // Null amount, price, total and discount are written as 0. The items
                            // in the caller's list are changed in place.
                            item.Amount = item.Amount.HasValue ? item.Amount.Value : 0;
                            item.Price =item.Price.HasValue ? item.Price.Value: 0;
                            item.TotalPrice = item.TotalPrice.HasValue ? item.TotalPrice.Value : 0;
                            item.Discount = item.Discount.HasValue ? item.Discount.Value : 0;
                            productManagerDAL.InsertProduct(service.TypeID, item, CrmBizObjectType.Services);
                        }
                    }

                    // A null opaction makes ServiceRelationObject delete the existing helpers
                    // before inserting those listed in relationInfo.Signed.
                    ServiceRelationObject(relationInfo, service.TypeID,null);

                    // The log text is built by reloading the service after the writes, so it shows
                    // the stored values.
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Services
                        , GetLogDescriptionBy(service.TypeID));
                   
                }

                if (opaction == "edit")
                {
                    ServiceManagerDAL serviceManagerDAL = new ServiceManagerDAL();
                    // The old customer id must be read before UpdateService overwrites it. It is
                    // compared below to decide whether the customer link is replaced.
                    string oldInterunitTypeId = serviceManagerDAL.getServiceInterunit(service.TypeID);
                    serviceManagerDAL.UpdateService(service);
                    ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                    // Products are replaced wholesale: all existing rows are deleted, then
                    // selProducts is inserted. A null or empty list therefore leaves the service
                    // with no products.
                    productManagerDAL.DeleteProduct(service.TypeID, CrmBizObjectType.Services);
                    if (selProducts != null && selProducts.Count > 0)
                    {
                        foreach (var item in selProducts)
                        {
                            item.Amount = item.Amount.HasValue ? item.Amount.Value : 0;
                            item.Price = item.Price.HasValue ? item.Price.Value : 0;
                            item.TotalPrice = item.TotalPrice.HasValue ? item.TotalPrice.Value : 0;
                            item.Discount = item.Discount.HasValue ? item.Discount.Value : 0;
                            productManagerDAL.InsertProduct(service.TypeID, item, CrmBizObjectType.Services);
                        }
                    }

                    // As on add, a null opaction clears the existing helpers and inserts the
                    // current Signed list, so removed helpers disappear.
                    ServiceRelationObject(relationInfo, service.TypeID,null);
                    //修改客户了
                    if (oldInterunitTypeId != service.InterunitTypeID)
                    {
                        BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                        basicObjectManagerDAL.DeleteSingleCoObjectRelation(CrmBizObjectType.Services, service.TypeID
                            , CrmBizObjectType.Customer, oldInterunitTypeId, CoObjectDirection.BToA);
                        basicObjectManagerDAL.InsertCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.Services
                            , service.TypeID, CrmBizObjectType.Customer, service.InterunitTypeID, 0, string.Empty, string.Empty);
                    }

                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Services
                            , GetLogDescriptionBy(service.TypeID));

                    // Existing Services messages for this id are removed before the notifications
                    // below are sent.
                    new MessageManager().Remove(MessageSourceType.Services, service.TypeID);
                }

                #region

                //对服务提醒的操作
                if (remindMsg != null)
                {
                    // After an add this is the id just assigned, so the reminder attaches to the
                    // new service.
                    remindMsg.ServiceTypeID = service.TypeID;
                    // A null receiver list becomes an empty array because AppendRemindMessage
                    // reads its Length.
                    AppendRemindMessage(remindMsg, receiverLst == null ? new string[] { } : receiverLst);
                }
                #endregion

                #region 消息提醒
                CrmImMessageInfo im = null;
                MessageManager messageManager = null;
                List<string> messageReceivers = null;
                // relationInfo must not be null here, since Signed is read without a check.
                // ExcutorTypeID was already required above, so this condition always holds and the
                // shared message template is always built.
                if (!string.IsNullOrEmpty(service.ExcutorTypeID) || !string.IsNullOrEmpty(relationInfo.Signed))
                {
                    im = new CrmImMessageInfo();
                    messageManager = new MessageManager();
                     messageReceivers = new List<string>();
                    im.MsgType = MessageType.Auto;
                    im.SenderName = "管理员";
                    im.SenderTypeID = ConstDefined.AdminTypeID;
                    im.BeginSendTime = DateTime.Now;
                    im.IsRead = false;
                    im.SourceType = MessageSourceType.Services;
                    im.SourceTypeID = service.TypeID;
                }
                // The executor is notified unless they are the current user. An executor editing
                // their own service gets no message.
                if (!string.IsNullOrEmpty(service.ExcutorTypeID))
                {
                    
                    if (service.ExcutorTypeID != CurrentUserInfo.TypeID)
                    {
                        messageReceivers.Add(service.ExcutorTypeID);
                    }
                    if (messageReceivers != null && messageReceivers.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("新建服务请求通知：系统中新建了一个服务请求 ：");
                        sb.Append(service.Subject);
                        sb.Append("指定你为服务处理人：");
                        sb.Append("『[RESLINK:查看详情|" + service.TypeID + "|" + (int)CrmBizObjectType.Services + "]』");
                        im.Content = sb.ToString();
                        messageManager.SendWithoutException(im, messageReceivers, false, false);
                    }
                }
                if (!string.IsNullOrEmpty(relationInfo.Signed))
                {
                    // The list is cleared so the helpers do not receive the executor text, and the
                    // executor is not messaged twice. The same im object is reused, with only
                    // Content replaced.
                    messageReceivers.Clear();
                    // Signed is split on commas as it stands. Unlike ServiceRelationObject, no
                    // ReplaceSqlInjectChar or blank check is applied; only the current user's id
                    // is skipped.
                    var svArray = relationInfo.Signed.Split(',');
                    foreach (var item in svArray)
                    {
                        if (item != CurrentUserInfo.TypeID)
                        {
                            messageReceivers.Add(item);
                        }
                    }
                    if (messageReceivers != null && messageReceivers.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("新建服务请求通知：系统中新建了一个服务请求 ：【");
                        sb.Append(service.Subject);
                        sb.Append("】指定你为服务协助人：");
                        sb.Append("『[RESLINK:查看详情|" + service.TypeID + "|" + (int)CrmBizObjectType.Services + "]』");
                        im.Content = sb.ToString();
                        messageManager.SendWithoutException(im, messageReceivers, false, false);
                    }
                }
                #endregion
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 服务相关参与人维护
        /// </summary>
        /// <param name="relationInfo"></param>
        /// <param name="typeId"></param>
        /// <param name="opaction"></param>
        public void ServiceRelationObject(RelationInfo relationInfo, string typeId, string opaction)
        {
            // Maintains helper rows from a comma-separated Signed list. A null or empty opaction
            // first deletes all existing rows for the service, then inserts each id. "del" deletes
            // only the listed ids, and any other value inserts them without clearing. Example:
            // Signed "x,,y" with opaction null clears the rows, skips the blank entry and inserts
            // x and y. There is no catch, so DAL exceptions reach the caller unwrapped.
            if (string.IsNullOrEmpty(opaction))
            {
                new ServiceManagerDAL().DeleteContractRelationEmployee(typeId);
            }
            // With an empty opaction the clearing above has already run, so a null relationInfo or
            // empty Signed leaves the service with no helpers.
            if (relationInfo != null && !string.IsNullOrEmpty(relationInfo.Signed))
            {
                // ReplaceSqlInjectChar runs on the whole string before splitting, so the stored
                // ids are the cleaned values.
                string[] boarrds = (relationInfo.Signed.ReplaceSqlInjectChar()).Split(new char[] { ',' });
                foreach (var item in boarrds)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        if (opaction == "del")
                        {
                            new ServiceManagerDAL().DeleteServiceRelationEmployee(typeId, item);
                        }
                        else
                        {
                            new ServiceManagerDAL().InsertServiceRelationEmployee(typeId, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取得服务相关参与人信息
        /// </summary>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public DataTable GetServiceAssistor(string serviceTypeId)
        {
            try
            {
                // Returned as a raw DataTable. ServiceCommentAdd and ServiceProcessAdd read its
                // TypeId column to find helper ids.
                return new ServiceManagerDAL().SelectServiceAssistor(serviceTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得服务提醒收件人信息
        /// </summary>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public DataTable GetServiceReceivers(string serviceTypeId)
        {
            try
            {
                // Returned as a raw DataTable of the receivers recorded by AppendRemindMessage
                // through InsertServiceRecivers.
                return new ServiceManagerDAL().SelectServiceReceivers(serviceTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得服务详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ServiceInfo GetServiceDetails(string typeId)
        {
            try
            {
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServiceDetails(typeId);
                // A null table or no rows throws the not-exist business error. GetLogDescriptionBy
                // and other callers rely on this to fail on a missing id instead of getting null.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    return new ServiceInfo(dataTable.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.ServiceManage.SERVICE_ISNOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 删除服务
        /// </summary>
        /// <param name="typeIds"></param>
        public void ServiceRemove(List<string> typeIds)
        {
            try
            {
                // Each id is processed in turn. An exception stops the loop, with the earlier ids
                // already removed.
                ServiceManagerDAL serviceManagerDAL = new ServiceManagerDAL();
                BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                AnnexManager annexManager = new AnnexManager();
                ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                foreach (string item in typeIds)
                {
                    // Logging comes before the delete because GetLogDescriptionBy reloads the
                    // service, and that lookup throws once DeleteService has run.
                    LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Services, GetLogDescriptionBy(item));
                    
                    // After the service row, the follows, object relations, attachments and
                    // products for the id are removed.
                    serviceManagerDAL.DeleteService(item);
                    basicObjectManagerDAL.DeleteConcern(CrmBizObjectType.Services, item);
                    basicObjectManagerDAL.DeleteBatchCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.Services, item);
                    annexManager.DelAll(CrmBizObjectType.Services, item);
                    productManagerDAL.DeleteProduct(item, CrmBizObjectType.Services);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #region 批注相关
        /// <summary>
        /// 新增服务批注
        /// </summary>
        /// <param name="commentInfo"></param>
        public void ServiceCommentAdd(CommentInfo commentInfo)
        {
            try
            {
                //备注新建默认为空字符串
                commentInfo.Content = !string.IsNullOrEmpty(commentInfo.Content) ? commentInfo.Content : string.Empty;
                // The comment's creator is always the current user.
                commentInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                new ServiceManagerDAL().InsertServiceComment(commentInfo);
                //提交消息提醒
                ServiceInfo serviceInfo = new ServiceInfo();
                // The service is reloaded after the comment is inserted. If it no longer exists,
                // GetServiceDetails throws while the comment row stays.
                serviceInfo = new ServiceManager().GetServiceDetails(commentInfo.TypeID);
                List<string> receivers = new List<string>();
                // Creator and executor are each added unless they are the commenter. The Contains
                // check stops the executor being added again when they are also the creator.
                if (CurrentUserInfo.TypeID != serviceInfo.CreatorTypeID && !receivers.Contains(serviceInfo.CreatorTypeID))
                {
                    receivers.Add(serviceInfo.CreatorTypeID);
                }
                if (CurrentUserInfo.TypeID != serviceInfo.ExcutorTypeID && !receivers.Contains(serviceInfo.ExcutorTypeID))
                {
                    receivers.Add(serviceInfo.ExcutorTypeID);
                }
                DataTable dt = GetServiceAssistor(serviceInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        // Each helper's TypeId is added unless it is the current user.
                        if (CurrentUserInfo.TypeID != item["TypeId"].ToString())
                        {
                            receivers.Add(item["TypeId"].ToString());
                        }
                    }
                }
                if (receivers != null && receivers.Count > 0)
                {
                    // A single message goes to every receiver, with the admin as sender and
                    // ServicesComment as source type. The text quotes the subject and the comment
                    // and ends with a RESLINK token back to the service.
                    new MessageManager().SendWithoutException(new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Auto,
                        Content = " 服务【 " + serviceInfo.Subject + " 】有了新的批注：" + commentInfo.Content + "『[RESLINK:查看详情|" + commentInfo.TypeID + "|"
                        + (int)CrmBizObjectType.Services + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.ServicesComment,
                        SourceTypeID = commentInfo.TypeID
                    }, receivers, false, false);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查找服务批注
        /// </summary>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public List<CommentInfo> GetServicePostilList(string serviceTypeId)
        {
            try
            {
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServicePostilList(serviceTypeId);
                List<CommentInfo> commentInfoList = new List<CommentInfo>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    commentInfoList.Add(CommentEntityBuilder.Create(CrmBizObjectType.Services, dr));
                }
                return commentInfoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除服务批注
        /// </summary>
        /// <param name="id"></param>
        public void ServicePostilRemove(int id)
        {
            try
            {
                new ServiceManagerDAL().DeleteServicePostil(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 服务信息处理相关操作
        /// <summary>
        /// 新增服务处理
        /// </summary>
        /// <param name="processInfo"></param>
        /// <param name="processTypeId"></param>
        public void ServiceProcessAdd(ServiceProcessInfo processInfo, out string processTypeId)
        {
            try
            {
                string interunitTypeId = string.Empty;
                // The processing record is inserted first and its new id returned through
                // processTypeId. The service is loaded afterwards, so a missing service throws
                // after the record already exists.
                new ServiceManagerDAL().InsertServiceProcess(processInfo, out processTypeId);
                var serviceInfo = GetServiceDetails(processInfo.ServiceTypeID);
                interunitTypeId = serviceInfo.InterunitTypeID;
                // When the service has a customer, InterunitChange is called with that customer
                // id.
                if (!string.IsNullOrEmpty(interunitTypeId))//客户状态
                {
                    new InterunitManager().InterunitChange(GetServiceDetails(processInfo.ServiceTypeID).InterunitTypeID);
                }
                CrmImMessageInfo im = new CrmImMessageInfo();
                im.MsgType = MessageType.Auto;
                im.SenderName = "管理员";
                im.SenderTypeID = ConstDefined.AdminTypeID;
                im.BeginSendTime = DateTime.Now;
                im.IsRead = false;
                im.SourceType = MessageSourceType.Services;
                im.SourceTypeID = serviceInfo.TypeID;
                List<string> receivers = new List<string>();
                // Receivers are the creator, the executor, the process employee and each helper,
                // each skipped when it is the current user.
                if (CurrentUserInfo.TypeID != serviceInfo.CreatorTypeID)
                {
                    receivers.Add(serviceInfo.CreatorTypeID);
                }

                if (CurrentUserInfo.TypeID != serviceInfo.ExcutorTypeID)
                {
                    receivers.Add(serviceInfo.ExcutorTypeID);
                }
                if (CurrentUserInfo.TypeID != processInfo.ServiceEmployeeTypeID)
                {
                    receivers.Add(processInfo.ServiceEmployeeTypeID);
                }
                DataTable dt = GetServiceAssistor(serviceInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        if (CurrentUserInfo.TypeID != item["TypeId"].ToString())
                        {
                            receivers.Add(item["TypeId"].ToString());
                        }
                    }
                }
                if (receivers != null && receivers.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("名称为【");
                    sb.Append(serviceInfo.Subject);
                    sb.Append("】有了新的处理记录");
                    sb.Append("『[RESLINK:查看详情|" + serviceInfo.TypeID + "|" + (int)CrmBizObjectType.Services + "]』");
                    im.Content = sb.ToString();
                    // The message is sent only when at least one receiver remains, for example
                    // when the current user held every role nobody is notified.
                    new MessageManager().SendWithoutException(im, receivers, false, false);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得某个服务的处理情况
        /// </summary>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public List<ServiceProcessInfo> GetServiceProcessList(string serviceTypeId)
        {
            try
            {
                DataTable dataTable = new ServiceManagerDAL().
                                        SelectServiceProcessList(serviceTypeId);
                List<ServiceProcessInfo> serviceProcessInfoList = new List<ServiceProcessInfo>();
                // Returns an empty list when the DAL returns null or no rows.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        serviceProcessInfoList.Add(new ServiceProcessInfo(dr));
                    }
                }

                return serviceProcessInfoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得服务处理对象
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ServiceProcessInfo GetServiceProcess(string typeId)
        {
            // No try/catch here. A missing id returns an empty ServiceProcessInfo instead of
            // throwing, unlike GetServiceDetails.
            DataTable dataTable = new ServiceManagerDAL().
                                        SelectProcessByID(typeId);
            ServiceProcessInfo processInfo = new ServiceProcessInfo();
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                processInfo = new ServiceProcessInfo(dataTable.Rows[0]);
            }
            return processInfo;
        }
        #endregion

        #region 服务导出查找
        /// <summary>
        /// 全部数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="JSONFilter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnName, string JSONFilter, int pageIndex, int pageSize, int returnAll)
        {
            // An empty or whitespace JSONFilter returns a table with no columns and no rows, yet
            // the export is still logged. There is no try/catch, so exceptions propagate
            // unwrapped.
            DataTable dt = new DataTable();
            if (!string.IsNullOrWhiteSpace(JSONFilter))
            {
                //反序列化
                var jsonHelper = new JsonSerializer();
                // The JSON text is read into a ServiceFilter with Newtonsoft.Json, and returnAll
                // is passed on so the DAL decides between one page and all rows.
                var filter =
                    jsonHelper.Deserialize<ServiceFilter>(new JsonTextReader(new StringReader(JSONFilter)));
                var serviceTable = new ServiceManagerDAL().SelectServiceExportList(filter, pageIndex, pageSize, returnAll);
                //创建可选择的列
                foreach (var item in ColumnName)
                {
                    // Columns are named by GetColumnCHNName: the template label, or the raw name
                    // when the template has none. Every GetColumnCHNName call reloads the template
                    // field list, here and in the row loop below.
                    if (!dt.Columns.Contains(item))
                        dt.Columns.Add(GetColumnCHNName(item), typeof(object));
                }
                //写入值
                foreach (DataRow drow in serviceTable.Rows)
                {
                    var ndrow = dt.NewRow();
                    foreach (var item in ColumnName)
                    {
                        string itemChnName = GetColumnCHNName(item);
                        // Example: ColumnName ["Subject","StatusName"] against source columns
                        // Subject and ServiceState. Subject is copied directly; StatusName is
                        // missing, so it receives ServiceState. Any other requested name absent
                        // from the source also gets ServiceState when that column exists, and
                        // stays DBNull otherwise.
                        if (serviceTable.Columns.Contains(item) && dt.Columns.Contains(itemChnName))
                        {
                            ndrow[GetColumnCHNName(item)] = drow[item];
                        }
                        else if (serviceTable.Columns.Contains("ServiceState") && dt.Columns.Contains(itemChnName))
                        {
                            ndrow[GetColumnCHNName(item)] = drow["ServiceState"];
                        }
                    }
                    dt.Rows.Add(ndrow);
                }
            }
            LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Services, "批量导出数据");
            return dt;
        }

        /// <summary>
        /// 单个数据导出
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Template 1's list-type main-data fields for Services give the label for each
                // requested column name.
                List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager()
                    .GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Services,
                        FieldType = FieldTemplateFieldType.List,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.MainData
                    });

                // GetServiceDetails throws a business error for an unknown id, which is rethrown
                // as it is.
                ServiceInfo service = GetServiceDetails(typeId);
                //获取对应的中文描述
                DataTable dt = new DataTable();
                foreach (var item in ColumnName)
                {
                    // Every requested name must be in the template list. Otherwise Find returns
                    // null and reading TagObjectValue throws, which ends as ProgramException.
                    string itemChnName = list.Find(team => team.CoTableField == item).TagObjectValue;
                    if (!dt.Columns.Contains(itemChnName))
                    {
                        dt.Columns.Add(itemChnName, typeof(object));
                    }
                }
                var obj = service.GetType();
                DataRow drow = dt.NewRow();
                foreach (var item in ColumnName)
                {
                    string itemChnName = list.Find(team => team.CoTableField == item).TagObjectValue;
                    string itemTemp = item;
                    // StatusName is read from the ServiceState property instead, while its label
                    // still comes from the StatusName template entry.
                    if (itemTemp == "StatusName")
                        itemTemp = "ServiceState";
                    // Values are read by reflection. Requested names with no matching public
                    // property leave their cell DBNull in the single exported row.
                    if (obj.GetProperty(itemTemp) != null && dt.Columns.Contains(itemChnName))
                    {
                        drow[itemChnName] = obj.GetProperty(itemTemp).GetValue(service, null);
                    }
                }
                dt.Rows.Add(drow);
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Services, "导出一条数据:" + service.Subject);
                //返回
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取中文描述
        /// </summary>
        /// <param name="htKey"></param>
        public string GetColumnCHNName(string htKey)
        {
            #region 哈西表
            // Builds a field-to-label lookup on every call. Example: "Subject" returns its
            // template label, and a key the template lacks is returned unchanged. Hashtable.Add
            // throws ArgumentException if the template lists the same CoTableField twice.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager()
                    .GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Services,
                        FieldType = FieldTemplateFieldType.List,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.MainData
                    });
            foreach (ConstDefineCustomSettingInfo itemlist in list)
            {
                ht.Add(itemlist.CoTableField, itemlist.TagObjectValue);
            }
            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            else
            {
                return htKey;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// 工作台服务信息
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ServiceInfo> GetCoService(ServiceFilter filter,
                                                            int pageIndex, int pageSize)
        {
            try
            {
                List<ServiceInfo> lst = new List<ServiceInfo>();
                int totalCount = 0;
                // Workbench list: totalCount is the full match count, and List holds only the
                // requested page.
                DataTable dataTable = new ServiceManagerDAL().
                    SelectCoService(filter, pageIndex, pageSize,out totalCount);
                
                foreach (DataRow dr in dataTable.Rows)
                {
                    lst.Add(new ServiceInfo(dr));
                }
                return new ListAndTotalCount<ServiceInfo>
                {
                    TotalCount = totalCount,
                    List = lst
                };

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        private string GetLogDescription(ServiceInfo newInfo)
        {
            // Builds the audit text as "label:value" pairs, each followed by
            // LogInfoManager.Singleton.Seg, with labels from template 1. TypeID always comes first
            // under a fixed label. The values are concatenated, so null values give empty text and
            // dates use their default string form.
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager()
                    .GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Services,
                        FieldType = FieldTemplateFieldType.List,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.MainData
                    });
            StringBuilder sb = new StringBuilder();
            sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            // SerialNumber, Subject and StyleName are looked up without an Exists check, so the
            // template must contain them or reading TagObjectValue throws.
            sb.Append(list.Find(item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            sb.Append(list.Find(item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            sb.Append(list.Find(item => item.CoTableField == "StyleName").TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            // From here on, each field is written only when the template lists it, in this fixed
            // order.
            if (list.Exists(item => item.CoTableField == "ServiceState"))
                sb.Append(list.Find(item => item.CoTableField == "ServiceState").TagObjectValue + ":" + newInfo.ServiceState + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "InterunitName"))
                sb.Append(list.Find(item => item.CoTableField == "InterunitName").TagObjectValue + ":" + newInfo.InterunitName + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "LinkManName"))
                sb.Append(list.Find(item => item.CoTableField == "LinkManName").TagObjectValue + ":" + newInfo.LinkManName + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "LinkManPhone"))
                sb.Append(list.Find(item => item.CoTableField == "LinkManPhone").TagObjectValue + ":" + newInfo.LinkManPhone + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "LinkManMobilePhone"))
                sb.Append(list.Find(item => item.CoTableField == "LinkManMobilePhone").TagObjectValue + ":" + newInfo.LinkManMobilePhone + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "LinkManDepartment"))
                sb.Append(list.Find(item => item.CoTableField == "LinkManDepartment").TagObjectValue + ":" + newInfo.LinkManDepartment + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "ExcutorName"))
                sb.Append(list.Find(item => item.CoTableField == "ExcutorName").TagObjectValue + ":" + newInfo.ExcutorName + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "DepartmentName"))
                sb.Append(list.Find(item => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "RequestDate"))
                sb.Append(list.Find(item => item.CoTableField == "RequestDate").TagObjectValue + ":" + newInfo.RequestDate + LogInfoManager.Singleton.Seg);
            // Fee is logged only when FeeName is non-empty. The FeeName label is preferred; if
            // only FeeType is in the template, its label is paired with the numeric FeeType value
            // instead.
            if (!string.IsNullOrEmpty(newInfo.FeeName))
            {
                if (list.Exists(item => item.CoTableField == "FeeName"))
                    sb.Append(list.Find(item => item.CoTableField == "FeeName").TagObjectValue + ":" + newInfo.FeeName + LogInfoManager.Singleton.Seg);
                else if (list.Exists(item => item.CoTableField == "FeeType"))
                    sb.Append(list.Find(item => item.CoTableField == "FeeType").TagObjectValue + ":" + newInfo.FeeType + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "ServicePrice"))
                sb.Append(list.Find(item => item.CoTableField == "ServicePrice").TagObjectValue + ":" + newInfo.ServicePrice + LogInfoManager.Singleton.Seg);
            // Quality follows the fee rule: it is skipped when QualityName is empty, the
            // QualityName label is preferred, and the Quality label with the numeric value is the
            // fallback.
            if (!string.IsNullOrEmpty(newInfo.QualityName))
            {
                if (list.Exists(item => item.CoTableField == "QualityName"))
                    sb.Append(list.Find(item => item.CoTableField == "QualityName").TagObjectValue + ":" + newInfo.QualityName + LogInfoManager.Singleton.Seg);
                else if (list.Exists(item => item.CoTableField == "Quality"))
                    sb.Append(list.Find(item => item.CoTableField == "Quality").TagObjectValue + ":" + newInfo.Quality + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Description"))
                sb.Append(list.Find(item => item.CoTableField == "Description").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Note"))
                sb.Append(list.Find(item => item.CoTableField == "Note").TagObjectValue + ":" + newInfo.Note + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Advise"))
                sb.Append(list.Find(item => item.CoTableField == "Advise").TagObjectValue + ":" + newInfo.Advise + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "ServiceResult"))
                sb.Append(list.Find(item => item.CoTableField == "ServiceResult").TagObjectValue + ":" + newInfo.ServiceResult + LogInfoManager.Singleton.Seg);
            // The custom fields Field1-5, Num1-4 and Date1-2 are each logged only when the
            // template lists them.
            if (list.Exists(item => item.CoTableField == "Field1"))
                sb.Append(list.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Field2"))
                sb.Append(list.Find(item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Field3"))
                sb.Append(list.Find(item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Field4"))
                sb.Append(list.Find(item => item.CoTableField == "Field4").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Field5"))
                sb.Append(list.Find(item => item.CoTableField == "Field5").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Num1"))
                sb.Append(list.Find(item => item.CoTableField == "Num1").TagObjectValue + ":" + newInfo.Num1 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Num2"))
                sb.Append(list.Find(item => item.CoTableField == "Num2").TagObjectValue + ":" + newInfo.Num2 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Num3"))
                sb.Append(list.Find(item => item.CoTableField == "Num3").TagObjectValue + ":" + newInfo.Num3 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Num4"))
                sb.Append(list.Find(item => item.CoTableField == "Num4").TagObjectValue + ":" + newInfo.Num4 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Date1"))
                sb.Append(list.Find(item => item.CoTableField == "Date1").TagObjectValue + ":" + newInfo.Date1 + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Date2"))
                sb.Append(list.Find(item => item.CoTableField == "Date2").TagObjectValue + ":" + newInfo.Date2 + LogInfoManager.Singleton.Seg);
            return sb.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // The service is reloaded so the log shows stored values. GetServiceDetails throws
            // when the id is missing, which is why ServiceRemove logs before deleting and
            // ServiceOperation logs after writing.
            var serviceInfo = GetServiceDetails(typeId);
            return GetLogDescription(serviceInfo);
        }
    }
}
