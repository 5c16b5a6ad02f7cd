/*
 * Business layer over the CoObject read-tracking records, which store which employee last had a
 * given object of a given type open. Each method passes its arguments straight to
 * ObjectReadManagerDAL. The select methods convert returned rows into ObjectReadInfo. Every method
 * rethrows CrmCustomException unchanged and logs any other exception before rethrowing it as
 * ProgramException with the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// 对象查看控制表——CoObjectRead
    /// 描述：
    ///         1、主要用于控制对象在其他操作员用户界面查看时，做丢失修改时，丢失操作时，的对象上一操作员记录信息查询
    ///         2、原本打算放在缓存中处理(功能已取消)
    ///         3、记录的创建人为null，原因是，资源更新的时候，只能是有了的修改权限才能修改，才能进行资源有新的保存操作
    /// </summary>
    /// <remarks></remarks>
    public class ObjectReadManager : CrmBllBase 
    {
        /// <summary>
        /// Created in the constructor and used by every method.
        /// </summary>
        private ObjectReadManagerDAL DAL;

        /// <summary>
        /// 对象查看控制业务层初始化
        /// </summary>
        public ObjectReadManager()
        {
            DAL = new ObjectReadManagerDAL();
        }

        /// <summary>
        /// 更新操作对象记录信息
        /// </summary>
        /// <param name="EmployeeTypeID">操作员类型ID</param>
        /// <param name="Cobject">对象类型</param>
        /// <param name="CoObjectTypeID">被查看对象类型</param>
        /// <remarks></remarks>
        public void UpdateObjectRead(string EmployeeTypeID,CrmBizObjectType Cobject,string CoObjectTypeID)
        {
            try
            {
                // No validation happens here, so argument checks are left to the DAL.
                DAL.UpdateObjectRead(EmployeeTypeID, Cobject, CoObjectTypeID);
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

        /// <summary>
        /// 检测当前操作员用户对象的查看标志
        /// </summary>
        /// <param name="EmployeeTypeID">操作员类型ID</param>
        /// <param name="Cobject">对象类型</param>
        /// <param name="CoObjectTypeID">被查看对象类型</param>
        /// <remarks></remarks>
        public bool CheckObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                // Returns the DAL's flag unchanged.
                return DAL.CheckObjectRead(EmployeeTypeID, Cobject, CoObjectTypeID);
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

        /// <summary>
        /// 查询对象记录信息
        /// </summary>
        /// <param name="EmployeeTypeID">操作员类型ID</param>
        /// <param name="Cobject">对象类型</param>
        /// <param name="CoObjectTypeID">被查看对象类型</param>
        /// <remarks></remarks>
        public ObjectReadInfo SelectObjectReadInfo(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                DataTable oDataTable = DAL.SelectObjectReadInfo(EmployeeTypeID, Cobject, CoObjectTypeID);
                // Only the first row is used when the DAL returns several. Null is returned when
                // ChkDataTableHasRow finds no rows.
                if (ChkDataTableHasRow(oDataTable))
                {
                    return new ObjectReadInfo(oDataTable.Rows[0]);
                }
                return null;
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

        /// <summary>
        /// 查询部门相关对象记录信息
        /// </summary>
        /// <param name="Dep">部门ID</param>
        /// <param name="Cobject">对象类型</param>
        /// <param name="CoObjectTypeID">被查看对象类型</param>
        /// <remarks></remarks>
        public List<ObjectReadInfo > SelectDepObjectReadInfo(string Dep, CrmBizObjectType Cobject, string CoObjectTypeID,bool includeSubDep,bool includeAll)
        {
            try
            {
                DataTable oDataTable = DAL.SelectDepObjectReadInfo(Dep, Cobject, CoObjectTypeID,includeSubDep,includeAll);
                // When there are no rows, the result is null rather than an empty list, so callers
                // must check for null before enumerating.
                List < ObjectReadInfo > list = null;
                if (ChkDataTableHasRow(oDataTable))
                {
                    list = new List<ObjectReadInfo>();
                    // One ObjectReadInfo is built per row, keeping the DAL's row order.
                    foreach (DataRow oDataRow in oDataTable.Rows)
                    {
                        list.Add(new ObjectReadInfo(oDataRow));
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
