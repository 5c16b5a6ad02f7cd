/*
 * Decides which software modules an operator may use. A single lazily created instance reads the
 * modules enabled in configuration once, with each one's user limit and display name, and also
 * reads whether module restriction is switched on. IsValid, ModulesOfHasRight and
 * ValidateModulesUserCount then check an operator against that cached list. When restriction is
 * off or the operator ID is "0000000000", the list is accepted as it is; otherwise module
 * assignments loaded through the data-access object decide. All three rethrow CrmCustomException
 * unchanged, and they log any other exception and wrap it in a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ProductModules
{
    public sealed class ModuleValidateManager : CrmBllBase
    {
        #region 初始化

        /// <summary>
        /// Holds the single instance, created on the first read of Instance; since the module list
        /// is built only in the constructor, it reflects configuration as it stood at that moment.
        /// </summary>
        private static ModuleValidateManager _instance = null;
        private static object _instanceLock = new object();

        public static ModuleValidateManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // building an instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ModuleValidateManager();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        private bool _isModuleableVersion = true;

        /// <summary>
        /// 可以有模块限制的版本
        /// </summary>
        public bool IsModuleableVersion { get { return _isModuleableVersion; } }

        ModuleValidateManagerDAL _dal = new ModuleValidateManagerDAL();


        /// <summary>
        /// Filled once in the constructor. A module missing from this list is never granted by
        /// IsValid or ModulesOfHasRight, and ValidateModulesUserCount ignores it.
        /// </summary>
        internal List<ModuleInfo> _availableModules = new List<ModuleInfo>();
        private ModuleValidateManager()
        {
            //当前使用者允许可用的模块获取并保存
            var nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(SoftWareMoudle));

            // Each enum member is parsed back from its name and kept only if Configuration.Moudle
            // reports it enabled; its user limit comes from MoudleUser.
            foreach (var itemName in Enum.GetNames(typeof(SoftWareMoudle)))
            {
                var key = (SoftWareMoudle)Enum.Parse(typeof(SoftWareMoudle), itemName);
                if (Configuration.Instance.Moudle(key))
                {
                    var module = new ModuleInfo
                    {
                        ModuleType = key,
                        MaxUserCount = Configuration.Instance.MoudleUser(key),
                        ModuleName = EnumNameConvert.GetNamedEnumItemDisplayName(key, nameDict),
                    };

                    _availableModules.Add(module);
                }
            }

            _isModuleableVersion = Configuration.Instance.isMoudle;
        }

        /// <summary>
        /// 模块是否有效
        /// </summary>
        /// <param name="module"></param>
        /// <param name="operatorTypeId"></param>
        /// <returns></returns>
        public bool IsValid(SoftWareMoudle module, string operatorTypeId)
        {
            try
            {
                var findModule = _availableModules.Find(p => p.ModuleType == module);
                if (findModule == null)
                {
                    return false;
                }
                else
                {
                    //当前版本支持模块化
                    if (IsModuleableVersion)
                    {
                        //系统管理员
                        if (operatorTypeId == "0000000000")
                        {
                            return true;
                        }
                        else
                        {
                            // For any other operator, the data-access object decides, given the
                            // matched ModuleInfo and the operator ID.
                            return _dal.IsExist(findModule, operatorTypeId);
                        }
                    }
                    else
                    {
                        //非模块化版本
                        return true;
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Application exceptions pass through as they are; only other exceptions are
                // logged and converted below.
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                // Only the message is carried into ProgramException; the full exception, with its
                // stack trace, goes to the log on the line above.
                throw new ProgramException(error.Message);
            }
        }

        public HashSet<SoftWareMoudle> ModulesOfHasRight(string operatorTypeId)
        {
            try
            {
                var result = new HashSet<SoftWareMoudle>();

                // With restriction off, or for the administrator ID, every configured module is
                // granted without consulting the database or the user limits.
                if (IsModuleableVersion == false || operatorTypeId == "0000000000")
                {
                    foreach (var item in _availableModules)
                    {
                        result.Add(item.ModuleType);
                    }
                }
                else
                {
                    // The returned DataSet is read as two tables, both carrying a ModuleID column:
                    // Tables[0] lists the modules to examine, and the rows of Tables[1] are
                    // counted per ModuleID.
                    var moduleAndOperators = _dal.SelectModuleByOperator(operatorTypeId);
                    int userCount = 0;
                    foreach (DataRow row in moduleAndOperators.Tables[0].Rows)
                    {
                        // row["ModuleID"] is unboxed straight to the enum, so the column must hold
                        // the enum's underlying type; any other type throws and ends up as a
                        // ProgramException.
                        var findModule = _availableModules.Find(p => p.ModuleType == (SoftWareMoudle)row["ModuleID"]);
                        if (findModule != null)
                        {
                            // Counts the Tables[1] rows whose ModuleID equals this row's ModuleID,
                            // comparing both as Int32.
                            userCount = moduleAndOperators.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(row["ModuleID"])).Count();
                            // The limit is inclusive: with MaxUserCount 5, a count of 5 grants the
                            // module and a count of 6 drops it. A module listed twice in Tables[0]
                            // is still added only once.
                            if (userCount <= findModule.MaxUserCount && !result.Contains(findModule.ModuleType))
                            {
                                result.Add(findModule.ModuleType);
                            }
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 检查当前使用者拥有情况，是否符合拥有的模块的数量限制
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <returns></returns>
        public bool ValidateModulesUserCount(string operatorTypeId, out string errMsg)
        {
            try
            {
                // Assigned before any branch, so errMsg is empty on every true return.
                errMsg = "";
                //非模块化版本
                if (IsModuleableVersion == false || operatorTypeId == "0000000000")
                {
                    return true;
                }
                else
                {
                    var moduleAndOperators = _dal.SelectModuleByOperator(operatorTypeId);
                    int userCount = 0;
                    // Uses the same counting as ModulesOfHasRight, but stops at the first
                    // configured module over its limit, so errMsg names only that module; modules
                    // not in the configured list are skipped.
                    foreach (DataRow row in moduleAndOperators.Tables[0].Rows)
                    {
                        var findModule = _availableModules.Find(p => p.ModuleType == (SoftWareMoudle)row["ModuleID"]);
                        if (findModule != null)
                        {
                            userCount = moduleAndOperators.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(row["ModuleID"])).Count();
                            // Only a strictly greater count fails: a count equal to MaxUserCount
                            // passes, which matches the inclusive limit in ModulesOfHasRight.
                            if (userCount > findModule.MaxUserCount)
                            {
                                errMsg = string.Format("'{0}'模块超出用户数限制，请联系管理员。", findModule.ModuleName);
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }
    }

    #region ModuleInfo Define
    /// <summary>
    /// Entry in the manager's configured module list; the constructor fills ModuleType, ModuleName
    /// and MaxUserCount.
    /// </summary>
    [Serializable]
    public class ModuleInfo
    {
        public SoftWareMoudle ModuleType { get; set; }
        public string ModuleName { get; set; }
        public int UserCount { get; set; }
        public int MaxUserCount { get; set; }
    }

    [Serializable]
    public class ModuleOperator
    {
        public ModuleOperator()
        {
        }

        /// <summary>
        /// Reads TypeID, Name and IslockLogin through the field reader; a null row leaves all three
        /// null.
        /// </summary>
        public ModuleOperator(DataRow row)
        {
            if (row != null)
            {
                var data = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = data.ReadString("TypeID");
                this.Name = data.ReadString("Name");
                this.IslockLogin = data.ReadBool("IslockLogin");
            }
        }

        public string TypeID { get; set; }

        public string Name { get; set; }

        public bool? IslockLogin { get; set; }
    }
    #endregion
}
