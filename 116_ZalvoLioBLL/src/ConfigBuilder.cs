/*
 * Builds typed configuration objects from the configuration table and keeps one instance per type
 * in a process-wide Hashtable keyed by the type's full name. Create picks the parameter-name list
 * from a fixed chain of supported config types, loads those items through ConfigManagerDAL,
 * initialises a new T from them and stores it. ClearConfigCache drops an entry so the next Create
 * reloads it. SelectParameter reads a single value straight from the table without touching the
 * cache.
 */
using System;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System.Collections.Generic;
using System.Collections;
using ZalvoLio.DAL;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// ConfigBuilder类，创建并缓存配置项对象
    /// </summary>
    public sealed class ConfigBuilder
    {
        /// <summary>
        /// Process-wide; keys are Type.ToString() values, the type's full name, and values are the
        /// initialised config objects.
        /// </summary>
        private static Hashtable _cache = new Hashtable();

        /// <summary>
        /// The key must be the type's full name as Create builds it; removing it makes the next
        /// Create of that type reload from the database. An unknown key is ignored.
        /// </summary>
        public static void ClearConfigCache(string key)
        { 
            if (_cache.ContainsKey(key))
            {
                _cache.Remove(key);
            }
          
        }

        /// <summary>
        /// 创建XXXConfigInfo的工厂方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Create<T>(bool isEnabledConfigCache = true) where T : ConfigBaseInfo, new()
        {
            Type type=typeof(T);

            // A cache hit returns the stored instance itself, so callers share one object. With
            // caching off the lookup is skipped, yet the fresh load below still replaces the
            // cached entry.
            if (isEnabledConfigCache&&_cache.ContainsKey(type.ToString()))
            {
                return (T)_cache[type.ToString()];
            }
            // Stays null when T is none of the types tested below; then default(T) is returned and
            // nothing is cached.
            System.Collections.Concurrent.ConcurrentDictionary<string, ConfigItemInfo> dictionary = null;
            if (type == typeof(EmployeeConfigInfo))
            {
                // Each branch asks a new instance of the same type for its parameter names, so
                // only the items that type uses are fetched.
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new EmployeeConfigInfo().GetParameterNames());
            }
            else if (type == typeof(KeySecuryConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new KeySecuryConfigInfo().GetParameterNames());
            }
            else if (type == typeof(SmsConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new SmsConfigInfo().GetParameterNames());
            }
            else if (type == typeof(BbsConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new BbsConfigInfo().GetParameterNames());
            }
            else if (type == typeof(ActivityConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new ActivityConfigInfo().GetParameterNames());
            }
            else if (type == typeof(FeeConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new FeeConfigInfo().GetParameterNames());
            }
            else if (type == typeof(SystemConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new SystemConfigInfo().GetParameterNames());
            }
            else if (type == typeof(ServiceConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new ServiceConfigInfo().GetParameterNames());
            }
            else if (type == typeof(ActionConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new ActionConfigInfo().GetParameterNames());
            }
            else if (type == typeof(SalesConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new SalesConfigInfo().GetParameterNames());
            }
            else if (type == typeof(CustomerConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new CustomerConfigInfo().GetParameterNames());
            }
            else if (type == typeof(AnnexConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new AnnexConfigInfo().GetParameterNames());
            }
            else if (type == typeof(CrmImConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new CrmImConfigInfo().GetParameterNames());
            }
            else if (type == typeof(ContractConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new ContractConfigInfo().GetParameterNames());
            }
            else if (type==typeof(PriceConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new PriceConfigInfo().GetParameterNames());
            }
            else if (type == typeof(TaskAssessScoreConfigInfo))
            {
                dictionary = new ConfigManagerDAL().SelectConfigItemCollections(new TaskAssessScoreConfigInfo().GetParameterNames());
            }

            if (dictionary != null)
            {
                // Trace: the first Create<SmsConfigInfo>() misses, loads SmsConfigInfo's items,
                // initialises a new instance, stores it under its type name and returns it; the
                // next call gets that same instance.
                var info = new T();
                info.Init(dictionary);
                string key = type.ToString();
                // Writes are serialised on SyncRoot; the check-then-set lets a concurrent load of
                // the same type overwrite instead of failing with a duplicate key on Add.
                lock (_cache.SyncRoot)
                {
                    if (_cache.ContainsKey(key))
                    {
                        _cache[key] = info;
                    }
                    else
                    {
                        _cache.Add(key, info);

                    }
                }

                return info;
            }
            return default(T);
        }       
       
        /// <summary>
        /// 从配置表中获取参数值
        /// </summary>
        public static string SelectParameter(string parameter)
        {
            // Reads one value from the table on every call, bypassing the cache; CRM custom
            // exceptions pass through, others become a ProgramException keeping only the message.
            try
            {
                ConfigManagerDAL dal = new ConfigManagerDAL();
                return dal.SelectParameter(parameter);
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
    }
}
