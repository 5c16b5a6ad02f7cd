/*
 * Checks whether an operator may use a product module by combining the licensed modules read from
 * configuration with the operator-to-module assignment rows in the database. One lazily created
 * instance builds the licensed module list and the product-type flags once, in its private
 * constructor. Every later call reads that list, and OperatorAndModulesManager reads and changes
 * its ModuleInfo objects directly. When the configuration's isMoudle is false, or the operator
 * type id is "0000000000", the checks skip the database and allow every licensed module. Otherwise
 * the rows from ModuleValidateManagerDAL are counted against each module's licensed maximum.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Frame.Configuration;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.PubBusiness.ProductModules
{
    public sealed class ModuleValidateManager
    {
        #region property

        private ZalvoLio.Common.Util.CrmLogger _logger;

        protected ZalvoLio.Common.Util.CrmLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new ZalvoLio.Common.Util.CrmLogger();
                }
                return _logger;
            }
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// The first null test avoids taking the lock once the instance exists. The second test,
        /// under the lock, stops a thread that waited on the lock from building another instance
        /// after the first one finished.
        /// </summary>
        public static ModuleValidateManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                            _instance = new ModuleValidateManager();
                    }
                }
                return _instance;
            }
        }

        public bool IsModuleableVersion
        {
            get { return _isModuleableVersion; }
        }

        public bool IsECTSaas
        {
            get
            {
                return _isECTSaas;
            }
        }
        public bool IsPopularCRM
        {
            get
            {
                return _isPopularCRM;
            }
        }
        public bool IsOA
        {
            get
            {
                return _isOA;
            }
        }
        public bool IsEssenceCRM
        {
            get { return _isEssenceCRM; }
        }

        public ZalvoLio.Frame.Const.ProductType ProductType
        {
            get { return _pt; }
        }
        #endregion

        private ModuleValidateManagerDAL _dal = new ModuleValidateManagerDAL();
        /// <summary>
        /// Filled once in the constructor and never rebuilt. The ModuleInfo objects are shared, so
        /// a UserCount written by any caller stays on them for every later reader.
        /// </summary>
        internal List<ModuleInfo> _availableModules = new List<ModuleInfo>();
        private ZalvoLio.Frame.Const.ProductType _pt = ProductType.Base;
        private bool  _isEssenceCRM = false;
        private bool _isECTSaas = false;
        private bool _isOA = false;
        private bool _isPopularCRM = false;
        private bool _isModuleableVersion = false;

        /// <summary>
        /// Walks every name of SoftWareMoudle and keeps the modules the configuration reports as
        /// enabled, taking each one's maximum user count from configuration and its name from the
        /// enum's display-name dictionary. The product-type flags are then fixed for the life of
        /// the instance.
        /// </summary>
        private ModuleValidateManager()
        {
            //获取用狗中信息
            Hashtable nametypesDict = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumNameDict(typeof(ZalvoLio.Frame.Const.SoftWareMoudle));
            _pt = ZalvoLio.Frame.Configuration.Configuration.Instance.ProductType;
            
            foreach (var name in Enum.GetNames(typeof(ZalvoLio.Frame.Const.SoftWareMoudle)))
            {
                ZalvoLio.Frame.Const.SoftWareMoudle module = (ZalvoLio.Frame.Const.SoftWareMoudle)Enum.Parse(typeof(ZalvoLio.Frame.Const.SoftWareMoudle), name);
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.Moudle(module))
                {
                    _availableModules.Add(new ModuleInfo { ModuleType = module
                        , MaxUserCount = ZalvoLio.Frame.Configuration.Configuration.Instance.MoudleUser(module)
                        , ModuleName = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(module, nametypesDict)
                    });
                }
            }

            _isModuleableVersion = ZalvoLio.Frame.Configuration.Configuration.Instance.isMoudle;
            _isEssenceCRM = _pt == ProductType.CRM;
            _isECTSaas = _pt == ProductType.ECTSaas;
            _isOA = _pt == ProductType.OA;
            _isPopularCRM = _pt == ProductType.PopularCRM;
        }

        /// <summary>
        /// Returns false for a module that is not licensed. It returns true without a query when
        /// isMoudle is off or the id is "0000000000", and otherwise defers to the DAL, which also
        /// requires the module's total assignments to be within its limit.
        /// </summary>
        public bool IsValid(ZalvoLio.Frame.Const.SoftWareMoudle module, string operatorTypeId)
        {
            try
            {
                //validate module availability by license dog
                ModuleInfo m = _availableModules.Find((p)=>p.ModuleType == module);
                if (m == null)
                {
                    return false;
                }

                if (!IsModuleableVersion || operatorTypeId == "0000000000")
                {
                    return true;
                }

                return _dal.IsExist(m,operatorTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged and rewrapped as ProgramException with code -1.
                // CrmCustomException is caught first so it reaches the caller unchanged.
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 返回的是指定操作员有权限的所有模块（模块人数均未达上限）
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <returns></returns>
        public HashSet<SoftWareMoudle> ModulesOfHasRight(string operatorTypeId)
        {
            try
            {
                HashSet<SoftWareMoudle> ret = new HashSet<SoftWareMoudle>();
                
                // In the bypass case the result is every licensed module, the same set
                // GetAllModules returns.
                if (!IsModuleableVersion || operatorTypeId == "0000000000")
                {
                    foreach (ModuleInfo item in this._availableModules)
                    {
                        ret.Add(item.ModuleType);
                    }
                    return ret;
                }

                // Table 0 holds this operator's assignment rows and table 1 every assignment row
                // of those same modules, so counting table-1 rows with a given ModuleID gives that
                // module's current user count.
                DataSet ds = _dal.SelectModuleByOperator(operatorTypeId);
                //查询系统中用户配置的所有模块信息
                ModuleInfo m;
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    m = _availableModules.Find((p) => p.ModuleType == (SoftWareMoudle)r["ModuleID"]);
                    // A module is kept when it is licensed and its user count does not exceed the
                    // limit: with MaxUserCount 5, five assigned operators keep it and six drop it.
                    if (m != null && ds.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(r["ModuleID"])).Count() <= m.MaxUserCount && ret.Contains(m.ModuleType) == false)
                    {
                        ret.Add(m.ModuleType);
                    }
                }
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 超过用户数限制的模块，返回false
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool ValidateModulesUserCount(string operatorTypeId, out string errMsg)
        {
            try
            {
                // errMsg stays empty unless a module over its limit is found.
                errMsg = "";

                if (!IsModuleableVersion || operatorTypeId == "0000000000")
                {
                    return true;
                }

                DataSet ds = _dal.SelectModuleByOperator(operatorTypeId);
                //查询系统中用户配置的所有模块信息
                ModuleInfo m;
                // Stops at the first licensed module of this operator whose assignment count is
                // above MaxUserCount and names it in errMsg. Rows for unlicensed modules are
                // ignored.
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    m = _availableModules.Find((p) => p.ModuleType == (SoftWareMoudle)r["ModuleID"]);
                    if (m != null)
                    {
                        //检查模块中配置的人数是否达最大
                        if (ds.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(r["ModuleID"])).Count() > m.MaxUserCount)
                        {
                            errMsg = string.Format("'{0}'模块超出用户数限制，请联系管理员。", m.ModuleName);
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Ignores the operator and isMoudle, returning a new set of all licensed module types
        /// without touching the database.
        /// </summary>
        public HashSet<SoftWareMoudle> GetAllModules()
        {
            HashSet<SoftWareMoudle> ret = new HashSet<SoftWareMoudle>();
            foreach (ModuleInfo item in this._availableModules)
            {
                ret.Add(item.ModuleType);
            }
            return ret;
        }

        private static ModuleValidateManager _instance = null;
        private static object _instanceLock = new object();
    }
}
