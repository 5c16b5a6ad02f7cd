/*
 * Keeps the list of selectable options for one field of one row of a business object, stored as a
 * single delimited string through DynamicOptionManagerDAL. GetList splits the stored string into a
 * dictionary whose key and value are both the option text. RemoveItems reads that dictionary,
 * drops the given entries, and writes the rest back through SetItems. CrmCustomException passes
 * through unchanged; any other failure is logged with the unknown-error text and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 数据动态选项管理
    /// </summary>
    public class DynamicOptionManager : CrmBllBase
    {
        /// <summary>
        /// These four values are set once in the constructor and together select the stored option
        /// string that every method reads or writes.
        /// </summary>
        private CrmBizObjectType _coObject;
        private string _fieldName;
        private int _BizObjectID;
        private int _rowID;

        /// <summary>
        /// 数据动态选项构造
        /// </summary>
        /// <param name="coObject">应用对象</param>
        /// <param name="BizObjectID">对象ID表ID</param>
        /// <param name="rowID">行ID</param>
        public DynamicOptionManager(CrmBizObjectType coObject, int BizObjectID, int rowID, string fieldName)
        {
            _coObject = coObject;
            _BizObjectID = BizObjectID;
            _rowID = rowID;
             _fieldName = fieldName;
        }

        /// <summary>
        /// 设置行选项列表
        /// </summary>
        /// <param name="items"></param>
        public void SetItems(List<string> items)
        {
            try
            {
                if (items != null)
                {
                    // The items are joined with ';', so ["A","B"] is stored as "A;B". A null list
                    // leaves the stored value unchanged, while an empty list stores an empty
                    // string.
                    new DynamicOptionManagerDAL().UpdateOptionList(_coObject,_BizObjectID,_rowID,_fieldName, string.Join(";",items));
                } 

            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions reach the caller without being logged or wrapped.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure is logged, and callers then see only a ProgramException that
                // carries the original message.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除行选项
        /// </summary>
        /// <param name="items"></param>
        public void RemoveItems(List<string> items)
        {
            try
            {
                // An empty list skips the read and the write completely.
                if (items.Count > 0)
                {
                    var oldItems = this.GetList();

                    foreach (var item in items)
                    {
                        // Removal matches on the exact option text, and entries that are not
                        // present are ignored.
                        oldItems.Remove(item);
                    }

                    // Only the remaining values are written back. Because GetList also splits on
                    // commas, stored "A,B;C" with "B" removed is saved as "A;C".
                    this.SetItems(oldItems.Select(kv => kv.Value).ToList());
                }

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取行选项选择
        /// </summary>
        public Dictionary<string,string> GetList()
        {
            try
            {
                var items = new Dictionary<string,string>();

                var options = new DynamicOptionManagerDAL().SelectList(_coObject, _BizObjectID,_rowID,_fieldName);

                if (!string.IsNullOrEmpty(options))
                {
                    // Both ';' and ',' count as separators, and empty pieces between adjacent
                    // separators are dropped.
                    var arr = options.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var t in arr)
                    {
                        // Trim is used only to skip blank entries. The key keeps any surrounding
                        // spaces, so " A" and "A" are separate options. Repeats keep the first
                        // entry, so "A;B;A" yields A and B.
                        if(!string.IsNullOrWhiteSpace(t.Trim()) && !items.ContainsKey(t))
                            items.Add(t,t);                        
                    }
                }

                return items;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
