/*
 * Assigns operators, identified by employee type ID, to software modules, removes those links, and
 * reports how many operators use each module. Add paths build a small XML document of IDs for
 * OperatorAndModulesManagerDAL, while remove paths pass the collections straight to its Delete
 * overloads. Read paths start from the ModuleInfo list held by ModuleValidateManager.Instance and
 * write each entry's UserCount from assignment rows, so they change objects shared with every
 * other reader of that list. Failures other than CrmCustomException are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.ProductModules
{
    public class OperatorAndModulesManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and used for all assignment reads and writes, except in the
        /// two per-operator list queries, which create a ModuleValidateManagerDAL instead.
        /// </summary>
        private OperatorAndModulesManagerDAL DAL;
        public OperatorAndModulesManager()
        {
            DAL = new OperatorAndModulesManagerDAL();
        }

        public void AddOperatorToModule(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // Null or empty input does nothing. Blank IDs are dropped, so {"A", "", "B"}
                // becomes <Root><Operator TypeID="A"/><Operator TypeID="B"/></Root>, and if every
                // ID is blank an empty <Root></Root> is still sent.
                if (operatorTypeIds != null && operatorTypeIds.Count() > 0)
                {
                    StringBuilder xmlBuilder = new StringBuilder();
                    xmlBuilder.Append("<Root>");
                    xmlBuilder.Append(string.Join("", operatorTypeIds.Where(typeid => !string.IsNullOrEmpty(typeid)).Select(typeid => string.Format("<Operator TypeID=\"{0}\"/>",typeid.ReplaceSqlInjectChar()))));
                    xmlBuilder.Append("</Root>");
                    DAL.InsertOperators(module, xmlBuilder.ToString());
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void AddModulesToOperator(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                if (modules != null && modules.Count() > 0)
                {
                    StringBuilder xmlBuilder = new StringBuilder();
                    xmlBuilder.Append("<Root>");

                    // The assignment table is read once before the loop, so each module's user
                    // count reflects the state before this call's inserts.
                    DataTable dtTmp = DAL.SelectAll();
                    List<ModuleInfo> list = ModuleValidateManager.Instance._availableModules;
                    
                    int userCount = 0;
                    int maxUserCount = 0;
                    foreach (SoftWareMoudle module in modules)
                    {
                        // Counts the current assignments to this module across all operators.
                        userCount = dtTmp.Rows.Cast<DataRow>().Where(r => (SoftWareMoudle)r["ModuleID"] == module).Count();
                        // A module missing from the available list makes Find return null, and
                        // reading MaxUserCount then throws, which the general catch turns into a
                        // ProgramException.
                        maxUserCount = list.Find(p => p.ModuleType ==  module).MaxUserCount;
                        // Modules already at their limit are skipped without error: with
                        // MaxUserCount 3, a count of 2 adds the module and a count of 3 leaves it
                        // out. The module is written as its integer enum value.
                        if (userCount < maxUserCount)
                        {
                            xmlBuilder.Append(string.Format("<Module ID=\"{0}\"/>",((Int32)module).ToString()));
                        }
                    }
                    xmlBuilder.Append("</Root>");
                    // The DAL is called even when every module was skipped and the XML is an empty
                    // Root.
                    DAL.InsertModulesToOperator(operatorTypeId, xmlBuilder.ToString());
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void RemoveOperatorFromModule(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // There is no null check here: a null collection makes Count() throw
                // ArgumentNullException, which is logged and rethrown as ProgramException, while
                // an empty collection returns without touching the database.
                if (operatorTypeIds.Count() == 0) return;

                DAL.Delete(module, operatorTypeIds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void RemoveModulesFromOperator(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                // Same guard as RemoveOperatorFromModule: an empty collection returns early, and a
                // null one ends in ProgramException.
                if (modules.Count() == 0) return;

                DAL.Delete(operatorTypeId, modules);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void RemoveAllFromModule(SoftWareMoudle module)
        {
            try
            {
                DAL.Delete(module);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<ModuleInfo> GetModulesListByOperatorId(string operatorTypeId)
        {
            try
            {
                List<ModuleInfo> modulesInfo = new List<ModuleInfo>();
                List<ModuleInfo> list = ModuleValidateManager.Instance._availableModules;
                DataSet ds = new ModuleValidateManagerDAL().SelectModuleByOperator(operatorTypeId);
                // Tables[0] lists this operator's links, and Tables[1] lists every link to those
                // modules, so the count below is the module's total number of operators, including
                // this one.
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    // Modules that are not in the available list are left out of the result.
                    ModuleInfo moduleInfo = list.Find(p => p.ModuleType == (SoftWareMoudle)r["ModuleID"]);
                    if (moduleInfo != null)
                    {
                        moduleInfo.UserCount = ds.Tables[1].Rows.Cast<DataRow>().Where(r2 => Convert.ToInt32(r2["ModuleID"]) == Convert.ToInt32(r["ModuleID"])).Count();
                        // Entries come from the shared list, so a repeated link row finds the same
                        // object and Contains keeps it only once. UserCount is written onto that
                        // shared object.
                        if (!modulesInfo.Contains(moduleInfo))
                            modulesInfo.Add(moduleInfo);
                    }
                }
                return modulesInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<ModuleInfo> GetModulesListOutOfOwn(string operatorTypeId)
        {
            try
            {
                List<ModuleInfo> allModules = new List<ModuleInfo>();
                List<ModuleInfo> list = ModuleValidateManager.Instance._availableModules;
                DataSet ds = new ModuleValidateManagerDAL().SelectModuleOutOfOwn(operatorTypeId);
                int userCount;
                // Keeps only the available modules with no row in Tables[0], meaning modules the
                // operator is not linked to. Modules nobody uses are included with UserCount 0.
                foreach (ModuleInfo moduleInfo in list)
                {
                    userCount = ds.Tables[0].Rows.Cast<DataRow>().Where(p => (SoftWareMoudle) p["ModuleID"] == moduleInfo.ModuleType).Count();
                    if (userCount == 0)
                    {
                        // Tables[1] holds only links to modules outside the operator's own, so
                        // this is the module's full user count.
                        moduleInfo.UserCount = ds.Tables[1].Rows.Cast<DataRow>().Where(r => (SoftWareMoudle) r["ModuleID"] == moduleInfo.ModuleType).Count();
                        if (!allModules.Contains(moduleInfo))
                            allModules.Add(moduleInfo);
                    }
                }
                return allModules;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<ModuleInfo> GetModulesFromDog()
        {
            try
            {
                // Returns the shared list itself, not a copy, after refreshing each entry's
                // UserCount from one read of all assignments. A caller that changes the returned
                // list therefore changes the list held by ModuleValidateManager.
                List<ModuleInfo> moduleList = ModuleValidateManager.Instance._availableModules;
                DataTable dtTmp = DAL.SelectAll();
                foreach (ModuleInfo module in moduleList)
                {
                    module.UserCount = dtTmp.Rows.Cast<DataRow>().Where(p => Convert.ToInt32(p["ModuleID"]) == (Int32)module.ModuleType).Count();
                }
                return moduleList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public ModuleInfo GetModuleById(SoftWareMoudle module)
        {
            try
            {
                List<ModuleInfo> list = ModuleValidateManager.Instance._availableModules;
                // When the module is found, the shared entry gets a fresh UserCount from
                // OperatorCount. An unknown module yields a new default ModuleInfo rather than
                // null, so callers cannot detect it with a null check.
                ModuleInfo m = list.Find(delegate(ModuleInfo item) { return item.ModuleType == module; });
                if (m != null)
                {
                    m.UserCount = DAL.OperatorCount(module);
                    return m;
                }
                else
                {
                    return new ModuleInfo();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public ListAndTotalCount<ModuleOperator> GetOperatorList(SoftWareMoudle module, ModuleFilter filter)
        {
            try
            {
                // A null IslockLogin is written back to the caller's filter as 0, the same default
                // ModuleFilter sets, before the filter reaches the query.
                filter.IslockLogin = filter.IslockLogin == null ? 0 : filter.IslockLogin.Value;

                DataTable dtOpt = DAL.SelectOperatorByModule(filter, module);

                List<ModuleOperator> optLst = new List<ModuleOperator>();
                foreach (DataRow r in dtOpt.Rows)
                {
                    optLst.Add(new ModuleOperator(r));
                }

                // TotalCount is read from the RecordCount column of the first returned row rather
                // than from the number of rows, and it is 0 when no rows come back.
                ListAndTotalCount<ModuleOperator> result = new ListAndTotalCount<ModuleOperator> 
                { 
                    TotalCount = dtOpt.Rows.Count > 0 ? Convert.ToInt32(dtOpt.Rows[0]["RecordCount"]) : 0, 
                    List = optLst 
                };
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<string> GetOperatorIdsByModule(SoftWareMoudle module)
        {
            try
            {
                DataTable dtOpt = DAL.SelectOperatorIdsByModule(module);
                List<string> operators = new List<string>();
                foreach (DataRow r in dtOpt.Rows)
                {
                    // A DBNull EmployeeTypeID becomes an empty string through ToString().
                    operators.Add(r["EmployeeTypeID"].ToString());
                }

                return operators;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }

    /// <summary>
    /// Filter for GetOperatorList that adds a lock-login flag to the paging fields of
    /// FilterBaseWithPager. The constructor sets the flag to 0, and GetOperatorList resets a later
    /// null back to 0.
    /// </summary>
    public class ModuleFilter : FilterBaseWithPager
    {
        public int? IslockLogin { get; set; }

        public ModuleFilter()
        {
            IslockLogin = 0;
        }
    }
}
