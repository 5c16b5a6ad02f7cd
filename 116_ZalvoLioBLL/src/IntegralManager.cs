/*
 * Business-layer access to employee points through IntegralManagerDAL: adding and deducting
 * points, recording an employee's action on a business object with a rating and points, querying
 * those records and average ratings, and building a ranked employee list. Each public method
 * forwards its arguments to one DAL call inside the same guard. CrmCustomException is rethrown
 * untouched. Any other exception is written to Logger with the UNKNOWN_ERROR resource text and the
 * full exception, then replaced by a ProgramException that carries only the original message. One
 * DAL instance is created in the constructor and used by every call on that manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;

namespace ZalvoLio.BLL
{
    public class IntegralManager:CrmBllBase
    {
        /// <summary>
        /// Created once per manager and reused by every method, so all calls made through one
        /// IntegralManager go through the same DAL object.
        /// </summary>
        private IntegralManagerDAL DAL;
        public IntegralManager()
        {
            DAL = new IntegralManagerDAL();
        }

        /// <summary>
        /// 增加积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Add(string employeeId, float num)
        {
            // The caller gets either the original CrmCustomException or a ProgramException, not
            // the DAL's own exception type.
            try
            {
                DAL.Insert(employeeId, num);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // Bare throw keeps the original stack trace, and custom exceptions are not logged
                // at this layer.
                throw;
            }
            catch (Exception ex)
            {
                // The full exception, with its stack trace, goes only to the log.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Only ex.Message is carried into the wrapper, so callers lose the inner exception
                // and its stack trace.
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 扣除积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Remove(string employeeId, float num)
        {
            try
            {
                // The amount is passed as given, and this layer checks neither its sign nor any
                // balance before the deduction.
                DAL.Delete(employeeId, num);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 判断记录是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsExistRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Matches on all four values together: employee, action, object type and object
                // id.
                return DAL.IsExistRecord(employeeId, action, cobjectType, cobjectId);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 记录事物
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <param name="Rate">评分</param>
        public void IntegralRecordAdd(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId, float Rate, float Integral)
        {
            try
            {
                // Rate and Integral are stored with the action. GetIntegralRecord and
                // GetRateAverage later query by action, object type and object id only, without
                // employeeId.
                DAL.InsertIntegralRecord(employeeId, action, cobjectType, cobjectId, Rate, Integral);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 取得事物的记录
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public DataTable GetIntegralRecord(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Unlike IsExistRecord, no employeeId is passed, so the lookup is keyed only by
                // action, object type and object id.
                return DAL.SelectIntegralRecord(action, cobjectType, cobjectId);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 取得平均分
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public float GetRateAverage(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                return DAL.SelectRateAverage(action, cobjectType, cobjectId);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            } 
        }

        /// <summary>
        /// 得到员工积分排名信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeIntegralInfo> GetEmployeeIntegralRankList(EmployeeIntegralRankFilter filter)
        {
            try
            {
                // Set through the DAL's out parameter and not derived from the rows, so TotalCount
                // is independent of List.Count.
                int totalCount = 0;
                List<EmployeeIntegralInfo> list = new List<EmployeeIntegralInfo>();

                DataTable tempDT = DAL.SelectEmployeeIntegralRankList(filter, out totalCount);
                // A null or empty table yields an empty list rather than null, so callers can
                // iterate List without a null check.
                if (tempDT != null && tempDT.Rows.Count > 0)
                {
                    foreach (DataRow row in tempDT.Rows)
                    {
                        // Each row is mapped by the EmployeeIntegralInfo constructor in the DAL's
                        // row order, so the ranking order is whatever the query returned.
                        list.Add(new EmployeeIntegralInfo(row));
                    }
                }

                return new ListAndTotalCount<EmployeeIntegralInfo>()
                {
                    TotalCount = totalCount,
                    List = list
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
