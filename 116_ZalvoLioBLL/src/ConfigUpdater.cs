/*
 * Writes configuration objects back to the database through ConfigManagerDAL, then clears the
 * matching entry in ConfigBuilder's cache so that later reads rebuild from the stored values. The
 * string overload below writes a single parameter and clears no cache.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 配置写入者
    /// </summary>
    public sealed class ConfigUpdater
    {
        /// <summary>
        /// 保存到数据库
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="config">配置信息</param>
        public static void SaveToDatabase<T>(T config) where T : ConfigBaseInfo
        {
            // A null config is ignored: nothing is written and no cache entry is cleared.
            if (config == null)
            {
                return;
            }
            Type type = typeof(T);
            if (type == typeof(ActionConfigInfo))
            {
                List<ConfigItemInfo> items = config.GetConfigItemList();
                foreach (ConfigItemInfo item in items)
                {
                    // For ActionConfigInfo, these two items are forced to "1" before saving,
                    // whatever value the caller set.
                    if (item.ParameterName == "TaskDUsed" || item.ParameterName == "TaskWUsed")
                    {
                        item.Value = "1";
                    }

                }
                (new ConfigManagerDAL()).UpdateToDatabase(items);
            }
            else
            {

                (new ConfigManagerDAL()).UpdateToDatabase(config.GetConfigItemList());
            }
            // The cache key is the type's full name. It is cleared only after the DAL write has
            // returned without throwing.
            ConfigBuilder.ClearConfigCache(type.ToString());
        }

        /// <summary>
        /// 保存到数据库
        /// </summary>
        /// <param name="paramter">配置</param>
        /// <param name="value">新值</param>
        public static void SaveToDatabase(string paramter, string value)
        {
            (new ConfigManagerDAL()).UpdateToDatabase(paramter, value);
        }
    }
}
