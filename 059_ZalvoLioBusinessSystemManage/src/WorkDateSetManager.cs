using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.Data;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// Business layer for attendance calendar exceptions: the dates that are turned into working
    /// days or into days off for one attendance rule.
    /// </summary>
    public class WorkDateSetManager : CrmBllBase
    {
        private WorkDateSetManagerDAL DAL;

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="user">当前登录用户实体</param>
        public WorkDateSetManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new WorkDateSetManagerDAL();
        }

        #region 部署
        /// <summary>
        /// 保存部署配置
        /// </summary>
        /// <param name="exceptionTimes"></param>
        /// <param name="workdays"></param>
        /// <param name="currentYear"></param>
        public void Save(string exceptionTimes, string workdays, string currentYear, string AttendanceID)
        {
            try
            {
                // The whole year is cleared first and then rewritten, so every save must pass the
                // full set of exceptions for that year. A blank year skips the delete, and the
                // inserts then add to whatever rows are already there.
                // Every date is parsed once before the delete so that a bad date leaves the year untouched.
                foreach (var pd in ((exceptionTimes ?? "") + "," + (workdays ?? "")).Split(new Char[] { ',' }))
                {
                    if (!string.IsNullOrWhiteSpace(pd))
                    {
                        DateTime.Parse(pd);
                    }
                }
                if (!string.IsNullOrWhiteSpace(currentYear))
                {
                    DAL.DeleteCurrentKpiDate(currentYear, AttendanceID);
                }

                if (!string.IsNullOrWhiteSpace(exceptionTimes))
                {
                    // Input is a comma list of dates such as "2024-1-1,2024-2-10". Blank items
                    // from stray commas are skipped. A bad date makes DateTime.Parse throw, and
                    // that surfaces as ProgramException.
                    var dates = exceptionTimes.Split(new Char[] { ',' });
                    foreach (var d in dates)
                    {
                        if (!string.IsNullOrWhiteSpace(d))
                        {
                            // Each date gets one row, with the flag false here for a day off and
                            // true below for an extra working day. Nothing here removes
                            // duplicates.
                            DAL.InsertExceptionTimeSetting(DateTime.Parse(d), false, AttendanceID);
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(workdays))
                {

                    var workday = workdays.Split(new Char[] { ',' });
                    foreach (var wd in workday)
                    {
                        if (!string.IsNullOrWhiteSpace(wd))
                        {
                            DAL.InsertExceptionTimeSetting(DateTime.Parse(wd), true, AttendanceID);
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Builds a JS object literal keyed by date for the calendar page, for example
        /// {'2024-1-1':false,'2024-2-4':true}, where true marks an added working day.
        /// </summary>
        public string GetExceptionTime(int currentYear, string AttendanceID)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                DataTable dt = DAL.SelectExceptionTime(currentYear, AttendanceID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The format "yyyy-%M-%d" drops the leading zeros from month and day,
                        // giving a key like '2024-1-5', so the page must build its keys the same
                        // way.
                        sb.AppendFormat("'{0}':{1},", Convert.ToDateTime(row["CurTime"]).ToString("yyyy-%M-%d"), Convert.ToBoolean(row["IsAdd"]).ToString().ToLower());
                    }
                    // Drops the trailing comma left by the loop before the braces are added.
                    if (sb.ToString().EndsWith(","))
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    if (sb.Length > 0)
                    {
                        sb.Insert(0, "{");
                        // AppendLine adds a newline, and the Trim on return removes it again.
                        sb.AppendLine("}");
                    }
                }
                else
                {
                    // With no rows the result is still a valid empty object.
                    sb.Append("{}");
                }
                return sb.ToString().Trim();
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion


    }
}
