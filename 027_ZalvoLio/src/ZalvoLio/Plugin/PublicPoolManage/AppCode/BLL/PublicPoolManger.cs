/*
 * Business logic for the public customer pool: each public method forwards one request to a
 * PublicPoolManagerDAL instance, then turns any DataTable or DataRow it gets back into model
 * objects, lists of IDs or a yes/no answer. Operations that move customers, allocate records or
 * assign members pass the logged-in user's TypeID as the acting user, while queries mostly pass
 * caller values through unchanged. GetMaxUseInfo and GetPublicSetting make several reads and join
 * the results into one object. Almost every method wraps its work in the same error policy:
 * CrmCustomException passes through untouched, and any other exception is logged and replaced by a
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.DAL;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL
{
    /// <summary>
    /// 公海管理BLL层
    /// </summary>
    public class PublicPoolManger : CrmBllBase
    {
        #region 成员变量

        /// <summary>
        /// 公海管理DAL层
        /// </summary>
        private PublicPoolManagerDAL DAL = null;

        #endregion

        #region 类初始化
         /// <summary>
        /// 类初始化
        /// </summary>
        /// <param name="m_LoginUserInfo">登录人信息</param>
        public PublicPoolManger(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // The DAL object is created once per BLL instance and is the only state the methods
            // share, so every call made through one instance goes to this same data-access object.
            DAL = new PublicPoolManagerDAL();
        }
        #endregion

        #region 获取档案分界统计列表
        /// <summary>
        /// 获取档案分界统计列表
        /// </summary>
        /// <returns>档案分界统计列表</returns>
        public List<StyleCountInfo> GetStyleTotalList()
        {
            // This try/catch shape repeats in almost every method below. Exceptions the CRM layer
            // already understands go through as they are, and anything else is logged once here
            // and converted, so callers only have to handle the two known exception families.
            try
            {
                // The list is created before the query runs, so the method returns an empty list,
                // never null, when the DAL gives back a null table or no rows.
                List<StyleCountInfo> infoList = new List<StyleCountInfo>();
                // Each row becomes one StyleCountInfo through its DataRow constructor, so the
                // columns that constructor reads must be in the result of SelectStyleTotal.
                DataTable dt = DAL.SelectStyleTotal();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        infoList.Add(new StyleCountInfo(dr));
                    }
                }
                return infoList;
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows the same exception object with its original stack trace;
                // writing "throw ex" here would reset the trace to this line.
                throw;
            }
            catch (Exception ex)
            {
                // The log entry joins the UNKNOWN_ERROR resource text and the full exception text,
                // stack trace included, with a CR/LF between them.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only ex.Message is carried forward to the caller, so the full exception details
                // are kept only in the log entry written on the line above.
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取档案分界可领取档案
        /// <summary>
        /// 获取档案分界可领取档案
        /// </summary>
        /// <returns>true:可领取，false:不可领取</returns>
        public bool AllowReceive(int productDays, string interunitTypeID)
        {
            try
            {
                // Whether the record can be received is decided entirely by the DAL; productDays
                // and interunitTypeID are passed on unchanged, with no range or null check here.
                return DAL.AllowReceive(productDays, interunitTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 客户移入公海
        /// <summary>
        /// 客户移入公海
        /// </summary>
        /// <param name="typeIDs">客户标识集合</param>
        public void MoveToPool(params string[] typeIDs)
        {
            try
            {
                // Because typeIDs is a params array, calling MoveToPool() with no arguments passes
                // an empty array rather than null; the current user's TypeID goes along as the
                // operator of the move.
                DAL.MoveToPool(CurrentUserInfo.TypeID, typeIDs);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取档案分界树中档案分界
        /// <summary>
        /// 获取档案分界树中档案分界
        /// </summary>
        /// <param name="typeInfo">业务对象信息</param>
        /// <param name="styleUse">档案分界使用范围</param>
        /// <returns>档案分界树</returns>
        public DataTable GetInterunitStyle(TreeTypeInfo typeInfo, InterunitStyleUse styleUse)
        {
            try
            {
                // The current user's TypeID is put between the tree type and the usage scope, so
                // the tree the caller gets depends on who is logged in as well as on styleUse.
                return DAL.SelectInterunitStyle(typeInfo, CurrentUserInfo.TypeID, styleUse);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 是否在可分配档案中
        /// <summary>
        /// 是否在可分配档案中
        /// </summary>
        /// <param name="interunitTypeID">档案分界类型标识</param>
        /// <returns></returns>
        public bool IsExistsInterunit(string interunitTypeID)
        {
            try
            {
                // The answer depends only on row count: any row at all gives true, and a null
                // table or a table with zero rows gives false. The column contents are never read.
                DataTable dt = DAL.IsExistsInterunit(interunitTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 是否在员工的可分配档案
        /// <summary>
        /// 是否在可分配档案中
        /// </summary>
        /// <param name="interunitTypeID">档案分界类型标识</param>
        /// <param name="employeeTypeID">员工类型标识</param>
        /// <returns></returns>
        public bool IsExistsInterunit(string interunitTypeID, string employeeTypeID)
        {
            try
            {
                // This works the same way as the one-argument overload, but the DAL query also
                // receives employeeTypeID, so an empty result for that employee means false even
                // if the record exists for others.
                DataTable dt = DAL.IsExistsInterunit(interunitTypeID, employeeTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 领取档案分界
        /// <summary>
        /// 领取档案分界
        /// </summary>
        /// <param name="interunitList">领取档案分界列表</param>
        /// <param name="employeeList">领取至隶属人员</param>
        /// <param name="operationType">操作类型</param>
        /// <param name="NeedChangeInterunitManager">是否需要修改档案负责人</param>
        public void AllocationInterunit(List<string> interunitList, List<string> employeeList, OperationType operationType, bool NeedChangeInterunitManager)
        {
            try
            {
                // The current user's TypeID goes first as the acting user. Both lists, the
                // operation type and the manager-change flag are forwarded as they are, with no
                // check here for empty lists or duplicate IDs.
                DAL.AllocationInterunit(CurrentUserInfo.TypeID, interunitList, employeeList, operationType, NeedChangeInterunitManager);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取员工的最大可领取数
        /// <summary>
        /// 获取员工的最大可领取数
        /// </summary>
        /// <param name="employeeTypeID">员工类型标识</param>
        /// <param name="styleTypeID">档案分界类型标识</param>
        /// <returns>最大可领取数</returns>
        public int GetEmployeeMaxUse(string employeeTypeID, string styleTypeID)
        {
            try
            {
                // The count comes straight from the DAL, so whatever that call returns when no
                // limit is set is what the caller sees.
                return DAL.SelectEmployeeMaxUse(employeeTypeID, styleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取已设置最大可领取数档案分界中已经达到可领取上限的员工
        /// <summary>
        /// 获取已设置最大可领取数档案分界中已经达到可领取上限的员工
        /// </summary>
        /// <param name="styleTypeID">档案分界类型标识</param>
        /// <returns>已经达到可领取上限的员工列表</returns>
        public List<string> GetMaxUseEmployee(string styleTypeID)
        {
            try
            {
                List<string> infoList = new List<string>();
                // This string overload returns only employee IDs. The int overload of the same
                // name further down returns full UserInfo objects for one setting ID.
                DataTable dt = DAL.SelectMaxUseEmployee(styleTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only the EmployeeTypeID column is read. A DBNull value there becomes an
                        // empty string through ToString, so a null ID shows up as "" in the list
                        // rather than being skipped.
                        infoList.Add(dr["EmployeeTypeID"].ToString());
                    }
                }
                return infoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取档案分界的根目录
        /// <summary>
        /// 获取档案分界的根目录
        /// </summary>
        /// <param name="styleTypeID">档案分界类型标识</param>
        /// <returns>根目录标识</returns>
        public string GetStyleParent(string styleTypeID)
        {
            try
            {
                // The root ID is returned exactly as the DAL gives it, so a missing parent comes
                // back as whatever SelectStyleParent returns for that case.
                return DAL.SelectStyleParent(styleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取员工可领取档案分界列表
        /// <summary>
        /// 获取员工可领取档案分界列表
        /// </summary>
        /// <param name="employeeTypeID">员工类型标识</param>
        /// <param name="styleTypeID">档案分界类型标识</param>
        ///  <returns>档案分界标识列表</returns>
        public List<string> GetStyleList(string employeeTypeID, string styleTypeID)
        {
            try
            {
                // The query runs before the list is created, but the result is the same as in the
                // other list methods: an empty list for a null or empty table.
                DataTable dt = DAL.SelectStyleList(employeeTypeID, styleTypeID);
                List<string> infoList = new List<string>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each entry is the TypeID column of one row, converted with ToString, so
                        // DBNull values become empty strings. The row order is the order of the
                        // DAL result.
                        infoList.Add(dr["TypeID"].ToString());
                    }
                }
                return infoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 获取设置数据列表
        /// <summary>
        /// 获取设置数据列表
        /// </summary>
        /// <param name="employeeTypeId">员工类型标识</param>
        /// <param name="isManager">是否管理者</param>
        /// <returns>设置数据列表</returns>
        public List<PublicSetting> GetSettingList(string employeeTypeId, bool isManager)
        {
            try
            {
                // isManager is forwarded so the DAL can pick which settings to return. This method
                // only maps each returned row to a PublicSetting.
                DataTable dt = DAL.SelectSettingList(employeeTypeId, isManager);
                List<PublicSetting> list = new List<PublicSetting>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new PublicSetting(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除最大可领取数设置
        /// <summary>
        /// 删除最大可领取数设置
        /// </summary>
        /// <param name="ids">设置标识集合</param>
        public void RemoveMaxUseSetting(params int[] ids)
        {
            try
            {
                // Through params, a call with no arguments passes an empty array of setting IDs to
                // the delete.
                DAL.DeleteMaxUseSetting(ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改最大可领取数设置
        /// <summary>
        /// 修改最大可领取数设置
        /// </summary>
        /// <param name="info">最大可领取数设置信息</param>
        /// <param name="employeeXML">隶属人员XML列表</param>
        public void EditMaxUseSetting(MaxUseInfo info, string employeeXML)
        {
            try
            {
                // employeeXML is passed on as a raw string. It is not parsed or checked here, so
                // any format error shows up only when the DAL uses it.
                DAL.UpdateMaxUseSetting(info, employeeXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 添加最大可领取数设置
        /// <summary>
        /// 添加最大可领取数设置
        /// </summary>
        /// <param name="info">最大可领取数设置信息</param>
        /// <param name="employeeXML">隶属人员XML列表</param>
        public void AddMaxUseSetting(MaxUseInfo info, string employeeXML)
        {
            try
            {
                // The insert takes the same two inputs as EditMaxUseSetting: the setting object
                // and the member XML, both forwarded without checks.
                DAL.InsertMaxUseSetting(info, employeeXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获取最大可领取数隶属员工
        /// <summary>
        /// 获取最大可领取数隶属员工
        /// </summary>
        /// <param name="settingID">设置标识</param>
        /// <returns>隶属员工列表</returns>
        public List<UserInfo> GetMaxUseEmployee(int settingID)
        {
            try
            {
                // The int overload of SelectMaxUseEmployee is used here, keyed by setting ID. Each
                // row becomes a full UserInfo rather than just an ID string.
                DataTable dt = DAL.SelectMaxUseEmployee(settingID);
                List<UserInfo> infoList = new List<UserInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        infoList.Add(new UserInfo(dr));
                    }
                }
                return infoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获取最大可领取数列表
        /// <summary>
        /// 获取最大可领取数列表
        /// </summary>
        /// <param name="styleTypeID">档案分界类型标识</param>
        /// <returns>最大可领取数列表</returns>
        public List<MaxUseInfo> GetMaxUseList(string styleTypeID)
        {
            try
            {
                // The string overload of SelectMaxUseSetting returns a table of all limit settings
                // for one style. GetMaxUseInfo uses the int overload, which returns a single row.
                DataTable dt = DAL.SelectMaxUseSetting(styleTypeID);
                List<MaxUseInfo> infoList = new List<MaxUseInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        infoList.Add(new MaxUseInfo(dr));
                    }
                }
                return infoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获取最大可领取数详情
        /// <summary>
        /// 获取最大可领取数详情
        /// </summary>
        /// <param name="id">最大可领取数标识</param>
        /// <returns>最大可领取数详情</returns>
        public MaxUseInfo GetMaxUseInfo(int id)
        {
            try
            {
                // A null row means no setting has that ID, and the method then returns null
                // instead of throwing.
                DataRow dr = DAL.SelectMaxUseSetting(id);
                if (dr != null)
                {
                    // A second query fills EmployeeList. The nested GetMaxUseEmployee call has its
                    // own handlers, so any failure there is already logged and converted before it
                    // reaches the catch blocks of this method.
                    return new MaxUseInfo(dr) { EmployeeList = GetMaxUseEmployee(id) };
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获取公海设置参数
        /// <summary>
        /// 获取公海设置参数
        /// </summary>
        /// <param name="styleTypeID">档案分界标识</param>
        /// <returns>公海设置参数</returns>
        public PublicSetting GetPublicSetting(string styleTypeID)
        {
            try
            {
                DataRow dr = DAL.SelectPublicSetting(styleTypeID);
                if (dr != null)
                {
                    // Three reads go into one result: the setting row itself, then the ordinary
                    // members through SelectUsers(styleTypeID, false), then the managers through
                    // SelectUsers(styleTypeID, true).
                    return new PublicSetting(dr) { UserList = GetUserList(styleTypeID), ManagerList = GetManagerList(styleTypeID) };
                }
                // If no setting row exists for the style, null is returned and the two member
                // queries are not run.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 撤消档案分界
        /// <summary>
        /// 撤消档案分界
        /// </summary>
        /// <param name="creatorTypeID">创建人标识</param>
        /// <param name="interunitTypeID">档案分界标识</param>
        public void RemoveAllocationInterunit(string creatorTypeID, string interunitTypeID)
        {
            try
            {
                // Unlike the allocation call, this takes creatorTypeID from the caller rather than
                // from the logged-in user, so the caller chooses whose allocation is removed.
                DAL.DeleteAllocationInterunit(creatorTypeID, interunitTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        
        }
                 /// <summary>
        /// 档案分界调整
        /// </summary>
        /// <param name="oldStyle"></param>
        /// <param name="newStyle"></param>
        public void StyleMove(string oldStyle, string newStyle)
        {
            // This method calls the DAL directly with no try/catch, so every exception reaches the
            // caller as it was thrown, without being logged or wrapped.
            this.DAL.StyleMove(oldStyle, newStyle);
        }

        /// <summary>
        /// 例外客户变成领取到公海
        /// </summary>
        /// <param name="InterunitTypeId"></param>
        /// <param name="Style"></param>
        public void StyleChange(string InterunitTypeId, string Style)
        {

        }

        #endregion

        #region 获取已圈分界数
        /// <summary>
        /// 获取已圈分界数
        /// </summary>
        /// <param name="employeeTypeID">员工类型标识</param>
        /// <returns></returns>
        public int GetAllocationInterunit(string employeeTypeID)
        {
            try
            {
                // The number returned is whatever SelectAllocationInterunit counts for the given
                // employee. The current user is not involved.
                return DAL.SelectAllocationInterunit(employeeTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除隶属员工
        /// <summary>
        /// 删除隶属员工
        /// </summary>
        /// <param name="styleTypeID"></param>
        public void RemovePoolUser(string styleTypeID)
        {
            try
            {
                // All member links for the style are removed in one call. SaveEmployee uses the
                // same call as its first step.
                DAL.DeletePoolUser(styleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }      
        }

        #region 保存参数设置
        /// <summary>
        /// 保存参数设置
        /// </summary>
        /// <param name="model"></param>
        public void SaveParameterSetting(PublicSetting model)
        {
            try
            {
                // The whole PublicSetting model is handed to DAL.Update. Which fields are written
                // is decided there, not here.
                DAL.Update(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }     
        }

        #endregion

        /// <summary>
        /// 保存成员关系
        /// </summary>
        /// <param name="employeelist"></param>
        /// <param name="styleTypeID"></param>
        public void SaveEmployee(List<UserInfo> employeelist, string styleTypeID)
        {
            try
            {
                // The existing members of the style are cleared first, so the next line writes the
                // new list onto an empty set. Together the two calls act as a full replacement of
                // the membership for styleTypeID. Swapping their order would delete the list that
                // had just been saved.
                DAL.DeletePoolUser(styleTypeID);
                // An empty employeelist leaves the style with no members at all, because the
                // delete above has already run.
                DAL.SetEmployee(employeelist, styleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            } 

        }

        /// <summary>
        /// 获取管理者成员
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public List<UserInfo> GetManagerList(string styleTypeID)
        {
            try
            {
                List<UserInfo> userList = new List<UserInfo>();
                // The boolean argument picks the member kind: true gives managers, and GetUserList
                // passes false for ordinary members. The table's rows are looped over directly.
                DataTable dtUser = DAL.SelectUsers(styleTypeID, true);
                foreach (DataRow dr in dtUser.Rows)
                {
                    userList.Add(new UserInfo(dr));
                }
                return userList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }  
        }

        /// <summary>
        /// 获取普通成员
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public List<UserInfo> GetUserList(string styleTypeID)
        {
            try
            {
                List<UserInfo> userList = new List<UserInfo>();
                // This is the same query as GetManagerList but with the flag false, so the two
                // lists together cover both kinds of member that GetPublicSetting attaches.
                DataTable dtUser = DAL.SelectUsers(styleTypeID,false);
                foreach (DataRow dr in dtUser.Rows)
                {
                    userList.Add(new UserInfo(dr));
                }
                return userList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }  
        }

        #endregion

        #region 获取日志列表

        public ListAndTotalCount<LogModel> GetLogList(LogFilter filter)
        {
            try
            {
                // The same filter object carries the search and paging criteria into the DAL and
                // is read again afterwards for the total count.
                DataTable dt = this.DAL.SelectLogList(filter);
                ListAndTotalCount<LogModel> list = new ListAndTotalCount<LogModel>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.List.Add(new LogModel(dr));
                    }
                }

                // TotalCount is copied from the filter only after SelectLogList has run, so it
                // holds whatever value the filter has after the query, not the number of rows in
                // this page.
                list.TotalCount = filter.TotalCount;
                return list;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 查询档案分界
        /// <summary>
        /// 档案分界列表
        /// </summary>
        /// <param name="filter">档案分界查询条件</param>
        /// <param name="interunitRange">档案分界范围</param>
        /// <param name="styleTypeID">档案分界根标识</param>
        /// <param name="noSchedule">不被日程引用</param>
        /// <param name="noChange">不被动态引用</param>
        /// <returns>档案分界列表</returns>
        public ListAndTotalCount<InterunitModel> GetInterunitList(InterunitSearchFilter filter, InterunitRangeType? interunitRange, string styleTypeID, int? noSchedule, int? noChange, string LastBackEmployee, string InterunitManager, DateTime? LastBackStartDate, DateTime? LastBackEndDate)
        {
            try
            {
                // The current user's TypeID is added as the fourth argument, so results can depend
                // on who is asking. The nullable filters and the last-return arguments are
                // forwarded even when they are null.
                DataTable dt = DAL.SelectInterunitList(filter, interunitRange, styleTypeID, CurrentUserInfo.TypeID, noSchedule, noChange, LastBackEmployee, InterunitManager, LastBackStartDate, LastBackEndDate);

                ListAndTotalCount<InterunitModel> result = new ListAndTotalCount<InterunitModel>();
                // As in GetLogList, the total is read from the filter after the query, so it can
                // differ from the number of rows added below, for example when results are paged.
                result.TotalCount = filter.TotalCount;
                // The list is created here, so the result never has a null List even when the
                // table has no rows.
                result.List = new List<InterunitModel>();

                // Only dt.Rows.Count is checked here, not a null table, unlike the other list
                // methods.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.List.Add(new InterunitModel(dr));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 是否档案分界人员
        /// <summary>
        /// 是否档案分界人员
        /// </summary>
        /// <param name="employeeTypeId">人员标识</param>
        /// <returns>是否档案分界人员</returns>
        public bool IsUser(string employeeTypeId, string styleTypeID)
        {
            try
            {
                // A null, empty or whitespace-only style ID picks the DAL overload without a
                // style, which checks membership in general. Any other value checks membership in
                // that one style.
                if (string.IsNullOrWhiteSpace(styleTypeID))
                {
                    // The false flag asks about ordinary members. IsManager calls the same DAL
                    // method with true.
                    return DAL.EmployeeIsManager(employeeTypeId, false);
                }
                return DAL.EmployeeIsManager(employeeTypeId, styleTypeID, false);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 是否档案分界管理者
        /// <summary>
        /// 是否档案分界管理者
        /// </summary>
        /// <param name="employeeTypeId">人员标识</param>
        /// <returns>是否档案分界管理者</returns>
        public bool IsManager(string employeeTypeId, string styleTypeID)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(styleTypeID))
                {
                    // The true flag turns the same membership query into a manager check. Like
                    // IsUser, the style is ignored when styleTypeID is blank.
                    return DAL.EmployeeIsManager(employeeTypeId, true);
                }
                return DAL.EmployeeIsManager(employeeTypeId, styleTypeID, true);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 客户移回回收站
        /// <summary>
        /// 客户移入回收站
        /// </summary>
        /// <param name="typeIDs">客户标识集合</param>
        public void RecyclebinCustomer(params string[] typeIDs)
        {
            try
            {
                // The recycle-bin status is updated for the given customer IDs, with the current
                // user's TypeID passed as the operator. An empty params array is forwarded as it
                // is.
                DAL.UpdateRecyclebinStatus(CurrentUserInfo.TypeID, typeIDs);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 客户移出公海
        /// <summary>
        /// 客户移出公海
        /// </summary>
        /// <param name="typeIDs">客户标识集合</param>
        public void PoolOut(params string[] typeIDs)
        {
            try
            {
                // This is the reverse of MoveToPool. It uses the same signature and also passes
                // the current user as the operator.
                DAL.PoolOut(CurrentUserInfo.TypeID, typeIDs);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 退还客户
        /// <summary>
        /// 退还客户到公海
        /// </summary>
        /// <param name="typeIDs">客户标识集合</param>
        public void BackCustomer(params string[] typeIDs)
        {
            try
            {
                // The customers are handed back through the DAL with the current user recorded as
                // the one returning them. The IDs are not checked here.
                DAL.BackCustomer(CurrentUserInfo.TypeID, typeIDs);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获取员工列表
        /// <summary>
        /// 获取员工列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="styleTypeID">档案分界类型标识</param>
        /// <param name="employeeUseType">员工使用类型</param>
        /// <returns>员工列表</returns>
        public List<EmployeeInfo> GetEmployeeList(EmployeeSearchFilter2 filter, string styleTypeID, EmployeeUseType? employeeUseType)
        {
            try
            {
                // styleTypeID and the optional usage type narrow the employee query. A null
                // employeeUseType is forwarded and left for the DAL to interpret.
                DataTable dt = DAL.SelectEmployeeList(filter, styleTypeID, employeeUseType);
                List<EmployeeInfo> list = new List<EmployeeInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new EmployeeInfo(dr));
                }
                return list;
            }
            catch (Exception ex)
            {
                // This handler catches every exception, CrmCustomException included, so even the
                // CRM layer's own errors come back as ProgramException. The log entry uses the
                // exception-only overload, without the UNKNOWN_ERROR prefix.
                Logger.Write(ex);
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
