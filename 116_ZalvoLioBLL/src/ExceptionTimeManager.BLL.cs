/*
 * Stores and reads a year's calendar adjustments: exception dates and adjusted workdays. Save
 * checks every incoming date, clears the year through the DAL, then inserts each exception date
 * with the flag false and each workday with the flag true. GetExceptionTime reads a year back and
 * renders each row as a date key mapped to its IsAdd column. GetChineseFestivalDate only forwards
 * to the DAL. All three methods pass a CrmCustomException through unchanged; any other exception
 * is logged and rethrown as a ProgramException that carries only its message.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class ExceptionTimeManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor; every method of this instance uses it.
        /// </summary>
        ExceptionTimeManagerDAL DAL;

        public ExceptionTimeManager()
        {
            this.DAL = new ExceptionTimeManagerDAL();
        }
        /// <summary>
        /// 保存例外日期，及调整的工作日
        /// </summary>
        /// <param name="exceptionTimes"></param>
        /// <param name="workdays"></param>
        public void Save(string exceptionTimes, string workdays, string currentYear)
        {
            try
            {
                // Every date is parsed once before the delete so that a bad date leaves the year
                // untouched.
                foreach (string str in (exceptionTimes + "," + workdays).Split(','))
                {
                    if (!String.IsNullOrWhiteSpace(str)) DateTime.Parse(str);
                }

                // A blank year skips the delete, so the inserts below are added on top of whatever
                // dates the year already holds.
                if (!String.IsNullOrWhiteSpace(currentYear))
                {
                    this.DAL.DeleteCurrentKpiDate(currentYear);
                }

                if (!String.IsNullOrWhiteSpace(exceptionTimes))
                {
                    // Input is a comma-separated date list such as "2024-10-1,2024-10-2"; empty
                    // entries from doubled or trailing commas are skipped; any entry
                    // DateTime.Parse cannot read has already stopped the save before the delete.
                    string[] arr = exceptionTimes.Split(',');
                    foreach (string str in arr)
                    {
                        // Exception dates are written with the flag false.
                        if (!String.IsNullOrWhiteSpace(str))
                            this.DAL.InsertExceptionTimeSetting(DateTime.Parse(str), false);
                    }
                }

                if (!String.IsNullOrWhiteSpace(workdays))
                {
                    string[] arr = workdays.Split(',');
                    foreach (string str in arr)
                    {
                        // Workdays use the same insert with the flag true and run after all
                        // exception dates, so a date listed in both strings is inserted twice,
                        // once with each flag.
                        if (!String.IsNullOrWhiteSpace(str))
                            this.DAL.InsertExceptionTimeSetting(DateTime.Parse(str), true);
                    }
                }                
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                // The full exception text goes to the log, but the ProgramException thrown next
                // keeps only the message; CrmCustomException never reaches this clause because of
                // the clause above.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 返回json格式例外日期列表
        /// </summary>
        /// <param name="currentYear"></param>
        /// <returns></returns>
        public string GetExceptionTime(int currentYear)
        {
            try
            {
                StringBuilder str = new StringBuilder();

                System.Data.DataTable dt = this.DAL.SelectExceptionTime(currentYear);
                // A null table and a table with no rows both return the literal {}.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        // Each row becomes a single-quoted date key with month and day unpadded, a
                        // colon, a lower-case boolean and a comma; a row dated 2024-03-05 with
                        // IsAdd true appends '2024-3-5':true, to the builder.
                        str.AppendFormat("'{0}':{1},", Convert.ToDateTime(dr["CurTime"]).ToString("yyyy-%M-%d"),
                            Convert.ToBoolean(dr["IsAdd"]).ToString().ToLower());
                    }
                    // Drops the comma left after the last row before the braces are added.
                    if (str.ToString().EndsWith(","))
                        str.Remove(str.Length - 1, 1);
                    if (str.Length > 0)
                    {
                        str.Insert(0, "{");
                        // AppendLine puts a line break after the closing brace; the Trim on return
                        // removes it again.
                        str.AppendLine("}");
                    }
                }
                else
                    str.Append("{}");
                return str.ToString().Trim();
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        public DateTime GetChineseFestivalDate(FestivalType festival, int year)
        {
            try
            {
                return this.DAL.GetChineseFestivalDate(festival, year);
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
    }
}
