/*
 * Keeps a process-wide cache of points rules, which maps each action name to the points value read
 * from the rules table, and lets callers replace those rules. GetIntegralByAction fills the cache
 * on first use through fillCache and then answers from memory. SaveIntegralRule writes the rules
 * through the data layer, empties the cache and raises the clear flag, so the next lookup reloads
 * from the database. The cache, the flag and the lock are static, so every instance shares them.
 * Custom exceptions pass through unchanged, and any other error is logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Integral
{
    public class IntegralConfigManger : CrmBllBase
    {
        private IntegralConfigMangerDAL dal;
        public IntegralConfigManger(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            dal = new IntegralConfigMangerDAL();
        }

        /// <summary>
        /// True until fillCache has loaded the table. SaveIntegralRule sets it back to true after a
        /// write, which forces a reload on the next lookup.
        /// </summary>
        private static bool _cacheIsClear = true;
        private static object _lock = new object();
        /// <summary>
        /// Keys are the IntegralAction column and values are the Integral column, both kept as
        /// strings; values are parsed again on every read.
        /// </summary>
        private static System.Collections.Hashtable _integralCache = new System.Collections.Hashtable();//缓存积分规则

        /// <summary>
        /// 获取积分规则中积分类型的积分数
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public float GetIntegralByAction(IntegralAction action)
        {
            try
            {
                if (_cacheIsClear)
                {
                    fillCache();
                }

                // The key is the enum name from ToString. A rule stored under any other spelling
                // is not found, and that action scores 0.
                if (_integralCache.ContainsKey(action.ToString()))
                {
                    return Convert.ToSingle(_integralCache[action.ToString()]);
                }

                return 0;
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
        /// 保存积分规则
        /// </summary>
        /// <param name="ruleSetting"></param>
        public void SaveIntegralRule(string ruleSetting)
        {

            try
            {
                if (string.IsNullOrWhiteSpace(ruleSetting))
                {
                    return;
                }

                Dictionary<string, string> dicIntegralConfig = new Dictionary<string, string>();
                // Pairs are separated by '|' and written as key=value, so "a=5|b=3" gives a→"5"
                // and b→"3". Empty pieces are dropped. A piece without '=' or a repeated key
                // throws before anything is written, and the error ends as ProgramException.
                var arraySetting = ruleSetting.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string keyvalue in arraySetting)
                {
                    var keyValueArray = keyvalue.Split('=');
                    dicIntegralConfig.Add(keyValueArray[0], keyValueArray[1]);
                }

                dal.Update(dicIntegralConfig);

                // The cache is reset only after the update returns, so a failed write leaves the
                // old rules in memory.
                _integralCache.Clear();
                _cacheIsClear = true;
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
        /// 填充积分规则缓存
        /// </summary>
        private void fillCache()
        {
            if (_cacheIsClear)
            {
                lock (_lock)
                {
                    // Checked again inside the lock, so a thread that waited while another thread
                    // filled the cache does not add the same keys a second time, which
                    // Hashtable.Add would reject.
                    if (_cacheIsClear)
                    {
                        var table = dal.SelectIntegralRule();
                        foreach (DataRow row in table.Rows)
                        {
                            _integralCache.Add(row["IntegralAction"].ToString(), row["Integral"].ToString());
                        }
                        _cacheIsClear = false;
                    }
                }
            }
        }
    }
}
