/*
 * Business-layer front for records of who has read a CRM object; every query or update is handed
 * to one ObjectReadManagerDAL created per instance. Methods that return rows turn each DataRow
 * into an ObjectReadInfo. The two list methods differ on empty results: one returns an empty
 * ListAndTotalCount, the other null. Errors follow one rule: CrmCustomException passes through,
 * and anything else is logged as an unknown error and rethrown as ProgramException carrying only
 * its message.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class ObjectReadManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and reused by every call on this instance.
        /// </summary>
        private ObjectReadManagerDAL DAL;

        /// <summary>
        /// user is only passed to the base class; nothing in this class reads it.
        /// </summary>
        public ObjectReadManager(LoginUserInfo user) : base(user)
        {
            DAL = new ObjectReadManagerDAL();
        }

        #region 更新阅读记录信息,查看指定员工是否存在阅读记录，若不存在，则记录并调用CRM_ObjectRead表中的ReadTotal加1
        /// <summary>
        /// 更新阅读记录信息,查看指定员工是否存在阅读记录，若不存在，则记录并调用CRM_ObjectRead表中的ReadTotal加1
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <param name="Cobject"></param>
        /// <param name="CoObjectTypeID"></param>
        public void UpdateObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            // The insert-or-increment decision is made entirely by the DAL; this wrapper adds only
            // the error mapping.
            try
            {
                // 插入或更新
                DAL.UpdateObjectRead(EmployeeTypeID, Cobject, CoObjectTypeID);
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

        public bool CheckObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                // Returns the DAL's answer unchanged; nothing is cached here, so each call goes to
                // the DAL.
                return DAL.CheckObjectRead(EmployeeTypeID, Cobject, CoObjectTypeID);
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

        #region 根据员工ID和目标对象ID查询阅读记录实体 ObjectReadInfo SelectObjectReadInfo(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        /// <param name="EmployeeTypeID"></param>
        /// <param name="Cobject"></param>
        /// <param name="CoObjectTypeID"></param>
        public ObjectReadInfo SelectObjectReadInfo(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                DataTable dt = DAL.SelectObjectReadInfo(EmployeeTypeID, Cobject, CoObjectTypeID);
                // Only the first row is used if several match, and a null or empty table gives
                // null, so callers must check for null.
                return (dt != null && dt.Rows.Count > 0) ? new ObjectReadInfo(dt.Rows[0]) : null;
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

        #region 根据目标对象ID查询阅读记录的总条数 int GetObjectReadTotal(CrmBizObjectType Cobject, string CoObjectTypeID)
        /// <param name="Cobject"></param>
        /// <param name="CoObjectTypeID"></param>
        public int GetObjectReadTotal(CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                return DAL.SelectObjectReadTotal(Cobject, CoObjectTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 根据目标对象ID查询阅读记录列表 ListAndTotalCount<ObjectReadInfo> SelectObjectReadList(CrmBizObjectType Cobject, string CoObjectTypeID)
        /// <param name="Cobject"></param>
        /// <param name="CoObjectTypeID"></param>
        public ListAndTotalCount<ObjectReadInfo> SelectObjectReadList(CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                ListAndTotalCount<ObjectReadInfo> Record = new ListAndTotalCount<ObjectReadInfo>();
                DataTable dt = DAL.SelectObjectReadList(Cobject, CoObjectTypeID);
                List<ObjectReadInfo> ReadList = new List<ObjectReadInfo>();

                // TotalCount is the number of rows returned rather than a separate count: 3 rows
                // gives TotalCount 3 and a 3-item List. With no rows, Record keeps whatever
                // ListAndTotalCount's constructor set.
                if (dt != null && dt.Rows.Count > 0)
                {
                    Record.TotalCount = dt.Rows.Count;
                    foreach (DataRow dr in dt.Rows)
                    {
                        ReadList.Add(new ObjectReadInfo(dr));
                    }

                    Record.List = ReadList;
                }

                return Record;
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

        #region 由部门上级取得可查看的部门所有下级人员的阅读记录列表 List<ObjectReadInfo> SelectDepObjectReadInfo(string Dep,CrmBizObjectType Cobject, string CoObjectTypeID, Boolean includeSubDep,Boolean includeAll)
        /// <summary>
        /// 60.1.78 由部门上级取得可查看的部门所有下级人员的阅读记录列表
        /// </summary>
        /// <param name="Dep">上级部门节点区域编码</param>
        /// <param name="Cobject">主客户类型，客户机会事件客户 leads</param>
        /// <param name="CoObjectTypeID">主客户ID</param>
        /// <param name="includeSubDep">查询结果中是否包含子部门</param>
        /// <param name="includeAll">查询是否包含主管的根目录的下级节点为整体部门</param>
        /// <returns>阅读记录列表</returns>
        public List<ObjectReadInfo> SelectDepObjectReadInfo(string Dep, CrmBizObjectType Cobject, string CoObjectTypeID, Boolean includeSubDep, Boolean includeAll)
        {
            try
            {

                // The department scoping selected by includeSubDep and includeAll happens in the
                // DAL; this method only converts the rows.
                DataTable dt = DAL.SelectDepObjectReadInfo(Dep, Cobject, CoObjectTypeID, includeSubDep, includeAll);
                List<ObjectReadInfo> Record = null;

                // Returns null rather than an empty list when nothing matches, unlike
                // SelectObjectReadList, so callers must check for null before iterating.
                if (dt != null && dt.Rows.Count > 0)
                {
                    Record = new List<ObjectReadInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        Record.Add(new ObjectReadInfo(dr));
                    }
                }

                return Record;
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
    }
}
