/*
 * Business layer for an attendance plugin. It checks and records employee sign-ins and sign-outs,
 * maintains attendance schemes with their assigned employees, departments and duties, and serves
 * detail, chart, report and day-count queries. Each public method forwards to one data-access
 * object created in the constructor, and turns the returned DataTable or DataSet rows into model
 * objects, ListItem lists or simple values. Sign-related methods first load the employee's scheme
 * through GetUserAttendanceSchemeInfo, so a sign is checked against that scheme before DAL.SignIn
 * runs. Most methods share one error pattern: CrmCustomException passes through, and any other
 * exception is logged with its full text and replaced by a ProgramException that carries only the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
// (namespace ZalvoLio.Business.WorkAttendanceModel is not held by any file; its models are in ZalvoLio.Plugin.WorkAttendance)
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Derives from CrmBllBase, which takes the logged-in user. Methods here read that user's
    /// TypeID through CurrentUserInfo to scope queries and to stamp records.
    /// </summary>
    public class WorkAttendanceManager : CrmBllBase
    {
        /// <summary>
        /// The single data-access instance, created in the constructor. Every method reaches it,
        /// either directly or through GetUserAttendanceSchemeInfo.
        /// </summary>
        WorkAttendanceManagerDAL DAL;

        /// <summary>
        /// The user goes to the base class, which exposes it as CurrentUserInfo. Methods that need
        /// a TypeID for the current user take it from there.
        /// </summary>
        public WorkAttendanceManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new WorkAttendanceManagerDAL();
        }

        public DataTable GetAttendanceDetailChart(OperateChartFilter filter)
        {
            // The filter goes to the data layer unchanged, and its table is returned as is. Errors
            // follow the class pattern. The bare throw rethrows a CrmCustomException with its
            // stack intact. Any other exception is written to the log with the UNKNOWN_ERROR text
            // and its full trace, then replaced by a ProgramException that holds only e.Message,
            // so the caller loses the original type and stack.
            try
            {
                return DAL.SelectAttendanceDetailChart(filter);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // The "\r\n" separates the localized unknown-error header from e.ToString(), which
                // includes the stack trace. The log is the only place that trace survives.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);

            }
        }

        /// <summary>
        /// Same error handling as the chart query, but this one reduces the result to a single row.
        /// </summary>
        public DataRow GetAttendanceDetailReport(OperateChartFilter filter)
        {
            try
            {
                DataTable dt = DAL.SelectAttendanceDetailReport(filter);
                // Only the first row of the report table is returned. Callers get null when the
                // table is null or empty, so they must null-check before reading columns.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);

            }
        }

        #region 签到

        /// <summary>
        /// 签到。
        /// </summary>
        /// <param name="o">签到信息</param>
        public void SignTime(WorkSignInfo o)
        {
            try
            {
                #region 判断是否在考勤点有效范围内。

                // The scheme is loaded for o.EmployeeTypeID, the employee named in the sign
                // record, not for CurrentUserInfo. Its fields decide whether a location check
                // applies.
                AttendanceSchemeInfo info = GetUserAttendanceSchemeInfo(o.EmployeeTypeID);
                // Each of the four sign types checks its own device-type field and its own enable
                // flag. WorkOn and WorkOff share the primary coordinates and AttendanceRange,
                // while WorkOn1 and WorkOff1 share the coordinates and range ending in 1. Any
                // other sign type skips the location check and goes straight to DAL.SignIn.
                if (o.SignType == WorkSignType.WorkOn)
                {
                    // Only signs from LoginStyle.MobileWeb are checked. From any other device
                    // type, or when the flag is off, no distance test is made.
                    if (o.SignInDeviceType == LoginStyle.MobileWeb && info.isWorkOnUseAddress)
                    {
                        // A scheme that turns on the address limit without both coordinates is
                        // rejected before any distance is computed. Without this check, reading
                        // .Value on the missing coordinate would throw.
                        if (!info.AttendanceLatitude.HasValue || !info.AttendanceLongitude.HasValue)
                        {
                            throw new BusinessException("上班设置了考勤地址限制，但没有设置考勤地址");
                        }

                        // The employee's start coordinates are compared with the scheme point, and
                        // a distance equal to the range is allowed. For example, with
                        // AttendanceRange 500, a distance of 500 passes, while 620 throws and
                        // nothing is recorded. A missing SignStartLongitude or SignStartLatitude
                        // makes .Value throw InvalidOperationException, which is then logged and
                        // wrapped as a ProgramException.
                        if (Math.Abs(LBSManager.GetDistance(o.SignStartLongitude.Value, o.SignStartLatitude.Value, info.AttendanceLongitude.Value, info.AttendanceLatitude.Value)) > info.AttendanceRange)
                        {
                            throw new BusinessException("上班考勤点超出考勤范围！");
                        }
                    }
                }
                else if (o.SignType == WorkSignType.WorkOn1)
                {
                    // The second-period sign-in uses SignInDeviceType1, isWorkOnUseAddress1 and
                    // the coordinates ending in 1. Its location rule is therefore set
                    // independently of the first period.
                    if (o.SignInDeviceType1 == LoginStyle.MobileWeb && info.isWorkOnUseAddress1)
                    {
                        if (!info.AttendanceLatitude1.HasValue || !info.AttendanceLongitude1.HasValue)
                        {
                            throw new BusinessException("上班1设置了考勤地址限制，但没有设置考勤地址");
                        }

                        if (Math.Abs(LBSManager.GetDistance(o.SignStartLongitude1.Value, o.SignStartLatitude1.Value, info.AttendanceLongitude1.Value, info.AttendanceLatitude1.Value)) > info.AttendanceRange1)
                        {
                            throw new BusinessException("上班1考勤点超出考勤范围！");
                        }
                    }
                }
                else if (o.SignType == WorkSignType.WorkOff)
                {
                    // Sign-out reads SignOutDeviceType and the SignEnd coordinates, but measures
                    // against the same primary point and range as WorkOn. Only its enable flag,
                    // isWorkOffUseAddress, is separate.
                    if (o.SignOutDeviceType == LoginStyle.MobileWeb && info.isWorkOffUseAddress)
                    {
                        if (!info.AttendanceLatitude.HasValue || !info.AttendanceLongitude.HasValue)
                        {
                            throw new BusinessException("下班设置了考勤地址限制，但没有设置考勤地址");
                        }
                        // Same comparison as for sign-in, using the end coordinates recorded at
                        // sign-out.
                        if (Math.Abs(LBSManager.GetDistance(o.SignEndLongitude.Value, o.SignEndLatitude.Value, info.AttendanceLongitude.Value, info.AttendanceLatitude.Value)) > info.AttendanceRange)
                        {
                            throw new BusinessException("下班考勤点超出考勤范围！");
                        }
                    }
                }
                else if (o.SignType == WorkSignType.WorkOff1)
                {
                    // The second-period sign-out pairs with WorkOn1: it uses the same point and
                    // AttendanceRange1, with its own device field and flag.
                    if (o.SignOutDeviceType1 == LoginStyle.MobileWeb && info.isWorkOffUseAddress1)
                    {
                        if (!info.AttendanceLatitude1.HasValue || !info.AttendanceLongitude1.HasValue)
                        {
                            throw new BusinessException("下班1设置了考勤地址限制，但没有设置考勤地址");
                        }

                        if (Math.Abs(LBSManager.GetDistance(o.SignEndLongitude1.Value, o.SignEndLatitude1.Value, info.AttendanceLongitude1.Value, info.AttendanceLatitude1.Value)) > info.AttendanceRange1)
                        {
                            throw new BusinessException("下班1考勤点超出考勤范围！");
                        }
                    }
                }
                #endregion
                // Reached only after the checks above pass or are skipped. When a
                // BusinessException is thrown, this method writes nothing.
                DAL.SignIn(o);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 判断是否签到。1次。
        /// </summary>
        public bool isSignIn(out DateTime? signStartTime, out string signStartAddress)
        {
            try
            {
                // Both outputs are set before the query, so they hold defined values when false is
                // returned for a missing row.
                signStartTime = null;
                signStartAddress = "";
                // Looks up the current user's first-period sign-in. Only the first row is read.
                DataTable dt = DAL.SelectSignIn(CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The value passes through ToString before Convert.ToDateTime. A DBNull column
                    // therefore becomes an empty string and throws FormatException, which is
                    // logged and wrapped as a ProgramException.
                    signStartTime = Convert.ToDateTime(dt.Rows[0]["SignWorkStartTime"].ToString());
                    signStartAddress = dt.Rows[0]["SignStartAdressName"].ToString();
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 判断是否签离。1次
        /// </summary>
        public bool isSignOut(out DateTime? signEndTime, out string signEndAddress)
        {
            try
            {
                signEndTime = null;
                signEndAddress = "";
                // Mirrors isSignIn for the first-period sign-out, reading SignWorkEndTime and
                // SignEndAdressName from the first row.
                DataTable dt = DAL.SelectSignOut(CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    signEndTime = Convert.ToDateTime(dt.Rows[0]["SignWorkEndTime"].ToString());
                    signEndAddress = dt.Rows[0]["SignEndAdressName"].ToString();
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 判断是否签到1
        /// </summary>
        public bool isSignIn1(out DateTime? signStartTime, out string signStartAddress1)
        {
            try
            {
                signStartTime = null;
                signStartAddress1 = "";
                // The second-period sign-in has the same shape as isSignIn, but queries
                // SelectSignIn1 and reads the columns ending in 1.
                DataTable dt = DAL.SelectSignIn1(CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    signStartTime = Convert.ToDateTime(dt.Rows[0]["SignWorkStartTime1"].ToString());
                    signStartAddress1 = dt.Rows[0]["SignStartAdressName1"].ToString();
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 判断是否签离1
        /// </summary>
        public bool isSignOut1(out DateTime? signEndTime, out string signEndAddress1)
        {
            try
            {
                signEndTime = null;
                signEndAddress1 = "";
                // The second-period sign-out, read from the end columns ending in 1 through
                // SelectSignOut1.
                DataTable dt = DAL.SelectSignOut1(CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    signEndTime = Convert.ToDateTime(dt.Rows[0]["SignWorkEndTime1"].ToString());
                    signEndAddress1 = dt.Rows[0]["SignEndAdressName1"].ToString();
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 返回上班签到可用区间
        /// </summary>
        public List<WorkSignType> GetSignInType()
        {
            // 获取考勤时间范围
            try
            {
                // Global attendance settings. Their switches decide which periods are offered,
                // whatever the user's scheme holds.
                AttendanceConfigInfo attendconfig = SystemConfigManager.Create<AttendanceConfigInfo>(true);
                List<WorkSignType> signintypelist = new List<WorkSignType>();

                // The current user's scheme. Only WorkStartTime1 is consulted from it here.
                AttendanceSchemeInfo info = GetUserAttendanceSchemeInfo(this.CurrentUserInfo.TypeID);

                // The second sign-in period is offered only when the global start-time switch is
                // on and the user's scheme defines WorkStartTime1. For example, with the switch on
                // and WorkStartTime1 empty, the list holds WorkOn only.
                if (attendconfig.IsWorkStartTime)
                {
                    // With the switch off, neither entry is added, and the list is empty even when
                    // WorkStartTime1 is set.
                    signintypelist.Add(WorkSignType.WorkOn);
                }
                if (!string.IsNullOrEmpty(info.WorkStartTime1) && attendconfig.IsWorkStartTime)
                {
                    signintypelist.Add(WorkSignType.WorkOn1);
                }
                return signintypelist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }

        }
        /// <summary>
        /// 返回下班签到可用区间
        /// </summary>
        public List<WorkSignType> GetSignOutType()
        {
            // 获取考勤时间范围
            try
            {
                AttendanceConfigInfo attendconfig = SystemConfigManager.Create<AttendanceConfigInfo>(true);
                List<WorkSignType> signouttypelist = new List<WorkSignType>();

                AttendanceSchemeInfo info = GetUserAttendanceSchemeInfo(this.CurrentUserInfo.TypeID);

                // Mirrors GetSignInType, using IsWorkEndTime and WorkEndTime1. With the switch on
                // and a non-empty WorkEndTime1, the list is WorkOff then WorkOff1. With the switch
                // off, it is empty.
                if (attendconfig.IsWorkEndTime)
                {
                    signouttypelist.Add(WorkSignType.WorkOff);
                }
                if (!string.IsNullOrEmpty(info.WorkEndTime1) && attendconfig.IsWorkEndTime)
                {
                    signouttypelist.Add(WorkSignType.WorkOff1);
                }
                return signouttypelist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取地图显示用时间
        /// </summary>
        public Dictionary<string, string> GetSignInOrOutTime()
        {
            // Four fixed keys map to the scheme's start and end times as stored, so a value may be
            // empty when a period is not configured. There is no try/catch here, so failures reach
            // the caller unwrapped.
            Dictionary<string, string> time = new Dictionary<string, string>();
            AttendanceSchemeInfo info = GetUserAttendanceSchemeInfo(this.CurrentUserInfo.TypeID);
            time.Add("SignInTime", info.WorkStartTime);
            time.Add("SignInTime1", info.WorkStartTime1);
            time.Add("SignOutTime", info.WorkEndTime);
            time.Add("SignOutTime1", info.WorkEndTime1);
            return time;
        }
        #endregion
        /// <summary>
        /// 新增考勤方案
        /// </summary>
        public void Add(AttendanceSchemeInfo o, string employee, string duty, string department)
        {
            try
            {
                // The creator is stamped from the logged-in user, replacing whatever the caller
                // set. The employee, duty and department strings go to the data layer unchanged.
                o.CreatorTypeID = CurrentUserInfo.TypeID;
                DAL.Insert(o, employee, duty, department);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 修改考勤方案
        /// </summary>
        public void Edit(AttendanceSchemeInfo o, string employee, string duty, string department)
        {
            try
            {
                // Only EditTypeID is stamped. CreatorTypeID stays as the caller supplied it.
                o.EditTypeID = CurrentUserInfo.TypeID;
                DAL.Update(o, employee, duty, department);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// 删除考勤方案
        /// </summary>
        public void Remove(int ID)
        {
            try
            {
                // Deletes by scheme ID. The data layer decides what happens for an unknown ID.
                DAL.Delete(ID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取考勤方案信息
        /// </summary>
        public List<AttendanceSchemeInfo> GetList(string name)
        {
            try
            {
                // An empty list, never null, is returned when no schemes match. Each row becomes
                // one AttendanceSchemeInfo, in table order.
                List<AttendanceSchemeInfo> list = new List<AttendanceSchemeInfo>();
                DataTable dt = DAL.Select(name);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        AttendanceSchemeInfo o = new AttendanceSchemeInfo(row);
                        list.Add(o);
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 考勤方案查询
        /// </summary>
        public AttendanceSchemeInfo GetSchemeInfo(int id)
        {
            try
            {
                AttendanceSchemeInfo o = null;
                // The data set is read by position. Table 0 holds the scheme row, and tables 1, 2
                // and 3 hold the assigned employees, departments and duties. Reordering the
                // query's result sets would fill the wrong lists.
                DataSet ds = DAL.SelectSchemeByID(id);
                // Returns null when table 0 has no row, and in that case the other tables are not
                // read.
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    o = new AttendanceSchemeInfo(ds.Tables[0].Rows[0]);
                    // Each member row becomes a ListItem, with name as Text and typeId as Value.
                    // The department and duty loops below use the same mapping.
                    List<ListItem> employeeLst = new List<ListItem>();
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        ListItem item = new ListItem();
                        item.Text = row["name"].ToString();
                        item.Value = row["typeId"].ToString();
                        employeeLst.Add(item);
                    }
                    o.employeeLst = employeeLst;

                    List<ListItem> departmentLst = new List<ListItem>();
                    foreach (DataRow row in ds.Tables[2].Rows)
                    {
                        ListItem item = new ListItem();
                        item.Text = row["name"].ToString();
                        item.Value = row["typeId"].ToString();
                        departmentLst.Add(item);
                    }
                    o.departmentLst = departmentLst;

                    List<ListItem> dutyLst = new List<ListItem>();
                    foreach (DataRow row in ds.Tables[3].Rows)
                    {
                        ListItem item = new ListItem();
                        item.Text = row["name"].ToString();
                        item.Value = row["typeId"].ToString();
                        dutyLst.Add(item);
                    }
                    o.dutyLst = dutyLst;
                }
                return o;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取选中的考勤人
        /// </summary>
        public List<ListItem> GetAttendancePerson(int Id)
        {
            try
            {
                // Rows map to ListItem with name as Text and typeId as Value. An empty table gives
                // an empty list.
                List<ListItem> person = new List<ListItem>();
                DataTable dt = DAL.SelectAttendancePerson(Id);
                foreach (DataRow row in dt.Rows)
                {
                    ListItem item = new ListItem();
                    item.Text = row["name"].ToString();
                    item.Value = row["typeId"].ToString();
                    person.Add(item);
                }
                return person;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        public List<ListItem> GetDepartmentAndDuty()
        {
            try
            {
                List<ListItem> person = new List<ListItem>();
                DataTable dt = DAL.SelectWorkAttendanceUser();
                foreach (DataRow row in dt.Rows)
                {
                    ListItem item = new ListItem();
                    // Unlike the other lists, Text here comes from the type column rather than
                    // name.
                    item.Text = row["type"].ToString();
                    item.Value = row["typeId"].ToString();
                    person.Add(item);
                }
                return person;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 考勤明细
        /// </summary>
        /// <param name="date">时间</param>
        /// <param name="employee">人员</param>
        /// <param name="department">部门</param>
        public DataSet GetAttendanceDetail(DateTime? date,string employee,string department,string style,int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // A null date defaults to DateTime.Now, including the local time of day.
                if (date == null)
                {
                    date = DateTime.Now;
                }
                // The paging arguments and the current user's TypeID go to the data layer, which
                // also sets totalCount.
                return DAL.SelectAttendanceDetail(date.Value, employee, department, style, CurrentUserInfo.TypeID, pageIndex, pageSize,out totalCount);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }        
        }

        /// <summary>
        /// 部门转移之前判断原部门的考勤方案中是否存在设计要转移的人员
        /// </summary>
        /// <param name="employeesql">人员GUID（‘,’拼接，例：‘DEP2b105dc4-94fb-4fea-ac66-451551930794,DEPd6b6e967-cb8f-47e6-be64-6ac4bd3707ca’）</param>
        public void ValidateEmployee(string employeesql)
        {
            try
            {
                // Whatever SelectValidate returns is not used, so a failed check can reach the
                // caller only as an exception. The catch rethrows it unchanged, without the
                // logging or ProgramException wrapping that most methods here apply.
                DAL.SelectValidate(employeesql);                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///  考勤模块部门转移后原始数据转移（包括整个部门转移及子部门转移）
        /// </summary>
        /// <param name="SourceDep">原部门TypeID</param>
        /// <param name="DestDep">目的部门TypeID</param>
        public void DepartmentMoveData(string SourceDep, string DestDep)
        {
            try
            {
                // Passes both department TypeIDs unchanged. How sub-departments are handled is up
                // to the data layer.
                DAL.DepartmentMoveData(SourceDep, DestDep);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 部门转移后的原始数据转移(被转移走的部门且子部门一并转移的情况)
        /// </summary>
        public void DepartmentMove(string oldDepTypeID, string newDepTypeID)
        {
            try
            {
                // Same delegation shape as DepartmentMoveData, but through DAL.DepartmentMove.
                DAL.DepartmentMove(oldDepTypeID,newDepTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取 指定 员工的考勤内容
        /// </summary>
        /// <param name="EmployeeTypeID">员工TypeId</param>
        public AttendanceSchemeInfo GetUserAttendanceSchemeInfo(string EmployeeTypeID)
        {
            try
            {
                // Used by SignTime and by the sign-type and map-time methods. Returns null only
                // when the data layer gives a null table; otherwise the scheme is built from the
                // first row.
                var dt = DAL.GetUserAttendanceSchemeData(EmployeeTypeID);
                if (dt != null)
                {
                    return new AttendanceSchemeInfo(dt.Rows[0]);
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 保存考勤备注
        /// </summary>
        public void AttenNoteSave(int attID, WorkSignType signType, string note)
        {
            try
            {
                // Saves the note for the given attendance record and sign type. Exceptions pass
                // through without logging or wrapping.
                DAL.AttenNoteSave(attID, signType, note);
            }
            catch (Exception)
            {
                throw;
            }
        }       

        /// <summary>
        /// 获取图标名为CoObjectTypeID_Label的图标名
        /// </summary>
        public List<string> GetAttendanceAnnexShowIco(string idStr)
        {
            // Collects one CoObjectTypeID string per row, in table order, and returns an empty
            // list when there are no rows. There is no try/catch, so errors reach the caller as
            // raised.
            List<string> list = new List<string>();
            DataTable dt = DAL.GetAttendanceAnnexShowIco(idStr);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.Add(dt.Rows[i]["CoObjectTypeID"].ToString());
                }
            }
            return list;
        }
        public int GetAttendanceDays(string userTypeId, DateTime startdate,DateTime enddate)
        {
            try
            {
                DataTable dt = DAL.SelectAttendanceDays(userTypeId,startdate,enddate);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // NoAttendanceDays from the first row is the result, and no rows gives 0. The
                    // value passes through ToString, so a DBNull would throw FormatException and
                    // be wrapped as a ProgramException.
                    return Convert.ToInt32(dt.Rows[0]["NoAttendanceDays"].ToString());
                }
                return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);

            }
        }
        /// <summary>
        /// 考勤动态添加判断是否有考勤
        /// </summary>
        public bool HasAttendance()
        {
            try
            {
                // The query lists users who lack attendance, so the result is inverted. Any row
                // for the current user means false, while an empty or null table means true.
                DataTable dt = DAL.SelectNoAttendanceUser(CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    //用户无考勤信息
                    return false;
                }
                return true;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);

            }
        }

    }

}
