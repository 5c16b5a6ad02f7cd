/*
 * Answers permission questions for the current user and reads or saves stored permission settings,
 * with a private RightManageDAL doing most of the database work. Most checks follow one pattern.
 * Administrators (CurrentUserInfo.IsAdmin) get a fixed full answer with no query, and other users
 * get an integer from the DAL that is cast to an enum and tested bit by bit. The single-record
 * checks call HasSingleRecordRight to get an operation mask, a view flag, the creator and the
 * manager, then apply a creator, all-records or manager rule. The batch methods reuse that rule
 * for one ID and apply a narrower per-row rule when there are several. Most methods log database
 * errors and rethrow them as ProgramException, while CrmCustomException passes through unchanged.
 */
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using System.Web.UI;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// <para>权限管理业务类</para>
    /// </summary>
    public class RightManager : CrmBllBase
    {
        /// <summary>
        /// One DAL per RightManager instance. Almost every query and update in this class goes
        /// through it, so a manager object carries no other state besides what CrmBllBase supplies,
        /// such as CurrentUserInfo.
        /// </summary>
        private RightManageDAL DAL = new RightManageDAL();

        /// <summary>
        /// 获取指定权限组的权限设置
        /// </summary>
        /// <param name="groupId">权限组ID</param>
        /// <returns>权限模板实体</returns>
        public UserGroupRightConfigInfo GetRightSettings(int groupId)
        {
            try
            {
                // The DAL result goes straight into the entity constructor. Unlike the user-level
                // checks, this has no administrator shortcut, because it reads the stored settings
                // of a group rather than answering for the caller.
                return new UserGroupRightConfigInfo(this.DAL.SelectRightSettings(groupId));
            }
            catch (CrmCustomException)
            {
                // Errors raised as CrmCustomException, including business and permission errors,
                // are rethrown with their stack trace and are not wrapped. Only DbException is
                // converted below, and any other exception type leaves the method untouched.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The log entry gets the localized data-access message followed by the full
                // exception text and stack. The ProgramException thrown next carries only
                // ex.Message, so callers see the text but not the original exception. Every method
                // below that has a DbException clause uses this same pair of steps.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取当前用户的权限模板
        /// </summary>
        /// <returns>权限模板实体</returns>
        public UserGroupRightConfigInfo GetUserRightSettings(int tempId, string employeeTypeId)
        {
            try
            {
                // The DataSet is read by fixed table position from 0 through 7, and each position
                // feeds one property of the entity. If the stored procedure returned fewer tables,
                // indexing would throw IndexOutOfRangeException, which is not a DbException and so
                // is neither logged nor wrapped.
                DataSet dsRight = this.DAL.SelectUserRightSettings(employeeTypeId);

                UserGroupRightConfigInfo ugrc = new UserGroupRightConfigInfo();
                ugrc.EmployeeTypeID = employeeTypeId;

                // Only the first row of table 0 is read. An empty table gives a count of 0 rather
                // than an error.
                ugrc.MsgCount = dsRight.Tables[0].Rows.Count > 0 ? Convert.ToInt32(dsRight.Tables[0].Rows[0]["msgcount"]) : 0;

                foreach (DataRow dr in dsRight.Tables[1].Rows)
                {
                    ugrc.CanViewInterunitOfMoreDepartments.Add(dr["TypeID"].ToString());
                }

                foreach (DataRow dr in dsRight.Tables[2].Rows)
                {
                    ugrc.CanViewInterunitStyles.Add(dr["TypeID"].ToString());
                }

                foreach (DataRow dr in dsRight.Tables[3].Rows)
                {
                    ugrc.CanViewEmployeeStyleIDs.Add(Convert.ToInt32(dr["ID"]));
                }
               
                foreach (DataRow dr in dsRight.Tables[4].Rows)
                {
                    // This makes one extra database call for each row of table 4, with an empty
                    // interunit style and the row's Flag value. Flag goes into the same argument
                    // slot as the 1, 0 and 3 that GetOperationRight, GetViewRight and
                    // GetSpecialRight pass, so each function name is resolved the same way those
                    // checks resolve a module.
                    long right = this.DAL.SelectUserRightID(employeeTypeId, dr["FunName"].ToString(), "", Convert.ToInt32(dr["Flag"]));
                    ugrc.RightSetting.Add(dr["FunName"].ToString(), right);
                }

                foreach (DataRow dr in dsRight.Tables[5].Rows)
                {
                    ugrc.CanViewSaleTaskStyles.Add(dr["TypeID"].ToString());
                }
                foreach (DataRow dr in dsRight.Tables[6].Rows)
                {
                    ugrc.CanViewServiceStyles.Add(dr["TypeID"].ToString());
                }

                // tempId is used only here. The main DataSet depends on employeeTypeId alone.
                DataTable dt = this.DAL.SelectInterunitStyleAdvancedRight(tempId, employeeTypeId);

                foreach (DataRow dr in dt.Rows)
                {
                    // A style can appear in several rows, so the masks are merged with bitwise OR
                    // rather than added twice. For example, rows 0x5 and then 0x3 for the same
                    // InterUnitStyleTypeID leave 0x7 stored under that key.
                    if (ugrc.InterunitStyleAdvancedRightSetting.Keys.Contains(dr["InterUnitStyleTypeID"].ToString()))
                    {
                        long OldValue = ugrc.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()];

                        ugrc.InterunitStyleAdvancedRightSetting[dr["InterUnitStyleTypeID"].ToString()] = OldValue |Convert.ToInt64(dr["FunLimit"]); 
                    }
                    else
                    {
                        ugrc.InterunitStyleAdvancedRightSetting.Add(dr["InterUnitStyleTypeID"].ToString(), Convert.ToInt64(dr["FunLimit"]));
                    }
                }

                foreach (DataRow dr in dsRight.Tables[7].Rows)
                {
                    // Table 7 is read last, after the separate advanced-right query, but it still
                    // comes from the DataSet fetched at the start.
                    ugrc.WorkFlowRightSetting.Add(new WorkFlowRightInfo(dr));
                }
                // There is no administrator shortcut, so an administrator's entity holds whatever
                // the database returns for their employee type.
                return ugrc;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定权限组的公司园地权限
        /// </summary>
        /// <param name="groupid">权限组ID</param>
        /// <param name="isGroupRight">true : 权限组权限; false : 用户个性化权限</param>
        /// <returns>ColumnTypeID, Right</returns>
        public Dictionary<string, string> GetBBSRightSettings(int groupid, bool isGroupRight)
        {
            try
            {
                Dictionary<string, string> rightsetting = new Dictionary<string, string>();
                
                // isGroupRight is forwarded to the DAL, which decides whether group-level or
                // per-user rows come back.
                DataTable dt = this.DAL.SelectUserGroupAllBBSRightSettings(groupid, isGroupRight);
                foreach (DataRow dr in dt.Rows)
                {
                    // Dictionary.Add throws ArgumentException on a repeated ColumnTypeID. That
                    // exception is neither CrmCustomException nor DbException, so it escapes
                    // unlogged. Both the key and the right are kept as strings, with no parsing.
                    rightsetting.Add(dr["ColumnTypeID"].ToString(), dr["Right"].ToString());
                }

                return rightsetting;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(操作权限)
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <param name="interunitstyleid">如果是创建业务,请提供业务分类编码</param>
        /// <returns>权限值</returns>
      
        public OperationRightType GetOperationRight(RightModuleOpType module, string interunitstyleid="")
        {
            try
            {
                // Non-administrators are resolved by their employee TypeID, the enum member name
                // of the module (module.ToString()) and flag 1. GetViewRight uses flag 0 and
                // GetSpecialRight uses flag 3 in the same position.
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    return (OperationRightType)this.DAL.SelectUserRightID(base.CurrentUserInfo.TypeID, module.ToString(), interunitstyleid, 1);
                }
                else
                {
                    // Administrators get this fixed mask without any query. Because the constant
                    // is written here and not built from OperationRightType members, a newly added
                    // operation bit reaches administrators through this method only if it falls
                    // inside the constant.
                    return (OperationRightType)0x7FFF1F;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(查看范围权限)
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>权限值</returns>
        public ViewRightType GetViewRight(RightModuleViewType module)
        {
            try
            {
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    // View scope uses flag 0 and never passes an interunit style.
                    return (ViewRightType)this.DAL.SelectUserRightID(base.CurrentUserInfo.TypeID, module.ToString(), string.Empty, 0);
                }
                else
                {
                    // Administrators always get the widest scope.
                    // HasViewRight(RightModuleViewType) relies on this value not being None.
                    return ViewRightType.All;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(特殊权限)
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <returns>权限值</returns>
        public SpecialRightType GetSpecialRight(RightModuleSpecialType module)
        {
            try
            {
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    // Special rights use flag 3 with no style argument. The value returned by the
                    // DAL is cast as is, so any value other than HasRight counts as no right in
                    // HasOperationRight(RightModuleSpecialType).
                    return (SpecialRightType)this.DAL.SelectUserRightID(base.CurrentUserInfo.TypeID, module.ToString(),string.Empty, 3);
                }
                else
                {
                    return SpecialRightType.HasRight;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(检查用户有哪种修改删除操作权限及查看权限)
        /// </summary>
        /// <param name="objectType">单数据业务对象</param>
        /// <param name="module">操作模块权限类型</param>
        /// <param name="viewMoudle">查看模块权限类型</param>
        /// <param name="objectid">操作业务对象ID</param>
        /// <param name="OpRight">操作权限值(00000000(特殊字段扩展权限)|00000000(高级权限)|000000(基本权限)|00(数据权限)|00000(基础查看权限))</param>
        /// <param name="CreatorTypeID">创建人类型ID</param>
        public void GetSingleRecordRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid, out int OpRight, out string CreatorTypeID)
        {
            try
            {
                int viewrighttype = 0;
                string ManagerTypeID = "";
                // The DAL fills every out value in one call. This method hands OpRight and
                // CreatorTypeID back to the caller and discards ManagerTypeID. There is no
                // administrator shortcut, so administrators are also judged by the view flag.
                this.DAL.HasSingleRecordRight(objectType, module, viewMoudle, objectid, out OpRight, out viewrighttype, out CreatorTypeID, out ManagerTypeID);
                // A view flag of exactly 1 means the record is visible. Any other value, including
                // 0 or an unexpected code, throws with the display name of the object type, so
                // OpRight is only useful to a caller when this method returns normally.
                if (viewrighttype != 1)
                {
                    string biztypename = EnumNameConvert.GetNamedEnumItemDisplayName(objectType);
                    throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有查看权限。", biztypename), null, -1);
                }
            }
            catch (CrmRightException)
            {
                // The permission exception thrown just above is caught here and rethrown
                // unchanged, which keeps it from reaching the database clause.
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 权限检查(检查用户有哪种修改删除操作权限及查看权限)
        /// </summary>
        /// <param name="objectType">单数据业务对象</param>
        /// <param name="module">操作模块权限类型</param>
        /// <param name="viewMoudle">查看模块权限类型</param>
        /// <param name="objectid">操作业务对象ID</param>
        public void HasSingleRecordEditRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int OpRight = 0;
                int viewrighttype = 0;
                string CreatorTypeID = "";
                string ManagerTypeID = "";
                // The edit rule accepts the record in three ways, checked in order. The user
                // created it and has EditSelf, or the mask holds EditAll, or the user is its
                // manager with EditSelf on one of four object types. Otherwise it throws.
                // Administrators are not special-cased.
                this.DAL.HasSingleRecordRight(objectType, module, viewMoudle, objectid, out OpRight, out viewrighttype, out CreatorTypeID, out ManagerTypeID);
                if (viewrighttype != 1)
                {
                    string biztypename = EnumNameConvert.GetNamedEnumItemDisplayName(objectType);
                    throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有查看权限。", biztypename), null, -1);
                }
                else if (base.CurrentUserInfo.TypeID != CreatorTypeID || (OpRight & (int)OperationRightType.EditSelf) != (int)OperationRightType.EditSelf)
                {
                    // This is reached when the user is not the creator or lacks EditSelf. Holding
                    // EditAll then ends the check with success.
                    if ((OpRight & (int)OperationRightType.EditAll) != (int)OperationRightType.EditAll)
                    {
                        //客户、联系人负责人有修改权限
                        if (!(base.CurrentUserInfo.TypeID == ManagerTypeID && (OpRight & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf && (objectType == CrmBizObjectType.CRM_INTERUNIT || objectType == CrmBizObjectType.CRM_LINKMAN || objectType == CrmBizObjectType.CRM_CHANCE || objectType == CrmBizObjectType.CRM_TASK)))
                        {
                            string biztypename = EnumNameConvert.GetNamedEnumItemDisplayName(objectType);
                            throw new CrmRightException(string.Format("对不起，对指定的{0}数据您没有修改权限。", biztypename), null, -1);
                        }
                    }
                }
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(检查是否用有执行空的任务提醒权限（查看权限）)
        /// </summary>
        /// <param name="Viewer">共享人</param>
        /// <param name="TaskCreatorTypeID">创建人类型ID</param>
        public void CheckEmptyTaskRight(string Viewer, string TaskCreatorTypeID)
        {
            try
            {
                // The DAL compares the viewer with the creator of the task and returns a boolean.
                // Only false leads to an exception. This method never inspects a mask itself.
                if (!this.DAL.SelectEmptyTaskRight(Viewer, TaskCreatorTypeID))
                {
                    throw new CrmRightException("对不起，对指定的目标数据您没有查看权限。", null, -1);
                }
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(删除权限检查)
        /// </summary>
        /// <param name="objectType">单数据业务对象</param>
        /// <param name="module">操作模块权限类型</param>
        /// <param name="viewMoudle">查看模块权限类型</param>
        /// <param name="objectid">操作业务对象ID</param>
        /// <returns>true:有权限 false:没权限</returns>
        public bool CheckSingleRecordDelRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int OpRight = 0;
                int viewrighttype = 0;
                string CreatorTypeID = "";
                string ManagerTypeID = "";
                // This uses the same three-way rule as the edit checks but tests the DelSelf and
                // DelAll bits. It reports failure by returning false instead of throwing, so a
                // caller has to test the result.
                this.DAL.HasSingleRecordRight(objectType, module, viewMoudle, objectid, out OpRight, out viewrighttype, out CreatorTypeID,out ManagerTypeID);
                if (viewrighttype != 1)
                {
                    // A record the user cannot see is treated as not deletable, and there is no
                    // separate message telling the two cases apart.
                    return false;
                }
                else if (base.CurrentUserInfo.TypeID != CreatorTypeID || (OpRight & (int)OperationRightType.DelSelf) != (int)OperationRightType.DelSelf)
                {
                    if ((OpRight & (int)OperationRightType.DelAll) != (int)OperationRightType.DelAll)
                    {
                        // As an example, user U is not the creator, the mask has DelSelf but not
                        // DelAll, and ManagerTypeID equals U. For CRM_LINKMAN this condition is
                        // true and the method reaches return true. For CRM_CONTRACT it returns
                        // false.
                        if (!(base.CurrentUserInfo.TypeID == ManagerTypeID && (OpRight & (int)OperationRightType.DelSelf) == (int)OperationRightType.DelSelf && (objectType == CrmBizObjectType.CRM_INTERUNIT || objectType == CrmBizObjectType.CRM_LINKMAN || objectType == CrmBizObjectType.CRM_CHANCE || objectType == CrmBizObjectType.CRM_TASK)))
                        {
                            return false;
                        }
                    }
                }
                // Reached when the creator test passed, when DelAll is held, or when the manager
                // exception applied.
                return true;
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 权限检查(编辑权限检查)
        /// </summary>
        /// <param name="objectType">单数据业务对象</param>
        /// <param name="module">操作模块权限类型</param>
        /// <param name="viewMoudle">查看模块权限类型</param>
        /// <param name="objectid">操作业务对象ID</param>
        /// <returns>true:有权限 false:没权限</returns>
        public bool CheckSingleRecordEditRight(CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {
                int OpRight = 0;
                int viewrighttype = 0;
                string CreatorTypeID = "";
                string ManagerTypeID = "";
                // This is the boolean form of HasSingleRecordEditRight and uses the same EditSelf,
                // EditAll and manager rule. It returns false in every case where that method would
                // throw.
                this.DAL.HasSingleRecordRight(objectType, module, viewMoudle, objectid, out OpRight, out viewrighttype, out CreatorTypeID,out ManagerTypeID);
                if (viewrighttype != 1)
                {
                    return false;
                }
                else if (base.CurrentUserInfo.TypeID != CreatorTypeID || (OpRight & (int)OperationRightType.EditSelf) != (int)OperationRightType.EditSelf)
                {
                    if ((OpRight & (int)OperationRightType.EditAll) != (int)OperationRightType.EditAll)
                    {
                        //客户、联系人负责人有修改权限
                        if (!(base.CurrentUserInfo.TypeID == ManagerTypeID && (OpRight & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf && (objectType == CrmBizObjectType.CRM_INTERUNIT || objectType == CrmBizObjectType.CRM_LINKMAN || objectType == CrmBizObjectType.CRM_CHANCE || objectType == CrmBizObjectType.CRM_TASK)))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(操作权限)
        /// </summary>
        /// <param name="module">模块类型</param>
        /// <param name="right">权限值</param>
        public void HasOperationRight(RightModuleOpType module, OperationRightType right)
        {
            try
            {
                // Administrators return at once without checking the requested bits.
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    // The default empty interunit style is used, so this asks for the module-wide
                    // mask.
                    OperationRightType or = GetOperationRight(module);

                    // Every requested bit has to be present. For example, a request of 0b0110
                    // against a held mask of 0b0100 gives 0b0100, which is not equal to the
                    // request, so the call throws. A request of 0 always passes.
                    if ((right & or) != right)
                    {
                        throw new CrmRightException("对不起，您没有权限。", null, -1);
                    }
                }
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 权限检查(操作权限)
        /// </summary>
        /// <param name="right">权限值</param>
        /// <param name="interunitstyle">业务分类编码</param>
        public void HasOperationRight(OperationRightType right,string interunitstyle)
        {
            try
            {
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    // The module is always SALECHANCE here, and only the interunit style varies,
                    // so this overload checks rights for one style of that module.
                    OperationRightType or = GetOperationRight( RightModuleOpType.SALECHANCE, interunitstyle);

                    if ((right & or) != right)
                    {
                        throw new CrmRightException("对不起，您没有权限。", null, -1);
                    }
                }
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// This maps a business object type to its view-scope module for CanSeeRecord. The names do
        /// not always match: CRM_CUSTOMERSERVICE maps to LINKMAN, CRM_CUSTOMERACTIVITYDAY to
        /// CUSTOMERLIAISON and CRM_CONTRACTORDER to ORDER.
        /// </summary>
        private RightModuleViewType getViewRightType(CrmBizObjectType coobject)
        {
            RightModuleViewType viewrighttype;
            switch (coobject)
            {
                case CrmBizObjectType.CRM_CONTRACT:
                    viewrighttype = RightModuleViewType.CONTRACT;
                    break;
                case CrmBizObjectType.CRM_INVOICE:
                    viewrighttype = RightModuleViewType.INVOICE;
                    break;
                case CrmBizObjectType.CRM_COLLECTION:
                    viewrighttype = RightModuleViewType.COLLECTION;
                    break;
                case CrmBizObjectType.CRM_PROCEEDS:
                    viewrighttype = RightModuleViewType.PROCEEDS;
                    break;
                case CrmBizObjectType.CRM_COMPANY:
                    viewrighttype = RightModuleViewType.COMPANY;
                    break;
                case CrmBizObjectType.CRM_SALECHANCE:
                    viewrighttype = RightModuleViewType.SALECHANCE;
                    break;
                case CrmBizObjectType.CRM_SALETASK:
                    viewrighttype = RightModuleViewType.SALETASK;
                    break;
                case CrmBizObjectType.CRM_CONTRACTORDER:
                    viewrighttype = RightModuleViewType.ORDER;
                    break;
                case CrmBizObjectType.CRM_CUSTOMER:
                    viewrighttype = RightModuleViewType.CUSTOMER;
                    break;
                case CrmBizObjectType.CRM_CONTACTS:
                    viewrighttype = RightModuleViewType.CONTACTS;
                    break;
                case CrmBizObjectType.CRM_CUSTOMERSERVICE:
                    viewrighttype = RightModuleViewType.LINKMAN;
                    break;
                case CrmBizObjectType.CRM_CUSTOMERACTIVITYDAY:
                    viewrighttype = RightModuleViewType.CUSTOMERLIAISON;
                    break;
                default:
                    // A plain Exception is neither CrmCustomException nor DbException, so in
                    // CanSeeRecord it passes through both catch clauses unlogged and unwrapped.
                    throw new Exception("无效的CRM对象检查");
            }

            return viewrighttype;
        }
        public bool CanSeeRecord(CrmBizObjectType coobject, string typeid)
        {
            try
            {
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    // The DAL decides visibility from the object type, its mapped view module, the
                    // record ID, and the current user's TypeID and department. The mapping runs
                    // before the query, so an unsupported type fails without touching the
                    // database.
                    return this.DAL.CanSeeRecord(coobject,getViewRightType(coobject),typeid,
                        base.CurrentUserInfo.TypeID,base.CurrentUserInfo.DepartmentTypeId);
                }
                else
                {
                    return true;
                }
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查是否有对某个模块的查看权限
        /// </summary>
        /// <param name="module">模块</param>
        /// <returns>true 有权限, false 无权限</returns>
        public bool HasViewRight(RightModuleViewType module)
        {
            try
            {
                // Any scope other than None counts as viewable, including partial scopes.
                // Administrators always pass because GetViewRight returns All for them.
                ViewRightType viewRight = this.GetViewRight(module);
                return viewRight != ViewRightType.None;
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 权限检查(检查用户有哪种查看操作权限)
        /// </summary>
        /// <param name="objectType">单数据业务对象</param>
        /// <param name="viewMoudle">查看模块权限类型</param>
        /// <param name="objectid">操作业务对象ID</param>
        /// <returns>true:有权限 false:没权限</returns>
        public bool HasViewRight(CrmBizObjectType objectType, RightModuleViewType viewMoudle, string objectid)
        {
            try
            {

                // The operation module only matters to the DAL query. CRM_SALETASK selects
                // SALETASK, and every other object type keeps the initial SALECHANCE.
                RightModuleOpType module = RightModuleOpType.SALECHANCE;
                switch(objectType)
                {
                    case CrmBizObjectType.CRM_SALECHANCE:
                        module=RightModuleOpType.SALECHANCE ;
                        break;
                    case CrmBizObjectType.CRM_SALETASK:
                        module=RightModuleOpType.SALETASK;
                        break;
                }

                int OpRight = 0;
                int viewrighttype = 0;
                string CreatorTypeID = "";
                string ManagerTypeID = "";
                this.DAL.HasSingleRecordRight(objectType, module, viewMoudle, objectid, out OpRight, out viewrighttype, out CreatorTypeID, out ManagerTypeID);
                // Only the view flag decides the result, and the mask, creator and manager are
                // ignored. There is no administrator shortcut here.
                return viewrighttype==1;

                
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查是否有某种特殊权限
        /// </summary>
        /// <param name="module">模块</param>
        /// <returns>true 有权限, false 无权限</returns>
        public bool HasOperationRight(RightModuleSpecialType module)
        {
            try
            {
                // For administrators GetSpecialRight returns HasRight, so this returns true for
                // them without a query.
                SpecialRightType specialRight = this.GetSpecialRight(module);
                return specialRight == SpecialRightType.HasRight;
            }
            catch (CrmRightException)
            {
                throw;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查用户对各个模块的查看权限
        /// </summary>
        /// <returns>HashTable集合，键：模块权限类型，键值：true（有权限）/ false(没权限)</returns>
        public Hashtable GetAllModuleViewRights()
        {
            Hashtable hashRights = new Hashtable();
            // The enum names are sent to the DAL, and row i of the first result table is read as
            // the value for name i. The order of rows must therefore match the order of the name
            // array. A shorter table throws IndexOutOfRangeException.
            string[] modulenames = Enum.GetNames(typeof(RightModuleViewType));
            // There is no try block in this method, so a DbException here reaches the caller raw,
            // without a log entry or a ProgramException. The administrator flag is never consulted
            // either.
            DataSet ds = this.DAL.SelectAllModuleRights(modulenames, base.CurrentUserInfo.TypeID, true, 0);
            // A null DataSet yields an empty Hashtable. Callers then find no keys at all, rather
            // than false values.
            if (ds != null)
            {
                for (int i = 0, j = modulenames.Length; i < j; i++)
                {
                    // The first column of the row is converted to int, and any nonzero value means
                    // the module is viewable. For example, 0 gives false and 4 gives true.
                    hashRights.Add(modulenames[i], !(Convert.ToInt32(ds.Tables[0].Rows[i][0]) == 0));
                }
                // This extra key has no enum member behind it. It is true when the second table
                // has at least one row.
                hashRights.Add("WorkFlowModelViewRight", ds.Tables[1].Rows.Count > 0);
            }
            return hashRights;
        }

        /// <summary>
        /// 检查用户各个特殊机种权限
        /// </summary>
        /// <returns>HashTable集合，键：模块特殊权限类型，键值：true（有权限）/ false(没权限)</returns>
        public Hashtable GetAllSpecialRights()
        {
            Hashtable hashRights = new Hashtable();
            string[] modulenames = Enum.GetNames(typeof(RightModuleSpecialType));
            // This is the special-rights counterpart of GetAllModuleViewRights. It passes false
            // and flag 3 and reads only the first table, so it adds no workflow key.
            DataSet ds = this.DAL.SelectAllModuleRights(modulenames, base.CurrentUserInfo.TypeID, false, 3);
            if (ds != null)
            {
                for (int i = 0, j = modulenames.Length; i < j; i++)
                {
                    hashRights.Add(modulenames[i], !(Convert.ToInt32(ds.Tables[0].Rows[i][0]) == 0));
                }
            }
            return hashRights;
        }

        /// <summary>
        /// 自定义报表权限
        /// </summary>
        /// <param name="objectType">业务类型</param>
        /// <param name="ValueID">业务ID</param>
        /// <returns></returns>
        public bool HasCustormReportRight(CrmBizObjectType objectType, int ValueID)
        {
            // This is a direct DAL call, with no administrator shortcut and no error handling.
            return this.DAL.HasCustormReportRights(objectType, ValueID);
        }

        /// <summary>
        /// 获取不受修改权限限制的ID
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="preelectionIds"></param>
        /// <param name="cantRemoveNames"></param>
        /// <returns></returns>
        public List<string> GetHasRemoveRightObjects(CrmBizObjectType objectType, List<string> preelectionIds,out List<string> cantRemoveNames)
        {
            // Each supported object type maps to a matching operation module and view module. Any
            // other type throws CrmRightException before cantRemoveNames is assigned, which C#
            // allows because the method exits by exception.
            RightModuleOpType module;  //操作模块
            RightModuleViewType viewmodule; //查看范围权限
            switch (objectType)
            {
                case CrmBizObjectType.CRM_CUSTOMERSERVICE:
                    module = RightModuleOpType.LINKMAN;
                    viewmodule = RightModuleViewType.LINKMAN;
                    break;
                case CrmBizObjectType.CRM_CUSTOMERACTIVITYDAY:
                    module = RightModuleOpType.CUSTOMERLIAISON;
                    viewmodule = RightModuleViewType.CUSTOMERLIAISON;
                    break;
                case CrmBizObjectType.CRM_CONTACTS:
                    module = RightModuleOpType.CONTACTS;
                    viewmodule = RightModuleViewType.CONTACTS;
                    break;
                case CrmBizObjectType.CRM_CONTRACTORDER:
                    module = RightModuleOpType.ORDER;
                    viewmodule = RightModuleViewType.ORDER;
                    break;
                case CrmBizObjectType.CRM_INVOICE:
                    module = RightModuleOpType.INVOICE;
                    viewmodule = RightModuleViewType.INVOICE;
                    break;
                case CrmBizObjectType.CRM_COLLECTION:
                    module = RightModuleOpType.COLLECTION;
                    viewmodule = RightModuleViewType.COLLECTION;
                    break;
                case CrmBizObjectType.CRM_PROCEEDS:
                    module = RightModuleOpType.PROCEEDS;
                    viewmodule = RightModuleViewType.PROCEEDS;
                    break;
                case CrmBizObjectType.CRM_CONTRACT:
                    module = RightModuleOpType.CONTRACT;
                    viewmodule = RightModuleViewType.CONTRACT;
                    break;
                case CrmBizObjectType.CRM_CUSTOMER:
                    module = RightModuleOpType.CUSTOMER;
                    viewmodule = RightModuleViewType.CUSTOMER;
                    break;
                case CrmBizObjectType.CRM_SALETASK:
                    module = RightModuleOpType.SALETASK;
                    viewmodule = RightModuleViewType.SALETASK;
                    break;
                case CrmBizObjectType.CRM_SALECHANCE:
                    module = RightModuleOpType.SALECHANCE;
                    viewmodule = RightModuleViewType.SALECHANCE;
                    break;
                case CrmBizObjectType.CRM_COMPANY:
                    module = RightModuleOpType.COMPANY;
                    viewmodule = RightModuleViewType.COMPANY;
                    break;
                default:
                    throw new CrmRightException("指定的类型不支持删除权限检查", null, -1);
            }

            // The list is created before any normal return, so the out parameter is always
            // non-null for callers.
            cantRemoveNames = new List<string>();

            // A list with exactly one ID goes through the full single-record rule, including the
            // manager exception. Refusal throws instead of filling cantRemoveNames, so in this
            // path that list stays empty. A null list throws NullReferenceException here.
            if(preelectionIds.Count==1)//批量的时候新写检测方法
            {
                if(CurrentUserInfo.IsAdmin||CheckSingleRecordDelRight( objectType,   module,   viewmodule,   preelectionIds[0]))
                {
                    return preelectionIds;
                }
                throw new CrmRightException("您没有这条数据删除权限", null, -1);
            }
            try
            {
                // Administrators and empty lists fall through to return the input list itself, not
                // a copy, so the caller gets back the same instance.
                if (!base.CurrentUserInfo.IsAdmin && preelectionIds.Count > 0)
                {
                    // The module-wide mask is fetched once and passed to the DAL. The per-row
                    // decision below uses each row's own Right column, not this value.
                    OperationRightType or = GetOperationRight(module);
                    // The returned rows have to carry Right, CreatorTypeID, TypeID and Name
                    // columns. An ID with no returned row lands in neither HaveRightIds nor
                    // cantRemoveNames, so it simply drops out of the result.
                    DataTable dt = DAL.SelectRightPreelectionObjects(objectType, module, or, preelectionIds);
                    List<string> HaveRightIds = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        OperationRightType right = (OperationRightType)Convert.ToInt32(dr["Right"]);
                        string CreatorTypeID = dr["CreatorTypeID"].ToString();
                        // In the batch path, each returned row is judged on its own Right mask.
                        // DelAll passes on its own, while DelSelf passes only when the
                        // current user created the row. There is no manager exception here, so
                        // this rule is narrower than the single-record rule in
                        // CheckSingleRecordDelRight.
                        if ((right & OperationRightType.DelAll) == OperationRightType.DelAll || ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf &&
                            CreatorTypeID == base.CurrentUserInfo.TypeID))
                        {
                            HaveRightIds.Add(dr["TypeID"].ToString());
                        }
                        else
                        {
                            cantRemoveNames.Add(dr["Name"].ToString());
                        }
                    }
                    // The method throws only when no row passes. When some rows pass, it returns
                    // them and reports the names of the refused rows through the out list, so
                    // callers must handle a partial result.
                    if (HaveRightIds.Count == 0)
                    {
                        throw new CrmRightException(string.Format("对不起，您没有这{0}个{1}的删除权限。",
                             preelectionIds.Count == 1 ? string.Empty : preelectionIds.Count.ToString(),
                            EnumNameConvert.GetNamedEnumItemDisplayName(objectType)), null, -1);
                    }
                    // The result holds TypeID values read from the rows, in the order the DAL
                    // returned them, which need not match the input order.
                    return HaveRightIds;
                }
                else
                {
                    return preelectionIds;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

          //修改前判断权限以及返回权限ID所对应的实体名，方便报表
        public List<string> GetHasEditRightObjects(CrmBizObjectType objectType, List<string> preelectionIds,out List<string> cantEditNames)
        {
            RightModuleOpType module;  //操作模块
            RightModuleViewType viewmodule; //查看范围权限
            switch (objectType)
            {
                case CrmBizObjectType.CRM_CUSTOMERSERVICE:
                    module = RightModuleOpType.LINKMAN;
                    viewmodule = RightModuleViewType.LINKMAN;
                    break;
                case CrmBizObjectType.CRM_CUSTOMERACTIVITYDAY:
                    module = RightModuleOpType.CUSTOMERLIAISON;
                    viewmodule = RightModuleViewType.CUSTOMERLIAISON;
                    break;
                case CrmBizObjectType.CRM_CONTACTS:
                    module = RightModuleOpType.CONTACTS;
                    viewmodule = RightModuleViewType.CONTACTS;
                    break;
                case CrmBizObjectType.CRM_CONTRACTORDER:
                    module = RightModuleOpType.ORDER;
                    viewmodule = RightModuleViewType.ORDER;
                    break;
                case CrmBizObjectType.CRM_INVOICE:
                    module = RightModuleOpType.INVOICE;
                    viewmodule = RightModuleViewType.INVOICE;
                    break;
                case CrmBizObjectType.CRM_COLLECTION:
                    module = RightModuleOpType.COLLECTION;
                    viewmodule = RightModuleViewType.COLLECTION;
                    break;
                case CrmBizObjectType.CRM_PROCEEDS:
                    module = RightModuleOpType.PROCEEDS;
                    viewmodule = RightModuleViewType.PROCEEDS;
                    break;
                case CrmBizObjectType.CRM_CONTRACT:
                    module = RightModuleOpType.CONTRACT;
                    viewmodule = RightModuleViewType.CONTRACT;
                    break;
                case CrmBizObjectType.CRM_CUSTOMER:
                    module = RightModuleOpType.CUSTOMER;
                    viewmodule = RightModuleViewType.CUSTOMER;
                    break;
                case CrmBizObjectType.CRM_SALETASK:
                    module = RightModuleOpType.SALETASK;
                    viewmodule = RightModuleViewType.SALETASK;
                    break;
                case CrmBizObjectType.CRM_SALECHANCE:
                    module = RightModuleOpType.SALECHANCE;
                    viewmodule = RightModuleViewType.SALECHANCE;
                    break;
                case CrmBizObjectType.CRM_COMPANY:
                    module = RightModuleOpType.COMPANY;
                    viewmodule = RightModuleViewType.COMPANY;
                    break;
                default:
                    throw new CrmRightException("指定的类型不支持修改权限检查", null, -1);
            }
            // Unsupported types have already thrown above. The edit-names list is assigned here,
            // before every normal return, just as in the delete method.
            cantEditNames = new List<string>();
            // The single-record path also throws here instead of reporting through cantEditNames.
            // Admins skip the check, as in the delete path.
            if (preelectionIds.Count == 1)//批量的时候新写检测方法
            {
                if (CurrentUserInfo.IsAdmin || CheckSingleRecordEditRight(objectType,module, viewmodule, preelectionIds[0]))
                {
                    return preelectionIds;
                }
                throw new CrmRightException("您没有这条数据修改权限", null, -1);
            }
            try
            {
                // Administrators and empty lists return the input list unchanged, as in the delete
                // path.
                if (!base.CurrentUserInfo.IsAdmin && preelectionIds.Count > 0)
                {
                    OperationRightType or = GetOperationRight(module);
                    // The rows need the same Right, CreatorTypeID, TypeID and Name columns as the
                    // delete query uses. IDs with no returned row are dropped without being named.
                    DataTable dt = DAL.SelectRightPreelectionObjects(objectType, module, or, preelectionIds);
                    List<string> HaveRightIds = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        OperationRightType right = (OperationRightType)Convert.ToInt32(dr["Right"]);
                        string CreatorTypeID = dr["CreatorTypeID"].ToString();
                        // This is the batch edit rule. EditAll passes on its own, while
                        // EditSelf passes only for rows the current user created. The manager
                        // exception from CheckSingleRecordEditRight does not apply here.
                        if ((right & OperationRightType.EditAll) == OperationRightType.EditAll || ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf &&
                            CreatorTypeID == base.CurrentUserInfo.TypeID))
                        {
                            HaveRightIds.Add(dr["TypeID"].ToString());
                        }
                        else
                        {
                            cantEditNames.Add(dr["Name"].ToString());
                        }
                    }
                    // Throwing only on total failure means a partly permitted batch comes back as
                    // the allowed IDs, and the names of the refused records are in cantEditNames.
                    if (HaveRightIds.Count == 0)
                    {
                        throw new CrmRightException(string.Format("对不起，您没有这{0}个{1}的修改权限。",
                             preelectionIds.Count == 1 ? string.Empty : preelectionIds.Count.ToString(),
                            EnumNameConvert.GetNamedEnumItemDisplayName(objectType)), null, -1);
                    }
                    return HaveRightIds;
                }
                else
                {
                    return preelectionIds;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取职员类型列表
        /// </summary>
        /// <returns></returns>
        public List<ListItem> GetEmployeeStyles()
        {
            try
            {
                List<ListItem> list = new List<ListItem>();
                // Each row becomes a list item with Name as its text and ID as its value. The
                // order is whatever the DAL returns.
                DataTable dt = this.DAL.SelectEmployeeStyles();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ListItem() { Text = dr["Name"].ToString(), Value = dr["ID"].ToString() });
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取设置权限上限的权限模板
        /// </summary>
        /// <param name="employeetypeid"></param>
        /// <returns></returns>
        public int? GetEmployeeLimitTempletId(string employeetypeid)
        {
            // This is a pass-through with no try block, so the nullable value and any database
            // error both reach the caller unchanged.
            return this.DAL.SelectEmployeeLimitTempletId(employeetypeid);
        }

        /// <summary>
        /// 用户是否只有默认权限
        /// </summary>
        /// <param name="employeeid"></param>
        /// <returns></returns>
        public bool HasSetRight(string employeeid)
        {
            // This is a direct pass-through of the DAL result. Errors are not wrapped.
            return this.DAL.HasSetRight(employeeid);
        }

        /// <summary>
        /// 判断职员是否为操作员
        /// </summary>
        /// <param name="employeeId">职员ID</param>
        /// <returns>true（）</returns>
        public bool HasOperater(string employeeId)
        {
            try
            {
                // This never returns false. Either the employee is an operator and the result is
                // true, or a BusinessException with the localized not-an-operator message is
                // thrown, so callers use it as an assertion.
                return this.DAL.hasOperater(employeeId) ? true :
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR, null, -1);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 将受源员工的权限复制到目标职员
        /// </summary>
        /// <param name="sourceEmployee">来源职员</param>
        /// <param name="targetEmployees">目标职员列表</param>
        public void CopyRight2User(string sourceEmployee,string[] targetEmployees)
        {
            try
            {
                // The source employee and the array of targets are forwarded unchanged. Any
                // validation happens in the DAL.
                this.DAL.CopyRight2Uer(sourceEmployee, targetEmployees);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据指定的职员权限生成权限组
        /// </summary>
        /// <param name="EmployeeTypeId"></param>
        /// <param name="GroupName"></param>
        public int CopyRight2Group(string EmployeeTypeId, string GroupName)
        {
            try
            {
                //判断是否存在
                UserGroupManagerDAL dal = new UserGroupManagerDAL();
                // The duplicate-name check runs before the employee ID is validated, and it uses a
                // separate UserGroupManagerDAL. A taken name is therefore reported even when the
                // ID is also empty.
                if (dal.IsExist(GroupName))
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SystemManage.USERGROUP_ISEXIST, null, -1);

                //判断Id是否有效
                if (string.IsNullOrEmpty(EmployeeTypeId))
                    throw new BusinessException("职员参数无效", null, -1);

                // The DAL result, an int, is returned as is.
                return this.DAL.CopyRight2Group(EmployeeTypeId, GroupName);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one wraps any exception that is not a
                // CrmCustomException, not only database errors. It logs them with the
                // unknown-error message instead of the data-access one.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取公司园地一级栏目列表
        /// </summary>
        /// <returns></returns>
        public List<ListItem> GetCompanyPlatformColumnHeads()
        {
            try
            {
                List<ListItem> list = new List<ListItem>();

                DataTable dt = DAL.SelectCompanyPlatformColumnHeads();
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a list item with Name as its text and TypeID as its value.
                    // The next method builds its items from the same two columns.
                    list.Add(new ListItem() { Text = dr["Name"].ToString(), Value = dr["TypeID"].ToString() });
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取指定父栏目下的所有子栏目
        /// </summary>
        /// <param name="parenttypeid"></param>
        /// <returns></returns>
        public ListAndTotalCount<ListItem> GetCompanyPlatformColumns(string parenttypeid)
        {
            try
            {
                ListAndTotalCount<ListItem> result = new ListAndTotalCount<ListItem>();

                DataTable dt = DAL.SelectCompanyPlatformColumns(parenttypeid);

                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new ListItem() { Value = dr["TypeID"].ToString(), Text = dr["Name"].ToString() });
                }
                // TotalCount is just the number of rows loaded, with no paging, so it always
                // equals List.Count.
                result.TotalCount = result.List.Count;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取公司园地权限
        /// </summary>
        /// <param name="columnid">栏目ID</param>
        /// <returns></returns>
        public BbsRightType GetBBSRight(string columnid)
        {
            try
            {
                // Administrators get full bulletin-board rights with no query. Everyone else gets
                // the DAL value for their TypeID and the column, cast to the enum as is.
                if (base.CurrentUserInfo.IsAdmin)
                    return BbsRightType.AllBbsRight;
                else
                    return (BbsRightType)this.DAL.SelectBBSRight(base.CurrentUserInfo.TypeID, columnid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 权限方案

        /// <summary>
        /// 修改权限模板设置
        /// </summary>
        /// <param name="setting">权限模板实体</param>
        public int? ModifyRightSetting(UserGroupRightConfigInfo setting)
        {
            try
            {
                // When the settings have no group ID yet, an unnamed group is created first that
                // is neither default nor a template and is tied to the employee. Its ID is stored
                // in the settings before the update, so the update writes to that new group.
                if (setting.ID == null)
                {
                    setting.ID = new UserGroupManager().CreateGroup(new UserGroupInfo()
                    {
                        Name = string.Empty,
                        IsDefault = false,
                        IsTemplet = false,
                        EmployeeTypeID = setting.EmployeeTypeID,
                        CanViewEmployeeStyleIDs = new List<int>()
                    });
                }
                // The update must follow the ID assignment above, or it would run with a null
                // group ID.
                this.DAL.UpdateRightSetting(setting);
                // An audit entry is written only for per-employee settings. It names the employee
                // looked up by TypeID and records the current time in its text.
                if (!string.IsNullOrEmpty(setting.EmployeeTypeID))
                {
                    LogInfoManager.Singleton.AddLog(LogAction.编辑个人权限设置, CrmBizObjectType.CRM_PROCEEDS,
                        (DateTime.Now) + "对" + new EmployeeManager().GetEmployeeInfoByTypeId(setting.EmployeeTypeID).Name + "进行了权限授权。");
                }

                // This returns either the caller's existing ID or the one just created, so callers
                // can keep the ID for later edits.
                return setting.ID;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改公司园地权限设置
        /// </summary>
        /// <param name="settingXML">权限设置XML</param>
        /// <param name="employeeXML">受影响的职员编码</param>
        public void ModifyBBSRightSetting(string settingXML, string employeeXML)
        {
            try
            {
                // Both XML strings are forwarded unchanged. Their format and any validation are
                // left to the DAL.
                this.DAL.UpdateBBSRightSetting(settingXML, employeeXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取某个权限栏目下的部门公共权限设置
        /// </summary>
        /// <param name="columnid">栏目ID</param>
        /// <param name="rightindex">权限位置</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public ListAndTotalCount<UserGroupOfBBSRightSettingInfo> GetUserGroupOfBBSRightSettings(string columnid, int? rightindex, string keywords)
        {
            try
            {
                ListAndTotalCount<UserGroupOfBBSRightSettingInfo> result = new ListAndTotalCount<UserGroupOfBBSRightSettingInfo>();
                // A null rightindex and the keywords are forwarded as given. Each row is turned
                // into an entity by its own constructor, and TotalCount equals the number of rows.
                DataTable dt = this.DAL.SelectUserGroupOfBBSRightSettings(columnid, rightindex, keywords);

                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new UserGroupOfBBSRightSettingInfo(dr));
                }
                result.TotalCount = result.List.Count;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取某个权限栏目下的人员个性化权限设置
        /// </summary>
        /// <param name="columnid">栏目ID</param>
        /// <param name="rightindex">权限位置</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeOfBBSRightSettingInfo> GetEmployeeOfBBSRightSettings(string columnid, int? rightindex, string deptid, string keywords)
        {
            try
            {
                ListAndTotalCount<EmployeeOfBBSRightSettingInfo> result = new ListAndTotalCount<EmployeeOfBBSRightSettingInfo>();
                // This is the per-employee counterpart of the group query above, with an added
                // department filter, deptid. It counts rows the same way.
                DataTable dt = this.DAL.SelectEmployeeOfBBSRightSettings(columnid, rightindex, deptid, keywords);

                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new EmployeeOfBBSRightSettingInfo(dr));
                }
                result.TotalCount = result.List.Count;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 检查是否拥有此公司园地内容权限
        /// </summary>
        /// <param name="riIndex">权限</param>
        /// <param name="curUser">当前登录用户</param>
        /// <param name="creatorTypeId">内容创建人</param>
        /// <param name="columnTypeId">二级栏目编码</param>
        /// <param name="bbsLimitStr">权限字符串</param>
        /// <returns>true:有此权限 | false:无权限</returns>
        public bool HasSingleBBSDataRight(BbsRightIndex riIndex, LoginUserInfo curUser, string creatorTypeId, string columnTypeId, string bbsLimitStr)
        {
            try
            {
                // The shortcuts are checked in order: administrator, then the owner_right
                // character, then column master of the category. Only after all three fail does
                // the requested right decide the result.
                if (curUser.IsAdmin)
                {
                    return true;
                }
                if (hasBBSRightByLimitString(BbsRightIndex.owner_right, bbsLimitStr))
                {
                    return true;
                }
                //二级栏目的版主可以操作
                BbsCategoryInfo bci = new BBsCategoryManager().GetCategoryInfo(columnTypeId);
                // The category lookup happens only after the two cheaper checks fail. A blank
                // ColumnMaster never matches, so a column with no master cannot grant access
                // through this test.
                if (!string.IsNullOrWhiteSpace(bci.ColumnMaster) && bci.ColumnMaster == curUser.TypeID)
                {
                    return true;
                }

                // Apart from SELFOP and the default case, every case requires the HAS_RIGHT
                // character first. Some cases then also accept the content's creator. In C#, &&
                // binds tighter than ||, so "Read && creator" is one alternative.
                switch (riIndex)
                {
                    case BbsRightIndex.UPDATE:  //修改帖子
                        // For example, if HAS_RIGHT is '1', UPDATE and manager_right are '0', and
                        // Read is '1', then editing is allowed only when curUser.TypeID equals
                        // creatorTypeId.
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) &&
                            (hasBBSRightByLimitString(BbsRightIndex.UPDATE, bbsLimitStr) ||
                            hasBBSRightByLimitString(BbsRightIndex.manager_right, bbsLimitStr) ||
                            hasBBSRightByLimitString(BbsRightIndex.Read, bbsLimitStr) && curUser.TypeID == creatorTypeId);
                    case BbsRightIndex.ADDREPLY:    //发表评论
                        return (hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.ADDREPLY, bbsLimitStr));
                    case BbsRightIndex.Read:   //查看栏目内容
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.Read, bbsLimitStr);
                    case BbsRightIndex.manager_right:   //管理他人内容
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && (hasBBSRightByLimitString(BbsRightIndex.manager_right, bbsLimitStr) || curUser.TypeID == creatorTypeId);
                    case BbsRightIndex.Del: //删除
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && (hasBBSRightByLimitString(BbsRightIndex.Del, bbsLimitStr) || curUser.TypeID == creatorTypeId);
                    case BbsRightIndex.HAS_RIGHT:
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr);
                    case BbsRightIndex.is_ontop:
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.is_ontop, bbsLimitStr);
                    case BbsRightIndex.essenced:
                        // Essence marking accepts any of four alternatives: the essenced
                        // character, the UPDATE character, Read combined with being the creator,
                        // or manager_right.
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) &&
                            (hasBBSRightByLimitString(BbsRightIndex.essenced, bbsLimitStr) ||
                            hasBBSRightByLimitString(BbsRightIndex.UPDATE, bbsLimitStr) ||
                            hasBBSRightByLimitString(BbsRightIndex.Read, bbsLimitStr) && curUser.TypeID == creatorTypeId ||
                            hasBBSRightByLimitString(BbsRightIndex.manager_right, bbsLimitStr));
                    case BbsRightIndex.scoring:
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.scoring, bbsLimitStr);
                    case BbsRightIndex.staticing:
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.staticing, bbsLimitStr);
                    case BbsRightIndex.ADDATTACH: //上传附件
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && (hasBBSRightByLimitString(BbsRightIndex.ADDATTACH, bbsLimitStr) || curUser.TypeID == creatorTypeId);
                    case BbsRightIndex.DOWNLOADATTACH://下载附件
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.DOWNLOADATTACH, bbsLimitStr);
                    case BbsRightIndex.ADDTOPIC:
                        return hasBBSRightByLimitString(BbsRightIndex.HAS_RIGHT, bbsLimitStr) && hasBBSRightByLimitString(BbsRightIndex.ADDTOPIC, bbsLimitStr);
                    case BbsRightIndex.SELFOP:
                        // This case alone skips the HAS_RIGHT requirement. The creator always
                        // passes, and other users pass through the SELFOP character.
                        return curUser.TypeID == creatorTypeId || hasBBSRightByLimitString(BbsRightIndex.SELFOP, bbsLimitStr);
                    default:
                        // An index not listed in the switch is refused rather than allowed.
                        return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            
        }

        private bool hasBBSRightByLimitString(BbsRightIndex riIndex, string bbsLimitStr)
        {
            // The enum's numeric value is used as a character position, and only the exact
            // character "1" counts as granted. A string shorter than that position plus one throws
            // ArgumentOutOfRangeException, and a null string throws NullReferenceException.
            // Neither is caught by the DbException clause of the calling method.
            return bbsLimitStr.Substring((int)riIndex, 1) == "1";
        }
        #endregion

        /// <summary>
        /// 对象是否被指派给员工
        /// </summary>
        /// <param name="biztype">类型</param>
        /// <param name="biztypeid">对象编号</param>
        /// <param name="employeeid">需要受理的员工编号</param>
        /// <returns></returns>
        public bool ObjectIsShare(CrmBizObjectType biztype, string biztypeid, string employeeid)
        {
            // This is a direct DAL call with no administrator shortcut and no error wrapping.
            return this.DAL.ObjectIsShare(biztype, biztypeid, employeeid);
        }
    }
}
