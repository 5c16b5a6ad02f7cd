/*
 * Manages the employees assigned to check or sign a business object, scoped to the object type
 * given when the manager is built. Each call to the FlowCoEmployeeManagerDAL passes that type, and
 * the returned DataTable rows are wrapped in FlowCoEmployeeInfo objects. Both Remove overloads
 * pass the rows the data layer returns on to MessageManager, which removes the matching pending
 * messages. The message source for those is picked from the same object type. Save passes a check
 * or sign action to the data layer and turns its result code into a BusinessException.
 */
using ZalvoLio.Model;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
namespace ZalvoLio.PubBusiness.CoObject
{
    public class FlowCoEmployeeManager : CrmBllBase
    {
        /// <summary>
        /// Object type that scopes every query and delete. The constructor always sets it, so
        /// reading .Value is safe after construction.
        /// </summary>
        private CrmBizObjectType? _t;
        public FlowCoEmployeeManager(CrmBizObjectType t, LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            _t = t;
        }

        /// <summary>
        /// 根据ID查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FlowCoEmployeeInfo GetDetails(int id)
        {
            DataTable dt = new FlowCoEmployeeManagerDAL().SelectList(_t.Value, id);
            // When no row matches, this throws a BusinessException rather than returning null.
            if (dt.Rows.Count > 0)
            {
                return new FlowCoEmployeeInfo(dt.Rows[0]);
            }
            throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_NOTFOUND);
        }

        /// <summary>
        /// 根据对象查询编制人员
        /// </summary>
        /// <param name="cObjectId"></param>
        /// <returns></returns>
        public List<FlowCoEmployeeInfo> GetList(string cObjectId,FlowCoEmployeeType? flowCoType=null)
        {
            DataTable dt = new FlowCoEmployeeManagerDAL().SelectList(_t.Value, cObjectId, flowCoType);
            // The result is never null. When no rows match, an empty list is returned.
            if (dt.Rows.Count > 0)
            {
                List<FlowCoEmployeeInfo> list = new List<FlowCoEmployeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FlowCoEmployeeInfo(row));
                }
                return list;
            }
            return new List<FlowCoEmployeeInfo>();
        }

        /// <summary>
        /// 根据对象查询编制审核和签名信息
        /// </summary>
        /// <param name="cObjectId"></param>
        /// <param name="employeeId">员工ID</param>
        /// <param name="checkId">审核编号</param>
        /// <param name="signId">签收编号</param>
        /// <returns></returns>
        public List<FlowCoEmployeeInfo> GetCoCheckAndSignInfoForEmployee(string cObjectId, string employeeId,out int checkId,out int signId)
        {
            // A value of -1 means the employee has no row of that type. If several rows match, the
            // last one read wins.
            checkId = -1;
            signId = -1;
            // The full list for the object is returned, not only the employee's own rows.
            List<FlowCoEmployeeInfo> list= GetList(cObjectId);
            foreach (FlowCoEmployeeInfo fi in list)
            {
                if (fi.EmployeeTypeID == employeeId)
                {
                    if (fi.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                    {
                        checkId = fi.ID.Value;
                    }
                    else if (fi.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                    {
                        signId = fi.ID.Value;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="co"></param>
        public void Save(FlowCoEmployeeInfo co)
        {
            // The result code is read as follows: 1 means the check or sign action failed, and 2
            // means a duplicate. Any other value is treated as success.
            int returnType = new FlowCoEmployeeManagerDAL().CheckAndSign(co);
            if (returnType == 1)
            {
                // A failed result for a type that is neither Check nor Sign falls through
                // without an exception.
                if (co.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_CHECKFALSE);
                }
                else if (co.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_SIGNFALSE);
                }
            }
            else if (returnType == 2 && co.CoObjectType == CrmBizObjectType.CoSetting)
            {
                throw new BusinessException("该编制设置和系统中已审批通过或正在审批的编制设置重复，不能通过审批。");
            }
        }
        /// <summary>
        /// 根据IDs删除
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(List<int> ids)
        {
            // An empty list skips the data call, so no messages are touched.
            if (ids.Count > 0)
            {
                DeleteCoMessage(new FlowCoEmployeeManagerDAL().DeleteById(_t.Value, ids));
            }
        }

        /// <summary>
        /// 根据对象删除
        /// </summary>
        /// <param name="cObjectId"></param>
        public void Remove(string cObjectId, FlowCoEmployeeType? flowCoType = null, string[] employeeIds = null)
        {
            // A blank object id deletes nothing. When flowCoType and employeeIds are null, they
            // are passed to the data layer as they are.
            if (!string.IsNullOrWhiteSpace(cObjectId))
            {
                DeleteCoMessage(new FlowCoEmployeeManagerDAL().DeleteByCobject(_t.Value, cObjectId, flowCoType, employeeIds));
            }
        }

        /// <summary>
        /// 删除编制待办
        /// </summary>
        /// <param name="employeeIds"></param>
        private void DeleteCoMessage(DataTable employeeIds)
        {
            // Each row gives two string arguments for MessageManager.Remove: column 0 first, then
            // column 1. A null or empty table removes nothing.
            if (employeeIds != null && employeeIds.Rows.Count > 0)
            {
                foreach (DataRow dr in employeeIds.Rows)
                {
                    // GetCoMessageType is evaluated once per row. For an unsupported object type,
                    // it throws on the first row, after the database delete has already run.
                    MessageManager.Instance.Remove(GetCoMessageType(), dr[0].ToString(), dr[1].ToString());
                }
            }
        }

        private MessageSourceType GetCoMessageType()
        {
            // Only Campaign, Order, Quote and Contract map to a message source. Any other type
            // throws. For example, a manager built for CoSetting that deletes rows with pending
            // messages will raise FLOWCOEMPLOYEEINFO_UNSUPORTTYPE.
            switch (_t.Value)
            {
                case CrmBizObjectType.Campaign:
                    return MessageSourceType.FLOWCAMPAIGNEXAMINE;
                case CrmBizObjectType.Order:
                    return MessageSourceType.FLOWORDEREXAMINE;
                case CrmBizObjectType.Quote:
                    return MessageSourceType.FLOWQUOTEEXAMINE;
                case CrmBizObjectType.Contract:
                    return MessageSourceType.FLOWCONTRACTEXAMINE;
                default:
                    throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
            }
        }

        /// <summary>
        /// 立项时添加的验收人给立项会议的签到、营销方案创建负责人审核人添加权限
        /// 评审专家给立项会议的签到、营销方案创建负责人审核人添加权限
        /// </summary>
        /// <param name="relationInfo"></param>
        /// <param name="typeId"></param>
        public void RelationObject(RelationInfo relationInfo, string typeId)
        {
            if (relationInfo == null || string.IsNullOrWhiteSpace(typeId))
                return;
            // Both the Check entry and the Sign entry are written, even when Auditor or Signed is
            // empty. How empty values are handled is left to InsertOrUpdate.
            FlowCoEmployeeManagerDAL dal = new FlowCoEmployeeManagerDAL();
            dal.InsertOrUpdate(_t.Value, typeId, FlowCoEmployeeType.Check, relationInfo.Auditor,null);
            dal.InsertOrUpdate(_t.Value, typeId, FlowCoEmployeeType.Sign, relationInfo.Signed,null);
        }

        /// <summary>
        /// 项目相关添加内容之后的添加编制审核人权限
        /// </summary>
        /// <param name="feType"></param>
        /// <param name="relationInfo"></param>
        /// <param name="typeId"></param>
        public void RelationAddObject(FlowCoEmployeeType feType,RelationInfo relationInfo, string typeId)
        {
            if (relationInfo == null || string.IsNullOrWhiteSpace(typeId))
                return;
            FlowCoEmployeeManagerDAL dal = new FlowCoEmployeeManagerDAL();
            // Only the entry matching feType is added, and only when its employee value is not
            // blank. Any other feType does nothing.
            if (feType == FlowCoEmployeeType.Check)
            {
                if (!string.IsNullOrWhiteSpace(relationInfo.Auditor))
                {
                    //添加验收人给立项会议签到,营销方案档案创建负责人审核
                    dal.AddCheckOrSignCoEmployee(_t.Value, typeId, feType, relationInfo.Auditor);
                }
            }
            else if (feType == FlowCoEmployeeType.Sign)
            {
                if (!string.IsNullOrWhiteSpace(relationInfo.Signed))
                {
                    dal.AddCheckOrSignCoEmployee(_t.Value, typeId, feType, relationInfo.Signed);
                }
            }
        }

        /// <summary>
        /// 查询编制历史
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public DataTable GetSignHistory(string typeId, CrmBizObjectType objectType)
        {
            // This uses the objectType argument, not the manager's own type, so it can read
            // history for a different object type.
            return new FlowCoEmployeeManagerDAL().SelectSignHistory(typeId, objectType);
        }


        /// <summary>
        /// 查询除登录人之外的所有审核人对象
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<string> GetAllCoEmployeeExSelf(string typeId)
        {
            // The list can hold the same employee twice if that employee has both a Check row and
            // a Sign row.
            List<string> list=new List<string>();
            List<FlowCoEmployeeInfo> fceiList = GetList(typeId);
            if (fceiList != null && fceiList.Count > 0)
            {
                foreach (FlowCoEmployeeInfo fcei in fceiList)
                {
                    // Only the current user's TypeID is compared, so every other assigned employee
                    // is kept.
                    if (fcei.EmployeeTypeID != CurrentUserInfo.TypeID)
                    {
                        list.Add(fcei.EmployeeTypeID);
                    }
                }
            }
            return list;
        }
    }
}
