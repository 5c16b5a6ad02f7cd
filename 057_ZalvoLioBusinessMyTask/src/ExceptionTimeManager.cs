/*
 * Manages per-scheme exception dates for the assessment calendar: rows with IsAdd 0 come from the
 * exceptionTimes list and make CheckWorkday report a non-working day, and rows with IsAdd 1 come
 * from the workdays list and are returned by GetWorkDayList. Each public method forwards to the
 * ExceptionTimeManagerDAL created in the constructor. CheckWorkday first resolves an employee type
 * to a scheme ID through TaskSetSchemeManager. Save rewrites a year by deleting and then
 * reinserting, and GetExceptionTime renders the same rows as an object-literal string. Every
 * method rethrows CrmCustomException unchanged and logs anything else before wrapping its message
 * in ProgramException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    ///  考核-目标(年度)异常时间设置业务类
    /// </summary>
    public class ExceptionTimeManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and used by every method of this manager.
        /// </summary>
        private ExceptionTimeManagerDAL DAL;
        /// <summary>
        /// The user goes to the base class and is exposed there as CurrentUserInfo, which
        /// CheckWorkday hands on to TaskSetSchemeManager.
        /// </summary>
        public ExceptionTimeManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new ExceptionTimeManagerDAL();
        }

        /// <summary>
        /// 检测时间是否工作
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool CheckWorkday(DateTime date, string employeeTypeID)
        {
            try
            {
                // Scheme 0 is the fallback. When the employee type has no scheme the lookup
                // returns null, and the check runs against rows stored with KpiTypeID 0, which is
                // also the default scheme of Save and the list methods.
                int taskSetSchemeID = 0;

                //获取员工类型对应的方案ID 
                TaskSetSchemeInfo setSchemeInfo = new TaskSetSchemeManager(CurrentUserInfo).GetTaskSetSchemeInfo(employeeTypeID);
                if (setSchemeInfo !=null)
                {
                    // ID is nullable, so a scheme whose ID is empty throws
                    // InvalidOperationException here, and the generic catch wraps it into
                    // ProgramException.
                    taskSetSchemeID = setSchemeInfo.ID.Value;
                }
                // The DAL returns true unless a row with IsAdd 0 exists for exactly this date and
                // scheme, so dates saved as workdays and dates with no row both count as working.
                return DAL.CheckWorkday( date, taskSetSchemeID);
            }
            catch (CrmCustomException)
            {
                // Application exceptions pass through unchanged; only other exceptions are logged
                // and wrapped below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message survives in the new exception; the full stack trace is kept
                // only in the log entry written above.
                throw new ProgramException(ex.Message);
            }
        }
      
        /// <summary>
        /// 保存对应的异常日期
        /// </summary>
        /// <returns></returns>
        public void Save(string exceptionTimes,string workdays,string currentYear, int taskSetSchemeID = 0)
        {
            try
            {
                // This validation pass runs over both lists joined by a comma, and a null list
                // concatenates as empty. For example, exceptionTimes "2012-11-28" with workdays ""
                // gives "2012-11-28,", whose empty second piece is skipped.
                foreach (string item in (exceptionTimes + "," + workdays).Split(','))
                {
                    // The parsed value is discarded; the call exists only to throw FormatException
                    // for a malformed date, which ends the method before the delete runs.
                    if (!string.IsNullOrWhiteSpace(item)) DateTime.Parse(item);
                }

                // With a blank year nothing is deleted, so the inserts below add to the existing
                // rows, and a date saved again gets a second row.
                if(!string.IsNullOrWhiteSpace(currentYear))
                {
                    // Clears both IsAdd 0 and IsAdd 1 rows of the year for this scheme, so the two
                    // lists below replace that year's settings rather than merge with them. The
                    // dates in the lists are not checked to fall in currentYear.
                    DAL.DeleteCurrentKpiDate(currentYear, taskSetSchemeID);
                }

                if (!string.IsNullOrWhiteSpace(exceptionTimes))
                {
                    string[] exceptionTimeArray = exceptionTimes.Split(',');

                    foreach (string item in exceptionTimeArray)
                    {
                        if (string.IsNullOrWhiteSpace(item)) continue;

                        // DateTime.Parse follows the current culture. Every item was parsed
                        // once before the delete, so a malformed one fails before any change.
                        DAL.InsertExceptionTimeSetting(DateTime.Parse(item), false, taskSetSchemeID);
                    }
                }


                if (!string.IsNullOrWhiteSpace(workdays))
                {
                    string[] workDayArray = workdays.Split(',');

                    foreach (string item in workDayArray)
                    {
                        if (string.IsNullOrWhiteSpace(item)) continue;

                        // Stored with IsAdd 1. A date in both lists is inserted once with each
                        // flag, and CheckWorkday then reports it as non-working because an IsAdd 0
                        // row exists.
                        DAL.InsertExceptionTimeSetting(DateTime.Parse(item), true, taskSetSchemeID);
                    }
                }
                
            }
            catch(CrmCustomException)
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
        /// 获取节假日工作的时间列表
        /// </summary>
        /// <param name="dt1">开始日期</param>
        /// <param name="dt2">结束日期</param>
        /// <param name="taskSetSchemeID"></param>
        /// <returns></returns>
        public List<DateTime> GetWorkDayList(DateTime dt1, DateTime dt2, int taskSetSchemeID = 0)
        {
            try
            {
                List<DateTime> list = new List<DateTime>();
                // Both bounds are inclusive, and only IsAdd 1 rows of the given scheme come back.
                DataTable dt = DAL.SelectWorkDayList(dt1, dt2, taskSetSchemeID);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        // A DBNull CurTime converts to an empty string and is skipped rather than
                        // failing the parse.
                        if (!string.IsNullOrWhiteSpace(item["CurTime"].ToString()))
                        {
                            // The value makes a round trip through text, so both ToString and
                            // Parse follow the current culture.
                            list.Add(DateTime.Parse(item["CurTime"].ToString()));
                        }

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

        /// <summary>
        ///获取异常时间列表（Date型）
        /// </summary>
        /// <param name="dt1">开始日期</param>
        /// <param name="dt2">结束日期</param>
        /// <returns></returns>
        public List<DateTime> GetExceptionList(DateTime dt1, DateTime dt2, int taskSetSchemeID = 0)
        {
            try
            {
                List<DateTime> list = new List<DateTime>();
                // Same flow as GetWorkDayList but for IsAdd 0 rows, the dates that CheckWorkday
                // reports as non-working.
                DataTable dt = DAL.SelectExceptionList(dt1, dt2, taskSetSchemeID);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        if (!string.IsNullOrWhiteSpace( item["CurTime"].ToString()))
                        {
                            list.Add(DateTime.Parse(item["CurTime"].ToString()));
                        }
                        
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

        /// <summary>
        /// 获取指定年份的异常时间列表 格式：{"2012-11-28": true,"2012-11-30": false}
        /// </summary>
        /// <param name="currentYear"></param>
        /// <returns></returns>
        public string GetExceptionTime(int currentYear, int taskSetSchemeID = 0)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Unlike the two list methods, this query returns rows of both flags for the
                // calendar year of CurTime.
                DataTable dtExceptionTime = DAL.SelectExceptionTime(currentYear, taskSetSchemeID);

                if (dtExceptionTime != null && dtExceptionTime.Rows.Count > 0)
                {
                    foreach (DataRow row in dtExceptionTime.Rows)
                    {
                        // Each row becomes a single-quoted key and a lower-case boolean; for
                        // example, CurTime 2012-11-05 with IsAdd 1 gives '2012-11-5':true, because
                        // %M and %d drop leading zeros.
                        sb.AppendFormat("'{0}':{1},", Convert.ToDateTime(row["CurTime"]).ToString("yyyy-%M-%d"), Convert.ToBoolean(row["IsAdd"]).ToString().ToLower());
                    }

                    // With at least one row the builder always ends in a comma here, so this drops
                    // the comma after the last entry.
                    if (sb.ToString().EndsWith(","))
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    

                    // The braces wrap the entries; for example, two rows give
                    // {'2012-11-28':true,'2012-11-30':false}.
                    if (sb.Length > 0)
                    {
                        sb.Insert(0, "{");
                        // AppendLine adds a line break, which the final Trim removes.
                        sb.AppendLine("}");
                    }
                }
                else
                {
                    // A null or empty table yields an empty object rather than an empty string.
                    sb.Append("{}");
                }

                return sb.ToString().Trim();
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
        /// 根据年份,中国节假日类型转换为对应的阳历日期
        /// </summary>
        /// <param name="festival">中国节假日类型</param>
        /// <param name="year">年份</param>
        /// <returns></returns>
        public DateTime GetChineseFestivalDate(FestivalType festival, int year)
        {
            try
            {
                // Pass-through only; the date calculation and its lookup live entirely in the DAL.
                return DAL.GetChineseFestivalDate(festival, year);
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
