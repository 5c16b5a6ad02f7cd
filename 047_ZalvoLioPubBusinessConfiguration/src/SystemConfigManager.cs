/*
 * Serves configuration to the rest of the program from two process-wide static caches backed by
 * ConfigManagerDAL. Menu names are cached per SystemMenuType under a lock, and a miss reloads the
 * whole menu table. Create<T> builds typed configuration objects derived from ConfigBaseInfo,
 * fills them from the parameters they name, and caches them under their type name in a concurrent
 * dictionary. SaveToDatabase<T> writes a typed object back and then evicts its cache entry, so the
 * next Create<T> reloads from the database.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.PubBusiness.Configuration
{
    public sealed class SystemConfigManager
    {
        /// <summary>
        /// Maps a menu ID to its display name; every read and rebuild happens inside lock(_menu).
        /// </summary>
        private static Dictionary<SystemMenuType, string> _menu = new Dictionary<SystemMenuType, string>();
        /// <summary>
        /// Holds typed configuration objects keyed by the generic type's full name, as returned by
        /// Type.ToString.
        /// </summary>
        private static ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();
        private static ConfigManagerDAL _dal = new ConfigManagerDAL();

        #region Methods zone

        /// <summary>获取系统菜单设置</summary>
        /// <param name="menu">菜单ID</param>
        /// <returns>菜单设置</returns>
        /// <exception cref="ZalvoLio.Common.Exception">业务异常基类</exception>
        public static string Menu(SystemMenuType menu, bool isEnabledConfigCache = true)
        {
            try
            {
                lock (_menu)
                {
                // 读缓存
                if (isEnabledConfigCache && _menu.ContainsKey(menu)) return _menu[menu];

                // On a miss, or when caching is off, the whole menu table is read again.
                DataTable dt = _dal.SelectSystemMenuList();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The map is cleared only when rows came back, so an empty table keeps the
                    // earlier entries.
                    _menu.Clear();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The ID column is unboxed as int and cast to the enum. A blank or
                        // whitespace NewName falls back to DefaultName, so NewName " " with
                        // DefaultName "Home" gives "Home". A repeated ID makes Add throw, and that
                        // surfaces as ProgramException.
                        _menu.Add((SystemMenuType)(int)dt.Rows[i]["ID"],
                            string.IsNullOrWhiteSpace(dt.Rows[i]["NewName"].ToString())
                                ? dt.Rows[i]["DefaultName"].ToString()
                                : dt.Rows[i]["NewName"].ToString());
                    }
                }

                if (_menu.ContainsKey(menu)) return _menu[menu];

                // An unknown menu ID gives an empty string rather than an error.
                return "";
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 清除配置缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearConfigCache(string key)
        {
            if (_cache.ContainsKey(key))
            {
                object deleteObject;
                _cache.TryRemove(key, out deleteObject);
            }
        }

        /// <summary>
        /// 工厂方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Create<T>(bool isEnabledConfigCache = true) where T : ConfigBaseInfo, new()
        {
            // The cache key comes from the generic argument T, not from any runtime subtype.
            var type = typeof (T);
            // 读缓存
            if (isEnabledConfigCache && _cache.ContainsKey(type.ToString()))
                return (T) _cache[type.ToString()];

            // 读数据库
            var result = new T();
            // The new instance supplies the parameter names it needs; names with no row in the
            // table are simply missing from the collection handed to Init.
            var configCollection = _dal.SelectConfigItemCollections(result.GetParameterNames());
            if (configCollection != null)
            {
                //配置初始化
                result.Init(configCollection);

                var key = type.ToString();
                // The result is stored even when caching was disabled for this call, and it
                // replaces any earlier entry.
                if (_cache.ContainsKey(key))
                    _cache[key] = result;
                else
                    _cache.TryAdd(key, result);
            }

            return result;
        }

        public static string SelectParameter(string parameter)
        {
            try
            {
                return _dal.SelectParameter(parameter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存配置到数据库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="config"></param>
        public static void SaveToDatabase<T>(T config) where T : ConfigBaseInfo
        {
            if (config == null) return;

            var type = typeof (T);
            // typeof(T) is the static argument, so an ActionConfigInfo passed as ConfigBaseInfo
            // takes the else branch and evicts a different cache key.
            if (type == typeof (ActionConfigInfo))
            {
                var list = config.GetConfigItemList();
                foreach (var configItemInfo in list)
                {
                    // Before saving, the TaskDUsed and TaskWUsed items are set to "1", whatever
                    // value the object held.
                    if (configItemInfo.ParameterName == "TaskDUsed" || configItemInfo.ParameterName == "TaskWUsed")
                    {
                        configItemInfo.Value = "1";
                    }
                }
                _dal.UpdateToDatabase(list);
            }
            else
                _dal.UpdateToDatabase(config.GetConfigItemList());

            // Eviction follows the write, so the next Create<T> reads the saved values.
            ClearConfigCache(type.ToString());
        }

        /// <summary>
        /// 保存配置到数据库
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="value"></param>
        public static void SaveToDatabase(string paramter, string value)
        {
            // Writes one value directly and leaves _cache untouched, so a cached typed object
            // keeps its old value until it is evicted.
            _dal.UpdateToDatabase(paramter, value);
        }

        #endregion

    }
}
