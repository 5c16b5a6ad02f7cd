/*
 * Manages the check and sign participants (FlowCoEmployeeInfo) of records of one business object
 * type. That type is fixed by the constructor and passed to every FlowCoEmployeeManagerDAL call
 * except GetSignHistory. Reads wrap DAL rows in info objects. Removals delete rows through the
 * DAL, then remove the matching messages through MessageManager, using a message source type
 * derived from the object type. No method here catches exceptions, so DAL errors reach the caller
 * unchanged.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class FlowCoEmployeeManager : CrmBllBase
    {
        /// <summary>
        /// Nullable, but the only constructor always assigns it, so the _t.Value reads below do not
        /// throw.
        /// </summary>
        private CrmBizObjectType? _t = null;
        public FlowCoEmployeeManager(CrmBizObjectType t) { _t = t; }

        #region 公共方法
        /// <summary>
        /// 详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FlowCoEmployeeInfo GetDetails(int id)
        {
            FlowCoEmployeeManagerDAL DAL = new FlowCoEmployeeManagerDAL();
            // Only the first row is used, and no row raises the not-found BusinessException.
            DataTable dt = DAL.SelectList(_t.Value, id);
            if (dt.Rows.Count > 0)
            {
                return new FlowCoEmployeeInfo(dt.Rows[0]);
            }
            throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_NOTFOUND);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="cObjectId"></param>
        /// <returns></returns>
        public List<FlowCoEmployeeInfo> GetList(string cObjectId, FlowCoEmployeeType? flowCoType = null)
        {
            FlowCoEmployeeManagerDAL DAL = new FlowCoEmployeeManagerDAL();
            DataTable dt = DAL.SelectList(_t.Value, cObjectId, flowCoType);
            if (dt.Rows.Count > 0)
            {
                List<FlowCoEmployeeInfo> list = new List<FlowCoEmployeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FlowCoEmployeeInfo(row));
                }
                return list;
            }
            // Returns an empty list, not null, when nothing matches.
            return new List<FlowCoEmployeeInfo>();
        }

        /// <summary>
        /// Scans every participant of the record for employeeId. checkId and signId stay -1 when no
        /// matching Check or Sign entry exists, and if several match, the last one in list order
        /// wins. The full list is returned, not only the matches.
        /// </summary>
        public List<FlowCoEmployeeInfo> GetCoCheckAndSignInfoForEmployee(string cObjectId, string employeeId,out int checkId,out int signId)
        {
            checkId = -1;
            signId = -1;
            var li=GetList(cObjectId);
            foreach (var p in li)
            {
                if (p.EmployeeTypeID==employeeId)
                {
                    if (p.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                    {
                        checkId = p.ID.Value;
                    }
                    else if (p.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                    {
                        signId = p.ID.Value;
                    }
                }
            }
            return li;
        }

        public void Save(FlowCoEmployeeInfo co)
        {
            FlowCoEmployeeManagerDAL DAL = new FlowCoEmployeeManagerDAL();
            DAL.CheckAndSign(co);
        }

        public void Remove(List<int> ids)
        {
            // An empty id list skips the DAL entirely.
            if (ids.Count > 0)
            {
                FlowCoEmployeeManagerDAL DAL = new FlowCoEmployeeManagerDAL();
                // The delete returns a table whose first two columns are passed, row by row, to
                // MessageManager.Remove.
                this.DeleteCoMessage(DAL.DeleteById(_t.Value, ids));
            }
        }
        public void Remove(string cObjectId, FlowCoEmployeeType? flowCoType = null, string[] employeeIds = null)
        {
            // A blank cObjectId deletes nothing. flowCoType and employeeIds are passed through
            // unchanged.
            if (!String.IsNullOrWhiteSpace(cObjectId))
            {
                FlowCoEmployeeManagerDAL DAL = new FlowCoEmployeeManagerDAL();
                this.DeleteCoMessage(DAL.DeleteByCobject(_t.Value, cObjectId, flowCoType, employeeIds));

            }
        }
        private void DeleteCoMessage(DataTable employeeIds)
        {
            if (employeeIds != null && employeeIds.Rows.Count > 0)
            {
                MessageManager DAL = new MessageManager();
                foreach (DataRow row in employeeIds.Rows)
                {
                    // GetCoMessageType is evaluated per row, so an unsupported object type fails
                    // on the first row, after the DAL delete has already run.
                    DAL.Remove(GetCoMessageType(), row[0].ToString(), row[1].ToString());
                }
            }
        }

        private MessageSourceType GetCoMessageType()
        {
            // Only Cases, Customer, Leads and Opportunity map to a message source type. Any other
            // type throws a BusinessException.
            switch (_t.Value)
            {
                case CrmBizObjectType.Cases:
                    return MessageSourceType.cases;
                case CrmBizObjectType.Customer:
                    return MessageSourceType.customer;
                case CrmBizObjectType.Leads:
                    return MessageSourceType.leads;
                case CrmBizObjectType.Opportunity:
                    return MessageSourceType.opportunity;
                default:
                    throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
            }
        }

        /// <summary>
        /// 更新信息到协作中
        /// </summary>
        /// <param name="relationInfo">审核人和签收人</param>
        /// <param name="typeId">对象ID</param>
        public void RelationObject(RelationInfo relationInfo, string typeId)
        {
            // A null relationInfo or blank typeId is ignored. Otherwise both the Check entry
            // (Auditor) and the Sign entry (Signed) are written, each through InsertOrUpdate.
            if (relationInfo == null || string.IsNullOrWhiteSpace(typeId)) return;
            var p = new FlowCoEmployeeManagerDAL();
            p.InsertOrUpdate(_t.Value, typeId, FlowCoEmployeeType.Check, relationInfo.Auditor);
            p.InsertOrUpdate(_t.Value, typeId, FlowCoEmployeeType.Sign, relationInfo.Signed);
        }

        /// <summary>
        /// 获取审核签收历史记录
        /// </summary>
        /// <param name="typeId">对象编号</param>
        /// <param name="objectType">对象的类型</param>
        /// <returns></returns>
        public DataTable GetSignHistory(string typeId, CrmBizObjectType objectType)
        {
            var dal = new FlowCoEmployeeManagerDAL();
            // Uses the objectType argument, not the type given to the constructor.
            return dal.SelectSignHistory(typeId, objectType);
        }
         
        #endregion

    }
}
