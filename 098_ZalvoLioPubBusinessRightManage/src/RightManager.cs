/*
 * Answers permission questions for the logged-in user and loads or saves permission settings,
 * mostly by passing calls to one RightManageDAL and turning its DataSets and DataTables into
 * settings objects, lists, flag values and booleans. Operation, view, special and BBS rights for
 * non-admins are cached in CurrentUserInfo.Config on first request and read from there afterwards,
 * while admins get fixed answers without a lookup. Single-record checks ask the DAL for a
 * visibility flag, operation bits, the creator and a handling person, then test the Edit or Delete
 * bits in code; batch checks use one DAL query and filter the returned rows the same way, without
 * the handling person. Saving settings removes affected users from the online user manager or
 * clears their cached BBS rights. Most public methods rethrow CrmCustomException, log and wrap
 * DbException as ProgramException, and let other exceptions pass unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.OnlineUser;


namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 权限管理器
    /// </summary>
    public class RightManager : CrmBllBase
    {
        RightManageDAL DAL = new RightManageDAL();
        /// <summary>
        /// The login info is handed to the base class; the methods below read the current user
        /// through CurrentUserInfo and log through Logger, both inherited, since this class
        /// declares neither.
        /// </summary>
        public RightManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        { }



        /// <summary>
        /// 取指定用户组的权限设置
        /// </summary>
        /// <param name="groupId">用户组Id</param>
        /// <returns>权限设置项对象</returns>
        public UserGroupRightConfigInfo GetRightSettings(int groupId)
        {
            // Custom exceptions pass through unchanged; a DbException is logged with the
            // data-access error text and the full exception, then replaced by a ProgramException
            // carrying only its message. Any other exception type is not caught here. Most methods
            // below repeat this pattern.
            try
            {
                DataSet ds = DAL.SelectRightSettings(groupId);
                // The DataSet layout is read by the UserGroupRightConfigInfo constructor; the
                // false flag and the first DAL query are what set this apart from
                // GetRightSettings2, which uses the second query and passes true.
                return new UserGroupRightConfigInfo(ds,false);
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取指定用户组的权限设置(权限记录必须存在)，用于修改
        /// </summary>
        /// <param name="groupId">用户组Id</param>
        /// <returns>权限设置项对象</returns>
        public UserGroupRightConfigInfo GetRightSettings2(int groupId)
        {
            try
            {
                DataSet ds = DAL.SelectRightSettings2(groupId);
                // Changes to SelectRightSettings2 must stay compatible with how the constructor
                // reads the DataSet when its flag is true, since this read feeds the edit screen
                // per the summary above.
                return new UserGroupRightConfigInfo(ds, true);
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取指定职员的权限设置信息（BBS权限除外）
        /// </summary>
        /// <param name="tempId">权限模板Id</param>
        /// <param name="employeeTypeId">职员类型ID</param>
        /// <returns>权限设置项对象</returns>
        public UserGroupRightConfigInfo GetUserRightSettings(int tempId, string employeeTypeId)
        {
            try
            {
                // Only the employee type ID reaches this query; tempId is used later, and only for
                // the interunit advanced-right query. Tables 0 to 7 are read by position, so the
                // DAL must return them in this order: message count, cross-department interunit
                // types, visible interunit types, visible employee types, function list, sale task
                // types, service types, workflow rights.
                DataSet ds = DAL.SelectUserRightSettings(employeeTypeId);

                UserGroupRightConfigInfo user = new UserGroupRightConfigInfo();
                user.EmployeeTypeID = employeeTypeId;
                // Table 0 may be empty, in which case MsgCount falls back to 0; otherwise only the
                // msgcount of its first row is used and any further rows are ignored.
                user.MsgCount = ds.Tables[0].Rows.Count > 0 ? Convert.ToInt32(ds.Tables[0].Rows[0]["msgcount"]) : 0;

                //可跨部门查看的往来单位类型ID列表加载
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // In this reader table 1 is taken as interunit types only;
                    // GetUserRightSettings2 reads a MainObject column from the same position and
                    // sorts the rows into many lists.
                    user.CanViewInterunitOfMoreDepartments.Add(dr["TypeID"].ToString());
                }
                //可查看的往来单位类型ID列表加载
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    user.CanViewInterunitStyles.Add(dr["TypeID"].ToString());
                }
                //可查看的职员类型ID列表加载
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    // Employee style IDs are kept as integers, unlike the string type IDs
                    // collected in the other lists.
                    user.CanViewEmployeeStyleIDs.Add(Convert.ToInt32(dr["ID"]));
                }

                //权限设置加载 --------------------------begin

                foreach (DataRow dr in ds.Tables[4].Rows)
                {
                    // Each function row costs one more database call: the DAL resolves the right
                    // for this employee and FunName using the row's Flag and an empty style ID.
                    // With 50 function rows that is 50 extra queries. The result is widened to
                    // long before it is stored under FunName.
                    long right = System.Convert.ToInt64(DAL.SelectUserRightID(employeeTypeId, dr["FunName"].ToString(), "", Convert.ToInt32(dr["Flag"])));
                    user.RightSetting.Add(dr["FunName"].ToString(), right);
                }
                //权限设置加载 --------------------------end

                //可查看的销售任务类型ID列表加载
                foreach (DataRow dr in ds.Tables[5].Rows)
                {
                    user.CanViewSaleTaskStyles.Add(dr["TypeID"].ToString());
                }

                //可查看的售后类型ID列表加载
                foreach (DataRow dr in ds.Tables[6].Rows)
                {
                    user.CanViewServiceStyles.Add(dr["TypeID"].ToString());
                }

                //往来单位高级权限加载
                foreach (DataRow dr in DAL.SelectInterunitStyleAdvancedRight(tempId, employeeTypeId).Rows)
                {
                    // One InterUnitStyleTypeID may appear on several rows; later rows are merged
                    // into the stored value with bitwise OR, so it holds every bit granted by any
                    // row. Example: FunLimit 3 on one row and 4 on another for the same style
                    // leaves 3 | 4 = 7.
                    if (user.InterunitStyleAdvancedRightSetting.Keys.Contains(dr["InterUnitStyleTypeID"].ToString()))
                    {
                        long interunitAdvanceRight = user.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()];
                        user.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()] = interunitAdvanceRight | Convert.ToInt64(dr["FunLimit"]);
                    }
                    else
                    {
                        user.InterunitStyleAdvancedRightSetting.Add(dr["InterUnitStyleTypeID"].ToString(), Convert.ToInt64(dr["FunLimit"]));
                    }
                }

                #region 工作流权限设置
                // Each table 7 row becomes a WorkFlowRightInfo, which reads its own columns from
                // the row; no merging is done, so repeated rows give repeated entries.
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    user.WorkFlowRightSetting.Add(new WorkFlowRightInfo(dr));
                }
                #endregion

                return user;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取指定职员的权限设置(权限记录必须存在)，用于修改
        /// </summary>
        /// <param name="tempId">权限模板Id</param>
        /// <param name="employeeTypeId">职员类型ID</param>
        /// <returns>权限设置项对象</returns>
        public UserGroupRightConfigInfo GetUserRightSettings2(int tempId, string employeeTypeId)
        {
            try
            {
                // This variant passes tempId to the settings query as well and reads tables 0 to
                // 10. Compared with GetUserRightSettings, table 1 carries a MainObject column, and
                // tables 8, 9 and 10 add advanced interunit view rights and per-style department
                // lists.
                DataSet ds = DAL.SelectUserRightSettings2(employeeTypeId,tempId);

                UserGroupRightConfigInfo user = new UserGroupRightConfigInfo();
                user.EmployeeTypeID = employeeTypeId;
                // The whitespace test covers a null msgcount: DBNull.ToString() yields an empty
                // string, so the value falls back to 0 instead of going through Convert.ToInt32.
                user.MsgCount = ds.Tables[0].Rows.Count > 0 && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["msgcount"].ToString()) ? Convert.ToInt32(ds.Tables[0].Rows[0]["msgcount"]) : 0;

                //可跨部门查看的往来单位类型ID列表加载
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // MainObject is compared in lower case, so "Sale" and "sale" reach the same
                    // list. A row whose MainObject matches no case is skipped without error; a new
                    // object kind needs both a case here and a matching list on
                    // UserGroupRightConfigInfo.
                    switch (dr["MainObject"].ToString().ToLower())
                    {
                        case "interunit":
                            user.CanViewInterunitOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "sale":
                            user.CanViewSalesTaskOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        // Some keys fill lists under different names: salelog goes to the
                        // sales-register list, carapply to the car-use-apply list, officeinbill
                        // and officeoutbill to the storage-in and storage-out lists, and product
                        // and productselect to the commodity lists.
                        case "salelog":
                            user.CanViewSalesRegisterOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "service":
                            user.CanViewServiceOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "servicefee":
                            user.CanViewServiceFeeOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "servicerequest":
                            user.CanViewServiceRequestOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "activity":
                            user.CanViewActivityOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "fee":
                            user.CanViewFeeOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "budget":
                            user.CanViewBudgetOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break; 
                        case "price":
                            user.CanViewPriceOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "contract":
                            user.CanViewContractOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "gathercontract":
                            user.CanViewGatherContractOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "schedule":
                            user.CanViewScheduleOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "mytask":
                            user.CanViewMyTaskOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "worktrace":
                            user.CanViewWorkTraceOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "carapply":
                            user.CanViewCarUseApplyOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "carmaintainbill":
                            user.CanViewCarMaintainOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "officeinbill":
                            user.CanViewStorageInOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "officeoutbill":
                            user.CanViewStorageOutOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "attendance":
                            user.CanViewAttendanceOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "employee":
                            user.CanViewEmployeeOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "product":
                            user.CanViewCommodityOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "employeeselect":
                            user.CanViewEmployeeSelectOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "productselect":
                            user.CanViewCommoditySelectOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                        case "gather":
                            user.CanViewGatherOfMoreDepartments.Add(dr["TypeID"].ToString());
                            break;
                    }
                }
                //可查看的往来单位类型ID列表加载
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    user.CanViewInterunitStyles.Add(dr["TypeID"].ToString());
                }
                //可查看的职员类型ID列表加载
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    user.CanViewEmployeeStyleIDs.Add(Convert.ToInt32(dr["ID"]));
                }

                //权限设置加载 --------------------------begin

                foreach (DataRow dr in ds.Tables[4].Rows)
                {
                    // Unlike GetUserRightSettings, each function right is resolved through
                    // SelectUserRightIDForSetting; the cost of one extra query per function row is
                    // the same.
                    long right = System.Convert.ToInt64(DAL.SelectUserRightIDForSetting(employeeTypeId, dr["FunName"].ToString(), "", Convert.ToInt32(dr["Flag"])));
                    user.RightSetting.Add(dr["FunName"].ToString(), right);
                }
                //权限设置加载 --------------------------end

                //可查看的销售任务类型ID列表加载
                foreach (DataRow dr in ds.Tables[5].Rows)
                {
                    user.CanViewSaleTaskStyles.Add(dr["TypeID"].ToString());
                }

                //可查看的售后类型ID列表加载
                foreach (DataRow dr in ds.Tables[6].Rows)
                {
                    user.CanViewServiceStyles.Add(dr["TypeID"].ToString());
                }

                //往来单位高级权限加载
                foreach (DataRow dr in DAL.SelectInterunitStyleAdvancedRight(tempId, employeeTypeId).Rows)
                {
                    // Same OR-merge as in GetUserRightSettings; these rows come from a separate
                    // DAL call that takes both tempId and the employee, not from the DataSet.
                    if (user.InterunitStyleAdvancedRightSetting.Keys.Contains(dr["InterUnitStyleTypeID"].ToString()))
                    {
                        long interunitAdvanceRight = user.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()];
                        user.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()] = interunitAdvanceRight | Convert.ToInt64(dr["FunLimit"]);
                    }
                    else
                    {
                        user.InterunitStyleAdvancedRightSetting.Add(dr["InterUnitStyleTypeID"].ToString(), Convert.ToInt64(dr["FunLimit"]));
                    }
                }

                #region 工作流权限设置
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    user.WorkFlowRightSetting.Add(new WorkFlowRightInfo(dr));
                }
                #endregion

                #region 往来单位高级查看权限设置

                // Table 8 is merged the same way, keyed by StyleTypeID and OR-ing the Right
                // column: rows (S, 1) and (S, 2) leave S mapped to 1 | 2 = 3.
                foreach (DataRow dr in ds.Tables[8].Rows)
                {
                    if (user.InterunitStyleAdvancedViewRightSetting.Keys.Contains(dr["StyleTypeID"].ToString()))
                    {
                        long interunitAdvanceRight = user.InterunitStyleAdvancedViewRightSetting[dr["StyleTypeID"].ToString()];
                        user.InterunitStyleAdvancedViewRightSetting[dr["StyleTypeID"].ToString()] = interunitAdvanceRight | Convert.ToInt64(dr["Right"]);
                    }
                    else
                    {
                        user.InterunitStyleAdvancedViewRightSetting.Add(dr["StyleTypeID"].ToString(), Convert.ToInt64(dr["Right"]));
                    }
                }

                #endregion

                #region 往来单位高级权限跨部门查看权限设置
                // Table 9 groups department IDs per style into a list without duplicates. Example:
                // rows (S1, D1), (S1, D2), (S1, D1) give S1 → [D1, D2]. The first row of a style
                // creates its list and later rows add to that same list.
                foreach (DataRow dr in ds.Tables[9].Rows)
                {
                    if (!user.InterunitStyleAdvancedMoreDepSetting.Keys.Contains(dr["StyleTypeID"].ToString()))
                    {
                        user.InterunitStyleAdvancedMoreDepSetting.Add(dr["StyleTypeID"].ToString(), new List<string>() { dr["DepartmentTypeID"].ToString() });
                    }
                    else
                    {
                        List<string> departmentIds = user.InterunitStyleAdvancedMoreDepSetting[dr["StyleTypeID"].ToString()];
                        if (!departmentIds.Contains(dr["DepartmentTypeID"].ToString()))
                        {
                            departmentIds.Add(dr["DepartmentTypeID"].ToString());
                            user.InterunitStyleAdvancedMoreDepSetting[dr["StyleTypeID"].ToString()] = departmentIds;
                        }
                    }
                }
                #endregion

                #region 工作流高级权限跨部门查看权限设置
                // Table 10 fills WorkFlowMoreDepSetting with the same grouping and de-duplication
                // as table 9.
                foreach (DataRow dr in ds.Tables[10].Rows)
                {
                    if (!user.WorkFlowMoreDepSetting.Keys.Contains(dr["StyleTypeID"].ToString()))
                    {
                        user.WorkFlowMoreDepSetting.Add(dr["StyleTypeID"].ToString(), new List<string>() { dr["DepartmentTypeID"].ToString() });
                    }
                    else
                    {
                        List<string> departmentIds = user.WorkFlowMoreDepSetting[dr["StyleTypeID"].ToString()];
                        if (!departmentIds.Contains(dr["DepartmentTypeID"].ToString()))
                        {
                            departmentIds.Add(dr["DepartmentTypeID"].ToString());
                            user.WorkFlowMoreDepSetting[dr["StyleTypeID"].ToString()] = departmentIds;
                        }
                    }
                }
                #endregion

                return user;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取指定用户组的BBS权限设置
        /// </summary>
        /// <param name="groupid">用户组Id</param>
        /// <param name="replayViewLst">返回当前权限对应的回复查看权</param>
        /// <returns>当前用户组的BBS权限设置项信息</returns>
        public Dictionary<string, string> GetBBSRightSettings(int groupid, bool isGroupRight, out Dictionary<string, string> replayViewLst)
        {
            try
            {
                // Both dictionaries are filled row by row with the same keys, so for each
                // ColumnTypeID the right string and its reply-view string line up; replayViewLst
                // is created before the query so the out parameter is set on every normal return.
                Dictionary<string, string> dicbbsright = new Dictionary<string, string>();
                replayViewLst = new Dictionary<string, string>();
                DataTable resultTable = DAL.SelectUserGroupAllBBSRightSettings(groupid, isGroupRight);
                foreach (DataRow dr in resultTable.Rows)
                {
                    // A repeated ColumnTypeID makes Dictionary.Add throw ArgumentException, which
                    // is neither of the caught types and so reaches the caller unwrapped. Both
                    // values are stored as raw column text, not parsed into flags.
                    dicbbsright.Add(dr["ColumnTypeID"].ToString(), dr["Right"].ToString());
                    replayViewLst.Add(dr["ColumnTypeID"].ToString(), dr["ReplayView"].ToString());
                }
                return dicbbsright;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 从缓存取得当前用户的当前功能某种操作权限
        /// （说明：用于功能按钮点击后调用进行权限检查）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>权限类型</returns>
        public OperationRightType GetOperationRight(RightModuleOpType module, string interunitstyleid = "")
        {
            try
            {
                // Admins skip both the cache and the database and always receive the fixed value
                // below.
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    // The cache key joins the enum name and the optional interunit style: module
                    // Interunit with style "12" gives "Interunit12", and with no style just
                    // "Interunit", so each style is cached separately.
                    string right_key = string.Format("{0}{1}", module, interunitstyleid);
                    // On a miss the DAL is queried with flag 1 and the result offered to the cache
                    // via TryAdd; if another request added the key in between, TryAdd leaves that
                    // entry and the read below returns it. The cached value stays until the Config
                    // entry is cleared, so later database changes are not seen before then.
                    if (!this.CurrentUserInfo.Config.OperationRight.ContainsKey(right_key))
                        this.CurrentUserInfo.Config.OperationRight.TryAdd(
                        right_key,
                        (OperationRightType)Convert.ToInt32(DAL.SelectUserRightID(this.CurrentUserInfo.TypeID, module.ToString(), interunitstyleid, 1)));
                    return this.CurrentUserInfo.Config.OperationRight[right_key];
                }
                else
                {
                    //管理员拥有全部操作权限
                    return (OperationRightType)0x7FFF1F;
                }

            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 从缓存取得当前用户的当前功能某种查看权限
        /// （说明：用于功能按钮点击后调用进行权限检查）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>权限类型</returns>
        public ViewRightType GetViewRight(RightModuleViewType module)
        {
            try
            {
                // Same cache-on-first-use pattern as GetOperationRight, but keyed by the module
                // alone and queried with flag 0; there is no per-style variant for view rights.
                if (this.CurrentUserInfo.IsAdmin == false)
                {
                    if (!this.CurrentUserInfo.Config.ViewRight.ContainsKey(module))
                        this.CurrentUserInfo.Config.ViewRight.TryAdd(
                            module,
                            (ViewRightType)DAL.SelectUserRightID(this.CurrentUserInfo.TypeID, module.ToString(), string.Empty, 0));
                    return this.CurrentUserInfo.Config.ViewRight[module];
                }
                else
                {
                    // Admins receive BelongToMe directly and nothing is cached for them by this
                    // method.
                    return ViewRightType.BelongToMe;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从缓存取得当前用户的当前功能特殊查看权限
        /// （说明：用于功能按钮点击后调用进行权限检查）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>权限类型</returns>
        public SpecialRightType GetSpecialRight(RightModuleSpecialType module)
        {
            try
            {
                if (this.CurrentUserInfo.IsAdmin == false)
                {
                    // Special rights use flag 3; the value is computed first and then offered to
                    // the cache, where an entry added by another request in the meantime is kept
                    // and returned instead.
                    if (!this.CurrentUserInfo.Config.SpecialRight.ContainsKey(module))
                    {
                        SpecialRightType right = (SpecialRightType)DAL.SelectUserRightID(this.CurrentUserInfo.TypeID, module.ToString(), string.Empty, 3);
                        this.CurrentUserInfo.Config.SpecialRight.TryAdd(module, right);
                    }
                    return this.CurrentUserInfo.Config.SpecialRight[module];
                }
                else
                {
                    // Admins get NoLimit, which makes HasSpecialRight true for them on every
                    // module.
                    return SpecialRightType.NoLimit;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 特别针对部门人员树增删改时进行的权限检查，需要用到该类型下的对象权限，如客户、供应商
        /// 说明：只用于增、删、改
        /// </summary>
        /// <param name="objectType">CRM对象类型</param>
        /// <param name="module">模块类型</param>
        /// <param name="objectid">CRM对象Id</param>
        /// <param name="throwException">true则对象数据不存在或没有操作权限时抛出异常，如果是false则只返回状态，具体信息可读返回的输出参数</param>
        /// <param name="OpRight">操作权限</param>
        /// <param name="CreatorTypeID">创建者类型ID</param>
        public void GetSingleRecordRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid, bool throwException, out int OpRight, out string CreatorTypeID)
        {
            try
            {
                int canView;
                string handPerson;
                // The DAL judges this record for the current user's type ID and fills the
                // operation bits, the visibility flag, the creator's type ID and the handling
                // person; this method passes OpRight and CreatorTypeID on and drops the handling
                // person.
                DAL.HasSingleRecordRight(this.CurrentUserInfo.TypeID, objectType, module, viewMoudle, objectid, out OpRight, out canView,out CreatorTypeID, out handPerson);
                // A canView of 1 means the record exists and is visible. Any other value throws
                // only when throwException is set. The out values are filled either way, so the
                // caller must check them when throwException is false.
                if (throwException && canView != 1)
                {
                    // The message names the object type by its display name from EnumNameConvert.
                    string objectName = EnumNameConvert.GetNamedEnumItemDisplayName(objectType);
                    throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有查看权限。", objectName));

                }
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 特别针对部门人员树增删改时进行的权限检查，需要用到该类型下的对象权限，如客户、供应商
        /// 说明：只用于增、删、改
        /// </summary>
        /// <param name="objectType">CRM对象类型</param>
        /// <param name="module">模块类型</param>
        /// <param name="objectid">CRM对象Id</param>
        public void GetSingleRecordRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid, out int OpRight, out string CreatorTypeID)
        {
            // Convenience overload that always throws when the record is not visible, by passing
            // throwException as true.
            GetSingleRecordRight(objectType, module, viewMoudle, objectid, true, out OpRight, out CreatorTypeID);
        }

        /// <summary>
        /// 单条CRM数据修改权限检查（有权限返回则正常返回，无权限则抛出异常）
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="module"></param>
        /// <param name="viewMoudle"></param>
        /// <param name="objectid"></param>
        public void HasSingleRecordEditRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int canView,OpRight;
                string CreatorTypeID, handPerson;
                // The record must be visible first; an invisible record is reported as a view
                // failure, never as an edit failure. A visible record then passes if the user
                // created it and holds Edit_Self, holds Edit, or qualifies through the
                // handling-person rule below.
                DAL.HasSingleRecordRight(this.CurrentUserInfo.TypeID, objectType, module, viewMoudle, objectid, out OpRight, out canView,out CreatorTypeID, out handPerson);
                if (canView != 1)
                {
                    string objectName = EnumNameConvert.GetNamedEnumItemDisplayName(objectType);
                    throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有查看权限。", objectName));
                }
                else
                {
                    // Example: a user holding Edit_Self but not Edit, who is neither creator nor
                    // handling person of a visible Sale record, fails this test and the inner one,
                    // and gets the edit-denied exception.
                    if (!(this.CurrentUserInfo.TypeID == CreatorTypeID && (OpRight & (int)RightOpString.Edit_Self) == (int)RightOpString.Edit_Self) && (OpRight & (int)RightOpString.Edit) != (int)RightOpString.Edit)
                    {
                        // For Sale, SaleLog, WorkTrace and XchangeApply there is a third way in:
                        // Edit_Self also counts when the user is the record's handPerson
                        // returned by the DAL. This differs from CreatorTypeID.
                        if (!(this.CurrentUserInfo.TypeID == handPerson && (OpRight & (int)RightOpString.Edit_Self) == (int)RightOpString.Edit_Self && (objectType == CrmBizObjectType.Sale || objectType == CrmBizObjectType.SaleLog || objectType == CrmBizObjectType.WorkTrace || objectType == CrmBizObjectType.XchangeApply)))
                        {
                            throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有修改权限。", EnumNameConvert.GetNamedEnumItemDisplayName(objectType)));
                        }
                    }
                }

            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查无数据时查看权限
        /// </summary>
        /// <param name="Viewer"></param>
        /// <param name="TaskCreatorTypeID"></param>
        public void CheckEmptyTaskRight(string Viewer, string TaskCreatorTypeID)
        {
            try
            {
                // The DAL decides from the viewer and the task creator whether the viewer may see
                // a task that has no data; false becomes a view-denied CrmRightException, true
                // returns silently.
                if (!DAL.SelectEmptyTaskRight(Viewer, TaskCreatorTypeID))
                {
                    throw new CrmRightException("对不起，对指定的目标数据您没有查看权限。");
                }
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单条CRM数据验证删除权限（有删除权限返回true，无权限则返回false）
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="module"></param>
        /// <param name="viewMoudle"></param>
        /// <param name="objectid"></param>
        public bool CheckSingleRecordDelRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int canView, OpRight;
                string CreatorTypeID, handPerson;
                DAL.HasSingleRecordRight(this.CurrentUserInfo.TypeID, objectType, module, viewMoudle, objectid, out OpRight, out canView,out CreatorTypeID, out handPerson);
                // Same DAL call and rules as the edit check but answering with false instead of
                // throwing; an invisible record and a missing delete right both give false, so the
                // result alone does not tell them apart.
                if (canView != 1)
                {
                    return false;
                }
                else
                {
                    // Same rule as the edit check, using the Delete and Delete_Self bits. The
                    // handPerson path applies only to the four listed object types.
                    if (!(this.CurrentUserInfo.TypeID == CreatorTypeID && (OpRight & (int)RightOpString.Delete_Self) == (int)RightOpString.Delete_Self) && (OpRight & (int)RightOpString.Delete) != (int)RightOpString.Delete)
                    {
                        if (!(this.CurrentUserInfo.TypeID == handPerson && (OpRight & (int)RightOpString.Delete_Self) == (int)RightOpString.Delete_Self && (objectType == CrmBizObjectType.Sale || objectType == CrmBizObjectType.SaleLog || objectType == CrmBizObjectType.WorkTrace || objectType == CrmBizObjectType.XchangeApply)))
                        {
                            return false;
                        }
                    }
                    return true;
                }

            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单条CRM数据验证编辑权限（有修改权限返回true，无权限则返回false）
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="module"></param>
        /// <param name="viewMoudle"></param>
        /// <param name="objectid"></param>
        public bool CheckSingleRecordEditRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int canView, OpRight;
                string CreatorTypeID, handPerson;
                DAL.HasSingleRecordRight(this.CurrentUserInfo.TypeID, objectType, module, viewMoudle, objectid, out OpRight, out canView, out CreatorTypeID,out handPerson);
                // Boolean twin of HasSingleRecordEditRight: the same visibility test and the same
                // three ways to pass, with false in place of each exception.
                if (canView != 1)
                {
                    return false;
                }
                else
                {
                    if (!(this.CurrentUserInfo.TypeID == CreatorTypeID && (OpRight & (int)RightOpString.Edit_Self) == (int)RightOpString.Edit_Self) && (OpRight & (int)RightOpString.Edit) != (int)RightOpString.Edit)
                    {
                        if (!(this.CurrentUserInfo.TypeID == handPerson && (OpRight & (int)RightOpString.Edit_Self) == (int)RightOpString.Edit_Self && (objectType == CrmBizObjectType.Sale || objectType == CrmBizObjectType.SaleLog || objectType == CrmBizObjectType.WorkTrace || objectType == CrmBizObjectType.XchangeApply)))
                        {
                            return false;
                        }
                    }
                    return true;
                }

            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对那些没有业务对象，单纯的权限检查（如刷新提醒菜单）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <param name="right">要检查的权限</param>
        public void HasOperationRight(RightModuleOpType module, OperationRightType right)
        {
            try
            {
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    OperationRightType actual = this.GetOperationRight(module);

                    // All requested bits must be present in the cached value. Example: with right
                    // 6 and a cached value of 12, 6 & 12 = 4, which differs from 6, so the call
                    // throws; with a cached value of 14, 6 & 14 = 6 and it returns. Admins return
                    // at once.
                    if ((right & actual) != right)
                        throw new CrmRightException("对不起，您没有权限。");
                }
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 针对往来单位相关的权限，通过往来单位类型ID检查操作权限是否满足
        /// </summary>
        /// <param name="right">要检查的权限</param>
        /// <param name="interunitstyle">往来单位类型ID，非往来单位相关的检查请忽略</param>
        public void HasOperationRight(OperationRightType right, string interunitstyle)
        {
            try
            {
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    // Always checks the Interunit module, cached under a key that includes the
                    // style, e.g. "Interunit12"; an empty style uses the plain "Interunit" key,
                    // the same entry the other overload would use.
                    OperationRightType actual = this.GetOperationRight(RightModuleOpType.Interunit, interunitstyle);

                    if ((right & actual) != right)
                        throw new CrmRightException("对不起，您没有权限。");
                }
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从CRM对象类型入手，取权限对应的查看权限枚举项
        /// </summary>
        /// <param name="coobject"></param>
        /// <returns>权限类型</returns>
        private RightModuleViewType getViewRightType(CrmBizObjectType coobject)
        {
            RightModuleViewType module;
            // Maps a business object type to its view module; some names differ, such as Sale →
            // SalesTask and Interunit → InterUnit. Any type not listed throws a plain Exception,
            // which CanSeeRecord's handlers do not catch, so it reaches the caller as is.
            switch (coobject)
            {
                case CrmBizObjectType.Article: module = RightModuleViewType.Article; break;
                case CrmBizObjectType.Attendance: module = RightModuleViewType.Attendance; break;
                case CrmBizObjectType.Interunit: module = RightModuleViewType.InterUnit; break;
                case CrmBizObjectType.Supplier: module = RightModuleViewType.Supplier; break;
                case CrmBizObjectType.Service: module = RightModuleViewType.Service; break;
                case CrmBizObjectType.ProductService: module = RightModuleViewType.ProductService; break;
                case CrmBizObjectType.Product: module = RightModuleViewType.Product; break;
                case CrmBizObjectType.Competitor: module = RightModuleViewType.Competitor; break;
                case CrmBizObjectType.Note: module = RightModuleViewType.Note; break;
                case CrmBizObjectType.Contacter: module = RightModuleViewType.Contacter; break;
                case CrmBizObjectType.ContacterTemporary: module = RightModuleViewType.ContacterTemporary; break;
                case CrmBizObjectType.Sale: module = RightModuleViewType.SalesTask; break;
                case CrmBizObjectType.WorkTrace: module = RightModuleViewType.WorkTrace; break;
                case CrmBizObjectType.GatherContract: module = RightModuleViewType.GatherContract; break;
                case CrmBizObjectType.PaymentContract: module = RightModuleViewType.PaymentContract; break;
                case CrmBizObjectType.Employee: module = RightModuleViewType.Employee; break;
                case CrmBizObjectType.XchangeApply: module = RightModuleViewType.XchangeApply; break;
                default: throw new Exception("无效的CRM对象检查");
            }
            return module;
        }

        /// <summary>
        /// 判断指定的单据记录，对当前用户是否可见，该方法，目前只适用于以部门、往来单位为跨部门查看方式的功能（多则扩展之）
        /// </summary>
        /// <param name="coobject">单据类型</param>
        /// <param name="typeid">单据记录编号</param>
        /// <returns>True/False</returns>
        public bool CanSeeRecord(CrmBizObjectType coobject, string typeid)
        {
            try
            {
                // Admins see every record without a query. For others the view module is found
                // first, so an unsupported type throws before the database is touched; the DAL
                // then decides from the type, module, record ID, user type ID and department.
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    RightModuleViewType moduletype = getViewRightType(coobject);
                    return DAL.CanSeeRecord(coobject, moduletype, typeid,
                    this.CurrentUserInfo.TypeID,
                    this.CurrentUserInfo.DepartmentTypeId);
                }
                return true;
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 权限查询判断

        /// <summary>
        /// 当前用户功能某种查看权限是否不为0（说明：用于那些没有具体单据数据的功能）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>是否有权限</returns>
        public bool HasViewRight(RightModuleViewType module)
        {
            try
            {
                // Any nonzero view value counts as having the right, whatever its level.
                return (int)GetViewRight(module) != 0;
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 当前用户对指定单条数据是否有查看权限（说明：弹出框主要用于依赖于主窗口的子对象的弹出窗口口里）
        /// </summary>
        /// <returns>是否有权限</returns>
        public bool HasViewRight(CrmBizObjectType objectType, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                // Only Interunit and Supplier have their own operation module. Every other object
                // type is checked with the Interunit module, and only the canView, not the returned
                // rights, decides the result.
                RightModuleOpType moduleOp = RightModuleOpType.Interunit;
                switch (objectType)
                {
                    case CrmBizObjectType.Interunit:
                        moduleOp = RightModuleOpType.Interunit; break;
                    case CrmBizObjectType.Supplier:
                        moduleOp = RightModuleOpType.Supplier; break;
                    default: break;
                }

                int OpRight;
                int canView;
                string CreatorTypeID, handPerson;
                DAL.HasSingleRecordRight(this.CurrentUserInfo.TypeID, objectType, moduleOp, viewMoudle, objectid, out OpRight,out canView,out CreatorTypeID, out handPerson);

                return canView == 1;
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 当前用户功能某种特殊权限是否不受限（说明：用于那些没有具体单据数据的功能的特殊权限）
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>是否有权限</returns>
        public bool HasSpecialRight(RightModuleSpecialType module)
        {
            try
            {
                // Only NoLimit counts as true; every other special-right value gives false.
                return GetSpecialRight(module) == SpecialRightType.NoLimit;
            }
            catch (CrmRightException) { throw; }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        #endregion

        /// <summary>
        /// 取得当前用户所有模块的查看权限设置
        /// </summary> 
        /// <returns>权限类型</returns>
        public Hashtable GetAllModuleViewRights2()
        {
            var ht = new Hashtable();
            string[] all_modules = Enum.GetNames(typeof(RightModuleViewType));
            // The cache is used only when it holds as many entries as RightModuleViewType has
            // names; e.g. with 20 names and 20 cached entries no query runs, while with 19 the
            // whole set is read again from the database.
            if (this.CurrentUserInfo.Config.ViewRight.Count == all_modules.Length)
            {
                foreach (var dtr in this.CurrentUserInfo.Config.ViewRight)
                {
                    // Values become booleans keyed by module name: true for any nonzero view
                    // value.
                    ht.Add(dtr.Key.ToString(), (int)dtr.Value != 0);
                }
            }
            else
            {
                // One query fetches every module's value for the user; IsAdmin is not consulted,
                // so admins get their database values here. Names that do not parse as
                // RightModuleViewType are skipped, and modules missing from the result are absent
                // from the table.
                DataTable resultTable = DAL.SelectAllModuleRights(all_modules,this.CurrentUserInfo.TypeID);
                foreach (DataRow dr in resultTable.Rows)
                {
                    RightModuleViewType moduleType;
                    if (Enum.TryParse(dr["Name"].ToString(), out moduleType))
                    {
                        int flag = Convert.ToInt32(dr["Right"]);
                        // A repeated Name in the result would make Hashtable.Add throw
                        // ArgumentException out of this method. Only missing cache entries are
                        // added, so a module already cached keeps its cached value while the
                        // returned table shows the database value.
                        ht.Add(moduleType.ToString(), flag != 0);
                        if (!this.CurrentUserInfo.Config.ViewRight.ContainsKey(moduleType))
                            this.CurrentUserInfo.Config.ViewRight.TryAdd(moduleType, (ViewRightType)flag);
                    }
                } 
            }

            return ht;
        }

        /// <summary>
        /// 取得所有特殊权限设置
        /// </summary> 
        /// <returns>权限类型</returns>
        public Hashtable GetAllSpecialRights()
        {
            var ht = new Hashtable();
            string[] all_modules = Enum.GetNames(typeof(RightModuleSpecialType));
            // Same scheme as GetAllModuleViewRights2 for RightModuleSpecialType. The booleans here
            // mean nonzero, whereas HasSpecialRight tests for NoLimit.
            if (this.CurrentUserInfo.Config.SpecialRight.Count == all_modules.Length)
            {
                foreach (var dtr in this.CurrentUserInfo.Config.SpecialRight)
                {
                    ht.Add(dtr.Key.ToString(), (int)dtr.Value != 0);
                }
            }
            else
            { 
                // The same DAL method as for view rights, given the special-right names instead;
                // the result rows carry Name and Right columns in both cases.
                DataTable resultTable = DAL.SelectAllModuleRights(all_modules, this.CurrentUserInfo.TypeID);
                foreach (DataRow dr in resultTable.Rows)
                {
                    RightModuleSpecialType moduleType;
                    if (Enum.TryParse(dr["Name"].ToString(), out moduleType))
                    {
                        int flag = Convert.ToInt32(dr["Right"]);
                        ht.Add(moduleType.ToString(), flag != 0);
                        if (!this.CurrentUserInfo.Config.SpecialRight.ContainsKey(moduleType))
                            this.CurrentUserInfo.Config.SpecialRight.TryAdd(moduleType, (SpecialRightType)flag);
                    }
                } 
            }

            return ht;
        }

        #region 自定义报表
        /// <summary>
        /// 权限是否用于自定义报表
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="ValueID"></param>
        /// <returns></returns>
        public bool HasCustormReportRight(CrmBizObjectType objectType, int ValueID)
        {
            // Passed straight to the DAL with the current user's type ID; there is no admin
            // shortcut and no logging or wrapping of database errors here.
            return DAL.HasCustormReportRights(this.CurrentUserInfo.TypeID,objectType,ValueID);
        }

        #endregion

        #region 对象数据集合权限检查

        /// <summary>
        /// 批量数据是否具有删除权限
        /// 删除权限返回需要Option选项允许删除的ID集合，无权限则抛出异常
        /// </summary>
        /// <param name="objectType">CRM对象类型</param>
        /// <param name="preelectionIds">待进行权限检查的ID集合</param>
        /// <param name="cantRemoveNames">因权限问题无法删除的对象名称集合，可能只是部分对象没有权限，如果没有传空集合即可</param>
        /// <returns>可以删除的ID集合</returns>
        public List<string> GetHasRemoveRightObjects(CrmBizObjectType objectType, List<string> preelectionIds, out List<string> cantRemoveNames)
        {
            RightModuleOpType module;
            RightModuleViewType viewModule;
            // Only these twelve object types have a delete check, each mapped to its operation
            // module and view module. Any other type throws CrmRightException before the ID list
            // is looked at.
            switch (objectType)
            {
                case CrmBizObjectType.Employee: module = RightModuleOpType.Employee; viewModule = RightModuleViewType.Employee; break;
                case CrmBizObjectType.Interunit: module = RightModuleOpType.Interunit; viewModule = RightModuleViewType.InterUnit; break;
                case CrmBizObjectType.Product: module = RightModuleOpType.Product; viewModule = RightModuleViewType.Product; break;
                case CrmBizObjectType.Supplier: module = RightModuleOpType.Supplier; viewModule = RightModuleViewType.Supplier; break;
                case CrmBizObjectType.Contacter: module = RightModuleOpType.Contacter; viewModule = RightModuleViewType.Contacter; break;
                case CrmBizObjectType.ContacterTemporary: module = RightModuleOpType.ContacterTemporary; viewModule = RightModuleViewType.ContacterTemporary; break;
                case CrmBizObjectType.Service: module = RightModuleOpType.Service; viewModule = RightModuleViewType.Service; break;
                case CrmBizObjectType.ProductService: module = RightModuleOpType.ProductService; viewModule = RightModuleViewType.ProductService; break;
                case CrmBizObjectType.Competitor: module = RightModuleOpType.Competitor; viewModule = RightModuleViewType.Competitor; break;
                case CrmBizObjectType.Note: module = RightModuleOpType.Note; viewModule = RightModuleViewType.Note; break;
                case CrmBizObjectType.GatherContract: module = RightModuleOpType.GatherContract; viewModule = RightModuleViewType.GatherContract; break;
                case CrmBizObjectType.PaymentContract: module = RightModuleOpType.PaymentContract; viewModule = RightModuleViewType.PaymentContract; break;
                default: throw new CrmRightException("指定的类型不支持删除权限检查");
            }

            // The out list is created before either path, so it stays empty whenever a single ID
            // is checked, the list is empty, or the user is an admin.
            cantRemoveNames = new List<string>();
            //先检查单个这种默认多见情况
            if (preelectionIds.Count == 1)
            {
                // A single ID goes through the full single-record check, including the
                // handling-person rule, and the whole input list is returned or an exception
                // thrown. CheckSingleRecordDelRight wraps its own database errors, so this branch
                // needs no try block.
                if (this.CurrentUserInfo.IsAdmin || CheckSingleRecordDelRight(objectType, module, viewModule, preelectionIds[0]))
                {
                    return preelectionIds;
                }
                else
                {
                    throw new CrmRightException("您没有这条数据删除权限");
                }

            }
            else //多笔的时候才进行这种批量检查，单笔的时候效率低下
            {
                try
                {
                    // An empty list also reaches this branch and is returned as given; admins get
                    // the input back unchecked.
                    if (!this.CurrentUserInfo.IsAdmin && preelectionIds.Count > 0)
                    {
                        // The user's cached operation value for the module is handed to the DAL
                        // with the IDs. The DAL returns rows with Right, CreatorTypeID, TypeID and
                        // Name; an ID with no returned row ends up in neither okids nor
                        // cantRemoveNames.
                        OperationRightType commonRight = GetOperationRight(module);

                        DataTable existdt = DAL.SelectRightPreelectionObjects(this.CurrentUserInfo.TypeID, objectType,
                        module, commonRight, preelectionIds);

                        List<string> okids = new List<string>();
                        foreach (DataRow dr in existdt.Rows)
                        {
                            // Each row's own Right column is tested here, not the commonRight
                            // value passed to the query.
                            OperationRightType objRight = (OperationRightType)Convert.ToInt32(dr["Right"]);
                            string creatorTypeID = dr["CreatorTypeID"].ToString();
                            // Because && binds tighter than ||, this reads as Delete, or else
                            // Delete_Self together with the user being the creator. The batch path
                            // has no handPerson branch, so it can reject a record that the
                            // single-record check would accept.
                            if (((int)objRight & (int)RightOpString.Delete) == (int)RightOpString.Delete
                                || ((int)objRight & (int)RightOpString.Delete_Self) == (int)RightOpString.Delete_Self
                                   && creatorTypeID == this.CurrentUserInfo.TypeID)
                            {
                                okids.Add(dr["TypeID"].ToString());
                            }
                            else
                            {
                                cantRemoveNames.Add(dr["Name"].ToString());
                            }
                        }

                        // Partial permission returns the allowed subset and leaves the names of
                        // the rest in cantRemoveNames; only when nothing is allowed does it throw.
                        // Example: for 3 IDs with no allowed row the message shows the count 3.
                        if (okids.Count == 0)
                            throw new CrmRightException(
                                string.Format("对不起，您没有这{0}个{1}的删除权限。"
                                , preelectionIds.Count == 1 ? string.Empty : preelectionIds.Count.ToString()
                                , EnumNameConvert.GetNamedEnumItemDisplayName(objectType)));

                        return okids;
                    }
                    else
                    {
                        return preelectionIds;
                    }
                }
                catch (CrmRightException) { throw; }
                catch (CrmCustomException) { throw; }
                catch (System.Data.Common.DbException ex)
                {
                    this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                    throw new ProgramException(ex.Message);
                }
            }
        }

        /// <summary>
        /// 批量数据是否具有修改权限
        /// 修改权限返回需要Option选项允许修改的ID集合，无权限则抛出异常
        /// </summary>
        /// <param name="objectType">CRM对象类型</param>
        /// <param name="preelectionIds">待进行权限检查的ID集合</param>
        /// <param name="cantEditNames">因权限问题无法编辑的对象名称集合，可能只是部分对象没有权限，如果没有传空集合即可</param>
        /// <returns>可以修改的ID集合</returns>
        public List<string> GetHasEditRightObjects(CrmBizObjectType objectType, List<string> preelectionIds, out List<string> cantEditNames)
        {
            RightModuleOpType module;
            RightModuleViewType viewModule;
            // Mirrors GetHasRemoveRightObjects, with the same twelve supported types, Edit and
            // Edit_Self in place of the delete bits, and edit-specific messages.
            switch (objectType)
            {
                case CrmBizObjectType.Employee: module = RightModuleOpType.Employee; viewModule = RightModuleViewType.Employee; break;
                case CrmBizObjectType.Interunit: module = RightModuleOpType.Interunit; viewModule = RightModuleViewType.InterUnit; break;
                case CrmBizObjectType.Product: module = RightModuleOpType.Product; viewModule = RightModuleViewType.Product; break;
                case CrmBizObjectType.Supplier: module = RightModuleOpType.Supplier; viewModule = RightModuleViewType.Supplier; break;
                case CrmBizObjectType.Contacter: module = RightModuleOpType.Contacter; viewModule = RightModuleViewType.Contacter; break;
                case CrmBizObjectType.ContacterTemporary: module = RightModuleOpType.ContacterTemporary; viewModule = RightModuleViewType.ContacterTemporary; break;
                case CrmBizObjectType.Service: module = RightModuleOpType.Service; viewModule = RightModuleViewType.Service; break;
                case CrmBizObjectType.ProductService: module = RightModuleOpType.ProductService; viewModule = RightModuleViewType.ProductService; break;
                case CrmBizObjectType.Competitor: module = RightModuleOpType.Competitor; viewModule = RightModuleViewType.Competitor; break;
                case CrmBizObjectType.Note: module = RightModuleOpType.Note; viewModule = RightModuleViewType.Note; break;
                case CrmBizObjectType.GatherContract: module = RightModuleOpType.GatherContract; viewModule = RightModuleViewType.GatherContract; break;
                case CrmBizObjectType.PaymentContract: module = RightModuleOpType.PaymentContract; viewModule = RightModuleViewType.PaymentContract; break;
                default: throw new CrmRightException("指定的类型不支持修改权限检查");
            }

            cantEditNames = new List<string>();
            //先检查单个这种默认多见情况
            if (preelectionIds.Count == 1)
            {
                // Admins skip the per-record DAL check, as in the delete path.
                if (this.CurrentUserInfo.IsAdmin || CheckSingleRecordEditRight(objectType, module, viewModule, preelectionIds[0]))
                {
                    return preelectionIds;
                }
                throw new CrmRightException("您没有这条数据修改权限");
            }
            else //多笔的时候才进行这种批量检查，单笔的时候效率低下
            {
                try
                {
                    // As in the delete path, an empty list or an admin user returns the input
                    // unchanged, and cantEditNames stays empty.
                    if (!this.CurrentUserInfo.IsAdmin && preelectionIds.Count > 0)
                    {
                        OperationRightType commonRight = GetOperationRight(module);

                        DataTable existdt = DAL.SelectRightPreelectionObjects(this.CurrentUserInfo.TypeID, objectType,
                        module, commonRight, preelectionIds);

                        List<string> okids = new List<string>();
                        foreach (DataRow dr in existdt.Rows)
                        {
                            OperationRightType objRight = (OperationRightType)Convert.ToInt32(dr["Right"]);
                            string creatorTypeID = dr["CreatorTypeID"].ToString();
                            // Same precedence as the delete filter: Edit, or else Edit_Self
                            // together with the user being the creator. There is no
                            // handPerson branch.
                            if (((int)objRight & (int)RightOpString.Edit) == (int)RightOpString.Edit
                                || ((int)objRight & (int)RightOpString.Edit_Self) == (int)RightOpString.Edit_Self
                                   && creatorTypeID == this.CurrentUserInfo.TypeID)
                            {
                                okids.Add(dr["TypeID"].ToString());
                            }
                            else
                            {
                                cantEditNames.Add(dr["Name"].ToString());
                            }
                        }

                        if (okids.Count == 0)
                            throw new CrmRightException(
                                string.Format("对不起，您没有这{0}个{1}的修改权限。"
                                , preelectionIds.Count == 1 ? string.Empty : preelectionIds.Count.ToString()
                                , EnumNameConvert.GetNamedEnumItemDisplayName(objectType)));

                        // Only the editable IDs are returned; names of the rejected ones stay in
                        // cantEditNames for the caller to report.
                        return okids;
                    }
                    else
                    {
                        return preelectionIds;
                    }
                }
                catch (CrmRightException) { throw; }
                catch (CrmCustomException) { throw; }
                catch (System.Data.Common.DbException ex)
                {
                    this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                    throw new ProgramException(ex.Message);
                }
            }
        }

        #endregion

        #region 员工权限设置

        /// <summary>
        /// 取得所有机构层级的名称信息
        /// </summary>
        /// <returns>机构层级名称</returns>
        public List<ListItem> GetEmployeeStyles()
        {
            try
            {
                List<ListItem> l_employeeStyle = new List<ListItem>();
                // Each row becomes a ListItem with Name as text and ID as value, in the order the
                // DAL returns them.
                DataTable dt = DAL.SelectEmployeeStyles();
                foreach (DataRow dr in dt.Rows)
                {
                    l_employeeStyle.Add(new ListItem { Text = dr["Name"].ToString(), Value = dr["ID"].ToString() });
                }
                return l_employeeStyle;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取得职员关联的权限模板ID
        /// </summary>
        /// <param name="employeetypeid">职员编号</param>
        /// <returns>权限模板ID</returns>
        public int? GetEmployeeLimitTempletId(string employeetypeid)
        {
            // The nullable template ID from the DAL is returned unchanged; there is no logging or
            // wrapping of database errors here.
            return DAL.SelectEmployeeLimitTempletId(employeetypeid);
        }

        #endregion

        /// <summary>
        /// 检查改职员的权限是否存在
        /// </summary>
        /// <param name="employeeid"></param>
        /// <returns></returns>
        public bool HasSetRight(string employeeid)
        {
            // Direct pass-through to the DAL; database errors are not logged or wrapped here.
            return DAL.HasSetRight(employeeid);
        }

        /// <summary>
        /// 该员工是否有操作权限
        /// </summary>
        /// <param name="employeeId">员工ID</param>
        /// <returns>有则返回true，否则抛出异常</returns>
        public bool HasOperater(string employeeId)
        {
            try
            {
                // Never returns false: a non-operator causes a BusinessException with the
                // localized message, so callers can use this as a guard.
                if (!DAL.hasOperater(employeeId))
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR);

                return true;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 复制源员工权限给选中的员工
        /// </summary>
        /// <param name="sourceEmployee">源员工</param>
        /// <param name="targetEmployees">目标员工</param>
        public void CopyRight2User(string sourceEmployee, string[] targetEmployees)
        {
            try
            {
                // The whole copy is a single DAL call over all target employees; the target array
                // is passed on as given.
                DAL.CopyRight2Uer(sourceEmployee, targetEmployees);
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 复制来源员工的权限到保存的新组
        /// </summary>
        /// <param name="EmployeeTypeId"></param>
        /// <param name="GroupName"></param>
        /// <returns></returns>
        public int CopyRight2Group(string EmployeeTypeId, string GroupName)
        {
            try
            {
                UserGroupManagerDAL dal = new UserGroupManagerDAL();
                // The group name is checked against existing groups before the employee ID is
                // validated, so a duplicate name is reported even when the employee ID is empty.
                // Both checks throw BusinessException.
                if (dal.IsExist(GroupName))
                    throw new BusinessException(UILang.SystemManage.USERGROUP_ISEXIST);

                if (string.IsNullOrEmpty(EmployeeTypeId))
                    throw new BusinessException("职员参数无效");

                return DAL.CopyRight2Group(EmployeeTypeId, GroupName);


            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // This handler catches every exception type, so apart from CrmCustomException all
                // failures, not only database ones, are logged under the unknown-error text and
                // rethrown as ProgramException.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得公司栏目名称列表
        /// </summary>
        /// <returns>公司栏目名称列表</returns>
        public List<ListItem> GetCompanyPlatformColumnHeads()
        {
            try
            {
                // Column heads map Name to the text and TypeID to the value of each ListItem.
                List<ListItem> l_companyColumn = new List<ListItem>();
                DataTable dt = DAL.SelectCompanyPlatformColumnHeads();
                foreach (DataRow dr in dt.Rows)
                {
                    l_companyColumn.Add(new ListItem { Text = dr["Name"].ToString(), Value = dr["TypeID"].ToString() });
                }
                return l_companyColumn;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 取得公司栏目列表(BBS权限相关的)
        /// </summary>
        /// <param name="parenttypeid">父栏目类型ID</param>
        /// <returns>公司栏目列表</returns>
        public ListAndTotalCount<ListItem> GetCompanyPlatformColumns(string parenttypeid)
        {
            try
            {
                ListAndTotalCount<ListItem> companyColumns = new ListAndTotalCount<ListItem>();
                DataTable dt = DAL.SelectCompanyPlatformColumns(parenttypeid);
                foreach (DataRow dr in dt.Rows)
                {
                    companyColumns.List.Add(new ListItem { Value = dr["TypeID"].ToString(), Text = dr["Name"].ToString() });
                }
                // TotalCount is just the number of rows returned, since the whole result is loaded
                // at once without paging.
                companyColumns.TotalCount = companyColumns.List.Count;
                return companyColumns;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定栏目的BBS权限信息
        /// </summary>
        /// <param name="columnid">栏目类型ID</param>
        /// <returns>权限类型</returns>
        public BbsRightType GetBBSRight(string columnid)
        {
            try
            {
                if (this.CurrentUserInfo.IsAdmin)
                {
                    // Admins get a fixed union of the listed BBS flags for every column, and
                    // nothing is cached for them.
                    return BbsRightType.AllMe | BbsRightType.Read | BbsRightType.Print | BbsRightType.Export | BbsRightType.Share | BbsRightType.WriteBack | BbsRightType.Edit | BbsRightType.SetBest | BbsRightType.Top | BbsRightType.EditTopScope | BbsRightType.Remove | BbsRightType.DeleteReply | BbsRightType.Elect | BbsRightType.ViewFile | BbsRightType.OpenReport | BbsRightType.SingleRecordShareOp;
                }
                else
                {
                    // Non-admins are cached per column ID in Config.BbSRight;
                    // ModifyBBSRightSetting clears that cache for affected online users, so new
                    // grants are read again on their next call.
                    if (!CurrentUserInfo.Config.BbSRight.ContainsKey(columnid))
                        CurrentUserInfo.Config.BbSRight.TryAdd(columnid, (BbsRightType)DAL.SelectBBSRight(CurrentUserInfo.TypeID, columnid));
                    return CurrentUserInfo.Config.BbSRight[columnid];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改权限设置
        /// </summary>
        /// <param name="setting">权限设置项</param>
        public int? ModifyRightSetting(UserGroupRightConfigInfo setting)
        {
            int? newId;
            try
            {
                newId = setting.ID;
                // A setting without an ID has no group yet: a blank, non-default, non-template
                // group tied to the employee is created first and its ID written back, so
                // UpdateRightSetting receives a setting with an ID.
                if (!newId.HasValue)
                {
                    UserGroupManager userGroupManager = new UserGroupManager(this.CurrentUserInfo);
                    UserGroupInfo newGroup = new UserGroupInfo()
                    {
                        Name = string.Empty,
                        IsDefault = false,
                        IsTemplet = false,
                        EmployeeTypeID = setting.EmployeeTypeID,
                        CanViewEmployeeStyleIDs = new List<int>()
                    };
                    setting.ID = userGroupManager.CreateGroup(newGroup);
                }
                DataTable dtb = DAL.UpdateRightSetting(setting);
                // The DAL returns the affected users, and each is removed from the online user
                // manager by UserTypeID. ModifyBBSRightSetting instead keeps users online and only
                // clears their BBS cache.
                foreach (DataRow dr in dtb.Rows)
                {
                    OnlineUserManager.Instance.Remove(dr["UserTypeID"].ToString());
                }
                // A log entry is written only when the setting belongs to an employee; its text
                // joins the current time and the employee's name, fetched by one more query.
                if (!string.IsNullOrEmpty(setting.EmployeeTypeID))
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Check, CrmBizObjectType.Employee, (DateTime.Now + "对" + DAL.SelectEmployeeName(setting.EmployeeTypeID) + "进行了权限授权。"));
                newId = setting.ID;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            // On success this is the setting's ID, either newly created or as passed in; failures
            // leave the method by exception.
            return newId;
        }

        /// <summary>
        /// 修改BBS权限设置
        /// </summary>
        /// <param name="settingXML">权限设置项</param>
        /// <param name="employeeXML">职员</param>
        public void ModifyBBSRightSetting(string settingXML, string employeeXML)
        {
            try
            {
                // The two XML strings go to the DAL unparsed; it returns the users whose BBS
                // rights changed.
                DataTable dt = DAL.UpdateBBSRightSetting(settingXML, employeeXML);
                foreach (DataRow dr in dt.Rows)
                {
                    // The lookup uses LoginStyle.PCClient because, as the note at the end of the line
                    // says, a Web lookup does not find users logged in from the CS client. Users
                    // not found keep their BBS cache.
                    LoginUserInfo onlineUser = OnlineUserManager.Instance.GetUserByTypeID(dr["UserTypeID"].ToString(), LoginStyle.PCClient);// LoginStyle.Web取不到CS端登录的用户
                    if (onlineUser != null)
                        onlineUser.Config.BbSRight.Clear();
                }
                // One log entry is written per call, not per affected user.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Update, CrmBizObjectType.BBS, "栏目授权");
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取不同人员类型对应栏目的BBS权限
        /// </summary>
        /// <param name="columnid">栏目类型ID</param>
        /// <param name="rightindex">BBS的权限索引，传空则进行所有权限检查</param>
        /// <param name="keywords">人员名称检索关键字</param>
        /// <returns>用户组</returns>
        public ListAndTotalCount<UserGroupOfBBSRightSettingInfo> GetUserGroupOfBBSRightSettings(string columnid, int? rightindex, string keywords)
        {
            try
            {
                ListAndTotalCount<UserGroupOfBBSRightSettingInfo> userGroupOfBBSRightSettings = new ListAndTotalCount<UserGroupOfBBSRightSettingInfo>();
                // Filtering by column, right index and keyword is left to the DAL; TotalCount
                // again equals the number of rows loaded.
                DataTable dt = DAL.SelectUserGroupOfBBSRightSettings(columnid, rightindex, keywords);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a settings object that reads its own columns from the row.
                    userGroupOfBBSRightSettings.List.Add(new UserGroupOfBBSRightSettingInfo(dr));
                }
                userGroupOfBBSRightSettings.TotalCount = userGroupOfBBSRightSettings.List.Count;
                return userGroupOfBBSRightSettings;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定职员类型对应栏目的BBS权限
        /// </summary>
        /// <param name="columnid">栏目类型ID</param>
        /// <param name="rightindex">BBS的权限索引，传空则进行所有权限检查</param>
        /// <param name="deptid">部门类型ID</param>
        /// <param name="keywords">人员名称检索关键字</param>
        /// <returns>职员</returns>
        public ListAndTotalCount<EmployeeOfBBSRightSettingInfo> GetEmployeeOfBBSRightSettings(string columnid, int? rightindex, string deptid, string keywords)
        {
            try
            {
                ListAndTotalCount<EmployeeOfBBSRightSettingInfo> employeeOfBBSRightSettings = new ListAndTotalCount<EmployeeOfBBSRightSettingInfo>();
                // Same as the user-group listing, with a department filter also handed to the DAL.
                DataTable dt = DAL.SelectEmployeeOfBBSRightSettings(columnid, rightindex, deptid, keywords);
                foreach (DataRow dr in dt.Rows)
                {
                    employeeOfBBSRightSettings.List.Add(new EmployeeOfBBSRightSettingInfo(dr));
                }
                employeeOfBBSRightSettings.TotalCount = employeeOfBBSRightSettings.List.Count;
                return employeeOfBBSRightSettings;
            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 额外的单条BBS记录是否有该权限检查 
        /// </summary>
        /// <param name="riIndex">权限索引</param>
        /// <param name="creatorTypeId">创建人ID</param>
        /// <param name="columnTypeId">栏目ID</param>
        /// <param name="bbsLimitStr">1权限相关的字符</param>
        /// <returns>是（true）则有该权限</returns>
        public bool HasSingleBBSDataRight(BbsRightIndex riIndex, string creatorTypeId, string columnTypeId, string bbsLimitStr)
        {
            try
            {
                // Three shortcuts come before the per-action rules: admin, column master (one
                // database query), and the AllMe character of the limit string; each returns true
                // for every action, even ones the switch does not list.
                if (this.CurrentUserInfo.IsAdmin)//超级管理员
                    return true;

                if (DAL.IsBBsColumnMaster(columnTypeId, CurrentUserInfo.TypeID))//目标栏目管理员（不区分具体权限和是否栏目管理员，目标栏目管理员可以对数据做任意操作）
                    return true;

                // From here on bbsLimitStr must be long enough to index every right tested, or
                // hasBBSRightByLimitString throws.
                if (hasBBSRightByLimitString(BbsRightIndex.AllMe, bbsLimitStr))//所有
                    return true;

                // Apart from Browse and ViewFile, each action also requires Browse. Some actions
                // are satisfied by other rights: Print by EditStick or by own-record Edit, and
                // Delete by EditStick or own-record Edit. EditTopScope, EditStick and Elect
                // are granted to the creator without their own bit. Any index not listed returns
                // false.
                switch (riIndex)
                {
                    // Example: with Browse and EditStick set but Printf unset, printing is allowed
                    // no matter who created the record.
                    case BbsRightIndex.Printf://打印
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr) &&
                            (hasBBSRightByLimitString(BbsRightIndex.Printf, bbsLimitStr)
                          || hasBBSRightByLimitString(BbsRightIndex.EditStick, bbsLimitStr) || (hasBBSRightByLimitString(BbsRightIndex.Edit, bbsLimitStr) && CurrentUserInfo.TypeID == creatorTypeId));

                    case BbsRightIndex.CreatVote://发起投票
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr) &&
                            (hasBBSRightByLimitString(BbsRightIndex.CreatVote, bbsLimitStr));

                    case BbsRightIndex.Exports://导出
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && (hasBBSRightByLimitString(BbsRightIndex.Exports, bbsLimitStr));

                    case BbsRightIndex.EditTopScope://修改置顶天数
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && (hasBBSRightByLimitString(BbsRightIndex.EditTopScope, bbsLimitStr) || CurrentUserInfo.TypeID == creatorTypeId);

                    case BbsRightIndex.EditStick://编辑置顶
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && (hasBBSRightByLimitString(BbsRightIndex.EditStick, bbsLimitStr) || CurrentUserInfo.TypeID == creatorTypeId);

                    case BbsRightIndex.Browse://查看
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr);

                    case BbsRightIndex.Share://分享
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && hasBBSRightByLimitString(BbsRightIndex.Share, bbsLimitStr);

                    case BbsRightIndex.EditShare://编辑分享记录
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && hasBBSRightByLimitString(BbsRightIndex.EditShare, bbsLimitStr);

                    case BbsRightIndex.Edit://编辑
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && hasBBSRightByLimitString(BbsRightIndex.Edit, bbsLimitStr);

                    // Example: with Browse and Edit set but Delete and EditStick unset, the
                    // creator may delete the record while any other user may not.
                    case BbsRightIndex.Delete://删除
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                            && (hasBBSRightByLimitString(BbsRightIndex.Delete, bbsLimitStr)
                            || (hasBBSRightByLimitString(BbsRightIndex.Edit, bbsLimitStr) && CurrentUserInfo.TypeID == creatorTypeId)
                            || hasBBSRightByLimitString(BbsRightIndex.EditStick, bbsLimitStr));

                    case BbsRightIndex.Elect://加精
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && (hasBBSRightByLimitString(BbsRightIndex.Elect, bbsLimitStr) || CurrentUserInfo.TypeID == creatorTypeId);

                    case BbsRightIndex.Reply://回复
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                && hasBBSRightByLimitString(BbsRightIndex.Reply, bbsLimitStr);

                    case BbsRightIndex.DeleteReply://删除回复
                        return hasBBSRightByLimitString(BbsRightIndex.Browse, bbsLimitStr)
                                    && hasBBSRightByLimitString(BbsRightIndex.DeleteReply, bbsLimitStr);

                    // Downloading files is the one action that does not need Browse: the creator,
                    // or anyone holding ViewFile, may download.
                    case BbsRightIndex.ViewFile://下载文件
                        return CurrentUserInfo.TypeID == creatorTypeId ||
                            hasBBSRightByLimitString(BbsRightIndex.ViewFile, bbsLimitStr);

                    // Indexes without a case are refused unless one of the shortcuts above already
                    // granted them.
                    default: return false;
                }

            }
            catch (CrmCustomException) { throw; }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 有该权限返回True,否则返回False
        /// </summary>
        /// <param name="riIndex">权限索引</param>
        /// <param name="bbsLimitStr">权限字符串</param>
        /// <returns></returns>
        private bool hasBBSRightByLimitString(BbsRightIndex riIndex, string bbsLimitStr)
        {
            // The limit string holds one character per right at the position given by the
            // BbsRightIndex value, and only "1" counts as granted; e.g. an index with value 3
            // reads the fourth character. A string too short for the index makes Substring throw
            // ArgumentOutOfRangeException, and a null string throws NullReferenceException;
            // neither is caught by the caller's handlers.
            return bbsLimitStr.Substring((int)riIndex, 1) == "1";
        }

        /// <summary>
        /// 该对象是否已经共享过
        /// </summary>
        /// <param name="biztype">对象类型</param>
        /// <param name="biztypeid">对象ID</param>
        /// <param name="employeeid">员工ID</param>
        /// <returns></returns>
        public bool ObjectIsShare(CrmBizObjectType biztype, string biztypeid, string employeeid)
        {
            // The employee is whatever the caller passes, not necessarily the current user;
            // database errors are not wrapped here.
            return DAL.ObjectIsShare(biztype, biztypeid, employeeid);
        }

        /// <summary>
        /// 检查当前登录用户是否能跨部门操作
        /// </summary>
        /// <param name="employeeid">所属员工id</param>
        /// <param name="opType">操作权限类型</param>
        /// <returns></returns>
        public bool HasInterunitOperation(string employeeid, OperationRightType opType)
        {
            // Passed straight to the DAL with the caller's employee ID and operation type; there
            // is no admin shortcut and no exception wrapping here.
            return DAL.HasInterunitOperation(employeeid, opType);
        }
    }
}
