/*
 * Business entry point for employee points. Each scoring call looks up an action's points through
 * the shared rules cache in IntegralConfigManger and passes that value to IntegralManagerDAL,
 * which updates the employee's running total and the daily total. Other members check for and add
 * rows in the per-object scoring record, average the rates given to one company or customer, and
 * return a page of the ranking list. Custom exceptions pass through unchanged, and any other error
 * is logged and wrapped in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Integral
{
    public class IntegralManager : CrmBllBase
    {
        private IntegralManagerDAL DAL;
        /// <summary>
        /// Supplies the points for each action. Its cache is static, so this instance sees rules
        /// saved through any other instance.
        /// </summary>
        private IntegralConfigManger BLL;

        public IntegralManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new IntegralManagerDAL();
            BLL = new IntegralConfigManger(m_LoginUserInfo);
        }

        /// <summary>
        /// 添加积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public void Increase(string employeeId, IntegralAction action)
        {
            try
            {
                // An action with no rule scores 0, so the call still runs and adds nothing.
                DAL.Insert(employeeId, BLL.GetIntegralByAction(action));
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
        /// 减少积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public void Reduce(string employeeId, IntegralAction action)
        {
            try
            {
                // Subtracts the rule's points; the data layer raises both totals back to zero if
                // they would go negative.
                DAL.Delete(employeeId, BLL.GetIntegralByAction(action));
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
        /// 清除积分
        /// </summary>
        /// <param name="employeeId"></param>
        public void Clear(string employeeId)
        {
            try
            {
                // Sets the running total to 0 and removes every daily row for the employee.
                // Scoring record rows are not touched.
                DAL.Delete(employeeId);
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
        /// 添加积分之前判断是否添加过
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public bool IsExistRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Returns true only when a record row matches all four of employee, action, object
                // type and object ID.
                return DAL.IsExistRecord(employeeId, action, cobjectType, cobjectId);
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
        /// 添加积分记录表
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public void IntegralRecordAdd(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId, float Rate)
        {
            try
            {
                // The points saved with the record are the current rule value. A later rule change
                // does not alter rows already written.
                DAL.InsertIntegralRecord(employeeId, action, cobjectType, cobjectId, Rate, BLL.GetIntegralByAction(action));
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
        /// 根据进入公司或者客户的ID查看评分过没有？
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public bool GetIntegralRecord(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId, string employeeTypeID)
        {
            try
            {
                // Loads every record for this action and object, whichever employee wrote it, and
                // then checks in memory whether any row belongs to employeeTypeID.
                var dt = DAL.SelectIntegralRecord(action, cobjectType, cobjectId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Single quotes are doubled so the ID stays inside the quoted DataTable filter
                    // literal; for example, ab'c becomes 'ab''c'. A null ID is matched as an empty
                    // string.
                    if (dt.Select("EmployeeId = '" + (employeeTypeID ?? string.Empty).Replace("'", "''") + "'").Length > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return false;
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
        /// 获得公司或者客户评分的平均值
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public float GetRateAverage(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Yields 0 when no record matches.
                return DAL.SelectRateAverage(action, cobjectType, cobjectId);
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
        /// 获得某个时间段的积分排行
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeIntegralInfo> GetEmployeeIntegralRankList(EmployeeIntegralRankFilter filter)
        {
            try
            {
                int totalCount = 0;
                var list = new List<EmployeeIntegralInfo>();
                // totalCount is the full match count reported by the stored procedure, not the
                // number of rows on this page.
                DataTable dtIntegralList = DAL.SelectEmployeeIntegralRankList(filter, out totalCount);
                if (dtIntegralList != null && dtIntegralList.Rows.Count > 0)
                {
                    foreach (DataRow drIntegral in dtIntegralList.Rows)
                    {
                        list.Add(new EmployeeIntegralInfo(drIntegral));
                    }
                }

                // A null or empty table still yields an empty list alongside the reported count.
                return new ListAndTotalCount<EmployeeIntegralInfo>() { TotalCount = totalCount, List = list };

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
