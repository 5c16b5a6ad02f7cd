/*
 * Stores and reads per-user, per-page layout settings for named regions (width, height and
 * expanded state). Each call goes to ViewportSizeConfigManageDAL keyed by the current user's
 * TypeID and the page name given at construction. SetSize and GetConfigInfo let CrmCustomException
 * through and turn other failures into a logged ProgramException, while Expand and Collapse call
 * the data layer unwrapped.
 */
using System;
using System.Collections.Generic;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// ViewportSizeConfig相关操作类
    /// </summary>
    public class ViewportSizeConfigManager : CrmBllBase
    {
        #region 私有属性

        /// <summary>
        /// Set once in the constructor and passed as part of the key on every data-layer call.
        /// </summary>
        private string PageName { get; set; }

        private ViewportSizeConfigManageDAL DAL { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">登录用户信息</param>
        /// <param name="pageName">页面名字</param>
        public ViewportSizeConfigManager(Model.LoginUserInfo user, string pageName)
            : base(user)
        {
            this.PageName = pageName;

            // Each manager gets its own data-access instance.
            this.DAL = new ViewportSizeConfigManageDAL();
        }

        /// <summary>
        /// 改变大小
        /// </summary>
        /// <param name="region">区域</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public void SetSize(string region, int width, int height)
        {
            try
            {
                this.DAL.SetSize(base.CurrentUserInfo.TypeID, this.PageName, region, width, height);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 展开
        /// </summary>
        /// <param name="region">区域</param>
        public void Expand(string region)
        {
            // No handler here, so any exception from the data layer reaches the caller unwrapped
            // and unlogged.
            this.DAL.Expand(base.CurrentUserInfo.TypeID, this.PageName, region);
        }

        /// <summary>
        /// 折叠
        /// </summary>
        /// <param name="region">区域</param>
        public void Collapse(string region)
        {
            this.DAL.Collapse(base.CurrentUserInfo.TypeID, this.PageName, region);
        }

        /// <summary>
        /// 取得配置信息
        /// </summary>
        /// <returns>配置信息</returns>
        public Dictionary<string, object> GetConfigInfo()
        {
            try
            {
                Dictionary<string, object> configInfo = new Dictionary<string, object>();

                // The reader is disposed by the using block even if a conversion below throws.
                using (System.Data.IDataReader reader = this.DAL.SelectConfigInfo(base.CurrentUserInfo.TypeID, this.PageName))
                {
                    string Region = "";

                    while (reader.Read())
                    {
                        // Rows with a null Region are skipped entirely.
                        if (reader["Region"] != System.DBNull.Value)
                        {
                            Region = reader["Region"].ToString();

                            // Only the first row seen for a region is kept; later rows with the
                            // same Region are ignored.
                            if (!configInfo.ContainsKey(Region))
                            {
                                // Null Width or Height becomes 0: rows ("left", 200, null, true)
                                // then ("left", 300, 400, false) yield left = {Width 200, Height
                                // 0, IsExpand true}.
                                configInfo.Add(Region, new
                                {
                                    Width = reader["Width"] == System.DBNull.Value ? 0 : Convert.ToInt32(reader["Width"]),
                                    Height = reader["Height"] == System.DBNull.Value ? 0 : Convert.ToInt32(reader["Height"]),
                                    IsExpand = Convert.ToBoolean(reader["IsExpand"])
                                });
                            }
                        }
                    }
                }

                return configInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
    }
}
