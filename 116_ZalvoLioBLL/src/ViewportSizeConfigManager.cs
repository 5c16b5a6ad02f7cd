/*
 * Stores and reads per-user layout state for one page: the size and the expanded or collapsed
 * state of named regions. The employee and page name are fixed at construction and scope every DAL
 * call, so another user or page needs a new manager. SetSize and GetConfigInfo log and wrap
 * unknown exceptions as ProgramException. Expand and Collapse call the DAL with no guard, so their
 * exceptions pass through as thrown.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.DAL;
using System.Security;
using System.Data;

namespace ZalvoLio.BLL
{
    public class ViewportSizeConfigManager:CrmBllBase
    {
        private string Employee { get; set; }
        private string PageName { get; set; }
        private ViewportSizeConfigManageDAL DAL { get; set; }
        public ViewportSizeConfigManager(string employee, string pageName)
        {
            Employee = employee;
            PageName = pageName;
            DAL = new ViewportSizeConfigManageDAL();
        }

        /// <summary>
        /// 设置布局大小
        /// </summary>
        /// <param name="region"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetSize(string region, int width, int height)
        {
            try
            {
                // Width and height are passed unchecked, so zero or negative values go to the DAL
                // as they are.
                DAL.SetSize(Employee, PageName, region, width, height);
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
        /// 展开
        /// </summary>
        /// <exception cref="SecurityException">无操作权限</exception>
        /// <exception cref="Exception">出错</exception>
        public void Expand(string region)
        {
            DAL.Expand(Employee, PageName, region);
        }

        /// <summary>
        /// 收缩
        /// </summary>
        /// <exception cref="SecurityException">无操作权限</exception>
        /// <exception cref="Exception">出错</exception>
        public void Collapse(string region)
        {
            DAL.Collapse(Employee, PageName, region);
        }

        /// <summary>
        /// 获取布局配置信息
        /// </summary>
        /// <returns></returns>
        /// <exception cref="SecurityException">无操作权限</exception>
        /// <exception cref="Exception">出错</exception>
        public Dictionary<string, object> GetConfigInfo()
        {
            try
            {
                Dictionary<string, object> returnValue = new Dictionary<string, object>();
                // The reader is read forward once and is closed and disposed after the loop on the
                // normal path.
                IDataReader Reader = DAL.SelectConfigInfo(Employee, PageName);
                // Reused for each row, and only set when the row's Region is not null.
                string region = "";
                while (Reader.Read())
                {
                    // Rows with a null Region are skipped entirely.
                    if (Reader["Region"] != DBNull.Value)
                    {
                        region = Reader["Region"].ToString();
                        // The first row seen for a region wins and later duplicates are ignored,
                        // so the DAL's row order decides which size is kept.
                        if (!returnValue.ContainsKey(region))
                        {
                            // A null Width or Height becomes 0. IsExpand has no null check, so a
                            // null there makes Convert.ToBoolean throw, and the general catch
                            // wraps that as a ProgramException. The values are anonymous objects
                            // stored as object, so callers reach Width, Height and IsExpand only
                            // through reflection or serialization.
                            returnValue.Add(region, new { Width = Reader["Width"] == DBNull.Value ? 0 : Convert.ToInt32(Reader["Width"]), Height = Reader["Height"] == DBNull.Value ? 0 : Convert.ToInt32(Reader["Height"]), IsExpand = Convert.ToBoolean(Reader["IsExpand"]) });
                        }
                    }
                }
                Reader.Close();
                Reader.Dispose();
                return returnValue;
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
