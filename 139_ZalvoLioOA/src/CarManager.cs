/*
 * Business-layer car operations. Every public method creates a new CarManagerDAL for the call and
 * turns what it returns into model objects, booleans, or BusinessException messages. DataTable
 * rows become objects, and integer status codes become results or errors. Add and Edit validate
 * the plate and state, write through the DAL, then call SendRemindMsg. SendRemindMsg reloads the
 * saved car with GetDetail and rebuilds its yearly inspection reminder and its driver notice. The
 * availability checks map DAL status numbers to localized messages, and the analysis and fee
 * queries only map rows. No state is kept between calls, so the order of calls matters only in Add
 * and Edit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.OA
{
    /// <summary>
    /// The class has no fields, so one instance can serve any number of calls. Every public method
    /// uses the same try pattern. A CrmCustomException is rethrown unchanged. Any other exception
    /// is logged and replaced by a ProgramException that carries only the original message, a null
    /// string and code -1, so callers never see the original exception type.
    /// </summary>
    public class CarManager : IResourceState
    {
        #region 车辆提醒消息
        /// <summary>
        /// Builds the reminders from the stored row, not from the caller's object, so it must run
        /// after the DAL write. GetDetail throws a BusinessException if no row exists for carid,
        /// and nothing below runs.
        /// </summary>
        private void SendRemindMsg(int carid, string operatortypeid, string operatorname)
        {
            var info = GetDetail(carid);
            //先删除原有提醒记录
            var remindMessageMgr = new RemindMessageManager();
            // The old reminder is deleted in every case, so turning reminders off or clearing the
            // driver removes it with nothing to replace it. The key matches ObjectTypeID below,
            // because Id.Value.ToString() and Id.ToString() give the same text when Id has a
            // value.
            remindMessageMgr.RemoveRemindMessage(RemindMessageType.CoObject, info.Id.Value.ToString());
            //提醒消息
            var remindMessageInfo = new RemindMessageInfo();
            // A reminder is written only when reminders are enabled and a driver is set, because
            // the driver's TypeId is the receiver.
            if (info.RemindEnable && !string.IsNullOrWhiteSpace(info.DriverTypeId))
            {
                var previousYear = DateTime.Now.Year - 1;
                // Month, day and interval are read with .Value only here, once reminders are on,
                // so a car with reminders off needs none of them.
                var month = info.YearDetectionMonth.Value;
                var day = info.YearDetectionDay.Value;
                var interval = info.RemindInterval.Value;
                // The time falls in the year before the current one. With month 5, day 20 and
                // interval 30, it is 30 minutes before the start of 5/20 last year. A month/day
                // that does not exist in that year, such as 2/29 when last year was not a leap
                // year, makes the DateTime constructor throw ArgumentOutOfRangeException. That
                // exception leaves this method and is wrapped by the caller's catch.
                var remindTime = new DateTime(previousYear, month, day).AddMinutes(-interval);
                remindMessageInfo.ObjectType = RemindMessageType.CoObject;
                remindMessageInfo.ObjectTypeID = info.Id.ToString();
                // Begin, end and last remind dates are the same instant, and the type is OnlyOne.
                remindMessageInfo.RemindType = RemindType.OnlyOne;
                remindMessageInfo.LastRemindDate = remindTime;
                remindMessageInfo.BeginRemindDate = remindTime;
                remindMessageInfo.EndRemindDate = remindTime;
                remindMessageInfo.IsFinished = false;
                remindMessageInfo.IsOverRemind = true;
                // No mail address is set; delivery to mobile follows the car's OfflineSendSms
                // flag.
                remindMessageInfo.RemindMail = "";
                remindMessageInfo.IsRemindToMobile = info.OfflineSendSms;
                remindMessageInfo.ReciveTypeID = info.DriverTypeId;
                remindMessageInfo.RemindDay = 0;
                remindMessageInfo.RemindWeek = 0;
                remindMessageInfo.RemindMonth = 0;
                remindMessageInfo.RemindYear = 1;
                remindMessageInfo.RemindWeekSpace = 0;
                // The date in the text is only month and day, formatted from the nullable fields,
                // with no year, and it is followed by the plate number.
                remindMessageInfo.MsgContent = string.Format("车辆年检提醒：请于“{0}”对车辆“{1}”进行年检。", string.Format("{0}月{1}日", info.YearDetectionMonth, info.YearDetectionDay), info.PlateNumber);

                remindMessageMgr.WriteRemindMessage(remindMessageInfo, true);
            }

            //消息提醒通知
            var messageMgr = new MessageManager();
            // The earlier driver notice is removed under SourceType Car, the same source type the
            // new one is sent with.
            messageMgr.Remove(MessageSourceType.Car, info.Id.ToString());
            // The notice is sent only when a driver is set and differs from the car's creator.
            // Because the earlier notice was removed above in every case, a car whose driver is
            // its creator ends up with no notice.
            if (!string.IsNullOrWhiteSpace(info.DriverTypeId) && info.CreatorTypeId != info.DriverTypeId)
            {
                // The sender is the operator that Add or Edit passed in. The RESLINK token carries
                // the car id and the integer value of CrmBizObjectType.Car after the link label.
                var message = new CrmImMessageInfo()
                {
                    MsgType = MessageType.Remind,
                    SenderName = operatorname,
                    SenderTypeID = operatortypeid,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.Car,
                    SourceTypeID = info.Id.ToString(),
                    Content = string.Format("“{0}”将您指定为车辆“{1}”的司机。『[RESLINK:查看详情|{2}|{3}]』", operatorname, info.PlateNumber, info.Id, (int)CrmBizObjectType.Car)
                };
                // The recipient list holds only the driver's TypeId.
                messageMgr.SendWithoutException(message, new List<string>() { info.DriverTypeId });
            }
        }
        #endregion

        #region 车辆基本信息操作


        /// <summary>
        /// 查询车辆列表
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <returns>车辆列表</returns>
        public ListAndTotalCount<Car> GetList(CarFilter filter)
        {
            // Rows become Car objects in table order. A null or empty table gives an empty list,
            // never null.
            try
            {
                var cars = new List<Car>();
                var dataTable = new CarManagerDAL().SelectList(filter);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        cars.Add(new Car(row));
                    }
                }
                // TotalCount is read from the filter after SelectList has run, not counted from
                // the rows. It is whatever the filter holds when the DAL returns, so it need not
                // equal cars.Count.
                return new ListAndTotalCount<Car>() { List = cars, TotalCount = filter.TotalCount };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // The log gets the UNKNOWN_ERROR text, a CRLF, then the exception's full ToString,
                // stack trace included. The ProgramException thrown next keeps only ex.Message.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆使用情况统计列表
        /// </summary>
        /// <param name="dt1">开始时间</param>
        /// <param name="dt2">截止时间</param>
        /// <returns>车辆列表</returns>
        public ListAndTotalCount<Car> GetUseAnalysisList(DateTime dt1, DateTime dt2)
        {
            try
            {
                var CarList = new CarManagerDAL().UseAnalysisList(dt1, dt2);
                var list = new List<Car>();
                if (CarList != null && CarList.Rows.Count > 0)
                {
                    foreach (DataRow row in CarList.Rows)
                    {
                        list.Add(new Car(row));
                    }
                }
                // Here the total is the number of rows mapped, so a table of 7 rows gives
                // TotalCount 7.
                return new ListAndTotalCount<Car>() { List = list, TotalCount = list.Count };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆使用情况统计明细数据列表-用车申请
        /// </summary>
        /// <param name="carId">车辆编号</param>
        /// <param name="currDate">统计月份</param>
        /// <returns>用车申请列表</returns>
        public List<CarUseApplyBill> GetUseAnalysisDataDetailCarUseApplyList(int carId, DateTime currDate)
        {
            try
            {
                // Gives the use applications of one car for the month passed as currDate. A null
                // or empty table gives an empty list.
                var apply = new CarManagerDAL().UseAnalysisDataDetailCarUseApplyList(carId, currDate);
                var list = new List<CarUseApplyBill>();
                if (apply != null && apply.Rows.Count > 0)
                {
                    foreach (DataRow row in apply.Rows)
                    {
                        list.Add(new CarUseApplyBill(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆使用情况统计明细数据列表-车辆保养
        /// </summary>
        /// <param name="carId">车辆编号</param>
        /// <param name="currDate">统计月份</param>
        /// <returns>车辆保养列表</returns>
        public List<CarMaintainBill> GetUseAnalysisDataDetailMaintainList(int carId, DateTime currDate)
        {
            try
            {
                // Gives the maintenance bills of one car for the month in currDate, with the same
                // empty-list rule.
                var apply = new CarManagerDAL().UseAnalysisDataDetailMaintainList(carId, currDate);
                var list = new List<CarMaintainBill>();
                if (apply != null && apply.Rows.Count > 0)
                {
                    foreach (DataRow row in apply.Rows)
                    {
                        list.Add(new CarMaintainBill(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆使用情况统计明细数据列表-用车申请-用车时间
        /// </summary>
        /// <param name="carId">车辆编号</param>
        /// <param name="currDateStart">统计月份-开始</param>
        /// <param name="currDateEnd">统计月份-结束</param>
        /// <returns>用车申请列表</returns>
        public List<CarUseApplyBill> GetUseAnalysisDataDetailTimeByCarUseApplyList(int carId, DateTime currDateStart, DateTime currDateEnd)
        {
            try
            {
                // Takes explicit start and end times instead of a single month, and maps rows as
                // CarUseApplyBill.
                var apply = new CarManagerDAL().UseAnalysisDataDetailTimeByCarUseApplyList(carId, currDateStart, currDateEnd);
                var list = new List<CarUseApplyBill>();
                if (apply != null && apply.Rows.Count > 0)
                {
                    foreach (DataRow row in apply.Rows)
                    {
                        list.Add(new CarUseApplyBill(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆使用情况统计明细数据列表-车辆保养-实际耗时
        /// </summary>
        /// <param name="carId">车辆编号</param>
        /// <param name="currDateStart">统计月份-开始</param>
        /// <param name="currDateEnd">统计月份-结束</param>
        /// <param name="type">保养类型</param>
        /// <returns>车辆保养列表</returns>
        public List<CarMaintainBill> GetUseAnalysisDataDetailTimeByMaintainList(int carId, DateTime currDateStart, DateTime currDateEnd, CarMaintainType type)
        {
            try
            {
                // Narrows the maintenance rows by both the time range and the given maintenance
                // type.
                var apply = new CarManagerDAL().UseAnalysisDataDetailTimeByMaintainList(carId, currDateStart, currDateEnd, type);
                var list = new List<CarMaintainBill>();
                if (apply != null && apply.Rows.Count > 0)
                {
                    foreach (DataRow row in apply.Rows)
                    {
                        list.Add(new CarMaintainBill(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 增加车辆
        /// </summary>
        /// <param name="car">车辆信息</param>
        /// <returns>新建车辆Id</returns>
        public int Add(Car car, string operatortypeid, string operatorname)
        {
            // The checks run in order, plate first and then state, and both run before any
            // database call.
            try
            {
                //检查车牌号
                if (string.IsNullOrWhiteSpace(car.PlateNumber))
                {
                    throw new BusinessException(UILang.OA.Car_CarPlateNumberIsEmpty);
                }
                //检查车辆是否可用
                if (!car.State.HasValue)
                {
                    throw new BusinessException(UILang.OA.Car_CarStateIsEmpty);
                }

                // Trial builds cap the table at 100 cars. With 99 stored the insert goes ahead;
                // with 100 or more it is refused before InsertCar runs.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer)
                {
                    if (new CarManagerDAL().SelectCarTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "车辆管理", 100));
                    }
                }

                int carId = new CarManagerDAL().InsertCar(car);
                // InsertCar returns -1 for a plate that is already taken. Any other value is taken
                // as the new id.
                if (carId == -1)
                {
                    throw new BusinessException(UILang.OA.Car_CarPlateNumberExists);
                }
                else
                {
                    car.Id = carId;
                    // The Id has to be set before the reminders are rebuilt, because SendRemindMsg
                    // reloads the car by Id.
                    SendRemindMsg(car.Id.Value, operatortypeid, operatorname);
                }
                // If SendRemindMsg throws, Add reports failure even though InsertCar has already
                // returned an id.
                return carId;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 修改车辆
        /// </summary>
        /// <param name="car">车辆信息</param>
        /// <returns>车辆个数</returns>
        public int Edit(Car car, string operatortypeid, string operatorname)
        {
            try
            {
                // Id is checked before plate and state, because SendRemindMsg later needs
                // Id.Value.
                if (!car.Id.HasValue)
                {
                    throw new BusinessException(UILang.OA.Car_CarIdIsEmpty);
                }
                //检查车牌号
                if (string.IsNullOrWhiteSpace(car.PlateNumber))
                {
                    throw new BusinessException(UILang.OA.Car_CarPlateNumberIsEmpty);
                }
                //检查车辆是否可用
                if (!car.State.HasValue)
                {
                    throw new BusinessException(UILang.OA.Car_CarStateIsEmpty);
                }
                int updateResult = new CarManagerDAL().UpdateCar(car);
                // UpdateCar marks a duplicate plate with -2, not the -1 that InsertCar uses. Any
                // other value, 0 included, is returned unchanged after the reminders are rebuilt.
                if (updateResult == -2)
                {
                    throw new BusinessException(UILang.OA.Car_CarPlateNumberExists);
                }
                // This runs for every result except -2. If the car no longer exists, GetDetail
                // throws the not-found BusinessException here.
                SendRemindMsg(car.Id.Value, operatortypeid, operatorname);
                return updateResult;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 修改车辆状态
        /// </summary>
        /// <param name="id">车辆编号</param>
        /// <param name="state">车辆状态</param>
        public void EditCarState(int id, int state)
        {
            try
            {
                // The state number goes to the DAL as given. No validation runs and SendRemindMsg
                // is not called, so reminders stay as they were.
                new CarManagerDAL().UpdateCarState(id, state);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 删除车辆
        /// </summary>
        /// <param name="id">车辆编号</param>
        public void Remove(int id)
        {
            try
            {
                int result = new CarManagerDAL().DeleteCar(id);
                // DeleteCar -2 is reported as not deletable, and -1 with the empty-id message.
                // Every other result, 0 included, returns normally.
                switch (result)
                {
                    case -2:
                        throw new BusinessException(UILang.OA.Car_CarNotDelete);
                    case -1:
                        throw new BusinessException(UILang.OA.Car_CarIdIsEmpty);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆详细信息
        /// </summary>
        /// <param name="id">车辆编号</param>
        /// <returns>车辆实体</returns>
        public Car GetDetail(int id)
        {
            try
            {
                DataTable dataTable = new CarManagerDAL().SelectCarById(id);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first row is used if the query returns more than one.
                    return new Car(dataTable.Rows[0]);
                }
                else
                {
                    // Having no row is an error here, and SendRemindMsg relies on it to stop.
                    // IsExist runs the same query but answers false instead.
                    throw new BusinessException(UILang.OA.Car_CarInfoExists);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 判定是否存在指定车辆
        /// </summary>
        /// <param name="id">车辆编号</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public bool IsExist(int id)
        {
            try
            {
                DataTable dataTable = new CarManagerDAL().SelectCarById(id);
                // Never throws for a missing car; only database failures raise an exception.
                return dataTable != null && dataTable.Rows.Count > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        #endregion

        #region 车辆预定


        /// <summary>
        ///  判断车辆是否可用操作
        /// </summary>
        /// <param name="id">车辆编号</param>
        /// <param name="time1">可用开始时间</param>
        /// <param name="time2">可用截止时间</param>
        /// <param name="detailErrorMsg">详细错误信息</param>
        /// <returns>是否可用</returns>
        public bool IsAvailable(int id, DateTime time1, DateTime time2, out string detailErrorMsg)
        {
            try
            {
                //检查车辆是否可用
                int State = new CarManagerDAL().IsAvailable(id, time1, time2);
                // Code 1 is the only available result. Codes 2 to 6 each have their own message,
                // and any other number counts as unavailable with UNKNOWN_ERROR. detailErrorMsg is
                // set on every path, including success, where it holds Car_CarIsCanUse.
                switch (State)
                {
                    case 4:
                        detailErrorMsg = UILang.OA.Car_CarIsYearDetection;
                        return false;
                    case 6:
                        detailErrorMsg = UILang.OA.Car_CarIsMaintain;
                        return false;
                    case 5:
                        detailErrorMsg = UILang.OA.Car_CarIsUselessness;
                        return false;
                    case 2:
                        detailErrorMsg = UILang.OA.Car_CarNotActual;
                        return false;
                    case 3:
                        detailErrorMsg = UILang.OA.Car_CarIsReserve;
                        return false;
                    case 1:
                        detailErrorMsg = UILang.OA.Car_CarIsCanUse;
                        return true;
                    default:
                        detailErrorMsg = UILang.Base.UNKNOWN_ERROR;
                        return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 预启用判断车辆是否可用操作
        /// </summary>
        /// <param name="carid">车辆编号</param>
        /// <returns>true false'错误信息'</returns>
        public bool TryUse(int carid, DateTime startTime, DateTime endTime, out string error)
        {
            try
            {
                int State = new CarManagerDAL().IsAvailable(carid, startTime, endTime);
                // This uses the same DAL check as IsAvailable, with two differences. Code 3 gives
                // Car_CarIsReservePd, and an unknown code counts as usable. So only codes 2 to 6
                // block, and on success error is an empty string.
                switch (State)
                {
                    case 5:
                        error = UILang.OA.Car_CarIsUselessness;
                        return false;
                    case 4:
                        error = UILang.OA.Car_CarIsYearDetection;
                        return false;
                    case 6:
                        error = UILang.OA.Car_CarIsMaintain;
                        return false;
                    case 2:
                        error = UILang.OA.Car_CarNotActual;
                        return false;
                    case 3:
                        error = UILang.OA.Car_CarIsReservePd;
                        return false;
                    case 1:
                        error = "";
                        return true;
                    default:
                        error = "";
                        return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 预启用判断车辆是否可用操作
        /// </summary>
        /// <param name="carid">车辆编号</param>
        /// <returns>true false'错误信息'</returns>
        public bool TryUseTime(int carid, DateTime startTime, DateTime endTime, out string error)
        {
            try
            {
                // The status comes from a table rather than a plain integer. If dt is null,
                // reading Rows throws NullReferenceException, which ends as a ProgramException.
                var dt = new CarManagerDAL().TryUseTime(carid, startTime, endTime);
                if (dt.Rows.Count > 0)
                {
                    // The first cell of the first row is parsed with ToString and Convert.ToInt32.
                    // A DBNull or non-numeric cell throws FormatException, which is wrapped the
                    // same way.
                    int State = Convert.ToInt32(dt.Rows[0][0].ToString());
                    switch (State)
                    {
                        case 5:
                            error = UILang.OA.Car_CarIsUselessness;
                            return false;
                        case 4:
                            error = UILang.OA.Car_CarIsYearDetection;
                            return false;
                        case 6:
                            error = UILang.OA.Car_CarIsMaintain;
                            return false;
                        case 2:
                            error = UILang.OA.Car_CarNotActual;
                            return false;
                        case 3:
                            error = UILang.OA.Car_CarIsReservePd;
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
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// 查询车辆状态
        /// </summary>
        /// <param name="id">车辆编号</param>
        /// <returns>车辆状态</returns>
        public CarStateType GetState(int id)
        {
            try
            {
                int value = new CarManagerDAL().SelectState(id);
                // -1 means no such car. Any other integer is cast straight to CarStateType, with
                // no check that it is a defined member.
                if (value == -1)
                {
                    throw new BusinessException(UILang.OA.Car_CarInfoExists);
                }
                else
                {
                    return (CarStateType)value;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        #endregion

        #region 车辆费用
        /// <summary>
        /// 车辆费用列表
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <returns>车辆列表</returns>
        public ListAndTotalCount<CarFeeListInfo> GetFeeList(CarFeeListFilter filter)
        {
            try
            {
                var result = new CarManagerDAL().GetFeeList(filter);
                var list = new List<CarFeeListInfo>();
                if (result != null && result.Rows.Count > 0)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        list.Add(new CarFeeListInfo(row));
                    }
                }
                // TotalCount is 0 however many rows come back, so only List carries data.
                return new ListAndTotalCount<CarFeeListInfo>() { List = list, TotalCount = 0 };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        #endregion

    }
}
