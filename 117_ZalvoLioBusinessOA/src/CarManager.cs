/*
 * Business-layer operations for car records. Each public method creates a new CarManagerDAL and
 * runs one query or command, then either maps the returned DataTable rows to model objects or
 * turns an integer result code into an outcome and a localized message. SendRemindMsg loads a car
 * through GetDetail and then replaces the car's yearly inspection reminder and its driver notice,
 * using the RemindManager and MessageManager singletons. The class keeps no state of its own
 * beyond the login user passed to the base constructor. That user supplies CurrentUserInfo for
 * reminders, messages and attachment deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 功能描述：车辆管理 业务类
    /// </summary>
    public partial class CarManager : CrmBllBase, IResourceState
    {
        // 构造函数
        public CarManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
        }
        
        //年检事宜发送提醒
        private void SendRemindMsg(int carid,string operatortypeid,string operatorname)
        {
            // GetDetail throws a BusinessException when no row exists for carid, so nothing below
            // runs for an unknown car; the returned Car supplies every field used afterwards.
            var car = GetDetail(carid);
            // Any reminder already attached to this car is removed first, even when reminding is
            // now off, so disabling reminders or clearing the driver leaves no earlier yearly
            // reminder behind.
            RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Car,car.Id.ToString());
            // The driver's TypeId is the only receiver, both of the reminder and of the driver
            // notice below; it may be null or blank here, which is why both branches test it
            // before use.
            var remindLst = new List<string>() { car.DriverTypeId };
            // A reminder is created only when the car has reminding enabled and a driver set;
            // otherwise the removal above is the whole effect on reminders.
            if (car.RemindEnable && !string.IsNullOrWhiteSpace(car.DriverTypeId))
            {
                // The inspection date is built in the year before the current one. Month and day come
                // from the car record, and are read only here, once reminders are on.
                var nowDate = DateTime.Now.AddYears(-1);
                // YearDetectionMonth and YearDetectionDay are nullable and read with .Value, so a
                // car with reminding on but either field empty throws InvalidOperationException,
                // which leaves this method as is because it has no catch. The built date has a
                // midnight time part.
                nowDate = new DateTime(nowDate.Year, car.YearDetectionMonth.Value, car.YearDetectionDay.Value);
                // RemindInterval is taken as minutes and subtracted, moving the reminder earlier:
                // month 3, day 15 with an interval of 1440 gives 14 March at 00:00 of the previous
                // year, while an interval of 0 keeps the inspection date itself.
                var remindTime = nowDate.AddMinutes(-car.RemindInterval.Value);
                // This is a yearly reminder (RemindType.Year, RemindYear = 1). The computed time is
                // used as the begin, end and last remind date, and the first remind date is now.
                ObjectRemindMessageInfo remindInfo = new ObjectRemindMessageInfo
                {
                    RemindDate = DateTime.Now,//首次提醒时间
                    UseRemindType = 2,
                    CreatDate = DateTime.Now,
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    RemindType = RemindType.Year,
                    LastRemindDate = remindTime,
                    BeginRemindDate = remindTime,
                    EndRemindDate = remindTime,
                    RemindYear = 1,
                    RemindMonth = 0,
                    RemindWeek = 0,
                    RemindWeekSpace = 0,
                    RemindDay = 0,
                    IsFinished = false,
                    IsOverRemind = true,
                    RemindMail = string.Empty,
                    IsRemindToMobile = car.OfflineSendSms,
                    MainCoObject = CrmBizObjectType.Car,
                    MainCoObjectTypeID = car.Id.ToString(),
                    ObjectType = RemindMessageType.CoObject,
                    RemindReceiverLst = string.Join(",", remindLst),
                    RemindSubject = "车辆年检提醒",
                    RemindDescription = string.Format("车辆年检提醒：请于“{0}”对车辆“{1}”进行年检。", string.Format("{0}月{1}日", car.YearDetectionMonth, car.YearDetectionDay), car.PlateNumber),
                    RemindCreatorTypeID = CurrentUserInfo.TypeID,
                    RemindCreateDate = DateTime.Now,
                    IsSystem = 1
                };
                // The reminder is stored under the current login user; its description embeds
                // month, day and plate number as loaded above, so it is rebuilt on each call.
                RemindManager.Instance.AppendRemindMessage(base.CurrentUserInfo, remindInfo);
            }

            // Earlier messages recorded under MessageSourceType.Car for this car are removed
            // before a new notice may be sent; the notice itself is recorded under
            // MessageSourceType.CarDriver.
            MessageManager.Instance.Remove(MessageSourceType.Car,car.Id.ToString());
            // No notice is sent when there is no driver or when the driver is also the car's
            // creator, so a user who names themselves as driver receives nothing.
            if (!string.IsNullOrWhiteSpace(car.DriverTypeId) && car.CreatorTypeId != car.DriverTypeId)
            {
                // This plain text, with the operator's name and the plate, is passed separately
                // from Content, which appends a RESLINK token carrying the car id and the numeric
                // value of CrmBizObjectType.Car.
                var messageContent = string.Format("“{0}”将您指定为车辆“{1}”的司机。", operatorname, car.PlateNumber);
                // The sender shown comes from operatortypeid and operatorname, while the call
                // itself is made with CurrentUserInfo; remindLst, holding only the driver, is the
                // receiver list.
                MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = operatorname,
                    SenderTypeID = operatortypeid,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.CarDriver,
                    SourceTypeID = car.Id.ToString(),
                    Content = string.Format("{0}『[RESLINK:查看详情|{1}|{2}]』", messageContent, car.Id, (int)CrmBizObjectType.Car),
                    Subject = car.PlateNumber,
                }, messageContent, remindLst);

            }
        }

        #region 业务处理

        #region 获得 车辆 结果集
        /// <summary>
        /// 获得 车辆 结果集
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<Car> GetList(CarFilter filter)
        {
            // Every public method here uses the same error pattern: a CrmCustomException is
            // rethrown unchanged, while any other exception is logged with the UNKNOWN_ERROR text
            // and its full text and replaced by a ProgramException carrying only its message.
            try
            {
                List<Car> modelList = new List<Car>();
                // Any filtering or paging is done inside CarManagerDAL.SelectList with the filter
                // object; this layer only maps the rows it gets back.
                DataTable table = new CarManagerDAL().SelectList(filter);
                // A null or empty table yields an empty list rather than null, so callers can
                // enumerate the result without a check.
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new Car(item));
                    }
                }
                // TotalCount is read from the filter after the query call instead of being counted
                // here, so it can differ from List.Count when the filter value covers more than
                // the rows returned.
                return new ListAndTotalCount<Car>() { List = modelList, TotalCount = filter.TotalCount };
            }
            catch (CrmCustomException)
            {
                // Typed business errors keep their type and message for the caller.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // The caller sees only ex.Message; the stack trace survives only in the log line
                // written just before.
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 使用分析 结果 集
        /// <summary>
        /// 使用分析 结果集
        /// </summary>
        /// <param name="dt1">开始时间</param>
        /// <param name="dt2">结束时间</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public Model.ListAndTotalCount<Car> GetUseAnalysisList(DateTime dt1, DateTime dt2, string keywords)
        {
            try
            {

                // dt1, dt2 and keywords are passed through unchecked, so their order and whether
                // the bounds are inclusive follow the UseAnalysisList query.
                DataTable table = new CarManagerDAL().UseAnalysisList(dt1, dt2, keywords);
                List<Car> modelList = new List<Car>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new Car(item));
                    }
                }
                // Unlike GetList, TotalCount is the number of rows mapped here, so an empty or
                // null table gives 0.
                return new Model.ListAndTotalCount<Car>() { List = modelList, TotalCount = modelList.Count };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 单一使用车辆明细（申请使用）查询
        /// <summary>
        /// 单一使用车辆明细（申请使用）查询
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public List<CarUseApplyBill> GetUseAnalysisDataDetailCarUseApplyList(int carId, DateTime currDate)
        {
            try
            {
                // Each row for the one car and currDate maps to a CarUseApplyBill; an empty or
                // null table gives an empty list, never null.
                DataTable table = new CarManagerDAL().UseAnalysisDataDetailCarUseApplyList(carId, currDate);
                List<CarUseApplyBill> modelList = new List<CarUseApplyBill>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new CarUseApplyBill(item));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 单一使用车辆明细（年检维修）查询
        /// <summary>
        /// 单一使用车辆明细（年检维修）查询
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public List<CarMaintainBill> GetUseAnalysisDataDetailMaintainList(int carId, DateTime currDate)
        {
            try
            {
                // Same shape as the apply-bill lookup, but rows come from
                // UseAnalysisDataDetailMaintainList and map to CarMaintainBill.
                DataTable table = new CarManagerDAL().UseAnalysisDataDetailMaintainList(carId, currDate);
                List<CarMaintainBill> modelList = new List<CarMaintainBill>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new CarMaintainBill(item));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 单一使用车辆明细（时段汇总）查询
        /// <summary>
        /// 单一使用车辆明细（按时段汇总）查询
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public List<CarUseApplyBill> GetUseAnalysisDataDetailTimeByCarUseApplyList(int carId, DateTime currDateStart, DateTime currDateEnd)
        {
            try
            {
                // currDateStart and currDateEnd go to the query as given; no check that the start
                // precedes the end is made here.
                DataTable table = new CarManagerDAL().UseAnalysisDataDetailTimeByCarUseApplyList(carId, currDateStart, currDateEnd);
                List<CarUseApplyBill> modelList = new List<CarUseApplyBill>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new CarUseApplyBill(item));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 单一使用车辆明细（按时段汇总）保养和年检查询
        /// <summary>
        /// 单一使用车辆明细（按时段汇总）保养和年检查询
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public List<CarMaintainBill> GetUseAnalysisDataDetailTimeByMaintainList(int carId, DateTime currDateStart, DateTime currDateEnd,CarMaintainType type)
        {
            try
            {
                // The CarMaintainType argument goes to the query to select which maintain bills
                // are listed; row mapping matches the single-day maintain lookup.
                DataTable table = new CarManagerDAL().UseAnalysisDataDetailTimeByMaintainList(carId, currDateStart, currDateEnd,type);
                List<CarMaintainBill> modelList = new List<CarMaintainBill>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new CarMaintainBill(item));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除 车辆

        public void Remove(int id)
        {
            try
            {
                // DeleteCar reports through its return value: -2 and -1 become BusinessExceptions
                // with the Car_CarNotDelete and Car_CarIdIsEmpty texts, and any other value, zero
                // included, is treated as success.
                int result = new CarManagerDAL().DeleteCar(id);
                switch (result)
                {
                    case -2:
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.OA.Car_CarNotDelete);
                    case -1:
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.OA.Car_CarIdIsEmpty);
                    default:
                        // Attachments and messages are cleared only after the delete call returned
                        // a success code, so a refused delete leaves them in place; if one of
                        // these calls fails, the delete has already been done.
                        new AnnexManager(CurrentUserInfo).DelAll(CrmBizObjectType.Car, id.ToString());
                        // Removes messages recorded under MessageSourceType.Car for this id, the
                        // same key SendRemindMsg clears before sending a driver notice.
                        MessageManager.Instance.Remove(MessageSourceType.Car, id.ToString());
                        break;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获得 车辆 详细
        /// <summary>
        /// 获得 车辆 详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Car GetDetail(int id)
        {
            try
            {
                // SelectCarById is shared with IsExist; here only the first row is used and any
                // further rows are ignored.
                DataTable table = new CarManagerDAL().SelectCarById(id);
                if (table != null && table.Rows.Count > 0)
                {
                    var car = new Car(table.Rows[0]);
                    return car;
                }
                else
                {
                    // A missing car is an error here, raised with the Car_CarInfoExists text;
                    // IsExist runs the same query and returns false instead of throwing.
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.OA.Car_CarInfoExists);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 判断 车辆 是否存在
        /// <summary>
        /// 判断 车辆 是否存在
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsExist(int id)
        {
            try
            {
                DataTable table = new CarManagerDAL().SelectCarById(id);
                // A null table also counts as absent, so this returns false rather than failing
                // when the query gives nothing.
                return table != null && table.Rows.Count > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改 车辆状态
        /// <summary>
        /// 修改 车辆禁用启用状态
        /// </summary>
        /// <param name="id">车辆ID</param>
        /// <param name="state">状态</param>
        public void EditCarState(int id, int state)
        {
            try
            {
                // The state integer is handed to UpdateCarState without validation and no result
                // is read back here.
                new CarManagerDAL().UpdateCarState(id, state);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 申请、审批使用车辆时调用
        /// <summary>
        /// 车辆是否可用 并返回不可用原因
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time1">起始时间</param>
        /// <param name="time2">结束时间</param>
        /// <param name="detailErrorMsg"></param>
        /// <returns></returns>
        public bool IsAvailable(int id, DateTime time1, DateTime time2, out string detailErrorMsg)
        {
            try
            {
                // The DAL code for the car over time1 to time2 drives the result: 1 means usable,
                // 2 to 6 each give a refusal message, and any other code is treated as unavailable
                // with the UNKNOWN_ERROR text.
                switch (new CarManagerDAL().IsAvailable(id, time1, time2))
                {
                    case 4:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsYearDetection;
                        return false;
                    case 6:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsMaintain;
                        return false;
                    case 5:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsUselessness;
                        return false;
                    case 2:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarNotActual;
                        return false;
                    case 3:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsReserve;
                        return false;
                    case 1:
                        // detailErrorMsg is set on every path, including success, where it carries
                        // the Car_CarIsCanUse text rather than an empty string.
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsCanUse;
                        return true;
                    default:
                        detailErrorMsg = ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR;
                        return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 车辆预订时调用
        public bool TryUse(int carid,DateTime startTime,DateTime endTime,out string error)
        {
            try
            {
                // Same DAL check as IsAvailable, but code 3 uses Car_CarIsReservePd instead of
                // Car_CarIsReserve, success leaves error empty, and an unrecognized code is
                // allowed rather than refused.
                switch (new CarManagerDAL().IsAvailable(carid, startTime, endTime))
            {
                    case 5:
                        error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsUselessness;
                        return false;
                    case 4:
                        error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsYearDetection;
                        return false;
                    case 6:
                        error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsMaintain;
                        return false;
                    case 2:
                        error = ZalvoLio.Common.Resources.UILang.OA.Car_CarNotActual;
                        return false;
                    case 3:
                        error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsReservePd;
                        return false;
                    case 1:
                        error = "";
                        return true;
                    // Here an unknown code counts as usable, the opposite of IsAvailable; the two
                    // mappings are separate, so changing one does not change the other.
                    default:
                        error = "";
                        return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        public bool TryUseTime(int carid, DateTime startTime, DateTime endTime, out string error)
        {
            try
            {
                // This uses its own TryUseTime query instead of IsAvailable and reads the code
                // from the first column of the first row; the case mapping below matches TryUse.
                var dt = new CarManagerDAL().TryUseTime(carid, startTime, endTime);
                // An empty table is taken as no conflict, so the car is allowed with an empty
                // error.
                if (dt.Rows.Count > 0)
                {
                    // The cell goes through ToString before conversion, so a DBNull cell becomes
                    // an empty string and any non-numeric text throws FormatException, which ends
                    // in the logged ProgramException path.
                    switch (Convert.ToInt32(dt.Rows[0][0].ToString()))
                    {
                        case 5:
                            error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsUselessness;
                            return false;
                        case 4:
                            error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsYearDetection;
                            return false;
                        case 6:
                            error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsMaintain;
                            return false;
                        case 2:
                            error = ZalvoLio.Common.Resources.UILang.OA.Car_CarNotActual;
                            return false;
                        case 3:
                            error = ZalvoLio.Common.Resources.UILang.OA.Car_CarIsReservePd;
                            return false;
                        case 1:
                            error = "";
                            return true;
                        default:
                            error = "";
                            return true;
                    }
                }
                else
                {
                    error = "";
                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion


        #region 查询 车辆 状态
        /// <summary>
        /// 查询 车辆 状态
        /// </summary>
        /// <param name="id">主键ID</param>
        /// <returns>车辆状态</returns>
        public CarStateType GetState(int id)
        {
            try
            {
                // SelectState uses -1 to mean no car was found, raised as a BusinessException with
                // the Car_CarInfoExists text.
                int result = new CarManagerDAL().SelectState(id);
                if (result == -1)
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.OA.Car_CarInfoExists);
                // Any other integer is cast to CarStateType as it stands; a C# enum cast does not
                // reject undefined values, so callers may receive a value with no named member.
                return (CarStateType)result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获得 车辆费用统计 结果集
        /// <summary>
        /// 获得 车辆费用统计 结果集
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<CarFeeListInfo> GetFeeList(CarFeeListFilter filter)
        {
            try
            {
                // Each fee row maps one-to-one to a CarFeeListInfo; an empty or null table gives
                // an empty list.
                DataTable table = new CarManagerDAL().GetFeeList(filter);
                List<CarFeeListInfo> modelList = new List<CarFeeListInfo>();
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        modelList.Add(new CarFeeListInfo(item));
                    }
                }
                // TotalCount is always 0 here whatever the number of rows mapped, so the real
                // count is List.Count.
                return new ListAndTotalCount<CarFeeListInfo>() { List = modelList, TotalCount = 0 };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
