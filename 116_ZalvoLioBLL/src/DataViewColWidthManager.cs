/*
 * Reads, saves and deletes stored column widths for grid controls. Each record is keyed by the
 * employee and template ids given at construction, plus a page name, a grid id and a column bind
 * name. Every public method checks its string arguments first; when a required one is blank it
 * returns at once, giving 0 or an empty dictionary for reads, and makes no DAL call. Otherwise it
 * creates a fresh DataViewColWidthManagerDAL and passes the two stored ids ahead of its own
 * arguments. Reads turn the returned rows into dictionaries keyed by BindName, or by DataViewID
 * and then BindName. Saves first drop blank names and non-positive widths.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Data;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 数据显示控件列宽管理
    /// </summary>
    public class DataViewColWidthManager : CrmBllBase
    {
        /// <summary>
        /// 员工编号
        /// </summary>
        private string _employeeId;
        /// <summary>
        /// 模块编号
        /// </summary>
        private string _templateID;

        /// <summary>
        /// With this constructor _templateID stays null, and that null is passed unchanged to every
        /// DAL call below.
        /// </summary>
        public DataViewColWidthManager(string employeeId)
        { _employeeId = employeeId; }
        /// <summary>
        /// Both ids are stored as given, with no checks, so one instance always reads and writes
        /// within a single employee-and-template scope.
        /// </summary>
        public DataViewColWidthManager(string employeeId,string templateID)
        {
            _employeeId = employeeId;
            _templateID = templateID;
        }

        #region 获取列宽
        /// <summary>
        /// 获对应的列宽
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        /// <param name="bindName">绑定列的列名(BoundField为DataField,其他类型控件为HeaderText)</param>
        /// <returns></returns>
        public int GetWidth(string pageName, string gvID, string bindName)
        {
            try
            {
                // Blank input gives 0 before any DAL call, so callers cannot tell it apart from a
                // stored width of 0.
                if (string.IsNullOrWhiteSpace(pageName) || string.IsNullOrWhiteSpace(gvID) || string.IsNullOrWhiteSpace(bindName))
                    return 0;

                return new DataViewColWidthManagerDAL().SelectList1(_employeeId,_templateID, pageName, gvID, bindName);
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions are rethrown without logging or wrapping; every method in this
                // class repeats this two-branch pattern.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text, then replaced by a
                // ProgramException that carries only the message, so its original type does not
                // reach the caller.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定GridView列宽集合
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        /// <returns></returns>
        public Dictionary<string, int> GetWidthCollections(string pageName, string gvID)
        {
            try
            {
                // The dictionary is created before the argument check, so blank input returns an
                // empty dictionary rather than null.
                Dictionary<string, int> colWidthCollections = new Dictionary<string, int>();
                if (!string.IsNullOrWhiteSpace(pageName) && !string.IsNullOrWhiteSpace(gvID))
                {
                    // Each row is read for its BindName and Width columns. Width goes through
                    // Convert.ToInt32, so a DBNull width throws and ends up as a ProgramException.
                    DataTable dtTable = new DataViewColWidthManagerDAL().SelectList2(_employeeId,_templateID, pageName, gvID);
                    foreach (DataRow dr in dtTable.Rows)
                    {
                        // A repeated BindName, such as one column saved under two templates, is
                        // skipped and the first row returned wins.
                        if (!colWidthCollections.ContainsKey(dr["BindName"].ToString()))
                            colWidthCollections.Add(dr["BindName"].ToString(), Convert.ToInt32(dr["Width"]));
                    }
                }
                return colWidthCollections;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定页的GridView列宽集合
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, int>> GetWidthCollections(string pageName)
        {
            try
            {
                // Rows are grouped by grid. For example, rows (gv1, Name, 80), (gv1, Age, 40) and
                // (gv2, Name, 120) give {gv1: {Name: 80, Age: 40}, gv2: {Name: 120}}.
                Dictionary<string, Dictionary<string, int>> colWidthCollections = new Dictionary<string, Dictionary<string, int>>();
                string key = string.Empty;

                if (!string.IsNullOrWhiteSpace(pageName))
                {
                    // This three-argument overload of SelectList2 returns the rows for every grid
                    // on the page, with a DataViewID column identifying each grid.
                    DataTable dtTable = new DataViewColWidthManagerDAL().SelectList2(_employeeId,_templateID, pageName);
                    foreach (DataRow dr in dtTable.Rows)
                    {
                        // The inner dictionary for a grid is created the first time its DataViewID
                        // appears, so only grids that have at least one row show up in the result.
                        key = dr["DataViewID"].ToString();
                        if (!colWidthCollections.ContainsKey(key))
                        {
                            colWidthCollections.Add(key, new Dictionary<string, int>());
                        }
                        // A duplicate BindName within one grid is skipped and the first row
                        // returned wins; the same BindName in different grids is fine.
                        if (!colWidthCollections[key].ContainsKey(dr["BindName"].ToString()))
                            colWidthCollections[key].Add(dr["BindName"].ToString(), Convert.ToInt32(dr["Width"]));
                    }
                }
                return colWidthCollections;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 保存列宽
        /// <summary>
        /// 保存列宽
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        /// <param name="bindName">绑定列的列名(BoundField为DataField,其他类型控件为HeaderText)</param>
        /// <param name="width">宽度</param>
        public void Save(string pageName, string gvID, string bindName, int width)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName) || string.IsNullOrWhiteSpace(gvID) || string.IsNullOrWhiteSpace(bindName))
                    return;
                // Zero and negative widths are dropped silently, with no error and no DAL call.
                if (width <= 0)
                    return;

                // InsertOrUpdate receives one already validated width for one column.
                new DataViewColWidthManagerDAL().InsertOrUpdate(_employeeId, _templateID, pageName, gvID, bindName, width);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存列宽
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        /// <param name="colWidthCollctions">列宽集合,其中键为BindName</param>
        public void Save(string pageName, string gvID, Dictionary<string, int> colWidthCollctions)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName) || string.IsNullOrWhiteSpace(gvID))
                    return;
                // A null dictionary throws NullReferenceException here, which the generic catch
                // turns into a ProgramException; an empty one returns without a DAL call.
                if (colWidthCollctions.Count == 0)
                    return;

                // Entries are filtered into a new dictionary, so the caller's dictionary is never
                // changed. For example, {Name: 80, "": 50, Age: 0} becomes {Name: 80}.
                Dictionary<string, int> validColWidths = new Dictionary<string, int>();
                foreach (string str in colWidthCollctions.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(str) && colWidthCollctions[str] > 0)
                    {
                        // Add cannot hit a duplicate key, because the keys come from another
                        // dictionary.
                        validColWidths.Add(str, colWidthCollctions[str]);
                    }
                }

                // When every entry has been filtered out, InsertOrUpdateList is still called, with
                // an empty dictionary.
                new DataViewColWidthManagerDAL().InsertOrUpdateList(_employeeId, _templateID, pageName, gvID, validColWidths);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存列宽
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="colWidthCollctions">列宽集合,其中键为GridView控件的编号,值的键为BindName</param>
        public void Save(string pageName, Dictionary<string, Dictionary<string, int>> colWidthCollctions)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName))
                    return;
                if (colWidthCollctions.Count == 0)
                    return;

                // The outer keys are grid ids and the inner keys are bind names; both levels are
                // filtered the same way as in the single-grid Save.
                Dictionary<string, Dictionary<string, int>> validColWidths = new Dictionary<string, Dictionary<string, int>>();
                Dictionary<string, int> innerColCollection, tempColCollection;
                foreach (string dataViewID in colWidthCollctions.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(dataViewID))
                    {
                        innerColCollection = new Dictionary<string, int>();
                        // A grid is added before its columns are checked, so a grid whose entries
                        // are all invalid still reaches the DAL with an empty inner dictionary.
                        validColWidths.Add(dataViewID, innerColCollection);
                        // A null inner dictionary throws when its Keys are read, and this fails
                        // the whole save before any DAL call.
                        tempColCollection = colWidthCollctions[dataViewID];
                        foreach (string str in tempColCollection.Keys)
                        {
                            if (!string.IsNullOrWhiteSpace(str) && tempColCollection[str] > 0)
                            {
                                innerColCollection.Add(str, tempColCollection[str]);
                            }
                        }
                    }
                }
                // All grids go to the DAL in a single InsertOrUpdateList call, not one call per
                // grid.
                new DataViewColWidthManagerDAL().InsertOrUpdateList(_employeeId, _templateID, pageName, validColWidths);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除列宽记录
        /// <summary>
        /// 删除指定页的所有列宽记录
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        public void Remove(string pageName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName))
                    return;

                // Deletes every width record for the page within this employee and template,
                // whatever the grid or column.
                new DataViewColWidthManagerDAL().Delete(_employeeId, _templateID, pageName);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定GridView的列宽记录
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        public void Remove(string pageName, string gvID)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName))
                    return;
                if (string.IsNullOrWhiteSpace(gvID))
                    return;

                // Narrows the delete to one grid on the page; both names must be non-blank, or
                // nothing is deleted.
                new DataViewColWidthManagerDAL().Delete(_employeeId, _templateID, pageName, gvID);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定GridView的指定列的列宽记录
        /// </summary>
        /// <param name="pageName">处理列宽的页名</param>
        /// <param name="gvID">处理列宽的GridView控件的编号</param>
        /// <param name="bindName">绑定列的列名(BoundField为DataField,其他类型控件为HeaderText)</param>
        public void Remove(string pageName, string gvID, string bindName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pageName))
                    return;
                if (string.IsNullOrWhiteSpace(gvID))
                    return;
                if (string.IsNullOrWhiteSpace(bindName))
                    return;

                // Narrowest delete: one column of one grid. A blank value in any of the three
                // arguments skips the call.
                new DataViewColWidthManagerDAL().Delete(_employeeId, _templateID, pageName, gvID, bindName);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
