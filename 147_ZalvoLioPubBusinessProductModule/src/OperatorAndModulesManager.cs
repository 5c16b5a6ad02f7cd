/*
 * Manages which operators are assigned to which licensed modules and reports module usage, for a
 * logged-in user passed to the base class. Writes go through OperatorAndModulesManagerDAL; the two
 * add methods send an XML string of ids. Reads combine that DAL, ModuleValidateManagerDAL and the
 * licensed list held by ModuleValidateManager.Instance. Several reads set UserCount directly on
 * that list's shared ModuleInfo objects and return those same objects, so the counts are seen by
 * every other holder. Each public method past the constructor logs unexpected exceptions and
 * rethrows them as ProgramException with code -1, letting CrmCustomException through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using System.Data.Common;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.ProductModules
{
    public class OperatorAndModulesManager : ZalvoLio.Common.CrmBllBase
    {
        public OperatorAndModulesManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            this.DAL = new OperatorAndModulesManagerDAL();
        }


        private OperatorAndModulesManagerDAL DAL;
        /// <summary>
        /// 将指定操作员加入某模块
        /// </summary>
        /// <param name="module"></param>
        /// <param name="operatorTypeIds"></param>
        public void AddOperatorToModule(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // A null or empty collection skips the DAL call, but a collection of only empty
                // ids still sends an empty Root. No user limit is checked here, unlike in
                // AddModulesToOperator.
                if (operatorTypeIds != null && operatorTypeIds.Count() > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<Root>");
                    // Empty ids are dropped, and each remaining id goes through
                    // ReplaceSqlInjectChar before it becomes a TypeID attribute, so ids A, empty
                    // and B give two Operator elements.
                    sb.Append(string.Join("", operatorTypeIds.Where(typeid => !string.IsNullOrEmpty(typeid)).Select(typeid => string.Format("<Operator TypeID=\"{0}\"/>", typeid.ReplaceSqlInjectChar()))));
                    sb.Append("</Root>");

                    //保存到数据库中
                    DAL.InsertOperators(module, sb.ToString());
                }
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
        /// 将指定操作员添加至多个模块指定用户数内
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <param name="modules"></param>
        public void AddModulesToOperator(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                if (modules != null && modules.Count() > 0)
                {
                    //拼Xml字符串
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<Root>");
                    
                    // All assignment rows are loaded once, so every requested module is checked
                    // against counts taken before this insert, and a module listed twice is
                    // checked twice against the same count.
                    DataTable dt = DAL.SelectAll();
                    List<ModuleInfo> as1 = ModuleValidateManager.Instance._availableModules;
                    int maxCount = 0;
                    // A module is added only when its existing count is strictly below the limit:
                    // with MaxUserCount 5, four users let it in and five skip it. A module missing
                    // from the licensed list makes Find return null, and reading MaxUserCount then
                    // throws into the general catch.
                    foreach (SoftWareMoudle module in modules)
                    {
                        //获取模块已经存在的用户数
                        int existingUserCount = dt.Rows.Cast<DataRow>().Where(r => (SoftWareMoudle)r["ModuleID"] == module).Count();

                        //判断模块最大支持用户数
                        maxCount = as1.Find(p => p.ModuleType == module).MaxUserCount;

                        //小于指定数才加入；
                        if (existingUserCount < maxCount)
                            sb.Append(string.Format("<Module ID=\"{0}\"/>", ((int)module).ToString()));
                    }
                    
                    // The insert still runs when no module passed the check, with a Root that has
                    // no children.
                    sb.Append("</Root>");

                    //将操作员集保存到模块中
                    DAL.InsertModulesToOperator(operatorTypeId, sb.ToString());
                }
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
        /// 已经在模块中的人员
        /// </summary>
        /// <param name="module"></param>
        /// <param name="operatorTypeIds"></param>
        public void RemoveOperatorFromModule(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // A null collection throws here and is rewrapped by the general catch. An empty
                // one returns before any database call.
                if (operatorTypeIds.Count() == 0)
                    return;

                DAL.Delete(module, operatorTypeIds);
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
        /// 将指定操作员从多个模块中移除
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <param name="modules"></param>
        public void RemoveModulesFromOperator(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                // Returns early on an empty module list, then uses the Delete overload that takes
                // one operator and many modules.
                if (modules.Count() == 0)
                    return;

                DAL.Delete(operatorTypeId, modules);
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

        public void RemoveAllFromModule(SoftWareMoudle module)
        {
            try
            {
                // Passes only the module to DAL.Delete, with no check against the licensed list.
                DAL.Delete(module);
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
        /// 获取指定操作员所管模块
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <returns></returns>
        public List<ModuleInfo> GetModulesListByOperatorId(string operatorTypeId)
        {
            try
            {
                List<ModuleInfo> tmp = new List<ModuleInfo>();

                List<ModuleInfo> as1 = ModuleValidateManager.Instance._availableModules;
                // A new ModuleValidateManagerDAL supplies the operator's rows (table 0) and all
                // rows of those modules (table 1).
                DataSet ds = new ModuleValidateManagerDAL().SelectModuleByOperator(operatorTypeId);
                //查询系统中用户配置的所有模块信息
                ModuleInfo m;
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    // Rows for unlicensed modules are skipped.
                    m = as1.Find((p) => p.ModuleType == (SoftWareMoudle)r["ModuleID"]);
                    if (m != null)
                    {
                        // UserCount is the number of table-1 rows with this ModuleID, so three
                        // operators in a module give 3, and it is written onto the shared
                        // instance.
                        m.UserCount = ds.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(r["ModuleID"])).Count();
                        // ModuleInfo does not override Equals, so Contains compares references,
                        // and a module with several rows for this operator is added once.
                        if (tmp.Contains(m) == false)
                        {
                            tmp.Add(m);
                        }
                    }
                }
                return tmp;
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
        /// 获取不管理指定操作员的所有模块
        /// </summary>
        /// <param name="operatorTypeId"></param>
        /// <returns></returns>
        public List<ModuleInfo> GetModulesListOutOfOwn(string operatorTypeId)
        {
            try
            {
                List<ModuleInfo> tmp = new List<ModuleInfo>();

                List<ModuleInfo> as1 = ModuleValidateManager.Instance._availableModules;
                DataSet ds = new ModuleValidateManagerDAL().SelectModuleOutOfOwn(operatorTypeId);
                //查询系统中用户配置的所有模块信息
                foreach (ModuleInfo as2 in as1)
                {
                    // Keeps licensed modules that have no row for this operator in table 0. Their
                    // UserCount is the number of table-1 rows for the module, so a module with no
                    // assignments at all gets 0.
                    if (ds.Tables[0].Rows.Cast<DataRow>().Where(p => (SoftWareMoudle)p["ModuleID"] == as2.ModuleType).Count() == 0)
                    {
                        as2.UserCount = ds.Tables[1].Rows.Cast<DataRow>().Where(r2 => (SoftWareMoudle)r2["ModuleID"] == as2.ModuleType).Count();
                        if (tmp.Contains(as2) == false)
                        {
                            tmp.Add(as2);
                        }
                    }
                }
                return tmp;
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

        public List<ModuleInfo> GetModulesFromDog()
        {
            try
            {
                // Returns the singleton's own list rather than a copy, after setting each module's
                // UserCount from all assignment rows. Changes a caller makes to the list also
                // affect ModuleValidateManager.
                List<ModuleInfo> ret = ModuleValidateManager.Instance._availableModules;
                DataTable dt = DAL.SelectAll();

                //查询系统中用户配置的所有模块信息
                foreach (ModuleInfo m in ret)
                {
                    m.UserCount = dt.Rows.Cast<DataRow>().Where(p => Convert.ToInt32(p["ModuleID"]) == (int)m.ModuleType).Count();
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

        public ModuleInfo GetModuleById(SoftWareMoudle module)
        {
            try
            {
                // A licensed module gets its UserCount from DAL.OperatorCount. An unlicensed one
                // yields a new ModuleInfo with no name and zero counts rather than null.
                ModuleInfo m = ModuleValidateManager.Instance._availableModules.Find(item => item.ModuleType == module);
                if (m != null)
                {
                    m.UserCount = DAL.OperatorCount(module);
                    return m;
                }
                return new ModuleInfo();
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
        /// 获取指定模块中的所有操作员信息
        /// </summary>
        /// <param name="module"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ModuleOperator> GetOperatorList(SoftWareMoudle module, ModuleFilter filter)
        {
            try
            {
                // A null IslockLogin becomes 0 on the caller's own filter object before the query.
                filter.IslockLogin = filter.IslockLogin.HasValue ? filter.IslockLogin.Value : 0;
                DataTable dt = DAL.SelectOperatorByModule(filter, module);
                var list = new List<ModuleOperator>();
                foreach(DataRow dr in dt.Rows)
                {
                     list.Add(new ModuleOperator(dr));
                }
                // TotalCount is read from the RecordCount column of the first row, not from the
                // number of rows returned; an empty table gives 0.
                return new ListAndTotalCount<ModuleOperator> { TotalCount = dt.Rows.Count>0 ?  Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };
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

        public  List<string> GetOperatorIdsByModule(SoftWareMoudle module)
        {
            try
            {
                // Each row's EmployeeTypeID is turned into a string, in the order the DAL returns
                // the rows.
                var dt = DAL.SelectOperatorIdsByModule(module);
                List<string> opeIds = new List<string>();
                foreach (DataRow dr in dt.Rows)
                    opeIds.Add(dr["EmployeeTypeID"].ToString());
                return opeIds;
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
    }
}
