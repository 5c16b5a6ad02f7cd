/*
 * Reads and saves one employee type's home-page widget layout. Each method creates a fresh
 * UserWidgetLayoutConfigManagerDAL and makes one call to it. GetList reads the stored rows, which
 * the DAL seeds with defaults first, and drops any widget the current user lacks a module licence
 * or view right for, or that IsECTSaas or IsEssenceCRM suppresses. Some writes use the
 * EmployeeTypeID carried by the passed configs, while SaveUserWidgetConfig and
 * SortUserWidgetConfig use CurrentUserInfo.TypeID. CrmCustomException passes through unchanged,
 * and any other exception is logged with UNKNOWN_ERROR and rethrown as ProgramException with code
 * -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;

namespace ZalvoLio.Business.UserHome
{
    /// <summary>
    /// 功能描述:UserWidgetLayoutConfig-用户主界面布局配置-Business
    /// 创建标识:2012/8/27
    /// </summary>
    public class UserWidgetLayoutConfigManager : CrmBllBase
    {
        /// <summary>
        /// The methods below rely on the base class for CurrentUserInfo (TypeID, IsAdmin) and for
        /// Logger.
        /// </summary>
        public UserWidgetLayoutConfigManager(LoginUserInfo user)
            : base(user)
        {
        }

        /// <summary>
        /// 保存用户布局配置
        /// </summary>
        /// <param name="lstWidget"></param>
        public void Save(List<UserWidgetLayoutConfig> lstWidget)
        {
            // The target employee type is not stamped here: the DAL keys every statement by the
            // first item's EmployeeTypeID, and a null or empty list writes nothing.
            try
            {
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                idal.Insert(lstWidget);
            }
            catch (CrmCustomException ex)
            {
                // Domain exceptions are rethrown with their stack intact and are not logged at
                // this layer.
                throw;
            }
            catch (Exception ex)
            {
                // The full exception text goes only to the log; ProgramException carries just the
                // message and code -1.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region Widget设置

        /// <summary>
        /// Writes the show, expand and reload flags and the option fields for the single widget
        /// named by widget.Widget, keyed by the widget's own EmployeeTypeID rather than the current
        /// user's.
        /// </summary>
        public void SaveSigleWidget(UserWidgetLayoutConfig widget)
        {
            try
            {
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                idal.Insert(widget);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void SaveUserWidgetConfig(UserWidgetLayoutConfig widget)
        {
            try
            {
                // Overwrites whatever EmployeeTypeID the caller supplied, so this update can only
                // touch the current user's own type.
                widget.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                // The DAL ignores widget.Widget and spreads the option fields over four fixed
                // widgets (UserInfo, PhoneLog, BBS, Contract).
                idal.UpdateUserWidgetConfig(widget);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 用户配置

        /// <summary>
        /// 获取所有UserWidgetLayoutConfig
        /// </summary>
        /// <param name="employeeTypeID">用户ID</param>
        /// <returns>所有UserWidgetLayoutConfig集合</returns>
        public List<UserWidgetLayoutConfig> GetList(string employeeTypeID)
        {
            try
            {
                List<UserWidgetLayoutConfig> lstWidget = new List<UserWidgetLayoutConfig>();
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                // An empty widget filter returns every row for the type. The DAL first inserts any
                // missing default rows, so this read can also write.
                DataTable dt = idal.SelectUserWidgetConfig(employeeTypeID, "");
                ModuleValidateManager pubBiz = ModuleValidateManager.Instance;
                // Rights are taken from the current user's TypeID, which need not match the
                // employeeTypeID argument whose rows are read.
                var hasPriModules = pubBiz.ModulesOfHasRight(this.CurrentUserInfo.TypeID);////有权限模块

                // Each flag starts as "module licensed". For non-admins it is then narrowed by
                // view rights below.
                bool bHaveBook = hasPriModules.Contains(SoftWareMoudle.AddressBook);
                bool bHaveBase = hasPriModules.Contains(SoftWareMoudle.Custom);
                bool bHaveEschedule = hasPriModules.Contains(SoftWareMoudle.EScheduling);
                bool bHaveCrmScheduling = hasPriModules.Contains(SoftWareMoudle.CRMScheduling);
                bool bHaveQCheck = hasPriModules.Contains(SoftWareMoudle.QCCheck);
                bool bHaveEC_Questionnaire = hasPriModules.Contains(SoftWareMoudle.EC_Questionnaire);
                bool bHaveEC_Survey = hasPriModules.Contains(SoftWareMoudle.EC_Survey);
                bool bHaveBBS = hasPriModules.Contains(SoftWareMoudle.BBS);
                bool bHaveMT_Project = hasPriModules.Contains(SoftWareMoudle.MT_Project);
                bool bHaveKnowledge = hasPriModules.Contains(SoftWareMoudle.Knowledge);
                bool bHaveContract = hasPriModules.Contains(SoftWareMoudle.Contract);
                bool bHaveEC_Bulletin = hasPriModules.Contains(SoftWareMoudle.EC_Bulletin);
                // Stays true for admins, so the UserInfo widget is never hidden for them.
                bool dontNoBusine = true;
                bool showTodoItem = bHaveContract || bHaveBBS || bHaveEC_Bulletin || bHaveKnowledge || bHaveMT_Project || bHaveEC_Survey || bHaveQCheck;
                // For non-admins, each licence flag is ANDed with its view right from the
                // hashtable, and a missing key counts as no right. The EC_Questionnaire, EC_Survey
                // and BBS flags stay licence-only.
                if (!CurrentUserInfo.IsAdmin)
                {
                    RightManager rm = new RightManager(CurrentUserInfo);
                    var hTable = rm.GetAllModuleViewRights2();
                    bHaveBook = bHaveBook && hTable.ContainsKey(RightModuleViewType.AddressBook.ToString()) && ((bool)hTable[RightModuleViewType.AddressBook.ToString()]);
                    bHaveBase = bHaveBase && hTable.ContainsKey(RightModuleViewType.CustomData.ToString()) && ((bool)hTable[RightModuleViewType.CustomData.ToString()]);
                    // Because && binds tighter than ||, this reads as licensed && (ESchedule right
                    // || PublicSchedule right), so either view right is enough.
                    bHaveEschedule = bHaveEschedule && (hTable.ContainsKey(RightModuleViewType.ESchedule.ToString()) && ((bool)hTable[RightModuleViewType.ESchedule.ToString()]) || (hTable.ContainsKey(RightModuleViewType.PublicSchedule.ToString()) && ((bool)hTable[RightModuleViewType.PublicSchedule.ToString()])));
                    bHaveCrmScheduling = bHaveCrmScheduling && hTable.ContainsKey(RightModuleViewType.CRMSchedule.ToString()) && ((bool)hTable[RightModuleViewType.CRMSchedule.ToString()]);
                    bHaveQCheck = bHaveQCheck && hTable.ContainsKey(RightModuleViewType.QCCheck.ToString()) && ((bool)hTable[RightModuleViewType.QCCheck.ToString()]);
                    // The bulletin flag is gated by the MyMessage view right.
                    bHaveEC_Bulletin = bHaveEC_Bulletin && hTable.ContainsKey(RightModuleViewType.MyMessage.ToString()) && ((bool)hTable[RightModuleViewType.MyMessage.ToString()]);
                    bHaveMT_Project = bHaveMT_Project && hTable.ContainsKey(RightModuleViewType.MTProject.ToString()) && ((bool)hTable[RightModuleViewType.MTProject.ToString()]);
                    bHaveKnowledge = bHaveKnowledge && hTable.ContainsKey(RightModuleViewType.Knowledge.ToString()) && ((bool)hTable[RightModuleViewType.Knowledge.ToString()]);
                    // Computed before the contract flag is narrowed, and contract is not one of
                    // its terms, so a user with only contract rights still loses UserInfo.
                    dontNoBusine = bHaveBook || bHaveBase || bHaveEschedule || bHaveCrmScheduling || bHaveQCheck || bHaveEC_Bulletin || bHaveBBS || bHaveMT_Project || bHaveKnowledge;
                    // Contract uses a view-right level rather than the hashtable, and any level
                    // other than None passes.
                    bHaveContract = bHaveContract && rm.GetViewRight(RightModuleViewType.Contract) != ViewRightType.None;
                    // Recomputed from the narrowed flags. For non-admins this expression, not the
                    // one above, decides whether the BBS widget shows.
                    showTodoItem = bHaveContract || bHaveBBS || bHaveEC_Bulletin || bHaveCrmScheduling || bHaveEC_Bulletin || bHaveEC_Survey || bHaveQCheck;
                }
                // A null or empty table yields an empty list, never null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The stored number is cast straight to the enum. A value that no check
                        // below names passes every filter and is kept.
                        var widget = (Model.Widget)Convert.ToInt32(dr["widget"]);
                        // Each check drops the row on a match. Since every branch only skips, the
                        // order of the checks does not change the result.
                        if (pubBiz.IsECTSaas && widget == Widget.Bulletin)
                        {
                            continue;
                        }
                        if (!dontNoBusine && widget == Widget.UserInfo)//如果无客户模块、联系人模块、日程模块、质检模块等业务模块，不显示用户信息
                        {
                            continue;
                        }
                        // LastestSend, Remind and SmtpNotify need the address-book right and are
                        // never shown under IsEssenceCRM.
                        if ((!bHaveBook || pubBiz.IsEssenceCRM) && (widget == Widget.LastestSend || widget == Widget.Remind || widget == Widget.SmtpNotify))//EssneceCrm没有个人、系统通知、提醒、我的片子
                            continue;
                        // Bookmark widgets are dropped for every user, whatever their rights.
                        if (widget == Widget.BookMarkCustomer || widget == Widget.BookMarkContact || widget == Widget.BookMarkScheduling)
                        {
                            continue;
                        }
                        if (pubBiz.IsEssenceCRM && widget == Widget.Phone)//不显示语音电话
                        {
                            continue;
                        }
                        // The contract right gates Opportunity, Contract and Bulletin, so Bulletin
                        // can be dropped either here or by the IsECTSaas check above.
                        if (!bHaveContract && (widget == Widget.Opportunity || widget == Widget.Contract || widget == Widget.Bulletin))
                        {
                            continue;
                        }
                        // Knowledge depends on bHaveKnowledge.
                        if (!bHaveKnowledge && widget == Widget.Knowledge)
                        {
                            continue;
                        }
                        // The BBS widget depends on the combined showTodoItem flag, not on
                        // bHaveBBS alone.
                        if (!showTodoItem && widget == Widget.BBS)
                        {
                            continue;
                        }
                        // OwnerNotice follows the quality-check flag.
                        if (!bHaveQCheck && widget == Widget.OwnerNotice)
                        {
                            continue;
                        }
                        // Questionnaire depends only on the licence, because this flag is never
                        // narrowed by view rights.
                        if (!bHaveEC_Questionnaire && widget == Widget.Questionnaire)
                        {
                            continue;
                        }
                        // Kept rows stay in the DAL's order, which is by postion and then
                        // sortorder.
                        lstWidget.Add(new UserWidgetLayoutConfig(dr));
                    }
                }
                return lstWidget;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询某一Widget的配置
        /// </summary>
        /// <param name="employeeTypeID">用户ID</param>
        /// <param name="widget"></param>
        /// <returns></returns>
        public UserWidgetLayoutConfig GetConfig(string employeeTypeID, ZalvoLio.Model.Widget widget)
        {
            try
            {
                // Stays null when no row matches.
                UserWidgetLayoutConfig config = null;
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                // The enum's integer value is passed as the filter text. Because the DAL seeds
                // default rows first, a seeded widget id returns a row even for a new employee
                // type, while other ids may return null.
                DataTable dt = idal.SelectUserWidgetConfig(employeeTypeID, ((int)widget).ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first matching row is used.
                    config = new UserWidgetLayoutConfig(dt.Rows[0]);
                }
                return config;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 拖动Widget
        /// <summary>
        /// 拖动后更新用户Widget
        /// </summary>
        /// <param name="lst"></param>
        public void SortUserWidgetConfig(List<UserWidgetLayoutConfig> lst)
        {
            try
            {
                UserWidgetLayoutConfigManagerDAL idal = new UserWidgetLayoutConfigManagerDAL();
                // Writes only SortOrder for each widget, scoped to the current user's TypeID.
                // Postion and the items' own EmployeeTypeID are ignored.
                idal.updateUserWidgetConfig(lst, this.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

    }
}
