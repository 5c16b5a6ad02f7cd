/*
 * Reads and rewrites one stored option list, kept as a single delimited string, for the object
 * type, object ID, row ID and field name fixed at construction. GetList parses the string into a
 * de-duplicated dictionary, and SetItems joins a list and overwrites the stored string.
 * RemoveItems chains the two: it reads the list, drops keys and writes the rest back. Each storage
 * access creates its own DynamicOptionManagerDAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Model;

using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.GenericsEnumManager;
using System.Data;

namespace ZalvoLio.PubBusiness.Dict
{
    public class DynamicOptionManager : CrmBllBase
    {

        /// <summary>
        /// These four values select the stored row on every read and write; the data layer's
        /// handling of the object type decides which of them are actually used.
        /// </summary>
        CrmBizObjectType _coObject;
        string _fieldName;
        int _BizObjectID;
        int _rowID;

        public DynamicOptionManager(CrmBizObjectType coObject, int BizObjectID, int rowID,string fieldName, LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo)
        {
            _coObject = coObject;
            _fieldName = fieldName;
            _BizObjectID = BizObjectID;
            _rowID = rowID;
        }

        /// <summary>
        /// 所有项目
        /// </summary>
        /// <param name="items"></param>
        public void SetItems(List<string> items)
        {
            try
            {
                // A null list writes nothing, while an empty list writes an empty string and so
                // clears the stored options.
                if (items != null)
                {
                    var dynamicoptiondal = new DynamicOptionManagerDAL();
                    dynamicoptiondal.UpdateOptionList(_coObject,_BizObjectID,_rowID, _fieldName, string.Join(";", items));
                    return;
                }
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="items"></param>
        public void RemoveItems(List<string> items)
        {
            try
            {
                // A null list throws here and surfaces as ProgramException through the general
                // catch.
                if (items.Count > 0)
                {
                    var list = GetList();
                    foreach (var i in items)
                    {
                        // Removal matches keys exactly, so case and surrounding spaces must agree
                        // with the stored entries.
                        list.Remove(i);
                    }
                    // Writing back rejoins the survivors with ';', so stored ',' separators become
                    // ';'; for example, stored "A,B;C" minus ["B"] is saved with A and C joined by
                    // ';'.
                    SetItems(list.Select(kv => kv.Value).ToList());
                }
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public Dictionary<string, string> GetList()
        {
            try
            {
                var dynamicoptiondal = new DynamicOptionManagerDAL();

                Dictionary<string, string> hash = new Dictionary<string, string>();
                string str = dynamicoptiondal.SelectList(_coObject,_BizObjectID, _rowID, _fieldName);
                if (!string.IsNullOrEmpty(str))
                {
                    // Both ';' and ',' count as separators and empty pieces are dropped; for
                    // example, "A;B,,A; " gives the pieces A, B, A and a single space.
                    string[] result = str.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string r in result)
                    {
                        // Whitespace-only pieces and repeats are skipped, so that example yields
                        // the keys A and B; kept pieces are stored untrimmed, each as both key and
                        // value.
                        if (!string.IsNullOrWhiteSpace(r.Trim()) && !hash.ContainsKey(r))
                            hash.Add(r, r);
                    }
                }
                return hash;
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
